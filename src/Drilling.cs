/*
 * A full-screen drilling minigame shown over the game until a drill attempt ends. Show stores the
 * field, player and completion callback, loads field-specific backgrounds, creates a fresh Driller
 * and gives this component the player's input focus. Update advances a small state machine (Start,
 * Drilling, Succeeded, Failed) one tick at a time, and Draw renders gauges from the Driller's
 * ratios. A_P moves from Start into Drilling. Crashed or the State setter ends the attempt, and
 * after a fixed countdown a brightness blend calls Hide, which reports success and a day count
 * through the callback.
 */
using System;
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
    public class Drilling : DrawableGameComponent, IControllable
    {
        //####################################################################
        // Attributes
        //####################################################################
        private SpriteBatch batch;
        /// <summary>
        /// The three gauge bars share one progress-bar texture and differ only in the width cropped
        /// from it at draw time; gfxground and gfxgroundclose are reloaded by LoadBackground for
        /// each field type.
        /// </summary>
        private Texture2D gfxscreen, gfxground, gfxdeviation, gfxpressure, gfxfirmness, gfxgroundclose, gfxstarter, gfxstatus0, gfxstatus1, gfxstatus2, gfxanimation;
        // Object Components
        private Player player;
        private Driller driller;
        private Oilfield oilfield;
        private Difficulty difficulty;
        // Callback
        private CallbackBoolInt callback;
        // State
        private DrillingState state;
        // Infos
        private int drilltime;
        /// <summary>
        /// Toggled every 20 ticks while in Start so the starter prompt blinks; cleared when A is
        /// pressed.
        /// </summary>
        private Boolean showstarter;
        /// <summary>
        /// tanimation counts ticks after the attempt ends, before the fade starts; uanimation is
        /// the x offset of the current 100-pixel fountain frame.
        /// </summary>
        private int tanimation, uanimation;
        // Sound effects
        private Sound sfxmusic;

        //####################################################################
        // Constructor
        //####################################################################
        public Drilling() : base(OI2.Game)
        {
            // Starts hidden and inactive; the component stays registered with the game permanently
            // and is switched on only by Show.
            Enabled = false;
            Visible = false;
            sfxmusic = Soundbox.CreateSound("drilling");
            DrawOrder = 10;
            OI2.Game.Components.Add(this);
        }

        //####################################################################
        // Loading
        //####################################################################
        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);
            gfxscreen = OI2.Game.Content.Load<Texture2D>("images/drilling/drill_screen");

            gfxdeviation = OI2.Game.Content.Load<Texture2D>("images/drilling/drill_progressbar");
            gfxpressure = OI2.Game.Content.Load<Texture2D>("images/drilling/drill_progressbar");
            gfxfirmness = OI2.Game.Content.Load<Texture2D>("images/drilling/drill_progressbar");
            gfxstatus0 = OI2.Game.Content.Load<Texture2D>("images/drilling/drill_status_ok");
            gfxstatus1 = OI2.Game.Content.Load<Texture2D>("images/drilling/drill_status_critical");
            gfxstatus2 = OI2.Game.Content.Load<Texture2D>("images/drilling/drill_status_crashed");
            gfxanimation = OI2.Game.Content.Load<Texture2D>("images/drilling/fountain");
            gfxstarter = OI2.Game.Content.Load<Texture2D>("images/drilling/starter");
        }

        /// <summary>
        /// Picks the wide and close-up ground textures for the field type. A type outside these
        /// four cases keeps whatever textures were loaded last.
        /// </summary>
        private void LoadBackground(OilfieldType type) {
            switch(type)
            {
                case OilfieldType.Forest:
                    gfxground = OI2.Game.Content.Load<Texture2D>("images/drilling/drill_screen_forest");
                    gfxgroundclose = OI2.Game.Content.Load<Texture2D>("images/drilling/drill_ground_forest");
                    break;
                case OilfieldType.Desert:
                    gfxground = OI2.Game.Content.Load<Texture2D>("images/drilling/drill_screen_desert");
                    gfxgroundclose = OI2.Game.Content.Load<Texture2D>("images/drilling/drill_ground_desert");
                    break;
                case OilfieldType.Snow:
                    gfxground = OI2.Game.Content.Load<Texture2D>("images/drilling/drill_screen_snow");
                    gfxgroundclose = OI2.Game.Content.Load<Texture2D>("images/drilling/drill_ground_snow");
                    break;
                case OilfieldType.Water:
                    gfxground = OI2.Game.Content.Load<Texture2D>("images/drilling/drill_screen_sea");
                    gfxgroundclose = OI2.Game.Content.Load<Texture2D>("images/drilling/drill_ground_sea");
                    break;
            }
        }

        //####################################################################
        // Draw
        //####################################################################
        public override void Draw(GameTime time)
        {
            // Immediate sort mode draws in call order, so each later Draw paints over earlier
            // ones: ground first, then the screen frame, then gauges and overlays.
            batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone);
            batch.Draw(gfxground, new Vector2(203, 72), null, Color.White, 0, Vector2.Zero, new Vector2(1, 1), SpriteEffects.None, 0);

            batch.Draw(gfxscreen, Vector2.Zero, null, Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0);

            // Each gauge crops the bar to 218 pixels times its ratio, so a DeviationRatio of 0.5
            // shows a 109-pixel-wide bar; a ratio above 1 would ask for more width than 218.
            batch.Draw(gfxdeviation, new Vector2(215, 496), new Rectangle(0, 0, (int)(218 * driller.DeviationRatio), 26), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            batch.Draw(gfxpressure, new Vector2(215, 582), new Rectangle(0, 0, (int)(218 * driller.SpeedRatio), 26), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            batch.Draw(gfxfirmness, new Vector2(587, 582), new Rectangle(0, 0, (int)(218 * driller.Firmness), 26), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);

            // Status
            if (driller.Deviation >= driller.CrashRadius) {
                batch.Draw(gfxstatus2, new Vector2(632, 500), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            } else if (driller.Deviation >= driller.CriticalRadius && driller.Deviation < driller.CrashRadius) {
                batch.Draw(gfxstatus1, new Vector2(632, 500), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            } else if (driller.Deviation < driller.CriticalRadius) {
                batch.Draw(gfxstatus0, new Vector2(632, 500), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            }

            // Depth
            batch.Draw(gfxgroundclose, new Vector2(832, 419), new Rectangle(0, (int) (driller.Depth * 3.64f), 244, 199), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0);

            // Start
            if(state == DrillingState.Start && showstarter) {
                batch.Draw(gfxstarter, new Vector2(608, 76), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
            }

            // Finish
            if (state == DrillingState.Succeeded)
            {
                // The fountain frame comes from the horizontal strip at offset uanimation; water
                // fields place it at a slightly different spot than the other three types.
                switch (oilfield.Type)
                {
                    case OilfieldType.Water:
                        batch.Draw(gfxanimation, new Vector2(449, 142), new Rectangle(uanimation, 0, 100, 100), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                        break;
                    case OilfieldType.Desert:
                        batch.Draw(gfxanimation, new Vector2(453, 118), new Rectangle(uanimation, 0, 100, 100), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                        break;
                    case OilfieldType.Forest:
                        batch.Draw(gfxanimation, new Vector2(453, 118), new Rectangle(uanimation, 0, 100, 100), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                        break;
                    case OilfieldType.Snow:
                        batch.Draw(gfxanimation, new Vector2(453, 118), new Rectangle(uanimation, 0, 100, 100), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                        break;
                }
            }

            batch.End();
            base.Draw(time);
        }

        //####################################################################
        // Update
        //####################################################################
        public override void Update(GameTime time)
        {
            // All timing below is counted in update ticks and pauses while the system guide is
            // open or the player's gamepad is disconnected.
            if (!Guide.IsVisible)
            {
                if (GamePad.GetState(player.Index).IsConnected)
                {
                    switch (state)
                    {
                        case DrillingState.Start:
                            // OI2.Time is only tested for multiples of 20, so the prompt changes
                            // visibility every 20 ticks.
                            if (OI2.Time % 20 == 0) showstarter = !showstarter;
                            break;
                        case DrillingState.Drilling:
                            // drilltime only grows while actually drilling; Hide turns it into the
                            // reported day count.
                            drilltime++;
                            break;
                        case DrillingState.Succeeded:
                            // Frames advance 100 pixels a tick from 0 up to 2400, then wrap back
                            // to 900, so the first nine frames play once and frames 900 to 2400
                            // loop.
                            if(uanimation < 2400) uanimation += 100;
                            else uanimation = 900;
                            // After 270 ticks of fountain the screen fades through a brightness
                            // blend that calls Hide.
                            if (tanimation < 270) tanimation += 1;
                            else OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(Hide), null, Globals.BLEND_FACTOR_MEDIUM);
                            break;
                        case DrillingState.Failed:
                            // Hide the view when the fat lady sing
                            if (tanimation < 135) tanimation += 1;
                            else OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(Hide), null, Globals.BLEND_FACTOR_MEDIUM);
                            break;
                    }
                }
            }
            base.Update(time);
        }

        /// <summary>
        /// A only matters before drilling begins: it hides the prompt and switches both this screen
        /// and the Driller into drilling. Presses in any later state are ignored.
        /// </summary>
        public void A_P(Controller controller)
        {
            if (state == DrillingState.Start)
            {
                showstarter = false;
                state = DrillingState.Drilling;
                driller.State = DrillerState.Drilling;
            }
        }

        //####################################################################
        // Controller
        //####################################################################
        public void JoyLeft(Controller controller, ref float x, ref float y) { }
        public void DPad(Controller controller, ref float x, ref float y) { }
        public void JoyLeftX(Controller controller, ref float input) { }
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
        public void A_R(Controller controller) { }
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

        public void StopMusic() {
            this.sfxmusic.Stop();
        }

        /// <summary>
        /// Stopping the music and switching to Failed starts the failure countdown in Update on the
        /// next tick.
        /// </summary>
        public void Crashed() {
            this.sfxmusic.Stop();
            this.state = DrillingState.Failed;
        }

        //####################################################################
        // Properties
        //####################################################################

        public DrillingState State
        {
            get { return state; }
            set { state = value; }
        }

        //####################################################################
        // Show
        //####################################################################
        public void Show(Difficulty difficulty, Oilfield oilfield, Player player, CallbackBoolInt callback)
        {
            this.difficulty = difficulty;
            this.oilfield = oilfield;
            this.player = player;
            this.callback = callback;
            LoadBackground(oilfield.Type);
            Show();
        }

        /// <summary>
        /// Each attempt gets a new Driller built with this screen, so no depth, deviation or state
        /// carries over from a previous attempt.
        /// </summary>
        private void Show()
        {
            drilltime = 0;
            uanimation = 0;
            tanimation = 0;
            driller = new Driller(difficulty, player, this, oilfield.Type);
            state = DrillingState.Start;
            // Taking the player's focus routes controller input to the handlers above, notably
            // A_P.
            player.Focus = this;
            Enabled = true;
            Visible = true;
            sfxmusic.Play(true, 1.0f, 0, 0);
        }

        //####################################################################
        // Hide
        //####################################################################
        private void Hide() {
            // Disables the Driller as well so it stops updating and drawing alongside the hidden
            // screen.
            Enabled = false;
            Visible = false;
            driller.Enabled = false;
            driller.Visible = false;
            if(state == DrillingState.Succeeded) {
                // Drill time in ticks is divided by 60, clamped to 10..45, truncated and
                // integer-divided by 5, giving 2..9 days. For example, 1500 ticks gives 25 and
                // then 5 days, while 300 ticks is clamped to 10 and gives 2.
                int days = (int) MathHelper.Clamp(drilltime / 60f, 10, 45) / 5;
                callback.Invoke(true, days);
            } else {
                // A failed attempt always reports two days.
                callback.Invoke(false, 2);
            }
        }
    }
}
