/*
 * Orders continents by their economy's current demand, highest first: demand 5 against 3 returns
 * -1, which places the 5 earlier. Identical references or a null argument compare as equal.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;

namespace OI2 {
    internal class MarketDemandComparer : IComparer<Continent> {
        public int Compare(Continent c1, Continent c2) {
            if (c1 != c2 && c1 != null && c2 != null) {
                if (c1.Economy.CurrentDemand < c2.Economy.CurrentDemand) {
                    return 1;
                } else if (c1.Economy.CurrentDemand == c2.Economy.CurrentDemand) {
                    return 0;
                } else {
                    return -1;
                }
            } else {
                return 0;
            }
        }
    }
}
