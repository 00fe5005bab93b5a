/*
 * Four spider states: Waiting, Down, Moving and Up, where Waiting is the default zero value.
 */
namespace OI2
{
    public enum SpiderState
    {
        Waiting,
        Down,
        Moving,
        Up
    }
}
