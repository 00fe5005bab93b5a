/*
 * Shared enumerations for game states, event categories, companies, continents and settings, used
 * across the screens and the economy.
 */
namespace OI2
{
    public enum AttackType { Oilfields, Tanks, Prices, Demands }
    public enum AirplaneState { Start, Result }
    public enum BalanceState { Oilfields, Tanks, Contracts, Agents }
    public enum BriefcaseState { Detonator, Ticket }
    public enum BurningState { Deco, High, Medium, Low, Destroyed, Extinguished }
    public enum CallType { Burning, Catastrophe, Contract, Penalty, Court, Receiving, TedSuccess, TedFail, DryOut, PriceAttack, DemandAttack }
    public enum Company { TransOil, AllAmerica, Explora, InterOil, Government }
    public enum ComputerState { Main, Buy, Sell }
    /// <summary>
    /// Member order matters: Economy casts random integers to ContinentType and indexes
    /// Player.Worldmap.Continents by the value cast back to int.
    /// </summary>
    public enum ContinentType { Alaska, NorthAmerica, CentralAmerica, SouthAmerica, Europe, Russia, GolfRegion, Indochine, Australia }
    public enum ContractDuration { Months6, Months12, Months18, Months24 }
    public enum CourtState { Start, Judgment, Finish }
    public enum DeliveryContractState { Available, Rejected, Unsigned, Signing, Active, Expired }
    public enum Difficulty { Easy, Medium, Hard, Impossible }
    public enum Direction { Up, Down, Left, Right }
    public enum DirectionChange { None, Left, Right }
    public enum DoubleBlendingType { Brightness, Saturation }
    public enum DrawerState { Balance, Investigation, Sabotage }
    public enum DrillerState { Waiting, Drilling, Retract, Crashed, Finished }
    public enum DrillingState { Start, Drilling, Succeeded, Failed }
    public enum DynamitState { Pocket, Set, Exploded }
    /// <summary>
    /// Explicit values usable as component draw orders; Drilling's literal 10 sits between Oilfield
    /// and Overlay.
    /// </summary>
    public enum DrawOrderType { Oilfield = 4, Overlay = 50 }
}
