/*
 * Shows a panel of four detectives over the office and lets the player cycle through them and
 * engage one. Show stores the player to charge and a callback, resets the selection and takes the
 * player's Focus. The left stick or d-pad steps the selection. A or B hides the panel, and the
 * stored callback runs either at once or after a message box is dismissed. The index cselection
 * picks from three parallel string lists, two sprite-sheet strips and the price table, so each of
 * these needs four entries.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace OI2
{
    public class Investigation : DrawableGameComponent, IControllable
    {
        SpriteBatch batch;

        Texture2D gfxbackground;
        Texture2D gfxlogo;
        Texture2D gfxpicture;

        Player player;
        Callback callback;

        /// <summary>
        /// Highlighted detective, 0 to 3. Plus one, it is the level passed to EngageDetective.
        /// </summary>
        int cselection;

        /// <summary>
        /// These lists are built once in the constructor, one entry per selection index. Draw
        /// indexes them directly with cselection.
        /// </summary>
        List<string> stragent;
        List<string> strprice;
        List<string> strduration;

        /// <summary>
        /// tlocked holds the OI2.Time of the last accepted step. While locked is set, further steps
        /// are ignored, so a held stick advances once per lock period rather than every frame.
        /// </summary>
        int tlocked;
        bool locked;

        /// <summary>
        /// Registers with the game's components but starts hidden and disabled, so it neither draws
        /// nor updates until Show runs. With DrawOrder 2 it draws after components with a lower
        /// order.
        /// </summary>
        public Investigation() : base(OI2.Game)
        {       
            Visible = false;
            Enabled = false;
            DrawOrder = 2;

            UpdateAgentStrings();

            OI2.Game.Components.Add(this);
        }

        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);

            gfxbackground = OI2.Game.Content.Load<Texture2D>("images/office/drawer/investigation/investigation_ui");
            gfxlogo = OI2.Game.Content.Load<Texture2D>("images/office/drawer/investigation/inv_logo");
            gfxpicture = OI2.Game.Content.Load<Texture2D>("images/office/drawer/investigation/inv_picture");

        }

        private void InitInvestigations()
        {
            cselection = 0;
        }

        public override void Draw(GameTime time)
        {
            batch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1.0f));

            batch.Draw(gfxbackground, new Vector2(386, 121), Color.White);
            // Each sheet holds one frame per detective side by side, so the source x moves one
            // frame width per index. For example, selection 2 reads the logo from x 168 and the
            // picture from x 456.
            batch.Draw(gfxlogo, new Vector2(715, 208), new Rectangle((int)((float)cselection * 84), 0, 84, 95), Color.White);
            batch.Draw(gfxpicture, new Vector2(469, 186), new Rectangle((int)((float)cselection * 228), 0, 228, 146), Color.White);

            // Duration and price are right-aligned on x 808 by subtracting their measured width.
            // The agent name is centred on x 639 by subtracting half its width.
            batch.DrawString(Fonts.GetFont(18), strduration[cselection], new Vector2(808 - Fonts.GetFont(18).MeasureString(strduration[cselection]).X, 338), Color.White);
            batch.DrawString(Fonts.GetFont(18), strprice[cselection], new Vector2(808 - Fonts.GetFont(18).MeasureString(strprice[cselection]).X, 361), Color.White);         
            batch.DrawString(Fonts.GetFont(18), stragent[cselection], new Vector2(639 - (Fonts.GetFont(18).MeasureString(stragent[cselection]).X / 2), 406), Color.White);
            
            batch.End();

            base.Draw(time);
        }

        public override void Update(GameTime time)
        {
            // Once more than 8 OI2.Time units have passed since the last Lock, the lock is
            // cleared. Later frames simply keep it cleared.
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
        /// When the stick passes the dead zone, the selection steps right or left, wrapping from 3
        /// to 0 and from 0 to 3. The lock then stops one push from skipping several entries.
        /// </summary>
        public void JoyLeftX(Controller controller, ref float input)
        {
            if (!locked)
            {
                if (input > Globals.DEAD_ZONE)
                {
                    if (cselection < 3)
                    {
                        cselection += 1;
                    }
                    else { cselection = 0; }
                    Soundbox.Play("place", 1.0f, 0, 0);
                    Lock();
                }
                else if (input < -Globals.DEAD_ZONE)
                {
                    if (cselection > 0)
                    {
                        cselection -= 1;
                    }
                    else { cselection = 3; }
                    Soundbox.Play("place", 1.0f, 0, 0);
                    Lock();
                }
            }
        }

        /// <summary>
        /// Steps the same way as JoyLeftX, but only when the horizontal d-pad value is exactly 1 or
        /// -1.
        /// </summary>
        public void DPad(Controller controller, ref float x, ref float y)
        {
            if (!locked)
            {
                if (x == 1.0f)
                {
                    if (cselection < 3)
                    {
                        cselection += 1;
                    }
                    else { cselection = 0; }
                    Soundbox.Play("place", 1.0f, 0, 0);
                    Lock();
                }
                else if (x == -1.0f)
                {
                    if (cselection > 0)
                    {
                        cselection -= 1;
                    }
                    else { cselection = 3; }
                    Soundbox.Play("place", 1.0f, 0, 0);
                    Lock();
                }
            }
        }

        /// <summary>
        /// The panel hides first. A player without a detective is charged GetPrice for level
        /// cselection + 1. If that succeeds, the callback runs at once; otherwise a message runs it
        /// when dismissed. A player who already has a detective gets a notice and is not charged.
        /// </summary>
        public void A_R(Controller controller)
        {
            Hide();
            if (!player.HasDetective)
            {
                if (player.EngageDetective(cselection + 1, GetPrice()))
                {
                    callback();
                }
                else
                {
                    Messaging.ShowSingle(IconLeft.Bankrupt, IconRight.Company, "NOT ENOUGH FUNDS", "TO ENGAGE THE", "DETECTIVE.", "OKAY", new Callback(callback), player, this);
                }

            }
            else
            {
                Messaging.ShowSingle(IconLeft.Attention, IconRight.Company, "YOU ALREADY HAVE", "A DETECTIVE", "ENGAGED.", "OKAY", new Callback(callback), player, this);
            }

        }

        /// <summary>
        /// Closes without engaging anyone and hands control back through the stored callback.
        /// </summary>
        public void B_R(Controller controller)
        {
            Hide();
            callback();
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



        /// <summary>
        /// Fee for the highlighted entry, which must agree with the strprice text. Any index
        /// outside 0 to 3 is priced like the top entry.
        /// </summary>
        private int GetPrice()
        {
            switch (cselection)
            {
                case 0: return 200000;
                case 1: return 400000;
                case 2: return 700000;
                case 3: return 1000000;
                default: return 1000000;
            }
        }

        private void UpdateAgentStrings()
        {
            stragent = new List<string>();
            stragent.Add("DET. SMITH & SMITH");
            stragent.Add("DET. WALCHEZ & CO.");
            stragent.Add("DET. DEER HUNT & SON");
            stragent.Add("NUCK CHORRIS INC.");

            strprice = new List<string>();
            strprice.Add("$ 200'000");
            strprice.Add("$ 400'000");
            strprice.Add("$ 700'000");
            strprice.Add("$ 1'000'000");


            strduration = new List<string>();
            strduration.Add("1 MTH");
            strduration.Add("2 MTH");
            strduration.Add("3 MTH");
            strduration.Add("4 MTH");
        }

        /// <summary>
        /// Keeps the player and the close callback for A_R and B_R, then opens the panel.
        /// </summary>
        public void Show(Player player, Callback callback)
        {
            this.player = player;
            this.callback = callback;
            Show();
        }

        private void Show()
        {
            // Each opening starts at the first detective, whatever was highlighted before.
            InitInvestigations();
            player.Focus = this;

            Enabled = true;
            Visible = true;
            Soundbox.Play("fade_in", 1.0f, 0, 0);
        }

        private void Hide()
        {
            Enabled = false;
            Visible = false;

            Soundbox.Play("fade_out", 1.0f, 0, 0);
        }
    }
}
