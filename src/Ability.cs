/*
 * Holds one ability's fixed tuning values and derives, from its level, its current effect,
 * previews of the effect one, ten and a hundred levels ahead, and the price of the next one, ten
 * or hundred levels. The constructor, LevelUp and SetLevel each change level and then call
 * SetEffect and SetCosts, so the derived properties match the level only when it is changed
 * through them.
 */
using System;
using UnityEngine;

/// <summary>
/// Selectable ability which improve the efficiency of virus-making.
/// </summary>
public class Ability
{
    public readonly bool basic;
    public readonly AbilityType type;
    public readonly string title;
    public readonly string descFormat;
    public readonly string flavor;
    public readonly int openCondition;
    public readonly bool isPercentage;
    public readonly double costExponential;
    public readonly double baseEffect;
    public readonly double baseCost;

    public Ability(AbilityType type, string title, int openCondition, double costExponential, double baseEffect, double baseCost, bool isPercentage, string descFormat, string flavor)
    {
        // Only VirusDuty counts as basic, which switches on the stepped multiplier in SetEffect.
        this.basic = type == AbilityType.VirusDuty;
        this.type = type;
        this.title = title;
        var percentageText = isPercentage ? "{0}%" : "{0}";
        // Only exact "{0}%" or "{0}" placeholders get the color tag; a format without the matching
        // placeholder is kept unchanged.
        this.descFormat = descFormat.Replace(percentageText, "<color=#47FFCAFF>" + percentageText + "</color>");
        this.flavor = flavor;
        this.openCondition = openCondition;
        this.isPercentage = isPercentage;
        this.costExponential = costExponential;
        this.baseEffect = baseEffect;
        this.baseCost = baseCost;
        this.level = 0;
        this.cost = baseCost;

        SetEffect();
        SetCosts();
    }

    public int level { get; private set; }
    public double effect { get; private set; }
    public double effectNext1 { get; private set; }
    public double effectNext10 { get; private set; }
    public double effectNext100 { get; private set; }
    public double cost { get; private set; }
    public double cost10 { get; private set; }
    public double cost100 { get; private set; }

    /// <summary>
    /// Actual routine to level up.
    /// </summary>
    /// <param name="increase">Level increase</param>
    public void LevelUp(int increase = 1)
    {
        level += increase;

        SetEffect();
        SetCosts();
    }

    /// <summary>
    /// Actual routine to set level.
    /// </summary>
    public void SetLevel(int newLevel)
    {
        level = newLevel;

        SetEffect();
        SetCosts();
    }

    /// <summary>
    /// Set effects based on level.
    /// Apply exponential relation if the ability is basic one.
    /// </summary>
    private void SetEffect()
    {
        // The integer divisions make the basic multiplier step: it doubles every 10 levels and
        // quadruples again at every 100 and every 200. Example with baseEffect 1 at level 100: 100
        // * 2^10 * 4^1 * 4^0 = 409600.
        effect = baseEffect * level * (basic ? Math.Pow(2d, level / 10) * Math.Pow(4d, level / 100) * Math.Pow(4d, level / 200) : 1d);
        effectNext1 = baseEffect * (level + 1) * (basic ? Math.Pow(2d, (level + 1) / 10) * Math.Pow(4d, (level + 1) / 100) * Math.Pow(4d, (level + 1) / 200) : 1d);
        effectNext10 = baseEffect * (level + 10) * (basic ? Math.Pow(2d, (level + 10) / 10) * Math.Pow(4d, (level + 10) / 100) * Math.Pow(4d, (level + 10) / 200) : 1d);
        effectNext100 = baseEffect * (level + 100) * (basic ? Math.Pow(2d, (level + 100) / 10) * Math.Pow(4d, (level + 100) / 100) * Math.Pow(4d, (level + 100) / 200) : 1d);
    }

    /// <summary>
    /// Set costs for level up on each case.
    /// </summary>
    private void SetCosts()
    {
        // Price grows geometrically per level, rounded to a whole number.
        cost = Math.Round(baseCost * Math.Pow(costExponential, level));
        // Sums the next ten levels' prices as a geometric series starting from the rounded cost;
        // costExponential must differ from 1 because of the division. Example: cost 10 and
        // exponent 2 give 10 * 1023 = 10230.
        cost10 = Math.Round(cost * (Math.Pow(costExponential, 10) - 1) / (costExponential - 1));
        cost100 = Math.Round(cost * (Math.Pow(costExponential, 100) - 1) / (costExponential - 1));
    }
}
