/*
 * Turns per-frame game pad input into calls on whichever IControllable currently has focus, and
 * runs timed vibration. Subclasses fill ax and bt2 in Poll and drive the motors in SetVibration.
 * The constructor adds each controller to the game's components, so Update runs every frame.
 * Update copies last frame's buttons into bt1, polls, then dispatches axis and button callbacks.
 * Each instance takes its id from a shared static counter.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace OI2 {
    public abstract class Controller : GameComponent {
        /// <summary>
        /// Taken from cid at construction: the first controller gets 0, the next 1, and so on.
        /// HasSameID compares only this value.
        /// </summary>
        protected int id;
        protected static int cid;
        /// <summary>
        /// Eight values written by Poll and dispatched by Update in this order: left stick X and Y,
        /// right stick X and Y, left and right trigger, D-pad X and Y.
        /// </summary>
        protected float[] ax = new float[8];
        /// <summary>
        /// Button states from the previous Update. Update copies bt2 into it before polling so it
        /// can detect releases.
        /// </summary>
        protected bool[] bt1 = new bool[15];
        /// <summary>
        /// Button states from the current Poll; Update reads slots 0 to 9.
        /// </summary>
        protected bool[] bt2 = new bool[15];
        protected PlayerIndex index;
        protected IControllable focus;
        protected ButtonState bstate;
        public bool isjoystick; //true for xinput controllers, false for computer systems
        protected bool vibrate;
        /// <summary>
        /// duration is the milliseconds of vibration left, kept as a float and counted down in
        /// Update.
        /// </summary>
        protected float magnitude, duration;
        protected bool issignedin, wasconnected;
        public abstract bool HasForceFeedback { get; }
        public abstract bool IsConnected { get; }
        public abstract bool WasConnected { get; set; }
        public Controller(PlayerIndex index) : base(OI2.Game) {
            id = cid;
            cid++;
            this.index = index;
            OI2.Game.Components.Add(this);
        }
        /// <summary>
        /// Returns false when either argument is null, including when both are.
        /// </summary>
        public static bool HasSameID(Controller c1, Controller c2) {
            if (c1 == null || c2 == null) return false;
            return (c1.id == c2.id);
        }
        public IControllable Focus {
            get { return focus; }
            set { focus = value; }
        }
        /// <summary>
        /// To be ovewritten by children.
        /// </summary>
        protected virtual void Poll() { }
        /// <summary>
        /// Only records the request; Update applies magnitude to both motors until duration
        /// milliseconds of game time have passed. A new call replaces any vibration still running.
        /// </summary>
        public void Vibrate(float magnitude, int duration) {
            this.duration = duration;
            this.magnitude = magnitude;
            vibrate = true;
        }
        protected virtual void SetVibration(float left, float right) { }
        public override void Update(GameTime time) {
            if (!Blender.Blending) {
                // Saving last frame's state before Poll overwrites bt2 is what lets the release
                // checks below compare old and new.
                for (int i = 0; i < bt1.Length; i++) {
                    bt1[i] = bt2[i];
                }
                Poll();
                if (this.focus != null) {
                    #region Controller
                    //JoySticks
                    if (ax[0] != 0 || ax[1] != 0) { focus.JoyLeft(this, ref ax[0], ref ax[1]); }
                    // JoyLeft above gets the values by ref, so if it sets ax[0] to zero, this
                    // per-axis call is skipped for the frame; the same holds for the other
                    // combined calls.
                    if (ax[0] != 0) { focus.JoyLeftX(this, ref ax[0]); }
                    if (ax[1] != 0) { focus.JoyLeftY(this, ref ax[1]); }
                    if (ax[2] != 0 || ax[3] != 0) { focus.JoyRight(this, ref ax[2], ref ax[3]); }
                    if (ax[2] != 0) { focus.JoyRightX(this, ref ax[2]); }
                    if (ax[3] != 0) { focus.JoyRightY(this, ref ax[3]); }
                    //Triggers
                    if (ax[4] != 0) { focus.TriggerLeft(this, ref ax[4]); }
                    if (ax[5] != 0) { focus.TriggerRight(this, ref ax[5]); }
                    //DPad
                    if (ax[6] != 0 || ax[7] != 0) { focus.DPad(this, ref ax[6], ref ax[7]); }

                    //Buttons
                    if (bt2[0]) { focus.A_P(this); }
                    // A_P above, like every press callback, fires on each frame the button is
                    // held, not only the first. A release callback fires once, on the frame where
                    // bt1 says pressed and bt2 says not.
                    if (bt1[0] && !bt2[0]) { bt1[0] = false; focus.A_R(this); }
                    if (bt2[1]) { focus.B_P(this); }
                    if (bt1[1] && !bt2[1]) { bt1[1] = false; focus.B_R(this); }
                    if (bt2[2]) { focus.X_P(this); }
                    if (bt1[2] && !bt2[2]) { bt1[2] = false; focus.X_R(this); }
                    if (bt2[3]) { focus.Y_P(this); }
                    if (bt1[3] && !bt2[3]) { bt1[3] = false; focus.Y_R(this); }
                    if (bt2[4]) { focus.LB_P(this); }
                    if (bt1[4] && !bt2[4]) { bt1[4] = false; focus.LB_R(this); }
                    if (bt2[5]) { focus.RB_P(this); }
                    if (bt1[5] && !bt2[5]) { bt1[5] = false; focus.RB_R(this); }
                    if (bt2[6]) { focus.LSTICK_P(this); }
                    if (bt1[6] && !bt2[6]) { bt1[6] = false; focus.LSTICK_R(this); }
                    if (bt2[7]) { focus.RSTICK_P(this); }
                    if (bt1[7] && !bt2[7]) { bt1[7] = false; focus.RSTICK_R(this); }
                    if (bt2[8]) { focus.BACK_P(this); }
                    if (bt1[8] && !bt2[8]) { bt1[8] = false; focus.BACK_R(this); }
                    if (bt2[9]) { focus.START_P(this); }
                    if (bt1[9] && !bt2[9]) { bt1[9] = false; focus.START_R(this); }
                    #endregion
                }
            }
            // Runs even while blending, so a vibration already started still counts down and
            // stops.
            if (vibrate) {
                if (duration > 0) {
                    // Milliseconds is only the millisecond component of the elapsed TimeSpan. With
                    // Vibrate(0.5f, 100) and 16 ms frames, duration goes 100, 84, 68, 52, 36, 20,
                    // 4, -12: seven updates vibrate and the eighth turns the motors off.
                    duration -= time.ElapsedGameTime.Milliseconds;
                    SetVibration(magnitude, magnitude);
                } else {
                    SetVibration(0, 0);
                    vibrate = false;
                }
            }
        }
        public PlayerIndex Index { get { return index; } }
        public bool IsSignedIn {
            get {
                // The getter scans the signed-in gamers for one at this controller's index; the
                // setter only stores issignedin, which this getter does not read.
                foreach (SignedInGamer g in Gamer.SignedInGamers) {
                    if (g != null && g.PlayerIndex == index) return true;
                }
                return false;
            }
            set { this.issignedin = value; }
        }
    }
}
