/*
 * Defines a contract for types that react to gamepad input, with one handler for each stick, stick
 * axis, trigger, directional pad and button, and every handler is given a Controller. The nine
 * analog handlers take their values by ref, so an implementation can change the caller's
 * variables. The ten buttons each have a _P handler and an _R handler. An implementing type must
 * define all 29 methods.
 */
namespace OI2
{
    public interface IControllable
    {
        /// <summary>
        /// This handler takes x and y together, while JoyLeftX and JoyLeftY each take a single
        /// axis.
        /// </summary>
        void JoyLeft(Controller controller, ref float x, ref float y);
        void JoyLeftX(Controller controller, ref float input);
        void JoyLeftY(Controller controller, ref float input);
        void JoyRight(Controller controller, ref float x, ref float y);
        void JoyRightX(Controller controller, ref float input);
        void JoyRightY(Controller controller, ref float input);
        void TriggerLeft(Controller controller, ref float input);
        void TriggerRight(Controller controller, ref float input);
        void DPad(Controller controller, ref float x, ref float y);
        void RB_P(Controller controller);
        void RB_R(Controller controller);
        void LB_P(Controller controller);
        void LB_R(Controller controller);
        void A_P(Controller controller);
        void A_R(Controller controller);
        void B_P(Controller controller);
        void B_R(Controller controller);
        void X_P(Controller controller);
        void X_R(Controller controller);
        void Y_P(Controller controller);
        void Y_R(Controller controller);
        void LSTICK_P(Controller controller);
        void LSTICK_R(Controller controller);
        void RSTICK_P(Controller controller);
        void RSTICK_R(Controller controller);
        void BACK_P(Controller controller);
        void BACK_R(Controller controller);
        void START_P(Controller controller);
        void START_R(Controller controller);
    }
}
