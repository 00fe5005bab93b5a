/*
 * Models one oilfield on the world map as a drawable game component. The constructor fixes its
 * screen spot from a shared 8 by 6 grid, assigns a sequential ID and rolls its price, running
 * costs, output and expertise cost from its terrain type. Outside code calls UpdateField
 * repeatedly, and each call either burns, counts down a specialist's extinguishing attempt or
 * heals damage; GetDailyOil reads production from the resulting state. Giveaway and Socialize move
 * ownership and shift the price between players' Investments. Draw tints the owner's oilfield
 * sprite by sale, fire, damage and drilling state, then overlays the current player's own marking.
 */
#region using

using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#endregion

namespace OI2
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class Oilfield : DrawableGameComponent
    {
        #region Fields

        // DRAW

        SpriteBatch batch;

        Vector2 position;
        
        /// <summary>
        /// Static, so every oilfield shares one marking texture and one position grid.
        /// </summary>
        static Texture2D gfxmarking;
        static Vector2[,] grid;

        // OILFIELD BASE

        int id;

        /// <summary>
        /// Cell in the grid; used only to look up position.
        /// </summary>
        Point place;

        Player owner;
        Continent continent;

        OilfieldType type;

        /// <summary>
        /// Indexed by player ID with 4 entries, so IDs 0 to 3 are the valid range.
        /// </summary>
        MarkingType[] marking;

        bool[] exaquired;

        bool drilled;
        bool forsale;

        /// <summary>
        /// cprice is the current asking price; oprice keeps the originally rolled price so sales
        /// can reset to it.
        /// </summary>
        int cprice;
        int oprice;
        int costs;
        int output;
        int expertise;

        /// <summary>
        /// Kept between 0 and 1; 0.5 or less still allows oil output, 1 means burnt out and no
        /// longer extinguishable.
        /// </summary>
        float damage;

        // FIRE BASE

        bool isburning;
        
        // EXTINGUISHER

        bool isspecactive;
        /// <summary>
        /// The extinguisher, exttime and extresult fields hold one pending specialist attempt, set
        /// by ExtinguishSpecialist and resolved by ExtinguishResult.
        /// </summary>
        Player extinguisher;
        int exttime;
        bool extresult;

        // FACTORS
        
        float regfactor;
        float burnfactor;
        
        #endregion

        #region Constructor

        /// <summary>
        /// InitGrid must run before the grid lookup below, because the static grid stays null until
        /// the first oilfield is built; place must lie within 0..7 by 0..5, or the lookup throws.
        /// </summary>
        public Oilfield(Point place, OilfieldType type, Continent continent)
            : base(OI2.Game) 
        {
            InitGrid();

            this.place = place;
            this.type = type;
            this.continent = continent;

            // New fields start for sale with no owner, and Draw shows no field sprite until Owner
            // is set.
            forsale = true;

            position = grid[place.X, place.Y];

            marking = new MarkingType[4];
            exaquired = new bool[4];

            // regfactor is about 1/180, so full damage heals in roughly 180 UpdateField calls;
            // burnfactor adds 0.05 per call while burning, so an undamaged field burns out in
            // about twenty calls.
            regfactor = 0.0055555557f;
            burnfactor = 0.05f;

            GenerateID();
            // DefineProperties reads type, so it must follow the assignment above.
            DefineProperties();

            // Starts disabled and hidden; other code has to set Visible before Draw runs.
            Enabled = false;
            Visible = false;

            DrawOrder = (int)DrawOrderType.Oilfield;

            OI2.Game.Components.Add(this);
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Each instance creates its own SpriteBatch, but only the first instance that finds the
        /// static marking texture null loads it.
        /// </summary>
        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);

            // STATIC
            
            if (gfxmarking == null)
            {
                gfxmarking = OI2.Game.Content.Load<Texture2D>("images/worldmap/expertise/marking");
            }
        }

        #endregion

        #region Draw

        public override void Draw(GameTime time)
        {
            batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null);

            // OILFIELD

            if (owner != null)
            {
                // NOT AQUIRED
                
                if (forsale == true)
                {
                    batch.Draw(owner.gfxoilfield, position, null, Color.Green, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
                }

                // DAMAGED OR BUILT

                else
                {
                    // IS BURNING
                    
                    if (isburning == true)
                    {
                        batch.Draw(owner.gfxoilfield, position, null, Color.Red, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
                    }
                    else if (damage > 0)
                    {
                        batch.Draw(owner.gfxoilfield, position, null, Color.Yellow, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
                    }
                    else
                    {
                        // CURRENT PLAYER
                    
                        if (owner == OI2.CurrentPlayer)
                        {
                            if (drilled == true)
                            {
                                batch.Draw(owner.gfxoilfield, position, null, Color.Black, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
                            }
                            else
                            {
                                batch.Draw(owner.gfxoilfield, position, null, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
                            }
                        }

                        // OTHER PLAYERS

                        else
                        {
                            batch.Draw(owner.gfxoilfield, position, null, Color.Black, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
                        }
                    }
                }
            }

            // MARKING

            if (marking[OI2.CurrentPlayer.ID] != MarkingType.None)
            {
                switch (marking[OI2.CurrentPlayer.ID])
                {
                    case MarkingType.Great:

                        batch.Draw(gfxmarking, new Vector2(position.X + 2, position.Y + 2), null, new Color(30, 255, 0), 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);

                        break;

                    case MarkingType.Fine:

                        batch.Draw(gfxmarking, new Vector2(position.X + 2, position.Y + 2), null, new Color(255, 234, 0), 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);

                        break;

                    case MarkingType.Junk:

                        batch.Draw(gfxmarking, new Vector2(position.X + 2, position.Y + 2), null, new Color(235, 0, 0), 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);

                        break;
                }
            }

            batch.End();

            base.Draw(time);
        }

        #endregion

        #region Operations
       
        /// <summary>
        /// IDs come from the static counter cid, which starts at 100, so the first oilfield gets
        /// 100, the next 101, and so on across all instances.
        /// </summary>
        private void GenerateID()
        {
            id = cid;
            cid++;
        }

        /// <summary>
        /// Builds the shared position table once; cell (i, j) sits at (335 + 75i, 130 + 75j), so
        /// place (2, 1) maps to (485, 205).
        /// </summary>
        private void InitGrid()
        {
            if (grid == null)
            {
                grid = new Vector2[8, 6];

                for (int j = 0; j < 6; j++)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        grid[i, j] = new Vector2(335 + 75 * i, 130 + 75 * j);
                    }
                }
            }
        }

        /// <summary>
        /// Money values are random multiples of 1000 and expertise a multiple of 5000; for example,
        /// a Desert roll of 1000 gives a price of 1,000,000. An unlisted type leaves all values at
        /// 0.
        /// </summary>
        private void DefineProperties()
        {
            switch (type)
            {
                case OilfieldType.Desert:

                    cprice = Tools.RandomBetween(795, 1200) * 1000;
                    costs = Tools.RandomBetween(100, 200) * 1000;
                    output = Tools.RandomBetween(50, 70) * 1000;
                    expertise = Tools.RandomBetween(2, 6) * 5000;

                    break;

                case OilfieldType.Forest:

                    cprice = Tools.RandomBetween(875, 1500) * 1000;
                    costs = Tools.RandomBetween(150, 250) * 1000;
                    output = Tools.RandomBetween(50, 85) * 1000;
                    expertise = Tools.RandomBetween(2, 6) * 5000;

                    break;

                case OilfieldType.Snow:

                    cprice = Tools.RandomBetween(1300, 1950) * 1000;
                    costs = Tools.RandomBetween(325, 525) * 1000;
                    output = Tools.RandomBetween(65, 95) * 1000;
                    expertise = Tools.RandomBetween(3, 7) * 5000;

                    break;

                case OilfieldType.Water:

                    cprice = Tools.RandomBetween(2000, 4000) * 1000;
                    costs = Tools.RandomBetween(800, 1300) * 1000;
                    output = Tools.RandomBetween(100, 175) * 1000;
                    expertise = Tools.RandomBetween(4, 8) * 5000;

                    break;
            }

            oprice = cprice;
        }

        /// <summary>
        /// Output above 1000 is cut to a small random multiple of 50 and true is returned; output
        /// at 1000 or less is left alone and false is returned, so repeated calls cut it only once.
        /// </summary>
        public bool Blank()
        {
            if (output > 1000)
            {
                output = Tools.RandomBetween(1, 8) * 50;
                return true;
            }

            return false;
        }

        // FIRE
        
        private void Burn()
        {
            // Adds burnfactor while the sum stays below 1. The step that would reach 1 calls
            // Extinguish(1) instead, which stops the fire at full damage and leaves the field
            // undrilled, so an untended fire ends by itself.
            if (damage + burnfactor < 1)
            {
                damage += burnfactor;
            }
            else
            {
                Extinguish(1);
            }
        }

        private void Regenerate()
        {
            // Lands exactly on 0 rather than going negative, so Damaged becomes false once healed.
            if (damage - regfactor > 0)
            {
                damage -= regfactor;
            }
            else
            {
                damage = 0;
            }
        }

        public int GetDailyOil(int nmd) 
        {
            // Yields nothing unless drilled with damage of at most 0.5. Otherwise output is scaled
            // by remaining health, divided by nmd and truncated; output 60000, damage 0.2 and nmd
            // 30 give 0.8 × 60000 / 30 = 1600.
            if (drilled == true && damage <= 0.5f)
            {
                return (int)((1 - damage) * output / nmd);
            }
            else
            {
                return 0;
            }
        }

        public void DryOut()
        {
            drilled = false;
        }

        /// <summary>
        /// Only raises the flag; damage grows later through Burn in UpdateField.
        /// </summary>
        public void LetItBurn()
        {
            if (isburning == false)
            {
                isburning = true;
            }
        }

        /// <summary>
        /// Ends the fire at the given damage. The field stays drilled only when that damage is 0.5
        /// or less, the same cut-off GetDailyOil uses, so Extinguish(1) leaves it dry.
        /// </summary>
        public void Extinguish(float damage)
        {
            this.damage = damage;
            drilled = (damage <= 0.5f);

            isburning = false;
        }

        /// <summary>
        /// Starts an attempt that UpdateField resolves later. Success level 0, 1 or 2 picks a
        /// shorter wait range and a higher pass threshold, succeeding when the roll is at most 4, 6
        /// or 8. Any other value leaves exttime and extresult as they were.
        /// </summary>
        public void ExtinguishSpecialist(Player extinguisher, int success)
        {
            this.extinguisher = extinguisher;
         
            isspecactive = true;

            int result = Tools.RandomBetween(0, 10);

            switch (success)
            {
                case 0:

                    exttime = Tools.RandomBetween(7, 12);
                    extresult = (result <= 4);

                    break;

                case 1:

                    exttime = Tools.RandomBetween(3, 8);
                    extresult = (result <= 6);

                    break;

                case 2:

                    exttime = Tools.RandomBetween(1, 5);
                    extresult = (result <= 8);

                    break;
            }
        }

        /// <summary>
        /// Ends both the fire and the attempt. On success the field is drilled again at its current
        /// damage. On failure it is undrilled and damage rises to a random level capped at 1:
        /// damage 0.3 with a roll of 0.9 becomes 0.9, and any roll above 1 becomes 1, leaving
        /// Extinguishable false.
        /// </summary>
        private void ExtinguishResult()
        {
            isburning = false;
            isspecactive = false;

            // SUCCESS

            if (extresult == true)
            {
                drilled = true;

                damage = MathHelper.Clamp(damage, 0, 1);

                // DamageDuration is computed from the damage just set, so the call reports the
                // post-attempt state.
                extinguisher.Telephone.MakeDirectPhoneCall(new TelephoneCall(CallType.TedSuccess, continent.Type, DamageDuration, damage));
            }

            // FAIL

            else
            {
                drilled = false;

                float f = MathHelper.Clamp(Tools.RandomBetween(0.65f, 1.1f), 0, 1);

                if (f > damage)
                {
                    damage = f;
                }

                extinguisher.Telephone.MakeDirectPhoneCall(new TelephoneCall(CallType.TedFail, continent.Type, DamageDuration, damage));
            }
        }

        public void SetExpertiseAquired()
        {
            exaquired[OI2.CurrentPlayer.ID] = true;
        }

        public void Mark(MarkingType type)
        {
            marking[OI2.CurrentPlayer.ID] = type;
        }

        /// <summary>
        /// Does nothing for an unowned field. Otherwise the price resets to the original, and that
        /// amount moves from the old owner's Investments to the new owner's.
        /// </summary>
        public void Giveaway(Player player)
        {
            if (owner != null)
            {
                cprice = oprice;
                owner.Investments -= cprice;
                player.Investments += cprice;
                owner = player;
                forsale = false;
            }
        }

        /// <summary>
        /// Removes the original price from the owner's Investments, hands the field to
        /// Player.Government and puts it back on sale at that price.
        /// </summary>
        public void Socialize()
        {
            if (owner != null)
            {
                owner.Investments -= oprice;

                owner = Player.Government;
                cprice = oprice;
                forsale = true;
            }
        }
        
        // UPDATING

        public void UpdateField()
        {
            // BURNING

            if (isburning == true)
            {
                // While a specialist is active, damage neither grows nor heals: exttime counts
                // down, and ExtinguishResult runs on the first call after it reaches 0, so exttime
                // 3 resolves on the fourth call.
                if (isspecactive == true)
                {
                    if (exttime > 0)
                    {
                        exttime--;
                    }
                    else
                    {
                        ExtinguishResult();
                    }
                }
                else
                {
                    Burn();
                }
            }

            // DAMAGED 

            else
            {
                // Healing happens only when not burning.
                Regenerate();
            }

            MathHelper.Clamp(damage, 0, 1);
        }

        #endregion

        #region Properties

        public int ID
        {
            get { return id; }
        }

        public Vector2 Position
        {
            get { return position; }
        }

        public OilfieldType Type
        {
            get { return type; }
            set { type = value; }
        }

        public Player Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        public Continent Continent
        {
            get { return continent; }
            set { continent = value; }
        }

        public bool Drilled
        {
            get { return drilled; }
            set { drilled = value; }
        }

        public bool IsForSale
        {
            get { return forsale; }
            set { forsale = value; }
        }

        public bool IsBurning
        {
            get { return isburning; }
            set { isburning = value; }
        }

        public bool Damaged
        {
            get { return damage > 0; }
        }

        public float Damage
        {
            get { return damage; }
            set { damage = value; }
        }

        /// <summary>
        /// Number of 30-call healing blocks still needed, clamped to 1..6 and truncated; damage 0.4
        /// gives about 72 / 30 = 2.4, which becomes 2, and damage 0.1 gives about 0.6, which is
        /// raised to 1.
        /// </summary>
        public int DamageDuration
        {
            get { return (int)MathHelper.Clamp(damage / regfactor / 30, 1, 6); }
        }

        public bool Extinguishable
        {
            get { return (damage < 1); }
        }

        public bool IsExtinguisherActive
        {
            get { return isspecactive; }
        }

        public int CurrentPrice
        {
            get { return cprice; }
            set { cprice = value; }
        }

        public int OriginalPrice
        {
            get { return oprice; }
            set { oprice = value; }
        }

        public int Costs
        {
            get { return costs; }
        }

        /// <summary>
        /// Ignores drilling and the 0.5 cut-off; output 80000 at damage 0.25 gives 60000.
        /// </summary>
        public int EffectiveOutput
        {
            get { return (int)((1 - damage) * output); }
        }

        public int TheoreticOutput
        {
            get { return output; }
        }

        public int ExpertiseCosts
        {
            get { return expertise; }
        }

        /// <summary>
        /// Answers for the current player only.
        /// </summary>
        public bool ExpertiseAquired
        {
            get { return exaquired[OI2.CurrentPlayer.ID]; }
        }

        #endregion

        #region Fields - static

        /// <summary>
        /// Shared counter read and advanced by GenerateID.
        /// </summary>
        static int cid = 100;

        #endregion
    }
}
