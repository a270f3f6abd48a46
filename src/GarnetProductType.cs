/// <summary>
/// Two garnet products, the machine tap samplers, valued 0 and 1.
/// </summary>
public enum GarnetProductType
{
    MachineTapSampler,
    HeavyMachineTapSampler
}
