/*
 * Runs a timed pipe-laying race on a 9 by 8 grid. The player starts beside the bottom-right corner
 * and steers a pipe toward the top-left corner, while a computer opponent lays pipes from a
 * scripted solution and wins by reaching the top-right corner. Show picks a random level, loads
 * its obstacle and solution files, resets all state and switches Update and Draw on. A, B, X and Y
 * releases go to NextField, which places the player's pipe in the current cell, moves on and
 * rebuilds the table mapping each direction to a pipe shape. Update paces the computer with a
 * timed lock and watches the cells beside the corners for a finished pipe. It then plays the end
 * animation and blends out into Hide, which hands the result to the stored callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace OI2
{
    /// <summary>
    /// Works as a game component for drawing and updating, and as an IControllable for button input
    /// once Show makes it the player's focus.
    /// </summary>
    public class Pipeline : DrawableGameComponent, IControllable
    {
        private SpriteBatch batch;

        private Texture2D gfxbackground;

        private Texture2D gfxled;

        private Texture2D gfxanimation;

        private Player player;

        private CallbackBool callback;

        private PipelineState state;

        private Difficulty difficulty;

        /// <summary>
        /// Screen position of the top-left of each cell, indexed [column, row]. There are 9 columns
        /// and 8 rows, each 68 pixels wide and high.
        /// </summary>
        private Vector2[,] grid;

        /// <summary>
        /// The cell the player's next pipe is placed in. Each accepted move places a pipe here and
        /// then steps this to the neighbouring cell.
        /// </summary>
        private Point nfield;

        /// <summary>
        /// The direction the player's pipe is travelling. NextField compares it with the pressed
        /// direction to decide whether the pipe turned left or right.
        /// </summary>
        private Direction pdirection;

        /// <summary>
        /// For each direction the player may press, this gives the pipe shape to lay. Pressing the
        /// way the pipe goes gives a straight piece, pressing sideways gives a bend, and the
        /// reverse direction maps to NotAllowed. It stays empty until the first X or Y release in
        /// the Start state.
        /// </summary>
        private Dictionary<Direction, PipeType> layout;

        /// <summary>
        /// Pipes laid by the player, indexed [column, row] like grid. A null entry is an empty
        /// cell.
        /// </summary>
        private Pipe[,] hpipes;

        /// <summary>
        /// Pipes laid by the computer, on the same [column, row] grid as the player's.
        /// </summary>
        private Pipe[,] cpipes;

        private bool result = false;

        /// <summary>
        /// True for cells holding an obstacle from the level file. NextField will not place a pipe
        /// from such a cell.
        /// </summary>
        private bool[,] obstacles;

        /// <summary>
        /// Obstacle groups read from cells starting with X. G21 holds cells starting with Y and G22
        /// cells starting with Z. Within each list a group is unique by its ID.
        /// </summary>
        private List<ObstacleGroup> G11;

        private List<ObstacleGroup> G21;

        private List<ObstacleGroup> G22;

        /// <summary>
        /// The computer's moves keyed by step number, as read from the solution file. Update plays
        /// them in key order starting at 1.
        /// </summary>
        private Dictionary<int, PipePart> solution;

        /// <summary>
        /// Whether the last placed pipe can still be undone. It allows one undo step, because only
        /// one snapshot is kept.
        /// </summary>
        private bool deletable;

        /// <summary>
        /// Opacity of the button hints. Update moves it between 0.25 and 0.75 by dalpha each frame,
        /// and shrink picks the direction.
        /// </summary>
        private float alpha;

        private float dalpha;

        private bool shrink;

        /// <summary>
        /// Undo snapshot of the cell that was built on. UndoLastAction restores it together with
        /// ppdirection and playout.
        /// </summary>
        private Point pnfield;

        private Direction ppdirection;

        private Dictionary<Direction, PipeType> playout;

        /// <summary>
        /// Number of progress lights: X for the player and Y for the computer. Each is set from
        /// distance in UpdateProgress and forced to 6 when that side finishes.
        /// </summary>
        private Point progress;

        /// <summary>
        /// Elapsed build time in milliseconds. Update adds 16 per frame rather than reading
        /// GameTime.
        /// </summary>
        private int ptime;

        private string strtime;

        /// <summary>
        /// Counts Finish-state updates until the fade-out starts. A win waits 270 updates and a
        /// loss 135.
        /// </summary>
        private int tanimation;

        /// <summary>
        /// Column (X) and row (Y) of the current 222 by 133 frame in the animation sheet.
        /// </summary>
        private Point uanimation;

        /// <summary>
        /// Input lock time. Each handled button release calls Lock1, and Update clears the lock
        /// once OI2.Time has moved past this value.
        /// </summary>
        private int tlocked1;

        private bool locked1;

        /// <summary>
        /// Key of the next solution entry the computer will lay. Show resets it to 1.
        /// </summary>
        private int cpustep;

        /// <summary>
        /// OI2.Time units the computer waits between pieces. It starts at 30 and is redrawn from a
        /// range by difficulty each time the lock expires.
        /// </summary>
        private int cpuspeed;

        /// <summary>
        /// Time of the computer's last move. Update releases locked2 once more than cpuspeed has
        /// passed since then.
        /// </summary>
        private int tlocked2;

        private bool locked2;

        private Sound sfxmusic;

        /// <summary>
        /// Button hint images. Index 0 is A for down, 1 is B for right, 2 is Y for up and 3 is X
        /// for left, matching the A_R, B_R, Y_R and X_R handlers.
        /// </summary>
        private Texture2D[] gfxbuttons;

        /// <summary>
        /// Creates the component switched off, so it does not update or draw until Show. It adds
        /// itself to the game's components.
        /// </summary>
        public Pipeline()
            : base(OI2.Game)
        {
            this.alpha = 0.5f;
            this.dalpha = 0.015f;
            this.strtime = "";
            this.cpuspeed = 30;
            // Update and Draw would touch grids and lists that only Show creates, so both stay off
            // here.
            base.Enabled = false;
            base.Visible = false;
            this.sfxmusic = Soundbox.CreateSound("pipeline");
            base.DrawOrder = 10;
            OI2.Game.Components.Add(this);
        }

        protected override void LoadContent()
        {
            this.batch = new SpriteBatch(base.GraphicsDevice);
            this.gfxbackground = OI2.Game.Content.Load<Texture2D>("images/pipeline/pipe_ui");
            this.gfxled = OI2.Game.Content.Load<Texture2D>("images/pipeline/led");
            // The order of these four images sets the index-to-direction mapping that Draw relies
            // on.
            this.gfxbuttons = new Texture2D[4];
            this.gfxbuttons[0] = OI2.Game.Content.Load<Texture2D>("images/pipeline/pad/pad_a");
            this.gfxbuttons[1] = OI2.Game.Content.Load<Texture2D>("images/pipeline/pad/pad_b");
            this.gfxbuttons[2] = OI2.Game.Content.Load<Texture2D>("images/pipeline/pad/pad_y");
            this.gfxbuttons[3] = OI2.Game.Content.Load<Texture2D>("images/pipeline/pad/pad_x");
            this.gfxanimation = OI2.Game.Content.Load<Texture2D>("images/pipeline/animation");
        }

        public override void Draw(GameTime time)
        {
            // Immediate mode draws each sprite at once in call order. The order below is the
            // layering: background, lights, timer, obstacles, computer pipes, player pipes, hints
            // and animation.
            this.batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1f));
            this.batch.Draw(this.gfxbackground, Vector2.Zero, null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
            // One light per progress point, 38 pixels apart. The player's lights are on the upper
            // row and use the left half of the texture; the computer's are on the lower row and
            // use the right half.
            for (int i = 0; i < this.progress.X; i++)
            {
                this.batch.Draw(this.gfxled, new Vector2(832f + (float)(i * 38), 422f), new Rectangle(0, 0, 50, 50), Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
            }
            for (int j = 0; j < this.progress.Y; j++)
            {
                this.batch.Draw(this.gfxled, new Vector2(832f + (float)(j * 38), 472f), new Rectangle(50, 0, 50, 50), Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
            }
            this.batch.DrawString(Fonts.GetFont(24), this.strtime, new Vector2(867f, 562f), Color.White);
            // Obstacles from all three group lists are drawn the same way. Null groups and null
            // entries are skipped.
            foreach (ObstacleGroup group in this.G11)
            {
                if (group.Obstacles != null)
                {
                    foreach (Obstacle obstacle in group.Obstacles)
                    {
                        if (obstacle != null)
                        {
                            obstacle.Draw(this.batch);
                        }
                    }
                }
            }
            foreach (ObstacleGroup group in this.G21)
            {
                if (group.Obstacles != null)
                {
                    foreach (Obstacle obstacle in group.Obstacles)
                    {
                        if (obstacle != null)
                        {
                            obstacle.Draw(this.batch);
                        }
                    }
                }
            }
            foreach (ObstacleGroup group in this.G22)
            {
                if (group.Obstacles != null)
                {
                    foreach (Obstacle obstacle in group.Obstacles)
                    {
                        if (obstacle != null)
                        {
                            obstacle.Draw(this.batch);
                        }
                    }
                }
            }
            // Computer pipes are drawn before the player's, so the player's pipes appear on top.
            for (int k = 0; k <= this.cpipes.GetUpperBound(0); k++)
            {
                for (int l = 0; l <= this.cpipes.GetUpperBound(1); l++)
                {
                    Pipe pipe = this.cpipes[k, l];
                    if (pipe != null)
                    {
                        pipe.Draw(this.batch);
                    }
                }
            }
            for (int m = 0; m <= this.hpipes.GetUpperBound(0); m++)
            {
                for (int n = 0; n <= this.hpipes.GetUpperBound(1); n++)
                {
                    Pipe pipe = this.hpipes[m, n];
                    if (pipe != null)
                    {
                        pipe.Draw(this.batch);
                    }
                }
            }
            // In Build the hints ring the current cell; in Start they sit at the two starting
            // moves. The Finish state shows no hints.
            if (this.state != PipelineState.Start)
            {
                if (this.state == PipelineState.Build)
                {
                    // Draw can run in Build before any layout exists, so this check avoids reading
                    // a missing key.
                    if (this.layout.Count > 0)
                    {
                        // Each hint is shown only for a direction that can be played. Offsets of
                        // 34 and 68 put it at the middle of the cell's bottom, right, top or left
                        // edge, and the 17,17 origin centres the image there.
                        if (this.layout[Direction.Down] != PipeType.NotAllowed)
                        {
                            this.batch.Draw(this.gfxbuttons[0], new Vector2(this.grid[this.nfield.X, this.nfield.Y].X + 34f, this.grid[this.nfield.X, this.nfield.Y].Y + 68f), null, new Color(1f, 1f, 1f, this.alpha), 0f, new Vector2(17f, 17f), Vector2.One, SpriteEffects.None, 0f);
                        }
                        if (this.layout[Direction.Right] != PipeType.NotAllowed)
                        {
                            this.batch.Draw(this.gfxbuttons[1], new Vector2(this.grid[this.nfield.X, this.nfield.Y].X + 68f, this.grid[this.nfield.X, this.nfield.Y].Y + 34f), null, new Color(1f, 1f, 1f, this.alpha), 0f, new Vector2(17f, 17f), Vector2.One, SpriteEffects.None, 0f);
                        }
                        if (this.layout[Direction.Up] != PipeType.NotAllowed)
                        {
                            this.batch.Draw(this.gfxbuttons[2], new Vector2(this.grid[this.nfield.X, this.nfield.Y].X + 34f, this.grid[this.nfield.X, this.nfield.Y].Y), null, new Color(1f, 1f, 1f, this.alpha), 0f, new Vector2(17f, 17f), Vector2.One, SpriteEffects.None, 0f);
                        }
                        if (this.layout[Direction.Left] != PipeType.NotAllowed)
                        {
                            this.batch.Draw(this.gfxbuttons[3], new Vector2(this.grid[this.nfield.X, this.nfield.Y].X, this.grid[this.nfield.X, this.nfield.Y].Y + 34f), null, new Color(1f, 1f, 1f, this.alpha), 0f, new Vector2(17f, 17f), Vector2.One, SpriteEffects.None, 0f);
                        }
                    }
                }
            }
            else
            {
                // At Start, Y is drawn above and X to the left of the bottom-right corner cell.
                // These are the two releases that begin the pipe.
                this.batch.Draw(this.gfxbuttons[2], new Vector2(this.grid[8, 7].X + 39f, this.grid[8, 7].Y - 40f), null, new Color(1f, 1f, 1f, this.alpha), 0f, new Vector2(17f, 17f), Vector2.One, SpriteEffects.None, 0f);
                this.batch.Draw(this.gfxbuttons[3], new Vector2(this.grid[8, 7].X - 30f, this.grid[8, 7].Y + 29f), null, new Color(1f, 1f, 1f, this.alpha), 0f, new Vector2(17f, 17f), Vector2.One, SpriteEffects.None, 0f);
            }
            // Picks one 222 by 133 frame from the sheet. It stays on the first frame unless the
            // win animation advances uanimation.
            this.batch.Draw(this.gfxanimation, new Vector2(843f, 203f), new Rectangle(this.uanimation.X * 222, this.uanimation.Y * 133, 222, 133), Color.White, 0f, Vector2.Zero, 1f, SpriteEffects.None, 0f);
            this.batch.End();
            base.Draw(time);
        }

        public override void Update(GameTime time)
        {
            // Everything below halts while the system Guide overlay is showing.
            if (!Guide.IsVisible)
            {
                // If the player's gamepad is disconnected, the whole game freezes: the timer, the
                // computer and the animations.
                if (GamePad.GetState(this.player.Index).IsConnected)
                {
                    if (this.state == PipelineState.Build)
                    {
                        // The computer lays one solution piece each time its lock has expired. The
                        // current step number must be a key in solution.
                        if (!this.locked2)
                        {
                            this.PlacePipe(this.solution[this.cpustep].type, this.solution[this.cpustep].nfield);
                            this.cpustep++;
                            this.Lock2();
                        }
                    }
                    // The player succeeds by laying a straight piece or the bend that opens toward
                    // the top-left corner in one of the two cells beside it. Laying into the
                    // bottom-left or top-right corner loses. The computer reaching the top-right
                    // corner also loses the round for the player.
                    if (this.state != PipelineState.Finish)
                    {
                        // Checks run in this order and each hit overwrites result. If a success
                        // and a failure are found in the same frame, the failure stands.
                        if (this.hpipes[0, 1] != null)
                        {
                            if (this.hpipes[0, 1].Type == PipeType.Vertical || this.hpipes[0, 1].Type == PipeType.B5)
                            {
                                Soundbox.Play("succeded", 1f, 1f, 0f);
                                this.result = true;
                                this.progress.X = 6;
                                this.state = PipelineState.Finish;
                            }
                        }
                        if (this.hpipes[1, 0] != null)
                        {
                            if (this.hpipes[1, 0].Type == PipeType.Horizontal || this.hpipes[1, 0].Type == PipeType.B3)
                            {
                                Soundbox.Play("succeded", 1f, 1f, 0f);
                                this.result = true;
                                this.progress.X = 6;
                                this.state = PipelineState.Finish;
                            }
                        }
                        if (this.hpipes[0, 6] != null)
                        {
                            if (this.hpipes[0, 6].Type == PipeType.Vertical || this.hpipes[0, 6].Type == PipeType.B2)
                            {
                                Soundbox.Play("failed", 1f, -1f, 0f);
                                this.result = false;
                                this.state = PipelineState.Finish;
                            }
                        }
                        if (this.hpipes[1, 7] != null)
                        {
                            if (this.hpipes[1, 7].Type == PipeType.Horizontal || this.hpipes[1, 7].Type == PipeType.B4)
                            {
                                Soundbox.Play("failed", 1f, -1f, 0f);
                                this.result = false;
                                this.state = PipelineState.Finish;
                            }
                        }
                        if (this.hpipes[7, 0] != null)
                        {
                            if (this.hpipes[7, 0].Type == PipeType.Horizontal || this.hpipes[7, 0].Type == PipeType.B2)
                            {
                                Soundbox.Play("failed", 1f, -1f, 0f);
                                this.result = false;
                                this.state = PipelineState.Finish;
                            }
                        }
                        if (this.hpipes[8, 1] != null)
                        {
                            if (this.hpipes[8, 1].Type == PipeType.Vertical || this.hpipes[8, 1].Type == PipeType.B4)
                            {
                                Soundbox.Play("failed", 1f, -1f, 0f);
                                this.result = false;
                                this.state = PipelineState.Finish;
                            }
                        }
                        // A computer pipe beside the top-right corner ends the round. It also
                        // fills the computer's lights to 6.
                        if (this.cpipes[7, 0] != null)
                        {
                            if (this.cpipes[7, 0].Type == PipeType.Horizontal || this.cpipes[7, 0].Type == PipeType.B2)
                            {
                                Soundbox.Play("failed", 1f, -1f, 0f);
                                this.result = false;
                                this.progress.Y = 6;
                                this.state = PipelineState.Finish;
                            }
                        }
                        if (this.cpipes[8, 1] != null)
                        {
                            if (this.cpipes[8, 1].Type == PipeType.Vertical || this.cpipes[8, 1].Type == PipeType.B4)
                            {
                                Soundbox.Play("failed", 1f, -1f, 0f);
                                this.result = false;
                                this.progress.Y = 6;
                                this.state = PipelineState.Finish;
                            }
                        }
                    }
                    // Stops the music, counts tanimation up to 270 on a win or 135 on a loss, and
                    // then starts the brightness blend whose callback is Hide.
                    if (this.state == PipelineState.Finish)
                    {
                        this.sfxmusic.Stop();
                        if (this.result)
                        {
                            if (this.tanimation < 270)
                            {
                                this.tanimation++;
                            }
                            else
                            {
                                OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(this.Hide), null, Globals.BLEND_FACTOR_MEDIUM);
                            }
                        }
                        else
                        {
                            if (this.tanimation < 135)
                            {
                                this.tanimation++;
                            }
                            else
                            {
                                OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(this.Hide), null, Globals.BLEND_FACTOR_MEDIUM);
                            }
                        }
                    }
                    // The win animation moves one frame per update. X runs 0 to 8 and then wraps
                    // while Y steps down a row. After row 14 it returns to row 5, so rows 5 to 14
                    // loop after the first pass. The controller vibrates throughout.
                    if (this.state == PipelineState.Finish && this.result)
                    {
                        if (this.uanimation.X < 8)
                        {
                            this.uanimation.X++;
                        }
                        else
                        {
                            if (this.uanimation.Y < 14)
                            {
                                this.uanimation.Y++;
                            }
                            else
                            {
                                this.uanimation.Y = 5;
                            }
                            this.uanimation.X = 0;
                        }
                        this.player.Controller.Vibrate(0.55f, 64);
                    }
                    // A ping-pong fade. Going from 0.25 to 0.75 takes about 33 updates at 0.015
                    // each, then the direction flips.
                    if (this.shrink)
                    {
                        if (this.alpha - this.dalpha > 0.25f)
                        {
                            this.alpha -= this.dalpha;
                        }
                        else
                        {
                            this.alpha = 0.25f;
                            this.shrink = !this.shrink;
                        }
                    }
                    else
                    {
                        if (this.alpha + this.dalpha < 0.75f)
                        {
                            this.alpha += this.dalpha;
                        }
                        else
                        {
                            this.alpha = 0.75f;
                            this.shrink = !this.shrink;
                        }
                    }
                    // The input lock only lasts until OI2.Time changes from the value Lock1
                    // recorded, so at most one button release is handled per time tick.
                    if (OI2.Time - this.tlocked1 > 0)
                    {
                        this.Unlock1();
                    }
                    // Once the wait has passed, a new wait is drawn for the difficulty and the
                    // computer is released. For example, Hard picks RandomBetween(22, 26) before
                    // its next piece.
                    if (OI2.Time - this.tlocked2 > this.cpuspeed)
                    {
                        switch (this.difficulty)
                        {
                            case Difficulty.Easy:
                                this.cpuspeed = Tools.RandomBetween(34, 40);
                                break;
                            case Difficulty.Medium:
                                this.cpuspeed = Tools.RandomBetween(30, 34);
                                break;
                            case Difficulty.Hard:
                                this.cpuspeed = Tools.RandomBetween(22, 26);
                                break;
                            case Difficulty.Impossible:
                                this.cpuspeed = Tools.RandomBetween(18, 22);
                                break;
                        }
                        this.Unlock2();
                    }
                    // The clock runs only in Build. Each update adds 16 ms, so 60 updates show
                    // "00:00.960".
                    if (this.state == PipelineState.Build)
                    {
                        this.ptime += 16;
                        this.UpdateTimeString();
                    }
                }
            }
            base.Update(time);
        }

        /// <summary>
        /// Records when the input lock started. Update's check at OI2.Time decides when it ends.
        /// </summary>
        private void Lock1()
        {
            this.tlocked1 = OI2.Time;
            this.locked1 = true;
        }

        private void Unlock1()
        {
            this.locked1 = false;
        }

        /// <summary>
        /// Records the time of the computer's move. Update's cpuspeed comparison decides when the
        /// next move is allowed.
        /// </summary>
        private void Lock2()
        {
            this.tlocked2 = OI2.Time;
            this.locked2 = true;
        }

        private void Unlock2()
        {
            this.locked2 = false;
        }

        /// <summary>
        /// A means down. In Start, down is not a valid first move, so it only plays a sound.
        /// </summary>
        public void A_R(Controller controller)
        {
            if (!this.locked1)
            {
                if (this.state != PipelineState.Finish)
                {
                    switch (this.state)
                    {
                        case PipelineState.Start:
                            Soundbox.Play("place", 1f, -1f, 0f);
                            this.Lock1();
                            return;
                        case PipelineState.Build:
                            this.NextField(Direction.Down);
                            this.Lock1();
                            return;
                        default:
                            return;
                    }
                }
            }
        }

        public void B_R(Controller controller)
        {
            if (!this.locked1)
            {
                if (this.state != PipelineState.Finish)
                {
                    switch (this.state)
                    {
                        case PipelineState.Start:
                            Soundbox.Play("place", 1f, -1f, 0f);
                            this.Lock1();
                            return;
                        case PipelineState.Build:
                            this.NextField(Direction.Right);
                            this.Lock1();
                            return;
                        default:
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// X means left. In Start it begins the pipe moving left from cell (7,7), beside the
        /// bottom-right corner, and switches to Build.
        /// </summary>
        public void X_R(Controller controller)
        {
            if (!this.locked1)
            {
                if (this.state != PipelineState.Finish)
                {
                    switch (this.state)
                    {
                        case PipelineState.Start:
                            this.InitLayout(Direction.Left);
                            this.nfield = new Point(7, 7);
                            this.Lock1();
                            this.state = PipelineState.Build;
                            Soundbox.Play("place", 1f, 0f, 0f);
                            return;
                        case PipelineState.Build:
                            this.NextField(Direction.Left);
                            this.Lock1();
                            return;
                        default:
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// Y means up. In Start it begins the pipe moving up from cell (8,6), directly above the
        /// bottom-right corner.
        /// </summary>
        public void Y_R(Controller controller)
        {
            if (!this.locked1)
            {
                if (this.state != PipelineState.Finish)
                {
                    switch (this.state)
                    {
                        case PipelineState.Start:
                            this.InitLayout(Direction.Up);
                            this.nfield = new Point(8, 6);
                            this.Lock1();
                            this.state = PipelineState.Build;
                            Soundbox.Play("place", 1f, 0f, 0f);
                            return;
                        case PipelineState.Build:
                            this.NextField(Direction.Up);
                            this.Lock1();
                            return;
                        default:
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// The other IControllable handlers are empty. Sticks, triggers, shoulder buttons, Start,
        /// Back and all button presses do nothing here; only the four face-button releases act.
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

        public void X_P(Controller controller)
        {
        }

        public void Y_P(Controller controller)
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

        private void InitGrid()
        {
            // Dimensions are [column, row], 9 by 8. The loop order below does not matter, since
            // every cell is written once.
            this.grid = new Vector2[9, 8];
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    // Example: cell (2,1) starts at (205 + 136, 73 + 68) = (341, 141).
                    this.grid[j, i] = new Vector2(205f + 68f * (float)j, 73f + 68f * (float)i);
                }
            }
        }

        private void InitGroups()
        {
            // Fresh obstacle flags and empty group lists for each round. GetGroup fills them while
            // the level file is read.
            this.obstacles = new bool[9, 8];
            this.G11 = new List<ObstacleGroup>();
            this.G21 = new List<ObstacleGroup>();
            this.G22 = new List<ObstacleGroup>();
        }

        private void InitPipes()
        {
            this.hpipes = new Pipe[9, 8];
            this.cpipes = new Pipe[9, 8];
        }

        private void InitLevel()
        {
            // Loads one of the numbered level and solution file pairs, chosen at random.
            this.LoadLevel(Tools.RandomBetween(0, 8));
        }

        /// <summary>
        /// Reads the obstacle layout, then the computer's solution. Each file has one line per grid
        /// row, with cells separated by colons and the first nine cells used. An exception in
        /// either read is printed and stops only that read. A missing file leaves no obstacles or
        /// an empty solution.
        /// </summary>
        private void LoadLevel(int level)
        {
            try
            {
                int row = 0;
                string line = "";
                using StreamReader streamReader = new StreamReader(TitleContainer.OpenStream("Content/text/pipeline/level_" + level + ".csv"));
                while ((line = streamReader.ReadLine()) != null)
                {
                    string[] cells = line.Split(new char[]
                    {
                        ':'
                    });
                    // A line with fewer than nine cells, or a cell shorter than the index read,
                    // throws. A ninth line would index past the grid's eight rows. Either way the
                    // rest of the file is skipped through the catch.
                    for (int j = 0; j < 9; j++)
                    {
                        // An obstacle cell is a letter X, Y or Z picking the group list, then a
                        // digit passed to AddObstacle, then a digit for the group ID. For example,
                        // "X12" adds to the G11 group with ID 2. Other cells are ignored.
                        if (cells[j].Substring(0, 1).ToUpper().Equals("X"))
                        {
                            ObstacleGroup group = this.GetGroup(ObstacleGroupType.G11, int.Parse(cells[j].Substring(2, 1)));
                            group.AddObstacle(int.Parse(cells[j].Substring(1, 1)), this.grid[j, row]);
                            this.obstacles[j, row] = true;
                        }
                        else
                        {
                            if (cells[j].Substring(0, 1).ToUpper().Equals("Y"))
                            {
                                ObstacleGroup group = this.GetGroup(ObstacleGroupType.G21, int.Parse(cells[j].Substring(2, 1)));
                                group.AddObstacle(int.Parse(cells[j].Substring(1, 1)), this.grid[j, row]);
                                this.obstacles[j, row] = true;
                            }
                            else
                            {
                                if (cells[j].Substring(0, 1).ToUpper().Equals("Z"))
                                {
                                    ObstacleGroup group = this.GetGroup(ObstacleGroupType.G22, int.Parse(cells[j].Substring(2, 1)));
                                    group.AddObstacle(int.Parse(cells[j].Substring(1, 1)), this.grid[j, row]);
                                    this.obstacles[j, row] = true;
                                }
                            }
                        }
                    }
                    row++;
                }
                streamReader.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            // Each group picks its random type only after the whole file has been read, so all of
            // the group's cells are already added.
            foreach (ObstacleGroup group in this.G11)
            {
                group.SetRandomObstacleType();
            }
            foreach (ObstacleGroup group in this.G21)
            {
                group.SetRandomObstacleType();
            }
            foreach (ObstacleGroup group in this.G22)
            {
                group.SetRandomObstacleType();
            }
            try
            {
                int row = 0;
                string line = "";
                // Cleared on each load so steps from an earlier level do not carry over.
                this.solution = new Dictionary<int, PipePart>();
                using StreamReader streamReader = new StreamReader(TitleContainer.OpenStream("Content/text/pipeline/solution_" + level + ".csv"));
                while ((line = streamReader.ReadLine()) != null)
                {
                    string[] cells = line.Split(new char[]
                    {
                        ':'
                    });
                    for (int k = 0; k < 9; k++)
                    {
                        // "000", "SSS" and "FFF" cells hold no move. Any other cell is a two-digit
                        // step number followed by a pipe code. For example, "07V" stores a
                        // vertical piece at this cell as step 7. A repeated step number makes Add
                        // throw, which ends the read.
                        if (!cells[k].Equals("000") && !cells[k].Equals("SSS") && !cells[k].Equals("FFF"))
                        {
                            // The codes H and V are the straight pieces; A, B, C and D map to B2,
                            // B3, B4 and B5. Any other letter is skipped without an entry.
                            string pipecode = cells[k].Substring(2, 1);
                            if (pipecode != null)
                            {
                                if (!(pipecode == "H"))
                                {
                                    if (!(pipecode == "V"))
                                    {
                                        if (!(pipecode == "A"))
                                        {
                                            if (!(pipecode == "B"))
                                            {
                                                if (!(pipecode == "C"))
                                                {
                                                    if (pipecode == "D")
                                                    {
                                                        this.solution.Add(int.Parse(cells[k].Substring(0, 2)), new PipePart(new Point(k, row), PipeType.B5));
                                                    }
                                                }
                                                else
                                                {
                                                    this.solution.Add(int.Parse(cells[k].Substring(0, 2)), new PipePart(new Point(k, row), PipeType.B4));
                                                }
                                            }
                                            else
                                            {
                                                this.solution.Add(int.Parse(cells[k].Substring(0, 2)), new PipePart(new Point(k, row), PipeType.B3));
                                            }
                                        }
                                        else
                                        {
                                            this.solution.Add(int.Parse(cells[k].Substring(0, 2)), new PipePart(new Point(k, row), PipeType.B2));
                                        }
                                    }
                                    else
                                    {
                                        this.solution.Add(int.Parse(cells[k].Substring(0, 2)), new PipePart(new Point(k, row), PipeType.Vertical));
                                    }
                                }
                                else
                                {
                                    this.solution.Add(int.Parse(cells[k].Substring(0, 2)), new PipePart(new Point(k, row), PipeType.Horizontal));
                                }
                            }
                        }
                    }
                    row++;
                }
                streamReader.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Find-or-create: returns the existing group with this type and ID, or makes one and adds
        /// it to the matching list. Every cell naming the same group therefore lands in one object.
        /// </summary>
        private ObstacleGroup GetGroup(ObstacleGroupType type, int id)
        {
            ObstacleGroup obstacleGroup = this.ExistsGroup(type, id);
            if (obstacleGroup == null)
            {
                switch (type)
                {
                    case ObstacleGroupType.G11:
                        obstacleGroup = new ObstacleGroup(id, type);
                        this.G11.Add(obstacleGroup);
                        break;
                    case ObstacleGroupType.G21:
                        obstacleGroup = new ObstacleGroup(id, type);
                        this.G21.Add(obstacleGroup);
                        break;
                    case ObstacleGroupType.G22:
                        obstacleGroup = new ObstacleGroup(id, type);
                        this.G22.Add(obstacleGroup);
                        break;
                }
            }
            return obstacleGroup;
        }

        /// <summary>
        /// Linear search of the list chosen by type. It returns null when no group with this ID
        /// exists.
        /// </summary>
        private ObstacleGroup ExistsGroup(ObstacleGroupType type, int id)
        {
            switch (type)
            {
                case ObstacleGroupType.G11:
                    foreach (ObstacleGroup group in this.G11)
                    {
                        if (group.ID == id)
                        {
                            return group;
                        }
                    }
                    break;
                case ObstacleGroupType.G21:
                    foreach (ObstacleGroup group in this.G21)
                    {
                        if (group.ID == id)
                        {
                            return group;
                        }
                    }
                    break;
                case ObstacleGroupType.G22:
                    foreach (ObstacleGroup group in this.G22)
                    {
                        if (group.ID == id)
                        {
                            return group;
                        }
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// Places the player's pipe in the current cell and updates the player's lights from that
        /// cell.
        /// </summary>
        private void PlacePipe(PipeType type)
        {
            this.hpipes[this.nfield.X, this.nfield.Y] = new Pipe(type, this.grid[this.nfield.X, this.nfield.Y], false);
            Soundbox.Play("place", 1f, 0f, 0f);
            this.UpdateProgress(this.nfield, false);
        }

        /// <summary>
        /// Places a computer pipe at an explicit cell, flagged true for the computer, and updates
        /// the computer's lights.
        /// </summary>
        private void PlacePipe(PipeType type, Point field)
        {
            this.cpipes[field.X, field.Y] = new Pipe(type, this.grid[field.X, field.Y], true);
            Soundbox.Play("place", 1f, 0f, 0f);
            this.UpdateProgress(field, true);
        }

        /// <summary>
        /// Handles a direction from the player. A playable direction lays the layout's shape in the
        /// current cell and moves one cell that way. The reverse direction undoes the last pipe
        /// instead. The corner and obstacle checks look at the current cell, while the bounds check
        /// looks at the target.
        /// </summary>
        private void NextField(Direction direction)
        {
            Point target = this.nfield;
            switch (direction)
            {
                case Direction.Up:
                    target.Y--;
                    break;
                case Direction.Right:
                    target.X++;
                    break;
                case Direction.Down:
                    target.Y++;
                    break;
                case Direction.Left:
                    target.X--;
                    break;
            }
            // NotAllowed here means the pressed direction is the reverse of travel, which is the
            // undo gesture.
            if (this.layout[direction] != PipeType.NotAllowed)
            {
                // The target must lie inside columns 0 to 8 and rows 0 to 7. The current cell must
                // be free of obstacles and not one of the four corners. Any failure plays the
                // low-pitched sound and changes nothing.
                if (!this.obstacles[this.nfield.X, this.nfield.Y] && target.X >= 0 && target.X <= 8 && target.Y >= 0 && target.Y <= 7 && this.nfield != new Point(0, 0) && this.nfield != new Point(8, 0) && this.nfield != new Point(0, 7) && this.nfield != new Point(8, 7))
                {
                    // A cell that already holds a player pipe, for example when the path loops
                    // back, cannot be built on.
                    if (this.hpipes[this.nfield.X, this.nfield.Y] == null)
                    {
                        this.PlacePipe(this.layout[direction]);
                        this.pnfield = this.nfield;
                        this.nfield = target;
                        // Copied before UpdateLayout runs, so it holds the table in force when
                        // this pipe was chosen. Together with pnfield and ppdirection it forms the
                        // single undo snapshot.
                        this.playout = new Dictionary<Direction, PipeType>(this.layout);
                        // Up to Right, Right to Down, Down to Left and Left to Up are clockwise
                        // turns; the mirror pairs are counter-clockwise. UpdateLayout reads
                        // pdirection, so pdirection must still hold the old direction here. It is
                        // overwritten only after this block.
                        if (this.pdirection != direction)
                        {
                            if (this.pdirection == Direction.Up && direction == Direction.Right || this.pdirection == Direction.Right && direction == Direction.Down || this.pdirection == Direction.Down && direction == Direction.Left || this.pdirection == Direction.Left && direction == Direction.Up)
                            {
                                this.UpdateLayout(DirectionChange.Right);
                            }
                            else
                            {
                                if (this.pdirection == Direction.Up && direction == Direction.Left || this.pdirection == Direction.Left && direction == Direction.Down || this.pdirection == Direction.Down && direction == Direction.Right || this.pdirection == Direction.Right && direction == Direction.Up)
                                {
                                    this.UpdateLayout(DirectionChange.Left);
                                }
                            }
                        }
                        this.ppdirection = this.pdirection;
                        this.pdirection = direction;
                        // A fresh placement re-arms the single undo.
                        this.deletable = true;
                        Soundbox.Play("place", 1f, 0f, 0f);
                    }
                    else
                    {
                        Soundbox.Play("place", 1f, -1f, 0f);
                    }
                }
                else
                {
                    Soundbox.Play("place", 1f, -1f, 0f);
                }
            }
            else
            {
                // Undo restores the snapshot once. Clearing deletable means a second reverse press
                // does nothing until another pipe has been laid.
                if (this.deletable)
                {
                    this.UndoLastAction();
                    Soundbox.Play("place", 1f, 1f, 0f);
                    this.deletable = false;
                }
            }
        }

        /// <summary>
        /// Sets the lights from the straight-line distance between the cell's bottom-right corner
        /// and a fixed screen point for each side. The value falls by one light per 145 pixels of
        /// distance, and the cast truncates toward zero.
        /// </summary>
        private void UpdateProgress(Point cfield, bool iscomputer)
        {
            Vector2 position = this.grid[cfield.X, cfield.Y];
            if (iscomputer)
            {
                // The computer's lights start at 5. For example, a distance of 290 gives 5 -
                // (int)2.0 = 3.
                this.progress.Y = 5 - (int)(Tools.Distance2D(new Vector2(position.X + 68f, position.Y + 68f), new Vector2(776f, 127f)) / 725f * 5f);
            }
            else
            {
                // The player's lights start at 6. For example, a distance of 362.5 gives 6 -
                // (int)2.5 = 4. A distance of 870 or more gives 0 or less, and Draw then shows no
                // lights.
                this.progress.X = 6 - (int)(Tools.Distance2D(new Vector2(position.X + 68f, position.Y + 68f), new Vector2(242f, 116f)) / 725f * 5f);
            }
        }

        /// <summary>
        /// Formats ptime as minutes, seconds and milliseconds. Minutes and seconds are zero-padded
        /// to two digits and milliseconds to three. For example, 65016 ms becomes "01:05.016".
        /// </summary>
        private void UpdateTimeString()
        {
            // Minutes is the minutes part of the TimeSpan, 0 to 59, so whole hours do not appear
            // in the text.
            TimeSpan timeSpan = new TimeSpan(0, 0, 0, 0, this.ptime);
            if (timeSpan.Minutes < 10 && timeSpan.Seconds < 10)
            {
                this.strtime = string.Concat(new object[]
                {
                    "0",
                    timeSpan.Minutes,
                    ":0",
                    timeSpan.Seconds,
                    ".",
                    timeSpan.Milliseconds.ToString("000")
                });
            }
            else
            {
                if (timeSpan.Minutes < 10 && timeSpan.Seconds >= 10)
                {
                    this.strtime = string.Concat(new object[]
                    {
                        "0",
                        timeSpan.Minutes,
                        ":",
                        timeSpan.Seconds,
                        ".",
                        timeSpan.Milliseconds.ToString("000")
                    });
                }
                else
                {
                    if (timeSpan.Minutes >= 10 && timeSpan.Seconds < 10)
                    {
                        this.strtime = string.Concat(new object[]
                        {
                            timeSpan.Minutes,
                            ":0",
                            timeSpan.Seconds,
                            ".",
                            timeSpan.Milliseconds.ToString("000")
                        });
                    }
                    else
                    {
                        this.strtime = string.Concat(new object[]
                        {
                            timeSpan.Minutes,
                            ":",
                            timeSpan.Seconds,
                            ".",
                            timeSpan.Milliseconds.ToString("000")
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Fills the shape table for a pipe travelling in this direction and records it as
        /// pdirection. The layout dictionary must already exist; Show creates it.
        /// </summary>
        private void InitLayout(Direction direction)
        {
            switch (direction)
            {
                case Direction.Up:
                    this.layout[Direction.Up] = PipeType.Vertical;
                    this.layout[Direction.Down] = PipeType.NotAllowed;
                    // Moving up, pressing left gives B3 and pressing right gives B2. The corner
                    // checks in Update depend on these same bend codes.
                    this.layout[Direction.Left] = PipeType.B3;
                    this.layout[Direction.Right] = PipeType.B2;
                    break;
                case Direction.Right:
                    this.layout[Direction.Up] = PipeType.B4;
                    this.layout[Direction.Down] = PipeType.B3;
                    this.layout[Direction.Left] = PipeType.NotAllowed;
                    this.layout[Direction.Right] = PipeType.Horizontal;
                    break;
                case Direction.Down:
                    this.layout[Direction.Up] = PipeType.NotAllowed;
                    this.layout[Direction.Down] = PipeType.Vertical;
                    this.layout[Direction.Left] = PipeType.B4;
                    this.layout[Direction.Right] = PipeType.B5;
                    break;
                case Direction.Left:
                    this.layout[Direction.Up] = PipeType.B5;
                    this.layout[Direction.Down] = PipeType.B2;
                    this.layout[Direction.Left] = PipeType.Horizontal;
                    this.layout[Direction.Right] = PipeType.NotAllowed;
                    break;
            }
            this.pdirection = direction;
        }

        /// <summary>
        /// Builds the table for the new direction after a turn, starting from the old pdirection.
        /// The result equals InitLayout of the new direction: Right from Up gives the same entries
        /// as InitLayout(Direction.Right). This method does not change pdirection.
        /// </summary>
        private void UpdateLayout(DirectionChange change)
        {
            switch (change)
            {
                case DirectionChange.Left:
                    switch (this.pdirection)
                    {
                        case Direction.Up:
                            this.layout[Direction.Up] = PipeType.B5;
                            this.layout[Direction.Down] = PipeType.B2;
                            this.layout[Direction.Left] = PipeType.Horizontal;
                            this.layout[Direction.Right] = PipeType.NotAllowed;
                            break;
                        case Direction.Right:
                            this.layout[Direction.Up] = PipeType.Vertical;
                            this.layout[Direction.Down] = PipeType.NotAllowed;
                            this.layout[Direction.Left] = PipeType.B3;
                            this.layout[Direction.Right] = PipeType.B2;
                            break;
                        case Direction.Down:
                            this.layout[Direction.Up] = PipeType.B4;
                            this.layout[Direction.Down] = PipeType.B3;
                            this.layout[Direction.Left] = PipeType.NotAllowed;
                            this.layout[Direction.Right] = PipeType.Horizontal;
                            break;
                        case Direction.Left:
                            this.layout[Direction.Up] = PipeType.NotAllowed;
                            this.layout[Direction.Down] = PipeType.Vertical;
                            this.layout[Direction.Left] = PipeType.B4;
                            this.layout[Direction.Right] = PipeType.B5;
                            break;
                    }
                    break;
                case DirectionChange.Right:
                    switch (this.pdirection)
                    {
                        case Direction.Up:
                            this.layout[Direction.Up] = PipeType.B4;
                            this.layout[Direction.Down] = PipeType.B3;
                            this.layout[Direction.Left] = PipeType.NotAllowed;
                            this.layout[Direction.Right] = PipeType.Horizontal;
                            break;
                        case Direction.Right:
                            this.layout[Direction.Up] = PipeType.NotAllowed;
                            this.layout[Direction.Down] = PipeType.Vertical;
                            this.layout[Direction.Left] = PipeType.B4;
                            this.layout[Direction.Right] = PipeType.B5;
                            break;
                        case Direction.Down:
                            this.layout[Direction.Up] = PipeType.B5;
                            this.layout[Direction.Down] = PipeType.B2;
                            this.layout[Direction.Left] = PipeType.Horizontal;
                            this.layout[Direction.Right] = PipeType.NotAllowed;
                            break;
                        case Direction.Left:
                            this.layout[Direction.Up] = PipeType.Vertical;
                            this.layout[Direction.Down] = PipeType.NotAllowed;
                            this.layout[Direction.Left] = PipeType.B3;
                            this.layout[Direction.Right] = PipeType.B2;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns to the cell where the last pipe was laid, removes that pipe and restores the
        /// direction and shape table from before it. The layout is copied so later edits do not
        /// change playout.
        /// </summary>
        private void UndoLastAction()
        {
            this.nfield = this.pnfield;
            this.hpipes[this.nfield.X, this.nfield.Y] = null;
            this.pdirection = this.ppdirection;
            this.layout = new Dictionary<Direction, PipeType>(this.playout);
        }

        /// <summary>
        /// Public entry point. It stores the round's settings and callback, then resets and starts
        /// the round in Start state.
        /// </summary>
        public void Show(Difficulty difficulty, Player player, CallbackBool callback)
        {
            this.state = PipelineState.Start;
            this.difficulty = difficulty;
            this.player = player;
            this.callback = callback;
            this.Show();
        }

        /// <summary>
        /// Builds the grid before the level, because LoadLevel reads grid positions for obstacles.
        /// It then resets counters, the timer text and the animation and enables the component.
        /// </summary>
        private void Show()
        {
            this.InitGrid();
            this.InitGroups();
            this.InitPipes();
            this.InitLevel();
            this.progress = Point.Zero;
            // Solution steps are numbered from 1, so the computer begins with key 1.
            this.cpustep = 1;
            this.ptime = 0;
            this.UpdateTimeString();
            // Forces a full garbage collection after the level allocations, before play begins.
            GC.Collect();
            this.tanimation = 0;
            this.uanimation = Point.Zero;
            this.result = false;
            // An empty table until the first X or Y release calls InitLayout. Draw checks its
            // Count for this reason.
            this.layout = new Dictionary<Direction, PipeType>(4);
            this.player.Focus = this;
            base.Enabled = true;
            base.Visible = true;
            this.sfxmusic.Play(true, 1f, 0f, 0f);
        }

        /// <summary>
        /// Called by the blend when the fade ends. It switches the component off before passing the
        /// result to the caller.
        /// </summary>
        private void Hide()
        {
            base.Enabled = false;
            base.Visible = false;
            this.callback(this.result);
        }

        /// <summary>
        /// One computer move: the cell to fill and the pipe shape to lay there.
        /// </summary>
        private struct PipePart
        {
            public Point nfield;

            public PipeType type;

            /// <summary>
            /// The bool argument is ignored. It builds an empty part at (0,0) with the NotAllowed
            /// shape.
            /// </summary>
            public PipePart(bool dummy)
            {
                this.nfield = Point.Zero;
                this.type = PipeType.NotAllowed;
            }

            public PipePart(Point nfield, PipeType type)
            {
                this.nfield = nfield;
                this.type = type;
            }
        }
    }
}
