/*
 * Delegate types for completion callbacks; Drilling, for one, reports its success flag and a day
 * count through CallbackBoolInt.
 */
using Microsoft.Xna.Framework;

namespace OI2 {
    public delegate void Callback();
    public delegate void CallbackBool(bool result);
    public delegate void CallbackBoolInt(bool result, int amount);
    public delegate void CallbackInt(int result);
    public delegate void CallbackIntFloat(int days, float damage);
    public delegate void CallbackPlayerIndex(int result, PlayerIndex index);
}
