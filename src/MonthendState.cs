/*
 * Two month-end phases, CPU and Coins, where CPU is the default zero value.
 */
namespace OI2
{
    public enum MonthendState
    {
        CPU,
        Coins
    }
}
