/*
 * Orders continents by the player's cost covering, highest first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace OI2
{
    internal class MarketCostCoverComparer : IComparer<Continent>
    {
        private Player player;

        public MarketCostCoverComparer(Player player)
        {
            this.player = player;
        }
        public int Compare(Continent c1, Continent c2)
        {
            // A continent compared with itself, or a null on either side, gives 0. Example:
            // coverings 5 and 8 return 1, so c1 is placed after c2.
            if (c1 != c2 && c1 != null && c2 != null)
            {
                if (player.GetCostCovering(c1) <  player.GetCostCovering(c2))
                {
                    return 1; //Sorted in non-increasing order
                }
                else if (player.GetCostCovering(c1) == player.GetCostCovering(c2))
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
