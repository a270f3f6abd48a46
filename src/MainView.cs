/*
 * Drives the main screen's bottom sheet. Tab buttons call SelectPanel, which shows one sub-panel
 * at a time and animates the body's top anchor to that panel's height, or collapses the sheet when
 * the open tab is pressed again. MaximizePanel toggles between the panel height and 85% of the
 * parent's height. The store tab opens as a separate overlay and leaves the current panel alone.
 * Experience labels refresh on Fatirus calorie events, and a fade plays on expected-level changes;
 * panel contents are set up in Initialize once GameManager raises OnInitialized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MainView : MonoBehaviour
{
    [SerializeField] private Fatirus fatirus;
    [SerializeField] private RectTransform body;
    [SerializeField] private FatirusPanel fatirusPanel;
    [SerializeField] private FacilityPanel facilityPanel;
    [SerializeField] private ResearchPanel researchPanel;
    [SerializeField] private ConquerPanel conquerPanel;
    [SerializeField] private StorePanel storePanel;

    [SerializeField] private List<TabIconSwitch> tabIconSwitches;

    [SerializeField] private Text levelNameLabel;
    [SerializeField] private Text experienceProgressLabel;
    [SerializeField] private Image experienceGauge;
    [SerializeField] private CanvasGroup levelupEffect;


    /// <summary>
    /// Sub-panel by tab type; the store is registered too but handled separately in SelectPanel.
    /// </summary>
    private Dictionary<MainViewSubPanelType, MainViewSubPanel> subPanels = new Dictionary<MainViewSubPanelType, MainViewSubPanel>();
    private Dictionary<MainViewSubPanelType, TabIconSwitch> iconSwitch = new Dictionary<MainViewSubPanelType, TabIconSwitch>();

    /// <summary>
    /// Tab currently shown; int.MaxValue cast to the enum marks that none is open, so no dictionary
    /// key matches it.
    /// </summary>
    private MainViewSubPanelType currentSubPanelType;

    /// <summary>
    /// The single running height animation, replaced on each AdjustHeight call.
    /// </summary>
    private Coroutine heightAnimation;
    /// <summary>
    /// Body anchorMax.y when the panel is maximized.
    /// </summary>
    private readonly float maxHeight = 0.85f;

    /// <summary>
    /// Flipped only when a maximize animation finishes and cleared after each tab change.
    /// </summary>
    private bool maximized;
    private Coroutine effectCoroutine;

    private void Awake()
    {
        GameManager.instance.OnInitialized += Initialize;

        subPanels = new Dictionary<MainViewSubPanelType, MainViewSubPanel>();
        subPanels.Add(MainViewSubPanelType.FatirusPanel, fatirusPanel);
        subPanels.Add(MainViewSubPanelType.FacilityPanel, facilityPanel);
        subPanels.Add(MainViewSubPanelType.ResearchPanel, researchPanel);
        subPanels.Add(MainViewSubPanelType.ConquerPanel, conquerPanel);
        subPanels.Add(MainViewSubPanelType.StorePanel, storePanel);

        fatirusPanel.gameObject.SetActive(true);
        facilityPanel.gameObject.SetActive(false);
        researchPanel.gameObject.SetActive(false);
        conquerPanel.gameObject.SetActive(false);
        storePanel.gameObject.SetActive(false);

        // Every tab type needs a TabIconSwitch; registration stops at the first one missing, so
        // later types get no entry.
        foreach (MainViewSubPanelType type in Enum.GetValues(typeof(MainViewSubPanelType)))
        {
            var icon = tabIconSwitches.Find(x => x.type == type);
            if (icon == null)
            {
                Debug.LogErrorFormat("Icon Switch for {0} is null.", type);
                return;
            }

            iconSwitch.Add(type, icon);
        }
    }

    /// <summary>
    /// Handlers are attached only while enabled and removed in OnDisable, so a disabled view
    /// receives no updates.
    /// </summary>
    private void OnEnable()
    {
        fatirus.OnCalorieChanged += UpdateExperiences;
        fatirus.OnExpectedLevelChanged += PlayLevelupEffect;
    }
    private void OnDisable()
    {
        fatirus.OnCalorieChanged -= UpdateExperiences;
        fatirus.OnExpectedLevelChanged -= PlayLevelupEffect;
    }

    private void Initialize()
    {
        fatirusPanel.Initialize();
        facilityPanel.Initialize();
        researchPanel.Initialize();

        levelNameLabel.text = $"Lv. <color=#47FFCAFF>{fatirus.level}</color>   {fatirus.name} Virus";
        UpdateExperiences();

        iconSwitch[MainViewSubPanelType.FatirusPanel].On();
    }

    /// <summary>
    /// Called by tab buttons with the enum index; out-of-range indices are ignored.
    /// </summary>
    public void SelectPanel(int index)
    {
        if (index < 0 || index >= Enum.GetValues(typeof(MainViewSubPanelType)).Length) return;

        MainViewSubPanelType type = (MainViewSubPanelType)index;
        if(type == MainViewSubPanelType.StorePanel)
        {
            // The store icon stays highlighted until the store calls back on close.
            iconSwitch[MainViewSubPanelType.StorePanel].On();
            storePanel.Open(() => { iconSwitch[MainViewSubPanelType.StorePanel].Off(); });
        }
        else
        {
            // All highlights go off first; the chosen tab turns its own back on below.
            iconSwitch.Values.ToList().ForEach(x => x.Off());
            if (currentSubPanelType == type)
            {
                MainViewSubPanel currentSubPanel = subPanels[currentSubPanelType];
                currentSubPanel.gameObject.SetActive(false);
                currentSubPanelType = (MainViewSubPanelType)int.MaxValue;
                AdjustHeight(0);
                maximized = false;
            }
            else
            {
                if (subPanels.TryGetValue(currentSubPanelType, out var lastPanel))
                    lastPanel.gameObject.SetActive(false);

                MainViewSubPanel selectedSubPanel = subPanels[type];
                selectedSubPanel.gameObject.SetActive(true);
                iconSwitch[type].On();
                // After the animation, bottom padding becomes scroll view height minus its y
                // offset minus body height, e.g. 1000 − (−100) − 800 = 300.
                AdjustHeight(selectedSubPanel.panelHeight, () => { 
                    selectedSubPanel.content.padding = new RectOffset(0, 0, 0, (int)(selectedSubPanel.scrollView.rect.height - selectedSubPanel.scrollView.anchoredPosition.y - body.rect.size.y));
                    maximized = false;
                });
                // Set at once, while the padding callback runs only when the animation ends.
                currentSubPanelType = type;
            }
        }
    }

    /// <summary>
    /// Toggles the open panel between its own height and maxHeight; a tab must be open, since the
    /// lookup uses currentSubPanelType.
    /// </summary>
    public void MaximizePanel()
    {
        MainViewSubPanel subPanel = subPanels[currentSubPanelType];
        AdjustHeight(maximized ? subPanel.panelHeight : maxHeight, () =>
        {
            subPanel.content.padding = new RectOffset(0, 0, 0, (int)(subPanel.scrollView.rect.height - subPanel.scrollView.anchoredPosition.y - body.rect.size.y));
            maximized = !maximized;
        });

    }

    /// <summary>
    /// Stopping the previous animation also drops its Done callback; the ratio is clamped to 0..1.
    /// </summary>
    private void AdjustHeight(float ratio, Action Done = null)
    {         
        SoundManager.instance.PlayEffect(SfxType.Tab);

        if (heightAnimation != null) StopCoroutine(heightAnimation);
        heightAnimation = StartCoroutine(AnimateHeight(Mathf.Clamp01(ratio), Done));
    }

    /// <summary>
    /// Moves anchorMax.y linearly from its current value to newRatio over 0.15 s, then snaps
    /// exactly to newRatio and calls Done.
    /// </summary>
    private IEnumerator AnimateHeight(float newRatio, Action Done)
    {
        float updateTime = 0f;
        float curRatio = body.anchorMax.y;

        while (true)
        {
            updateTime = Mathf.Clamp01(updateTime + Time.deltaTime / 0.15f);
            body.anchorMax = new Vector2(body.anchorMax.x, Mathf.Lerp(curRatio, newRatio, updateTime));

            if (updateTime >= 1)
            {
                body.anchorMax = new Vector2(body.anchorMax.x, newRatio);
                Done?.Invoke();
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Shows progress within the current level as (lifetime calories − processedExperience) /
    /// (requiredExperience − processedExperience): 2500 with 1000 processed and 3000 required gives
    /// 0.75, shown as 75.00% and used as the gauge fill.
    /// </summary>
    private void UpdateExperiences()
    {
        experienceProgressLabel.text = string.Format("<color=#47FFCAFF>{0:F}%</color>   (<color=#47FFCAFF>{1}</color>, 예상 Lv: <color=#47FFCAFF>{2}</color>)", 
            ((fatirus.totalCalorieWholeLife - fatirus.processedExperience) / (fatirus.requiredExperience - fatirus.processedExperience) * 100),
            VirusMaker.Format(fatirus.remainingExperience, false, true), 
            fatirus.expectedLevel);
        experienceGauge.fillAmount = (float)((fatirus.totalCalorieWholeLife - fatirus.processedExperience) / (fatirus.requiredExperience - fatirus.processedExperience));
    }

    /// <summary>
    /// Restarts the fade if another level change arrives mid-animation.
    /// </summary>
    private void PlayLevelupEffect()
    {
        if (effectCoroutine != null) StopCoroutine(effectCoroutine);
        effectCoroutine = StartCoroutine(_PlayEffect());
    }

    /// <summary>
    /// Fades the level-up overlay from alpha 0.8 to 0 over 3 s.
    /// </summary>
    private IEnumerator _PlayEffect()
    {
        float updateTime = 0;

        while (true)
        {
            updateTime = Mathf.Clamp01(updateTime + Time.deltaTime / 3);
            levelupEffect.alpha = Mathf.Lerp(0.8f, 0, updateTime);

            if (updateTime >= 1)
            {
                levelupEffect.alpha = 0;
                break;
            }
            yield return null;
        }
    }
}
