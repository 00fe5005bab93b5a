/*
 * Shared constants: the stick dead zone and three blend speeds passed to Blender.
 */
using Microsoft.Xna.Framework;

namespace OI2
{
    public class Globals
    {
        public const float DEAD_ZONE = 0.2f;
        public const float BLEND_FACTOR_SLOW = 0.015f;
        public const float BLEND_FACTOR_MEDIUM = 0.025f;
        public const float BLEND_FACTOR_FAST = 0.035f;
    }
}
