/*
 * Runs the extinguishing minigame as a drawable component that stays disabled until Show receives
 * a difficulty, player, oilfield and result callback. Show places towers on fixed spots, spawns
 * the worker and starts the music. Each Update then reads the gamepad, moves the worker unless a
 * tower blocks it, and tracks the win, the loss and elapsed days. After the Finish pause a blend
 * runs whose end calls Hide. Hide turns days and remaining fire energy into a score for the
 * callback. The phase sits in a static field that other classes reach through State.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;


namespace OI2
{
    public class Extinguish : DrawableGameComponent, IControllable
    {
        // Graphics
        private SpriteBatch batch;
        private Texture2D gfxbackground;
        private Texture2D gfxlives;
        private Texture2D gfxenergy;
        private Texture2D gfxpixel;

        // Status
        private static ExtinguishState state;
        private Difficulty difficulty;
        private CallbackIntFloat callback;
        private Oilfield oilfield;

        // Resources
        private Player player;
        /// <summary>
        /// Full scale of the energy bar. It is set to the number of burning towers, because each
        /// tower's energy is drawn between two values clamped to 0–1.
        /// </summary>
        private float senergy;
        private Boolean succeeded;

        // Members
        private int days;
        private Worker worker;
        private List<Tower> towers;
        /// <summary>
        /// Free candidate positions. Each chosen tower removes its spot, so no two towers share
        /// one.
        /// </summary>
        private List<Vector2> ptowers;
        private int decotowers;
        private int burningtowers;
        private float towerenergy;
        /// <summary>
        /// Updates left in the Finish phase before the closing blend starts.
        /// </summary>
        private int wait;

        // Members for Instrumentation
        private int tlocked;
        private Boolean locked;
        /// <summary>
        /// Movement for this update, from the left stick or, when the stick rests in the dead zone,
        /// from the D-pad.
        /// </summary>
        private Vector2 input;

        // Sound
        private Sound sfxmusic;

        public Extinguish()
            : base(OI2.Game)
        {
            Enabled = false;
            Visible = false;

            // Sound 
            sfxmusic = Soundbox.CreateSound("extinguish");

            DrawOrder = 11;
            OI2.Game.Components.Add(this);
        }

        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);
            gfxbackground = OI2.Game.Content.Load<Texture2D>("images/extinguish/extinguish_ui");
            gfxlives = OI2.Game.Content.Load<Texture2D>("images/extinguish/ext_lives");
            gfxenergy = OI2.Game.Content.Load<Texture2D>("images/extinguish/ext_energy");
            gfxpixel = OI2.Game.Content.Load<Texture2D>("images/pixel");
        }

        private void InitExtinguish()
        {
            days = 0;
            senergy = 0;

            // Resets static Dynamite state before new Worker() below builds its twelve Dynamite
            // objects.
            Dynamite.Index = 0;         // !!IMPORTANT!! Otherwise it will crash!

            worker = new Worker();
            GenerateTowers();
            // Must follow GenerateTowers, which sets burningtowers. The bar's full scale is one
            // energy unit per burning tower.
            senergy = burningtowers;
        }

        public override void Draw(GameTime time)
        {
            batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.LinearClamp,
                DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1.0f));

            batch.Draw(gfxbackground, Vector2.Zero, null, Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
            for (int i = 0; i < worker.Lives; i++)
            {
                batch.Draw(gfxlives, new Vector2(1011 + i * 42, 78), null, Color.Red, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
            }
            // Bar width is 247 pixels scaled by current over starting energy. With 4 burning
            // towers whose energies now sum to 2.0, the width is (247 / 4) * 2 = 123 pixels.
            batch.Draw(gfxenergy, new Vector2(714, 87), new Rectangle(0, 0, (int)((247.0f / senergy) * Tower.CurrentEnergy), 14), Color.White, 0, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
            // A 4 by 22 grey mark at x 837, which is 123 pixels into the bar that starts at x 714,
            // roughly its midpoint.
            batch.Draw(gfxpixel, new Vector2(837, 81), null, new Color(0.25f, 0.25f, 0.25f, 0.75f), 0, Vector2.Zero, new Vector2(4, 22), SpriteEffects.None, 0);

            batch.End();

            base.Draw(time);
        }

        public override void Update(GameTime time)
        {
            if (!Guide.IsVisible)
            {
                GamePadState state = GamePad.GetState(player.Index);

                if (state.IsConnected)
                {
                    // Worker.Position adds 22 to the stored start Y of 530, and Walk is not called
                    // during Start. The switch therefore happens on the first update with a
                    // connected pad.
                    if (Extinguish.state == ExtinguishState.Start && worker.Position.Y > 500)
                    {
                        Extinguish.state = ExtinguishState.Extinguish;
                    }

                    if (Extinguish.state == ExtinguishState.Extinguish || Extinguish.state == ExtinguishState.Finish)
                    {
                        input = GamePad.GetState(player.Index).ThumbSticks.Left;
                        // D-pad directions replace the stick only when both stick axes sit inside
                        // the dead zone. Horizontal and vertical are chosen independently, so a
                        // diagonal gives (±1, ±1).
                        if (Math.Abs(input.X) < Globals.DEAD_ZONE && Math.Abs(input.Y) < Globals.DEAD_ZONE)
                        {
                            if (GamePad.GetState(player.Index).DPad.Left == ButtonState.Pressed)
                            {
                                input.X = -1;
                            }
                            else if (GamePad.GetState(player.Index).DPad.Right == ButtonState.Pressed)
                            {
                                input.X = 1;
                            }
                            if (GamePad.GetState(player.Index).DPad.Down == ButtonState.Pressed)
                            {
                                input.Y = -1;
                            }
                            else if (GamePad.GetState(player.Index).DPad.Up == ButtonState.Pressed)
                            {
                                input.Y = 1;
                            }

                        }



                        // The whole step is tested first. If any tower would overlap, Walk is
                        // skipped, so the worker neither moves nor changes walking state this
                        // update.
                        if (!TestCollision(input))
                        {
                            worker.Walk(ref input);
                        }
                    }


                    if (Extinguish.state == ExtinguishState.Extinguish)
                    {
                        // Both end checks run in the same update. If the last life and the last
                        // fire go together, the later check leaves succeeded true.
                        if (worker.Lives == 0)
                        {
                            wait = 150;
                            Extinguish.state = ExtinguishState.Finish;
                            succeeded = false;
                        }


                        // dcount counts towers in the Extinguished or Destroyed state and is
                        // compared with the number created burning.
                        int dcount = 0;
                        foreach (Tower tower in towers)
                        {
                            if (tower.State == BurningState.Extinguished || tower.State == BurningState.Destroyed)
                            {
                                dcount++;
                            }
                        }

                        if (burningtowers == dcount)
                        {
                            wait = 150;
                            Extinguish.state = ExtinguishState.Finish;
                            succeeded = true;
                        }

                    }

                    // Lock readjustment
                    if (OI2.Time - tlocked > 5)
                    {
                        // Unlocks once more than 5 OI2.Time ticks have passed since the last A_R,
                        // which limits dynamite attempts to one per 6 ticks.
                        Unlock();
                    }

                    // Day simulation for score
                    if (Extinguish.state == ExtinguishState.Extinguish && OI2.Time % 60 == 0)
                    {
                        days++;
                    }

                    if (Extinguish.state == ExtinguishState.Finish)
                    {
                        // Counts down the 150 updates set when the phase ended. Once the count is
                        // at zero, FinishExtinguish is called on each update until Hide disables
                        // this component.
                        if (wait > 0)
                        {
                            wait--;
                        }
                        else
                        {
                            FinishExtinguish();
                        }
                    }
                }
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

        #region Instrumentation

        public void A_R(Controller controller)
        {
            // Ignored outside the Extinguish phase and while locked. The lock is set even when no
            // tower was in reach.
            if (Extinguish.state == ExtinguishState.Extinguish && !locked)
            {
                foreach (Tower t in towers)
                {
                    // Towers are tried in list order. Only the first one within its
                    // DynamiteSetRadius of the worker's centre gets a charge, and
                    // Worker.PlaceDynamite may still refuse it.
                    if (Tools.Distance2D(worker.Position, t.Position) < t.DynamiteSetRadius)
                    {
                        worker.PlaceDynamite(t);
                        break;              // 1 Tower only
                    }
                }

                Lock();
            }
        }

        /// <summary>
        /// This and the handlers below are empty. The minigame reads stick and D-pad directly in
        /// Update and acts on A_R alone.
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

        #endregion

        #region Generation of Towers

        /// <summary>
        /// Picks Tools.RandomBetween(8, 10) of the eleven fixed spots and splits them into deco and
        /// burning towers by difficulty. It sums the burning towers' energies into the static
        /// Tower.CurrentEnergy.
        /// </summary>
        private void GenerateTowers()
        {
            ptowers = new List<Vector2>();
            ptowers.Add(new Vector2(200, 340));
            ptowers.Add(new Vector2(340, 390));
            ptowers.Add(new Vector2(650, 435));
            ptowers.Add(new Vector2(400, 325));
            ptowers.Add(new Vector2(250, 435));
            ptowers.Add(new Vector2(580, 360));
            ptowers.Add(new Vector2(470, 350));
            ptowers.Add(new Vector2(720, 340));
            ptowers.Add(new Vector2(820, 435));
            ptowers.Add(new Vector2(905, 320));
            ptowers.Add(new Vector2(1010, 410));
            towers = new List<Tower>();
            int tcount = Tools.RandomBetween(8, 10);

            switch (difficulty)
            {
                case Difficulty.Easy:
                    burningtowers = Tools.RandomBetween(2, 4);
                    // With these bounds the largest burning count, 8, does not exceed the smallest
                    // total, 8, so decotowers stays non-negative. At most 10 towers never exhaust
                    // the eleven spots.
                    decotowers = tcount - burningtowers;
                    break;
                case Difficulty.Medium:
                    burningtowers = Tools.RandomBetween(3, 5);
                    decotowers = tcount - burningtowers;
                    break;
                case Difficulty.Hard:
                    burningtowers = Tools.RandomBetween(4, 6);
                    decotowers = tcount - burningtowers;
                    break;
                case Difficulty.Impossible:
                    burningtowers = Tools.RandomBetween(5, 8);
                    decotowers = tcount - burningtowers;
                    break;
            }

            // CurrentEnergy is static, so it is cleared before the burning towers add their share.
            Tower.CurrentEnergy = 0;

            for (int i = 0; i < decotowers; i++)
            {
                // Each pick removes its spot from ptowers, so the index bound follows the
                // shrinking Count and no position repeats.
                int r = Tools.RandomBetween(0, ptowers.Count);
                towers.Add(new Tower(new Vector2(ptowers[r].X, ptowers[r].Y), BurningState.Deco, 1));
                ptowers.RemoveAt(r);
            }

            for (int i = 0; i < burningtowers; i++)
            {
                int r = Tools.RandomBetween(0, ptowers.Count);
                // Starting energy falls as oilfield damage rises. With Damage 0.5 the bounds are 1
                // - 0.35 = 0.65 and 1 - 0.55 = 0.45, each clamped to 0–1.
                towerenergy = Tools.RandomBetween(MathHelper.Clamp(1 - (oilfield.Damage - 0.15f), 0, 1), MathHelper.Clamp(1 - (oilfield.Damage + 0.05f), 0, 1));
                towers.Add(new Tower(new Vector2(ptowers[r].X, ptowers[r].Y), BurningState.High, towerenergy));
                ptowers.RemoveAt(r);
                Tower.CurrentEnergy += towerenergy;
            }
        }

        #endregion

        #region Collision Detection

        private bool TestCollision(Vector2 delta)
        {
            foreach (Tower tower in towers)
            {
                // Y is subtracted as in Worker.Walk, because stick up is positive while screen Y
                // grows downward. The test uses the worker's centre and the sum of both collision
                // radii.
                Vector2 newPosition = new Vector2(worker.Position.X + delta.X, worker.Position.Y - delta.Y);
                if (Tools.Distance2D(newPosition, tower.Position) < worker.CollisionRadius + tower.CollisionRadius)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        private void FinishExtinguish()
        {
            // Hide is passed to the blend as its callback rather than called here.
            OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(Hide), null, Globals.BLEND_FACTOR_MEDIUM);
        }

        #region Getter / Setter

        public static ExtinguishState State
        {
            get { return Extinguish.state; }
            set { Extinguish.state = value; }
        }

        #endregion

        #region Executing

        public void Show(Difficulty difficulty, Player player, Oilfield oilfield, CallbackIntFloat callback)
        {
            // Resets the phase to Start first. The callback later receives a score and a
            // remaining-energy fraction.
            Extinguish.state = ExtinguishState.Start;
            this.difficulty = difficulty;
            this.player = player;
            this.oilfield = oilfield;
            this.callback = callback;
            Show();
        }

        private void Show()
        {
            // InitExtinguish must come first, since it creates the worker and towers shown below.
            InitExtinguish();

            foreach (Tower tower in towers)
            {
                tower.Show(player);
            }

            worker.Show(player);
            player.Focus = this;
            Enabled = true;
            Visible = true;

            // Sound
            sfxmusic.Play(true, 1f, 0, 0);
        }

        private void Hide()
        {
            foreach (Tower tower in towers)
            {
                tower.Hide();
            }

            worker.Hide();
            Enabled = false;
            Visible = false;

            // Sound
            sfxmusic.Stop();

            if (succeeded)
            {
                // 2 remains the score if the difficulty matches no case.
                int score = 2;

                switch (difficulty)
                {
                    case Difficulty.Easy:
                        // More days give a higher score. Days clamped to 15–25 become minDays
                        // 10–0, and (10 - minDays) / 2 + 1 in integer division yields 1–6, clamped
                        // to 5. For example, 20 days give minDays 5 and 5 / 2 + 1 = 3.
                        int minDays = 25 - MathHelper.Clamp(days, 15, 25);
                        score = (int)MathHelper.Clamp((float)((10 - minDays) / 2 + 1), 1, 5);
                        break;
                    case Difficulty.Medium:
                        int minDays2 = 28 - MathHelper.Clamp(days, 18, 28);
                        score = (int)MathHelper.Clamp((float)((10 - minDays2) / 2 + 1), 1, 5);
                        break;
                    case Difficulty.Hard:
                        int minDays3 = 31 - MathHelper.Clamp(days, 21, 31);
                        score = (int)MathHelper.Clamp((float)((10 - minDays3) / 2 + 1), 1, 5);
                        break;
                    case Difficulty.Impossible:
                        int minDays4 = 40 - MathHelper.Clamp(days, 30, 40);
                        score = (int)MathHelper.Clamp((float)((10 - minDays4) / 2 + 1), 1, 5);
                        break;
                }

                // The second value is the share of starting fire energy still left, for example
                // 1.0 of 4.0 gives 0.25.
                callback(score, Tower.CurrentEnergy / senergy);
            }
            else
            {
                // After a loss the score is fixed at 2. The value is 1 minus a random 90–105
                // clamped to 90–100 and divided by 100, so it lies between 0.1 and 0, and is 0
                // whenever the draw is 100 or more.
                callback(2, 1 - MathHelper.Clamp((float)Tools.RandomBetween(90, 105), 90, 100) / 100);
            }
        }

        #endregion
    }
}
