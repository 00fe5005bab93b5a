/*
 * Holds a start round, a trend value and a duration that callers count down; Active reports
 * whether any duration remains.
 */
namespace OI2
{
    public class Fluctuation
    {
        private int start, duration;
        private float trend;

        public Fluctuation(int start, int duration, float trend)
        {
            this.start = start;
            this.duration = duration;
            this.trend = trend;
        }

        public void DecreaseDuration()
        {
            // Clamps at zero, so extra calls keep Active false instead of driving duration
            // negative.
            if(duration > 0){
                duration--;
            }
        }

        public bool Active
        {
            get { return (duration > 0); }
        }

        public int StartRound
        {
            get { return start; }
        }

        public float Trend
        {
            get { return trend; }
        }
    }
}
