namespace OI2
{
    // the game's configuration as Storage keeps it in the title storage
    public class Gamedata
    {
    }
}
