/*
 * Sabotage job status, Active, Canceled or Finished, where Active is the default zero value.
 */
namespace OI2
{
    public enum SabotageJobState
    {
        Active,
        Canceled,
        Finished
    }
}
