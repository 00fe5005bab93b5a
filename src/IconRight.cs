/*
 * Four right-side icon choices: Company, TalreRen, Diskette and RetroLine, numbered 0 to 3.
 */
namespace OI2
{
    public enum IconRight 
    {
        Company ,
        TalreRen ,
        Diskette ,
        RetroLine
    }
}
