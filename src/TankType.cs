/*
 * Three tank grades, with Recycled at 0, Average at 1 and Hightech at 2.
 */
namespace OI2
{
    public enum TankType
    {
        Recycled,
        Average,
        Hightech
    }
}
