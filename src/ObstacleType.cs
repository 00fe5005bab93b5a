/*
 * Three obstacle kinds, Lake, Hill and City, numbered 0 to 2 by default.
 */
namespace OI2
{
    public enum ObstacleType
    {
        Lake,
        Hill,
        City
    }
}
