/*
 * Runs the startup sequence as a game component: two splash images in turn, then a title screen
 * that waits for a gamepad press before handing over to player setup. Update counts down a frame
 * delay in each state and then asks OI2.Blender for a brightness double blend, whose callback
 * switches to the next state and sets a new delay. Draw renders only the image for the current
 * state, plus, on the title screen, an animated sprite and a blinking start prompt. The component
 * stays off until Show is called, and SwitchToPlayerSetup turns it off again.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace OI2
{
    public class Intro : DrawableGameComponent
    {
        SpriteBatch batch;
        Texture2D gfxlanvotec;
        Texture2D gfxtalreren;
        Texture2D gfxtitle;
        Texture2D gfxstart;
        Texture2D gfxgirls;
        /// <summary>
        /// Column and row of the current 125x200 cell in the sprite sheet, each ranging over 0..7.
        /// </summary>
        int girlanimx;
        int girlanimy;

        IntroState state;
        PlayerIndex cindex;
        /// <summary>
        /// Frames left before the current state may move on, counted down by one per Update.
        /// </summary>
        int wait;
        /// <summary>
        /// Toggled every 25 ticks of OI2.Time to blink the start prompt.
        /// </summary>
        bool presser;
        /// <summary>
        /// Set once a pad press has been accepted, so later frames do not start another blend or
        /// replay the sound.
        /// </summary>
        bool started;

        public Intro()
            : base(OI2.Game)
        {
            // Begins inactive and hidden; Show turns on Update and Draw.
            this.Enabled = false;
            this.Visible = false;

            OI2.Game.Components.Add(this);
        }

        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);
            gfxlanvotec = OI2.Game.Content.Load<Texture2D>("images/setup/lanvotec");
            gfxtalreren = OI2.Game.Content.Load<Texture2D>("images/setup/talreren");
            gfxtitle = OI2.Game.Content.Load<Texture2D>("images/setup/start_screen");
            gfxstart = OI2.Game.Content.Load<Texture2D>("images/setup/start_screen_start");
            gfxgirls = OI2.Game.Content.Load<Texture2D>("images/setup/burning_girls");
        }

        public override void Draw(GameTime time)
        {
            // Immediate sort mode draws sprites in call order, so on the title screen the sprite
            // sheet is drawn first and the title image is laid over it.
            batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1f));

            switch (state)
            {
                case IntroState.Lanvotec:
                    // A scale of 1.3333334 enlarges the splash image by a third when it is drawn.
                    batch.Draw(gfxlanvotec, Vector2.Zero, null, Color.White, 0f, Vector2.Zero, 1.3333334f, SpriteEffects.None, 0f);
                    break;
                case IntroState.TalreRen:
                    batch.Draw(gfxtalreren, Vector2.Zero, null, Color.White, 0f, Vector2.Zero, 1.3333334f, SpriteEffects.None, 0f);
                    break;
                case IntroState.TitleScreen:
                    // The source rectangle selects one cell of the sheet; for example, girlanimx 3
                    // and girlanimy 2 select the cell at (375, 400), drawn at 2.2x as 275x440
                    // pixels.
                    batch.Draw(gfxgirls, new Vector2(910, 231), new Rectangle(girlanimx * 125, girlanimy * 200, 125, 200), Color.White, 0f, Vector2.Zero, 2.2f, SpriteEffects.None, 0f);
                    batch.Draw(gfxtitle, Vector2.Zero, null, Color.White, 0f, Vector2.Zero, 1.3333334f, SpriteEffects.None, 0f);
                    if (presser)
                        batch.Draw(gfxstart, new Vector2(496, 425), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                    break;

            }

            batch.End();

            base.Draw(time);
        }

        public override void Update(GameTime time)
        {
            switch (state)
            {
                case IntroState.Lanvotec:
                    if (wait > 0)
                        wait--;
                    else
                        OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, SwitchToTalreRen, null, Globals.BLEND_FACTOR_MEDIUM);
                    break;
                case IntroState.TalreRen:
                    if (wait > 0)
                        wait--;
                    else
                        OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, SwitchToTitleScreen, null, Globals.BLEND_FACTOR_MEDIUM);
                    break;
                case IntroState.TitleScreen:
                    if (wait > 0)
                        wait--;
                    else if (!started)
                    {
                        // Checks all four pads and records which one pressed Start or A, so player
                        // setup receives that controller index.
                        for (int i = 0; i < 4; i++)
                        {
                            GamePadState padState = GamePad.GetState((PlayerIndex)i);
                            if (padState.Buttons.Start == ButtonState.Pressed || padState.Buttons.A == ButtonState.Pressed)
                            {
                                cindex = (PlayerIndex)i;
                                OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, SwitchToPlayerSetup, null, Globals.BLEND_FACTOR_MEDIUM);
                                Soundbox.Play("place", 1f, 0f, 0f);
                                started = true;
                            }
                        }
                    }
                    break;
            }

            if(OI2.Time % 25 == 0)
                presser = !presser;

            // Advances the sprite cell every 3 ticks, left to right across a row and then down.
            // Once the row reaches 7 at cell (0,7), the next step resets the row to 0 while the
            // column stays 0, so (7,6) goes to (0,7) and then to (0,0).
            if (OI2.Time % 3 == 0)
            {
                if (girlanimy < 7)
                {
                    if (girlanimx < 7)
                        girlanimx++;
                    else
                    {
                        girlanimx = 0;
                        girlanimy++;
                    }
                }
                else
                    girlanimy = 0;
            }

            base.Update(time);
        }

        private void SwitchToTalreRen()
        {
            wait = 150;
            state = IntroState.TalreRen;
        }

        private void SwitchToTitleScreen()
        {
            wait = 120;
            state = IntroState.TitleScreen;
        }

        /// <summary>
        /// Runs as the final blend callback: it hides the intro and passes the chosen controller
        /// index to player setup.
        /// </summary>
        private void SwitchToPlayerSetup()
        {
            Hide();
            OI2.PlayerSetup.Show(cindex);
        }

        public void Show()
        {
            // Sets the delay before the first splash begins its blend, 135 frames.
            wait = 135;
            Enabled = true;
            Visible = true;
        }

        public void Hide()
        {
            Enabled = false;
            Visible = false;
        }
    }
}
