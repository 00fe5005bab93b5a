/*
 * Lets a player set the asking price of an oilfield before advertising it for sale. Show(oilfield,
 * player, callback) first calls player.AddDay. If that returns true, it shows a month-over message
 * and fades back to the office instead of opening the window. Otherwise left and right on the
 * stick or D-pad move CurrentPrice in 25000 steps between 25000 and 15000000, with a short lock
 * between steps. A advertises the field at the chosen price, and B restores the original price.
 * Both then hide the window and invoke the callback.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace OI2
{
    public class SellOilfield : DrawableGameComponent, IControllable
    {
        private SpriteBatch batch;
        private Texture2D gfxwindow;
        private Player player;
        private Callback callback;
        private Oilfield oilfield;
        private int tlocked;
        private bool locked;
        private string strid;
        private string strmarket;
        private string strsales;

        /// <summary>
        /// Registers itself hidden and disabled, drawing at order 10.
        /// </summary>
        public SellOilfield()
            : base(OI2.Game)
        {
            Visible = false;
            Enabled = false;
            DrawOrder = 10;
            OI2.Game.Components.Add(this);
        }

        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);
            gfxwindow = OI2.Game.Content.Load<Texture2D>("images/worldmap/oil/sell_oilfield");
        }

        public override void Draw(GameTime time)
        {
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1.0f));
            // form
            batch.Draw(gfxwindow, new Vector2(343, 178), Color.White);
            batch.Draw(player.gfxcompany, new Vector2(803, 218), Color.White);
            // All three strings are centred on x = 730 by subtracting half the measured width.
            batch.DrawString(Fonts.GetFont(20), strid, new Vector2(730f - Fonts.GetFont(20).MeasureString(strid).X / 2f, 339), Color.White);
            batch.DrawString(Fonts.GetFont(20), strmarket, new Vector2(730f - Fonts.GetFont(20).MeasureString(strmarket).X / 2f, 366), Color.White);
            batch.DrawString(Fonts.GetFont(20), strsales, new Vector2(730f - Fonts.GetFont(20).MeasureString(strsales).X / 2f, 403), Color.White);
            batch.End();
            base.Draw(time);
        }

        /// <summary>
        /// Releases the step lock once more than 5 time units have passed since the last price
        /// step.
        /// </summary>
        public override void Update(GameTime time)
        {
            // update lock time
            if ((OI2.Time - tlocked) > 5) { Unlock(); }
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

        #region IControllable Members

        /// <summary>
        /// Only deflection beyond the dead zone counts, and the lock is set only when a step was
        /// taken, so a resting stick never blocks the D-pad.
        /// </summary>
        public void JoyLeftX(Controller controller, ref float input)
        {
            if (!locked)
            {
                if (input > Globals.DEAD_ZONE)
                {
                    Increase();
                    Lock();
                }
                else if (input < -Globals.DEAD_ZONE)
                {
                    Decrease();
                    Lock();
                }
            }
        }

        public void DPad(Controller controller, ref float x, ref float y)
        {
            if (!locked)
            {
                // Only a full left or right D-pad value, exactly ±1, moves the price.
                if (x == 1)
                {
                    Increase();
                    Lock();
                }
                else if (x == -1)
                {
                    Decrease();
                    Lock();
                }
            }
        }

        /// <summary>
        /// Advertises whatever CurrentPrice was set to.
        /// </summary>
        public void A_R(Controller controller)
        {
            player.AdvertiseOilfield(oilfield);
            Soundbox.Play("place", 1, 0, 0);
            Hide();
        }

        public void B_R(Controller controller)
        {
            // Cancelling discards the edited price by copying OriginalPrice back.
            oilfield.CurrentPrice = oilfield.OriginalPrice;
            Soundbox.Play("place", 1, 0, 0);
            Hide();
        }

        public void JoyLeft(Controller controller, ref float x, ref float y) { }
        public void JoyLeftY(Controller controller, ref float input) { }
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

        private void Increase()
        {
            // The strict comparison clamps the top: from 14975000, adding 25000 gives 15000000,
            // which is not below the limit, so the else branch sets 15000000 without the step
            // sound.
            if ((oilfield.CurrentPrice + 25000) < 15000000)
            {
                oilfield.CurrentPrice += 25000;
                Soundbox.Play("place", 1, 0.5f, 0);
            }
            else
            {
                oilfield.CurrentPrice = 15000000;
            }
            UpdateStrings();
        }

        private void Decrease()
        {
            // The bottom is clamped the same way: from 50000, subtracting 25000 gives 25000, which
            // is not above 25000, so the price is set to 25000 without the sound.
            if ((oilfield.CurrentPrice - 25000) > 25000)
            {
                oilfield.CurrentPrice -= 25000;
                Soundbox.Play("place", 1, 0.5f, 0);
            }
            else
            {
                oilfield.CurrentPrice = 25000;
            }
            UpdateStrings();
        }

        /// <summary>
        /// Caches the displayed text, so Draw never formats and every price change must call this.
        /// </summary>
        private void UpdateStrings()
        {
            strid = "# " + oilfield.ID;
            strmarket = Strings.Cash2StringF(oilfield.OriginalPrice);
            strsales = Strings.Cash2StringF(oilfield.CurrentPrice);
        }

        /// <summary>
        /// The fields are stored before AddDay, because the month-over path still needs player and
        /// callback later.
        /// </summary>
        public void Show(Oilfield oilfield, Player player, Callback callback)
        {
            // exit if end of month
            this.oilfield = oilfield;
            this.player = player;
            this.callback = callback;
            if (!player.AddDay())
            {
                Show();
            }
            else
            {
                ShowMonthOverMessage();
            }
        }

        /// <summary>
        /// Builds the strings before becoming visible, so the first Draw has text.
        /// </summary>
        private void Show()
        {
            UpdateStrings();
            player.Focus = this;
            Enabled = true;
            Visible = true;
            Soundbox.Play("fade_in", 1, 0, 0);
        }

        private void Hide()
        {
            Enabled = false;
            Visible = false;
            Soundbox.Play("fade_out", 1, 0, 0);
            // The callback runs after the window is disabled, so it can move focus elsewhere.
            callback.Invoke();
        }

        private void ShowMonthOverMessage()
        {
            // Its OKAY continues in MonthOverResult.
            Messaging.ShowSingle(IconLeft.Stop, IconRight.Company, "SORRY, THE MONTH", "IS OVER.", "", "OKAY", new Callback(MonthOverResult), player, this);
        }

        private void MonthOverResult()
        {
            // Starts a brightness double blend with FadeToOffice as the callback, passing
            // player.FinishMonth as the second argument.
            OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(FadeToOffice), player.FinishMonth, Globals.BLEND_FACTOR_MEDIUM);
        }

        /// <summary>
        /// Hide invokes the stored callback before the world map and computer shut down and the
        /// office is shown, even though the window itself was never opened on this path.
        /// </summary>
        private void FadeToOffice()
        {
            Hide();
            Player.Worldmap.Shutdown();
            player.Computer.Shutdown();
            player.Office.Show();
        }

    }
}
