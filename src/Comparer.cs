/*
 * Provides two sort orders: continents by market price, highest first, and oilfields by cost per
 * unit of theoretic output, cheapest first. Both return 0 for the same instance, or when either
 * argument is null, since a null fails the is-test.
 */
using System.Collections.Generic;

namespace OI2
{
    internal class MarketPriceComparer : IComparer<Continent>
    {
        public int Compare(Continent c1, Continent c2)
        {
            if(c1 != c2 && c1 is Continent && c2 is Continent)
            {
                // Returning 1 when c1 is cheaper places it after c2, so the order is descending by
                // CurrentPrice.
                if (c1.Economy.CurrentPrice < c2.Economy.CurrentPrice)
                {
                    return 1;
                }
                else if (c1.Economy.CurrentPrice == c2.Economy.CurrentPrice)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }

            return 0;
        }
    }

    internal class OilfieldRentabilityComparer : IComparer<Oilfield>
    {
        public int Compare(Oilfield f1, Oilfield f2)
        {
            if (f1 != f2 && f1 is Oilfield && f2 is Oilfield)
            {
                // Example: costs 100 over output 50 gives 2, and costs 90 over 60 gives 1.5, so
                // the second field sorts first.
                double c1 = f1.Costs / f1.TheoreticOutput;
                double c2 = f2.Costs / f2.TheoreticOutput;

                if (c1 > c2)
                {
                    return 1;
                }
                else if (c1 == c2)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }

            return 0;
        }
    }
} 
