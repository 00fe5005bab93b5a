/*
 * Five sabotage setup steps, Duration, Company, Target, Continent and Confirmation, numbered 0 to
 * 4.
 */
namespace OI2
{
    public enum SabotageState
    {
        Duration,
        Company,
        Target,
        Continent,
        Confirmation
    }
}
