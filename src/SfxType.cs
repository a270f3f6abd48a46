/// <summary>
/// Eight sound effect kinds, numbered zero through seven by order.
/// </summary>
public enum SfxType
{
    Tap,
    Button,
    Tab,
    FeverStart,
    FeverShow,
    Popup,
    Alert,
    Rebirth
}
