/*
 * Four marking grades: None, Great, Fine and Junk, where None is the default zero.
 */
namespace OI2
{
    public enum MarkingType
    {
        None,
        Great,
        Fine,
        Junk
    }
}
