/*
 * Seven office states named after desk objects, from Briefcase (zero) to Calendar (six).
 */
namespace OI2
{
    public enum  OfficeState
    {
        Briefcase,
        Telephone,
        Drawer,
        Worldmap,
        Computer,
        Newspaper,
        Calendar
    }
}
