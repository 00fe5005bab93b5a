/*
 * Tracks one continent's oil storage in barrels, along with randomized tank prices and fixed
 * service costs. Capacity and content change through AddOil, Sabotage and Destroy, while amount
 * and the totals are set from outside through properties.
 */
using Microsoft.Xna.Framework;

namespace OI2
{
    public class Tank
    {
        private ContinentType type;
        private int amount;
        private int capacity;
        private int content;
        private int tcosts;
        private int tvalue;
        private int[] prices;
        private int[] costs;

        public Tank(ContinentType type)
        {
            this.type = type;
            SetPricesAndCosts();
        }

        public void AddOil(int barrels)
        {
            // Clamps at capacity: with capacity 1,000,000 and content 900,000, adding 200,000
            // leaves 1,000,000.
            if(content+barrels <= capacity)
            {
                content += barrels;
            }
            else
            {
                content = capacity;
            }
        }

        public void Sabotage(float percent)
        {
            // percent is the fraction lost: 0.25 turns 1,000,000 capacity and 500,000 content into
            // 750,000 and 375,000, truncated toward zero.
            capacity = (int)(capacity*(1.0f-percent));
            content = (int)(content*(1.0f-percent));
        }

        /// <summary>
        /// Clears stock and totals but keeps the continent, prices and costs.
        /// </summary>
        public void Destroy()
        {
            amount = 0;
            capacity = 0;
            content = 0;
            tcosts = 0;
            tvalue = 0;
        }

        /// <summary>
        /// Depends only on its argument, which hides the type field; any other value gives 0.
        /// </summary>
        public int GetCapacity(TankType type)
        {
            switch(type)
            {
                case TankType.Recycled:
                    return 500000;
                case TankType.Average:
                    return 1000000;
                case TankType.Hightech:
                    return 2000000;
            }
            return 0; 
        }

        /// <summary>
        /// Runs from the constructor, and each further call rolls new prices.
        /// </summary>
        public void SetPricesAndCosts()
        {
            int bprice = Tools.RandomBetween(200,400);
            //[0]] - BASE
            //[1] - BASE*2
            //[2] - BASE*4
            prices = new int[3];
            prices[0] = bprice*1000;
            // Factors are truncated before the 1000 multiplier: a base of 300 and a factor of 1.9
            // give 570, so 570,000.
            prices[1] = (int)(bprice*Tools.RandomBetween(1.8f,2.0f))*1000;
            prices[2] = (int)(bprice*Tools.RandomBetween(3.8f,4.0f))*1000;
            //[*]] - SELL
            //[*]] - EMPTY
            //[*]] - REPAIR
            costs = new int[3];
            costs[0] = 15000;
            costs[1] = 25000;
            costs[2] = 40000;
        }

        public ContinentType Continent
        {
            get{return type;}
        }

        public int Amount
        {
            get{return amount;}
            set{amount = value;}
        }

        public int Content
        {
            get{return content;}
            set{content = value;}
        }

        public int Capacity
        {
            get{return capacity;}
            set{capacity = value;}
        }

        public int TotalCosts
        {
            get{return tcosts;}
            set{tcosts = value;}
        }

        public int TotalValue
        {
            get{return tvalue;}
            set{tvalue = value;}
        }

        public int[] Prices
        {
            get{return prices;}
        }

        public int[] Costs
        {
            get{return costs;}
        }
    }
}
