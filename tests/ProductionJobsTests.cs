using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 4-8 (production, facilities, upgrades, abilities, research), run from the scene host/ builds against the server stand-in.
public class ProductionJobsTests
{
    /// <summary>A returning player: the save is posted as GameManager.SaveData lays it out, then the scene loads it.</summary>
    static Game Saved(Server server, double calories, int level = 1, double caramel = 0, int[] facility = null, int[] ability = null)
    {
        var data = new GameData();
        data.fatirus.AddRange(new double[] { calories, calories, calories, caramel, caramel, 0, level, 0, 0, 0 });
        data.ability.AddRange(ability ?? new[] { 1 });
        data.facility.AddRange(facility ?? new int[0]);
        var game = new Game(server.url, Game.SavedGame(server, data));
        game.Loaded();
        return game;
    }

    static string Calories(double value) { return VirusMaker.Format(value, false, true); }

    [Fact]
    public void FacilitiesAddTheirCpsEveryTenthOfASecond()
    {
        using (var server = new Server())
        {
            var game = Saved(server, 1e9, facility: new[] { 10 });
            Assert.Contains("Fatirus/cpsLabel: CPS: 7b", game.Show("Fatirus/"));
            var before = game.fatirus.ownCalorie;
            Engine.RunFrame(0.1f);
            Assert.Equal(before + 7e5, game.fatirus.ownCalorie);
            for (int i = 0; i < 9; i++) Engine.RunFrame(0.1f);
            Assert.Equal(before + 7e6, game.fatirus.ownCalorie);
            Assert.Contains("Fatirus/ownCalorieLabel: " + Calories(before + 7e6) + "  calories", game.Show("Fatirus/"));
            Assert.True(Game.Until(() => game.Show("totalCalorieLabel").EndsWith("총 칼로리: " + Calories(game.fatirus.totalCalorieWholeLife))));
        }
    }

    [Fact]
    public void FacilitiesAreBoughtFromTheListAndTheInfoPanelAndAHiddenOneShowsPast70Percent()
    {
        using (var server = new Server())
        {
            var game = Saved(server, 6.13e9);   // the chicken's 70% is 6.132e9
            game.Press("FacilityTab");
            Game.Step(0.5f);
            var list = game.Show("facilityView");
            Assert.Contains("title: 햄버거", list);
            Assert.DoesNotContain("치킨", list);
            Assert.Contains("facilityCandidateElementCost: 8.76c", game.Show("facilityCandidateElement"));
            Assert.Contains("facilityCandidateElementEffect: CPS +300b", game.Show("facilityCandidateElement"));

            game.fatirus.AddCalorie(3e6);
            Assert.True(Game.Until(() => game.Show("facilityView").Contains("title: 치킨")));
            Assert.Contains("facilityCandidateElementCost: 841e", game.Show("facilityCandidateElement"));
            Assert.Contains("facilityCandidateElementEffect: CPS +92d", game.Show("facilityCandidateElement"));

            var hamburger = FacilityManager.instance.facilities[FacilityType.Hamburger];
            var calories = game.fatirus.ownCalorie;
            game.Press("facilityView/FacilityPanelFacility(Clone)/purchaseButton");
            Assert.Equal(1, hamburger.qty);
            Assert.Equal(calories - 2e6, game.fatirus.ownCalorie);
            Assert.Contains("qty: Qty: 1", game.Show("facilityView"));
            Assert.Contains("Fatirus/cpsLabel: CPS: 700a", game.Show("Fatirus/"));

            game.Press("facilityView/FacilityPanelFacility(Clone)/infoButton");
            Game.Step(0.5f);
            Assert.Contains("FacilityInfoPanel/purchase10Cost: " + Calories(hamburger.cost10), game.Show("FacilityInfoPanel"));
            calories = game.fatirus.ownCalorie;
            var cost10 = hamburger.cost10;
            game.Press("purchase10Button");
            Assert.Equal(11, hamburger.qty);
            Assert.Equal(calories - cost10, game.fatirus.ownCalorie);
            Assert.Contains("FacilityInfoPanel/qtyCost: [Qty: 11]  [비용: " + Calories(hamburger.cost) + "]", game.Show("FacilityInfoPanel"));
            Assert.True(hamburger.cost100 > game.fatirus.ownCalorie);
            game.Press("purchase100Button");   // too few calories: nothing bought
            Assert.Equal(11, hamburger.qty);
            game.Press("purchase1Button");
            Assert.Equal(12, hamburger.qty);
            Assert.Contains("Fatirus/cpsLabel: CPS: 8.4b", game.Show("Fatirus/"));
        }
    }

    [Fact]
    public void AnUpgradeOfferedAtItsCountMultipliesTheOutputLeavesTheListAndQueuesNews()
    {
        using (var server = new Server())
        {
            var game = Saved(server, 1e9, facility: new[] { 9 });
            const string upgradeButton = "upgradeView/FacilityPanelUpgrade(Clone)/infoButton";
            game.Press("FacilityTab");
            Game.Step(0.5f);
            Assert.False(game.Press(upgradeButton));
            game.Press("facilityView/FacilityPanelFacility(Clone)/purchaseButton");
            Assert.True(game.Press(upgradeButton));
            Game.Step(0.5f);
            Assert.Contains("FacilityUpgradeInfoPanel/title: 5단 치즈", game.Show("FacilityUpgradeInfoPanel"));
            Assert.Contains("FacilityUpgradeInfoPanel/cost: 20.304b", game.Show("FacilityUpgradeInfoPanel"));

            var calories = game.fatirus.ownCalorie;
            game.Press("FacilityUpgradeInfoPanel/purchaseButton");
            Assert.True(FacilityManager.instance.upgrades[FacilityUpgradeType.Hamburger1].purchased);
            Assert.Equal(calories - 20303718, game.fatirus.ownCalorie, 0);
            Game.Step(0.1f);
            Assert.Contains("Fatirus/cpsLabel: CPS: 14b", game.Show("Fatirus/"));
            Assert.Contains("description: 햄버거를 판매하여 14b의 칼로리를 자동으로 생산한다.", game.Show("facilityView"));
            Assert.False(game.Get<FacilityUpgradeInfoPanel>().gameObject.activeSelf);
            Assert.False(game.Press(upgradeButton));
            Assert.True(Game.Until(() => game.Show("NewsFeed").Contains("5단 치즈 버거 출시")));
        }
    }

    [Fact]
    public void AbilitiesLevelFromTheListAndTheInfoPanelUpToTheVirusLevel()
    {
        using (var server = new Server())
        {
            var game = Saved(server, 1e16, level: 25, facility: new[] { 10 });
            var list = game.Show("abilityView");
            Assert.Contains("title: 뒷거래", list);
            Assert.DoesNotContain("프로페서 F", list);   // opens at level 30

            game.Press("abilityView/FatirusPanelAbility(Clone)/levelupButton", 1);
            Assert.Equal(2, game.fatirus.tapCalorie);
            Assert.Contains("FatirusPanel/tapCalorieLabel: 탭 칼로리: 2", game.Show("FatirusPanel"));
            game.Press("abilityView/FatirusPanelAbility(Clone)/levelupButton", 2);
            Assert.Contains("level: Lv. 1 / 25", game.Show("abilityView"));
            Assert.Contains("Fatirus/cpsLabel: CPS: 7.7b", game.Show("Fatirus/"));

            game.Press("abilityView/FatirusPanelAbility(Clone)/infoButton", 3);
            Game.Step(0.5f);
            Assert.Contains("AbilityInfoPanel/levelCost: [Level: 0 / 25]  [비용: 1d]", game.Show("AbilityInfoPanel"));
            for (int i = 0; i < 3; i++) game.Press("levelup10Button");
            Assert.Contains("AbilityInfoPanel/levelCost: [Level: 20 / 25]", game.Show("AbilityInfoPanel"));
            Assert.Contains("AbilityInfoPanel/description: 시설 구입비 200% 감소", game.Show("AbilityInfoPanel"));

            Assert.Equal(Math.Round(2e6 * Math.Pow(1.15, 10) / 3), FacilityManager.instance.facilities[FacilityType.Hamburger].cost);
            Assert.Equal(20303718 / 3d, FacilityManager.instance.upgrades[FacilityUpgradeType.Hamburger1].cost, 6);
            game.Press("AbilityInfoPanel/closeButton");
            game.Press("FacilityTab");
            Game.Step(0.5f);
            Assert.Contains("cost: " + Calories(Math.Round(2e6 * Math.Pow(1.15, 10) / 3)), game.Show("facilityView"));
        }
    }

    [Fact]
    public void ResearchOpensForCaramelLevelsToItsMaxAndShowsItsInfo()
    {
        using (var server = new Server())
        {
            var game = Saved(server, 0, caramel: 1e11);
            game.Press("ResearchTab");
            Game.Step(0.5f);
            Assert.Contains("ResearchPanel/openCostLabel: 5", game.Show("ResearchPanel"));
            game.Press("openButton");
            Assert.Contains("ResearchPanel/currentStateLabel: 보유 연구과제: 1 / 19", game.Show("ResearchPanel"));
            Assert.Contains("ResearchPanel/openCostLabel: 8", game.Show("ResearchPanel"));
            game.Press("openButton");
            Assert.Contains("ResearchPanel/openCostLabel: 11", game.Show("ResearchPanel"));
            Assert.Equal(1e11 - 13, game.fatirus.ownCaramel);

            var research = ResearchManager.instance.researches.Values.Single(r => r.order == 0);
            const string levelup = "researchView/ResearchPanelResearch(Clone)/levelupButton";
            for (int level = 2; level <= research.maxLevel; level++)
            {
                var caramel = game.fatirus.ownCaramel;
                Assert.Equal(Math.Round(5 * Math.Pow(1.5, level - 1)), research.cost);
                game.Press(levelup);
                Assert.Equal(level, research.level);
                Assert.Equal(caramel - Math.Round(5 * Math.Pow(1.5, level - 1)), game.fatirus.ownCaramel);
            }
            var left = game.fatirus.ownCaramel;
            game.Press(levelup);
            Assert.Equal(research.maxLevel, research.level);
            Assert.Equal(left, game.fatirus.ownCaramel);

            game.Press("researchView/ResearchPanelResearch(Clone)/infoButton");
            Game.Step(0.5f);
            Assert.Contains("ResearchInfoPanel/title: " + research.title, game.Show("ResearchInfoPanel"));
            Assert.Contains($"ResearchInfoPanel/levelCost: [Level: {research.maxLevel} / {research.maxLevel}]", game.Show("ResearchInfoPanel"));
        }
    }

    [Fact]
    public void FacilityPricesFollowCountAndRebateAndTheAmountBought()
    {
        using (var server = new Server())
        {
            var game = Saved(server, 1e9, level: 25, facility: new[] { 5 }, ability: new[] { 1, 0, 10 });   // Rebate 10: 100% off
            var manager = FacilityManager.instance;
            var hamburger = manager.facilities[FacilityType.Hamburger];
            var cost = Math.Round(2e6 * Math.Pow(1.15, 5) / 2);
            Assert.Equal(cost, hamburger.cost);
            Assert.Equal(Math.Round(cost * (Math.Pow(1.15, 10) - 1) / 0.15), hamburger.cost10);
            Assert.Equal(Math.Round(cost * (Math.Pow(1.15, 100) - 1) / 0.15), hamburger.cost100);
            Assert.Equal(Math.Round(2e6 * (Math.Pow(1.15, 10) - 1) / 0.15 * 0.5) / 2, manager.upgrades[FacilityUpgradeType.Hamburger1].cost);

            var calories = game.fatirus.ownCalorie;
            var upgrade = manager.upgrades[FacilityUpgradeType.Hamburger4];
            manager.PurchaseUpgrade(upgrade);   // too few calories
            Assert.False(upgrade.purchased);
            manager.PurchaseFacility(hamburger, LevelupType.Hundred);
            Assert.Equal(5, hamburger.qty);
            Assert.Equal(calories, game.fatirus.ownCalorie);

            manager.PurchaseFacility(hamburger, LevelupType.One);
            Assert.Equal(6, hamburger.qty);
            Assert.Equal(calories - cost, game.fatirus.ownCalorie);
            manager.PurchaseFacility(hamburger, LevelupType.Ten);
            Assert.Equal(16, hamburger.qty);
            game.fatirus.AddCalorie(1e14);
            calories = game.fatirus.ownCalorie;
            var cost100 = hamburger.cost100;
            manager.PurchaseFacility(hamburger, LevelupType.Hundred);
            Assert.Equal(116, hamburger.qty);
            Assert.Equal(calories - cost100, game.fatirus.ownCalorie);
            Assert.Equal(Math.Round(2e6 * Math.Pow(1.15, 116) / 2), hamburger.cost);
        }
    }

    [Fact]
    public void AbilitiesButVirusDutyAreCappedByTheVirusLevelAndNeedTheCalories()
    {
        using (var server = new Server())
        {
            var game = Saved(server, 1e16, level: 25);
            var manager = AbilityManager.instance;
            var burger = manager.abilities[AbilityType.CarbonNanoBurger];
            var calories = game.fatirus.ownCalorie;
            manager.LevelupAbility(burger, LevelupType.Ten);
            Assert.Equal(calories - Math.Round(1e9 * (Math.Pow(1.3, 10) - 1) / 0.3), game.fatirus.ownCalorie);
            manager.LevelupAbility(burger, LevelupType.Ten);
            manager.LevelupAbility(burger, LevelupType.Ten);
            manager.LevelupAbility(burger, LevelupType.Hundred);
            Assert.Equal(20, burger.level);
            for (int i = 0; i < 6; i++) manager.LevelupAbility(burger, LevelupType.One);
            Assert.Equal(25, burger.level);
            Assert.Equal(Math.Round(1e9 * Math.Pow(1.3, 25)), burger.cost);
            Assert.Equal(3.5, FacilityManager.instance.facilities[FacilityType.Chicken].effectBuff, 6);

            var duty = manager.abilities[AbilityType.VirusDuty];
            manager.LevelupAbility(duty, LevelupType.Hundred);
            Assert.Equal(101, duty.level);
            game.fatirus.ConsumeCalorie(game.fatirus.ownCalorie);
            manager.LevelupAbility(duty, LevelupType.One);
            Assert.Equal(101, duty.level);
        }
    }

    [Fact]
    public void ResearchEffectsOnFeversAndFacilitiesItsLimitsAndItsPricesAfterAReload()
    {
        using (var server = new Server())
        {
            var game = Saved(server, 0, caramel: 4, facility: new[] { 10 });
            var manager = ResearchManager.instance;
            manager.OpenResearch();   // too few caramel
            Assert.Equal(0, manager.GetOpenedResearchCount());
            GameManager.instance.AddCaramel(1e6f);   // enough for the levels below whatever order the machine research opened in
            for (int i = 0; i < 20; i++) manager.OpenResearch();
            Assert.Equal(19, manager.GetOpenedResearchCount());
            Assert.Equal(1e6 + 4 - Enumerable.Range(0, 19).Sum(i => Math.Round(5 * Math.Pow(1.5, i))), game.fatirus.ownCaramel);

            Assert.Contains("FeverBox/tapLabel: 0/1480", game.Show("FeverBox"));
            var fevers = FeverBox.instance.fevers;
            Assert.Equal(36, fevers[FeverType.TapParty].duration, 6);
            Assert.Equal(4.4, fevers[FeverType.TapParty].effect, 6);
            Assert.Equal(36, fevers[FeverType.DownContract].duration, 6);
            Assert.Equal(144, fevers[FeverType.HeavenlyTaste].effect, 6);
            Assert.Equal(7e6 * 1.3, FacilityManager.instance.facilities[FacilityType.Hamburger].effect, 3);

            var machine = manager.researches[ResearchType.MachineTapEfficiency];
            for (int i = 0; i < 5; i++) manager.LevelupResearch(machine);
            Assert.Equal(5, machine.level);
            Assert.Equal(3 * 1.4, fevers[FeverType.MachineTap].effect, 6);
            var burger = manager.researches[ResearchType.HamburgerEfficiency];
            manager.LevelupResearch(burger);
            Assert.Equal(7e6 * 1.3 * 1.3, FacilityManager.instance.facilities[FacilityType.Hamburger].effect, 3);
            game.fatirus.ConsumeCaramel(game.fatirus.ownCaramel - 1);
            manager.LevelupResearch(burger);   // too few caramel
            Assert.Equal(2, burger.level);

            var costs = manager.researches.Values.Select(r => r.cost).ToList();
            bool saved = false;
            GameManager.instance.SaveData(() => saved = true);
            Assert.True(Game.Until(() => saved));
            new Game(server.url, Engine.prefsPath).Loaded();
            Assert.Equal(costs, ResearchManager.instance.researches.Values.Select(r => r.cost));
        }
    }
}
