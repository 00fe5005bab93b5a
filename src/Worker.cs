/*
 * Controls the worker figure in the extinguishing minigame. It parachutes down in Draw, then walks
 * when Extinguish calls Walk with the current input, and cycles a sixteen-frame walking sheet in
 * Update. Die takes a life and starts a 120-update countdown, after which Update returns the
 * worker to the start point while lives remain. Show and Hide switch the worker and its twelve
 * dynamite charges on and off together, and DrawOrder follows the Y position each frame.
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
    public class Worker : DrawableGameComponent
    {
        // Command
        private SpriteBatch batch;
        private Player player;

        // Graphics
        private Texture2D gfxworker;
        private Texture2D gfxparachute;
        private Texture2D gfxdeadworker;

        // Collision Detection
        private float collisionradius;

        // Render
        private WalkingState state;
        /// <summary>
        /// Top-left of the 22 by 44 sprite; Position offsets it to the centre.
        /// </summary>
        private Vector2 position;
        /// <summary>
        /// Y of the falling sprite during the parachute drop. Values of 530 and above mean landed,
        /// which gates Walk and the walking animation.
        /// </summary>
        private int workerfall;
        /// <summary>
        /// Current column of the walking sheet, 0–15, with four frames per direction.
        /// </summary>
        private int workerupdate;

        // Members
        private List<Dynamite> dynamites;
        private int lives;

        // Members for Instrumentation
        private int wait;

        public Worker()
            : base(OI2.Game)
        {
            Enabled = false;
            Visible = false;

            lives = 3;

            collisionradius = 12;

            InitDynamite();
            SetStartPosition();
            OI2.Game.Components.Add(this);
        }

        protected override void LoadContent()
        {
            batch = new SpriteBatch(this.GraphicsDevice);
            gfxworker = OI2.Game.Content.Load<Texture2D>("images/extinguish/ext_worker");
            gfxparachute = OI2.Game.Content.Load<Texture2D>("images/extinguish/ext_parachute");
            gfxdeadworker = OI2.Game.Content.Load<Texture2D>("images/extinguish/ext_worker_dead");
        }

        private void InitDynamite()
        {
            dynamites = new List<Dynamite>();

            // Twelve charges per worker. PlaceDynamite only uses ones whose state is Pocket.
            for (int i = 0; i < 12; i++)
            {
                dynamites.Add(new Dynamite(this));
            }
        }

        public override void Draw(GameTime time)
        {
            batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.LinearClamp,
            DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1.0f));


            // The drop advances 2 pixels per Draw call, not per Update, so starting from 0 it
            // takes 265 frames to reach 530. The stored position is not drawn until then.
            if (workerfall < 530)
            {
                batch.Draw(gfxworker, new Vector2(500, workerfall), new Rectangle(0, 0, 22, 44), Color.White, 0, Vector2.Zero,
                    Vector2.One, SpriteEffects.None, 0);
                batch.Draw(gfxparachute, new Vector2(468, -90 + workerfall), null, Color.White, 0, Vector2.Zero,
                    Vector2.One, SpriteEffects.None, 0);
                workerfall += 2;
            }
            else
            {
                if (state == WalkingState.Dead)
                {
                    // The dead sprite is shifted 22 left and 33 down from the walking sprite's
                    // corner.
                    batch.Draw(gfxdeadworker, new Vector2(position.X - 22, position.Y + 33), null, Color.White, 0, Vector2.Zero,
                    Vector2.One, SpriteEffects.None, 0);
                }
                else
                {
                    // Each frame is a 22-pixel-wide cell, so frame 9 is taken from x 198.
                    batch.Draw(gfxworker, position, new Rectangle(workerupdate * 22, 0, 22, 44), Color.White, 0, Vector2.Zero,
                      Vector2.One, SpriteEffects.None, 0);
                }

                workerfall = 530;
            }

            batch.End();

            // Sorting by Y draws figures lower on screen after those above them, among components
            // ordered the same way, and over the UI drawn at order 11.
            DrawOrder = (int)position.Y;

            base.Draw(time);
        }

        public override void Update(GameTime time)
        {
            if (!Guide.IsVisible)
            {
                if (GamePad.GetState(player.Index).IsConnected)
                {
                    // The sheet advances only on ticks that are multiples of 6, and only after
                    // landing.
                    if (OI2.Time % 6 == 0 && workerfall >= 530)
                    {
                        switch (this.state)
                        {
                            case WalkingState.Down:
                                // A frame outside the direction's range first jumps to that
                                // range's start and then advances. For example, changing from Down
                                // frame 2 to Up gives 4, then 5.
                                if (workerupdate < 0 || workerupdate > 3)
                                {
                                    workerupdate = 0;
                                }
                                if (workerupdate < 3)
                                {
                                    workerupdate++;
                                }
                                else
                                {
                                    workerupdate = 0;
                                }
                                break;
                            case WalkingState.Up:
                                if (workerupdate < 4 || workerupdate > 7)
                                {
                                    workerupdate = 4;
                                }
                                if (workerupdate < 7)
                                {
                                    workerupdate++;
                                }
                                else
                                {
                                    workerupdate = 4;
                                }
                                break;
                            case WalkingState.Right:
                                if (workerupdate < 8 || workerupdate > 11)
                                {
                                    workerupdate = 8;
                                }
                                if (workerupdate < 11)
                                {
                                    workerupdate++;
                                }
                                else
                                {
                                    workerupdate = 8;
                                }
                                break;
                            case WalkingState.Left:
                                if (workerupdate < 12 || workerupdate > 15)
                                {
                                    workerupdate = 12;
                                }
                                if (workerupdate < 15)
                                {
                                    workerupdate++;
                                }
                                else
                                {
                                    workerupdate = 12;
                                }
                                break;
                            case WalkingState.Still:
                                // Still shows frame 0, which is also the first Down frame.
                                workerupdate = 0;
                                break;
                            case WalkingState.Dead:
                                workerupdate = 0;
                                break;
                        }
                    }

                    // wait counts only updates with a connected pad and a hidden Guide. At zero
                    // with lives left the worker respawns; otherwise it stays dead and Extinguish
                    // sees Lives at 0.
                    if (this.state == WalkingState.Dead)
                    {
                        if (wait > 0)
                        {
                            wait--;
                        }
                        else
                        {
                            if (lives > 0)
                            {
                                SetStartPosition();
                            }
                        }
                    }
                }
            }

            base.Update(time);
        }

        public void SetStartPosition()
        {
            // Stored top-left; with the offset in Position, the centre starts at (511, 552).
            this.position = new Vector2(500, 530);
            this.state = WalkingState.Still;
        }

        public void Walk(ref Vector2 input)
        {
            if (this.state != WalkingState.Dead && workerfall >= 530)
            {
                // The bounds test uses the position before this step, so one move can leave the
                // area. The next call then only snaps back without moving: X 1115.5 plus 1 becomes
                // 1116.5, then 1116.
                if (position.X >= 140 && position.X <= 1116 && position.Y >= 410 && position.Y <= 552)
                {
                    // Horizontal input wins over vertical when choosing the facing, so a diagonal
                    // animates as Left or Right.
                    if (input.X < -Globals.DEAD_ZONE)
                    {
                        this.state = WalkingState.Left;
                    }
                    else if (input.X > Globals.DEAD_ZONE)
                    {
                        this.state = WalkingState.Right;
                    }
                    else if (input.Y < -Globals.DEAD_ZONE)
                    {
                        this.state = WalkingState.Down;
                    }
                    else if (input.Y > Globals.DEAD_ZONE)
                    {
                        this.state = WalkingState.Up;
                    }
                    else
                    {
                        this.state = WalkingState.Still;
                    }

                    position.X += input.X;
                    // Stick up is positive while screen Y grows downward, so Y is subtracted. A
                    // full stick or D-pad press moves one pixel per axis per call.
                    position.Y -= input.Y;
                }
                else
                {
                    if (position.X < 140)
                    {
                        position.X = 140;
                    }
                    if (position.X > 1116)
                    {
                        position.X = 1116;
                    }
                    if (position.Y < 410)
                    {
                        position.Y = 410;
                    }
                    if (position.Y > 552)
                    {
                        position.Y = 552;
                    }
                }
            }
        }

        public void PlaceDynamite(Tower tower)
        {
            // Only a burning tower with fewer than three charges takes one. The first pocketed
            // charge is used, and nothing happens when none is left.
            if (tower.State != BurningState.Deco && tower.State != BurningState.Destroyed &&
                tower.State != BurningState.Extinguished && tower.DynamiteCount < 3)
            {
                foreach (Dynamite dynamite in dynamites)
                {
                    if (dynamite.State == DynamitState.Pocket)
                    {
                        dynamite.SetDynamite(tower);
                        tower.AddDynamite();
                        Soundbox.Play("sparkling", 1f, 0, 0);
                        break;
                    }
                }
            }
        }

        public void Die()
        {
            // Guarded so that repeated calls while dead take only one life.
            if (this.state != WalkingState.Dead)
            {
                wait = 120;
                lives--;
                this.state = WalkingState.Dead;
                Soundbox.Play("scream", 1f, 0, 0);
            }
        }

        #region Getter / Setter

        // Basics
        public WalkingState State
        {
            get { return this.state; }
            set { this.state = value; }
        }

        public Vector2 Position
        {
            // Centre of the 22 by 44 sprite, built anew on each call.
            get { return new Vector2(position.X + 11, position.Y + 22); }
        }

        // Collision Detection
        public float CollisionRadius
        {
            get { return collisionradius; }
        }

        //Members
        public List<Dynamite> Dynamites
        {
            get { return dynamites; }
        }

        public int Lives
        {
            get { return lives; }
            // Extinguish ends the round as lost when this reaches 0.
            set { lives = value; }
        }

        #endregion

        #region Executing

        public void Show(Player player)
        {
            this.player = player;
            Enabled = true;
            Visible = true;

            // Dynamites take the same player and visibility as the worker.
            foreach (Dynamite dynamit in dynamites)
            {
                dynamit.Show(player);
            }
        }

        public void Hide()
        {
            Enabled = false;
            Visible = false;

            foreach (Dynamite dynamit in dynamites)
            {
                dynamit.Hide();
            }
        }

        #endregion
    }
}
