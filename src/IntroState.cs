/*
 * Intro steps declared as Lanvotec, TalreRen and TitleScreen, numbered 0 to 2.
 */
namespace OI2
{
    public enum IntroState
    {
        Lanvotec,
        TalreRen,
        TitleScreen
    }
}
