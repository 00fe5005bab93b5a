/*
 * Ten event kinds covering war, oil price and demand shifts, court sentences and fires.
 */
namespace OI2
{
    public enum EventType
    {
        BeginWar,
        EndWar,
        OilPriceFall,
        OilPriceRise,
        OilDemandFall,
        OilDemandRise,
        CourtSentence,
        TankBurns,
        OilRigBurns,
        OilFieldBurns
    }
}
