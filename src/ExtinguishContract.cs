/*
 * Shows a contract that lets the player hire an extinguishing specialist for one oilfield at one
 * of three price tiers. Show(oilfield, callback) stores the field and the return callback, prices
 * the tiers from the player's specialist price, builds the text and takes input focus, so it must
 * come before any input arrives. While unsigned, A cycles the tier, X tries to sign and B rejects.
 * A successful signing charges the player, hands the field and tier to the oilfield, then reveals
 * the signature over later updates and pauses before closing. Both rejecting and finishing disable
 * the component and invoke the stored callback.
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
    public class ExtinguishContract : DrawableGameComponent, IControllable
    {
        private SpriteBatch batch;
        private Texture2D gfxcontract;
        private Texture2D gfxsubscribe;
        private Player player;
        private Callback callback;
        private Oilfield oilfield;
        /// <summary>
        /// Selects which signature graphic Draw shows; the button handlers act only while it is
        /// Unsigned.
        /// </summary>
        private ExtinguishContractState state;
        private string stroilfield;
        private string strcosts;
        private string strsuccess;
        /// <summary>
        /// Selected tier, 0 to 2, used to index costs and passed on to ExtinguishSpecialist and
        /// Extinguish2String; Show does not reset it, so the previous choice carries over to the
        /// next contract.
        /// </summary>
        private int type;
        /// <summary>
        /// Rebuilt by SetCosts on every Show, so later price changes on the player are picked up.
        /// </summary>
        private int[] costs;
        /// <summary>
        /// Number of updates to keep the finished signature on screen before Hide; set to 90 when
        /// signing completes.
        /// </summary>
        private int wait;
        /// <summary>
        /// Width in pixels of the signature revealed so far, from 0 up to 240.
        /// </summary>
        private int psigning;
        private int tlocked;
        private bool locked;

        /// <summary>
        /// Registers itself with the game hidden and disabled; it only draws and updates between
        /// Show and Reject or Hide.
        /// </summary>
        public ExtinguishContract(Player player)
            : base(OI2.Game)
        {
            this.player = player;
            Visible = false;
            Enabled = false;
            DrawOrder = 3;
            OI2.Game.Components.Add(this);
        }

        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);
            gfxcontract = OI2.Game.Content.Load<Texture2D>("images/office/briefcase/ext_contract");
            gfxsubscribe = OI2.Game.Content.Load<Texture2D>("images/office/briefcase/ext_subscribe");
        }

        public override void Draw(GameTime time)
        {
            // whole thing
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1.0f));
            batch.Draw(gfxcontract, new Vector2(452, 140), Color.White);
            // Centred on x = 640 by subtracting half the measured text width; the two lines below
            // are right-aligned to x = 796 instead.
            batch.DrawString(Fonts.GetFont(12), stroilfield, new Vector2(640 - Fonts.GetFont(12).MeasureString(stroilfield).X / 2, 350), Color.White);
            batch.DrawString(Fonts.GetFont(12), strcosts, new Vector2(796 - Fonts.GetFont(12).MeasureString(strcosts).X, 384), Color.White);
            batch.DrawString(Fonts.GetFont(12), strsuccess, new Vector2(796 - Fonts.GetFont(12).MeasureString(strsuccess).X, 413), Color.White);
            switch (state)
            {
                case ExtinguishContractState.Unsigned:
                    batch.Draw(gfxsubscribe, new Vector2(470, 487), Color.White);
                    break;
                case ExtinguishContractState.Signing:
                    // The source rectangle crops the signature texture to its first psigning
                    // columns, so the signature appears to be written from left to right.
                    batch.Draw(player.gfxsignature, new Vector2(517, 486), new Rectangle(0, 0, psigning, 75), Color.White);
                    break;
                case ExtinguishContractState.Signed:
                    batch.Draw(player.gfxsignature, new Vector2(517, 486), Color.White);
                    break;
            }
            batch.End();
            base.Draw(time);
        }

        public override void Update(GameTime time)
        {
            // update lock time
            if ((OI2.Time - tlocked) > 8) { Unlock(); }
            if (state == ExtinguishContractState.Signing)
            {
                // Starting from 0, psigning reaches 240 after 120 updates; on the next update 242
                // exceeds 240, so the else branch clamps it to 240 and switches to Signed.
                if (psigning + 2 <= 240)
                {
                    psigning += 2;
                }
                else
                {
                    wait = 90;
                    psigning = 240;
                    state = ExtinguishContractState.Signed;
                }
            }
            // Because this check follows the signing block, the update that finishes signing also
            // uses the first of the 90 wait ticks, and Hide runs once wait has counted down to 0.
            if (state == ExtinguishContractState.Signed)
            {
                if (wait > 0)
                {
                    wait--;
                }
                else
                {
                    Hide();
                }
            }
            base.Update(time);
        }

        /// <summary>
        /// Records the time of the last tier change; Update clears the lock once more than 8 time
        /// units have passed, so holding A cannot cycle tiers faster than that.
        /// </summary>
        private void Lock()
        {
            tlocked = OI2.Time;
            locked = true;
        }

        private void Unlock()
        {
            locked = false;
        }

        #region IControllable Members

        /// <summary>
        /// Damage picks the response. At 0.9 or more the contract is refused. From 0.5 and from
        /// 0.35 up it asks for confirmation with different wording, which is answered through
        /// QuestionResult. Below 0.35 it signs at once; for example, damage 0.6 brings up the
        /// "heavily damaged" question.
        /// </summary>
        public void X_R(Controller controller)
        {
            if (state == ExtinguishContractState.Unsigned)
            {
                if (oilfield.Damage >= 0.9f)
                {
                    // Reject is passed as the callback, so confirming the message closes the
                    // contract without signing.
                    Messaging.ShowSingle(IconLeft.Attention, IconRight.Company, "SORRY BUT THE", "SITUATION IS", "BEYOND REMEDY !", "OKAY", new Callback(Reject), player, this);
                }
                else if (oilfield.Damage >= 0.5f)
                {
                    Messaging.ShowDouble(IconLeft.Attention, IconRight.Company, "THE OILFIELD", "IS ALREADY HEAVILY", "DAMAGED !", "DO IT ANYWAY", "LET IT BE", new CallbackInt(QuestionResult), player, this);
                }
                else if (oilfield.Damage >= 0.35f)
                {
                    Messaging.ShowDouble(IconLeft.Attention, IconRight.Company, "THE OILFIELD", "IS ALREADY QUITE", "DAMAGED.", "TRY YOUR BEST", "LET IT BE", new CallbackInt(QuestionResult), player, this);
                }
                else
                {
                    EmployExtinguisher();
                }
            }
        }

        public void B_R(Controller controller)
        {
            if (state == ExtinguishContractState.Unsigned)
            {
                Reject();
            }
        }

        /// <summary>
        /// Cycles the tier only while unsigned and not locked, then locks to stop repeats.
        /// </summary>
        public void A_R(Controller controller)
        {
            if ((state == ExtinguishContractState.Unsigned) && (!locked))
            {
                ChangeContract();
                Lock();
            }
        }

        public void JoyLeft(Controller controller, ref float x, ref float y) { }
        public void JoyLeftX(Controller controller, ref float input) { }
        public void JoyLeftY(Controller controller, ref float input) { }
        public void DPad(Controller controller, ref float x, ref float y) { }
        public void JoyRight(Controller controller, ref float x, ref float y) { }
        public void JoyRightX(Controller controller, ref float input) { }
        public void JoyRightY(Controller controller, ref float input) { }
        public void TriggerLeft(Controller controller, ref float input) { }
        public void TriggerRight(Controller controller, ref float input) { }
        public void RB_P(Controller controller) { }
        public void RB_R(Controller controller) { }
        public void LB_P(Controller controller) { }
        public void LB_R(Controller controller) { }
        public void A_P(Controller controller) { }
        public void B_P(Controller controller) { }
        public void X_P(Controller controller) { }
        public void Y_P(Controller controller) { }
        public void Y_R(Controller controller) { }
        public void LSTICK_P(Controller controller) { }
        public void LSTICK_R(Controller controller) { }
        public void RSTICK_P(Controller controller) { }
        public void RSTICK_R(Controller controller) { }
        public void BACK_P(Controller controller) { }
        public void BACK_R(Controller controller) { }
        public void START_P(Controller controller) { }
        public void START_R(Controller controller) { }

        #endregion

        /// <summary>
        /// The tiers cost one, two and four times the specialist price; a price of 100000 gives
        /// 100000, 200000 and 400000.
        /// </summary>
        public void SetCosts()
        {
            costs = new int[3];
            costs[0] = player.ExtinguishSpecialistPrice;
            costs[1] = player.ExtinguishSpecialistPrice * 2;
            costs[2] = player.ExtinguishSpecialistPrice * 4;
        }

        /// <summary>
        /// Wraps 0 → 1 → 2 → 0.
        /// </summary>
        private void ChangeContract()
        {
            if (type < 2)
            {
                type += 1;
            }
            else
            {
                type = 0;
            }
            // The strings are rebuilt here because Draw only reads the cached text.
            BuildStrings();
            Soundbox.Play("place", 1, 0, 0);
        }

        private void BuildStrings()
        {
            stroilfield = Strings.Continent2String(oilfield.Continent.Type) + " (#" + oilfield.ID.ToString() + ")";
            strcosts = Strings.Cash2StringF(costs[type]);
            strsuccess = Strings.Extinguish2String(type);
        }

        /// <summary>
        /// Signs only when EngageExtinguisher accepts the cost of the current tier; if it does not,
        /// a funds message appears and its OKAY rejects the contract.
        /// </summary>
        private void EmployExtinguisher()
        {
            if (player.EngageExtinguisher(costs[type]))
            {
                Soundbox.Play("signing", 1, 0, 0);
                oilfield.ExtinguishSpecialist(player, type);
                // From here Update runs the signature animation, and the button handlers no longer
                // act.
                state = ExtinguishContractState.Signing;
            }
            else
            {
                Messaging.ShowSingle(IconLeft.Bankrupt, IconRight.Company, "NOT ENOUGH FUNDS", "TO SIGN THE", "CONTRACT.", "OKAY", new Callback(Reject), player, this);
            }
        }

        /// <summary>
        /// A result of 0 goes on to signing, and any other value rejects the contract.
        /// </summary>
        private void QuestionResult(int result)
        {
            if (result == 0)
            {
                EmployExtinguisher();
            }
            else
            {
                Reject();
            }
        }

        #region Show & Hide

        /// <summary>
        /// Sets state, costs and strings before Show makes the component visible, so the first Draw
        /// has valid text.
        /// </summary>
        public void Show(Oilfield oilfield, Callback callback)
        {
            this.oilfield = oilfield;
            this.callback = callback;
            state = ExtinguishContractState.Unsigned;
            SetCosts();
            BuildStrings();
            Show();
        }

        private void Show()
        {
            // Resetting the reveal width makes each new signing start from an empty signature.
            psigning = 0;
            player.Focus = this;
            Enabled = true;
            Visible = true;
            Soundbox.Play("newspaper", 1, 0, 0);
        }

        /// <summary>
        /// Differs from Hide only by the tearing sound; both hand control back through the
        /// callback.
        /// </summary>
        private void Reject()
        {
            Soundbox.Play("paperrip", 1, 0, 0);
            Enabled = false;
            Visible = false;
            callback.Invoke();
        }

        private void Hide()
        {
            Enabled = false;
            Visible = false;
            callback.Invoke();
        }

        #endregion

    }
}
