/*
 * Collects a player's telephone calls and plays them as a scrolling message strip. Calls arrive
 * through MakeDirectPhoneCall into the direct list, or through MakeDelayedPhoneCall into a delayed
 * list; CheckForDelayedCalls moves delayed calls into direct on their day and month. Show sorts
 * direct into priority, contract and court groups and plays one message at a time. Each message
 * scrolls across the screen, and the next one follows when it has passed or when A is released.
 * While playing, available contracts and sabotage jobs are collected, and after the last message
 * Hide presents each of them in turn before running the caller's callback.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace OI2
{
    public class Telephone : DrawableGameComponent, IControllable
    {
        private SpriteBatch batch;
        private Texture2D gfxmessagestrip;

        private Player player;
        private Callback callback;

        /// <summary>
        /// Horizontal scroll offset in pixels, reset to 0 for each message and advanced by 6 per
        /// Update.
        /// </summary>
        private int stripmove;
        /// <summary>
        /// Countdown in Update calls after a new message; while above zero the strip is not drawn
        /// and the typewriter sound is silent.
        /// </summary>
        private int cnewmsg;
        private string strmessage;
        private List<TelephoneCall> direct;
        private List<TelephoneCall> delayed;
        /// <summary>
        /// Created fresh in Show and filled by NextMessage; emptied one item at a time after the
        /// strip closes.
        /// </summary>
        private List<Contract> contracts;
        private List<SabotageJob> courts;

        private int tlocked1;
        private bool locked1;

        private int tlocked2;
        private bool locked2;

        /// <summary>
        /// Countdown set to 90 per message; A_R ignores presses until it reaches zero.
        /// </summary>
        private int wait;

        public Telephone(Player player)
            : base(OI2.Game)
        {
            this.player = player;

            Visible = false;
            Enabled = false;
            DrawOrder = 3;

            direct = new List<TelephoneCall>();
            delayed = new List<TelephoneCall>();

            OI2.Game.Components.Add(this);
        }

        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);
            gfxmessagestrip = OI2.Game.Content.Load<Texture2D>("images/office/message_strip");
        }

        public override void Draw(GameTime time)
        {
            batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1.0f));
            // Twelve copies of the strip texture, each 1030 pixels apart, all shift left together
            // with the message. The text starts at x = 1280 and slides in from the right.
            if (cnewmsg <= 0)
            {
                batch.Draw(gfxmessagestrip, new Vector2(0 - stripmove, 530), Color.White);
                batch.Draw(gfxmessagestrip, new Vector2(1030 - stripmove, 530), Color.White);
                batch.Draw(gfxmessagestrip, new Vector2(2060 - stripmove, 530), Color.White);
                batch.Draw(gfxmessagestrip, new Vector2(3090 - stripmove, 530), Color.White);
                batch.Draw(gfxmessagestrip, new Vector2(4120 - stripmove, 530), Color.White);
                batch.Draw(gfxmessagestrip, new Vector2(5150 - stripmove, 530), Color.White);
                batch.Draw(gfxmessagestrip, new Vector2(6180 - stripmove, 530), Color.White);
                batch.Draw(gfxmessagestrip, new Vector2(7210 - stripmove, 530), Color.White);
                batch.Draw(gfxmessagestrip, new Vector2(8240 - stripmove, 530), Color.White);
                batch.Draw(gfxmessagestrip, new Vector2(9270 - stripmove, 530), Color.White);
                batch.Draw(gfxmessagestrip, new Vector2(10300 - stripmove, 530), Color.White);
                batch.Draw(gfxmessagestrip, new Vector2(11330 - stripmove, 530), Color.White);
                batch.DrawString(Fonts.GetFont(24), strmessage, new Vector2(1280 - stripmove, 560), Color.White);
            }

            batch.End();

            base.Draw(time);
        }

        public override void Update(GameTime time)
        {
            if (OI2.Time - tlocked1 > 8) Unlock1();
            if (OI2.Time - tlocked2 > 5) Unlock2();

            // Scrollbar
            if (stripmove < Fonts.GetFont(24).MeasureString(strmessage).X + 1280)
            {
                stripmove += 6;
            }
            else
            {
                NextMessage(false);
            }

            // Typewriter
            if (!locked2 && cnewmsg <= 0)
            {
                Soundbox.Play("typewriter", Tools.RandomBetween(0.9f, 1.0f), Tools.RandomBetween(-0.08f, 0.08f), 0.0f);
                Lock2();
            }

            if (cnewmsg > 0) cnewmsg--;
            if (wait > 0) wait--; else wait = 0;

            base.Update(time);
        }

        private void Lock1()
        {
            tlocked1 = OI2.Time;
            locked1 = true;
        }

        private void Unlock1()
        {
            locked1 = false;
        }

        private void Lock2()
        {
            tlocked2 = OI2.Time;
            locked2 = true;
        }

        private void Unlock2()
        {
            locked2 = false;
        }

        public void A_R(Controller controller)
        {
            // Requires the first lock to be clear, the strip to be showing and the 90-update wait
            // to be over.
            if (!locked1 && cnewmsg <= 0 && wait == 0)
            {
                NextMessage(false);
            }
        }

        public void JoyLeft(Controller controller, ref float x, ref float y)
        {
        }

        public void DPad(Controller controller, ref float x, ref float y)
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
        /// Rings only if the strip is not showing, the player's month is not canceled and this
        /// player is the current one; the call is queued in every case.
        /// </summary>
        public void MakeDirectPhoneCall(TelephoneCall call)
        {
            direct.Add(call);

            if (!Enabled && !player.IsMonthCanceled && OI2.CurrentPlayer == player)
            {
                Soundbox.Play("ring", 1.0f, 0.0f, 0.0f);
            }
        }

        /// <summary>
        /// Stores the target date on the call itself; CheckForDelayedCalls compares it with the
        /// player's day and month.
        /// </summary>
        public void MakeDelayedPhoneCall(TelephoneCall call, int month, int day)
        {
            call.ShowDay = day;
            call.ShowMonth = month;
            delayed.Add(call);
        }

        public void CheckForCalls()
        {
            if (direct.Count > 0)
            {
                Soundbox.Play("ring", 1.0f, 0.0f, 0.0f);
            }
        }

        /// <summary>
        /// Due calls are collected first and removed afterwards because removing from delayed
        /// inside its foreach would throw an InvalidOperationException.
        /// </summary>
        public void CheckForDelayedCalls()
        {
            List<TelephoneCall> temp = new List<TelephoneCall>();

            foreach (TelephoneCall call in delayed)
            {
                if (call.ShowDay == player.Day && call.ShowMonth == player.Month)
                {
                    direct.Add(call);
                    temp.Add(call);
                }
            }

            for (int a = 0; a < temp.Count; a++)
            {
                delayed.Remove(temp[a]);
            }
        }

        /// <summary>
        /// Drops unimportant calls first. If any important call remains it is played; otherwise the
        /// callback runs immediately without showing the strip.
        /// </summary>
        public void ShowImportantCalls(Callback callback)
        {
            if (MuckOutUnimportantCalls())
            {
                Show(callback);
            }
            else
            {
                callback();
            }
        }

        /// <summary>
        /// Returns only Burning and Catastrophe calls, then clears direct, so every other pending
        /// call is discarded.
        /// </summary>
        public List<TelephoneCall> GetImportantCalls()
        {
            List<TelephoneCall> result = new List<TelephoneCall>();

            for (int a = 0; a < direct.Count; a++)
            {
                if (direct[a].Type == CallType.Burning || direct[a].Type == CallType.Catastrophe)
                {
                    result.Add(direct[a]);
                }
            }

            direct.Clear();

            return result;
        }

        /// <summary>
        /// Keeps only Burning, Catastrophe, Court, DryOut and Receiving calls and returns true if
        /// at least one was kept. For example, {Contract, Court} leaves {Court} and returns true.
        /// Removals happen after the loop, so indexes stay valid during it.
        /// </summary>
        public bool MuckOutUnimportantCalls()
        {
            bool result = false;
            List<TelephoneCall> muck = new List<TelephoneCall>(direct.Count);

            for (int a = 0; a < direct.Count; a++)
            {
                if (direct[a].Type != CallType.Burning && direct[a].Type != CallType.Catastrophe && direct[a].Type != CallType.Court && direct[a].Type != CallType.DryOut && direct[a].Type != CallType.Receiving)
                {
                    muck.Add(direct[a]);
                }
                else
                {
                    result = true;
                }
            }

            foreach (TelephoneCall call in muck)
            {
                direct.Remove(call);
            }

            return result;
        }

        /// <summary>
        /// Takes the head of direct, resets the scroll and the wait, and queues its contract only
        /// if that contract is still Available; any sabotage job is also queued. With start true,
        /// the countdown and the new-message sound are skipped for the first message. With direct
        /// empty, Hide is called instead.
        /// </summary>
        private void NextMessage(bool start)
        {
            if (direct.Count > 0)
            {
                wait = 90;
                stripmove = 0;
                strmessage = direct[0].Message;

                if (direct[0].Contract != null && direct[0].Contract.State == DeliveryContractState.Available)
                {
                    contracts.Add(direct[0].Contract);
                }

                if (direct[0].SabotageJob != null)
                {
                    courts.Add(direct[0].SabotageJob);
                }

                direct.RemoveAt(0);

                if (!start)
                {
                    cnewmsg = 30;
                    Soundbox.Play("newmsg", 1.0f, 0.0f, 0.0f);
                }
            }
            else
            {
                Hide();
            }
        }

        /// <summary>
        /// Builds a new list in three passes: priority types, then Contract, then Court. Order
        /// within each group is kept, and calls of any other type are not copied.
        /// </summary>
        private void SortMessages()
        {
            List<TelephoneCall> newlist = new List<TelephoneCall>();

            // Priority messages
            foreach (TelephoneCall call in direct)
            {
                if (call.Type == CallType.Burning || call.Type == CallType.Catastrophe || call.Type == CallType.DryOut || call.Type == CallType.Penalty ||
                    call.Type == CallType.Receiving || call.Type == CallType.TedFail || call.Type == CallType.TedSuccess || call.Type == CallType.PriceAttack || call.Type == CallType.DemandAttack)
                {
                    newlist.Add(call);
                }
            }

            // Contract calls
            foreach (TelephoneCall call in direct)
            {
                if (call.Type == CallType.Contract)
                {
                    newlist.Add(call);
                }
            }

            // Court calls
            foreach (TelephoneCall call in direct)
            {
                if (call.Type == CallType.Court)
                {
                    newlist.Add(call);
                }
            }

            direct = newlist;
        }

        public bool AreMessagesAvailable
        {
            get { return direct.Count > 0; }
        }

        public bool AreImportantMessagesAvailable
        {
            get
            {
                for (int a = 0; a < direct.Count; a++)
                {
                    if ((direct[a].Type == CallType.Burning || direct[a].Type == CallType.Catastrophe || direct[a].Type == CallType.Court || direct[a].Type == CallType.DryOut || direct[a].Type == CallType.Receiving))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// The contract and court lists are created before NextMessage, which adds to them. Sorting
        /// comes first so that the first message shown is a priority call.
        /// </summary>
        public void Show(Callback callback)
        {
            this.callback = callback;
            this.contracts = new List<Contract>();
            this.courts = new List<SabotageJob>();

            Soundbox.Play("pickup", 1.0f, 0.0f, 0.0f);

            SortMessages();
            NextMessage(true);
            Show();
        }

        private void Show()
        {
            player.Focus = this;

            Enabled = true;
            Visible = true;
        }

        /// <summary>
        /// Begins the chain that shows every collected contract, then every court case, and finally
        /// runs the stored callback.
        /// </summary>
        private void Hide()
        {
            Soundbox.Play("hangup", 1.0f, 0.0f, 0.0f);

            Enabled = false;
            Visible = false;

            CheckContracts();
        }

        private void CheckContracts()
        {
            if (contracts.Count > 0)
            {
                NextContract();
            }
            else
            {
                CheckCourts();
            }
        }

        /// <summary>
        /// Passes CheckContracts as the callback, so closing each contract shows the next one until
        /// the list is empty. The head is removed after being passed on.
        /// </summary>
        private void NextContract()
        {
            player.DeliveryContract.Show(contracts[0], CheckContracts);
            contracts.RemoveAt(0);
        }

        private void CheckCourts()
        {
            if (courts.Count > 0)
            {
                // Each court case is shown through ShowCourt after a brightness blend. ShowCourt
                // passes CheckCourts back as its callback, so the cases follow one after another.
                OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, ShowCourt, null, Globals.BLEND_FACTOR_MEDIUM);
            }
            else
            {
                callback();
            }
        }

        private void ShowCourt()
        {
            player.Court.Show(courts[0], CheckCourts);
            courts.RemoveAt(0);
        }
    }
}
