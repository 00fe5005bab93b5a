/*
 * Two plane states, Waiting and Flying, where Waiting is the default zero value.
 */
namespace OI2
{
    public enum PlaneState
    {
        Waiting,
        Flying
    }
}
