/*
 * Holds one delivery offer (region, duration, supply rate, profit, penalty and the day it is
 * shown) and moves it through its states with plain setters. A new contract starts Available. Sign
 * moves it to Signing, Activate to Active and sets its end, Reject to Rejected, and Expire and
 * Abort both to Expired. The public State setter changes the state directly, without these steps.
 */
using Microsoft.Xna.Framework;

namespace OI2
{
    public class Contract
    {
        private DeliveryContractState state;
        private ContinentType continent;
        private ContractDuration duration;
        private int supplyrate;
        private int profit;
        private int penalty;
        /// <summary>
        /// Show day and month packed into a Point: X holds the day, Y the month.
        /// </summary>
        private Point showtime;
        /// <summary>
        /// End day and month in the same layout; it stays at (0,0) until Activate sets it.
        /// </summary>
        private Point to;

        public Contract(ContinentType continent, ContractDuration duration, int supplyRate, int profit, int penalty, int showDay, int showMonth)
        {
            this.continent = continent;
            this.duration = duration;
            this.supplyrate = supplyRate;
            this.profit = profit;
            this.penalty = penalty;
            this.showtime = new Point(showDay, showMonth);
            this.state = DeliveryContractState.Available;
        }

        public void Sign()
        {
            state = DeliveryContractState.Signing;
        }

        public void Reject()
        {
            state = DeliveryContractState.Rejected;
        }

        /// <summary>
        /// The end keeps the show day and adds ((int)duration + 1) * 6 + 1 months to the show
        /// month. For example, a duration of value 1 shown in month 3 gives month 3 + 13 = 16,
        /// which is not wrapped into a year here.
        /// </summary>
        public void Activate()
        {
            // signed in the month of the offer, it delivers at the start of each of the following months
            to = new Point(showtime.X, showtime.Y + ((int)duration + 1) * 6 + 1);
            state = DeliveryContractState.Active;
        }

        public void Expire()
        {
            state = DeliveryContractState.Expired;
        }

        /// <summary>
        /// Gives the same Expired state as Expire, so State alone does not tell an aborted contract
        /// from one that ran out.
        /// </summary>
        public void Abort()
        {
            state = DeliveryContractState.Expired;
        }

        /// <summary>
        /// Setting this skips the transitions above and leaves To unchanged.
        /// </summary>
        public DeliveryContractState State
        {
            get { return state; }
            set { state = value; }
        }

        public ContinentType Continent
        {
            get { return continent; }
        }

        public ContractDuration Duration
        {
            get { return duration; }
        }

        public int SupplyRate
        {
            get { return supplyrate; }
        }

        public int Profit
        {
            get { return profit; }
        }

        public int Penalty
        {
            get { return penalty; }
        }

        public Point ShowTime
        {
            get { return showtime; }
        }

        public Point To
        {
            get { return to; }
        }
    }
}
