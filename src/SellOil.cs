/*
 * Runs the oil-selling window for one continent. Show(continent, player, callback) first spends a
 * day with player.AddDay; when the month is over, a message leads through a blend to
 * player.FinishMonth and the office. Otherwise the window opens with price and demand from the
 * continent's economy and stock from the player's tank there. Stick or D-pad moves 20000 barrels
 * at a time between stock and sale quantity. A release commits, either at once or through a
 * pipeline minigame after a random draw; A and B release both end in the caller's callback.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace OI2 {
    public class SellOil : DrawableGameComponent, IControllable {
        SpriteBatch batch;
        Texture2D gfxwindow;
        Player player;
        Callback callback;
        Continent continent;
        PriceLine priceline;

        /// <summary>
        /// Input lock like the newspaper's, but released after more than 5 units of OI2.Time.
        /// </summary>
        private int tlocked;
        private bool locked;

        /// <summary>
        /// price and demand are copied from the economy at opening; stock starts as the tank
        /// content and quantity moves out of it, so stock plus quantity stays equal to that content
        /// and profit stays quantity times price.
        /// </summary>
        private int price, demand, stock, quantity, profit;
        string strprice = "", strdemand = "", strstock = "", strquantity = "", strprofit = "";

        public SellOil()
            : base(OI2.Game) {
            Visible = false;
            Enabled = false;
            // Created once; Show and Hide only toggle its visibility.
            priceline = new PriceLine();
            DrawOrder = 2;
            OI2.Game.Components.Add(this);
        }
        protected override void LoadContent() {
            batch = new SpriteBatch(GraphicsDevice);
            gfxwindow = OI2.Game.Content.Load<Texture2D>("images/worldmap/oil/oil_ui");
        }
        public override void Draw(GameTime time) {
            batch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1.0f));
            batch.Draw(gfxwindow, new Vector2(226, 121), Color.White);
            batch.Draw(player.gfxcompany, new Vector2(295, 242), Color.White);
            // The price is centred on x 340; the four values below are right-aligned against x 925
            // by subtracting their full measured width.
            batch.DrawString(Fonts.GetFont(60), strprice, new Vector2(340 - Fonts.GetFont(60).MeasureString(strprice).X / 2, 440), Color.White);
            batch.DrawString(Fonts.GetFont(20), strdemand, new Vector2(925 - Fonts.GetFont(20).MeasureString(strdemand).X, 398), Color.White);
            batch.DrawString(Fonts.GetFont(20), strstock, new Vector2(925 - Fonts.GetFont(20).MeasureString(strstock).X, 425), Color.White);
            batch.DrawString(Fonts.GetFont(20), strquantity, new Vector2(925 - Fonts.GetFont(20).MeasureString(strquantity).X, 460), Color.White);
            batch.DrawString(Fonts.GetFont(20), strprofit, new Vector2(925 - Fonts.GetFont(20).MeasureString(strprofit).X, 487), Color.White);
            batch.End();
            base.Draw(time);
        }
        public override void Update(GameTime time) {
            if ((OI2.Time - tlocked) > 5) Unlock();
            base.Update(time);
        }

        void Lock() {
            tlocked = OI2.Time;
            locked = true;
        }

        void Unlock() {
            locked = false;
        }

        #region IControllable Members

        /// <summary>
        /// Negative input past the dead zone adds 20000 barrels to the sale and positive input
        /// removes 20000; each change locks input until Update releases it.
        /// </summary>
        public void JoyLeftY(Controller controller, ref float input) {
            if (!locked) {
                if (input > Globals.DEAD_ZONE) {
                    Decrease(20000);
                    Lock();
                } else if (input < -Globals.DEAD_ZONE) {
                    Increase(20000);
                    Lock();
                }
            }
        }
        /// <summary>
        /// D-pad with the same signs as the stick: y of -1 adds, y of 1 removes.
        /// </summary>
        public void DPad(Controller controller, ref float x, ref float y) {
            if (!locked) {
                if (y == 1) {
                    Decrease(20000);
                    Lock();
                } else if (y == -1) {
                    Increase(20000);
                    Lock();
                }
            }
        }
        public void A_R(Controller controller) {
            // A closed market, as left by a failed pipeline run through CloseMarket, leads to the
            // "cannot sell twice a month" message.
            if (player.IsMarketOpen(continent.Type)) {
                // With nothing chosen, confirming just closes the window, as cancel does.
                if (quantity > 0) {
                    // When Tools.RandomBetween(0, 4) returns 0, no sale happens here; the
                    // message's callback BlendPipeline starts the minigame and PipelineResult
                    // decides the outcome.
                    if (Tools.RandomBetween(0, 4) == 0) {
                        Hide();
                        Messaging.ShowSingle(IconLeft.Attention, IconRight.Company, "PIPELINE WORKERS", "NEED YOUR", "ASSISTANCE !", "OKAY", new Callback(this.BlendPipeline), player, this);
                    } else {
                        // Any other draw sells at once at the price copied when the window opened.
                        player.SellOil(continent, quantity, price);
                        Hide();
                        Messaging.ShowSingle(IconLeft.Pipeline, IconRight.Company, "OIL SOLD", "SUCCESSFULLY !", "", "OKAY", new Callback(callback.Invoke), player, this);
                    }
                } else {
                    Hide();
                    callback.Invoke();
                }
            } else {
                Hide();
                Messaging.ShowSingle(IconLeft.Failed, IconRight.Company, "YOU CANNOT SELL", "OIL TWICE A", "MONTH !", "OKAY", new Callback(callback.Invoke), player, this);
            }
        }
        public void B_R(Controller controller) {
            Hide();
            callback.Invoke();
        }

        public void JoyLeft(Controller controller, ref float x, ref float y) { }
        public void JoyLeftX(Controller controller, ref float input) { }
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

        #endregion

        /// <summary>
        /// Adds up to amount, capped by remaining demand and by stock. With demand 50000, quantity
        /// 40000 and stock 100000, 60000 exceeds demand, so amount drops to 10000 and quantity
        /// reaches 50000. With demand 100000, quantity 0 and stock 15000, only the last branch
        /// applies and moves 15000. The sound plays only when something moved.
        /// </summary>
        void Increase(int amount) {
            if (quantity + amount <= demand && amount <= stock) {
                stock -= amount;
                quantity += amount;
                profit += amount * price;
                Soundbox.Play("place", 1f, 1f, 0f);
            } else if (quantity + amount > demand) {
                amount = demand - quantity;
                if (amount > stock) amount = stock;
                if (amount > 0) {
                    stock -= amount;
                    quantity += amount;
                    profit += amount * price;
                    Soundbox.Play("place", 1f, 1f, 0f);
                }
            } else if (amount > stock) {
                amount = stock;
                if (amount > 0) {
                    stock -= amount;
                    quantity += amount;
                    profit += amount * price;
                    Soundbox.Play("place", 1f, 1f, 0f);
                }
            }
            if (stock < 0) stock = 0;
            UpdateStrings();
        }

        /// <summary>
        /// Returns up to amount to stock; when quantity is at or below amount, all of it goes back,
        /// so 10000 left with a step of 20000 ends at 0 and returns 10000. At 0 only the strings
        /// are refreshed.
        /// </summary>
        void Decrease(int amount) {
            if (quantity > 0) {
                if (quantity - amount > 0) {
                    stock += amount;
                    quantity -= amount;
                    profit -= amount * price;
                    Soundbox.Play("place", 1f, 1f, 0f);
                } else {
                    amount = quantity;
                    stock += amount;
                    quantity -= amount;
                    profit -= amount * price;
                    Soundbox.Play("place", 1f, 1f, 0f);
                }
            }
            if (stock < 0) stock = 0;
            UpdateStrings();
        }

        void UpdateStrings() {
            // The price text reads the economy's current price anew, while the price field keeps
            // the value copied in Show.
            strprice = continent.Economy.CurrentPrice.ToString();
            strdemand = Strings.Barrel2StringF(demand);
            strstock = Strings.Barrel2StringF(stock);
            strquantity = Strings.Barrel2StringF(quantity);
            strprofit = Strings.Cash2StringF(profit);
        }

        #region Pipeline

        private void BlendPipeline() {
            OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(ShowPipeline), null, Globals.BLEND_FACTOR_MEDIUM);
        }

        void ShowPipeline() {
            // Difficulty follows OI2.Year: 0 Easy, 1 Medium, 2 and 3 Hard, any other value
            // Impossible.
            switch (OI2.Year) {
                case 0: Player.Pipeline.Show(Difficulty.Easy, player, new CallbackBool(PipelineResult)); break;
                case 1: Player.Pipeline.Show(Difficulty.Medium, player, new CallbackBool(PipelineResult)); break;
                case 2: Player.Pipeline.Show(Difficulty.Hard, player, new CallbackBool(PipelineResult)); break;
                case 3: Player.Pipeline.Show(Difficulty.Hard, player, new CallbackBool(PipelineResult)); break;
                default: Player.Pipeline.Show(Difficulty.Impossible, player, new CallbackBool(PipelineResult)); break;
            }
        }

        /// <summary>
        /// Uses the quantity left from the window, since Hide does not clear it. Success sells and
        /// costs 2 days and 25000; failure closes this continent's market, which A_R checks through
        /// IsMarketOpen, and costs 1 day and 15000.
        /// </summary>
        void PipelineResult(bool result) {
            if (result) {
                player.SellOil(continent, quantity, price);
                player.AddDays(2);
                player.MakeAbsoluteTransaction(-25000);
                Messaging.ShowResult(IconLeft.Pipeline, IconRight.Company, "OIL SOLD", "SUCCESSFULLY", "DURATION: ", "COSTS: ", "", "2 DAYS", "$ 25'000", "", "OKAY", new Callback(callback.Invoke), player, this);
            } else {
                player.CloseMarket(continent.Type);
                player.AddDays(1);
                player.MakeAbsoluteTransaction(-15000);
                Messaging.ShowResult(IconLeft.Pipeline, IconRight.Company, "OIL SALES", "FAILED", "DURATION: ", "COSTS: ", "", "1 DAY", "$ 15'000", "", "OKAY", new Callback(callback.Invoke), player, this);
            }
        }

        #endregion

        #region Extended Properties

        public Continent Continent {
            get { return continent; }
        }

        /// <summary>
        /// Reads continent, so it needs a prior Show(continent, player, callback).
        /// </summary>
        public ContinentType Type {
            get { return continent.Type; }
        }

        #endregion

        /// <summary>
        /// AddDay's result picks the path: false opens the window, true shows the month-over
        /// message and the window stays closed.
        /// </summary>
        public void Show(Continent continent, Player player, Callback callback) {
            this.player = player;
            this.callback = callback;
            this.continent = continent;
            if (!player.AddDay()) Show();
            else ShowMonthOverMessage();
        }

        void Show() {
            // Each opening reloads trends, price, demand and stock, and restarts quantity and
            // profit at zero.
            priceline.SetPriceTrend(continent.Economy.PriceTrend);
            priceline.SetDemandTrend(continent.Economy.DemandTrend);
            price = continent.Economy.CurrentPrice;
            demand = continent.Economy.CurrentDemand;
            stock = player.GetTank(continent.Type).Content;
            quantity = 0;
            profit = 0;
            UpdateStrings();
            priceline.Show = true;
            // Makes this window the target of the player's input until focus moves elsewhere.
            player.Focus = this;
            Enabled = true;
            Visible = true;
            Soundbox.Play("fade_in", 1f, 0f, 0f);
        }
        /// <summary>
        /// Does not invoke the callback; each caller invokes it directly or passes it to a message.
        /// </summary>
        void Hide() {
            Enabled = false;
            Visible = false;
            priceline.Show = false;
            Soundbox.Play("fade_out", 1f, 0f, 0f);
        }

        void ShowMonthOverMessage() {
            Messaging.ShowSingle(IconLeft.Stop, IconRight.Company, "SORRY, THE MONTH", "IS OVER.", "", "OKAY", new Callback(MonthOverResult), player, this);
        }

        void MonthOverResult() {
            // Passes FadeToOffice as the first callback and player.FinishMonth as the second.
            OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(FadeToOffice), new Callback(player.FinishMonth), Globals.BLEND_FACTOR_MEDIUM);
        }

        /// <summary>
        /// Closes this window, the world map and the computer before showing the office.
        /// </summary>
        void FadeToOffice() {
            Hide();
            Player.Worldmap.Shutdown();
            player.Computer.Shutdown();
            player.Office.Show();
        }
    }
}
