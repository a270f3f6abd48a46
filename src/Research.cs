/*
 * Holds one research item's fixed definition and its current level, and recomputes the effect at
 * the current and next level whenever the level changes.
 */
using System;

public class Research
{
    public readonly ResearchType type;
    public readonly EffectType effectType;
    public readonly string title;
    public readonly string descFormat;
    public readonly string flavor;
    public readonly bool isPercentage;
    public readonly int maxLevel;
    public readonly double effectExponential;

    public int level { get; private set; }
    public double effect { get; private set; }
    public double nextEffect { get; private set; }
    public double baseEffect;
    public double baseCost;
    public int order;
    public double cost;

    public Research(ResearchType type, EffectType effectType, string title, double baseEffect, double effectExponential, int maxLevel, bool isPercentage, string descFormat, string flavor)
    {
        this.type = type;
        this.effectType = effectType;
        this.title = title;

        // Wraps the placeholder in a color tag. With isPercentage, "{0}%" becomes
        // "<color=#47FFCAFF>{0}%</color>", so the percent sign is colored too. Text without the
        // placeholder is left unchanged.
        string format = isPercentage ? "{0}%" : "{0}";
        this.descFormat = descFormat.Replace(format, "<color=#47FFCAFF>" + format + "</color>");
        this.flavor = flavor;
        this.isPercentage = isPercentage;
        this.maxLevel = maxLevel;
        this.effectExponential = effectExponential;
        this.baseEffect = baseEffect;
        this.baseCost = 1;

        order = -1;
        level = 0;
        cost = baseCost;

        SetEffect();
    }

    public void LevelUp(int increase = 1)
    {
        level += increase;
        SetEffect();
    }

    public void SetLevel(int newLevel)
    {
        level = newLevel;
        SetEffect();
    }

    public void Reset()
    {
        order = -1;
        level = 0;
        SetEffect();
    }

    /// <summary>
    /// Exponential: baseEffect * (1 + effectExponential)^level - 1; base 1, rate 0.1 and level 2
    /// give 0.21, with a next value of 0.331. Linear: baseEffect * level; 0.05 at level 3 gives
    /// 0.15, with a next value of 0.2. Any other effect type leaves both values as they were.
    /// </summary>
    private void SetEffect()
    {
        switch(effectType)
        {
            case EffectType.Exponential:
                effect = baseEffect * Math.Pow(effectExponential + 1, level) - 1;
                nextEffect = baseEffect * Math.Pow(effectExponential + 1, level + 1) - 1;
                break;

            case EffectType.Linear:
                effect = baseEffect * level;
                nextEffect = baseEffect * (level + 1);
                break;
        }
    }
}
