/*
 * Runs a drilling minigame, drawing both a far cross-section and a close-up of the drill. The
 * pointer drifts at random and the player steers it with the gamepad while the depth grows. The
 * constructor rolls a random firmness for each underground layer based on the terrain, sets the
 * drift strength from the difficulty, and registers the component with Game.Components. Update is
 * a state machine that stays idle in Waiting until something sets State to Drilling. Reaching
 * depth 278 switches to Retract, and when depth returns to 0 it reports Succeeded to the Drilling
 * object. Drifting beyond the crash radius switches to Crashed and calls m_drilling.Crashed().
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace OI2
{
    public class Driller : DrawableGameComponent
    {
        //Renderer
        SpriteBatch m_batch;

        //Graphics
        Texture2D m_gfxdriller, m_gfxholefar, m_gfxoilfar, m_gfxdrillerclose, m_gfxholeclose, m_gfxcover;

        //Enviro
        Player m_player;
        /// <summary>
        /// Owning screen; this class tells it when the music should stop, when the drilling
        /// succeeded and when the drill crashed.
        /// </summary>
        Drilling m_drilling;
        OilfieldType m_type;
        Difficulty m_difficulty;

        //Driller
        Vector2 m_position, m_covposition;
        /// <summary>
        /// m_speed stays within 0..1 and scales sinking, steering and drift; m_depth runs 0..278;
        /// m_deviation is the pointer's distance from its start point; m_variance is the drift
        /// amplitude set by difficulty.
        /// </summary>
        float m_speed, m_depth, m_deviation, m_firmness, m_variance;
        /// <summary>
        /// Frame counter for random drift. It starts at 0, so the first drift happens on the fourth
        /// Drilling frame, and after that every third frame, because it resets to 0 and then
        /// increments to 1.
        /// </summary>
        int m_fluctuation, m_ufluctuation;
        /// <summary>
        /// Six firmness values, one per depth layer, read through GetFirmness.
        /// </summary>
        float[] m_vfirmness;
        /// <summary>
        /// m_turn is the x offset of a 220-pixel frame in the driller sprite sheet: 0..1980 for the
        /// spin frames and 2200 for the crashed frame. m_update counts frames between sprite steps.
        /// </summary>
        int m_turn, m_update;

        //Other
        bool m_preseted;
        /// <summary>
        /// The crash radius of 82 ends the run; the critical radius is only exposed through
        /// CriticalRadius.
        /// </summary>
        float m_criticalradius, m_crashradius;
        DrillerState m_state;

        /// <summary>
        /// The start position (934, 279) is the same point deviation is measured from, so deviation
        /// starts at 0. If the difficulty matches no case, m_variance stays 0 and there is no
        /// drift.
        /// </summary>
        public Driller(Difficulty difficulty, Player player, Drilling drilling, OilfieldType type) : base(OI2.Game)
        {
            m_difficulty = difficulty;
            m_player = player;
            m_drilling = drilling;
            m_type = type;

            m_position = new Vector2(934, 279);
            m_speed = 0.5f;
            m_ufluctuation = 3;

            m_criticalradius = 35;
            m_crashradius = 82;

            m_state = DrillerState.Waiting;

            switch (difficulty)
            {
                case Difficulty.Easy:
                    m_variance = 21;
                    break;
                case Difficulty.Medium:
                    m_variance = 24;
                    break;
                case Difficulty.Hard:
                    m_variance = 27;
                    break;
                case Difficulty.Impossible:
                    m_variance = 30;
                    break;
            }

            // InitFirmness switches on m_type, so it must run after m_type is assigned above.
            // LoadBackground loads its texture here at construction rather than in LoadContent.
            InitFirmness();
            LoadBackground(type);

            // Adding the component to Game.Components is what makes the framework call
            // LoadContent, Update and Draw; DrawOrder 11 places it among the other drawables.
            this.DrawOrder = 11;
            Game.Components.Add(this);
        }

        /// <summary>
        /// The far hole and far oil use a 1x1 pixel texture that Draw stretches through its scale
        /// argument.
        /// </summary>
        protected override void LoadContent()
        {
            m_batch = new SpriteBatch(GraphicsDevice);

            m_gfxdriller = Game.Content.Load<Texture2D>("images/drilling/drill_pointer");
            m_gfxholefar = Game.Content.Load<Texture2D>("images/pixel");
            m_gfxoilfar = Game.Content.Load<Texture2D>("images/pixel");
            m_gfxdrillerclose = Game.Content.Load<Texture2D>("images/drilling/drill_driller");
            m_gfxholeclose = Game.Content.Load<Texture2D>("images/drilling/drill_hole");
        }

        /// <summary>
        /// Each terrain has its own cover art and a slightly different position; an unlisted type
        /// leaves m_gfxcover null.
        /// </summary>
        private void LoadBackground(OilfieldType type)
        {
            switch (type)
            {
                case OilfieldType.Forest:
                    m_covposition = new Vector2(498, 239);
                    m_gfxcover = Game.Content.Load<Texture2D>("images/drilling/drill_screen_forest_cov");
                    break;
                case OilfieldType.Desert:
                    m_covposition = new Vector2(497, 237);
                    m_gfxcover = Game.Content.Load<Texture2D>("images/drilling/drill_screen_desert_cov");
                    break;
                case OilfieldType.Snow:
                    m_covposition = new Vector2(500, 239);
                    m_gfxcover = Game.Content.Load<Texture2D>("images/drilling/drill_screen_snow_cov");
                    break;
                case OilfieldType.Water:
                    m_covposition = new Vector2(484, 241);
                    m_gfxcover = Game.Content.Load<Texture2D>("images/drilling/drill_screen_sea_cov");
                    break;
            }
        }

        public override void Draw(GameTime time)
        {
            // Immediate mode draws in call order: pointer, holes, driller head, then the cover on
            // top.
            m_batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1));

            m_batch.Draw(m_gfxdriller, new Vector2(m_position.X, m_position.Y), Color.White);

            // During Retract and Finished the oil column is drawn from y 520 with a negative
            // height of -277 + depth, so it grows upward as the drill rises. For example, depth
            // 100 gives -177, covering y 343..520, and depth 0 reaches y 243, just under the hole
            // top at 242.
            if (m_state == DrillerState.Retract || m_state == DrillerState.Finished)
            {
                m_batch.Draw(m_gfxoilfar, new Vector2(501, 520), null, new Color(16, 16, 18), 0, Vector2.Zero, new Vector2(6, -277 + m_depth), SpriteEffects.None, 0);
                m_batch.Draw(m_gfxholefar, new Vector2(501, 242), null, Color.White, 0, Vector2.Zero, new Vector2(5, m_depth), SpriteEffects.None, 0);
                // The close-up hole scrolls by starting its source rectangle at depth*3.64 rows
                // (depth 100 starts at row 364). Retract shows a 199-row strip instead of 112.
                m_batch.Draw(m_gfxholeclose, new Vector2(931, 419), new Rectangle(0, (int)(m_depth * 3.64f), 44, 199), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0);
            }
            else
            {
                m_batch.Draw(m_gfxholefar, new Vector2(501, 242), null, Color.White, 0, Vector2.Zero, new Vector2(5, m_depth), SpriteEffects.None, 0);
                m_batch.Draw(m_gfxholeclose, new Vector2(931, 419), new Rectangle(0, (int)(m_depth * 3.64f), 44, 112), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0);
            }

            // m_turn selects which 220x220 frame of the driller sheet is shown.
            m_batch.Draw(m_gfxdrillerclose, new Vector2(844, 382), new Rectangle(m_turn, 0, 220, 220), Color.White, 0, new Vector2(0, 0), 1, SpriteEffects.None, 0);

            m_batch.Draw(m_gfxcover, m_covposition, Color.White);

            m_batch.End();

            base.Draw(time);
        }

        public override void Update(GameTime time)
        {
            // The game is frozen while the Guide overlay is open or the pad is disconnected.
            if (!Guide.IsVisible)
            {
                float details;

                GamePadState currentstate = GamePad.GetState(m_player.Index);

                if (currentstate.IsConnected)
                {
                    if (m_state == DrillerState.Drilling)
                    {
                        // Depth grows by speed*0.5 per frame, so at full speed reaching 278 takes
                        // 556 frames.
                        if (m_depth < 278)
                        {
                            m_depth += m_speed * 0.5f;
                        }
                        else
                        {
                            m_drilling.StopMusic();
                            Soundbox.Play("finish");
                            m_state = DrillerState.Retract;
                        }
                    }
                    else if (m_state == DrillerState.Retract)
                    {
                        if (m_depth > 0)
                        {
                            // Retracting at 1.2 per frame takes about 232 frames from full depth;
                            // depth is then set to 0 before Finished.
                            m_depth -= 1.2f;
                        }
                        else
                        {
                            m_depth = 0;
                            m_state = DrillerState.Finished;
                            m_drilling.State = DrillingState.Succeeded;
                        }
                    }

                    if (m_state == DrillerState.Drilling)
                    {
                        // While drilling, the sprite advances one frame every seventh Update,
                        // since m_update counts 0..6, and it wraps from 1980 back to 0.
                        if (m_update == 6)
                        {
                            if (m_turn < 220 * 9)
                            {
                                m_turn += 220;
                            }
                            else
                            {
                                m_turn = 0;
                            }

                            m_update = 0;
                        }
                        else
                        {
                            m_update++;
                        }
                    }
                    else if (m_state == DrillerState.Retract)
                    {
                        // Retracting plays the spin backwards and more slowly, one frame every
                        // ninth Update, wrapping from 0 to 1980.
                        if (m_update == 8)
                        {
                            if (m_turn > 0)
                            {
                                m_turn -= 220;
                            }
                            else
                            {
                                m_turn = 220 * 9;
                            }

                            m_update = 0;
                        }
                        else
                        {
                            m_update++;
                        }
                    }
                    else if (m_state == DrillerState.Crashed)
                    {
                        // Offset 2200 is the eleventh frame, which is shown once the drill has
                        // crashed.
                        m_turn = 220 * 10;
                    }

                    if (m_state == DrillerState.Drilling)
                    {
                        // Deviation is clamped to 100, which is above the crash radius of 82, so
                        // the clamp never changes the crash test.
                        m_deviation = MathHelper.Clamp(Tools.Distance2D(new Vector2(m_position.X, m_position.Y), new Vector2(934, 279)), 0, 100);

                        if (m_deviation < m_crashradius)
                        {
                            // The stick steers only when no D-pad direction is held. Y is
                            // subtracted because stick-up is positive while screen Y grows
                            // downward. At speed 0.5, full deflection moves 0.8*(4+1.5) = 4.4 px
                            // per frame.
                            if (GamePad.GetState(m_player.Index).DPad.Left != ButtonState.Pressed && GamePad.GetState(m_player.Index).DPad.Right != ButtonState.Pressed &&
                            GamePad.GetState(m_player.Index).DPad.Up != ButtonState.Pressed && GamePad.GetState(m_player.Index).DPad.Down != ButtonState.Pressed)
                            {
                                m_position.X += GamePad.GetState(m_player.Index).ThumbSticks.Left.X * 0.8f * (4 + (m_speed * 3));
                                m_position.Y -= GamePad.GetState(m_player.Index).ThumbSticks.Left.Y * 0.8f * (4 + (m_speed * 3));
                            }

                            // D-pad nudges are finer than the stick: 0.25*(4+3*speed) gives 1.75
                            // px per frame at speed 1.
                            if (GamePad.GetState(m_player.Index).DPad.Left == ButtonState.Pressed)
                            {
                                m_position.X -= 0.25f * (4 + (m_speed * 3));
                            }
                            if (GamePad.GetState(m_player.Index).DPad.Right == ButtonState.Pressed)
                            {
                                m_position.X += 0.25f * (4 + (m_speed * 3));
                            }
                            if (GamePad.GetState(m_player.Index).DPad.Up == ButtonState.Pressed)
                            {
                                m_position.Y -= 0.25f * (4 + (m_speed * 3));
                            }
                            if (GamePad.GetState(m_player.Index).DPad.Down == ButtonState.Pressed)
                            {
                                m_position.Y += 0.25f * (4 + (m_speed * 3));
                            }


                            // Drift amplitude is variance*firmness*(speed*0.5+0.25). For example,
                            // Medium (24) with firmness 0.5 at speed 1 gives a 0.75 factor and up
                            // to ±9 px on each axis.
                            if (m_fluctuation == m_ufluctuation)
                            {
                                details = (m_speed * 0.5f) + 0.25f;

                                m_firmness = GetFirmness(m_depth);

                                m_position.Y += Tools.RandomBetween(-(m_variance * m_firmness * details), m_variance * m_firmness * details);
                                m_position.X += Tools.RandomBetween(-(m_variance * m_firmness * details), m_variance * m_firmness * details);

                                m_fluctuation = 0;
                            }

                            // Rumble grows with deviation/crashradius plus 0.35, capped at 1 and
                            // scaled by the layer firmness. Where firmness is 0 (the top water
                            // layers, or before the first drift sample), there is no rumble.
                            m_player.Controller.Vibrate(MathHelper.Clamp(((m_deviation / m_crashradius) + 0.35f), 0, 1) * m_firmness, 64);

                            m_fluctuation++;
                        }
                        else
                        {
                            // Reaching the crash radius ends the run.
                            Soundbox.Play("crashed");
                            m_state = DrillerState.Crashed;
                            m_drilling.Crashed();
                        }
                    }

                    // On the first frame of an A press, speed drops to 0.15 and then gains 0.02,
                    // giving 0.17. Each further held frame adds 0.02, reaching 1 after about 43
                    // frames in all. Releasing A does not lower the speed; only the next press
                    // does.
                    if (m_state == DrillerState.Drilling)
                    {
                        if (GamePad.GetState(m_player.Index).Buttons.A == ButtonState.Pressed)
                        {
                            if (!m_preseted)
                            {
                                m_speed = 0.15f;
                                m_preseted = true;
                            }

                            if (m_speed < 1)
                            {
                                m_speed += 0.02f;
                            }
                            else
                            {
                                m_speed = 1;
                            }
                        }
                        else
                        {
                            m_preseted = false;
                        }

                        m_speed = MathHelper.Clamp(m_speed, 0, 1);
                    }
                }
            }

            base.Update(time);
        }

        /// <summary>
        /// Speeds up by the same 0.02 step as holding A, without the reset to 0.15 and without
        /// checking the state.
        /// </summary>
        public void RegulatePressure()
        {
            if (m_speed < 1)
            {
                m_speed += 0.02f;
            }
            else
            {
                m_speed = 1;
            }
        }

        /// <summary>
        /// External steering, applied only while Drilling. It uses the same 4+3*speed multiplier as
        /// the stick but without the 0.8 factor, and y is added as given, so the caller sets its
        /// sign.
        /// </summary>
        public void DrillerControls(float x, float y)
        {
            if (m_state == DrillerState.Drilling)
            {
                m_position.X += x * (4 + (m_speed * 3));
                m_position.Y += y * (4 + (m_speed * 3));
            }
        }

        /// <summary>
        /// Layer bounds are 0–32, 32–82, 82–120, 120–166 and 166–215; depth 215 and above, and any
        /// negative depth, fall through to the last layer.
        /// </summary>
        private float GetFirmness(float depth)
        {
            if (depth >= 0 && depth < 32)
            {
                return m_vfirmness[0];
            }

            if (depth >= 32 && depth < 82)
            {
                return m_vfirmness[1];
            }

            if (depth >= 82 && depth < 120)
            {
                return m_vfirmness[2];
            }

            if (depth >= 120 && depth < 166)
            {
                return m_vfirmness[3];
            }

            if (depth >= 166 && depth < 215)
            {
                return m_vfirmness[4];
            }

            return m_vfirmness[5];
        }

        /// <summary>
        /// Each layer's firmness is rolled within a terrain-specific range, and the deepest layer
        /// is the firmest on every terrain. An unlisted type leaves all six at 0.
        /// </summary>
        private void InitFirmness()
        {
            m_vfirmness = new float[6];

            switch (m_type)
            {
                case OilfieldType.Desert:
                    m_vfirmness[0] = Tools.RandomBetween(0.15f, 0.3f);
                    m_vfirmness[1] = Tools.RandomBetween(0.35f, 0.45f);
                    m_vfirmness[2] = Tools.RandomBetween(0.5f, 0.65f);
                    m_vfirmness[3] = Tools.RandomBetween(0.65f, 0.85f);
                    m_vfirmness[4] = Tools.RandomBetween(0.55f, 0.7f);
                    m_vfirmness[5] = Tools.RandomBetween(0.85f, 1f);
                    break;
                case OilfieldType.Forest:
                    m_vfirmness[0] = Tools.RandomBetween(0.4f, 0.6f);
                    m_vfirmness[1] = Tools.RandomBetween(0.45f, 0.55f);
                    m_vfirmness[2] = Tools.RandomBetween(0.5f, 0.65f);
                    m_vfirmness[3] = Tools.RandomBetween(0.65f, 0.85f);
                    m_vfirmness[4] = Tools.RandomBetween(0.55f, 0.75f);
                    m_vfirmness[5] = Tools.RandomBetween(0.85f, 1f);
                    break;
                case OilfieldType.Snow:
                    m_vfirmness[0] = Tools.RandomBetween(0.1f, 0.2f);
                    m_vfirmness[1] = Tools.RandomBetween(0.15f, 0.3f);
                    m_vfirmness[2] = Tools.RandomBetween(0.5f, 0.65f);
                    m_vfirmness[3] = Tools.RandomBetween(0.65f, 0.85f);
                    m_vfirmness[4] = Tools.RandomBetween(0.55f, 0.75f);
                    m_vfirmness[5] = Tools.RandomBetween(0.85f, 1f);
                    break;
                // Water has no firmness in the first three layers, so the first 120 depth units
                // produce no drift or rumble.
                case OilfieldType.Water:
                    m_vfirmness[0] = 0f;
                    m_vfirmness[1] = 0f;
                    m_vfirmness[2] = 0f;
                    m_vfirmness[3] = Tools.RandomBetween(0.05f, 0.1f);
                    m_vfirmness[4] = Tools.RandomBetween(0.1f, 0.15f);
                    m_vfirmness[5] = Tools.RandomBetween(0.7f, 1f);
                    break;
            }
        }

        public DrillerState State
        {
            get { return m_state; }
            set { m_state = value; }
        }

        public float Speed
        {
            get { return m_speed; }
            set { m_speed = value; }
        }

        /// <summary>
        /// Maps speed to about 0..1: speed 1 gives 0.999 and speed 0.15 gives about 0.056, with a
        /// floor of 0.05.
        /// </summary>
        public float SpeedRatio
        {
            get { return MathHelper.Clamp(((m_speed - 0.1f) * 1.11f), 0.05f, 1); }
        }

        public float Deviation
        {
            get { return m_deviation; }
            set { m_deviation = value; }
        }

        /// <summary>
        /// Deviation as a fraction of the crash radius, with a floor of 0.05; for example,
        /// deviation 41 gives 0.5.
        /// </summary>
        public float DeviationRatio
        {
            get { return MathHelper.Clamp((m_deviation / m_crashradius), 0.05f, 1); }
        }

        /// <summary>
        /// The last sampled layer firmness, updated only when drift is applied.
        /// </summary>
        public float Firmness
        {
            get { return MathHelper.Clamp(m_firmness, 0, 1); }
        }

        public float Depth
        {
            get { return m_depth; }
            set { m_depth = value; }
        }

        public float CriticalRadius
        {
            get { return m_criticalradius; }
        }

        public float CrashRadius
        {
            get { return m_crashradius; }
        }

        public int Turn
        {
            get { return m_turn; }
            set { m_turn = value; }
        }
    }
}
