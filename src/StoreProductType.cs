/// <summary>
/// Eight store products numbered zero to seven, with the four garnet packs last.
/// </summary>
public enum StoreProductType
{
    RemoveAds,
    AutoFever,
    MachineTap,
    HeavyMachineTap,
    Garnet1,
    Garnet2,
    Garnet3,
    Garnet4
}
