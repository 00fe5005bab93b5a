/*
 * Goal outcome, either Won or Lost, where Won is the default zero value.
 */
namespace OI2
{
    public enum GoalsType
    {
        Won,
        Lost
    }
}
