/*
 * A four-column player setup screen that each frame polls all four gamepads directly and draws the
 * current choices. Every gamepad owns a cursor, which is a column 0..3 and a row: the top row
 * cycles that column between CPU strengths and a human gamepad, and the low row cycles its office
 * type. Per-column choices live in the parallel arrays players, cpus and offices, while
 * per-gamepad cursor data lives in cselection, ctype, pcolors and pstate. Show must run first,
 * because it enables the component, resets or keeps the choices and takes a gamepad baseline. On
 * Start, if any column is human, a blend calls ShowMissionSetup, which fills OI2.Players and hands
 * over to the mission setup.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace OI2
{
    public class PlayerSetup : DrawableGameComponent, IControllable
    {
        SpriteBatch batch;

        /// <summary>
        /// Full-screen background, drawn first at the origin.
        /// </summary>
        Texture2D gfxsetup;
        /// <summary>
        /// Sprite sheet of 124x115 cells, cut up by GetControllerRectangle.
        /// </summary>
        Texture2D gfxcontroller;
        /// <summary>
        /// Office images, indexed in Draw by the numeric value of an OfficeType.
        /// </summary>
        Texture2D[] gfxoffice;
        /// <summary>
        /// Cursor frames: index 0 for the top row, index 1 for the low row.
        /// </summary>
        Texture2D[] gfxselection;

        /// <summary>
        /// Gamepad passed to Show; when set, InitSetupState seats it in column 0.
        /// </summary>
        private PlayerIndex? sindex;
        /// <summary>
        /// Per gamepad, the column its cursor is on, always kept within 0..3 by MoveSelector.
        /// </summary>
        private int[] cselection;
        /// <summary>
        /// Per gamepad, the tint of its cursor, so overlapping cursors can be told apart.
        /// </summary>
        private Color[] pcolors;
        private SelectionType[] ctype;
        /// <summary>
        /// Per gamepad, the state from the last unlocked frame, compared with the live state to
        /// find A and Start releases.
        /// </summary>
        private GamePadState[] pstate;

        /// <summary>
        /// Per column, the gamepad playing it; null means the column is a CPU.
        /// </summary>
        private PlayerIndex?[] players;
        /// <summary>
        /// Per column, the CPU strength, used only while players holds null for that column.
        /// </summary>
        private Intelligence[] cpus;
        private OfficeType[] offices;
        /// <summary>
        /// OI2.Time of the last accepted input; Update clears locked once more than 8 has passed
        /// since then.
        /// </summary>
        private int tlocked;
        private bool locked;

        /// <summary>
        /// True while the "activate a player" message is open; it blocks all input until the
        /// message calls StopWait.
        /// </summary>
        private bool wait;

        public PlayerSetup()
            : base(OI2.Game)
        {
            this.cselection = new int[4];
            this.ctype = new SelectionType[4];
            this.cpus = new Intelligence[4];
            this.pcolors = new Color[4];
            this.pcolors[0] = new Color(255, 222, 0);
            this.pcolors[1] = new Color(0, 174, 255);
            this.pcolors[2] = new Color(15, 206, 0);
            this.pcolors[3] = new Color(255, 68, 49);
            // Hidden and inactive until Show is called.
            this.Enabled = false;
            this.Visible = false;
            this.DrawOrder = 0;
            // Creates players and offices so Draw never finds them null; sindex is still null
            // here, so every column starts as a CPU.
            this.InitSetupState(true);
            OI2.Game.Components.Add(this);
        }

        protected override void LoadContent()
        {
            this.batch = new SpriteBatch(this.GraphicsDevice);
            this.gfxsetup = OI2.Game.Content.Load<Texture2D>("images/setup/players_ui");
            this.gfxcontroller = OI2.Game.Content.Load<Texture2D>("images/setup/controller");
            // Four entries, matching the four offices assigned in InitSetupState.
            this.gfxoffice = new Texture2D[4];
            this.gfxoffice[0] = OI2.Game.Content.Load<Texture2D>("images/office/offices/office_0");
            this.gfxoffice[1] = OI2.Game.Content.Load<Texture2D>("images/office/offices/office_1");
            this.gfxoffice[2] = OI2.Game.Content.Load<Texture2D>("images/office/offices/office_2");
            this.gfxoffice[3] = OI2.Game.Content.Load<Texture2D>("images/office/offices/office_3");
            this.gfxselection = new Texture2D[2];
            this.gfxselection[0] = OI2.Game.Content.Load<Texture2D>("images/setup/cselection1");
            this.gfxselection[1] = OI2.Game.Content.Load<Texture2D>("images/setup/cselection2");
        }

        /// <summary>
        /// Takes a baseline so the first Update compares against the buttons as they were when
        /// shown, not against default released states.
        /// </summary>
        private void InitGamePadState()
        {
            for (int i = 0; i < 4; i++)
            {
                this.pstate[i] = GamePad.GetState((PlayerIndex)i);
            }
        }

        /// <summary>
        /// Called after every accepted input, so holding a stick or button repeats only after the
        /// lock expires.
        /// </summary>
        private void Lock()
        {
            this.tlocked = OI2.Time;
            this.locked = true;
        }

        private void Unlock()
        {
            this.locked = false;
        }

        private void StopWait()
        {
            this.wait = false;
        }

        public override void Draw(GameTime time)
        {
            // Immediate mode draws in call order, so later cursors overlap earlier ones on the
            // same column.
            this.batch.Begin(SpriteSortMode.Immediate,
                             BlendState.NonPremultiplied,
                             SamplerState.LinearClamp,
                             DepthStencilState.Default,
                             RasterizerState.CullNone,
                             null,
                             Matrix.CreateScale(1.0f));

            //Hintergrund des Setups zeichnen
            this.batch.Draw(
                this.gfxsetup,
                Vector2.Zero,
                Color.White);

            //Einzeichnen der Steuerungen
            for (int i = 0; i < this.players.Length; i++)
            {
                // Column i's controller icon sits at x = 197 + 253*i, and its cell shows either
                // the owning gamepad or the CPU strength.
                this.batch.Draw(
                    this.gfxcontroller,
                    new Vector2(197 + i * 253, 326),
                    this.GetControllerRectangle(this.players[i], this.cpus[i]),
                    Color.White);
                // Office preview at 30% scale; for example, column 2 lands at x = 153 + 2*252 =
                // 657.
                this.batch.Draw(this.gfxoffice[(int)this.offices[i]], new Vector2(153 + i * 252, 470), null, Color.White, 0.0f, Vector2.Zero, 0.3f, SpriteEffects.None, 0.0f);
            }


            //Selections zeichnen
            for (int i = 0; i < 4; i++)
            {
                //Wenn der Controller unter dem jeweiligen PlayerIndex nicht angeschlossen,
                // dann wird für diesen Spieler die Auswahl nicht gezeichnet
                if (!GamePad.GetCapabilities((PlayerIndex)i).IsConnected)
                {
                    // The cursor of a disconnected gamepad is not drawn, though its cselection and
                    // ctype remain.
                    continue;
                }

                //Entsprechend der aktuell gewählten Auswahl, unterschiedliche Texturen
                // mit verschiedener Position zeichnen
                if (this.ctype[i] == SelectionType.Top)
                {
                    // Cursor x is 141 + 252*column; for example, gamepad 1 on column 3 draws a
                    // blue frame at x = 897 in the top row (y 300).
                    this.batch.Draw(
                        this.gfxselection[0],
                        new Vector2(141 + this.cselection[i] * 252, 300),
                        this.pcolors[i]);
                }
                else
                {
                    // Low-row frame at y 458, over the office preview.
                    this.batch.Draw(
                        this.gfxselection[1],
                        new Vector2(141 + this.cselection[i] * 252, 458),
                        this.pcolors[i]);
                }
            }
            
            

            this.batch.End();
            base.Draw(time);
        }

        public override void Update(GameTime time)
        {
            // Checked before the input gate; while locked, nothing below runs, and that includes
            // the pstate refresh.
            if (OI2.Time - this.tlocked > 8)
            {
                this.Unlock();
            }

            //Eingaben
            if (!this.locked && !this.wait)
            {
                //Prüft alle Eingaben vom ThumbStick, DPad, A und Start
                #region THUMBSTICKS
                for (int i = 0; i < 4; i++)
                {
                    //Eingaben vom ThumbStick
                    #region THUMBSTICK X
                    float leftX = GamePad.GetState((PlayerIndex)i).ThumbSticks.Left.X;
                    // Only a deflection beyond the dead zone counts, and any counted move starts
                    // the lock.
                    if (leftX > Globals.DEAD_ZONE)
                    {
                        this.MoveSelector(i, Direction.Right);
                        this.Lock();
                    }
                    else if (leftX < -Globals.DEAD_ZONE)
                    {
                        this.MoveSelector(i, Direction.Left);
                        this.Lock();
                    }
                    #endregion
                    #region THUMBSTICK Y
                    // Negated so that pushing the stick down gives a positive value and maps to
                    // Direction.Down.
                    float leftY = -GamePad.GetState((PlayerIndex)i).ThumbSticks.Left.Y;
                    if (leftY > Globals.DEAD_ZONE)
                    {
                        this.MoveSelector(i, Direction.Down);
                        this.Lock();
                    }
                    else if (leftY < -Globals.DEAD_ZONE)
                    {
                        this.MoveSelector(i, Direction.Up);
                        this.Lock();
                    }
                    #endregion
                    //Eingaben vom DPad
                    #region DPAD UP
                    if (GamePad.GetState((PlayerIndex)i).DPad.Up == ButtonState.Pressed)
                    {
                        this.MoveSelector(i, Direction.Up);
                        this.Lock();
                    }
                    #endregion
                    #region DPAD DOWN
                    else if (GamePad.GetState((PlayerIndex)i).DPad.Down == ButtonState.Pressed)
                    {
                        this.MoveSelector(i, Direction.Down);
                        this.Lock();
                    }
                    #endregion
                    #region DPAD LEFT
                    else if (GamePad.GetState((PlayerIndex)i).DPad.Left == ButtonState.Pressed)
                    {
                        this.MoveSelector(i, Direction.Left);
                        this.Lock();
                    }
                    #endregion
                    #region DPAD RIGHT
                    else if (GamePad.GetState((PlayerIndex)i).DPad.Right == ButtonState.Pressed)
                    {
                        this.MoveSelector(i, Direction.Right);
                        this.Lock();
                    }
                    #endregion
                    //Eingaben von A
                    #region A
                    if (GamePad.GetState((PlayerIndex)i).Buttons.A == ButtonState.Pressed)
                    {
                        this.Lock();
                    }
                    else if ((GamePad.GetState((PlayerIndex)i).Buttons.A == ButtonState.Released) &&
                        this.pstate[i].Buttons.A == ButtonState.Pressed)
                    {
                        if (this.ctype[i] == SelectionType.Top)
                        {
                            // Gamepad i acts on the column under its cursor and offers itself as
                            // that column's owner.
                            this.ChangeController(i, (PlayerIndex)i);
                        }
                        else
                        {
                            this.ChangeOfficeType(i);
                        }
                        this.Lock();
                    }
                    #endregion
                    #region START
                    // Start also acts on release: the live state is Released and the saved state
                    // was Pressed.
                    if (GamePad.GetState((PlayerIndex)i).Buttons.Start == ButtonState.Released)
                    {
                        if (this.pstate[i].Buttons.Start == ButtonState.Pressed)
                        {
                            if (this.IsAtLeastOnePlayer())
                            {
                                // After the brightness blend, ShowMissionSetup is called to commit
                                // players and switch screens.
                                OI2.Blender.DoubleBlend(
                                    DoubleBlendingType.Brightness,
                                    this.ShowMissionSetup, null, Globals.BLEND_FACTOR_MEDIUM);
                            }
                            else
                            {
                                // Input stays blocked until the message box's confirm callback
                                // clears wait.
                                this.wait = true;
                                Messaging.ShowSingle(
                                    IconLeft.Attention,
                                    IconRight.RetroLine,
                                    "PLEASE ACTIVATE AT", "LEAST ONE PLAYER", "TO CONTINUE.", "OKAY",
                                    this.StopWait, null, this);
                            }
                        }
                    }
                    #endregion
                }
                //Aktualisieren des GamePadState
                for (int i = 0; i < 4; i++)
                {
                    // Refreshed only on unlocked, non-waiting frames, which is what keeps the
                    // release edges above working across the lock.
                    this.pstate[i] = GamePad.GetState((PlayerIndex)i);
                }
                #endregion
            }
            base.Update(time);
        }

        /// <summary>
        /// The IControllable callbacks are all empty here; this screen reads its input by polling
        /// GamePad in Update.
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

        public void RB_P(Controller controller)
        {
        }

        public void RB_R(Controller controller)
        {
        }

        public void LB_P(Controller controller)
        {
        }

        public void LB_R(Controller controller)
        {
        }

        public void A_P(Controller controller)
        {
        }

        public void A_R(Controller controller)
        {
        }

        public void B_P(Controller controller)
        {
        }

        public void B_R(Controller controller)
        {
        }

        public void X_P(Controller controller)
        {
        }

        public void X_R(Controller controller)
        {
        }

        public void Y_P(Controller controller)
        {
        }

        public void Y_R(Controller controller)
        {
        }

        public void LSTICK_P(Controller controller)
        {
        }

        public void LSTICK_R(Controller controller)
        {
        }

        public void RSTICK_P(Controller controller)
        {
        }

        public void RSTICK_R(Controller controller)
        {
        }

        public void START_R(Controller controller)
        {
        }

        public void BACK_P(Controller controller)
        {
        }

        public void BACK_R(Controller controller)
        {
        }

        public void START_P(Controller controller)
        {
        }

        /// <summary>
        /// Cycles the column under gamepad p's cursor: a CPU steps up one strength, a CPU at Master
        /// becomes owned by index, the gamepad that owns the column turns it back into a Rookie
        /// CPU, and a column owned by another gamepad passes to index. For example, A on a column
        /// with a Master CPU gives it to that gamepad, and a second A returns it to Rookie. The
        /// same gamepad may own several columns.
        /// </summary>
        private void ChangeController(int p, PlayerIndex? index)
        {
            #region Wechseln des ControllerTyps
            if (this.players[this.cselection[p]] == null)
            {
                if (this.cpus[this.cselection[p]] != Intelligence.Master)
                {
                    // Steps to the next Intelligence value, so Master must be reachable from
                    // Rookie by repeated increments.
                    this.cpus[this.cselection[p]]++;
                }
                else
                {
                    this.players[this.cselection[p]] = index.Value;
                }
            }
            else
            {
                if (this.players[this.cselection[p]] == index)
                {
                    this.cpus[this.cselection[p]] = Intelligence.Rookie;
                    this.players[this.cselection[p]] = null;
                }
                else
                {
                    this.players[this.cselection[p]] = index;
                }
            }
            #endregion
            Soundbox.Play("place");
        }

        private void ChangeOfficeType(int p)
        {
            #region Wechseln des OfficeTypes
            // Cycles TypeA through TypeD and then wraps to TypeA; several columns may hold the
            // same office.
            if (this.offices[this.cselection[p]] != OfficeType.TypeD)
            {
                this.offices[this.cselection[p]]++;
            }
            else
            {
                this.offices[this.cselection[p]] = OfficeType.TypeA;
            }
            #endregion
            Soundbox.Play("place");
        }

        /// <summary>
        /// The first four cells (x 0..372) show gamepads One to Four, and the CPU cells start at x
        /// = 496 plus 124 per strength value. For example, PlayerIndex.Three gives x = 248, and a
        /// strength with value 1 gives x = 620.
        /// </summary>
        private Rectangle GetControllerRectangle(PlayerIndex? pindex, Intelligence cindex)
        {
            if (pindex == null)
            {
                return new Rectangle(496 + ((int)cindex * 124), 0, 124, 115);
            }
            return new Rectangle((int)pindex * 124, 0, 124, 115);
        }

        private void MoveSelector(int player, Direction direction)
        {

            // With only two rows, both Up and Down just toggle between Top and Low.
            switch (direction)
            {
                case Direction.Up: if (this.ctype[player] == SelectionType.Top)
                    {
                        this.ctype[player] = SelectionType.Low;
                    }
                    else
                    {
                        this.ctype[player] = SelectionType.Top;
                    }
                    break;

                case Direction.Down:
                    if (this.ctype[player] == SelectionType.Top)
                    {
                        this.ctype[player] = SelectionType.Low;
                    }
                    else
                    {
                        this.ctype[player] = SelectionType.Top;
                    }
                    break;

                case Direction.Left:
                    // Left wraps from column 0 round to column 3.
                    if (this.cselection[player] > 0)
                    {
                        this.cselection[player]--;
                    }
                    else
                    {
                        this.cselection[player] = 3;
                    }
                    break;

                case Direction.Right:
                    // Right wraps from column 3 round to column 0.
                    if (this.cselection[player] < 3)
                    {
                        this.cselection[player]++;
                    }
                    else
                    {
                        this.cselection[player] = 0;
                    }
                    break;
            }

            Soundbox.Play("place");
        }

        /// <summary>
        /// Always gives pstate a fresh array, which Show then fills. Columns and offices are
        /// rebuilt only when initnew is true or players has never been created; cpus is never reset
        /// here.
        /// </summary>
        private void InitSetupState(bool initnew)
        {
            this.pstate = new GamePadState[4];
            if (this.players == null || initnew)
            {
                this.players = new PlayerIndex?[4];
                this.offices = new OfficeType[4];
                this.offices[0] = OfficeType.TypeA;
                this.offices[1] = OfficeType.TypeB;
                this.offices[2] = OfficeType.TypeC;
                this.offices[3] = OfficeType.TypeD;
            }
            // The gamepad given to Show takes column 0, replacing whatever that column held.
            if (this.sindex != null)
            {
                this.players[0] = this.sindex;
            }
        }

        /// <summary>
        /// Rebuilds OI2.Players with human columns first and then CPU columns, each in column
        /// order, and takes Company from the column index. For example, if only column 2 is human,
        /// the order is company 2, then 0, 1 and 3.
        /// </summary>
        private void SetupPlayers()
        {
            OI2.Players.Clear();
            for (int i = 0; i < this.players.Length; i++)
            {
                if (this.players[i] != null)
                {
                    OI2.Players.Add(new Player(this.players[i], (Company)i, this.offices[i]));
                }
            }
            for (int i = 0; i < this.players.Length; i++)
            {
                if (this.players[i] == null)
                {
                    OI2.Players.Add(new Player(this.cpus[i], (Company)i, this.offices[i]));
                }
            }
        }

        /// <summary>
        /// True as soon as any column has an owning gamepad; Start needs this before it continues.
        /// </summary>
        private bool IsAtLeastOnePlayer()
        {
            for (int i = 0; i < 4; i++)
            {
                if (this.players[i] != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs as the blend callback, so the player list is built only once the continue has been
        /// confirmed.
        /// </summary>
        private void ShowMissionSetup()
        {
            this.SetupPlayers();
            this.Hide();
            OI2.MissionSetup.Show();
        }

        public void Show(PlayerIndex? index)
        {
            if (index != null)
            {
                this.sindex = index;
            }
            else
            {
                this.sindex = null;
            }
            this.Enabled = true;
            this.Visible = true;
            // A non-null index resets all columns and seats that gamepad; a null index keeps the
            // choices from the previous visit.
            this.InitSetupState(this.sindex != null);
            this.InitGamePadState();
        }

        /// <summary>
        /// Stops both Update and Draw; no state is cleared, so a later Show(null) resumes with it.
        /// </summary>
        private void Hide()
        {
            this.Enabled = false;
            this.Visible = false;
        }

        /// <summary>
        /// Top is the controller/CPU row, and Low is the office row.
        /// </summary>
        private enum SelectionType
        {
            Top,
            Low
        }
    }
}
