/*
 * Shows one modal message box at a time over the game and reports the answer through a callback.
 * All state is static and shared by one lazily created singleton component. A Show method fills in
 * the texts, icons, style and callback, then enables and shows the component. It then either gives
 * a locked player's focus to the component or snapshots all four gamepads. Input reaches the
 * IControllable handlers from that player's controller, or from Update, which polls the four pads
 * when no player is locked; the stick and D-pad move the highlight, pressing A marks a choice and
 * releasing A closes the box. On close, A_R hides the component, returns focus to the parent for a
 * locked player and calls the callback that matches the style, while Draw renders the box, icons,
 * text and buttons for the current style each frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace OI2
{
    // Manages including message dialogs in the game
    public class Messaging : DrawableGameComponent, IControllable
    {
        // Singleton
        static Messaging messaging;                         // Singleton
        // Objects
        static SpriteBatch batch;                           // The main spritebatch object
        // Message style
        enum MessageStyle { Single, Double, Triple, Result };   // Four styles of message
        // Variables
        static IconLeft iconleft;                           // The left icon of the message
        /// <summary>
        /// Selects a cell of gfxicons1 offset by one, so enum value 1 maps to the first 87-pixel
        /// cell; when it is IconRight.Company and a player is locked, Draw uses that player's own
        /// gfxcompany texture instead.
        /// </summary>
        static IconRight iconright;                         // The right icon of the message
        /// <summary>
        /// Decides both which input rules apply in the control handlers and which layout Draw uses;
        /// each Show method sets it before enabling the component.
        /// </summary>
        static MessageStyle style;                          // The current message style
        /// <summary>
        /// Gets the player's focus back in A_R, and only when a player was locked; with no player
        /// it is stored but not used here.
        /// </summary>
        static IControllable parent;                        // The object to pass the controls back to when finished
        // Gamepad stuff
        static GamePadState[] pstate;                       // The current gamepad states
        /// <summary>
        /// When non-null, input arrives through this component as the player's focus; when null,
        /// Update polls all four gamepads itself and calls the handlers with a null controller.
        /// </summary>
        static Player player;                               // Locked player
        /// <summary>
        /// Set by Update to the pad whose A button was pressed or released, then handed to
        /// plcallback so the caller learns which controller answered.
        /// </summary>
        static PlayerIndex cindex;                          // Controller index
        // Callbacks
        static Callback scallback;                          // Single, Result
        /// <summary>
        /// Receives cselection, which is 0 or 1 for Double and 0 to 2 for Triple; A_R tries it
        /// before plcallback.
        /// </summary>
        static CallbackInt dcallback;                       // Double Triple
        /// <summary>
        /// Set only by the ShowDouble overload that takes no player; it receives both the chosen
        /// option and the pad index.
        /// </summary>
        static CallbackPlayerIndex plcallback;              // Double Triple
        // Gfx
        static Texture2D gfxbox1;                           // The gfx for the message box
        static Texture2D gfxbox2;                           // The gfx for the message box
        static Texture2D gfxbox3;                           // The gfx for the message box
        static Texture2D gfxbox4;                           // The gfx for the message box
        static Texture2D gfxoption;                         // The gfx for the option buttons
        /// <summary>
        /// Strip of 87x87 right-side icons, indexed by iconright minus one.
        /// </summary>
        static Texture2D gfxicons1;                         // The gfx for the icons
        /// <summary>
        /// Strip of 87x87 left-side icons, indexed directly by iconleft with no offset.
        /// </summary>
        static Texture2D gfxicons2;                         // The gfx for the icons
        // Font
        static SpriteFont font;                             // The font of the messages
        // Strings
        static string msg1;                                 // Message line 1
        static string msg2;                                 // Message line 2
        static string msg3;                                 // Message line 3
        /// <summary>
        /// In the Result style msg3 to msg5 form the left column and msg6 to msg8 the right column;
        /// when msg5 and msg8 are both empty Draw shows two rows instead of three.
        /// </summary>
        static string msg4;
        static string msg5;
        static string msg6;
        static string msg7;
        static string msg8;
        static string opt1;                                 // Option 1 text
        static string opt2;                                 // Option 2 text
        static string opt3;                                 // Option 3 text
        /// <summary>
        /// Set by A_P for the chosen option and cleared in A_R; while any is set, further
        /// navigation and presses are ignored and Draw shows that button in its pressed state.
        /// </summary>
        static bool opt1p;                                  // Pressed
        static bool opt2p;                                  // Pressed
        static bool opt3p;                                  // Pressed
        /// <summary>
        /// Index of the highlighted option, reset to 0 by Init whenever a new dialog opens; it
        /// stays 0 for Single and Result, which have one button.
        /// </summary>
        static int cselection;                              // The current selection
        /// <summary>
        /// Value of OI2.Time at the last Lock; Update clears the lock once more than 8 units of
        /// OI2.Time have passed.
        /// </summary>
        static int tlocked;                                 // The time of locking
        /// <summary>
        /// Debounce flag set after every selection move or press, so a stick or D-pad held down
        /// advances the cursor once per lock period instead of once per update.
        /// </summary>
        static bool locked;                                 // Is it locked
        /// <summary>
        /// Counted down once per Update; ShowSingleWait sets 90 so all input is ignored for the
        /// first 90 updates, the other Show methods set 0.
        /// </summary>
        static int wait;                                    // Frames to wait before input is accepted
        // Private stuff
        private Messaging() : base(OI2.Game)
        {
            // Properties
            Enabled = false;
            // Starting disabled and hidden keeps Update and Draw from running until a Show method
            // turns both flags on.
            Visible = false;
            // Font
            font = Fonts.GetFont(18);
            // A high DrawOrder makes the game draw this component after ones with lower values, so
            // the box appears on top; adding it to Game.Components is what lets the game call
            // LoadContent, Update and Draw on it.
            DrawOrder = 100;
            // Components
            OI2.Game.Components.Add(this);
        }
        /// <summary>
        /// Creates the singleton on the first Show call. While a dialog is open it returns at once,
        /// so the open dialog's selection and pad snapshots are left alone; otherwise it resets the
        /// selection to option 0 and allocates a fresh four-entry snapshot array.
        /// </summary>
        private static void Init()
        {
            if (messaging == null) messaging = new Messaging();
            if (messaging.Enabled) return;
            cselection = 0;
            // Gamepads
            pstate = new GamePadState[4];
        }
        /// <summary>
        /// Loads the gfx for a message display.
        /// </summary>
        protected override void LoadContent()
        {
            // The textures and batch are static, so every dialog shown by the singleton shares
            // them.
            batch = new SpriteBatch(GraphicsDevice);
            // Gfx
            gfxbox1 = OI2.Game.Content.Load<Texture2D>("images/messaging/message_single");
            gfxbox2 = OI2.Game.Content.Load<Texture2D>("images/messaging/message_double");
            gfxbox3 = OI2.Game.Content.Load<Texture2D>("images/messaging/message_triple");
            gfxbox4 = OI2.Game.Content.Load<Texture2D>("images/messaging/message_result");
            gfxoption = OI2.Game.Content.Load<Texture2D>("images/messaging/message_option");
            gfxicons1 = OI2.Game.Content.Load<Texture2D>("images/messaging/icons1");
            gfxicons2 = OI2.Game.Content.Load<Texture2D>("images/messaging/icons2");
        }
        /// <summary>
        /// Shows a message displaybox with the given icons, three lines of descriptive text and an acknowledgement option.
        /// Player is locked as well.
        /// </summary>
        /// <param name="piconleft">The icon on the left side.</param>
        /// <param name="piconright">The icon on the right side</param>
        /// <param name="pmsg1">The first line.</param>
        /// <param name="pmsg2">The second line.</param>
        /// <param name="pmsg3">The third line.</param>
        /// <param name="option">The text of the acknowledgement button.</param>
        /// <param name="pcallback">The callback.</param>
        /// <param name="pplayer">The player that is to be locked. If null all gamepads are polled.</param>
        /// <param name="pparent">The parent of the messagebox. This component is enabled when the box disapears.</param>
        /// <returns></returns>
        public static bool ShowSingle(IconLeft piconleft, IconRight piconright, string pmsg1, string pmsg2, string pmsg3, string option, Callback pcallback, Player pplayer, IControllable pparent)
        {
            // Every Show method follows this pattern: if a dialog is already visible it returns
            // false and changes nothing, otherwise it stores the content, enables and shows the
            // component and returns true.
            Init();
            if (messaging.Enabled == false)
            {
                // A wait of zero accepts input on the very first update after the box opens.
                wait = 0;
                iconleft = piconleft;
                iconright = piconright;
                style = MessageStyle.Single;
                msg1 = pmsg1; msg2 = pmsg2; msg3 = pmsg3;
                opt1 = option;
                scallback = pcallback;
                // Clearing plcallback here and in the other Show methods stops a callback left
                // from an earlier dialog from being called for this one.
                plcallback = null;
                // A locked player gets this component as focus so their controls reach the
                // handlers; with no player the current pad states are snapshotted so Update's
                // first release check compares against the states at opening.
                player = pplayer;
                parent = pparent;
                // Enable
                messaging.Enabled = true;
                messaging.Visible = true;
                // Player focus
                if (player != null) player.Focus = messaging;
                else InitGamePadState();
                Soundbox.Play("message", 0.5f, 0, 0);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Differs from ShowSingle only in the 90-update wait, which delays the moment any
        /// navigation or A_R is accepted after the box appears.
        /// </summary>
        public static bool ShowSingleWait(IconLeft piconleft, IconRight piconright, string pmsg1, string pmsg2, string pmsg3, string option, Callback pcallback, Player pplayer, IControllable pparent)
        {
            Init();
            if (messaging.Enabled == false)
            {
                wait = 90;
                iconleft = piconleft;
                iconright = piconright;
                style = MessageStyle.Single;
                msg1 = pmsg1; msg2 = pmsg2; msg3 = pmsg3;
                opt1 = option;
                scallback = pcallback;
                plcallback = null;
                player = pplayer;
                parent = pparent;
                // Enable
                messaging.Enabled = true;
                messaging.Visible = true;
                // Player focus
                if (player != null) player.Focus = messaging;
                else InitGamePadState();
                Soundbox.Play("message", 0.5f, 0, 0);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Result layout: pmsg1 and pmsg2 become centered header lines, the a-strings a
        /// left-aligned column and the b-strings a right-aligned column; closing uses scallback, as
        /// Single does.
        /// </summary>
        public static bool ShowResult(IconLeft piconleft, IconRight piconright, string pmsg1, string pmsg2,
            string pmsgr1a, string pmsgr2a, string pmsgr3a, string pmsgr1b, string pmsgr2b, string pmsgr3b,
            string option, Callback pcallback,
            Player pplayer, IControllable pparent)
        {
            Init();
            if (messaging.Enabled == false)
            {
                wait = 0;
                iconleft = piconleft;
                iconright = piconright;
                style = MessageStyle.Result;
                msg1 = pmsg1; msg2 = pmsg2; 
                // Row n of the left column and row n of the right column are drawn at the same
                // height, so each a-string pairs with the b-string of the same number.
                msg3 = pmsgr1a; msg4 = pmsgr2a; msg5 = pmsgr3a;
                msg6 = pmsgr1b; msg7 = pmsgr2b; msg8 = pmsgr3b;
                opt1 = option;
                scallback = pcallback;
                plcallback = null;
                player = pplayer;
                parent = pparent;
                // Enable
                messaging.Enabled = true;
                messaging.Visible = true;
                // Player focus
                if (player != null) player.Focus = messaging;
                else InitGamePadState();
                Soundbox.Play("message", 0.5f, 0, 0);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Shows a message displaybox with the given icons, three lines of descriptive text and a double conditioned locked option.
        /// Player is locked as well.
        /// 
        /// This time the callback is of type CallbackInt!
        /// CallbackInt(0) An integer indicating which option was made.
        /// </summary>
        /// <param name="piconleft">The icon on the left side.</param>
        /// <param name="piconright">The icon on the right side</param>
        /// <param name="pmsg1">The first line.</param>
        /// <param name="pmsg2">The second line.</param>
        /// <param name="pmsg3">The third line.</param>
        /// <param name="option1">The text of option 1.</param>
        /// <param name="option2">The text of option 2.</param>
        /// <param name="pcallback">The callback.</param>
        /// <param name="pplayer">The player that is to be locked. If null all gamepads are polled.</param>
        /// <param name="pparent">The parent of the messagebox. This component is enabled when the box disapears.</param>
        /// <returns></returns>
        public static bool ShowDouble(IconLeft piconleft, IconRight piconright, string pmsg1, string pmsg2, string pmsg3, string option1, string option2,
            CallbackInt pcallback, Player pplayer, IControllable pparent)
        {
            Init();
            if (messaging.Enabled == false)
            {
                wait = 0;
                iconleft = piconleft;
                iconright = piconright;
                style = MessageStyle.Double;
                msg1 = pmsg1; msg2 = pmsg2; msg3 = pmsg3;
                opt1 = option1; opt2 = option2;
                dcallback = pcallback;
                plcallback = null;
                player = pplayer;
                parent = pparent;
                // Enable
                messaging.Enabled = true;
                messaging.Visible = true;
                // Player focus
                if (player != null) player.Focus = messaging;
                else InitGamePadState();
                Soundbox.Play("message", 0.5f, 0, 0);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Overload for a dialog no single player owns: it always polls all four pads and reports
        /// through plcallback both the option and the PlayerIndex that released A.
        /// </summary>
        public static bool ShowDouble(IconLeft piconleft, IconRight piconright, string pmsg1, string pmsg2, string pmsg3, string option1, string option2,
            CallbackPlayerIndex pcallback, IControllable pparent)
        {
            Init();
            if (messaging.Enabled == false)
            {
                wait = 0;
                iconleft = piconleft;
                iconright = piconright;
                style = MessageStyle.Double;
                msg1 = pmsg1; msg2 = pmsg2; msg3 = pmsg3;
                opt1 = option1; opt2 = option2;
                // dcallback must be null here, because A_R calls dcallback first and would then
                // never reach plcallback.
                dcallback = null;
                plcallback = pcallback;
                // Forcing player to null makes Update do the polling, which is where cindex gets
                // recorded.
                player = null;
                parent = pparent;
                // Enable
                messaging.Enabled = true;
                messaging.Visible = true;
                // Player focus
                InitGamePadState();
                Soundbox.Play("message", 0.5f, 0, 0);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Shows a message displaybox with the given icons, three lines of descriptive text and a triple conditioned locked option.
        /// Player is locked as well.
        /// 
        /// This time the callback is of type CallbackInt!
        /// CallbackInt(0) An integer indicating which option was made.
        /// </summary>
        /// <param name="piconleft">The icon on the left side.</param>
        /// <param name="piconright">The icon on the right side</param>
        /// <param name="pmsg1">The first line.</param>
        /// <param name="pmsg2">The second line.</param>
        /// <param name="pmsg3">The third line.</param>
        /// <param name="option1">The text of option 1.</param>
        /// <param name="option2">The text of option 2.</param>
        /// <param name="option3">The text of option 3.</param>
        /// <param name="pcallback">The callback.</param>
        /// <param name="pplayer">The player that is to be locked. If null all gamepads are polled.</param>
        /// <param name="pparent">The parent of the messagebox. This component is enabled when the box disapears.</param>
        /// <returns></returns>
        public static bool ShowTriple(IconLeft piconleft, IconRight piconright, string pmsg1, string pmsg2, string pmsg3,
            string option1, string option2, string option3,
            CallbackInt pcallback, Player pplayer, IControllable pparent)
        {
            // Same pattern as ShowDouble with a third option; selection then wraps through 0, 1
            // and 2.
            Init();
            if (messaging.Enabled == false)
            {
                wait = 0;
                iconleft = piconleft;
                iconright = piconright;
                style = MessageStyle.Triple;
                msg1 = pmsg1; msg2 = pmsg2; msg3 = pmsg3;
                opt1 = option1; opt2 = option2; opt3 = option3;
                dcallback = pcallback;
                plcallback = null;
                player = pplayer;
                parent = pparent;
                // Enable
                messaging.Enabled = true;
                messaging.Visible = true;
                // Player focus
                if (player != null) player.Focus = messaging;
                else InitGamePadState();
                Soundbox.Play("message", 0.5f, 0, 0);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Snapshots all four pads into pstate; Update later compares fresh states with this array
        /// to detect the release of A.
        /// </summary>
        private static void InitGamePadState()
        {
            for (int i = 0; i < 4; i++)
            {
                pstate[i] = GamePad.GetState((PlayerIndex)i);
            }
        }
        #region Controls
        /// <summary>
        /// Moves the highlight with the left stick's vertical value, where Update negates the stick
        /// so positive input means a push down. Input is ignored while locked, during the wait and
        /// once an option is pressed. Double moves between 0 and 1 without wrapping; Triple wraps,
        /// so with cselection 2 and input 0.5 above the dead zone the selection becomes 0.
        /// </summary>
        public void JoyLeftY(Controller controller, ref float input)
        {
            if (!locked && wait <= 0)
            {
                if (style == MessageStyle.Double)
                {
                    if (!opt1p && !opt2p)
                    {
                        // Every move plays a sound and locks, so one push advances exactly one
                        // option until the lock expires.
                        if (cselection == 0 && input > Globals.DEAD_ZONE) { cselection = 1; Soundbox.Play("place", 1, 0, 0); Lock(); }
                        else if (cselection == 1 && input < -Globals.DEAD_ZONE) { cselection = 0; Soundbox.Play("place", 1, 0, 0); Lock(); }
                    }
                }
                else if (style == MessageStyle.Triple)
                {
                    if (!opt1p && !opt2p && !opt3p)
                    {
                        if (input > Globals.DEAD_ZONE)
                        {
                            if (cselection < 2) cselection++;
                            else cselection = 0;
                            Soundbox.Play("place", 1, 0, 0); Lock();
                        }
                        else if (input < -Globals.DEAD_ZONE)
                        {
                            if (cselection > 0) cselection--;
                            else cselection = 2;
                            Soundbox.Play("place", 1, 0, 0); Lock();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Same rules as JoyLeftY, but driven by exact y values: 1.0 moves down (Update passes it
        /// for DPad.Down) and -1.0 moves up; x is not read.
        /// </summary>
        public void DPad(Controller controller, ref float x, ref float y)
        {
            if (!locked && wait <= 0)
            {
                if (style == MessageStyle.Double)
                {
                    if (!opt1p && !opt2p)
                    {
                        if (cselection == 0 && y == 1.0f) { cselection = 1; Soundbox.Play("place", 1, 0, 0); Lock(); }
                        else if (cselection == 1 && y == -1.0f) { cselection = 0; Soundbox.Play("place", 1, 0, 0); Lock(); }
                    }
                }
                else if (style == MessageStyle.Triple)
                {
                    if (!opt1p && !opt2p && !opt3p)
                    {
                        if (y == 1.0f)
                        {
                            if (cselection < 2) cselection++;
                            else cselection = 0;
                            Soundbox.Play("place", 1, 0, 0); Lock();
                        }
                        else if (y == -1.0f)
                        {
                            if (cselection > 0) cselection--;
                            else cselection = 2;
                            Soundbox.Play("place", 1, 0, 0); Lock();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Marks the highlighted option as pressed and locks. Only Double and Triple react, so for
        /// Single and Result opt1p stays false and the box closes on the A release alone.
        /// </summary>
        public void A_P(Controller controller)
        {
            if (!locked && wait <= 0)
            {
                if (style == MessageStyle.Double)
                {
                    if (!opt1p && !opt2p)
                    {
                        if (cselection == 0) opt1p = true;
                        else opt2p = true;
                        Soundbox.Play("place", 0.5f, -0.25f, 0);
                        Lock();
                    }
                }
                else if (style == MessageStyle.Triple)
                {
                    if (!opt1p && !opt2p && !opt3p)
                    {
                        if (cselection == 0) opt1p = true;
                        else if (cselection == 1) opt2p = true;
                        else opt3p = true;
                        Soundbox.Play("place", 0.5f, -0.25f, 0);
                        Lock();
                    }
                }
            }
        }
        /// <summary>
        /// Closes the dialog when A is released once the wait is over; it resets the pressed flags
        /// for the next dialog.
        /// </summary>
        public void A_R(Controller controller)
        {
            if (wait <= 0)
            {
                Soundbox.Play("place", 1, 0.25f, 0);
                opt1p = false; opt2p = false; opt3p = false;
                // Hiding before the callback lets a callback open a new dialog, since Show methods
                // refuse while Enabled is true and Init only resets cselection when it is false.
                Enabled = false;
                Visible = false;
                // Focus goes back to the parent only when a player was locked; polled pads have no
                // focus to hand back.
                if (player != null) player.Focus = parent;
                if (style == MessageStyle.Single || style == MessageStyle.Result)
                {
                    // Callback
                    if (scallback != null) scallback();
                }
                else if (style == MessageStyle.Double)
                {
                    // Callback
                    if (dcallback != null) dcallback(cselection);
                    else if (plcallback != null) plcallback(cselection, cindex);
                }
                else if (style == MessageStyle.Triple)
                {
                    // Callback
                    if (dcallback != null) dcallback(cselection);
                    else if (plcallback != null) plcallback(cselection, cindex);
                }
            }
        }
        /// <summary>
        /// The remaining IControllable inputs have no meaning for a dialog and are accepted without
        /// effect.
        /// </summary>
        public void JoyLeft(Controller controller, ref float x, ref float y) { }
        public void JoyLeftX(Controller controller, ref float input) { }
        public void JoyRight(Controller controller, ref float x, ref float y) { }
        public void JoyRightX(Controller controller, ref float input) { }
        public void JoyRightY(Controller controller, ref float input) { }
        public void TriggerLeft(Controller controller, ref float input) { }
        public void TriggerRight(Controller controller, ref float input) { }
        public void RB_P(Controller controller) { }
        public void RB_R(Controller controller) { }
        public void LB_P(Controller controller) { }
        public void LB_R(Controller controller) { }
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
        #endregion

        // Lock
        private void Lock()
        {
            // Update clears this lock once OI2.Time has moved on by more than 8 from the value
            // stored here.
            tlocked = OI2.Time;
            locked = true;
        }
        private void Unlock()
        {
            locked = false;
        }
        public override void Draw(GameTime time)
        {
            // Uses non-premultiplied alpha and a unit scale, so every position below is in fixed
            // screen pixels, with text centered on x 639 or 640.
            batch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1.0f));
            // Option tints: the highlighted option gets the warm yellow, the others white; gray
            // remains only for options the current style does not draw.
            Color s1 = Color.Gray;
            Color s2 = Color.Gray;
            Color s3 = Color.Gray;
            if (style == MessageStyle.Single)
            {
                s1 = new Color(255, 235, 140);
            }
            else if (style == MessageStyle.Result)
            {
                s1 = new Color(255, 235, 140);
            }
            else if (style == MessageStyle.Double)
            {
                // Double example: with cselection 1 the second button is yellow and the first
                // white.
                if (cselection == 0)
                {
                    s1 = new Color(255, 235, 140);
                    s2 = Color.White;
                }
                else
                {
                    s1 = Color.White;
                    s2 = new Color(255, 235, 140);
                }
            }
            else if (style == MessageStyle.Triple)
            {
                if (cselection == 0)
                {
                    s1 = new Color(255, 235, 140);
                    s2 = Color.White;
                    s3 = Color.White;
                }
                else if (cselection == 1)
                {
                    s1 = Color.White;
                    s2 = new Color(255, 235, 140);
                    s3 = Color.White;
                }
                else
                {
                    s1 = Color.White;
                    s2 = Color.White;
                    s3 = new Color(255, 235, 140);
                }
            }
            if (style == MessageStyle.Single)
            {
                // Backgroundbox
                batch.Draw(gfxbox1, new Vector2(351, 263), Color.White);
                // Icons Right and Left
                if (player != null && iconright == IconRight.Company) batch.Draw(player.gfxcompany, new Vector2(807, 298), Color.White);
                else batch.Draw(gfxicons1, new Vector2(807, 298), new Rectangle(((int)iconright - 1) * 87, 0, 87, 87), Color.White);
                // The right icon uses cell (iconright - 1) * 87, so value 3 reads from x 174; the
                // left icon uses iconleft * 87, so value 2 also reads from x 174.
                batch.Draw(gfxicons2, new Vector2(386, 298), new Rectangle((int)iconleft * 87, 0, 87, 87), Color.White);
                // Text
                batch.DrawString(font, msg1, new Vector2(639 - font.MeasureString(msg1).X * 0.5f, 291), Color.White);
                // Each line is centered on x 639: a string 200 pixels wide starts at x 539.
                batch.DrawString(font, msg2, new Vector2(639 - font.MeasureString(msg2).X * 0.5f, 318), Color.White);
                batch.DrawString(font, msg3, new Vector2(639 - font.MeasureString(msg3).X * 0.5f, 345), Color.White);
                // Options
                if (!opt1p)
                {
                    // Row y 0 of the option sheet is the raised button and row y 40 the pressed
                    // one; the pressed label moves 3 pixels right and down to sit on it.
                    batch.Draw(gfxoption, new Vector2(499, 385), new Rectangle(0, 0, 280, 40), s1);
                    batch.DrawString(font, opt1, new Vector2(640 - font.MeasureString(opt1).X * 0.5f, 391), Color.White);
                }
                else
                {
                    batch.Draw(gfxoption, new Vector2(499, 385), new Rectangle(0, 40, 280, 40), s1);
                    batch.DrawString(font, opt1, new Vector2(640 - font.MeasureString(opt1).X * 0.5f + 3, 394), Color.White);
                }
            }
            else if (style == MessageStyle.Double)
            {
                // Backgroundbox
                batch.Draw(gfxbox2, new Vector2(351, 243), Color.White);
                // Icons Right and Left
                if (player != null && iconright == IconRight.Company) batch.Draw(player.gfxcompany, new Vector2(807, 283), Color.White);
                else batch.Draw(gfxicons1, new Vector2(807, 283), new Rectangle(((int)iconright - 1) * 87, 0, 87, 87), Color.White);
                // Double uses the same pieces as Single but starts the box 20 pixels and the icons
                // and text 15 pixels higher, making room for a second button 41 pixels below the
                // first.
                batch.Draw(gfxicons2, new Vector2(386, 283), new Rectangle((int)iconleft * 87, 0, 87, 87), Color.White);
                // Text
                batch.DrawString(font, msg1, new Vector2(639 - font.MeasureString(msg1).X * 0.5f, 276), Color.White);
                batch.DrawString(font, msg2, new Vector2(639 - font.MeasureString(msg2).X * 0.5f, 303), Color.White);
                batch.DrawString(font, msg3, new Vector2(639 - font.MeasureString(msg3).X * 0.5f, 330), Color.White);
                // Options
                if (!opt1p)
                {
                    batch.Draw(gfxoption, new Vector2(499, 370), new Rectangle(0, 0, 280, 40), s1);
                    batch.DrawString(font, opt1, new Vector2(639 - font.MeasureString(opt1).X * 0.5f, 376), Color.White);
                }
                else
                {
                    batch.Draw(gfxoption, new Vector2(499, 370), new Rectangle(0, 40, 280, 40), s1);
                    batch.DrawString(font, opt1, new Vector2(639 - font.MeasureString(opt1).X * 0.5f + 3, 379), Color.White);
                }
                // The second button is tinted with s2 and switches to its pressed row when opt2p
                // is set.
                if (!opt2p)
                {
                    batch.Draw(gfxoption, new Vector2(499, 411), new Rectangle(0, 0, 280, 40), s2);
                    batch.DrawString(font, opt2, new Vector2(640 - font.MeasureString(opt2).X * 0.5f + 0, 418), Color.White);
                }
                else
                {
                    batch.Draw(gfxoption, new Vector2(499, 411), new Rectangle(0, 40, 280, 40), s2);
                    batch.DrawString(font, opt2, new Vector2(640 - font.MeasureString(opt2).X * 0.5f + 3, 421), Color.White);
                }
            }
            else if (style == MessageStyle.Triple)
            {
                // Backgroundbox
                batch.Draw(gfxbox3, new Vector2(351, 213), Color.White);
                // Icons Right and Left
                if (player != null && iconright == IconRight.Company) batch.Draw(player.gfxcompany, new Vector2(807, 253), Color.White);
                else batch.Draw(gfxicons1, new Vector2(807, 253), new Rectangle(((int)iconright - 1) * 87, 0, 87, 87), Color.White);
                // The Triple box starts at 213, 30 pixels above Double, and its three buttons sit
                // 41 pixels apart at 340, 381 and 422.
                batch.Draw(gfxicons2, new Vector2(386, 253), new Rectangle((int)iconleft * 87, 0, 87, 87), Color.White);
                // Text
                batch.DrawString(font, msg1, new Vector2(639 - font.MeasureString(msg1).X * 0.5f, 246), Color.White);
                batch.DrawString(font, msg2, new Vector2(639 - font.MeasureString(msg2).X * 0.5f, 273), Color.White);
                batch.DrawString(font, msg3, new Vector2(639 - font.MeasureString(msg3).X * 0.5f, 300), Color.White);
                // Options
                if (!opt1p)
                {
                    batch.Draw(gfxoption, new Vector2(499, 340), new Rectangle(0, 0, 280, 40), s1);
                    batch.DrawString(font, opt1, new Vector2(639 - font.MeasureString(opt1).X * 0.5f, 346), Color.White);
                }
                else
                {
                    batch.Draw(gfxoption, new Vector2(499, 340), new Rectangle(0, 40, 280, 40), s1);
                    batch.DrawString(font, opt1, new Vector2(639 - font.MeasureString(opt1).X * 0.5f + 3, 349), Color.White);
                }
                if (!opt2p)
                {
                    batch.Draw(gfxoption, new Vector2(499, 381), new Rectangle(0, 0, 280, 40), s2);
                    batch.DrawString(font, opt2, new Vector2(640 - font.MeasureString(opt2).X * 0.5f + 0, 388), Color.White);
                }
                else
                {
                    batch.Draw(gfxoption, new Vector2(499, 381), new Rectangle(0, 40, 280, 40), s2);
                    batch.DrawString(font, opt2, new Vector2(640 - font.MeasureString(opt2).X * 0.5f + 3, 391), Color.White);
                }
                if (!opt3p)
                {
                    batch.Draw(gfxoption, new Vector2(499, 422), new Rectangle(0, 0, 280, 40), s3);
                    batch.DrawString(font, opt3, new Vector2(640 - font.MeasureString(opt3).X * 0.5f + 0, 430), Color.White);
                }
                else
                {
                    batch.Draw(gfxoption, new Vector2(499, 422), new Rectangle(0, 40, 280, 40), s3);
                    batch.DrawString(font, opt3, new Vector2(640 - font.MeasureString(opt3).X * 0.5f + 3, 433), Color.White);
                }
            }
            else if (style == MessageStyle.Result)
            {
                // Backgroundbox
                batch.Draw(gfxbox4, new Vector2(356, 192), Color.White);
                // Icons Right and Left
                if (player != null && iconright == IconRight.Company) batch.Draw(player.gfxcompany, new Vector2(806, 222), Color.White);
                else batch.Draw(gfxicons1, new Vector2(806, 222), new Rectangle(((int)iconright - 1) * 87, 0, 87, 87), Color.White);
                // Result draws its headers with Fonts.GetFont(24) and its columns with
                // Fonts.GetFont(20), fetched on every draw, while the button label keeps the
                // stored font.
                batch.Draw(gfxicons2, new Vector2(386, 222), new Rectangle((int)iconleft * 87, 0, 87, 87), Color.White);
                // Text
                batch.DrawString(Fonts.GetFont(24), msg1, new Vector2(640 - Fonts.GetFont(24).MeasureString(msg1).X * 0.5f, 232), Color.White);
                batch.DrawString(Fonts.GetFont(24), msg2, new Vector2(640 - Fonts.GetFont(24).MeasureString(msg2).X * 0.5f, 261), Color.White);
                // When both third-row strings are empty the columns use two rows at 352 and 379,
                // otherwise three at 341, 368 and 394. The left column starts at x 448 and the
                // right column is right-aligned to x 820, so a value 120 pixels wide starts at x
                // 700.
                if (msg5 == "" && msg8 == "")
                {
                    batch.DrawString(Fonts.GetFont(20), msg3, new Vector2(448, 352), Color.White);
                    batch.DrawString(Fonts.GetFont(20), msg4, new Vector2(448, 379), Color.White);
                    batch.DrawString(Fonts.GetFont(20), msg6, new Vector2(820 - Fonts.GetFont(20).MeasureString(msg6).X, 352), Color.White);
                    batch.DrawString(Fonts.GetFont(20), msg7, new Vector2(820 - Fonts.GetFont(20).MeasureString(msg7).X, 379), Color.White);
                }
                else
                {
                    batch.DrawString(Fonts.GetFont(20), msg3, new Vector2(448, 341), Color.White);
                    batch.DrawString(Fonts.GetFont(20), msg4, new Vector2(448, 368), Color.White);
                    batch.DrawString(Fonts.GetFont(20), msg5, new Vector2(448, 394), Color.White);
                    batch.DrawString(Fonts.GetFont(20), msg6, new Vector2(820 - Fonts.GetFont(20).MeasureString(msg6).X, 341), Color.White);
                    batch.DrawString(Fonts.GetFont(20), msg7, new Vector2(820 - Fonts.GetFont(20).MeasureString(msg7).X, 368), Color.White);
                    batch.DrawString(Fonts.GetFont(20), msg8, new Vector2(820 - Fonts.GetFont(20).MeasureString(msg8).X, 394), Color.White);
                }

                // Options
                if (!opt1p)
                {
                    // The single button sits at 500,457, below the columns, and follows the same
                    // raised and pressed rows as the other styles.
                    batch.Draw(gfxoption, new Vector2(500, 457), new Rectangle(0, 0, 280, 40), s1);
                    batch.DrawString(font, opt1, new Vector2(640 - font.MeasureString(opt1).X * 0.5f, 463), Color.White);
                }
                else
                {
                    batch.Draw(gfxoption, new Vector2(500, 457), new Rectangle(0, 40, 280, 40), s1);
                    batch.DrawString(font, opt1, new Vector2(640 - font.MeasureString(opt1).X * 0.5f + 3, 466), Color.White);
                }
            }
            // Ending the batch flushes all sprites queued above for this frame.
            batch.End();
            base.Draw(time);
        }
        public override void Update(GameTime time)
        {
            // A lock expires once more than 8 units of OI2.Time have passed since Lock; wait drops
            // by one each update until it reaches 0.
            if (OI2.Time - tlocked > 8) Unlock();
            if (wait > 0) wait--;
            if (Enabled)
            {
                // The component polls pads itself only when no player is locked; a locked player's
                // controls arrive through the handlers instead.
                if (player == null && wait <= 0)
                {
                    // Joysticks
                    for (int i = 0; i < 4; i++)
                    {
                        // The thumbstick's Y is positive upward, so negating it makes positive
                        // mean down, matching DPad's 1.0 for Down; any nonzero value is passed on
                        // and JoyLeftY applies the dead zone.
                        float f = -GamePad.GetState((PlayerIndex)i).ThumbSticks.Left.Y;
                        if (Math.Abs(f) > 0) JoyLeftY(null, ref f);
                    }

                    // DPad
                    for (int i = 0; i < 4; i++)
                    {
                        // Down is tested before Up, so a pad reporting both moves down; pads are
                        // checked in order, and the lock set by the first move stops later pads
                        // from moving the cursor in the same update.
                        if (GamePad.GetState((PlayerIndex)i).DPad.Down == ButtonState.Pressed)
                        {
                            float f = 0;
                            float g = 1.0f;
                            DPad(null, ref f, ref g);
                        }
                        else if (GamePad.GetState((PlayerIndex)i).DPad.Up == ButtonState.Pressed)
                        {
                            float f = 0;
                            float g = -1.0f;
                            DPad(null, ref f, ref g);
                        }
                    }

                    // Buttons
                    for (int i = 0; i < 4; i++)
                    {
                        // A held on any pad calls A_P every update and records that pad; the
                        // pressed flags and the lock keep repeated calls from changing the choice.
                        if (GamePad.GetState((PlayerIndex)i).Buttons.A == ButtonState.Pressed)
                        {
                            cindex = (PlayerIndex)i;
                            A_P(null);
                        }
                        // A release means A is up now but was down in the previous snapshot; the
                        // first such pad closes the dialog and the loop stops, so a second pad
                        // cannot also fire A_R.
                        if (GamePad.GetState((PlayerIndex)i).Buttons.A == ButtonState.Released)
                        {
                            if (pstate[i].Buttons.A == ButtonState.Pressed)
                            {
                                cindex = (PlayerIndex)i;
                                A_R(null);
                                break;
                            }
                        }
                    }

                    // Store old
                    for (int i = 0; i < 4; i++) pstate[i] = GamePad.GetState((PlayerIndex)i);
                }
            }
            base.Update(time);
        }
    }
}
