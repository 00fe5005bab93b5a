/*
 * Sorts oilfields by Damage from highest to lowest, so the most damaged come first. The same
 * instance twice, or any null argument, compares as equal.
 */
using System.Collections.Generic;

namespace OI2
{
    class OilfieldDamageComparer : IComparer<Oilfield>
    {
        #region IComparer<Oilfield> Members

        public int Compare(Oilfield of1, Oilfield of2)
        {
            // For damage 0.8 against 0.3 the result is -1, which puts the 0.8 field first; a null
            // argument returns 0 instead of sorting nulls to either end.
            if ((of1 != of2) && (of1 != null) && (of2 != null))
            {
                if (of1.Damage < of2.Damage)
                {
                    return 1;
                }
                else if (of1.Damage == of2.Damage)
                {
                   return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return 0;
            }
        }

        #endregion
    }
}
