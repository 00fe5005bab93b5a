/*
 * Runs a two-option choice screen inside a player's office. The left stick or d-pad flips the
 * highlight between a detonator and a ticket, A release confirms and B release closes. The
 * component adds itself to the game hidden and disabled. Show(Callback) stores a return callback,
 * takes the player's focus and makes it visible, and Hide later invokes that callback. Confirming
 * first calls player.AddDay(), and a true result leads to a month-over message instead of the
 * chosen action. Each accepted input sets a lock on OI2.Time that Update clears after 8 ticks, so
 * held input repeats slowly.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace OI2
{
    public class Briefcase : DrawableGameComponent, IControllable
    {
        //general
        private SpriteBatch batch;
        private Texture2D gfxbriefcase;
        /// <summary>
        /// Highlight overlays: index 0 is drawn for Detonator and index 1 for Ticket.
        /// </summary>
        private Texture2D[] gfxselection;

        //objects
        private Player player;
        /// <summary>
        /// Set by Show(Callback) and invoked by Hide; the parameterless Show and ShowExt reuse it,
        /// so it has to be set before the first Hide.
        /// </summary>
        private Callback callback;
        /// <summary>
        /// Current selection, flipped by JoyLeftX and DPad and read by Draw, A_R and
        /// SetActionString; only the constructor resets it, so it persists between openings.
        /// </summary>
        private BriefcaseState state;

        //misc
        private int tlocked;
        /// <summary>
        /// While true, stick, d-pad and A inputs are ignored; Lock records tlocked from OI2.Time
        /// and Update clears this flag.
        /// </summary>
        private bool locked;

        /// <summary>
        /// Adding itself to Components makes XNA call LoadContent, Update and Draw for it, but with
        /// Enabled and Visible false those calls are skipped until Show. DrawOrder 1 puts it after
        /// components left at the default 0.
        /// </summary>
        public Briefcase(Player player) : base(OI2.Game)
        {
            this.player = player;

            //init component
            this.Visible = false;
            this.Enabled = false;
            this.state = BriefcaseState.Detonator;
            this.DrawOrder = 1;
            OI2.Game.Components.Add(this);
        }

        protected override void LoadContent()
        {
            //batch
            batch = new SpriteBatch(this.GraphicsDevice);

            //load images
            gfxbriefcase = OI2.Game.Content.Load<Texture2D>("images/office/briefcase/briefcase");
            gfxselection = new Texture2D[2];
            gfxselection[0] = OI2.Game.Content.Load<Texture2D>("images/office/briefcase/cselection1");
            gfxselection[1] = OI2.Game.Content.Load<Texture2D>("images/office/briefcase/cselection2");
        }

        public override void Draw(GameTime time)
        {
            //draw briefcase
            batch.Begin(SpriteSortMode.Immediate,BlendState.NonPremultiplied,SamplerState.LinearClamp,DepthStencilState.Default,RasterizerState.CullNone,null,Matrix.CreateScale(1.0f));
            batch.Draw(gfxbriefcase, new Vector2(491, 214), Color.White);
            switch(state)
            {
                case BriefcaseState.Detonator:
                    batch.Draw(gfxselection[0],new Vector2(548,321),Color.White);
                    break;
                case BriefcaseState.Ticket:
                    batch.Draw(gfxselection[1],new Vector2(667,331),Color.White);
                    break;
            }
            batch.End();
            
            //super
            base.Draw(time);
        }

        /// <summary>
        /// Example: a lock at tick 100 blocks input through tick 108, and at 109 the difference is
        /// 9, so input reopens. XNA only updates enabled components, so the lock is lifted only
        /// while the screen is showing.
        /// </summary>
        public override void Update(GameTime time)
        {
            //unlock
            if(OI2.Time - tlocked > 8)
            {
                Unlock();
            }
            
            //super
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

        public void JoyLeftX(Controller controller, ref float input)
        {
            // Any deflection past DEAD_ZONE (0.2) in either direction flips the selection, since
            // there are only two choices; the lock turns a held stick into one flip every 9 ticks.
            if(!locked && Math.Abs(input) > Globals.DEAD_ZONE)
            {
                if(state == BriefcaseState.Detonator)
                {
                    state = BriefcaseState.Ticket;
                }
                else
                {
                    state = BriefcaseState.Detonator;
                }
                SetActionString();
                Soundbox.Play("place",1.0f,0,0);
                Lock();
            }
        }

        public void DPad(Controller controller,ref float x,ref float y)
        {
            // Only a horizontal value of exactly 1 or -1 counts, so presses with no horizontal
            // part change nothing.
            if(!locked && Math.Abs(x) == 1.0f)
            {
                if(state == BriefcaseState.Detonator)
                {
                    state = BriefcaseState.Ticket;
                }
                else
                {
                    state = BriefcaseState.Detonator;
                }
                SetActionString();
                Soundbox.Play("place",1.0f,0,0);
                Lock();
            }
        }

        /// <summary>
        /// Both choices call player.AddDay() first. Only a false result lets the chosen action run,
        /// and true shows the month-over message. The lock is set in every branch, so a quick
        /// second A release is ignored.
        /// </summary>
        public void A_R(Controller controller)
        {
            if(!locked)
            {
                switch(state)
                {
                    case BriefcaseState.Ticket:
                        if(!player.AddDay())
                        {
                            if(player.OpenBurningOilfields.Count > 0)
                            {
                                // The Count check guards ShowExtinguish, which reads
                                // OpenBurningOilfields[0].
                                OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness,ShowExtinguish,null,Globals.BLEND_FACTOR_MEDIUM);
                            }
                            else
                            {
                                Messaging.ShowSingle(IconLeft.Attention,IconRight.Company,"THERE IS NO","BURNING OILFIELD.","","OKAY",null,player,this);
                            }
                            // Unlike the detonator branch, this click plays whether or not a
                            // burning field exists.
                            Soundbox.Play("place",1.0f,0,0);
                        }
                        else
                        {
                            ShowMonthOverMessage();
                        }
                        Lock();
                        break;
                    case BriefcaseState.Detonator:
                        if(!player.AddDay())
                        {
                            if(player.OpenBurningOilfields.Count > 0)
                            {
                                // The parameterless Show is the return callback, so the briefcase
                                // reopens after the contract with its stored callback still in
                                // place.
                                player.ExtinguishContract.Show(player.OpenBurningOilfields[0],Show);
                                Soundbox.Play("place",1.0f,0,0);
                            }
                            else
                            {
                                Messaging.ShowSingle(IconLeft.Attention,IconRight.Company,"THERE IS NO","BURNING OILFIELD.","","OKAY",null,player,this);
                            }
                        }
                        else
                        {
                            ShowMonthOverMessage();
                        }
                        Lock();
                        break;
                }
            }
        }

        /// <summary>
        /// Not checked against locked, so B closes the screen at any time and runs the caller's
        /// callback.
        /// </summary>
        public void B_R(Controller controller)
        {
            Hide();
        }

        /// <summary>
        /// This handler and the ones after it are empty, so those inputs do nothing here.
        /// </summary>
        public void JoyLeft(Controller controller,ref float x,ref float y)
        {
        }

        public void JoyLeftY(Controller controller,ref float input)
        {
        }

        public void JoyRight(Controller controller,ref float x,ref float y)
        {
        }

        public void JoyRightX(Controller controller,ref float input)
        {
        }

        public void JoyRightY(Controller controller,ref float input)
        {
        }

        public void TriggerLeft(Controller controller,ref float input)
        {
        }

        public void TriggerRight(Controller controller,ref float input)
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

        public void BACK_P(Controller controller)
        {
        }

        public void BACK_R(Controller controller)
        {
        }

        public void START_P(Controller controller)
        {
        }

        public void START_R(Controller controller)
        {
        }

        /// <summary>
        /// Hides the office and briefcase without running the callback, then starts the airplane
        /// sequence on the first burning oilfield, with ShowExt as its return. Difficulty follows
        /// OI2.Year: 0 is Easy, 1 is Medium, 2 and 3 are Hard, and any other year is Impossible.
        /// For example, twelve rounds of OI2.NewRound raise Year to 1, which gives Medium.
        /// </summary>
        public void ShowExtinguish()
        {
            HideExt();
            switch(OI2.Year)
            {
                case 0:
                    Player.Airplane.Show(Difficulty.Easy,player,player.OpenBurningOilfields[0],ShowExt);
                    break;
                case 1:
                    Player.Airplane.Show(Difficulty.Medium,player,player.OpenBurningOilfields[0],ShowExt);
                    break;
                case 2:
                    Player.Airplane.Show(Difficulty.Hard,player,player.OpenBurningOilfields[0],ShowExt);
                    break;
                case 3:
                    Player.Airplane.Show(Difficulty.Hard,player,player.OpenBurningOilfields[0],ShowExt);
                    break;
                default:
                    Player.Airplane.Show(Difficulty.Impossible,player,player.OpenBurningOilfields[0],ShowExt);
                    break;
            }
        }

        private void ShowExtinguishContract()
        {
            player.ExtinguishContract.Show(player.OpenBurningOilfields[0],Show);
        }

        /// <summary>
        /// Keeps the office's action label in step with the highlight; it is called after every
        /// flip and on every show.
        /// </summary>
        private void SetActionString()
        {
            switch(state)
            {
                case BriefcaseState.Detonator:
                    player.Office.SetActionString("HIRE SPECIALIST");
                    break;
                case BriefcaseState.Ticket:
                    player.Office.SetActionString("EXTINGUISH YOURSELF");
                    break;
            }
        }

        public void Show(Callback callback)
        {
            this.callback = callback;
            Show();
        }

        private void Show()
        {
            SetActionString();
            player.Focus = this;
            this.Enabled = true;
            this.Visible = true;
            Soundbox.Play("fade_in",1.0f,0,0);
        }

        /// <summary>
        /// The callback runs last, after the component is disabled and hidden, so the caller
        /// resumes with this screen already gone.
        /// </summary>
        private void Hide()
        {
            this.Enabled = false;
            this.Visible = false;
            Soundbox.Play("fade_out",1.0f,0,0);
            callback.Invoke();
        }

        /// <summary>
        /// Return point from the airplane: restores the office and this screen that HideExt hid and
        /// takes focus again, without the fade sound Show plays.
        /// </summary>
        private void ShowExt()
        {
            player.Office.Show();
            SetActionString();
            player.Focus = this;
            this.Enabled = true;
            this.Visible = true;
        }

        /// <summary>
        /// Unlike Hide, this also hides the office and skips the callback, so the caller is not
        /// resumed while the airplane runs.
        /// </summary>
        private void HideExt()
        {
            player.Office.Hide();
            this.Enabled = false;
            this.Visible = false;
        }

        private void ShowMonthOverMessage()
        {
            Messaging.ShowSingle(IconLeft.Stop,IconRight.Company,"THE MONTH","IS OVER.","","OKAY",MonthOverResult,player,this);
        }

        /// <summary>
        /// Hide first returns control to the caller through the callback, then the office is shown
        /// again and the month is finished.
        /// </summary>
        private void MonthOverResult()
        {
            Hide();
            player.Office.Show();
            player.FinishMonth();
        }
    }
}
