/*
 * Four oilfield terrain kinds, Desert, Forest, Snow and Water, with ordinals 0 to 3.
 */
namespace OI2
{
    public enum OilfieldType
    {
        Desert,
        Forest,
        Snow,
        Water
    }
}
