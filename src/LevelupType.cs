/// <summary>
/// Level-up step sizes; the underlying values are 0, 1 and 2, not the step counts.
/// </summary>
public enum LevelupType
{
    One,
    Ten,
    Hundred
}
