/*
 * Simulates one continent's monthly oil price and demand and schedules world events shared by all
 * continents. Each Economy keeps price and demand histories seeded with twelve months, and
 * EconomicGrowth appends one month per call. It drives prices from last month's supply ratio,
 * queued fluctuations or random noise. The static calendar is created by GenerateWorldEvents,
 * which must run before GetGameEvents or the event generators read it. While generating, it
 * reaches each target continent's Economy through Player.Worldmap and queues price or demand
 * fluctuations there.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace OI2
{
    public class Economy
    {
        //####################################################################
        // Attributes
        //####################################################################
        private Continent continent;
        /// <summary>
        /// Monthly price history, oldest first; every stored value is clamped to 2..21.
        /// </summary>
        private List<float> prices;
        private List<int> demands;
        /// <summary>
        /// Queued price (pflucts) and demand (dflucts) fluctuations; each applies from its start
        /// round until its duration runs out.
        /// </summary>
        private List<Fluctuation> pflucts;
        private List<Fluctuation> dflucts;
        /// <summary>
        /// Static and shared by every continent: one calendar of generated events per call to
        /// GenerateWorldEvents.
        /// </summary>
        private static List<GameEvent> calendar;

        //####################################################################
        // Constructor
        //####################################################################
        public Economy(Continent continent)
        {
            this.continent = continent;

            this.prices = new List<float>();
            this.demands = new List<int>();
            pflucts = new List<Fluctuation>();
            dflucts = new List<Fluctuation>();

            // Both generators leave exactly twelve entries, which PriceTrend and DemandTrend need
            // from the first month.
            GenerateInitialPrices();
            GenerateInitialDemands();
        }

        //####################################################################
        // Methods
        //####################################################################

        // General initalisation
        private void GenerateInitialPrices()
        {
            // Twelve prices: a random start, ten random-walk steps of up to 3.5 clamped to 2..21,
            // then a final value drawn independently of the walk.
            this.prices.Add(Tools.RandomBetween(8, 15));
            for (int i = 0; i < 10; i++)
            {
                this.prices.Add(MathHelper.Clamp(prices[i] + Tools.RandomBetween(-3.5f, 3.5f), 2, 21));
            }
            this.prices.Add(Tools.RandomBetween(8, 18));
        }

        private void GenerateInitialDemands()
        {
            // The base demand is a random value scaled by 100, then eleven compounding monthly
            // changes follow, chosen by r: a decline, a change of about plus or minus 3 percent,
            // or growth of up to 6 percent.
            this.demands.Add(Tools.RandomBetween(4000, 10500) * 100);

            for (int i = 0; i < 11; i++)
            {
                int r = Tools.RandomBetween(0, 6);

                if (r == 0) this.demands.Add((int)(demands[demands.Count - 1] * Tools.RandomBetween(0.945f, 0.995f)));
                else if (r == 1 || r == 2) this.demands.Add((int)(demands[demands.Count - 1] * Tools.RandomBetween(0.97f, 1.03f)));
                else this.demands.Add((int)(demands[demands.Count - 1] * Tools.RandomBetween(1f, 1.06f)));
            }
        }

        /// <summary>
        /// Rebuilds the calendar for the current year; later years draw more wars and fluctuations.
        /// Event rounds are absolute: year 2, month 5 gives round 2*12+5 = 29.
        /// </summary>
        public static void GenerateWorldEvents()
        {
            calendar = new List<GameEvent>();

            // Generate war events
            int numberOfWarEvents = 0;
            switch (OI2.Year)
            {
                case 0: numberOfWarEvents = Tools.RandomBetween(0, 3); break;
                case 1: numberOfWarEvents = Tools.RandomBetween(0, 4); break;
                case 2: numberOfWarEvents = Tools.RandomBetween(1, 5); break;
                default: numberOfWarEvents = Tools.RandomBetween(2, 6); break;
            }

            for (int i = 0; i < numberOfWarEvents; i++)
            {
                int round = Tools.RandomBetween(1, 13);
                int duration = Tools.RandomBetween(0, 3);
                ContinentType continent = (ContinentType)Tools.RandomBetween(0, 9);
                GenerateWarEvent(continent, OI2.Year * 12 + round, duration);
            }

            // Generate Fluctuation events
            int numberOfFluctEvents = 0;
            switch (OI2.Year)
            {
                case 0: numberOfFluctEvents = Tools.RandomBetween(4, 10); break;
                case 1: numberOfFluctEvents = Tools.RandomBetween(6, 14); break;
                case 2: numberOfFluctEvents = Tools.RandomBetween(8, 18); break;
                default: numberOfFluctEvents = Tools.RandomBetween(10, 22); break;
            }

            for (int i = 0; i < numberOfFluctEvents; i++)
            {
                int round = Tools.RandomBetween(1, 13);
                int duration = Tools.RandomBetween(0, 3);
                ContinentType continent = (ContinentType)Tools.RandomBetween(0, 9);
                GenerateFluctuationEvent(continent, OI2.Year * 12 + round, duration);
            }
        }

        /// <summary>
        /// Skipped when the continent already has an event in that round, so the stored count can
        /// be lower than the number drawn. The fluctuation is queued on the continent's economy
        /// immediately, and the event is kept for announcement in its round.
        /// </summary>
        private static void GenerateFluctuationEvent(ContinentType continent, int round, int duration)
        {
            if (!IsContinentUsed(continent, round))
            {
                // The event type is cast from a random integer; only the four price and demand
                // types below change the economy.
                GameEvent gameEvent = new GameEvent((EventType)Tools.RandomBetween(2, 6), continent, (Company)Tools.RandomBetween(0, 4), round, 1);

                switch (gameEvent.Type)
                {
                    case EventType.OilPriceFall: Player.Worldmap.Continents[(int)gameEvent.Continent].Economy.PriceFluctuation(round, (Period)duration, -1); break;
                    case EventType.OilPriceRise: Player.Worldmap.Continents[(int)gameEvent.Continent].Economy.PriceFluctuation(round, (Period)duration, 1); break;
                    case EventType.OilDemandFall: Player.Worldmap.Continents[(int)gameEvent.Continent].Economy.DemandFluctuation(round, (Period)duration, -1); break;
                    case EventType.OilDemandRise: Player.Worldmap.Continents[(int)gameEvent.Continent].Economy.DemandFluctuation(round, (Period)duration, 1); break;
                }

                calendar.Add(gameEvent);
            }
        }

        /// <summary>
        /// A war pushes prices down and demand up on its continent. Its end event falls
        /// (duration+1)*2 rounds later, so a duration of 1 ends it four rounds after it begins.
        /// Only the begin round is checked for conflicts.
        /// </summary>
        private static void GenerateWarEvent(ContinentType continent, int round, int duration)
        {
            if (!IsContinentUsed(continent, round))
            {
                GameEvent beginWar = new GameEvent(EventType.BeginWar, continent, (Company)Tools.RandomBetween(0, 4), round, 1);
                GameEvent endWar = new GameEvent(EventType.EndWar, beginWar.Continent, beginWar.Company, beginWar.Round + ((duration + 1) * 2), 1);

                Player.Worldmap.Continents[(int)beginWar.Continent].Economy.PriceFluctuation(round, (Period)duration, -1);
                Player.Worldmap.Continents[(int)beginWar.Continent].Economy.DemandFluctuation(round, (Period)duration, 1);

                calendar.Add(beginWar);
                calendar.Add(endWar);
            }
        }

        /// <summary>
        /// Returns a new list of all calendar events scheduled for exactly this round.
        /// </summary>
        public static List<GameEvent> GetGameEvents(int round)
        {
            List<GameEvent> currentEvents = new List<GameEvent>();

            foreach (GameEvent e in calendar)
            {
                if (e.Round == round) currentEvents.Add(e);
            }

            return currentEvents;
        }

        private static bool IsContinentUsed(ContinentType ctype, int round)
        {
            foreach (GameEvent eventItem in calendar)
            {
                if (eventItem.Round == round && eventItem.Continent == ctype) return true;
            }
            return false;
        }

        /// <summary>
        /// The trend is a sign, +1 or -1, that scales the magnitude. Shorter periods last fewer
        /// rounds but move the price more per round: Short moves 2.25..3.25 per round, Long moves
        /// 0.75..1.75, and OneMonth lasts exactly one round.
        /// </summary>
        public void PriceFluctuation(int start, Period period, float trend)
        {
            switch (period)
            {
                case Period.Short:
                    pflucts.Add(new Fluctuation(start, Tools.RandomBetween(1, 3), Tools.RandomBetween(2.25f * trend, 3.25f * trend)));
                    break;
                case Period.Medium:
                    pflucts.Add(new Fluctuation(start, Tools.RandomBetween(2, 5), Tools.RandomBetween(1.25f * trend, 2.25f * trend)));
                    break;
                case Period.Long:
                    pflucts.Add(new Fluctuation(start, Tools.RandomBetween(4, 7), Tools.RandomBetween(0.75f * trend, 1.75f * trend)));
                    break;
                case Period.OneMonth:
                    pflucts.Add(new Fluctuation(start, 1, Tools.RandomBetween(1.5f * trend, 3.5f * trend)));
                    break;
            }
        }

        /// <summary>
        /// Every active fluctuation that has started adds its trend with 15 percent jitter and uses
        /// up one round, so overlapping fluctuations stack. A true result tells the caller to skip
        /// the random noise.
        /// </summary>
        private bool ComputePriceFluctuations(ref float cprice)
        {
            bool updateApplied = false;

            for (int i = 0; i < pflucts.Count; i++)
            {
                if (pflucts[i].Active && OI2.Round >= pflucts[i].StartRound)
                {
                    cprice += Tools.RandomBetween(0.85f, 1.15f) * pflucts[i].Trend;
                    pflucts[i].DecreaseDuration();
                    updateApplied = true;
                }
            }

            return updateApplied;
        }

        /// <summary>
        /// The three weights become cumulative thresholds: for example, (0.33, 0.34, 0.33) gives
        /// 0.33, 0.67 and 1.0, so a draw of 0.5 lands in the middle band of plus or minus 1.75. A
        /// draw of exactly 0 matches no band and leaves the price unchanged.
        /// </summary>
        private void RandomPriceFluctuation(ref float cprice, Vector3 distribution)
        {
            Vector3 d = new Vector3(distribution.X, distribution.X + distribution.Y, distribution.X + distribution.Y + distribution.Z);
            float rand = Tools.RandomBetween(0, 1);

            if (rand > 0 && rand < d.X) cprice += Tools.RandomBetween(-3.0f, -1.0f);
            else if (rand >= d.X && rand < d.Y) cprice += Tools.RandomBetween(-1.75f, 1.75f);
            else if (rand >= d.Y && rand <= d.Z) cprice += Tools.RandomBetween(1f, 3.0f);
        }

        /// <summary>
        /// Averages the last four entries, for example 3, 2, 2 and 3 give 2.5. With fewer than four
        /// it returns 21.
        /// </summary>
        private float GetAveragePriceOverLast4Months(List<float> history)
        {
            if (history.Count >= 4)
            {
                float averagePrice = 0;

                for (int i = history.Count - 1; i > history.Count - 5; i--)
                {
                    averagePrice += history[i];
                }

                return averagePrice / 4f;
            }

            return 21f;
        }

        /// <summary>
        /// Demand trends are fractions applied multiplicatively, so a trend of 0.15 raises demand
        /// by 15 percent per active round.
        /// </summary>
        public void DemandFluctuation(int start, Period period, float trend)
        {
            switch (period)
            {
                case Period.Short:
                    dflucts.Add(new Fluctuation(start, Tools.RandomBetween(1, 3), Tools.RandomBetween(0.12f * trend, 0.22f * trend)));
                    break;
                case Period.Medium:
                    dflucts.Add(new Fluctuation(start, Tools.RandomBetween(2, 5), Tools.RandomBetween(0.08f * trend, 0.14f * trend)));
                    break;
                case Period.Long:
                    dflucts.Add(new Fluctuation(start, Tools.RandomBetween(4, 7), Tools.RandomBetween(0.06f * trend, 0.10f * trend)));
                    break;
                case Period.OneMonth:
                    dflucts.Add(new Fluctuation(start, 1, Tools.RandomBetween(0.20f * trend, 0.30f * trend)));
                    break;
            }
        }

        private bool ComputeDemandFluctuations(ref int cdemand)
        {
            bool updateApplied = false;

            for (int i = 0; i < dflucts.Count; i++)
            {
                if (dflucts[i].Active && OI2.Round >= dflucts[i].StartRound)
                {
                    // Each active fluctuation compounds and truncates to int, so two fluctuations
                    // of 0.1 give 1.1 * 1.1 = 1.21 times the demand.
                    cdemand = (int)(cdemand * (1 + dflucts[i].Trend));
                    dflucts[i].DecreaseDuration();
                    updateApplied = true;
                }
            }

            return updateApplied;
        }

        /// <summary>
        /// Used when no demand fluctuation is active; the factors are narrower on the downside than
        /// those of the initial history.
        /// </summary>
        private void SteadyDemandGrowth(ref int cdemand)
        {
            int r = Tools.RandomBetween(0, 6);
            if (r == 0) cdemand = (int)(cdemand * Tools.RandomBetween(0.965f, 0.995f));
            else if (r == 1 || r == 2) cdemand = (int)(cdemand * Tools.RandomBetween(0.98f, 1.035f));
            else cdemand = (int)(cdemand * Tools.RandomBetween(1.01f, 1.07f));
        }

        /// <summary>
        /// Appends one month of demand and price. The supply ratio is taken from last month's
        /// figures against the previous demand before demand is updated. Demand then changes
        /// through fluctuations or steady growth, is eased back above 90 percent of MaxOilVolume,
        /// and is clamped to 300000..MaxOilVolume. Price is lowered by oversupply or otherwise
        /// given balanced noise, then moved by fluctuations or by noise weighted slightly downward.
        /// </summary>
        public void EconomicGrowth()
        {
            float cprice = prices[prices.Count - 1];
            int cdemand = demands[demands.Count - 1];

            float supplyDemandRatio = 0f;
            // The average supply per seller is divided by the current demand; with no sellers the
            // ratio stays 0 and the price gets random noise instead.
            if (continent.LastMonthSellers != 0) supplyDemandRatio = (continent.LastMonthTotalSupplies / continent.LastMonthSellers) / (float)cdemand;

            if (!ComputeDemandFluctuations(ref cdemand)) SteadyDemandGrowth(ref cdemand);

            if (cdemand > continent.MaxOilVolume * 0.9f)
            {
                cdemand = (int)(cdemand * Tools.RandomBetween(0.945f, 0.995f));
            }

            this.demands.Add(MathHelper.Clamp(cdemand, 300000, continent.MaxOilVolume));

            // Now we lower the oil price if the oil supply is higher than the demand
            if (supplyDemandRatio > 0)
            {
                // A ratio at or above 1 applies the full cut; smaller ratios scale it down
                // proportionally.
                cprice -= MathHelper.Clamp(supplyDemandRatio, 0, 1) * Tools.RandomBetween(2f * Tools.GetPriceX2(cprice), 4.25f * Tools.GetPriceX2(cprice));
            }
            else
            {
                RandomPriceFluctuation(ref cprice, new Vector3(0.33f, 0.34f, 0.33f));
            }

            if (!ComputePriceFluctuations(ref cprice))
            {
                RandomPriceFluctuation(ref cprice, new Vector3(0.34f, 0.35f, 0.31f));
            }

            // Only the clamped price is stored, so price history never leaves 2..21.
            this.prices.Add(MathHelper.Clamp(cprice, 2, 21));

            // Starts a short-term price fluctuation when the average price is under 2.5 over the last 4 months
            if (GetAveragePriceOverLast4Months(prices) <= 2.5f) PriceFluctuation(OI2.Round, Period.OneMonth, 1);
            if (GetAveragePriceOverLast4Months(prices) >= 20.5f) PriceFluctuation(OI2.Round, Period.OneMonth, -1);

            // Supplies are cleared for the next month's accumulation; LastMonthSellers is left
            // unchanged here.
            continent.LastMonthTotalSupplies = 0;
        }

        //####################################################################
        // Getter/Setter
        //####################################################################
        public Continent Continent
        {
            get { return continent; }
        }

        public int CurrentPrice
        {
            get { return (int)MathHelper.Clamp(prices[prices.Count - 1], 2, 21); }
        }

        public int[] PriceTrend
        {
            get
            {
                int[] trend = new int[12];
                // The last twelve prices, oldest first, truncated to int; this relies on the
                // history holding at least twelve entries, which the constructor guarantees.
                for (int i = 0; i < 12; i++) trend[i] = (int)MathHelper.Clamp(prices[prices.Count - 12 + i], 2, 21);
                return trend;
            }
        }

        public int CurrentDemand
        {
            get { return demands[demands.Count - 1]; }
        }

        public Int32[] DemandTrend
        {
            get
            {
                Int32[] trend = new Int32[12];
                // The last twelve demands, oldest first.
                for (int i = 0; i < 12; i++) trend[i] = demands[demands.Count - 12 + i];
                return trend;
            }
        }
    }
}
