/*
 * Seven pipe shapes, where NotAllowed is zero and B4 through B2 run 3 to 6.
 */
namespace OI2
{
    public enum PipeType
    {
        NotAllowed,
        Vertical,
        Horizontal,
        B4,
        B5,
        B3,
        B2
    }
}
