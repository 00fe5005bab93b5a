/*
 * Runs a purchase dialog in which the player picks how many tanks of each of three kinds to build
 * on one continent, up to five per kind. The public Show stores the player, continent and
 * callback, then advances the player's day: if that ends the month, a notice is shown and the game
 * fades back to the office; otherwise the dialog resets its state and takes the player's input
 * focus. Stick and D-pad input move the selected column or change its count, and each change
 * recomputes the totals. Releasing A checks funds and space and then asks for confirmation. Hide
 * disables the component and runs the stored callback.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace OI2
{
    public class BuyTank : DrawableGameComponent, IControllable
    {
        private SpriteBatch batch;
        private Texture2D gfxwindow;
        private Texture2D gfxquantity;
        private Texture2D gfxselection;

        // References
        private Player player;
        private Callback callback;
        private Continent continent;

        // Status
        private int cselection;
        /// <summary>
        /// Total tanks chosen over all columns, kept equal to the sum of quantities by Increase and
        /// Decrease, and passed to player.BuyTank as the amount.
        /// </summary>
        private int camount;
        /// <summary>
        /// Count per column, 0 to 5; the index is also cast to TankType in UpdateTotals.
        /// </summary>
        private int[] quantities;
        private int totalcapacity;
        private int totalprice;
        private int totalcosts;

        /// <summary>
        /// Value of OI2.Time when input was last locked; Update clears the lock once more than 8
        /// time units have passed.
        /// </summary>
        private int tlocked;
        private bool locked;

        private string[] strprices;
        private string strcurrentcapacity;
        private string strtotalcapacity;
        private string strtotalprice;

        /// <summary>
        /// Registers itself with the game's components while hidden and disabled, so it neither
        /// draws nor updates until Show enables it.
        /// </summary>
        public BuyTank()
            : base(OI2.Game)
        {
            Visible = false;
            Enabled = false;
            DrawOrder = 5;
            OI2.Game.Components.Add(this);
        }

        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);

            gfxwindow = OI2.Game.Content.Load<Texture2D>("images/worldmap/tanks/tank_ui");
            gfxquantity = OI2.Game.Content.Load<Texture2D>("images/worldmap/tanks/quantity");
            gfxselection = OI2.Game.Content.Load<Texture2D>("images/worldmap/tanks/cselection");
        }

        public override void Draw(GameTime time)
        {
            batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1.0f));
            batch.Draw(gfxwindow, new Vector2(211, 106), Color.White);
            batch.Draw(player.gfxcompany, new Vector2(295, 227), Color.White);

            // One marker per chosen tank, 27 pixels apart within a column and 200 pixels between
            // columns; for example, the third marker (b = 2) of column 1 sits at x = 455 + 54 +
            // 200 = 709.
            for (int a = 0; a < quantities.Length; a++)
            {
                for (int b = 0; b < quantities[a]; b++)
                {
                    batch.Draw(gfxquantity, new Vector2(455 + 27 * b + 200 * a, 452), Color.White);
                }
            }

            // Right-aligned so that the text ends at x = 1012 whatever its measured width.
            batch.DrawString(Fonts.GetFont(22), strcurrentcapacity, new Vector2(1012 - Fonts.GetFont(22).MeasureString(strcurrentcapacity).X, 136), Color.White);

            for (int a = 0; a < strprices.Length; a++)
            {
                // Each price is centred on x = 518 + 200 * a; for column 2 that is 918, matching
                // the 200-pixel column spacing used by the markers and the selection frame.
                batch.DrawString(Fonts.GetFont(20), strprices[a], new Vector2(518 + a * 200 - Fonts.GetFont(20).MeasureString(strprices[a]).X / 2, 396), Color.White);
            }

            batch.DrawString(Fonts.GetFont(20), strtotalcapacity, new Vector2(721, 490), Color.White);
            batch.DrawString(Fonts.GetFont(20), strtotalprice, new Vector2(721, 512), Color.White);
            batch.Draw(gfxselection, new Vector2(415 + cselection * 200, 367), Color.White);
            batch.End();

            base.Draw(time);
        }

        public override void Update(GameTime time)
        {
            // For example, after a lock at time 100, the first Update with OI2.Time at 109 or
            // later unlocks input.
            if (OI2.Time - tlocked > 8)
            {
                Unlock();
            }

            base.Update(time);
        }

        private void Lock()
        {
            tlocked = OI2.Time;
            locked = true;
        }

        private void Unlock()
        {
            locked = false;
        }

        /// <summary>
        /// While unlocked, a push past the dead zone moves the selection by one column with
        /// wrap-around and locks input. This way a held stick repeats only after the lock times out
        /// instead of on every call.
        /// </summary>
        public void JoyLeftX(Controller controller, ref float input)
        {
            if (!locked)
            {
                if (input > Globals.DEAD_ZONE)
                {
                    if (cselection < 2) cselection++; else cselection = 0;
                    Soundbox.Play("place", 1.0f, 0.0f, 0.0f);
                    Lock();
                    return;
                }

                if (input < -Globals.DEAD_ZONE)
                {
                    if (cselection > 0) cselection--; else cselection = 2;
                    Soundbox.Play("place", 1.0f, 0.0f, 0.0f);
                    Lock();
                }
            }
        }

        /// <summary>
        /// Positive input removes one tank from the selected column and negative input adds one.
        /// Input locks even when the count is already at 0 or 5, so a held stick does not retry the
        /// change on every call.
        /// </summary>
        public void JoyLeftY(Controller controller, ref float input)
        {
            if (!locked)
            {
                if (input > Globals.DEAD_ZONE)
                {
                    if (quantities[cselection] > 0)
                    {
                        Decrease();
                        UpdateTotals();
                        Soundbox.Play("place", 1.0f, 0.0f, 0.0f);
                    }

                    Lock();
                    return;
                }

                if (input < -Globals.DEAD_ZONE)
                {
                    if (quantities[cselection] < 5)
                    {
                        Increase();
                        UpdateTotals();
                        Soundbox.Play("place", 1.0f, 0.0f, 0.0f);
                    }

                    Lock();
                }
            }
        }

        /// <summary>
        /// Uses the same mapping as the left stick but on exact values of 1 and -1. X is tested
        /// before y, so a diagonal press only moves the selection.
        /// </summary>
        public void DPad(Controller controller, ref float x, ref float y)
        {
            if (!locked)
            {
                if (x == 1)
                {
                    if (cselection < 2) cselection++; else cselection = 0;
                    Soundbox.Play("place", 1.0f, 0.0f, 0.0f);
                    Lock();
                    return;
                }

                if (x == -1)
                {
                    if (cselection > 0) cselection--; else cselection = 2;
                    Soundbox.Play("place", 1.0f, 0.0f, 0.0f);
                    Lock();
                    return;
                }

                if (y == 1)
                {
                    if (quantities[cselection] > 0)
                    {
                        Decrease();
                        UpdateTotals();
                        Soundbox.Play("place", 1.0f, 0.0f, 0.0f);
                    }

                    Lock();
                    return;
                }

                if (y == -1)
                {
                    if (quantities[cselection] < 5)
                    {
                        Increase();
                        UpdateTotals();
                        Soundbox.Play("place", 1.0f, 0.0f, 0.0f);
                    }

                    Lock();
                }
            }
        }

        #region unused

        public void JoyLeft(Controller controller, ref float x, ref float y)
        {
        }

        public void JoyRight(Controller controller, ref float x, ref float y)
        {
        }

        public void JoyRightX(Controller controller, ref float input)
        {
        }

        public void JoyRightY(Controller controller, ref float input)
        {
        }

        public void TriggerLeft(Controller controller, ref float input)
        {
        }

        public void TriggerRight(Controller controller, ref float input)
        {
        }

        public void RB_P(Controller controller)
        {
        }

        public void RB_R(Controller controller)
        {
        }

        public void LB_P(Controller controller)
        {
        }

        public void LB_R(Controller controller)
        {
        }

        #endregion

        public void A_P(Controller controller)
        {
        }

        /// <summary>
        /// A total price of zero means nothing is selected, so the dialog just closes. Otherwise
        /// funds are checked first, then the existing tank capacity plus the new capacity must stay
        /// below 500000000. The price is shown in millions; for example, 2500000 is passed to
        /// Float2String as 2.5.
        /// </summary>
        public void A_R(Controller controller)
        {
            if (totalprice != 0)
            {
                if (totalprice <= player.Cash)
                {
                    if (player.GetTank(continent.Type).Capacity + totalcapacity < 500000000)
                    {
                        Messaging.ShowDouble(IconLeft.Question, IconRight.Company, "DO YOU WANT TO", "BUY THE TANKS ?", "($ " + Strings.Float2String(totalprice / 1000000.0f) + " MIO)", "BUY", "CANCEL", AskForBuy, player, this);
                    }
                    else
                    {
                        Messaging.ShowSingle(IconLeft.Failed, IconRight.Company, "THERE IS NO", "MORE SPACE TO", "BUILD TANKS.", "OKAY", null, player, this);
                    }
                }
                else
                {
                    Messaging.ShowSingle(IconLeft.Bankrupt, IconRight.Company, "NOT ENOUGH FUNDS", "TO BUY THE", "TANK(S).", "OKAY", null, player, this);
                }
            }
            else
            {
                Hide();
            }
        }

        public void B_P(Controller controller)
        {
        }

        /// <summary>
        /// Closes without buying; Hide still runs the stored callback.
        /// </summary>
        public void B_R(Controller controller)
        {
            Hide();
        }

        public void X_P(Controller controller)
        {
        }

        public void X_R(Controller controller)
        {
        }

        public void Y_P(Controller controller)
        {
        }

        public void Y_R(Controller controller)
        {
        }

        public void LSTICK_P(Controller controller)
        {
        }

        public void LSTICK_R(Controller controller)
        {
        }

        public void RSTICK_P(Controller controller)
        {
        }

        public void RSTICK_R(Controller controller)
        {
        }

        public void BACK_P(Controller controller)
        {
        }

        public void BACK_R(Controller controller)
        {
        }

        public void START_P(Controller controller)
        {
        }

        public void START_R(Controller controller)
        {
        }

        private void Increase()
        {
            camount++;
            quantities[cselection]++;
        }

        private void Decrease()
        {
            camount--;
            quantities[cselection]--;
        }

        /// <summary>
        /// Only a result of 0 buys and closes the dialog. Any other result leaves the dialog open
        /// with its choices intact.
        /// </summary>
        private void AskForBuy(int result)
        {
            if (result == 0)
            {
                player.BuyTank(continent.Type, camount, totalcapacity, totalprice, totalcosts);
                Hide();
            }
        }

        /// <summary>
        /// Rebuilds all three totals from zero over every column. For example, quantities {2, 0, 1}
        /// give a total price of 2 * Prices[0] + Prices[2], and capacity and costs follow the same
        /// pattern. The display strings are refreshed afterwards so Draw shows the new sums.
        /// </summary>
        private void UpdateTotals()
        {
            totalcapacity = 0;
            totalprice = 0;
            totalcosts = 0;

            for (int a = 0; a < quantities.Length; a++)
            {
                totalcapacity += quantities[a] * player.GetTank(continent.Type).GetCapacity((TankType)a);
                totalprice += quantities[a] * player.GetTank(continent.Type).Prices[a];
                totalcosts += quantities[a] * player.GetTank(continent.Type).Costs[a];
            }

            strtotalcapacity = Strings.Barrel2StringB(totalcapacity);
            strtotalprice = Strings.Cash2StringB(totalprice);
        }

        public Continent Continent
        {
            get { return continent; }
        }

        public ContinentType ContinentType
        {
            get { return continent.Type; }
        }

        /// <summary>
        /// The references are stored before AddDay so that the month-over path can use player and
        /// callback. Each call to this method calls AddDay once, whichever branch follows.
        /// </summary>
        public void Show(Continent continent, Player player, Callback callback)
        {
            this.player = player;
            this.callback = callback;
            this.continent = continent;

            if (!player.AddDay())
            {
                this.Show();
            }
            else
            {
                this.ShowMonthOverMessage();
            }
        }

        /// <summary>
        /// Resets every selection and total, and caches the current capacity and the three prices
        /// as strings so Draw does not format them each frame.
        /// </summary>
        private void Show()
        {
            this.quantities = new int[] { 0, 0, 0 };
            this.cselection = 0;
            this.camount = 0;
            this.totalprice = 0;
            this.totalcosts = 0;
            this.totalcapacity = 0;

            this.strcurrentcapacity = Strings.Barrel2StringB(player.GetTank(continent.Type).Capacity);

            this.strprices = new string[3];
            this.strprices[0] = Strings.Cash2StringF(player.GetTank(continent.Type).Prices[0]);
            this.strprices[1] = Strings.Cash2StringF(player.GetTank(continent.Type).Prices[1]);
            this.strprices[2] = Strings.Cash2StringF(player.GetTank(continent.Type).Prices[2]);

            this.strtotalcapacity = "BRL 0";
            this.strtotalprice = "$ 0";

            // Takes the player's input focus, so controller events reach this dialog's handlers.
            player.Focus = this;
            this.Enabled = true;
            this.Visible = true;

            Soundbox.Play("fade_in", 1.0f, 0.0f, 0.0f);
        }

        /// <summary>
        /// callback must have been set by the public Show, which happens before any path that can
        /// reach here.
        /// </summary>
        private void Hide()
        {
            Enabled = false;
            Visible = false;

            Soundbox.Play("fade_out", 1.0f, 0.0f, 0.0f);

            callback();
        }

        private void ShowMonthOverMessage()
        {
            Messaging.ShowSingle(IconLeft.Stop, IconRight.Company, "SORRY, THE MONTH", "IS OVER.", "", "OKAY", MonthOverResult, player, this);
        }

        private void MonthOverResult()
        {
            // Passes FadeToOffice and player.FinishMonth to the blender with a brightness blend.
            OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, FadeToOffice, player.FinishMonth, Globals.BLEND_FACTOR_MEDIUM);
        }

        private void FadeToOffice()
        {
            // Hide runs the stored callback before the world map and computer are shut down and
            // the office is shown.
            Hide();

            Player.Worldmap.Shutdown();
            player.Computer.Shutdown();
            player.Office.Show();
        }
    }
}
