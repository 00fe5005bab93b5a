/*
 * Four mission kinds: Time, Capital, Bankrupt and Share, where Time is the default zero.
 */
namespace OI2
{
    public enum Mission
    {
        Time,
        Capital,
        Bankrupt,
        Share
    }
}
