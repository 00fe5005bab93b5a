/*
 * Four single blending kinds: fading in, fading out, saturating in and saturating out.
 */
namespace OI2
{
    public enum SingleBlendingType
    {
        FadeIn,
        FadeOut,
        SaturateIn,
        SaturateOut
    }
}
