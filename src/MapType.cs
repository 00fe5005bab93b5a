/*
 * Seven map modes for buying, selling and drilling oilfields, expertise, information, tanks and
 * oil sales.
 */
namespace OI2
{
    public enum MapType
    {
        BuyOilfield,
        SellOilfield,
        DrillOilfield,
        Expertise,
        Information,
        BuyTank,
        SellOil
    }
}
