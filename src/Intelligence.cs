/*
 * Three intelligence levels, Rookie, Skilled and Master, so higher levels have higher values.
 */
namespace OI2
{
    public enum Intelligence
    {
        Rookie,
        Skilled,
        Master
    }
}
