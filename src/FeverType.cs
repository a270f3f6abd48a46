/// <summary>
/// Eight fever kinds, numbered from zero upward in declaration order.
/// </summary>
public enum FeverType
{
    TapParty,
    ChickenBuffet,
    HeavenlyTaste,
    DownContract,
    CaramelFarming,
    MachineTap,
    HeavyMachineTap,
    CarpetBomb
}
