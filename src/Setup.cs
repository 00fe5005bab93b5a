/*
 * Shows a full-screen setup image and then asks, through the messaging system, whether to start a
 * new game or load one. Show records the start time and enables the component. Update waits until
 * more than 90 time units have passed, then opens the two-button prompt with SetupResult as its
 * callback. A result of 0 starts a brightness double blend, whose callback hides this screen and
 * opens PlayerSetup for the controller that answered. The controller input methods are empty, so
 * the screen responds only through the prompt.
 */
#region using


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
    public class Setup : DrawableGameComponent, IControllable
    {
        #region Fields

        // DRAW

        SpriteBatch batch;

        Texture2D gfxsetup;
        
        // INPUT

        PlayerIndex cindex;

        /// <summary>
        /// Lock stamps tlocked and sets locked; Update clears locked once more than 8 time units
        /// have passed since that stamp.
        /// </summary>
        int tlocked;
        bool locked;

        // CONTENT

        int tstarted;
        /// <summary>
        /// Set when the prompt opens; Show does not clear it, so the prompt opens at most once per
        /// instance.
        /// </summary>
        bool msgshown;

        #endregion

        #region Constructor
        
        /// <summary>
        /// Built hidden and disabled; Show must be called before Update or Draw run.
        /// </summary>
        public Setup()
            : base(OI2.Game)
        {
            Enabled = false;
            Visible = false;

            DrawOrder = (int)DrawOrderType.Overlay;

            OI2.Game.Components.Add(this);
        }

        #endregion

        #region Initialization

        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);

            gfxsetup = OI2.Game.Content.Load<Texture2D>("images/setup/setup_ui");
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
        
        #endregion

        #region Draw
        
        public override void Draw(GameTime time)
        {
            // Draws the setup image from the origin at a uniform scale of 1.3333334.
            batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1.0f));

            // SETUP
                        
            batch.Draw(gfxsetup, Vector2.Zero, null, Color.White, 0, Vector2.Zero, 1.3333334f, SpriteEffects.None, 0);

            batch.End();

            base.Draw(time);
        }
        
        #endregion

        #region Update
        
        public override void Update(GameTime time)
        {
            if (OI2.Time - tlocked > 8)
            {
                Unlock();
            }

            // tstarted is set by Show, so the delay counts from when the screen was shown.
            if (OI2.Time - tstarted > 90 && msgshown == false)
            {
                Messaging.ShowDouble(IconLeft.Question, IconRight.Diskette, "DO YOU WANT TO", "START A NEW GAME ?", "", "NEW GAME", "LOAD GAME", SetupResult, this);

                msgshown = true;
            }



            base.Update(time);
        }

        #endregion

        #region Dynamic Inputs

        /// <summary>
        /// Empty IControllable handlers; input here has no effect.
        /// </summary>
        public void JoyLeft(Controller controller, ref float x, ref float y)
        {
        }

        public void JoyLeftX(Controller controller, ref float input)
        {
        }

        public void JoyLeftY(Controller controller, ref float input)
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

        public void DPad(Controller controller, ref float x, ref float y)
        {
        }

        #endregion
        
        #region Static Inputs

        // RB

        public void RB_P(Controller controller)
        {
        }

        public void RB_R(Controller controller)
        {
        }

        // LB

        public void LB_P(Controller controller)
        {
        }

        public void LB_R(Controller controller)
        {
        }

        // A

        public void A_P(Controller controller)
        {
        }

        public void A_R(Controller controller)
        {
        }

        // B

        public void B_P(Controller controller)
        {
        }

        public void B_R(Controller controller)
        {
        }

        // X

        public void X_P(Controller controller)
        {
        }

        public void X_R(Controller controller)
        {
        }

        // Y

        public void Y_P(Controller controller)
        {
        }

        public void Y_R(Controller controller)
        {
        }

        // LSTICK

        public void LSTICK_P(Controller controller)
        {
        }

        public void LSTICK_R(Controller controller)
        {
        }

        // RSTICK

        public void RSTICK_P(Controller controller)
        {
        }

        public void RSTICK_R(Controller controller)
        {
        }

        // START

        public void START_R(Controller controller)
        {
        }

        // BACK

        public void BACK_P(Controller controller)
        {
        }

        public void BACK_R(Controller controller)
        {
        }

        public void START_P(Controller controller)
        {
        }

        #endregion

        // MESSAGE OBJECTS

        void SetupResult(int result, PlayerIndex index)
        {
            // The index is stored because ShowPlayerSetup runs later from the blend callback and
            // takes no parameters.
            cindex = index;

            // Only result 0 is acted on; other answers leave this screen as it is.
            if (result == 0)
            {                
                OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, ShowPlayerSetup, null, Globals.BLEND_FACTOR_MEDIUM);
            }
        }

        void ShowPlayerSetup()
        {
            // Hides this screen before PlayerSetup is shown, so the two are not visible together.
            Hide();

            OI2.PlayerSetup.Show(cindex);
        }

        /// <summary>
        /// Resets tstarted, so the 90-unit delay in Update starts from this call.
        /// </summary>
        public void Show()
        {
            tstarted = OI2.Time;

            Enabled = true;
            Visible = true;
        }

        void Hide()
        {
            Enabled = false;
            Visible = false;
        }
    }
}
