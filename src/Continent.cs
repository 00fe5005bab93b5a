/*
 * Shows one continent's 8-by-6 grid of oilfields as a drawable game component and lets the player
 * act on the selected field with a controller. Show stores the map mode, the player and the return
 * callback, reveals the fields that mode allows, and takes input focus. Stick and D-pad input move
 * the selector. Releasing A runs the mode's command through a chain of dialogs whose int callbacks
 * (the AskFor handlers) carry the flow on, and releasing B hides the map and runs the stored
 * callback. The handlers read cselection when they run, not when their dialog opened. Most
 * commands spend game days first and switch to a month-over message when the player's day count
 * says the month has ended.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace OI2
{
    public class Continent : DrawableGameComponent, IControllable
    {
        //graphics
        private SpriteBatch batch;
        /// <summary>
        /// Continent picture, drawn at the fixed screen position (295, 90) in Draw.
        /// </summary>
        private Texture2D gfxcontinent;
        /// <summary>
        /// Frame drawn around the selected field; its alpha pulses through scolor.
        /// </summary>
        private Texture2D gfxselection;
        /// <summary>
        /// One control-bar image per map mode. Draw indexes this array with (int)mtype, so the load
        /// order in LoadContent must follow MapType's integer values.
        /// </summary>
        private Texture2D[] gfxcontrols;
        
        //ui
        private SellOilfield seller;

        //data
        private Player player;
        /// <summary>
        /// Invoked by Hide with no null check, so callers of the public Show must pass a non-null
        /// callback.
        /// </summary>
        private Callback callback;

        /// <summary>
        /// Current map mode; it selects the A-button command, the control bar and which fields
        /// ShowOilfields reveals.
        /// </summary>
        private MapType mtype;
        private ContinentType ctype;
        
        /// <summary>
        /// Created after the oilfield grid exists, since it is handed this continent.
        /// </summary>
        private Economy economy;
        /// <summary>
        /// Grid indexed [x, y] with x in 0..7 and y in 0..5, matching the wrap limits in
        /// MoveSelector.
        /// </summary>
        private Oilfield[,] oilfields;
        /// <summary>
        /// Terrain per cell as read from the content file; only used while InitOilfields builds the
        /// grid.
        /// </summary>
        private OilfieldType[,] types;
        /// <summary>
        /// Sum of TheoreticOutput over all 48 fields, taken once after the blank fields are
        /// defined.
        /// </summary>
        private int maxoilvolume;
        private int numsellers;
        private int mtsupplies;
        /// <summary>
        /// Screen position of the selected field, copied from its Position whenever the selection
        /// changes.
        /// </summary>
        private Vector2 pselection;
        /// <summary>
        /// Grid coordinates of the selected field; every command handler reads the field at this
        /// index.
        /// </summary>
        private Point cselection;
        
        //animation
        private float sinx;
        /// <summary>
        /// Width of the opacity range; with 0.5..1 it is 0.5, and Update uses half of it as the
        /// sine amplitude.
        /// </summary>
        private float difference;
        private Color scolor;
        /// <summary>
        /// X is the lowest and Y the highest alpha of the selection pulse.
        /// </summary>
        private Vector2 opacityrange;

        //input
        private int tlocked;
        /// <summary>
        /// While true, stick and D-pad input is ignored; Update clears it once enough time has
        /// passed since Lock.
        /// </summary>
        bool locked;

        public Continent(ContinentType type)
            : base(OI2.Game)
        {
            // Set before InitOilfields, which picks the terrain file by this value.
            this.ctype = type;

            // Starts hidden and inactive; only Show turns drawing and updating on.
            this.Visible = false;
            this.Enabled = false;

            // Must run before ResetState, which reads the Position of field [0, 0].
            this.InitOilfields();

            this.ResetState();
            
            this.economy = new Economy(this);

            this.seller = new SellOilfield();

            this.scolor = Color.White;
            this.opacityrange = new Vector2(0.5f, 1f);
            this.difference = opacityrange.Y - opacityrange.X;

            this.DrawOrder = 2;
            // Registering with the game's component list is what makes Draw and Update get called
            // once Visible and Enabled are set.
            OI2.Game.Components.Add(this);
        }
        protected override void LoadContent()
        {
            batch = new SpriteBatch(this.GraphicsDevice);
            this.gfxcontrols = new Texture2D[5];

            // The texture name carries the continent type's integer value, e.g. type 2 loads
            // continent_2.
            this.gfxcontinent = OI2.Game.Content.Load<Texture2D>("images/worldmap/continents/continent_" + (int)this.ctype);
            this.gfxselection = OI2.Game.Content.Load<Texture2D>("images/worldmap/oselection");
            this.gfxcontrols[0] = OI2.Game.Content.Load<Texture2D>("images/worldmap/controls/controls_buy");
            this.gfxcontrols[1] = OI2.Game.Content.Load<Texture2D>("images/worldmap/controls/controls_sell");
            this.gfxcontrols[2] = OI2.Game.Content.Load<Texture2D>("images/worldmap/controls/controls_drill");
            this.gfxcontrols[3] = OI2.Game.Content.Load<Texture2D>("images/worldmap/controls/controls_expertise");
            this.gfxcontrols[4] = OI2.Game.Content.Load<Texture2D>("images/worldmap/controls/controls_information");
        }
        /// <summary>
        /// Draws continent, selection frame and the current mode's control bar in one batch; all
        /// layer depths are 0.
        /// </summary>
        public override void Draw(GameTime time)
        {
            batch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1f, 1f, 1f));
            batch.Draw(this.gfxcontinent, new Vector2(295f, 90f), null, Color.White, 0.0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
            // Shifted 4 pixels up and left so the frame sits around the field at pselection.
            batch.Draw(this.gfxselection, new Vector2(this.pselection.X - 4f, this.pselection.Y - 4f), null, scolor, 0.0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
            batch.Draw(this.gfxcontrols[(int)this.mtype], new Vector2(295f, 585f), null, Color.White, 0.0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
            batch.End();

            base.Draw(time);
        }
        public override void Update(GameTime time)
        {
            // Input lock lapses once OI2.Time has moved more than 8 past the last Lock, which caps
            // how fast a held stick repeats moves.
            if (OI2.Time - this.tlocked > 8)
                this.Unlock();

            //animation
            if (sinx < MathHelper.TwoPi)
                sinx += 0.15f;
            else
            {
                sinx = 0f;
            }
            // Alpha = sin(phase)·0.25 + 0.75 with the default range, so it swings between 0.5 (at
            // 3π/2) and 1.0 (at π/2).
            this.scolor = new Color(1f, 1f, 1f, (float)Math.Sin(sinx) * (difference / 2) + opacityrange.X + (difference / 2));

            base.Update(time);
        }

        /// <summary>
        /// Stamps the current time so Update can release the lock later.
        /// </summary>
        private void Lock()
        {
            this.tlocked = OI2.Time;
            this.locked = true;
        }
        private void Unlock()
        {
            this.locked = false;
        }

        #region IControllable Members

        /// <summary>
        /// Moves one column per lock period when the stick is past the dead zone; positive input
        /// moves right.
        /// </summary>
        public void JoyLeftX(Controller controller, ref float input)
        {
            if (!this.locked)
            {
                if (input > Globals.DEAD_ZONE)
                {
                    this.MoveSelector(Direction.Right);
                    Lock();
                }
                else if (input < -Globals.DEAD_ZONE)
                {
                    this.MoveSelector(Direction.Left);
                    Lock();
                }
            }
        }
        /// <summary>
        /// Positive input moves the selector down, negative up; input inside the dead zone does
        /// nothing.
        /// </summary>
        public void JoyLeftY(Controller controller, ref float input)
        {
            if (!this.locked)
            {
                if (input > Globals.DEAD_ZONE)
                {
                    this.MoveSelector(Direction.Down);
                    Lock();
                }
                else if (input < -Globals.DEAD_ZONE)
                {
                    this.MoveSelector(Direction.Up);
                    Lock();
                }
            }
        }
        /// <summary>
        /// Only exact ±1 values count. X is tested before Y, so a diagonal press moves only
        /// horizontally.
        /// </summary>
        public void DPad(Controller controller, ref float x, ref float y)
        {
            if (!this.locked)
            {
                if (x == 1f)
                {
                    this.MoveSelector(Direction.Right);
                    Lock();
                }
                else if (x == -1f)
                {
                    this.MoveSelector(Direction.Left);
                    Lock();
                }
                else if (y == 1f)
                {
                    this.MoveSelector(Direction.Down);
                    Lock();
                }
                else if (y == -1f)
                {
                    this.MoveSelector(Direction.Up);
                    Lock();
                }
            }
        }

        /// <summary>
        /// Runs the command for the current map mode on the field at cselection.
        /// </summary>
        public void A_R(Controller controller)
        {
            switch (this.mtype)
            {
                case MapType.BuyOilfield:

                    // Without a concession for this continent no day is spent; the player is
                    // offered one instead.
                    if (this.player.HasConcession(this.ctype))
                        if (!this.player.AddDay())
                            this.AskForBuyOilfield();
                        else
                            this.ShowMonthOverMessage();
                    else
                        Messaging.ShowDouble(IconLeft.Info, IconRight.Company, "YOU FIRST NEED TO", "BUY A CONCESSION", "FOR THIS MARKET.", "ACQUIRE ($ 2 MIO)", "CANCEL", new CallbackInt(AskForConcession), this.player, this);

                    break;

                case MapType.SellOilfield:

                    // The day is spent before the ownership check, so pressing on a field the
                    // player does not own still uses a day.
                    if (!this.player.AddDay())
                    {
                        if (this.oilfields[cselection.X, cselection.Y].Owner == this.player)
                        {
                            // A field already on sale can only have its sale cancelled; otherwise
                            // the sell screen opens and re-shows this map through Show when it
                            // closes.
                            if (this.oilfields[cselection.X, cselection.Y].IsForSale)
                                Messaging.ShowDouble(IconLeft.Question, IconRight.Company, "DO YOU WANT TO", "CANCEL THE SALES", "PROCESS ?", "YES", "NO", new CallbackInt(AskForSaleCancel), this.player, this);
                            else
                                this.seller.Show(this.oilfields[cselection.X, cselection.Y], this.player, new Callback(Show));

                            Soundbox.Play("place");
                        }
                    }
                    else
                        this.ShowMonthOverMessage();
                    
                    break;

                // Drilling spends no day here; the days come from DrillingResult.
                case MapType.DrillOilfield:

                    Oilfield o = this.oilfields[cselection.X, cselection.Y];

                    if (o.Owner == this.player)
                    {
                        if (o.Drilled)
                            Messaging.ShowSingle(IconLeft.Info, IconRight.Company, "OILFIELD ALREADY", "DRILLED.", "", "OKAY", null, this.player, this);
                        else
                            this.AskForDrill(0);

                        Soundbox.Play("place");
                    }
                    else if(o.Owner!=null)
                        Messaging.ShowSingle(IconLeft.Attention, IconRight.Company, "THIS OILFIELD", "IS NOT YOURS.", "", "OKAY", null, this.player, this);

                    break;

                case MapType.Expertise:

                    // An expertise costs two days. The second AddDay only runs when the first
                    // reports the month still open, and either one ending it shows the month-over
                    // message.
                    if (!this.player.AddDay()&&!this.player.AddDay())
                    {
                        if (!this.oilfields[cselection.X, cselection.Y].ExpertiseAquired)
                            Messaging.ShowDouble(IconLeft.Question, IconRight.Company, "DO YOU NEED", "AN EXPERTISE ?", "(" + Strings.Cash2StringF(this.oilfields[cselection.X, cselection.Y].ExpertiseCosts) + ")", "ACQUIRE", "CANCEL", new CallbackInt(AskForExpertise), this.player, this);
                        else
                            Worldmap.Expertise.Show(this.player, this, this.oilfields[cselection.X, cselection.Y]);
                    }
                    else
                        this.ShowMonthOverMessage();

                    break;
                
                case MapType.Information:
                    break;
            }
        }
        /// <summary>
        /// Closing the map also runs the callback stored by Show.
        /// </summary>
        public void B_R(Controller controller)
        {
            this.Hide();
        }
        public void JoyLeft(Controller controller, ref float x, ref float y)
        {
        }
        public void JoyRight(Controller controller, ref float x, ref float y)
        {
        }
        public void JoyRightX(Controller controller, ref float input){}
        public void JoyRightY(Controller controller, ref float input){}
        public void TriggerLeft(Controller controller, ref float input){}
        public void TriggerRight(Controller controller, ref float input){}

        public void RB_P(Controller controller) { }
        public void RB_R(Controller controller) { }
        public void LB_P(Controller controller) { }
        public void LB_R(Controller controller) { }
        public void A_P(Controller controller) { }
        public void B_P(Controller controller) { }
        public void X_P(Controller controller){}
        public void X_R(Controller controller){}
        public void Y_P(Controller controller){}
        public void Y_R(Controller controller){}
        public void LSTICK_P(Controller controller){}
        public void LSTICK_R(Controller controller){}
        public void RSTICK_P(Controller controller){}
        public void RSTICK_R(Controller controller){}
        public void BACK_P(Controller controller){}
        public void BACK_R(Controller controller){}
        public void START_P(Controller controller){}
        public void START_R(Controller controller){}

        #endregion

        #region Handling commands

        /// <summary>
        /// Offers the selected field when it has no owner, or when another player has put it up for
        /// sale; owned fields not for sale and the player's own fields are refused.
        /// </summary>
        private void AskForBuyOilfield()
        {
            Oilfield o = this.oilfields[cselection.X, cselection.Y];

            // The price is shown in millions, e.g. 2500000 becomes 2.5 before formatting.
            if (o.Owner == null)
                Messaging.ShowDouble(IconLeft.Question, IconRight.Company, "DO YOU WANT TO", "BUY THIS OILFIELD ?", "($ " + Strings.Float2String(o.CurrentPrice / 1000000f) + " MIO)", "BUY", "CANCEL", new CallbackInt(AskForBuy), this.player, this);
            else if (o.IsForSale && o.Owner != this.player)
                Messaging.ShowDouble(IconLeft.Question, IconRight.Company, "DO YOU WANT TO", "BUY THIS OILFIELD ?", "($ " + Strings.Float2String(o.CurrentPrice / 1000000f) + " MIO)", "BUY", "CANCEL", new CallbackInt(AskForBuy), this.player, this);
            else
                Messaging.ShowSingle(IconLeft.Attention, IconRight.Company, "YOU CANNOT BUY", "THIS OILFIELD.", "", "OKAY", null, this.player, this);
        }
        /// <summary>
        /// Dialog results of 0 are taken as the first button (here "ACQUIRE"). After a successful
        /// purchase, the OKAY button leads straight into AskForBuyOilfield for the same field.
        /// </summary>
        private void AskForConcession(int result)
        {
            if (result == 0)
            {
                if (this.player.AquireConcession(this.ctype))
                    Messaging.ShowSingle(IconLeft.Succeeded, IconRight.Company, "CONCESSION", "ACQUIRED.", "", "OKAY", new Callback(this.AskForBuyOilfield), this.player, this);
                else
                    Messaging.ShowSingle(IconLeft.Bankrupt, IconRight.Company, "NOT ENOUGH FUNDS", "TO ACQUIRE THE", "CONCESSION.", "OKAY", null, this.player, this);
            }
        }
        /// <summary>
        /// Once the purchase succeeds, drilling is offered only for a field that is neither drilled
        /// nor damaged.
        /// </summary>
        private void AskForBuy(int result)
        {
            if (result == 0)
            {
                Oilfield o = this.oilfields[cselection.X, cselection.Y];
                if (this.player.BuyOilfield(o))
                {
                    if(!o.Drilled&&!o.Damaged)
                        Messaging.ShowDouble(IconLeft.Question, IconRight.Company, "DO YOU WANT", "TO DRILL THE", "OILFIELD ?", "YES", "NO", new CallbackInt(this.AskForDrill), this.player, this);
                }
                else
                    Messaging.ShowSingle(IconLeft.Bankrupt, IconRight.Company, "NOT ENOUGH FUNDS", "TO BUY THE", "OILFIELD.", "OKAY", null, this.player, this);
            }
        }
        private void AskForDrill(int result)
        {
            if (result == 0)
            {
                Oilfield o = this.oilfields[cselection.X, cselection.Y];

                // A damaged field cannot be drilled. Otherwise the player chooses between the
                // drilling game (first button) and the paid specialist.
                if (!o.Damaged)
                    Messaging.ShowDouble(IconLeft.Question, IconRight.Company, "DO YOU NEED A", "SPECIALIST ?", "($ " + Strings.Float2String(this.player.DrillingSpecialistPrice / 1000000f) + " MIO)", "DO IT YOURSELF", "SPECIALIST", new CallbackInt(AskForSpecialist), this.player, this);
                else
                    Messaging.ShowSingle(IconLeft.Fire, IconRight.Company, "SORRY, THIS OIL-", "FIELD IS STILL", "DAMAGED.", "OKAY", null, this.player, this);
            }
        }
        private void AskForSpecialist(int result)
        {
            Oilfield o = this.oilfields[cselection.X, cselection.Y];
            if (result == 0)
            {
                // The difficulty rises with OI2.Year: 0 easy, 1 medium, 2 and 3 hard, any other
                // value impossible.
                switch (OI2.Year)
                {
                    case 0: 
                        Player.Drilling.Show(Difficulty.Easy, o, player, new CallbackBoolInt(DrillingResult)); 
                        break;
                    case 1: 
                        Player.Drilling.Show(Difficulty.Medium, o, player, new CallbackBoolInt(DrillingResult)); 
                        break;
                    case 2: 
                        Player.Drilling.Show(Difficulty.Hard, o, player, new CallbackBoolInt(DrillingResult)); 
                        break;
                    case 3: 
                        Player.Drilling.Show(Difficulty.Hard, o, player, new CallbackBoolInt(DrillingResult)); 
                        break;
                    default: 
                        Player.Drilling.Show(Difficulty.Impossible, o, player, new CallbackBoolInt(DrillingResult)); 
                        break;
                }
            }
            else
            {
                // A specialist marks the field drilled at once, without the game and without
                // spending days here.
                if (this.player.EmployDrillingSpecialist())
                    o.Drilled = true;
                else
                    Messaging.ShowSingle(IconLeft.Bankrupt, IconRight.Company, "INSUFFICIENT FUNDS", "TO EMPLOY THE", "SPECIALIST.", "OKAY", null, this.player, this);
            }
        }
        /// <summary>
        /// Result 0 ("YES") takes the selected field off the market.
        /// </summary>
        private void AskForSaleCancel(int result)
        {
            if (result == 0)
                this.oilfields[cselection.X, cselection.Y].IsForSale = false;
        }
        /// <summary>
        /// The expertise screen opens only after the player has paid the field's ExpertiseCosts.
        /// </summary>
        private void AskForExpertise(int result)
        {
            Oilfield o = this.oilfields[cselection.X, cselection.Y];
            if (result == 0)
            {
                if (this.player.AquireExpertise(o.ExpertiseCosts))
                    Worldmap.Expertise.Show(this.player, this, o);
                else
                    Messaging.ShowSingle(IconLeft.Bankrupt, IconRight.Company, "INSUFFICIENT FUNDS", "TO ACQUIRE THE", "EXPERTISE.", "OKAY", null, this.player, this);
            }
        }
        /// <summary>
        /// Callback from the drilling game: it stores the outcome, then charges the elapsed days
        /// and 20000 per day, e.g. 5 days cost 100000.
        /// </summary>
        private void DrillingResult(bool result,int days)
        {
            // A failed attempt writes false, so the field stays undrilled.
            this.oilfields[cselection.X, cselection.Y].Drilled = result;

            this.player.AddDays(days);
            this.player.MakeAbsoluteTransaction(-(days * 20000));

            // Re-shows this map and takes focus back before the result message opens.
            this.Show();

            if(result)
                Messaging.ShowResult(IconLeft.Driller, IconRight.Company, "DRILLING", "SUCCESSFUL", "DURATION: ", "COSTS: ","", (days).ToString()+" DAYS", Strings.Cash2StringF(days * 20000),"","OKAY", null, this.player, this);
            else
                Messaging.ShowResult(IconLeft.Driller, IconRight.Company, "DRILLING", "FAILED", "DURATION: ", "COSTS: ", "", (days).ToString() + " DAYS", Strings.Cash2StringF(days * 20000), "", "OKAY", null, this.player, this);

        }
        #endregion

        /// <summary>
        /// Clears the counters exposed as LastMonthSellers and LastMonthTotalSupplies.
        /// </summary>
        public void ResetMonthlyTotalSupplies()
        {
            this.numsellers = 0;
            this.mtsupplies = 0;
        }

        #region Oilfield Helper Methods
        /// <summary>
        /// Builds the 8-by-6 grid from the terrain file, then blanks a random number of fields and
        /// only after that sums the maximum oil volume.
        /// </summary>
        private void InitOilfields()
        {
            this.ReadOilfieldTypes((int)this.ctype);
            this.oilfields = new Oilfield[8, 6];
            // ReadOilfieldTypes always allocates types, even when reading fails, so every cell
            // gets an Oilfield; cells the file did not set keep OilfieldType's default value.
            if (this.types != null)
            {
                for (int i = 0; i < 6; i++)
                {
                    for (int j = 0; j < 8; j++)
                    {
                        this.oilfields[j, i] = new Oilfield(new Point(j, i), this.types[j, i], this);
                    }
                }
            }

            int blanks = Tools.RandomBetween(3, 7);
            for (int k = 0; k < blanks; k++)
            {
                this.DefineBlankOilfield();
            }

            // Summed after blanking, so blanked fields add whatever TheoreticOutput they report
            // after Blank.
            foreach (Oilfield o in this.oilfields)
            {
                this.maxoilvolume += o.TheoreticOutput;
            }
        }
        /// <summary>
        /// Picks a random cell and retries with a new one whenever Blank returns false, so each
        /// call ends with one Blank call that returned true.
        /// </summary>
        private void DefineBlankOilfield()
        {
            int i = Tools.RandomBetween(0, 8);
            int j = Tools.RandomBetween(0, 6);

            if (!this.oilfields[i, j].Blank())
                this.DefineBlankOilfield();
        }
        /// <summary>
        /// Reads colon-separated rows of one-letter terrain codes. Lines starting with '#' are
        /// skipped, and every other line fills the next grid row from its first 8 cells.
        /// </summary>
        private void ReadOilfieldTypes(int continent)
        {
            this.types = new OilfieldType[8, 6];
            
            try
            {
                int row = 0;
                string line = "";
                using System.IO.StreamReader streamReader = new System.IO.StreamReader(TitleContainer.OpenStream("Content/text/worldmap/oilfields_" + continent + ".csv"));
                while ((line = streamReader.ReadLine()) != null)
                {
                    string[] cells = line.Split(new char[]{':'});
                    // An empty line makes Substring throw, which ends reading through the catch
                    // below and leaves the remaining rows at default types.
                    if (!cells[0].Substring(0, 1).Equals("#"))
                    {
                        for (int i = 0; i < 8; i++)
                        {
                            string key;
                            // ToUpper makes the codes case-insensitive. Codes other than D, F, W
                            // or S leave the cell unchanged.
                            if ((key = cells[i].ToUpper()) != null)
                            {
                                if (!(key == "D"))
                                {
                                    if (!(key == "F"))
                                    {
                                        if (!(key == "W"))
                                        {
                                            if (key == "S")
                                            {
                                                this.types[i, row] = OilfieldType.Snow;
                                            }
                                        }
                                        else
                                        {
                                            this.types[i, row] = OilfieldType.Water;
                                        }
                                    }
                                    else
                                    {
                                        this.types[i, row] = OilfieldType.Forest;
                                    }
                                }
                                else
                                {
                                    this.types[i, row] = OilfieldType.Desert;
                                }
                            }
                        }
                        // Only counted for non-comment lines. A seventh data row, or a line with
                        // fewer than 8 cells, throws and is caught below.
                        row++;
                    }
                }
                streamReader.Close();
            }
            catch (Exception e)
            {
                // Errors are only logged; the grid is then built from whatever types were set so
                // far.
                Console.WriteLine(e.Message);
            }
        }
        /// <summary>
        /// Moves one cell and wraps at the edges, e.g. Right from x = 7 goes to x = 0 and Up from y
        /// = 0 goes to y = 5.
        /// </summary>
        private void MoveSelector(Direction direction)
        {
            switch (direction)
            {
                case Direction.Up:
                    if (this.cselection.Y > 0)
                        this.cselection.Y--;
                    else
                        this.cselection.Y = 5;
                    break;
                case Direction.Down:
                    if (this.cselection.Y < 5)
                        this.cselection.Y++;
                    else
                        this.cselection.Y = 0;
                    break;
                case Direction.Left:
                    if (this.cselection.X > 0)
                        this.cselection.X--;
                    else
                        this.cselection.X = 7;
                    break;
                case Direction.Right:
                    if (this.cselection.X < 7)
                        this.cselection.X++;
                    else
                        this.cselection.X = 0;
                    break;
            }
            // Keeps the drawn frame in step with the grid coordinates.
            this.pselection = this.oilfields[cselection.X, cselection.Y].Position;
            Soundbox.Play("place");
        }
        /// <summary>
        /// Puts the selection on the top-left field [0, 0]. The constructor relies on the grid
        /// already existing here.
        /// </summary>
        public void ResetState()
        {
            this.cselection = Point.Zero;
            this.pselection = this.oilfields[cselection.X, cselection.Y].Position;
        }
        #endregion

        #region Properties
        public ContinentType Type
        {
            get { return this.ctype; }
        }
        public Economy Economy
        {
            get { return this.economy; }
        }
        /// <summary>
        /// Hands out the grid array itself, so callers change the same fields this class uses.
        /// </summary>
        public Oilfield[,] Oilfields
        {
            get { return this.oilfields; }
        }
        public int MaxOilVolume
        {
            get { return this.maxoilvolume; }
        }
        public int LastMonthSellers
        {
            get { return this.numsellers; }
            set { this.numsellers = value; }
        }
        public int LastMonthTotalSupplies
        {
            get { return this.mtsupplies; }
            set { this.mtsupplies = value; }
        }
        #endregion

        #region continent management

        /// <summary>
        /// Entry point for opening the map: stores the mode, acting player and close callback, then
        /// shows the map.
        /// </summary>
        public void Show(MapType type,Player player, Callback callback)
        {
            this.mtype = type;
            this.player = player;
            this.callback = callback;

            this.Show();
        }
        /// <summary>
        /// Used again after the sell screen and the drilling game, so the map returns with focus
        /// without changing its mode or player.
        /// </summary>
        private void Show()
        {
            this.ShowOilfields();
            this.player.Focus = this;
            this.Enabled = true;
            this.Visible = true;
            Soundbox.Play("map_fade_in");
        }
        /// <summary>
        /// The stored callback runs last, after the fields are hidden and the component is
        /// disabled.
        /// </summary>
        private void Hide()
        {
            this.HideOilfields();
            this.Enabled = false;
            this.Visible = false;
            Soundbox.Play("map_fade_out");
            this.callback();
        }

        /// <summary>
        /// Sell and drill modes reveal only the player's own fields; the other modes reveal all 48.
        /// Nothing is set back to hidden here, since HideOilfields does that on Hide.
        /// </summary>
        private void ShowOilfields()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    switch (this.mtype)
                    {
                        case MapType.BuyOilfield:
                            this.oilfields[j, i].Visible = true;
                            break;
                        case MapType.SellOilfield:
                            if (this.oilfields[j, i].Owner == player)
                                this.oilfields[j, i].Visible = true;
                            break;
                        case MapType.DrillOilfield:
                            if (this.oilfields[j, i].Owner == player)
                                this.oilfields[j, i].Visible = true;
                            break;
                        case MapType.Expertise:
                            this.oilfields[j, i].Visible = true;
                            break;
                        case MapType.Information:
                            this.oilfields[j, i].Visible = true;
                            break;
                    }
                }
            }
        }
        private void HideOilfields()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    this.oilfields[j, i].Visible = false;
                }
            }
        }

        /// <summary>
        /// Its OKAY button starts the fade back to the office.
        /// </summary>
        private void ShowMonthOverMessage()
        {
            Messaging.ShowSingle(IconLeft.Stop, IconRight.Company, "SORRY, THE MONTH", "IS OVER.", "", "OKAY", new Callback(this.MonthOverResult), this.player, this);
        }
        private void MonthOverResult()
        {
            // Passes FadeToOffice and the player's FinishMonth to the blender as its two
            // callbacks.
            OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(FadeToOffice), new Callback(this.player.FinishMonth), Globals.BLEND_FACTOR_MEDIUM);
        }
        /// <summary>
        /// Hide also runs the stored close callback before the worldmap and computer are shut down
        /// and the office is shown.
        /// </summary>
        private void FadeToOffice()
        {
            this.Hide();
            Player.Worldmap.Shutdown();
            this.player.Computer.Shutdown();
            this.player.Office.Show();
        }
        #endregion
    }
}
