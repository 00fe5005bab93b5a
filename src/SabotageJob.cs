/*
 * Tracks one hired sabotage job against a target player on a continent and counts how many of its
 * attacks land. Each call to Execute while days remain uses up one day and asks the target whether
 * the attack harms it; when the count reaches zero the job turns Finished. Cancel only changes the
 * state, and Execute does not read it. Price depends on the remaining days.
 */
using Microsoft.Xna.Framework;

namespace OI2
{
    public class SabotageJob
    {
        private SabotageJobState state;
        /// <summary>
        /// Days left; the constructor sets it equal to the starting duration, and Execute counts it
        /// down.
        /// </summary>
        private int cduration;
        private int duration;
        /// <summary>
        /// Number of Execute calls in which the target's TryToHarm returned true.
        /// </summary>
        private int succeeded;
        private Player employer;
        private Player target;
        private AttackType type;
        private ContinentType continent;

        public SabotageJob(int duration, Player employer, Player target, AttackType type, ContinentType continent)
        {
            this.duration = duration;
            this.cduration = duration;
            this.employer = employer;
            this.target = target;
            this.type = type;
            this.continent = continent;
            this.state = SabotageJobState.Active;
        }

        public void Cancel()
        {
            this.state = SabotageJobState.Canceled;
        }
        public void FinishJob()
        {
            this.state = SabotageJobState.Finished;
        }
        /// <summary>
        /// Does nothing once no days remain, so extra calls neither harm nor change the state.
        /// </summary>
        public void Execute()
        {
            if (this.cduration > 0)
            {
                this.cduration--;
                if (this.target.TryToHarm(this))
                {
                    this.succeeded++;
                }
                // Finishes on the call that uses up the last day.
                if (this.cduration == 0)
                {
                    this.FinishJob();
                }
            }
        }

        public SabotageJobState State
        {
            get { return this.state; }
            set { this.state = value; }
        }
        public bool Active
        {
            get { return this.state == SabotageJobState.Active; }
        }
        public int Succeeded
        {
            get { return this.succeeded; }
        }
        public int StartDuration
        {
            get { return this.duration; }
            set { this.duration = value; }
        }
        public int RemainingDuration
        {
            get { return this.cduration; }
            set { this.cduration = value; }
        }
        public Player EmployerPlayer
        {
            get { return this.employer; }
            set { this.employer = value; }
        }
        public Player TargetPlayer
        {
            get { return this.target; }
            set { this.target = value; }
        }
        public AttackType Type
        {
            get { return this.type; }
            set { this.type = value; }
        }
        public ContinentType Continent
        {
            get { return this.continent; }
            set { this.continent = value; }
        }
        
        /// <summary>
        /// Priced by remaining days: 1 → 200000, 2 → 400000, 3 → 700000, and 4 or any other count,
        /// including 0, → 1000000.
        /// </summary>
        public int Price
        {
            get
            {
                switch (this.cduration)
                {
                    case 1: return 200000;
                    case 2: return 400000;
                    case 3: return 700000;
                    case 4: return 1000000;
                    default: return 1000000;
                }
            }
        }
    }
}
