using System;
using UnityEngine;

/// <summary>
/// Selectable upgrade which boost virus-making rate.
/// </summary>
public class FacilityUpgrade
{
    public readonly FacilityUpgradeType type;
    public readonly Facility facility;
    public readonly string title;
    public readonly string descFormat;
    public readonly string flavor;
    public readonly double effect;
    public readonly int openCondition;
    public readonly double baseCost;

    public FacilityUpgrade(FacilityUpgradeType type, FacilityType facilityType, double effect, int openCondition, string title, string descFormat, string flavor)
    {
        this.type = type;

        this.facility = FacilityManager.instance.facilities[facilityType];
        this.title = title;
        var percentageText = "{0}배";
        this.descFormat = descFormat.Replace(percentageText, "<color=#47FFCAFF>" + percentageText + "</color>");
        this.flavor = flavor;
        this.effect = effect;
        this.openCondition = openCondition;

        this.baseCost = Math.Round(facility.baseCost * (Math.Pow(facility.costExponential, openCondition) - 1) / (facility.costExponential - 1) * 0.5d);
        purchased = false;

        SetCosts();
    }

    public double cost { get; private set; }
    public bool purchased { get; private set; }

    /// <summary>
    /// Sets prices based on <see cref="AbilityType.Rebate"/> level.
    /// </summary>
    public void UpdateCostBuff()
    {
        SetCosts();
    }

    /// <summary>
    /// Apply upgrade effect on facility.
    /// </summary>
    public void Purchase()
    {
        purchased = true;

        facility.ApplyUpgrade(effect);
    }

    /// <summary>
    /// Reset upgrade data to basic values.
    /// </summary>
    public void Reset()
    {
        purchased = false;

        SetCosts();
    }

    /// <summary>
    /// Actual routine to set prices based on <see cref="AbilityType.Rebate"/> level.
    /// </summary>
    private void SetCosts()
    {
        cost = baseCost / (AbilityManager.instance.abilities[AbilityType.Rebate].effect * 0.01 + 1);
    }
}
