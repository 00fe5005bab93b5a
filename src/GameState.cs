/*
 * Top-level game phases Intro, Config and Play, where Intro is the default zero value.
 */
namespace OI2
{
    public enum GameState
    {
        Intro,
        Config,
        Play
    }
}
