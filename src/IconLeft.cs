/*
 * Twelve left-side icon choices, from Info and Attention to Fire, Pipeline and Question.
 */
namespace OI2
{
    public enum IconLeft
    {
        Info,
        Attention,
        Stop,
        Failed,
        Succeeded,
        Dollar,
        Fire,
        Driller,
        Bankrupt,
        Pipeline,
        Extinguish,
        Question
    }
}
