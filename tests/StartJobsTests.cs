using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 1, 3, 15, 17 and 18, run from the scene host/ builds against the server stand-in.
public class StartJobsTests
{
    [Fact]
    public void NewPlayerSeesTheCutToonAndGets200Garnets()
    {
        using (var server = new Server())
        {
            var game = new Game(server.url);
            Assert.Contains("Loading...", game.Show("LoadingPanel"));
            game.Loaded();
            var cutToon = game.Get<CutToon>();
            Assert.True(cutToon.gameObject.activeSelf);
            var next = Game.Private<GameObject>(cutToon, "continueText");
            for (int i = 0; i < 4; i++)
            {
                Assert.True(Game.Until(() => next.activeSelf));
                game.Run("tap");
            }
            Game.Step(1);
            Assert.False(cutToon.gameObject.activeSelf);
            Assert.Equal(new[] { "신규 바이러스 혜택" }, game.Popups());
            Assert.Equal(200, game.fatirus.ownGarnet);
            Assert.True(Game.Until(() => System.IO.File.ReadAllText(System.IO.Path.Combine(server.dataDir, "store.json")).Contains("Saves\":{\"")));
        }
    }

    [Fact]
    public void ReturningPlayerGetsTheSavedGameBack()
    {
        using (var server = new Server())
        {
            var prefs = System.IO.Path.Combine(System.IO.Directory.CreateTempSubdirectory("prefs").FullName, "prefs.json");
            var game = new Game(server.url, prefs);
            game.Loaded();
            game.fatirus.AddCalorie(1e9);
            var hamburger = FacilityManager.instance.facilities[FacilityType.Hamburger];
            FacilityManager.instance.PurchaseFacility(hamburger, LevelupType.Ten);
            FacilityManager.instance.PurchaseUpgrade(FacilityManager.instance.upgrades[FacilityUpgradeType.Hamburger1]);
            AbilityManager.instance.LevelupAbility(AbilityManager.instance.abilities[AbilityType.VirusDuty], LevelupType.Ten);
            GameManager.instance.AddCaramel(10);
            ResearchManager.instance.OpenResearch();
            FeverBox.instance.PurchaseFever(FeverType.MachineTap, 3600);
            var calories = game.fatirus.ownCalorie;
            bool saved = false;
            GameManager.instance.SaveData(() => saved = true);
            Assert.True(Game.Until(() => saved));

            game = new Game(server.url, prefs);
            game.Loaded();
            Assert.False(game.Get<CutToon>().gameObject.activeSelf);
            Assert.InRange(game.fatirus.ownCalorie, System.Math.Round(calories), calories + game.fatirus.autoCalorie);
            Assert.Equal(200, game.fatirus.ownGarnet);
            Assert.Equal(10, FacilityManager.instance.facilities[FacilityType.Hamburger].qty);
            Assert.True(FacilityManager.instance.upgrades[FacilityUpgradeType.Hamburger1].purchased);
            Assert.Contains(Game.Private<List<string>>(game.Get<NewsFeed>(), "generalNewsList"), news => news.Contains("5단 치즈 버거 출시"));
            Assert.Equal(11, AbilityManager.instance.abilities[AbilityType.VirusDuty].level);
            Assert.Equal(1, ResearchManager.instance.GetOpenedResearchCount());
            Assert.Equal(5, game.fatirus.ownCaramel);
            Assert.Single(game.scene.canvas.GetComponentsInChildren<FeverElement>());
            Assert.Contains("CPS: " + VirusMaker.Format(game.fatirus.autoCalorie, true, true), game.Show("cpsLabel"));
        }
    }

    [Fact]
    public void ServerDownOrUpdateRequiredShowsAPopup()
    {
        var game = new Game("http://127.0.0.1:" + Server.FreePort());
        Assert.True(Game.Until(() => game.Popups().Contains("서버 문제가..")));
        Game.Step(0.5f);
        game.Press("confirmButton");
        Assert.True(Engine.quitRequested);

        using (var server = new Server("--required-update", "2", "--latest-version", "2.0"))
        {
            game = new Game(server.url);
            Assert.True(Game.Until(() => game.Popups().Contains("새 업데이트!")));
            Game.Step(0.5f);
            game.Press("confirmButton");
            Assert.True(Engine.quitRequested);
        }
    }

    [Fact]
    public void TapAddsTheTapCalorieShowsItAndCountsTheFeverGauge()
    {
        using (var server = new Server())
        {
            var game = Game.Started(server);
            game.fatirus.AddCalorie(100);
            AbilityManager.instance.LevelupAbility(AbilityManager.instance.abilities[AbilityType.VirusDuty], LevelupType.One);
            var before = game.fatirus.ownCalorie;
            Assert.Equal(2, game.fatirus.tapCalorie);

            game.Run("tap 3");
            Assert.Equal(before + 6, game.fatirus.ownCalorie);
            Assert.Contains("TapCalorieIndicator(Clone)/labelRoot/labelBody/label: + 2", game.Show("TapReceiver"));
            Assert.Contains("tapLabel: 3/1500", game.Show("FeverBox"));
            Game.Step(0.5f);
            Assert.Contains(VirusMaker.Format(before + 6, false, true) + "  calories", game.Show("ownCalorieLabel"));
        }
    }

    [Fact]
    public void MainViewTabsMaximizeLevelAndLevelupEffect()
    {
        using (var server = new Server())
        {
            var game = new Game(server.url);
            game.Loaded();
            var body = Game.Private<RectTransform>(game.Get<MainView>(), "body");

            Assert.True(game.Press("FacilityTab"));
            Game.Step(0.5f);
            Assert.True(game.Get<FacilityPanel>().gameObject.activeSelf);
            Assert.False(game.Get<FatirusPanel>().gameObject.activeSelf);
            Assert.Equal(0.55f, body.anchorMax.y, 3);
            game.Press("maximizeButton");
            Game.Step(0.5f);
            Assert.Equal(0.85f, body.anchorMax.y, 3);
            game.Press("FacilityTab");
            Game.Step(0.5f);
            Assert.False(game.Get<FacilityPanel>().gameObject.activeSelf);
            Assert.Equal(0f, body.anchorMax.y, 3);

            Assert.Contains("levelNameLabel: Lv. 1", game.Show("MainView"));
            game.fatirus.AddCalorie(1.5e9);
            Game.Step(0.5f);
            var effect = Game.Private<CanvasGroup>(game.Get<MainView>(), "levelupEffect");
            Assert.InRange(effect.alpha, 0.1f, 0.8f);
            Assert.Contains("experienceProgressLabel: 50.00%   (500b, 예상 Lv: 2)", game.Show("MainView"));
            Assert.Equal(0.5f, Game.Private<Image>(game.Get<MainView>(), "experienceGauge").fillAmount, 3);
            Game.Step(3);
            Assert.Equal(0f, effect.alpha);
            game.fatirus.AddCalorie(1.29e10);   // three levels at once: the gauge starts at level 5's start
            Assert.True(Game.Until(() => game.Show("MainView").Contains("예상 Lv: 5")));
            Assert.Contains("experienceProgressLabel: 80.00%", game.Show("MainView"));
        }
    }

    [Fact]
    public void BackKeyClosesThePanelElseAsksToExitAndSaves()
    {
        using (var server = new Server())
        {
            var game = Game.Started(server);
            game.Press("statButton");
            Game.Step(0.5f);
            Assert.True(game.Get<StatPanel>().gameObject.activeSelf);
            game.Run("key escape");
            Game.Step(0.5f);
            Assert.False(game.Get<StatPanel>().gameObject.activeSelf);
            Assert.Empty(game.Popups());

            game.fatirus.AddCalorie(1234);
            game.Run("key escape");
            Game.Step(0.5f);
            Assert.Equal(new[] { "게임 종료" }, game.Popups());
            game.Press("confirmButton");
            Assert.True(Game.Until(() => !Engine.requestsInFlight && game.Popups().Count == 0));
            Assert.False(Engine.quitRequested);

            game = new Game(server.url, Engine.prefsPath);
            game.Loaded();
            Assert.Equal(1234, game.fatirus.ownCalorie);
        }
    }

    [Fact]
    public void PopupsConfirmOrCancelAndMessagesQueue()
    {
        using (var server = new Server())
        {
            var game = new Game(server.url);
            game.Loaded();
            string answer = null;
            AlertManager.instance.Popup("질문", "?", null, () => answer = "yes", () => answer = "no", true);
            Game.Step(0.5f);
            Assert.Contains("PopupAlert(Clone)/cancelButton", string.Join(" ", game.scene.canvas.GetComponentsInChildren<Button>().Select(b => Commands.PathOf(b.transform, game.scene.canvas.transform))));
            game.Press("cancelButton");
            Game.Step(0.5f);
            Assert.Equal("no", answer);
            Assert.Empty(game.Popups());
            AlertManager.instance.Popup("알림", "!", null, () => answer = "yes");
            Game.Step(0.5f);
            Assert.False(game.Press("cancelButton"));
            game.Press("confirmButton");
            Assert.Equal("yes", answer);

            AlertManager.instance.Message("first");
            AlertManager.instance.Message("second");
            Game.Step(1);
            Assert.Contains("message: first", game.Show("MessageAlert"));
            Game.Step(3.5f);
            Assert.Contains("message: second", game.Show("MessageAlert"));
        }
    }
}
