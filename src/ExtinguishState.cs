/*
 * Three extinguishing phases, Start, Extinguish and Finish, numbered 0 to 2 by default.
 */
namespace OI2
{
    public enum ExtinguishState
    {
        Start,
        Extinguish,
        Finish
    }
}
