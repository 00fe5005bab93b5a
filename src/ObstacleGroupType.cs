/*
 * Three obstacle group kinds, G11, G21 and G22, numbered 0 to 2.
 */
namespace OI2
{
    public enum ObstacleGroupType
    { 
        G11,
        G21,
        G22
    }
}
