/// <summary>
/// Separates exponential effects from linear ones; they take the values 0 and 1.
/// </summary>
public enum EffectType
{
    Exponential,
    Linear
}
