/*
 * Two goal screen modes, Result and Statistics, where Result is the default zero value.
 */
namespace OI2
{
    public enum GoalsState
    {
        Result,
        Statistics
    }
}
