/*
 * Pipeline building phases, Start, Build and Finish, numbered 0 to 2 by default.
 */
namespace OI2
{
    public enum PipelineState
    {
        Start,
        Build,
        Finish
    }
}
