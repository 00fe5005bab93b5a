/*
 * Reads an XNA game pad at a fixed player index into the axis and button arrays that the base
 * class dispatches, and forwards vibration and capability queries to GamePad. Poll maps the
 * sticks, triggers, D-pad and ten buttons into ax and bt2 each time the base Update runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace OI2 {
    public class ControllerX : Controller {
        public ControllerX(PlayerIndex index) : base(index) {
            isjoystick = true;
            // Starts as true; only the WasConnected setter changes it.
            wasconnected = true;
        }
        protected override sealed void Poll() {
            #region Controller
            ax[0] = GamePad.GetState(index).ThumbSticks.Left.X;
            // Stick values run from -1 to 1 with up positive. The Y axes are negated so that up
            // becomes negative, matching the D-pad, where Up gives -1.
            ax[1] = -GamePad.GetState(index).ThumbSticks.Left.Y;
            ax[2] = GamePad.GetState(index).ThumbSticks.Right.X;
            ax[3] = -GamePad.GetState(index).ThumbSticks.Right.Y;
            // Trigger values run from 0 to 1.
            ax[4] = GamePad.GetState(index).Triggers.Left;
            ax[5] = GamePad.GetState(index).Triggers.Right;
            // Diagonals are checked first and give 0.75 on both axes, so Left+Up yields (-0.75,
            // -0.75) and Right+Down yields (0.75, 0.75). A press of three directions takes the
            // first diagonal listed that matches.
            if (GamePad.GetState(index).DPad.Left == ButtonState.Pressed && GamePad.GetState(index).DPad.Up == ButtonState.Pressed) { ax[6] = -0.75f; ax[7] = -0.75f; } else
                if (GamePad.GetState(index).DPad.Right == ButtonState.Pressed && GamePad.GetState(index).DPad.Up == ButtonState.Pressed) { ax[6] = 0.75f; ax[7] = -0.75f; } else
                    if (GamePad.GetState(index).DPad.Left == ButtonState.Pressed && GamePad.GetState(index).DPad.Down == ButtonState.Pressed) { ax[6] = -0.75f; ax[7] = 0.75f; } else
                        if (GamePad.GetState(index).DPad.Right == ButtonState.Pressed && GamePad.GetState(index).DPad.Down == ButtonState.Pressed) { ax[6] = 0.75f; ax[7] = 0.75f; } else {
                            // With no diagonal, each axis is set on its own. Left wins over Right
                            // and Up over Down when both are held, and no press gives 0.
                            if (GamePad.GetState(index).DPad.Left == ButtonState.Pressed) ax[6] = -1; else
                                if (GamePad.GetState(index).DPad.Right == ButtonState.Pressed) ax[6] = 1; else
                                ax[6] = 0;
                            if (GamePad.GetState(index).DPad.Up == ButtonState.Pressed) ax[7] = -1; else
                                if (GamePad.GetState(index).DPad.Down == ButtonState.Pressed) ax[7] = 1; else
                                ax[7] = 0;
                        }
            // Slot order here fixes which callbacks fire in the base Update: 0 A, 1 B, 2 X, 3 Y, 4
            // and 5 the shoulders, 6 and 7 the stick clicks, 8 Back, 9 Start.
            bt2[0] = GamePad.GetState(index).Buttons.A == ButtonState.Pressed;
            bt2[1] = GamePad.GetState(index).Buttons.B == ButtonState.Pressed;
            bt2[2] = GamePad.GetState(index).Buttons.X == ButtonState.Pressed;
            bt2[3] = GamePad.GetState(index).Buttons.Y == ButtonState.Pressed;
            bt2[4] = GamePad.GetState(index).Buttons.LeftShoulder == ButtonState.Pressed;
            bt2[5] = GamePad.GetState(index).Buttons.RightShoulder == ButtonState.Pressed;
            bt2[6] = GamePad.GetState(index).Buttons.LeftStick == ButtonState.Pressed;
            bt2[7] = GamePad.GetState(index).Buttons.RightStick == ButtonState.Pressed;
            bt2[8] = GamePad.GetState(index).Buttons.Back == ButtonState.Pressed;
            bt2[9] = GamePad.GetState(index).Buttons.Start == ButtonState.Pressed;
            #endregion
        }
        protected override sealed void SetVibration(float left, float right) {
            GamePad.SetVibration(index, left, right);
        }
        public GamePadCapabilities Capabilities { get { return GamePad.GetCapabilities(index); } }
        /// <summary>
        /// True if the pad reports either vibration motor; the capabilities are queried again on
        /// every read.
        /// </summary>
        public override sealed bool HasForceFeedback {
            get {
                GamePadCapabilities c = GamePad.GetCapabilities(index);
                return (c.HasLeftVibrationMotor || c.HasRightVibrationMotor);
            }
        }
        /// <summary>
        /// Reads the live connection state. WasConnected below is a separate stored flag that this
        /// class never updates from it.
        /// </summary>
        public override sealed bool IsConnected {
            get { return GamePad.GetState(index).IsConnected; }
        }
        public override sealed bool WasConnected {
            get { return wasconnected; }
            set { wasconnected = value; }
        }
    }
}
