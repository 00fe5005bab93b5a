/*
 * Runs a statistics screen with three views (Analysis, Cash, Investments) and moves between them
 * with horizontal stick or d-pad input. Draw paints a background, a selection marker over the
 * current view's slot, the mission text and the player's company graphic. Show(Player, Callback)
 * must run first: it stores the player and callback, refills three DevLine objects, sets
 * player.Focus to this screen and turns on Update and Draw. Each accepted step switches the view,
 * shows only that view's line, plays a sound and locks input until Update releases it. Releasing B
 * hands Hide to the blender, and Hide turns everything off and invokes the callback.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace OI2
{
    /// <summary>
    /// Of the IControllable members, only JoyLeftX, DPad and B_R have bodies; every other handler
    /// is empty.
    /// </summary>
    public class Statistics : DrawableGameComponent, IControllable
    {
        private SpriteBatch batch;
        private Texture2D gfxbackground, gfxselection;
        private Player player;
        /// <summary>
        /// Set by Show(Player, Callback) and invoked as the last step of Hide.
        /// </summary>
        private Callback callback;
        /// <summary>
        /// Selects the marker position in Draw and decides which DevLine each switch case turns on.
        /// </summary>
        private StatisticsState state;

        /// <summary>
        /// In every state change, exactly one of these three lines gets Show set to true.
        /// </summary>
        private DevLine shareline;
        private DevLine invline;
        private DevLine cashline;

        // joystick lock timer
        private int tlocked;
        /// <summary>
        /// Set by Lock after each accepted step, so a held stick or d-pad press moves only one view
        /// until Update clears it.
        /// </summary>
        private bool locked;

        public Statistics()
            : base(OI2.Game)
        {
            // Starts hidden and inert; only Show(Player, Callback) turns it on.
            Visible = false;
            Enabled = false;
            shareline = new DevLine();
            cashline = new DevLine();
            invline = new DevLine();

            // Draws after components with a lower DrawOrder.
            DrawOrder = 1;
            // Registers itself with the game's components, so the caller does not need to add it.
            OI2.Game.Components.Add(this);
        }

        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);
            gfxbackground = OI2.Game.Content.Load<Texture2D>("images/statistics/stats_ui0");
            gfxselection = OI2.Game.Content.Load<Texture2D>("images/statistics/selection");
        }

        public override void Draw(GameTime time)
        {
            // Uses non-premultiplied alpha blending and a scale of 1, so sprites are drawn at
            // their pixel coordinates.
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1));
            batch.Draw(gfxbackground, Vector2.Zero, null, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);

            // Marker x positions 287, 574 and 864 give one slot per view; an unmatched state draws
            // no marker.
            switch(state){
            case StatisticsState.Analysis:
                batch.Draw(gfxselection, new Vector2(287, 114), null, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
                break;
            case StatisticsState.Cash:
                batch.Draw(gfxselection, new Vector2(574, 114), null, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
                break;
            case StatisticsState.Investments:
                batch.Draw(gfxselection, new Vector2(864, 114), null, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
                break;
            }

            // Falls back to an empty string so DrawString is never passed null when no mission
            // text is set.
            batch.DrawString(Fonts.GetFont(22), MissionSetup.MissionString ?? "",new Vector2(156, 610), Color.White);

            // Requires player to have been set by Show(Player, Callback).
            batch.Draw(player.gfxcompany, new Vector2(166, 138), null, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);

            batch.End();
            base.Draw(time);
        }

        public override void Update(GameTime time)
        {
            // Runs only while Enabled; e.g. locked at Time 100, input resumes once Time reaches
            // 109, because the difference must exceed 8.
            if(OI2.Time - tlocked > 8){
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
        /// A deflection past DEAD_ZONE to the right steps Analysis to Cash to Investments and back
        /// to Analysis; to the left it steps the other way; inside the dead zone nothing changes
        /// and no lock is set.
        /// </summary>
        public void JoyLeftX(Controller controller, ref float input)
        {
            if(!locked){
                if(input > Globals.DEAD_ZONE){
                    // increment state
                    switch(state){
                    case StatisticsState.Analysis:
                        state = StatisticsState.Cash;
                        shareline.Show = false;
                        cashline.Show = true;
                        invline.Show = false;
                        break;
                    case StatisticsState.Cash:
                        state = StatisticsState.Investments;
                        shareline.Show = false;
                        cashline.Show = false;
                        invline.Show = true;
                        break;
                    case StatisticsState.Investments:
                        state = StatisticsState.Analysis;
                        shareline.Show = true;
                        cashline.Show = false;
                        invline.Show = false;
                        break;
                    }

                    Soundbox.Play("place");
                    Lock();
                }else if(input < -Globals.DEAD_ZONE){
                    // decrement state
                    switch(state){
                    case StatisticsState.Analysis:
                        state = StatisticsState.Investments;
                        shareline.Show = false;
                        cashline.Show = false;
                        invline.Show = true;
                        break;
                    case StatisticsState.Cash:
                        state = StatisticsState.Analysis;
                        shareline.Show = true;
                        cashline.Show = false;
                        invline.Show = false;
                        break;
                    case StatisticsState.Investments:
                        state = StatisticsState.Cash;
                        shareline.Show = false;
                        cashline.Show = true;
                        invline.Show = false;
                        break;
                    }
                    Soundbox.Play("place");
                    Lock();
                }
            }
        }

        /// <summary>
        /// Same cycle as JoyLeftX, but triggered only by the exact values 1 and -1; both handlers
        /// share the lock, so stick and d-pad together still advance once per lock period.
        /// </summary>
        public void DPad(Controller controller, ref float x, ref float y)
        {
            if(!locked){
                if(x == 1){
                    // increment state
                    switch(state){
                    case StatisticsState.Analysis:
                        state = StatisticsState.Cash;
                        shareline.Show = false;
                        cashline.Show = true;
                        invline.Show = false;
                        break;
                    case StatisticsState.Cash:
                        state = StatisticsState.Investments;
                        shareline.Show = false;
                        cashline.Show = false;
                        invline.Show = true;
                        break;
                    case StatisticsState.Investments:
                        state = StatisticsState.Analysis;
                        shareline.Show = true;
                        cashline.Show = false;
                        invline.Show = false;
                        break;
                    }

                    Soundbox.Play("place");
                    Lock();
                }else if(x == -1){
                    // decrement state
                    switch(state){
                    case StatisticsState.Analysis:
                        state = StatisticsState.Investments;
                        shareline.Show = false;
                        cashline.Show = false;
                        invline.Show = true;
                        break;
                    case StatisticsState.Cash:
                        state = StatisticsState.Analysis;
                        shareline.Show = true;
                        cashline.Show = false;
                        invline.Show = false;
                        break;
                    case StatisticsState.Investments:
                        state = StatisticsState.Cash;
                        shareline.Show = false;
                        cashline.Show = true;
                        invline.Show = false;
                        break;
                    }
                    Soundbox.Play("place");
                    Lock();
                }
            }
        }

        public void B_R(Controller controller)
        {
            // Hide is passed to OI2.Blender.DoubleBlend here instead of being called directly.
            OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, Hide, null, Globals.BLEND_FACTOR_MEDIUM);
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
        public void A_R(Controller controller) { }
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
        /// Always reopens on the Analysis view with the share line on; Hide turned all three lines
        /// off when the screen was last closed.
        /// </summary>
        public void Show(Player player, Callback callback)
        {
            this.player = player;
            this.callback = callback;
            state = StatisticsState.Analysis;
            shareline.Show = true;
            Show();
        }

        private void Show()
        {
            // Refills every line each time the screen opens, not only once at construction.
            shareline.SetMarketDevelopment();
            cashline.SetCashDevelopment();
            invline.SetInvestmentDevelopment();

            // Points the player's focus at this screen before enabling it.
            player.Focus = this;
            Enabled = true;
            Visible = true;
            Soundbox.Play("newspaper");
        }

        private void Hide()
        {
            // Turns every line off so none stays visible after the screen closes.
            shareline.Show = false;
            cashline.Show = false;
            invline.Show = false;
            Enabled = false;
            Visible = false;

            // Called last, after the screen is already disabled and hidden.
            callback();
        }
    }
}
