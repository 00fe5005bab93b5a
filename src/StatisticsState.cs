/*
 * Three statistics views, Analysis, Cash and Investments, numbered 0 to 2 by default.
 */
namespace OI2
{
    public enum StatisticsState
    {
        Analysis,
        Cash,
        Investments
    }
}
