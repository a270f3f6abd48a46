/*
 * Lists the nine ability kinds as an enum, whose member order sets their underlying values.
 */
using UnityEngine;
using UnityEngine.UI;

public enum AbilityType
{
    VirusDuty,
    CarbonNanoBurger,
    Rebate,
    ProfessorF,
    FatSyringe,
    PraraChicken,
    AllSeeingEye,
    FattyCataclysm,
    Capitalism,
}
