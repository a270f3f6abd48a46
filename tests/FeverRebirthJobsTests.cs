using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 9, 10 and 11 (fever and ads, garnet specials, rebirth), run from the scene host/ builds against the server stand-in.
public class FeverRebirthJobsTests
{
    /// <summary>Saves a game whose fatirus list is the given one (GameManager.SaveData's layout) and loads its player.</summary>
    static Game Saved(Server server, params double[] fatirus)
    {
        var data = new GameData();
        data.fatirus.AddRange(fatirus);
        var game = new Game(server.url, Game.SavedGame(server, data));
        game.Loaded();
        return game;
    }

    static List<string> RunningFevers()
    {
        return FeverBox.instance.fevers.Values.Where(f => f.coroutine != null).Select(f => f.title).ToList();
    }

    /// <summary>Where the ads button sits: 110 hidden above the screen, -20 shown.</summary>
    static float AdsButtonY(Game game) { return Game.Private<RectTransform>(game.Get<FeverBox>(), "adsButtonBody").anchoredPosition.y; }

    /// <summary>Calories grow by the CPS the label shows (a WaitForSeconds of 0.1 s takes 3 or 4 frames of 1/30 s).</summary>
    static void AssertCaloriesGrowByTheCps(Game game)
    {
        game.fatirus.AddCalorie(1e8);
        var hamburger = FacilityManager.instance.facilities[FacilityType.Hamburger];
        FacilityManager.instance.PurchaseFacility(hamburger, LevelupType.Ten);
        Game.Step(0.3f);
        Assert.Contains("CPS: " + VirusMaker.Format(game.fatirus.autoCalorie, true, true), game.Show("cpsLabel"));
        var before = game.fatirus.ownCalorie;
        Game.Step(1);
        Assert.InRange(game.fatirus.ownCalorie - before, 0.7 * game.fatirus.autoCalorie, 1.01 * game.fatirus.autoCalorie);
    }

    [Fact]
    public void FullGaugeShowsTheAdsButtonWhoseAdStartsAFeverUntilItsEnd()
    {
        using (var server = new Server())
        {
            var game = Game.Started(server);
            game.Run("tap 1499");
            Game.Step(0.6f);
            Assert.Contains("FeverBox/tapLabel: 1499/1500", game.Show("FeverBox"));
            Assert.Equal(110f, AdsButtonY(game));

            game.Run("tap");
            Game.Step(0.6f);
            Assert.Equal(-20f, AdsButtonY(game));
            Assert.True(Game.Private<Button>(game.Get<FeverBox>(), "adsButton").interactable);
            Assert.True(game.Press("adsButton"));
            Game.Step(0.2f);
            var title = Assert.Single(RunningFevers());
            Assert.Contains("FeverBox/feverView/FeverElement(Clone)/title: " + title, game.Show("FeverBox"));
            Assert.Contains("FeverBox/tapLabel: 0/1500", game.Show("FeverBox"));
            Assert.Equal(110f, AdsButtonY(game));

            var fever = FeverBox.instance.fevers.Values.First(f => f.title == title);
            Game.Step((float)fever.duration / 2);
            Assert.InRange(game.scene.canvas.GetComponentsInChildren<FeverElement>().Single().progress.fillAmount, 0.2f, 0.8f);
            Game.Step((float)fever.duration * 1.5f);
            Assert.Empty(RunningFevers());
            Assert.Empty(game.scene.canvas.GetComponentsInChildren<FeverElement>());
        }
    }

    [Fact]
    public void GarnetSpecialsAskFirstThenThePartyAddsCaloriesAndTheCarpetBombRuns()
    {
        using (var server = new Server())
        {
            var game = Saved(server, 1e3, 1e3, 1e3, 5, 5, 1, 2, 100, 0, 0);
            Assert.Contains("specialAbilityView/caloriePartyCostLabel: 30 / 100", game.Show("FatirusPanel"));
            Assert.Equal(1.5, game.fatirus.tapCalorie);

            game.Press("caloriePartyButton");
            Game.Step(0.5f);
            Assert.Equal(new[] { "칼로리 대축제" }, game.Popups());
            game.Press("confirmButton");
            Game.Step(0.5f);
            Assert.Equal(1e3 + 1.5 * 10 * 1200, game.fatirus.ownCalorie);
            Assert.Equal(70, game.fatirus.ownGarnet);
            Assert.Contains("MessageAlert/body/message: 칼로리 대축제! / 칼로리 +18a", game.Show("MessageAlert"));

            game.Press("carpetBombButton");
            Game.Step(0.5f);
            Assert.Equal(new[] { "칼로리 융단 폭격" }, game.Popups());
            game.Press("confirmButton");
            Game.Step(0.5f);
            Assert.Equal(0, game.fatirus.ownGarnet);
            Assert.Equal(new[] { "칼로리 융단 폭격" }, RunningFevers());
            Assert.Equal(1.5 * 5, game.fatirus.tapCalorie);
            Assert.Contains("specialAbilityView/calorieCarpetBombCostLabel: 70 / 0", game.Show("FatirusPanel"));
        }
    }

    [Fact]
    public void RebirthGivesCaramelAndTheExpectedLevelAndResetsTheLife()
    {
        using (var server = new Server())
        {
            var game = Game.Started(server);
            var panel = game.Get<FatirusPanel>();
            Assert.False(Game.Private<GameObject>(panel, "rebirthView").activeSelf);
            game.fatirus.AddCalorie(2e11);
            var hamburger = FacilityManager.instance.facilities[FacilityType.Hamburger];
            FacilityManager.instance.PurchaseFacility(hamburger, LevelupType.Ten);
            AbilityManager.instance.LevelupAbility(AbilityManager.instance.abilities[AbilityType.VirusDuty], LevelupType.Ten);
            Game.Step(0.5f);
            Assert.True(Game.Private<GameObject>(panel, "rebirthView").activeSelf);

            game.Press("rebirthButton");
            Game.Step(0.5f);
            var figures = game.Show("RebirthPanel");
            Assert.Contains("RebirthPanel/ownCaramel: 카라멜 보유량: 0 → 3", figures);
            Assert.Contains("RebirthPanel/fatirusLevel: 바이러스 레벨: 1 → 9", figures);
            game.Press("yesButton");
            Game.Step(0.5f);
            Assert.True(game.Get<RebirthEffector>().gameObject.activeSelf);
            Assert.True(Game.Private<GameObject>(panel, "tapBlocker").activeSelf);

            // The game is saved and loaded again; the level label shows the new level once it is.
            Assert.True(Game.Until(() => game.Show("levelNameLabel").Contains("Lv. 9") && !Engine.requestsInFlight));
            var complete = game.Show("RebirthCompletePanel");
            Assert.Contains("RebirthCompletePanel/ownCaramel: 보유 카라멜: 8", complete);
            Assert.Contains("RebirthCompletePanel/fatirusLevel: 바이러스 레벨: 9", complete);
            Assert.True(Game.Until(() => game.Popups().Count > 0));
            Assert.Equal(new[] { "첫 진화 특전!" }, game.Popups());
            Assert.False(Game.Private<GameObject>(panel, "tapBlocker").activeSelf);
            Assert.Equal(1, game.fatirus.totalRebirthCount);
            Assert.Equal(0, game.fatirus.ownCalorie);
            Assert.Equal(0, hamburger.qty);
            Assert.Equal(1, AbilityManager.instance.abilities[AbilityType.VirusDuty].level);

            AssertCaloriesGrowByTheCps(game);
        }
    }

    [Fact]
    public void ResearchLowersTheFeverTapTarget()
    {
        using (var server = new Server())
        {
            var game = Game.Started(server);
            GameManager.instance.AddCaramel(1e5f);
            var research = ResearchManager.instance.researches[ResearchType.FeverRequiredTap];
            while (research.level == 0) ResearchManager.instance.OpenResearch();
            Assert.Contains("FeverBox/tapLabel: 0/1480", game.Show("FeverBox"));

            game.Run("tap 1479");
            Game.Step(0.6f);
            Assert.Equal(110f, AdsButtonY(game));
            game.Run("tap");
            Game.Step(0.6f);
            Assert.Equal(-20f, AdsButtonY(game));
        }
    }

    [Fact]
    public void AutoFeverStartsWithoutTheAdAndRemoveAdsAddsHeavenlyTaste()
    {
        using (var server = new Server())
        {
            var game = Game.Started(server);
            for (int i = 0; i < 5; i++) game.fatirus.PurchaseAutoFever();
            game.Run("tap 1500");
            Game.Step(0.6f);
            Assert.Single(RunningFevers());
            Assert.Equal(110f, AdsButtonY(game));
            Assert.Contains("FeverBox/tapLabel: 0/1500", game.Show("FeverBox"));

            game.fatirus.PurchaseRemoveAds();
            game.Run("tap 1500");
            Assert.Contains("존맛!!", RunningFevers());
            Game.Step(0.6f);
            Assert.Equal(110f, AdsButtonY(game));
        }
    }

    [Fact]
    public void AFeverBoughtWhileItRunsAddsItsTime()
    {
        using (var server = new Server())
        {
            var game = Saved(server, 1e3, 1e3, 1e3, 5, 5, 1, 2, 140, 0, 0);
            for (int i = 0; i < 2; i++)
            {
                game.Press("carpetBombButton");
                Game.Step(0.5f);
                game.Press("confirmButton");
                Game.Step(0.5f);
            }
            var fever = FeverBox.instance.fevers[FeverType.CarpetBomb];
            Assert.InRange((fever.expireTime - System.DateTime.Now).TotalSeconds, 1190, 1200);
            var element = Assert.Single(game.scene.canvas.GetComponentsInChildren<FeverElement>());
            Assert.Equal(10f / 1200, element.progress.fillAmount, 4);
            Assert.Equal(0, game.fatirus.ownGarnet);
        }
    }

    [Fact]
    public void TooFewGarnetsOrACancelChangesNothing()
    {
        using (var server = new Server())
        {
            var game = Saved(server, 1e3, 1e3, 1e3, 5, 5, 1, 2, 40, 0, 0);
            game.Press("carpetBombButton");
            Game.Step(0.5f);
            Assert.Equal(new[] { "가넷 부족.." }, game.Popups());
            Assert.False(game.Press("cancelButton"));
            game.Press("confirmButton");
            Game.Step(0.5f);

            game.Press("caloriePartyButton");
            Game.Step(0.5f);
            Assert.Equal(new[] { "칼로리 대축제" }, game.Popups());
            game.Press("cancelButton");
            Game.Step(0.5f);
            Assert.Empty(game.Popups());
            Assert.Empty(RunningFevers());
            Assert.Equal(40, game.fatirus.ownGarnet);
            Assert.Equal(1e3, game.fatirus.ownCalorie);
        }
    }

    [Fact]
    public void RebirthCancelledChangesNothing()
    {
        using (var server = new Server())
        {
            var game = Game.Started(server);
            game.fatirus.AddCalorie(2e11);
            Game.Step(0.5f);
            var rebirthButton = Game.Private<Button>(game.Get<FatirusPanel>(), "rebirthButton");
            game.Press("rebirthButton");
            Game.Step(0.5f);
            Assert.False(rebirthButton.interactable);
            game.Press("noButton");
            Game.Step(3);
            Assert.False(game.Get<RebirthPanel>().gameObject.activeSelf);
            Assert.False(game.Get<RebirthEffector>().gameObject.activeSelf);
            Assert.True(rebirthButton.interactable);
            Assert.Equal(0, game.fatirus.totalRebirthCount);
            Assert.Equal(1, game.fatirus.level);
            Assert.Equal(0, game.fatirus.ownCaramel);
            Assert.Equal(2e11, game.fatirus.totalCalorieThisLife);
        }
    }

    [Fact]
    public void OnlyTheFirstRebirthGivesFiveMoreCaramel()
    {
        using (var server = new Server())
        {
            var game = Saved(server, 2e11, 2e11, 2e11, 8, 8, 1, 9, 0, 0, 0);
            game.Press("rebirthButton");
            Game.Step(0.5f);
            game.Press("yesButton");
            Assert.True(Game.Until(() => game.Get<RebirthCompletePanel>().gameObject.activeSelf && !Engine.requestsInFlight));
            Game.Step(1.2f);
            Assert.Empty(game.Popups());
            Assert.Equal(2, game.fatirus.totalRebirthCount);
            Assert.Equal(8 + 3, game.fatirus.ownCaramel);
            Assert.Equal(8 + 3, game.fatirus.totalCaramel);
        }
    }

    [Fact]
    public void ProductionRunsOnceAfterTheDataIsReset()
    {
        using (var server = new Server())
        {
            var game = Game.Started(server);
            game.Press("statButton");
            Game.Step(0.5f);
            game.Press("resetDataButton");
            Assert.True(Game.Until(() => game.fatirus.ownGarnet == 0 && !Engine.requestsInFlight));
            Game.Step(0.2f);
            AssertCaloriesGrowByTheCps(game);
        }
    }
}
