/*
 * Play keeps the callback, takes the focus from the players, takes a snapshot of all four pads and
 * starts a short lock. Each Update compares every pad's state with the one from the update before,
 * button by button, and marks new presses in pressed. A release of a marked button after the lock
 * hides the picture and sets stopping. The update after that calls Stop, which disables the engine
 * and calls the callback.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace OI2
{
    // Shows the video tutorial over the screen below. MonoGame DesktopGL plays no video,
    // so a still picture stands in for it. Any pad ends it with a fresh press and release
    // of A, B, Start or Back; then the engine hides and calls the callback once.
    public class VideoEngine : DrawableGameComponent
    {
        private SpriteBatch batch;
        private Texture2D gfxvideo;
        private Texture2D gfxpixel;

        private Callback callback;
        /// <summary>
        /// State of each of the four pads as last seen, the before side of each comparison.
        /// </summary>
        private GamePadState[] pstate;
        /// <summary>
        /// Button index b follows IsDown: 0 A, 1 B, 2 Start, 3 Back.
        /// </summary>
        private bool[,] pressed;                // [pad, button]: pressed since the video began
        /// <summary>
        /// Set on the ending release; the next Update turns it into Stop.
        /// </summary>
        private bool stopping;

        private int tlocked;
        private bool locked;

        private const string strhint = "PRESS A TO CONTINUE";

        public VideoEngine()
            : base(OI2.Game)
        {
            // Sized for four pads by the four buttons IsDown knows.
            pstate = new GamePadState[4];
            pressed = new bool[4, 4];
            Enabled = false;
            Visible = false;
            DrawOrder = 90;
            OI2.Game.Components.Add(this);
        }

        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);
            gfxvideo = OI2.Game.Content.Load<Texture2D>("images/tutorial/video");
            gfxpixel = OI2.Game.Content.Load<Texture2D>("images/pixel");
        }

        /// <summary>
        /// Takes the current states as the before side, so a button already down at Play counts as
        /// held, not as a new press.
        /// </summary>
        private void InitGamePadState()
        {
            for (int i = 0; i < 4; i++)
            {
                pstate[i] = GamePad.GetState((PlayerIndex)i);
                for (int b = 0; b < 4; b++)
                {
                    pressed[i, b] = false;
                }
            }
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

        private static bool IsDown(GamePadState state, int button)
        {
            switch (button)
            {
                case 0: return state.Buttons.A == ButtonState.Pressed;
                case 1: return state.Buttons.B == ButtonState.Pressed;
                case 2: return state.Buttons.Start == ButtonState.Pressed;
                case 3: return state.Buttons.Back == ButtonState.Pressed;
            }
            return false;
        }

        /// <summary>
        /// The picture is stretched to the full viewport, over a black fill that shows where it is
        /// transparent; the hint is centred 60 pixels above the bottom.
        /// </summary>
        public override void Draw(GameTime time)
        {
            Viewport port = GraphicsDevice.Viewport;
            Rectangle screen = new Rectangle(0, 0, port.Width, port.Height);
            SpriteFont font = Fonts.GetFont(18);

            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1.0f));
            batch.Draw(gfxpixel, screen, Color.Black);
            batch.Draw(gfxvideo, screen, Color.White);
            batch.DrawString(font, strhint, new Vector2(port.Width * 0.5f - font.MeasureString(strhint).X * 0.5f, port.Height - 60), Color.White);
            batch.End();

            base.Draw(time);
        }

        /// <summary>
        /// Example: A is held on pad 2 when Play runs, so pstate shows it down and pressed stays
        /// false. Releasing it then changes nothing. A new press sets pressed, and its release ends
        /// the video once the lock has lifted.
        /// </summary>
        public override void Update(GameTime time)
        {
            if (stopping)
            {
                // one frame after the release: the player controllers have seen it unfocused
                Stop();
            }
            else
            {
                if (OI2.Time - tlocked > 8)
                {
                    Unlock();
                }

                for (int i = 0; i < 4; i++)
                {
                    GamePadState pad = GamePad.GetState((PlayerIndex)i);
                    for (int b = 0; b < 4; b++)
                    {
                        bool now = IsDown(pad, b);
                        bool before = IsDown(pstate[i], b);

                        if (now && !before)
                        {
                            pressed[i, b] = true;
                        }
                        else if (!now && before && pressed[i, b])
                        {
                            // a press held when the video began does not count
                            pressed[i, b] = false;
                            // A release during the lock still clears its mark, so the player must
                            // press and release again.
                            if (!locked && !stopping)
                            {
                                stopping = true;
                                // Hidden at once, but Enabled stays true so that the next Update
                                // calls Stop.
                                Visible = false;
                                Soundbox.Play("place", 1.0f, 0, 0);
                            }
                        }
                    }
                    // Stored after all four buttons are checked, so the next Update compares
                    // against this frame.
                    pstate[i] = pad;
                }
            }

            base.Update(time);
        }

        /// <summary>
        /// Ignored while a video is already running, so the first callback stays in place.
        /// </summary>
        public void Play(Callback callback)
        {
            if (Enabled)
            {
                return;
            }

            this.callback = callback;
            stopping = false;

            // the screen below gets no presses while the video runs
            OI2.RevokePlayerFocus();
            // The snapshot comes after the focus is taken, and the lock starts from this moment.
            InitGamePadState();
            Lock();

            Enabled = true;
            Visible = true;
        }

        /// <summary>
        /// The callback is cleared and the engine disabled before it is invoked, so a callback that
        /// calls Play again starts a new video and keeps its own callback.
        /// </summary>
        private void Stop()
        {
            Callback c = callback;
            callback = null;
            stopping = false;
            Enabled = false;
            Visible = false;
            if (c != null)
            {
                c.Invoke();
            }
        }
    }
}
