/*
 * Six walking states: four directions, Still and Dead, where Down is the default zero value.
 */
namespace OI2
{
    public enum WalkingState
    {
        Down,
        Up,
        Left,
        Right,
        Still,
        Dead
    }
}
