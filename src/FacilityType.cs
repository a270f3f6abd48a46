/// <summary>
/// Eight facility kinds, numbered zero through seven in declaration order.
/// </summary>
public enum FacilityType
{
    Hamburger,
    Chicken,
    Scales,
    Mirror,
    Taxi,
    Sofa,
    Academy,
    Portal
}
