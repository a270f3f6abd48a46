// The start: builds the game's scene the way Unity's scene file and inspector would (one object per scene
// script, prefabs, every serialized field filled, the inspector's button bindings), on the engine stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class Scene
{
    // Managers first, in an order whose Awake calls find what they need; then views and panels.
    static readonly Type[] SceneScripts =
    {
        typeof(AlertManager), typeof(SoundManager), typeof(BackbuttonManager), typeof(NetworkManager), typeof(AdsManager),
        typeof(GameManager), typeof(AbilityManager), typeof(ResearchManager), typeof(FeverBox), typeof(FacilityManager),
        typeof(Fatirus), typeof(FatirusAnimator), typeof(FatirusTapAnimator), typeof(TapReceiver), typeof(NewsFeed),
        typeof(NewsFeedProgressChecker), typeof(MainView), typeof(FatirusPanel), typeof(FacilityPanel), typeof(ResearchPanel),
        typeof(ConquerPanel), typeof(StorePanel), typeof(AbilityInfoPanel), typeof(FacilityInfoPanel), typeof(FacilityUpgradeInfoPanel),
        typeof(ResearchInfoPanel), typeof(StatPanel), typeof(TutorialPanel), typeof(AchievementPanel), typeof(RebirthPanel),
        typeof(RebirthEffector), typeof(RebirthCompletePanel), typeof(LoadingPanel), typeof(CutToon), typeof(MessageAlert),
    };

    static readonly Type[] Prefabs =
    {
        typeof(PopupAlert), typeof(FeverElement), typeof(FatirusPanelAbility), typeof(FacilityPanelFacility),
        typeof(FacilityPanelUpgrade), typeof(ResearchPanelResearch), typeof(TapCalorieIndicator), typeof(AutoTapCalorieIndicator),
    };

    // Popups and info panels start inactive, and so does what the scripts show only on demand.
    static readonly Type[] StartInactive =
    {
        typeof(AbilityInfoPanel), typeof(FacilityInfoPanel), typeof(FacilityUpgradeInfoPanel), typeof(ResearchInfoPanel),
        typeof(StatPanel), typeof(TutorialPanel), typeof(RebirthPanel), typeof(RebirthEffector), typeof(RebirthCompletePanel), typeof(CutToon),
    };

    // Where a field's object sits when not directly under its script's object.
    static readonly Dictionary<string, string> ParentField = new Dictionary<string, string>
    {
        ["content"] = "scrollView", ["abilityView"] = "content", ["specialAbilityView"] = "content", ["rebirthView"] = "content",
        ["facilityView"] = "content", ["upgradeView"] = "content", ["facilityCandidateElement"] = "content", ["researchView"] = "content",
        ["rebirthButton"] = "rebirthView", ["rebirthCaramelLabel"] = "rebirthView", ["rebirthIncreaseLabel"] = "rebirthView",
        ["caloriePartyCostLabel"] = "specialAbilityView", ["caloriePartyEffectLabel"] = "specialAbilityView",
        ["calorieCarpetBombCostLabel"] = "specialAbilityView", ["facilityCandidateElementCost"] = "facilityCandidateElement",
        ["facilityCandidateElementEffect"] = "facilityCandidateElement", ["adsButton"] = "adsButtonBody", ["message"] = "body",
        ["removeAdsCost"] = "removeAdsElement", ["labelBody"] = "labelRoot", ["label"] = "labelBody",
    };

    public readonly GameObject canvas;
    readonly GameObject prefabHolder = new GameObject("Prefabs", typeof(RectTransform));
    readonly Dictionary<Type, MonoBehaviour> scripts = new Dictionary<Type, MonoBehaviour>();
    readonly Dictionary<Type, MonoBehaviour> prefabs = new Dictionary<Type, MonoBehaviour>();
    readonly List<TabIconSwitch> tabs = new List<TabIconSwitch>();

    public T Get<T>() where T : MonoBehaviour { return (T)scripts[typeof(T)]; }

    /// <summary>Builds the scene, then makes it active: Awake and OnEnable run in the scripts' order.</summary>
    public Scene(string serverUrl)
    {
        canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        canvas.SetActive(false);
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        prefabHolder.SetActive(false);

        foreach (var type in Prefabs) prefabs[type] = Create(type, prefabHolder);
        var eventSystem = Stretched("EventSystem", canvas);
        eventSystem.AddComponent<EventSystem>();
        eventSystem.AddComponent<DragCorrector>();
        foreach (var type in SceneScripts.Take(Array.IndexOf(SceneScripts, typeof(MainView)))) scripts[type] = Create(type, canvas);
        foreach (MainViewSubPanelType type in Enum.GetValues(typeof(MainViewSubPanelType)))
        {
            var tab = Create(typeof(TabIconSwitch), canvas, type.ToString().Replace("Panel", "Tab"));
            ((TabIconSwitch)tab).type = type;
            tabs.Add((TabIconSwitch)tab);
        }
        foreach (var type in SceneScripts.Skip(Array.IndexOf(SceneScripts, typeof(MainView)))) scripts[type] = Create(type, canvas);
        var alwaysOnTop = Stretched("AlwaysOnTopCanvas", canvas);

        Set(Get<NetworkManager>(), "serverUrl", serverUrl);
        Set(Get<AlertManager>(), "alwaysOnTopCanvas", alwaysOnTop.transform);
        foreach (var s in scripts.Values.Concat(prefabs.Values).Concat(tabs)) Fill(s);
        foreach (var panel in scripts.Values.OfType<MainViewSubPanel>())
        {
            panel.panelHeight = 0.55f;
            Set(panel, "mainViewBody", Field<RectTransform>(Get<MainView>(), "body"));
            var scroll = panel.scrollView.gameObject.AddComponent<ScrollRect>();
            scroll.content = (RectTransform)panel.content.transform;
            scroll.horizontal = false;
        }
        var main = Field<RectTransform>(Get<MainView>(), "body");
        main.anchorMin = Vector2.zero;
        main.anchorMax = new Vector2(1, 0);
        var light = Field<ParticleSystem>(Get<RebirthEffector>(), "lightParticle").main;
        light.duration = 3f;
        light.startDelay = 0f;
        Field<GameObject>(Get<FatirusPanel>(), "tapBlocker").SetActive(false);
        Child(Field<GameObject>(Get<CutToon>(), "continueText"), "label", typeof(Text)).GetComponent<Text>().text = "continue";
        Child(Get<LoadingPanel>().gameObject, "label", typeof(Text)).GetComponent<Text>().text = "Loading...";
        BuildTutorialPages(Get<TutorialPanel>());
        Bind();
        foreach (var type in StartInactive) scripts[type].gameObject.SetActive(false);

        canvas.SetActive(true);
    }

    void Bind()
    {
        var main = Get<MainView>();
        foreach (var tab in tabs) Button(tab.gameObject, null, () => main.SelectPanel((int)tab.type));
        Button(main.gameObject, "maximizeButton", main.MaximizePanel);
        Button(main.gameObject, "statButton", Get<StatPanel>().Open);
        Button(main.gameObject, "tutorialButton", Get<TutorialPanel>().Open);
        Button(main.gameObject, "achievementButton", Get<AchievementPanel>().Open);
        Button(Get<StatPanel>().gameObject, "resetDataButton", Get<GameManager>().ResetData);

        foreach (var panel in new MonoBehaviour[] { Get<AbilityInfoPanel>(), Get<FacilityInfoPanel>(), Get<FacilityUpgradeInfoPanel>(),
            Get<ResearchInfoPanel>(), Get<StatPanel>(), Get<TutorialPanel>(), Get<RebirthCompletePanel>(), Get<StorePanel>() })
        {
            var close = panel.GetType().GetMethod("Close");
            Button(panel.gameObject, "closeButton", () => close.Invoke(panel, null));
        }
        var facilityInfo = Get<FacilityInfoPanel>();
        var abilityInfo = Get<AbilityInfoPanel>();
        string[] amounts = { "1", "10", "100" };
        for (int i = 0; i < 3; i++)
        {
            int index = i;
            Field<Button>(facilityInfo, "purchase" + amounts[i] + "Button").onClick.AddListener(() => facilityInfo.Purchase(index));
            Field<Button>(abilityInfo, "levelup" + amounts[i] + "Button").onClick.AddListener(() => abilityInfo.Levelup(index));
        }
        Field<Button>(Get<FacilityUpgradeInfoPanel>(), "purchaseButton").onClick.AddListener(Get<FacilityUpgradeInfoPanel>().PurchaseUpgrade);

        var fatirusPanel = Get<FatirusPanel>();
        Field<Button>(fatirusPanel, "rebirthButton").onClick.AddListener(fatirusPanel.Rebirth);
        var special = Field<GameObject>(fatirusPanel, "specialAbilityView");
        Button(special, "caloriePartyButton", fatirusPanel.DoCalorieParty);
        Button(special, "carpetBombButton", fatirusPanel.DoCalorieCarpetBomb);
        var rebirth = Get<RebirthPanel>();
        var buttons = Field<RectTransform>(rebirth, "buttonView").gameObject;
        Button(buttons, "yesButton", () => rebirth.ConfirmRebirth(true));
        Button(buttons, "noButton", () => rebirth.ConfirmRebirth(false));
        Field<Button>(Get<FeverBox>(), "adsButton").onClick.AddListener(Get<FeverBox>().ShowAds);

        var store = Get<StorePanel>();
        foreach (StoreProductType product in Enum.GetValues(typeof(StoreProductType)))
        {
            var parent = product == StoreProductType.RemoveAds ? Field<GameObject>(store, "removeAdsElement") : store.gameObject;
            if (product == StoreProductType.AutoFever) Field<Button>(store, "autoFeverButton").onClick.AddListener(() => store.Purchase((int)product));
            else Button(parent, "buy" + product, () => store.Purchase((int)product));
        }
        foreach (GarnetProductType product in Enum.GetValues(typeof(GarnetProductType)))
            Button(store.gameObject, "buy" + product, () => store.PurchaseByGarnet((int)product));
        Field<Button>(store, "restoreButton").onClick.AddListener(store.RestorePurchase);
    }

    // The tutorial's pages: a horizontal ScrollRect with PagingScrollRect, pagination toggles and next/prev buttons.
    void BuildTutorialPages(TutorialPanel tutorial)
    {
        var pages = Child(Field<RectTransform>(tutorial, "body").gameObject, "pages", typeof(ScrollRect), typeof(PagingScrollRect));
        ((RectTransform)pages.transform).sizeDelta = new Vector2(Screen.width, Screen.height * 0.5f);
        var content = (RectTransform)Child(pages, "content").transform;
        content.anchorMin = Vector2.zero;
        content.anchorMax = Vector2.one;
        content.pivot = new Vector2(0, 0.5f);
        content.sizeDelta = Vector2.zero;
        var scroll = pages.GetComponent<ScrollRect>();
        scroll.content = content;
        scroll.vertical = false;
        scroll.inertia = false;
        var pagination = Child(tutorial.gameObject, "pagination");
        for (int i = 1; i <= 3; i++)
        {
            Child(content.gameObject, "page" + i);
            Child(pagination, "toggle" + i, typeof(Toggle));
        }
        var paging = pages.GetComponent<PagingScrollRect>();
        paging.Pagination = pagination;
        paging.NextButton = Button(tutorial.gameObject, "nextButton", () => { }).gameObject;
        paging.PrevButton = Button(tutorial.gameObject, "prevButton", () => { }).gameObject;
    }

    MonoBehaviour Create(Type type, GameObject parent, string name = null)
    {
        return (MonoBehaviour)Stretched(name ?? type.Name, parent).AddComponent(type);
    }

    static GameObject Stretched(string name, GameObject parent)
    {
        var go = Child(parent, name);
        var rect = (RectTransform)go.transform;
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.sizeDelta = Vector2.zero;
        return go;
    }

    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var go = new GameObject(name, components.Prepend(typeof(RectTransform)).ToArray());
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static Button Button(GameObject parent, string name, UnityAction action)
    {
        var button = name == null ? parent.AddComponent<Button>() : Child(parent, name, typeof(Button)).GetComponent<Button>();
        button.onClick.AddListener(action);
        return button;
    }

    static T Field<T>(object script, string name) { return (T)Engine.SerializedFields(script.GetType()).First(f => f.Name == name).GetValue(script); }
    static void Set(object script, string name, object value) { Engine.SerializedFields(script.GetType()).First(f => f.Name == name).SetValue(script, value); }

    // Fills each empty serialized field the way the inspector would: the scene's instance for a script field, the
    // prefab for a prefab field, a child object with that component for a UI field, a blank placeholder for art.
    void Fill(MonoBehaviour script)
    {
        bool listElement = script.transform.parent == prefabHolder.transform && !(script is PopupAlert);
        var made = new Dictionary<string, GameObject>();
        foreach (var f in Engine.SerializedFields(script.GetType()))
        {
            var current = f.GetValue(script);
            if (current != null && !(current is UnityEngine.Object o && !o)) continue;
            var t = f.FieldType;
            var parent = ParentField.TryGetValue(f.Name, out var p) && made.ContainsKey(p) ? made[p] : script.gameObject;
            object value = null;
            if (prefabs.TryGetValue(t, out var prefab)) value = prefab;
            else if (scripts.TryGetValue(t, out var instance)) value = instance;
            else if (t == typeof(List<TabIconSwitch>)) value = tabs;
            else if (t == typeof(List<Sprite>)) value = new List<Sprite> { Resources.Load<Sprite>(f.Name) };
            else if (t == typeof(RectTransform[])) value = Enumerable.Range(0, 4).Select(i => (RectTransform)Child(parent, f.Name + i).transform).ToArray();
            else if (t == typeof(Sprite)) value = Resources.Load<Sprite>(f.Name);
            else if (t == typeof(AudioClip)) value = Resources.Load<AudioClip>(f.Name);
            else if (t == typeof(GameObject)) value = made[f.Name] = Child(parent, f.Name);
            else if (t == typeof(Transform) || t == typeof(RectTransform)) value = (made[f.Name] = Child(parent, f.Name)).transform;
            else if (t == typeof(CanvasGroup) && f.Name == "root") value = script.gameObject.AddComponent<CanvasGroup>();
            else if (typeof(Component).IsAssignableFrom(t))
            {
                var go = made[f.Name] = Child(parent, f.Name);
                value = go.AddComponent(t == typeof(Button) && listElement ? typeof(ButtonInScrollRect) : t);
            }
            if (value != null) f.SetValue(script, value);
        }
    }
}
