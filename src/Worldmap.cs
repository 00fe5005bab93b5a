/*
 * Full-screen world map on which a player picks one of nine continents for the current map mode.
 * Show(type, player, callback) stores the mode, player and return callback, refreshes the header
 * strings, moves the player's input focus here and enables drawing and updates. The left stick and
 * D-pad step the selection through a fixed neighbour table, with a short lock after each step. A
 * opens the BuyTank or SellOil screen or the continent's own screen, passing the private Show as
 * the return callback so the map comes back afterwards. B fades out, and Hide then runs the stored
 * callback. In trial mode, outside Information mode, only three demo continents open; the rest are
 * marked with an overlay and lead to a purchase prompt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace OI2
{
    /// <summary>
    /// As an IControllable it gets controller events while it is the player's Focus. It is a game
    /// component that is added to OI2.Game.Components when constructed.
    /// </summary>
    public class Worldmap : DrawableGameComponent, IControllable
    {
        private SpriteBatch batch;
        private Texture2D gfxselection;
        private Texture2D gfxbackground;
        private Texture2D gfxicons;
        private Texture2D gfxtype;
        private Texture2D gfxfullversion;

        /// <summary>
        /// Screen position of each continent marker, indexed by (int)ContinentType. The trial
        /// overlay and the selection frame are both drawn 4 pixels up and to the left of these
        /// points.
        /// </summary>
        private Vector2[] pcontinents;
        /// <summary>
        /// Currently selected continent. It is assigned only from GetContinent, so it is always one
        /// of the entries in continents.
        /// </summary>
        private Continent ccontinent;
        private Player player;
        private Callback callback;
        private MapType type;
        private List<Continent> continents;

        /// <summary>
        /// The BuyTank, SellOil and Expertise screens are static, so every Worldmap shares them;
        /// the Init methods create each one only on its first construction.
        /// </summary>
        private static BuyTank buytank;
        private static SellOil selloil;
        private static Expertise expertise;

        private string strcompany;
        private string strcapital;
        private string strcontinent;
        /// <summary>
        /// Row of the map-type description strip to draw; rows are 25 pixels tall. UpdateStrings
        /// sets it from the map mode.
        /// </summary>
        private int inttype;

        /// <summary>
        /// ContinentType values that stay selectable in trial mode, filled by InitContinents.
        /// </summary>
        private List<int> democontinents;

        /// <summary>
        /// Value of OI2.Time at the last selection step. While locked is set, stick and D-pad input
        /// is ignored until Update sees that more than 8 OI2.Time units have passed, so a held
        /// stick moves the selection in timed steps instead of on every frame.
        /// </summary>
        private int tlocked;
        private bool locked;

        /// <summary>
        /// InitContinents must run before ResetState, which reads the continents list. The map
        /// starts disabled and hidden until Show is called.
        /// </summary>
        public Worldmap() : base(OI2.Game)
        {
            this.InitContinents();
            this.InitExpertise();
            this.InitBuyTank();
            this.InitSellOil();
            this.ResetState();

            DrawOrder = 1;
            Enabled = false;
            Visible = false;
            OI2.Game.Components.Add(this);
        }
        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);

            gfxbackground = OI2.Game.Content.Load<Texture2D>("images/worldmap/worldmap");
            gfxselection = OI2.Game.Content.Load<Texture2D>("images/worldmap/cselection");
            gfxicons = OI2.Game.Content.Load<Texture2D>("images/messaging/icons2");
            gfxtype = OI2.Game.Content.Load<Texture2D>("images/worldmap/worldmap_description");
            gfxfullversion = OI2.Game.Content.Load<Texture2D>("images/worldmap/fullversion");
        }
        public override void Draw(GameTime time)
        {
            batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1));

            batch.Draw(gfxbackground, Vector2.Zero, null, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
            // icons2 is a strip of 87-pixel square cells, and the map-type icons start at cell 12.
            // MapType value 2, for example, reads the cell at x = 87 * 14 = 1218. The cell is
            // scaled to 50 pixels.
            batch.Draw(gfxicons, new Vector2(160, 538), new Rectangle(87 * 12 + 87 * (int)type, 0, 87, 87), Color.White, 0, Vector2.Zero, new Vector2(50f / 87f, 50f / 87f), SpriteEffects.None, 0);

            batch.DrawString(Fonts.GetFont(22), strcompany, new Vector2(156, 77), Color.White);
            // Right-aligns the cash string so that it ends at x = 1133, whatever its length.
            batch.DrawString(Fonts.GetFont(22), strcapital, new Vector2(1133 - Fonts.GetFont(22).MeasureString(strcapital).X, 77), Color.White);

            batch.DrawString(Fonts.GetFont(22), strcontinent, new Vector2(156, 610), Color.White);

            // Source rectangle selects row inttype of the description strip; for example, inttype
            // 3 reads y from 75 to 100.
            batch.Draw(gfxtype, new Vector2(128 + gfxtype.Width / 2, 551), new Rectangle(0, inttype * 25, 200, 25), Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
            
            // Assumes the continent types take the values 0 to 8, the same indexes used by
            // pcontinents.
            if (Guide.IsTrialMode && type != MapType.Information)
            {
                for (int c = 0; c < 9; c++)
                {
                    if (!IsDemoContinent((ContinentType)c))
                    {
                        batch.Draw(gfxfullversion, new Vector2(pcontinents[c].X - 4, pcontinents[c].Y - 4), null, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
                    }
                }
            }

            // Drawn after the trial overlays so that the selection frame stays on top of them.
            batch.Draw(gfxselection, new Vector2(pcontinents[(int)ccontinent.Type].X - 4, pcontinents[(int)ccontinent.Type].Y - 4), null, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);

            batch.End();

            base.Draw(time);
        }
        public override void Update(GameTime time)
        {
            // Clears the input lock once more than 8 OI2.Time units have passed since the last
            // step; this runs every frame while the map is enabled.
            if ((OI2.Time - tlocked) > 8) Unlock();

            base.Update(time);
        }
        private void Lock() { tlocked = OI2.Time; locked = true; }
        private void Unlock() { locked = false; }

        /// <summary>
        /// Input must pass Globals.DEAD_ZONE in either direction before the selection moves. Each
        /// step then sets the lock, so one push moves the selection by a single continent.
        /// </summary>
        public void JoyLeftX(Controller controller, ref float input)
        {
            if (!locked)
            {
                if (input > Globals.DEAD_ZONE) { SelectContinent(Direction.Right); Lock(); }
                else if (input < -Globals.DEAD_ZONE) { SelectContinent(Direction.Left); Lock(); }
            }
        }
        public void JoyLeftY(Controller controller, ref float input)
        {
            if (!locked)
            {
                if (input > Globals.DEAD_ZONE) { SelectContinent(Direction.Down); Lock(); }
                else if (input < -Globals.DEAD_ZONE) { SelectContinent(Direction.Up); Lock(); }
            }
        }
        /// <summary>
        /// x is tested before y, so a diagonal press such as x = 1, y = -1 moves right only.
        /// </summary>
        public void DPad(Controller controller, ref float x, ref float y)
        {
            if (!locked)
            {
                if (x == 1) { SelectContinent(Direction.Right); Lock(); }
                else if (x == -1) { SelectContinent(Direction.Left); Lock(); }
                else if (y == 1) { SelectContinent(Direction.Down); Lock(); }
                else if (y == -1) { SelectContinent(Direction.Up); Lock(); }
            }
        }
        /// <summary>
        /// Runs when A is released. In trial mode, Information mode opens any continent, while
        /// other modes open only demo continents and offer a purchase box for the rest. Outside
        /// trial mode every continent opens. The screen that opens receives Show as its callback,
        /// which brings the map back.
        /// </summary>
        public void A_R(Controller controller)
        {
            if (Guide.IsTrialMode)
            {
                if (type != MapType.Information)
                {
                    if (IsDemoContinent(ccontinent.Type))
                    {
                        if (type == MapType.BuyTank) buytank.Show(ccontinent, player, new Callback(Show));
                        else if (type == MapType.SellOil) selloil.Show(ccontinent, player, new Callback(Show));
                        else ccontinent.Show(type, player, new Callback(Show));
                    }
                    else
                    {
                        MessageBoxIcon icon = MessageBoxIcon.None;
                        // The Yes option's callback is Purchase below, which opens the marketplace
                        // for this player's controller.
                        string message = "This continent available only in the full version of the game.\n\nWould you like to purchase Oil Magnate ?";
                        List<MessagingOptionX> options = new List<MessagingOptionX>();
                        options.Add(new MessagingOptionX("Yes. Unlock the full game.", new Callback(Purchase)));
                        options.Add(new MessagingOptionX("No. Just continue.", null));
                        MessagingX.Show(icon, message, options, null);
                    }
                }
                else ccontinent.Show(type, player, new Callback(Show));
            }
            else
            {
                if (type == MapType.BuyTank) buytank.Show(ccontinent, player, new Callback(Show));
                else if (type == MapType.SellOil) selloil.Show(ccontinent, player, new Callback(Show));
                else ccontinent.Show(type, player, new Callback(Show));
            }
        }
        public void B_R(Controller controller)
        {
            // Passes Hide to the blender as the first callback and null as the second. Hide then
            // disables the map and hands control back through the stored callback.
            OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(Hide), null, Globals.BLEND_FACTOR_MEDIUM);
            Soundbox.Play("map_fade_out");
        }

        /// <summary>
        /// The other IControllable handlers are empty, so those buttons and sticks do nothing on
        /// the map.
        /// </summary>
        public void JoyLeft(Controller controller, ref float x, ref float y) { }
        public void JoyRight(Controller controller, ref float x, ref float y) { }
        public void JoyRightX(Controller controller, ref float input) { }
        public void JoyRightY(Controller controller, ref float input) { }
        public void TriggerLeft(Controller controller, ref float input) { }
        public void TriggerRight(Controller controller, ref float input) { }
        public void RB_P(Controller controller) { }
        public void RB_R(Controller controller) { }
        public void LB_P(Controller controller) { }
        public void LB_R(Controller controller) { }
        public void A_P(Controller controller) { }
        public void B_P(Controller controller) { }
        public void X_P(Controller controller) { }
        public void X_R(Controller controller) { }
        public void Y_P(Controller controller) { }
        public void Y_R(Controller controller) { }
        public void LSTICK_P(Controller controller) { }
        public void LSTICK_R(Controller controller) { }
        public void RSTICK_P(Controller controller) { }
        public void RSTICK_R(Controller controller) { }
        public void BACK_P(Controller controller) { }
        public void BACK_R(Controller controller) { }
        public void START_P(Controller controller) { }
        public void START_R(Controller controller) { }

        /// <summary>
        /// continents is filled in ContinentType order, so continents[(int)type] is the continent
        /// of that type; GetContinent and WorldOilOutput rely on this.
        /// </summary>
        private void InitContinents()
        {
            pcontinents = new Vector2[9];
            pcontinents[(int)ContinentType.Alaska] = new Vector2(158, 118);
            pcontinents[(int)ContinentType.NorthAmerica] = new Vector2(309, 118);
            pcontinents[(int)ContinentType.CentralAmerica] = new Vector2(286, 233);
            pcontinents[(int)ContinentType.SouthAmerica] = new Vector2(402, 347);

            pcontinents[(int)ContinentType.Europe] = new Vector2(599, 151);
            pcontinents[(int)ContinentType.Russia] = new Vector2(749, 151);
            pcontinents[(int)ContinentType.GolfRegion] = new Vector2(705, 266);
            pcontinents[(int)ContinentType.Indochine] = new Vector2(895, 288);
            pcontinents[(int)ContinentType.Australia] = new Vector2(948, 402);

            continents = new List<Continent>();
            for (int c = 0; c < 9; c++) continents.Add(new Continent((ContinentType)c));

            // Central America, Europe and the Golf region are the trial continents checked by
            // IsDemoContinent.
            democontinents = new List<int>();
            democontinents.Add((int)ContinentType.CentralAmerica);
            democontinents.Add((int)ContinentType.Europe);
            democontinents.Add((int)ContinentType.GolfRegion);
        }
        /// <summary>
        /// The null check keeps an existing shared Expertise screen when another Worldmap is
        /// constructed.
        /// </summary>
        private void InitExpertise() { if (expertise == null) expertise = new Expertise(); }
        private void InitBuyTank() { if (buytank == null) buytank = new BuyTank(); }
        private void InitSellOil() { if (selloil == null) selloil = new SellOil(); }
        /// <summary>
        /// Fixed neighbour table. Some moves wrap across the map edges: Alaska Left goes to Russia,
        /// and Russia Right goes back to Alaska. In some rows two directions share one target; for
        /// example, Europe Up and Down both lead to the Golf region, and Australia Left and Right
        /// both lead to South America.
        /// </summary>
        private void SelectContinent(Direction direction)
        {
            switch (ccontinent.Type)
            {
                case ContinentType.Alaska:
                    switch (direction)
                    {
                        case Direction.Up: ccontinent = this.GetContinent(ContinentType.SouthAmerica); break;
                        case Direction.Down: ccontinent = this.GetContinent(ContinentType.CentralAmerica); break;
                        case Direction.Left: ccontinent = this.GetContinent(ContinentType.Russia); break;
                        case Direction.Right: ccontinent = this.GetContinent(ContinentType.NorthAmerica); break;
                    } break;
                case ContinentType.NorthAmerica:
                    switch (direction)
                    {
                        case Direction.Up: ccontinent = this.GetContinent(ContinentType.SouthAmerica); break;
                        case Direction.Down: ccontinent = this.GetContinent(ContinentType.CentralAmerica); break;
                        case Direction.Left: ccontinent = this.GetContinent(ContinentType.Alaska); break;
                        case Direction.Right: ccontinent = this.GetContinent(ContinentType.Europe); break;
                    } break;
                case ContinentType.CentralAmerica:
                    switch (direction)
                    {
                        case Direction.Up: ccontinent = this.GetContinent(ContinentType.NorthAmerica); break;
                        case Direction.Down: ccontinent = this.GetContinent(ContinentType.SouthAmerica); break;
                        case Direction.Left: ccontinent = this.GetContinent(ContinentType.Indochine); break;
                        case Direction.Right: ccontinent = this.GetContinent(ContinentType.GolfRegion); break;
                    } break;
                case ContinentType.SouthAmerica:
                    switch (direction)
                    {
                        case Direction.Up: ccontinent = this.GetContinent(ContinentType.CentralAmerica); break;
                        case Direction.Down: ccontinent = this.GetContinent(ContinentType.NorthAmerica); break;
                        case Direction.Left: ccontinent = this.GetContinent(ContinentType.Australia); break;
                        case Direction.Right: ccontinent = this.GetContinent(ContinentType.Australia); break;
                    } break;
                case ContinentType.Europe:
                    switch (direction)
                    {
                        case Direction.Up: ccontinent = this.GetContinent(ContinentType.GolfRegion); break;
                        case Direction.Down: ccontinent = this.GetContinent(ContinentType.GolfRegion); break;
                        case Direction.Left: ccontinent = this.GetContinent(ContinentType.NorthAmerica); break;
                        case Direction.Right: ccontinent = this.GetContinent(ContinentType.Russia); break;
                    } break;
                case ContinentType.Russia:
                    switch (direction)
                    {
                        case Direction.Up: ccontinent = this.GetContinent(ContinentType.GolfRegion); break;
                        case Direction.Down: ccontinent = this.GetContinent(ContinentType.GolfRegion); break;
                        case Direction.Left: ccontinent = this.GetContinent(ContinentType.Europe); break;
                        case Direction.Right: ccontinent = this.GetContinent(ContinentType.Alaska); break;
                    } break;
                case ContinentType.GolfRegion:
                    switch (direction)
                    {
                        case Direction.Up: ccontinent = this.GetContinent(ContinentType.Europe); break;
                        case Direction.Down: ccontinent = this.GetContinent(ContinentType.Europe); break;
                        case Direction.Left: ccontinent = this.GetContinent(ContinentType.CentralAmerica); break;
                        case Direction.Right: ccontinent = this.GetContinent(ContinentType.Indochine); break;
                    } break;
                case ContinentType.Indochine:
                    switch (direction)
                    {
                        case Direction.Up: ccontinent = this.GetContinent(ContinentType.Russia); break;
                        case Direction.Down: ccontinent = this.GetContinent(ContinentType.Australia); break;
                        case Direction.Left: ccontinent = this.GetContinent(ContinentType.GolfRegion); break;
                        case Direction.Right: ccontinent = this.GetContinent(ContinentType.CentralAmerica); break;
                    } break;
                case ContinentType.Australia:
                    switch (direction)
                    {
                        case Direction.Up: ccontinent = this.GetContinent(ContinentType.Indochine); break;
                        case Direction.Down: ccontinent = this.GetContinent(ContinentType.Indochine); break;
                        case Direction.Left: ccontinent = this.GetContinent(ContinentType.SouthAmerica); break;
                        case Direction.Right: ccontinent = this.GetContinent(ContinentType.SouthAmerica); break;
                    } break;
            }

            // Only the continent label is refreshed here; the company and cash strings keep the
            // values set by UpdateStrings.
            strcontinent = Strings.Continent2String(ccontinent.Type);
            Soundbox.Play("place");
        }
        private Continent GetContinent(ContinentType type) { return continents[(int)type]; }

        /// <summary>
        /// Resets all nine continents and puts the selection back on Europe. The map mode, player
        /// and callback are left unchanged.
        /// </summary>
        public void ResetState()
        {
            for (int c = 0; c < 9; c++) this.GetContinent((ContinentType)c).ResetState();
            ccontinent = this.GetContinent(ContinentType.Europe);
        }
        /// <summary>
        /// Does nothing until Show has supplied a player. A MapType without a case here gets
        /// description row 7.
        /// </summary>
        public void UpdateStrings()
        {
            if (player != null)
            {
                strcompany = Strings.Company2String(player.Company);
                strcapital = Strings.Cash2StringF(player.Cash);
                strcontinent = Strings.Continent2String(ccontinent.Type);

                switch (type)
                {
                    case MapType.BuyOilfield: inttype = 0; break;
                    case MapType.SellOilfield: inttype = 1; break;
                    case MapType.BuyTank: inttype = 2; break;
                    case MapType.SellOil: inttype = 3; break;
                    case MapType.DrillOilfield: inttype = 4; break;
                    case MapType.Expertise: inttype = 5; break;
                    case MapType.Information: inttype = 6; break;
                    default: inttype = 7; break;
                }
            }
        }
        /// <summary>
        /// Linear search of the three-entry demo list.
        /// </summary>
        public bool IsDemoContinent(ContinentType type)
        {
            for (int c = 0; c < democontinents.Count; c++)
            {
                if (democontinents[c] == (int)type) return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the stored player's controller index, so it needs Show to have run first.
        /// </summary>
        public void Purchase() { Tools.Purchase(player.Index); }

        public static Expertise Expertise { get { return expertise; } }
        public List<Continent> Continents { get { return continents; } }
        public MapType Type { get { return type; } }
        /// <summary>
        /// Sum of MaxOilVolume over the nine continents, recomputed on every read.
        /// </summary>
        public int WorldOilOutput { get { int output = 0; for (int c = 0; c < 9; c++) output += continents[c].MaxOilVolume; return output; } }

        /// <summary>
        /// Entry point for other screens. The type, player and callback stored here are reused each
        /// time a sub-screen returns through the private Show.
        /// </summary>
        public void Show(MapType type, Player player, Callback callback)
        {
            this.type = type;
            this.player = player;
            this.callback = callback;

            this.Show();
        }
        /// <summary>
        /// Also the return callback for the BuyTank, SellOil and continent screens. It refreshes
        /// the strings, because the player's cash may have changed, and takes back input focus.
        /// </summary>
        private void Show()
        {
            UpdateStrings();

            Soundbox.Play("map_fade_in");
            player.Focus = this;
            Enabled = true;
            Visible = true;
        }
        /// <summary>
        /// Disables the map before invoking the callback, so the caller gets control back with the
        /// map already off. It needs a non-null callback from Show.
        /// </summary>
        private void Hide()
        {
            Enabled = false;
            Visible = false;
            callback.Invoke();
        }
        /// <summary>
        /// Hides the map without invoking the callback, unlike Hide.
        /// </summary>
        public void Shutdown()
        {
            Enabled = false;
            Visible = false;
        }
    }
}
