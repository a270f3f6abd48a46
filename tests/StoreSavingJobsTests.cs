using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// Jobs 12-14, 16 and 19-21 (store, saving, news, side panels, touch, sound, AddCaramel), run from the scene host/ builds
// against the server stand-in.
public class StoreSavingJobsTests
{
    /// <summary>What the server keeps for the player, read back as GameManager.LoadData reads it.</summary>
    static GameData ServerSave(Game game)
    {
        Assert.True(Game.Until(() => !Engine.requestsInFlight));
        string data = null;
        game.Get<NetworkManager>().Request(Api.LoadData, "{}", false, (e, json) => data = JsonUtility.FromJson<JsonGameData>(json).data);
        Assert.True(Game.Until(() => data != null));
        return JsonUtility.FromJson<GameData>(Security.Decrypt(data));
    }

    /// <summary>A product the test has paid for: the one way to the store's paid path.</summary>
    static Product Paid(string id, string receipt)
    {
        return new Product(new ProductDefinition(id, ProductType.Consumable), receipt);
    }

    [Fact]
    public void StoreAnswersUnpaidCannotRestoreAndSellsVirtualTapsForGarnets()
    {
        using (var server = new Server())
        {
            var game = Game.Started(server);
            Assert.True(game.Press("StoreTab"));
            Game.Step(0.5f);
            Assert.Contains("StorePanel/ownGarnet: 200", game.Show("ownGarnet"));

            game.Press("buyGarnet1");
            Assert.Equal(new[] { "구매 실패" }, game.Popups());
            game.Press("confirmButton");
            Game.Step(0.1f);

            var store = game.Get<StorePanel>();
            Assert.False(Game.Private<Button>(store, "restoreButton").gameObject.activeSelf);
            store.RestorePurchase();
            Assert.Equal(new[] { "복구 불가" }, game.Popups());
            game.Press("confirmButton");
            Game.Step(0.1f);

            game.Press("buyMachineTapSampler");
            Assert.Equal(new[] { "머신 탭" }, game.Popups());
            Assert.Contains("StorePanel/ownGarnet: 150", game.Show("ownGarnet"));
            Assert.Contains("FeverElement(Clone)/title: 머신 탭", game.Show("feverView"));
            Assert.InRange((FeverBox.instance.fevers[FeverType.MachineTap].expireTime - DateTime.Now).TotalHours, 23.9, 24);
            var calories = game.fatirus.ownCalorie;
            Assert.True(Game.Until(() => game.fatirus.ownCalorie >= calories + 3), "no virtual taps");

            game.Press("buyHeavyMachineTapSampler");
            Assert.Contains("StorePanel/ownGarnet: 50", game.Show("ownGarnet"));
            Assert.Contains("FeverElement(Clone)/title: 헤비머신 탭", game.Show("feverView"));
        }
    }

    [Fact]
    public void TooFewGarnetsBuyNoVirtualTaps()
    {
        using (var server = new Server())
        {
            var game = Game.Started(server);
            var store = game.Get<StorePanel>();
            game.fatirus.ConsumeGarnet(150);
            store.PurchaseByGarnet((int)GarnetProductType.HeavyMachineTapSampler);
            store.PurchaseByGarnet((int)GarnetProductType.MachineTapSampler);
            store.PurchaseByGarnet((int)GarnetProductType.MachineTapSampler);
            Assert.Equal(new[] { "가넷 부족", "머신 탭", "가넷 부족" }, game.Popups());
            Assert.Equal(0, game.fatirus.ownGarnet);
            Assert.Equal(new[] { "머신 탭" }, game.scene.canvas.GetComponentsInChildren<FeverElement>().Select(f => f.title.text));
        }
    }

    [Fact]
    public void PaidPurchaseIsVerifiedByTheServerThenRewarded()
    {
        using (var server = new Server())
        {
            var game = Game.Started(server);
            game.Press("StoreTab");
            Game.Step(0.5f);
            var store = game.Get<StorePanel>();
            var titles = new List<string>();
            foreach (StoreProductType type in Enum.GetValues(typeof(StoreProductType)))
            {
                var product = Paid(type.ToString().ToLower(), "{\"Store\":\"GooglePlay\",\"TransactionID\":\"" + type + "\"}");
                Assert.Equal(PurchaseProcessingResult.Pending, store.ProcessPurchase(new PurchaseEventArgs(product)));
                Assert.True(Game.Until(() => game.Popups().Count > 0 && !Engine.requestsInFlight), "no answer for " + type);
                titles.AddRange(game.Popups());
                game.Press("confirmButton");
                Game.Step(0.1f);
            }
            Assert.Equal(new[] { "광고 제거", "자동 피버", "머신 탭", "헤비머신 탭", "가아-넷", "가아-넷", "가아-넷", "가아-넷" }, titles);
            Assert.True(game.fatirus.removeAdsPurchased);
            Assert.False(Game.Private<GameObject>(store, "removeAdsElement").activeSelf);
            Assert.Contains("autoFeverTitle: 자동 피버 (1/5회 구매)", game.Show("StorePanel"));
            Assert.Equal(0.2, game.fatirus.autoFeverRatio);
            Assert.InRange((FeverBox.instance.fevers[FeverType.MachineTap].expireTime - DateTime.Now).TotalDays, 29.9, 30);
            Assert.InRange((FeverBox.instance.fevers[FeverType.HeavyMachineTap].expireTime - DateTime.Now).TotalDays, 29.9, 30);
            Assert.Equal(200 + 300 + 1100 + 3500 + 6000, game.fatirus.ownGarnet);
            Assert.Contains("StorePanel/ownGarnet: 11100", game.Show("ownGarnet"));
            Assert.Contains("\"TransactionID\":\"Garnet4\"", System.IO.File.ReadAllText(System.IO.Path.Combine(server.dataDir, "store.json")));
        }
    }

    [Fact]
    public void RefusedReceiptOrUnknownProductGivesNoReward()
    {
        using (var server = new Server())
        {
            var game = Game.Started(server);
            game.Press("StoreTab");
            Game.Step(0.5f);
            var store = game.Get<StorePanel>();

            store.ProcessPurchase(new PurchaseEventArgs(Paid("garnet4", null)));
            Assert.True(Game.Until(() => game.Popups().Count > 0 && !Engine.requestsInFlight));
            Assert.Equal(new[] { "구매 실패" }, game.Popups());
            game.Press("confirmButton");
            Game.Step(0.1f);

            store.ProcessPurchase(new PurchaseEventArgs(Paid("garnet9", "{}")));
            Assert.Equal(new[] { "상품 정보 없음" }, game.Popups());
            Assert.False(Engine.requestsInFlight);
            Assert.Equal(200, game.fatirus.ownGarnet);
        }
    }

    [Fact]
    public void GameIsSavedEvery120SecondsOnFocusLossOnQuitAndOnAGarnetChange()
    {
        using (var server = new Server("--token-lifetime", "2"))
        {
            var game = Game.Started(server);
            game = Game.Started(server, Engine.prefsPath);
            game.Run("tap 5");
            Game.Step(100);
            Assert.Equal(0, ServerSave(game).fatirus[2]);
            Game.Step(21);
            Assert.Equal(5, ServerSave(game).fatirus[2]);
            game.Run("tap 3");
            Game.Step(121);
            Assert.Equal(8, ServerSave(game).fatirus[2]);

            game.Run("tap 2");
            Engine.Broadcast("OnApplicationFocus", false);
            Assert.Equal(10, ServerSave(game).fatirus[2]);

            // The host's own loop quits when input ends, after the access token has expired.
            Console.SetIn(new System.IO.StringReader("wait 3\ntap 4\n"));
            Program.Main(new[] { "--server", server.url, "--prefs", Engine.prefsPath });
            game = Game.Started(server, Engine.prefsPath);
            Assert.Equal(14, game.fatirus.ownCalorie);
            game.Get<StorePanel>().PurchaseByGarnet((int)GarnetProductType.MachineTapSampler);
            Assert.Equal(150, ServerSave(game).fatirus[7]);

            // A load that failed saves nothing, though the server is back before the save interval ends.
            server.Stop();
            game = new Game(server.url, Engine.prefsPath);
            Assert.True(Game.Until(() => game.Popups().Contains("서버 문제가..")));
            server.Start();
            Game.Step(121);
            Assert.Equal(14, ServerSave(game).fatirus[2]);
        }
    }

    [Fact]
    public void ResetDataGivesAFreshGameAlsoAfterARestart()
    {
        using (var server = new Server())
        {
            var game = Game.Started(server);
            game.fatirus.AddCalorie(1e9);
            FacilityManager.instance.PurchaseFacility(FacilityManager.instance.facilities[FacilityType.Hamburger], LevelupType.Ten);
            FacilityManager.instance.PurchaseUpgrade(FacilityManager.instance.upgrades[FacilityUpgradeType.Hamburger1]);
            AbilityManager.instance.LevelupAbility(AbilityManager.instance.abilities[AbilityType.VirusDuty], LevelupType.Ten);
            GameManager.instance.AddCaramel(10);
            ResearchManager.instance.OpenResearch();
            FeverBox.instance.PurchaseFever(FeverType.MachineTap, 3600);
            Assert.True(Game.Until(() => !Engine.requestsInFlight));

            game.Press("statButton");
            Game.Step(0.5f);
            game.Press("resetDataButton");
            Assert.True(Game.Until(() => !Engine.requestsInFlight && game.fatirus.ownGarnet == 0));
            Game.Step(0.5f);
            Action fresh = () =>
            {
                Assert.Equal(0, game.fatirus.ownCalorie + game.fatirus.totalCalorieWholeLife + game.fatirus.ownCaramel + game.fatirus.ownGarnet);
                Assert.Equal(0, FacilityManager.instance.facilities[FacilityType.Hamburger].qty);
                Assert.False(FacilityManager.instance.upgrades[FacilityUpgradeType.Hamburger1].purchased);
                Assert.Equal(1, AbilityManager.instance.abilities[AbilityType.VirusDuty].level);
                Assert.Equal(0, ResearchManager.instance.GetOpenedResearchCount());
                Assert.Empty(game.scene.canvas.GetComponentsInChildren<FeverElement>());
                Assert.Contains("Fatirus/ownCalorieLabel: 0  calories\nFatirus/cpsLabel: CPS: 0", game.Show("Fatirus/"));
                Assert.Contains("tapCalorieLabel: 탭 칼로리: 1", game.Show("FatirusPanel"));
            };
            fresh();

            game = new Game(server.url, Engine.prefsPath);
            game.Loaded();
            Assert.False(game.Get<CutToon>().gameObject.activeSelf);
            fresh();
        }
    }

    [Fact]
    public void NewsTickerRotatesTipsThenProgressAndUpgradeNews()
    {
        using (var server = new Server())
        {
            var game = Game.Started(server);
            var shown = new List<string>();
            Action<float> watch = seconds =>
            {
                for (float t = 0; t < seconds; t += 0.5f)
                {
                    Game.Step(0.5f);
                    foreach (var news in game.commands.Show("NewsFeed").Select(line => line.Substring(line.IndexOf(": ") + 2)))
                        if (!shown.Skip(shown.Count - 2).Contains(news)) shown.Add(news);
                }
            };
            watch(30);
            Assert.True(shown.Count >= 3, string.Join("\n", shown));
            Assert.All(shown, news => Assert.StartsWith("[", news));

            game.fatirus.AddCalorie(2e6);
            watch(20);
            Assert.Contains("[속보] 패티러스 버거 돌풍! 지점마다 문전성시!", shown);
            Assert.DoesNotContain(shown, news => news.Contains("신생 패스트푸드"));

            game.fatirus.AddCalorie(1e9);
            FacilityManager.instance.PurchaseFacility(FacilityManager.instance.facilities[FacilityType.Hamburger], LevelupType.Ten);
            FacilityManager.instance.PurchaseUpgrade(FacilityManager.instance.upgrades[FacilityUpgradeType.Hamburger1]);
            watch(30);
            Assert.Contains("[뉴스] 패티러스 버거, 5단 치즈 버거 출시. 맛과 풍미 두 마리 토끼 다 잡아...", shown);
            Assert.Contains(shown, news => news.Contains("신생 패스트푸드"));
            Assert.DoesNotContain(shown, news => news.Contains("체인점 설립 전략"));
        }
    }

    [Fact]
    public void StatTutorialAndAchievementPanels()
    {
        using (var server = new Server())
        {
            var game = Game.Started(server);
            game.fatirus.AddCalorie(1234);
            game.Press("statButton");
            Game.Step(0.5f);
            Assert.Contains("StatPanel/calorieThisLife: 칼로리 생산 (이번 라이프): " + VirusMaker.Format(1234), game.Show("StatPanel"));
            Assert.Contains("StatPanel/nextAbility: 다음 능력치(탄소나노융합버거) 오픈 레벨: 10", game.Show("StatPanel"));
            game.Press("StatPanel/closeButton");
            Game.Step(0.5f);
            Assert.False(game.Get<StatPanel>().gameObject.activeSelf);

            game.Press("tutorialButton");
            Game.Step(0.5f);
            Func<string> page = () => game.commands.Show("pagination").Single(line => line.EndsWith("[on]"));
            Assert.Equal("TutorialPanel/pagination/toggle1: [on]", page());
            foreach (var (command, toggle) in new[] { ("press nextButton", 2), ("press nextButton", 3), ("press nextButton", 3), ("press prevButton", 2),
                ("drag pages -300", 3), ("drag pages 300", 2), ("drag pages 60", 2), ("drag pages 300", 1), ("drag pages 300", 1) })
            {
                game.Run(command);
                Game.Step(1);
                Assert.Equal("TutorialPanel/pagination/toggle" + toggle + ": [on]", page());
            }
            game.Press("TutorialPanel/closeButton");
            Game.Step(0.5f);
            Assert.False(game.Get<TutorialPanel>().gameObject.activeSelf);

            game.Press("achievementButton");
            Assert.Equal(new[] { "비극: 공사 중!" }, game.Popups());
        }
    }

    [Fact]
    public void DragThresholdFollowsTheDpiAndTheClickThatStopsAFastScrollIsIgnored()
    {
        using (var server = new Server())
        {
            Engine.dpi = 480;
            try
            {
                var game = Game.Started(server);
                Assert.Equal(6 * 480 / 150, EventSystem.current.pixelDragThreshold);
                game.Run("drag FatirusPanel/scrollView 18");
                Assert.Contains("no drag: below the drag threshold 19", game.output.ToString());

                game.Run("drag FatirusPanel/scrollView -400");
                Assert.True(game.Get<FatirusPanel>().scrollView.GetComponent<ScrollRect>().velocity.magnitude > 20);
                game.Press("infoButton");
                Game.Step(0.5f);
                Assert.False(game.Get<AbilityInfoPanel>().gameObject.activeSelf);
                game.Press("infoButton");
                Game.Step(0.5f);
                Assert.True(game.Get<AbilityInfoPanel>().gameObject.activeSelf);
            }
            finally
            {
                Engine.dpi = 320;
            }
        }
    }

    [Fact]
    public void EachSoundEventFindsItsClip()
    {
        var game = new Game("http://127.0.0.1:" + Server.FreePort());
        var sound = game.Get<SoundManager>();
        var clips = Game.Private<Dictionary<SfxType, AudioClip>>(sound, "sfxs");
        foreach (SfxType type in Enum.GetValues(typeof(SfxType)))
        {
            var field = char.ToLower(type.ToString()[0]) + type.ToString().Substring(1) + "Fx";
            Assert.Same(Game.Private<AudioClip>(sound, field), clips[type]);
            Assert.NotNull(clips[type]);
            sound.PlayEffect(type);
        }
    }

    [Fact]
    public void AddCaramelAddsCaramel()
    {
        using (var server = new Server())
        {
            var game = Game.Started(server);
            game.Press("ResearchTab");
            Game.Step(0.5f);
            GameManager.instance.AddCaramel(3);
            GameManager.instance.AddCaramel(2);
            Assert.Equal(5, game.fatirus.ownCaramel);
            Assert.Equal(5, game.fatirus.totalCaramel);
            Assert.Contains("ownCaramelLabel: 5", game.Show("ResearchPanel"));
            Assert.Contains("currentCaramelBuffLabel: 카라멜 버프: 50%", game.Show("ResearchPanel"));
            Assert.Equal(1.5, game.fatirus.tapCalorie);
        }
    }
}
