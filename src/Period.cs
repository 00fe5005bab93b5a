/*
 * Four period lengths, Short, Medium and Long plus OneMonth, with ordinals 0 to 3.
 */
namespace OI2
{
    public enum Period
    {
        Short,
        Medium,
        Long,
        OneMonth
    }
}
