using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

// The managers' tables, each made by its own Awake as the scene makes it.
public class RulesTests
{
    static T Manager<T>() where T : MonoBehaviour
    {
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    [Fact]
    public void ResearchEffectGrowsLinearlyOrExponentiallyByLevel()
    {
        Game.Prepare();
        var researches = Manager<ResearchManager>().researches;

        var tap = researches[ResearchType.FeverRequiredTap];
        tap.SetLevel(3);
        Assert.Equal(60, tap.effect, 6);
        Assert.Equal(80, tap.nextEffect, 6);
        Assert.Equal("이건 무슨 연구일 것 같아?", tap.flavor);

        var burger = researches[ResearchType.HamburgerEfficiency];
        burger.SetLevel(2);
        Assert.Equal(1.3 * 1.3 - 1, burger.effect, 6);
        Assert.Equal(1.3 * 1.3 * 1.3 - 1, burger.nextEffect, 6);
    }

    [Fact]
    public void VirusDutyTapEffectAndCostByLevel()
    {
        Game.Prepare();
        var duty = Manager<AbilityManager>().abilities[AbilityType.VirusDuty];
        Assert.True(duty.basic);
        Assert.False(duty.isPercentage);

        duty.SetLevel(1);
        Assert.Equal(1, duty.effect);
        Assert.Equal(System.Math.Round(17.3913 * 1.13), duty.cost);

        duty.SetLevel(10);
        Assert.Equal(20, duty.effect);      // doubled every 10 levels
        Assert.Equal(System.Math.Round(17.3913 * System.Math.Pow(1.13, 10)), duty.cost);
    }

    [Fact]
    public void ChickenBuffFollowsChickenEfficiencyNotTheFeverResearch()
    {
        Game.Prepare();
        Manager<AbilityManager>();
        var researches = Manager<ResearchManager>().researches;
        Manager<FeverBox>();
        var facilities = Manager<FacilityManager>();
        var chicken = facilities.facilities[FacilityType.Chicken];

        researches[ResearchType.ChickenBuffetEfficiency].SetLevel(5);
        facilities.SetEffectBuff();
        Assert.Equal(1, chicken.effectBuff, 6);

        researches[ResearchType.ChickenEfficiency].SetLevel(1);
        facilities.SetEffectBuff();
        Assert.Equal(1.3, chicken.effectBuff, 6);
    }

    [Fact]
    public void SimpleJsonReadsAServerAnswer()
    {
        var node = JSON.Parse("{\"result\":6,\"accessToken\":\"a1\",\"refreshToken\":\"r1\"}");
        Assert.Equal(6, node["result"].AsInt);
        Assert.Equal("a1", (string)node["accessToken"]);
        Assert.False(!node["refreshToken"]);
        Assert.True(!node["missing"]);
        Assert.Equal(0, node["missing"].AsInt);
        Assert.Null((string)node["missing"]);
    }
}
