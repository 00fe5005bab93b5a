/*
 * Shows the office drawer menu with three entries (balance sheet, investigations, sabotage), moves
 * the highlight on stick and D-pad input, and opens the chosen screen. Show(Callback) stores where
 * to return to, takes player focus and makes the component visible and enabled. Hide reverses that
 * and calls the stored callback. Movement is throttled by a lock that Update releases after a
 * short time, so a held stick moves one step at a time. Opening an entry first calls
 * player.AddDay; when that returns true, a month-over message appears instead, and confirming it
 * finishes the month.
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
    public class Drawer : DrawableGameComponent, IControllable
    {
        private SpriteBatch batch = null;
        private Texture2D gfxdrawer = null;
        private Texture2D[] gfxselection = null;
        private Player player = null;
        private Callback callback = null;
        /// <summary>
        /// The highlighted entry. It decides the highlight sprite, the action string and which
        /// screen A opens.
        /// </summary>
        private DrawerState state = DrawerState.Balance;
        private Balance balance = null;
        private Sabotage sabotage = null;
        private Investigation investigation = null;
        /// <summary>
        /// tlocked holds the OI2.Time of the last move. While locked is set, stick and D-pad
        /// movement is ignored.
        /// </summary>
        private int tlocked = 0;
        private bool locked = false;

        public Drawer(Player player)
            : base(OI2.Game)
        {
            this.player = player;
            balance = new Balance();
            sabotage = new Sabotage();
            investigation = new Investigation();
            state = DrawerState.Balance;
            // Starts hidden and disabled, so it neither draws nor updates until Show is called.
            this.Visible = false;
            this.Enabled = false;
            // The low draw order places it beneath higher-ordered components such as the Blender.
            DrawOrder = 1;
            OI2.Game.Components.Add(this);
        }

        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);
            gfxdrawer = OI2.Game.Content.Load<Texture2D>("images/office/drawer/drawer");
            gfxselection = new Texture2D[3];
            gfxselection[0] = OI2.Game.Content.Load<Texture2D>("images/office/drawer/cselection1");
            gfxselection[1] = OI2.Game.Content.Load<Texture2D>("images/office/drawer/cselection2");
            gfxselection[2] = OI2.Game.Content.Load<Texture2D>("images/office/drawer/cselection3");
        }

        public override void Draw(GameTime time)
        {
            batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1));
            // Positions are fixed screen pixels. Each highlight sprite is drawn over its entry on
            // the drawer image.
            batch.Draw(gfxdrawer, new Vector2(504, 209), null, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
            switch (state)
            {
                case DrawerState.Balance:
                    batch.Draw(gfxselection[0], new Vector2(647, 255), null, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
                    break;
                case DrawerState.Investigation:
                    batch.Draw(gfxselection[1], new Vector2(535, 255), null, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
                    break;
                case DrawerState.Sabotage:
                    batch.Draw(gfxselection[2], new Vector2(648, 327), null, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
                    break;
            }
            batch.End();
            base.Draw(time);
        }

        public override void Update(GameTime time)
        {
            // Update only runs while the component is enabled. Once more than 8 units of OI2.Time
            // have passed since the last move, input is accepted again. Calling Unlock on every
            // later frame only clears the flag again.
            if (OI2.Time - tlocked > 8)
            {
                Unlock();
            }
            base.Update(time);
        }

        void Lock()
        {
            tlocked = OI2.Time;
            locked = true;
        }

        void Unlock()
        {
            locked = false;
        }

        public void JoyLeftX(Controller controller, ref float input)
        {
            if(!locked)
            {
                // Both stick directions map the same way. Left or right toggles between balance
                // and investigations, and from sabotage it goes to investigations. Each move
                // refreshes the action string, plays a sound and locks input.
                if (input > Globals.DEAD_ZONE)
                {
                    switch (state)
                    {
                        case DrawerState.Balance:
                            state = DrawerState.Investigation;
                            break;
                        case DrawerState.Investigation:
                            state = DrawerState.Balance;
                            break;
                        case DrawerState.Sabotage:
                            state = DrawerState.Investigation;
                            break;
                    }
                    SetActionString();
                    Soundbox.Play("place", 1f, 0, 0);
                    Lock();
                }
                else if (input < -Globals.DEAD_ZONE)
                {
                    switch (state)
                    {
                        case DrawerState.Balance:
                            state = DrawerState.Investigation;
                            break;
                        case DrawerState.Investigation:
                            state = DrawerState.Balance;
                            break;
                        case DrawerState.Sabotage:
                            state = DrawerState.Investigation;
                            break;
                    }
                    SetActionString();
                    Soundbox.Play("place", 1f, 0, 0);
                    Lock();
                }
            }
        }

        public void JoyLeftY(Controller controller, ref float input)
        {
            if (!locked)
            {
                // Up or down toggles between balance and sabotage. From investigations the state
                // stays put and no sound plays, but input is still locked.
                if (input > Globals.DEAD_ZONE)
                {
                    switch (state)
                    {
                        case DrawerState.Balance:
                            state = DrawerState.Sabotage;
                            SetActionString();
                            Soundbox.Play("place", 1f, 0, 0);
                            break;
                        case DrawerState.Sabotage:
                            state = DrawerState.Balance;
                            SetActionString();
                            Soundbox.Play("place", 1f, 0, 0);
                            break;       
                    }
                    Lock();
                }
                else if (input < -Globals.DEAD_ZONE)
                {
                    switch (state)
                    {
                        case DrawerState.Balance:
                            state = DrawerState.Sabotage;
                            SetActionString();
                            Soundbox.Play("place", 1f, 0, 0);
                            break;
                        case DrawerState.Sabotage:
                            state = DrawerState.Balance;
                            SetActionString();
                            Soundbox.Play("place", 1f, 0, 0);
                            break;
                    }
                    Lock();
                }
            }
        }

        /// <summary>
        /// D-pad values are compared exactly with 1 and -1. Because the checks form an else-if
        /// chain, horizontal wins when both are set. The moves match the stick handlers.
        /// </summary>
        public void DPad(Controller controller, ref float x, ref float y)
        {
            if (!locked)
            {
                if (x == 1f)
                {
                    switch (state)
                    {
                        case DrawerState.Balance:
                            state = DrawerState.Investigation;
                            break;
                        case DrawerState.Investigation:
                            state = DrawerState.Balance;
                            break;
                        case DrawerState.Sabotage:
                            state = DrawerState.Investigation;
                            break;
                    }
                    SetActionString();
                    Soundbox.Play("place", 1f, 0, 0);
                    Lock();
                }
                else if (x == -1f)
                {
                    switch (state)
                    {
                        case DrawerState.Balance:
                            state = DrawerState.Investigation;
                            break;
                        case DrawerState.Investigation:
                            state = DrawerState.Balance;
                            break;
                        case DrawerState.Sabotage:
                            state = DrawerState.Investigation;
                            break;
                    }
                    SetActionString();
                    Soundbox.Play("place", 1f, 0, 0);
                    Lock();
                }
                else if (y == 1f)
                {
                    switch (state)
                    {
                        case DrawerState.Balance:
                            state = DrawerState.Sabotage;
                            SetActionString();
                            Soundbox.Play("place", 1f, 0, 0);
                            break;
                        case DrawerState.Sabotage:
                            state = DrawerState.Balance;
                            SetActionString();
                            Soundbox.Play("place", 1f, 0, 0);
                            break;
                    }
                    Lock();
                }
                else if (y == -1f)
                {
                    switch (state)
                    {
                        case DrawerState.Balance:
                            state = DrawerState.Sabotage;
                            SetActionString();
                            Soundbox.Play("place", 1f, 0, 0);
                            break;
                        case DrawerState.Sabotage:
                            state = DrawerState.Balance;
                            SetActionString();
                            Soundbox.Play("place", 1f, 0, 0);
                            break;
                    }
                    Lock();
                }
            }
        }

        /// <summary>
        /// Opening acts on release of A, and the A press handler is empty. The screen opened
        /// follows the current highlight.
        /// </summary>
        public void A_R(Controller controller)
        {
            switch (state)
            {
                case DrawerState.Balance:
                    ShowBalance();
                    break;
                case DrawerState.Investigation:
                    ShowInvestigation();
                    break;
                case DrawerState.Sabotage:
                    ShowSabotage();
                    break;
            }
        }

        /// <summary>
        /// Releasing B hides the drawer and returns control through the stored callback.
        /// </summary>
        public void B_R(Controller controller)
        {
            Hide();
        }

        /// <summary>
        /// Inputs the drawer does not use are left with empty bodies.
        /// </summary>
        public void JoyLeft(Controller controller, ref float x, ref float y)
        { }
        public void JoyRight(Controller controller, ref float x, ref float y)
        { }
        public void JoyRightX(Controller controller, ref float input)
        { }
        public void JoyRightY(Controller controller, ref float input)
        { }
        public void TriggerLeft(Controller controller, ref float input)
        { }
        public void TriggerRight(Controller controller, ref float input)
        { }
        public void RB_P(Controller controller)
        { }
        public void RB_R(Controller controller)
        { }
        public void LB_P(Controller controller)
        { }
        public void LB_R(Controller controller)
        { }
        public void A_P(Controller controller)
        { }
        public void B_P(Controller controller)
        { }
        public void X_P(Controller controller)
        { }
        public void X_R(Controller controller)
        { }
        public void Y_P(Controller controller)
        { }
        public void Y_R(Controller controller)
        { }
        public void LSTICK_P(Controller controller)
        { }
        public void LSTICK_R(Controller controller)
        { }
        public void RSTICK_P(Controller controller)
        { }
        public void RSTICK_R(Controller controller)
        { }
        public void BACK_P(Controller controller)
        { }
        public void BACK_R(Controller controller)
        { }
        public void START_P(Controller controller)
        { }
        public void START_R(Controller controller)
        { }

        /// <summary>
        /// The office action string names the highlighted entry. It is refreshed on every move and
        /// whenever the drawer is shown.
        /// </summary>
        private void SetActionString()
        {
            switch (state)
            {
                case DrawerState.Balance:
                    player.Office.SetActionString("BALANCE SHEET");
                    break;
                case DrawerState.Investigation:
                    player.Office.SetActionString("INVESTIGATIONS");
                    break;
                case DrawerState.Sabotage:
                    player.Office.SetActionString("SABOTAGE");
                    break;
            }
        }

        /// <summary>
        /// Each entry costs a day, so AddDay is called first. When it returns false, the screen is
        /// shown with the private Show as its return callback, so closing that screen reopens the
        /// drawer. When it returns true, the month-over message appears instead.
        /// </summary>
        private void ShowBalance()
        {
            if (!player.AddDay())
            {
                balance.Show(player, new Callback(Show));
            }
            else
            {
                ShowMonthOverMessage();
            }
        }

        /// <summary>
        /// Same day check as ShowBalance, for the investigations screen.
        /// </summary>
        private void ShowInvestigation()
        {
            if (!player.AddDay())
            {
                investigation.Show(player, new Callback(Show));
            }
            else
            {
                ShowMonthOverMessage();
            }
        }

        /// <summary>
        /// Same day check as ShowBalance, for the sabotage screen.
        /// </summary>
        private void ShowSabotage()
        {
            if (!player.AddDay())
            {
                sabotage.Show(player, new Callback(Show));
            }
            else
            {
                ShowMonthOverMessage();
            }
        }

        /// <summary>
        /// Entry point for other code. The callback is kept and later invoked by Hide, so it has to
        /// be set before the drawer can be closed.
        /// </summary>
        public void Show(Callback callback)
        {
            this.callback = callback;
            Show();
        }

        /// <summary>
        /// Also the return path from the balance, investigation and sabotage screens. It keeps the
        /// earlier stored callback and takes player focus back.
        /// </summary>
        private void Show()
        {
            SetActionString();
            player.Focus = this;
            this.Enabled = true;
            this.Visible = true;
            Soundbox.Play("drawer_open", 1f, 0, 0);
        }

        /// <summary>
        /// Disabling also stops Update, so the lock timer is not checked again until the drawer is
        /// shown.
        /// </summary>
        private void Hide()
        {
            this.Enabled = false;
            this.Visible = false;
            Soundbox.Play("drawer_close", 1f, 0, 0);
            callback.Invoke();
        }

        private void ShowMonthOverMessage()
        {
            // MonthOverResult is given as the callback for the single OKAY option.
            Messaging.ShowSingle(IconLeft.Stop, IconRight.Company, "SORRY, THE MONTH", "IS OVER.", "", "OKAY", new Callback(MonthOverResult), player, this);
        }

        /// <summary>
        /// Order matters: the drawer closes and returns through its callback, the office is shown,
        /// and only then is the month finished.
        /// </summary>
        private void MonthOverResult()
        {
            Hide();
            player.Office.Show();
            player.FinishMonth();
        }
    }
}
