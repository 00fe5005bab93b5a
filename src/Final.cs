/*
 * Shows the winning screen for one company: a fixed background with that company's logo drawn
 * larger. Show(callback) stores the callback, takes a fresh snapshot of every gamepad and makes
 * the component visible. Releasing A starts a brightness double blend whose callback is Hide, so
 * the screen stays up until the blend calls back, and Hide then disables the component and invokes
 * the stored callback. Update only keeps the lock timer running.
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
    /// <summary>
    /// Drawn with DrawOrder 20, above components that use lower draw orders.
    /// </summary>
    public class Final : DrawableGameComponent, IControllable
    {
        private SpriteBatch batch;
        private Texture2D gfxbackground;
        private Texture2D gfxcompany;
        private Callback callback;
        private Company company;
        private int tlocked;
        private bool locked;
        /// <summary>
        /// One GamePadState for each of the four player indices, captured in the constructor and
        /// again on every Show.
        /// </summary>
        private GamePadState[] pstate;

        /// <summary>
        /// Takes the gamepad snapshot before registering, so pstate is filled even before the first
        /// Show.
        /// </summary>
        public Final(Company company)
            : base(OI2.Game)
        {
            InitGamePadState();
            this.company = company;
            Enabled = false;
            Visible = false;
            DrawOrder = 20;
            OI2.Game.Components.Add(this);
        }

        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);
            gfxbackground = OI2.Game.Content.Load<Texture2D>("images/monthend/goal_screen_won");
            // Each of the four companies maps to its numbered logo texture, 0 to 3.
            switch (company)
            {
                case Company.TransOil:
                    gfxcompany = OI2.Game.Content.Load<Texture2D>("images/companies/company_0");
                    break;
                case Company.AllAmerica:
                    gfxcompany = OI2.Game.Content.Load<Texture2D>("images/companies/company_1");
                    break;
                case Company.Explora:
                    gfxcompany = OI2.Game.Content.Load<Texture2D>("images/companies/company_2");
                    break;
                case Company.InterOil:
                    gfxcompany = OI2.Game.Content.Load<Texture2D>("images/companies/company_3");
                    break;
            }
        }

        private void InitGamePadState()
        {
            // Casting 0 to 3 to PlayerIndex covers players one to four.
            pstate = new GamePadState[4];
            for (int i = 0; i < 4; i++)
            {
                pstate[i] = GamePad.GetState((PlayerIndex)i);
            }
        }

        /// <summary>
        /// Records the lock time; Update releases the lock once more than 8 time units have passed.
        /// </summary>
        private void Lock()
        {
            tlocked = OI2.Time;
            locked = true;
        }

        private void Unlock()
        {
            locked = false;
        }

        public override void Draw(GameTime time)
        {
            // whole thing
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1.0f));
            batch.Draw(gfxbackground, Vector2.Zero, Color.White);
            // Scaled by 1.3 around the texture's top-left corner, so the logo grows right and down
            // from (585, 291).
            batch.Draw(gfxcompany, new Vector2(585, 291), null, Color.White, 0, Vector2.Zero, 1.3f, SpriteEffects.None, 0);
            batch.End();
            base.Draw(time);
        }

        public override void Update(GameTime time)
        {
            // update lock time
            if ((OI2.Time - tlocked) > 8) { Unlock(); }
            base.Update(time);
        }

        #region IControllable Members

        /// <summary>
        /// Hide is not called directly; it runs only when the blender invokes the callback it was
        /// given.
        /// </summary>
        public void A_R(Controller controller)
        {
            OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(Hide), null, Globals.BLEND_FACTOR_MEDIUM);
            Soundbox.Play("place", 1, 0, 0);
        }

        public void JoyLeft(Controller controller, ref float x, ref float y) { }
        public void JoyLeftX(Controller controller, ref float input) { }
        public void JoyLeftY(Controller controller, ref float input) { }
        public void JoyRight(Controller controller, ref float x, ref float y) { }
        public void JoyRightX(Controller controller, ref float input) { }
        public void JoyRightY(Controller controller, ref float input) { }
        public void TriggerLeft(Controller controller, ref float input) { }
        public void TriggerRight(Controller controller, ref float input) { }
        public void DPad(Controller controller, ref float x, ref float y) { }
        public void RB_P(Controller controller) { }
        public void RB_R(Controller controller) { }
        public void LB_P(Controller controller) { }
        public void LB_R(Controller controller) { }
        public void A_P(Controller controller) { }
        public void B_P(Controller controller) { }
        public void B_R(Controller controller) { }
        public void X_P(Controller controller) { }
        public void X_R(Controller controller) { }
        public void Y_P(Controller controller) { }
        public void Y_R(Controller controller) { }
        public void LSTICK_P(Controller controller) { }
        public void LSTICK_R(Controller controller) { }
        public void RSTICK_P(Controller controller) { }
        public void RSTICK_R(Controller controller) { }
        public void START_R(Controller controller) { }
        public void BACK_P(Controller controller) { }
        public void BACK_R(Controller controller) { }
        public void START_P(Controller controller) { }

        #endregion

        #region Show & Hide

        /// <summary>
        /// The callback must be set here, because Hide invokes it without a null check.
        /// </summary>
        public void Show(Callback callback)
        {
            this.callback = callback;
            Show();
        }

        private void Show()
        {
            InitGamePadState();
            Enabled = true;
            Visible = true;
        }

        private void Hide()
        {
            Enabled = false;
            Visible = false;
            callback.Invoke();
        }

        #endregion

    }
}
