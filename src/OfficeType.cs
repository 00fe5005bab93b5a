/*
 * Four office variants, TypeA through TypeD, with ordinals 0 to 3.
 */
namespace OI2
{
    public enum OfficeType
    {
        TypeA,
        TypeB,
        TypeC,
        TypeD
    }
}
