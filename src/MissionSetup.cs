/*
 * Runs the mission setup screen. The player highlights one of four mission goals, adjusts that
 * goal's target and the start capital, then starts a new game. All of its controller callbacks are
 * empty; instead, Update polls all four gamepads itself. It turns stick and d-pad moves into row
 * steps and button releases into actions, debounced by a Lock/Unlock timer. Start leads through a
 * tutorial question and an optional video to VideoResult, which records the goal text, funds every
 * player and starts the game behind a brightness blend. B blends back to the player setup screen.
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
    public class MissionSetup : DrawableGameComponent, IControllable
    {
        SpriteBatch batch;
        
        Texture2D gfxoffice;
        Texture2D gfxselection;
        Texture2D gfxfullversion;

        /// <summary>
        /// Highlighted goal row, 0 to 3. It places the highlight, picks the setting A changes and
        /// the goal text that is kept, and, cast to Mission, becomes the mission passed to NewGame.
        /// </summary>
        int cselection;

        /// <summary>
        /// cindex is the pad that asked to unlock the full game, and Purchase uses it. pstate holds
        /// each pad's state from the last processed frame, so a release can be detected as pressed
        /// then and released now.
        /// </summary>
        PlayerIndex cindex;
        GamePadState[] pstate;

        int tlocked;
        bool locked;

        /// <summary>
        /// Set once the tutorial question is shown, and it stops all pad polling. Only Show clears
        /// it.
        /// </summary>
        bool wait;

        /// <summary>
        /// Display texts rebuilt by UpdateStrings from the OI2 mission settings and scapital.
        /// </summary>
        string strm1 = "";
        string strm2 = "";
        string strm3 = "";
        string strm4 = "";
        string strcapital = "";

        /// <summary>
        /// Static, so the chosen goal text stays readable through MissionString after this screen
        /// hides.
        /// </summary>
        static string strmission;

        /// <summary>
        /// Cash given to every player when the game starts. Show resets it to 5,000,000, and X
        /// cycles it.
        /// </summary>
        int scapital;

        /// <summary>
        /// Allocates one saved pad state per pad index. It registers with the game's components but
        /// stays disabled and hidden until Show runs.
        /// </summary>
        public MissionSetup() : base(OI2.Game)
        {
            pstate = new GamePadState[4];

            Enabled = false;
            Visible = false;
            DrawOrder = 0;

            OI2.Game.Components.Add(this);
        }

        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);

            gfxoffice = OI2.Game.Content.Load<Texture2D>("images/setup/mission_ui");
            gfxselection = OI2.Game.Content.Load<Texture2D>("images/setup/cselection3");
            gfxfullversion = OI2.Game.Content.Load<Texture2D>("images/setup/fullversion");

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




        public override void Draw(GameTime time)
        {
            batch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1.0f));

            batch.Draw(gfxoffice, Vector2.Zero, Color.White);
            // The four goal texts are centred on x 714, one per row about 100 pixels apart.
            batch.DrawString(Fonts.GetFont(24), strm1, new Vector2(714 - Fonts.GetFont(24).MeasureString(strm1).X / 2, 143), Color.White);
            batch.DrawString(Fonts.GetFont(24), strm2, new Vector2(714 - Fonts.GetFont(24).MeasureString(strm2).X / 2, 242), Color.White);
            batch.DrawString(Fonts.GetFont(24), strm3, new Vector2(714 - Fonts.GetFont(24).MeasureString(strm3).X / 2, 341), Color.White);
            batch.DrawString(Fonts.GetFont(24), strm4, new Vector2(714 - Fonts.GetFont(24).MeasureString(strm4).X / 2, 440), Color.White);

            batch.DrawString(Fonts.GetFont(24), strcapital, new Vector2(640 - Fonts.GetFont(24).MeasureString(strcapital).X / 2, 541), Color.White);

            // In trial mode a full-version badge covers rows 1 to 3, using the same 100-pixel
            // spacing as the highlight. Only row 0 is left open.
            if (Guide.IsTrialMode)
            {
                for (int a = 1; a < 4; a++)
                {
                    batch.Draw(gfxfullversion, new Vector2(258, 114 + (a * 100)), Color.White);
                }
            }
            
            batch.Draw(gfxselection, new Vector2(258, 114 + (cselection * 100)), Color.White);

            batch.End();
			
			base.Draw(time);
		}

        public override void Update(GameTime time)
        {
            if (OI2.Time - tlocked > 8)
			{
				Unlock();
			}
            // Nothing is read while locked or while the start sequence is underway. Otherwise each
            // of the four pad indices can drive the screen.
            if (!locked && !wait)
            { 
                for (int a = 0; a < 4; a++)
                {
                    GamePadState pad = GamePad.GetState((PlayerIndex)a);
                    // Pushing the stick up gives a positive Y, so the value is negated to map up
                    // to Direction.Up.
                    float input = -pad.ThumbSticks.Left.Y;

                    if (input > Globals.DEAD_ZONE)
                    {
                        MoveSelector(Direction.Down);
                        Lock();
                    }
                    else if (input < -Globals.DEAD_ZONE)
                    {
                        MoveSelector(Direction.Up);
                        Lock();
                    }

                    if (GamePad.GetState((PlayerIndex)a).DPad.Up == ButtonState.Pressed)
                    {
                        MoveSelector(Direction.Up);
                        Lock();
                    }
                    else if (GamePad.GetState((PlayerIndex)a).DPad.Down == ButtonState.Pressed)
                    {
                        MoveSelector(Direction.Down);
                        Lock();
                    }

                    // Button actions fire on release: the pad reads released now and pressed in
                    // pstate. A only ever increases the highlighted goal's setting.
                    if (GamePad.GetState((PlayerIndex)a).Buttons.A == ButtonState.Released)
                    {
                        if (pstate[a].Buttons.A == ButtonState.Pressed)
                        {
                            ChangeMissionGoal(true);
                            Lock();
                        }
                    }

                    if (GamePad.GetState((PlayerIndex)a).Buttons.B == ButtonState.Released)
                    {
                        if (pstate[a].Buttons.B == ButtonState.Pressed)
                        {
                            // ShowPlayerSetup runs from the blend callback, so the switch happens
                            // under the fade.
                            OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(ShowPlayerSetup), null, Globals.BLEND_FACTOR_MEDIUM);
                            Soundbox.Play("place", 1.0f, 0, 0);
                            Lock();
                        }
                    }

                    if (GamePad.GetState((PlayerIndex)a).Buttons.X == ButtonState.Released)
                    {
                        if (pstate[a].Buttons.X == ButtonState.Pressed)
                        {
                            // X steps the capital by one million and wraps from 8,000,000 to
                            // 4,000,000. From the default 5,000,000 it goes to 6, 7 and 8 million,
                            // then to 4 million.
                            if (scapital < 8000000)
                            {
                                scapital += 1000000;
                            }
                            else
                            {
                                scapital = 4000000;
                            }

                            Soundbox.Play("place", 1.0f, 0, 0);
                            UpdateStrings();
                            Lock();
                        }
                    }

                    if (GamePad.GetState((PlayerIndex)a).Buttons.Start == ButtonState.Released)
                    {
                        if (pstate[a].Buttons.Start == ButtonState.Pressed)
                        {
                            // In trial mode only row 0 may start; other rows show the unlock offer
                            // and record the asking pad. Otherwise wait is set and the tutorial
                            // question is shown, and its answer goes to StartResult.
                            if (Guide.IsTrialMode && cselection > 0)
                            {
                                cindex = (PlayerIndex)a;
                                List<MessagingOptionX> options = new List<MessagingOptionX>();
                                options.Add(new MessagingOptionX("Yes. Unlock the full game.", new Callback(Purchase)));
                                options.Add(new MessagingOptionX("No. Just continue.", null));
                                MessagingX.Show(MessageBoxIcon.None, "This mission type is only available in the full version of the game.\n\nWould you like to unlock Oil Magnate ?", options, (Callback)null);
                                Lock();
                            }
                            else
                            {
                                wait = true;
                                Messaging.ShowDouble(IconLeft.Question, IconRight.RetroLine, "DO YOU WANT TO", "WATCH THE VIDEO", "TUTORIAL ?", "YES", "NO", new CallbackInt(StartResult), null, this);
                                Lock();
                            }
                        }
                    }

                }
                // Saved after all pads are handled, so the next frame's release checks compare
                // against this frame. The save is skipped on frames that are locked or waiting.
                for (int b2 = 0; b2 < 4; b2++)
                {
                    pstate[b2] = GamePad.GetState((PlayerIndex)b2);
                }
            }

			base.Update(time);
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
 
        /// <summary>
        /// Moves one row with wrap-around: up from row 0 goes to row 3, and down from row 3 goes to
        /// row 0.
        /// </summary>
        private void MoveSelector(Direction direction)
        {
            switch (direction)
            {
                case Direction.Up:
                    if (cselection > 0)
                    {
                        cselection -= 1;
                    }
                    else
                    {
                        cselection = 3;
                    }
                    break;

                case Direction.Down:
                    if (cselection < 3)
                    {
                        cselection += 1;
                    }
                    else
                    {
                        cselection = 0;
                    }
                    break;
            }

            Soundbox.Play("place", 1.0f, 0, 0);

        }

        /// <summary>
        /// Cycles the setting tied to the row: years 1 to 8, capital 30 to 100 million in
        /// 10-million steps, and share 20 to 80 percent in steps of 10. Each wraps past its end;
        /// for example, capital at 100,000,000 increases to 30,000,000. Row 2 has no setting, so
        /// only the texts refresh.
        /// </summary>
        private void ChangeMissionGoal(bool increase)
        {
            switch (cselection)
            {
                case 0:
                    if (increase)
                    {
                        if (OI2.MissionYears < 8)
                        {
                            OI2.MissionYears += 1;
                        }
                        else
                        {
                            OI2.MissionYears = 1;
                        }
                    }
                    else
                    {
                        if (OI2.MissionYears > 1)
                        {
                            OI2.MissionYears -= 1;
                        }
                        else
                        {
                            OI2.MissionYears = 8;
                        }
                    }

                    Soundbox.Play("place", 1.0f, 0, 0);

                    break;

                case 1:
                    if (increase)
                    {
                        if (OI2.MissionCapital < 100000000)
                        {
                            OI2.MissionCapital += 10000000;
                        }
                        else
                        {
                            OI2.MissionCapital = 30000000;
                        }
                    }
                    else
                    {
                        if (OI2.MissionCapital > 30000000)
                        {
                            OI2.MissionCapital -= 10000000;
                        }
                        else
                        {
                            OI2.MissionCapital = 100000000;
                        }
                    }

                    Soundbox.Play("place", 1.0f, 0, 0);

                    break;

                case 3:
                    if (increase)
                    {
                        if (OI2.MissionShare < 80)
                        {
                            OI2.MissionShare += 10;
                        }
                        else
                        {
                            OI2.MissionShare = 20;
                        }
                    }
                    else
                    {
                        if (OI2.MissionShare > 20)
                        {
                            OI2.MissionShare -= 10;
                        }
                        else
                        {
                            OI2.MissionShare = 80;
                        }
                    }

                    Soundbox.Play("place", 1.0f, 0, 0);

                    break;
 
            }

            UpdateStrings();
        }

        private void UpdateStrings()
        {
            strm1 = "BEST AFTER " + OI2.MissionYears + " YEARS";
            // Capital is shown in millions, so 30,000,000 is formatted from 30.
            strm2 = "INVEST MORE THAN " + Strings.Cash2StringF(OI2.MissionCapital / 1000000) + " MIO";
            strm3 = "RUIN ALL OTHER PLAYERS";
            strm4 = "HOLD " + OI2.MissionShare + "% MARKET SHARE";

            strcapital = "START CAPITAL      " + Strings.Cash2StringF(scapital);
        }

        /// <summary>
        /// Result 0 plays the tutorial video, which continues in VideoResult when it ends; any
        /// other result continues at once. The title music fade-out is requested in both cases.
        /// </summary>
        private void StartResult(int result)
        {
            wait = true;
            OI2.TitleMusicFadeOut = true;

            if (result == 0)
            {
                OI2.VideoPlayer.Play(new Callback(VideoResult));
            }
            else
            {
                VideoResult();
            }
        }

        /// <summary>
        /// Keeps the highlighted goal text as the mission string. It then gives every player
        /// scapital in cash with zero investment, refreshes their market share and starts the game.
        /// The screen hides later, in StartGame, behind the blend.
        /// </summary>
        private void VideoResult()
        {
            if (cselection == 0)
            {
                strmission = "GOAL: " + strm1;
            }
            else if (cselection == 1)
            {
                strmission = "GOAL: " + strm2;
            }
            else if (cselection == 2)
            {
                strmission = "GOAL: " + strm3;
            }
            else if (cselection == 3)
            {
                strmission = "GOAL: " + strm4;
            }

            for (int b = 0; b < OI2.Players.Count; b++)
            {
                OI2.Players[b].SetCash(scapital);
                OI2.Players[b].SetInvestment(0);
                OI2.Players[b].SetMarketShare();
            }

            // The cast relies on Mission values following the row order 0 to 3.
            OI2.NewGame((Mission)cselection);

            OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(StartGame), null, Globals.BLEND_FACTOR_MEDIUM);
        }

        /// <summary>
        /// Reached from the blend; opens the first month through player 0's office.
        /// </summary>
        private void StartGame()
        {
            Hide();
            OI2.Players[0].Office.ShowNextMonth();
        }

        private void ShowPlayerSetup()
        {
            Hide();
            OI2.PlayerSetup.Show(null);
        }

        /// <summary>
        /// Seeds release detection with what each pad holds when the screen opens.
        /// </summary>
        private void InitGamePadState()
        {
            for (int a = 0; a < 4; a++)
            {
                pstate[a] = GamePad.GetState((PlayerIndex)a);
            }
        }

        /// <summary>
        /// Callback of the unlock offer; it uses the pad recorded when Start opened the offer.
        /// </summary>
        public void Purchase()
        {
            Tools.Purchase(cindex);
        }

        public static string MissionString { get { return strmission; } }


        /// <summary>
        /// Opens with row 0 highlighted, 5,000,000 start capital and polling re-enabled. The OI2
        /// goal settings are not reset here; only their texts are rebuilt.
        /// </summary>
        public void Show()
        {
            Enabled = true;
            Visible = true;

            wait = false;
            cselection = 0;
            scapital = 5000000;

            UpdateStrings();

            InitGamePadState();
        }

        private void Hide()
        {
            Enabled = false;
            Visible = false;
        }

    }
}
