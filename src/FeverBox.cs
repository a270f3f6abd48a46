/*
 * Runs timed bonus effects called fevers. Taps fill a gauge; when it is full, a random free fever
 * starts either at once (with probability autoFeverRatio) or after the player presses a sliding
 * ads button, while paid fevers are started through PurchaseFever. StartFever adds a running
 * fever's remaining time onto the new run. The _StartFever coroutine applies the effect, shows a
 * FeverElement progress row and, when time is up, calls StopFever, which undoes the effect and
 * removes the row. The tapParty, chickenBuffet, downContract and carpetBomb properties hold the
 * active effect values and are zero while their fever is not running. Initialize must run before
 * taps count, and it restarts fevers whose saved expire time is still ahead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class FeverBox : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the instance that woke last, giving other scripts a global handle.
    /// </summary>
    public static FeverBox instance = null;

    [SerializeField] private Fatirus fatirus;
    [SerializeField] private FatirusAnimator fatirusAnimator;
    [SerializeField] private TapReceiver tapReceiver;

    [SerializeField] private RectTransform adsButtonBody;
    [SerializeField] private Button adsButton;
    [SerializeField] private Image tapGauge;
    [SerializeField] private Text tapLabel;
    [SerializeField] private Transform feverView;
    [SerializeField] private FeverElement feverElementPrefab;

    /// <summary>
    /// One Fever per FeverType, filled in Awake; lookups here index it directly, so each enum value
    /// needs an entry.
    /// </summary>
    public Dictionary<FeverType, Fever> fevers = new Dictionary<FeverType, Fever>();
    /// <summary>
    /// Progress row of each running fever, added in _StartFever and destroyed in StopFever, so
    /// there is at most one row per type.
    /// </summary>
    private Dictionary<FeverType, FeverElement> feverElements = new Dictionary<FeverType, FeverElement>();
    /// <summary>
    /// Running non-paid fevers; the character animator is told it is in fever state while this list
    /// is non-empty.
    /// </summary>
    private List<FeverType> activeFeversForAnimation = new List<FeverType>();

    private int currentTapCount;
    private int targetTapCount;
    /// <summary>
    /// Taps needed before research reduces the count; SetFeverInfo subtracts the FeverRequiredTap
    /// effect to get targetTapCount.
    /// </summary>
    private int baseTargetTapCount = 1500;
    private bool isInitialized;

    /// <summary>
    /// True from the moment the gauge fills until a non-paid fever starts; taps are ignored
    /// meanwhile.
    /// </summary>
    private bool feverGaugeFull;

    /// <summary>
    /// Each is set to its fever's effect when the fever starts and reset to 0 when it stops;
    /// production or cost is recalculated after each change.
    /// </summary>
    public double tapParty { get; private set; }
    public double chickenBuffet { get; private set; }
    public double downContract { get; private set; }
    public double carpetBomb { get; private set; }

    /// <summary>
    /// Anchored y of the ads button when parked off screen and when shown.
    /// </summary>
    private float adsButtonHidePosition = 110f;
    private float adsButtonShowPosition = -20f;

    [SerializeField] private float transitionSpeed = 0.5f;

    private void Awake()
    {
        instance = this;

        fevers.Add(FeverType.TapParty, new Fever(FeverType.TapParty, "탭 파티", 30, 4, false));
        fevers.Add(FeverType.ChickenBuffet, new Fever(FeverType.ChickenBuffet, "치킨 뷔페", 30, 4, false));
        fevers.Add(FeverType.HeavenlyTaste, new Fever(FeverType.HeavenlyTaste, "존맛!!", 1, 120, false));
        fevers.Add(FeverType.DownContract, new Fever(FeverType.DownContract, "다운계약서", 30, 1, false));
        fevers.Add(FeverType.CaramelFarming, new Fever(FeverType.CaramelFarming, "카라멜 변이", 1, 0.01, false));

        fevers.Add(FeverType.MachineTap, new Fever(FeverType.MachineTap, "머신 탭", 2.592E+06, 3, true)); // 한달
        fevers.Add(FeverType.HeavyMachineTap, new Fever(FeverType.HeavyMachineTap, "헤비머신 탭", 2.592E+06, 10, true)); // 한달
        fevers.Add(FeverType.CarpetBomb, new Fever(FeverType.CarpetBomb, "칼로리 융단 폭격", 600, 4, true));

        // Checks that every FeverType got an entry, since later code indexes fevers by any enum
        // value.
        if(fevers.Count != Enum.GetValues(typeof(FeverType)).Length)
        {
            Debug.LogError("FeverBox Initialization Failed");
            return;
        }
    }

    public void Initialize(List<string> loadedExpireTimes)
    {
        // Stops anything left running by an earlier call; StopFever returns at once for types with
        // no coroutine.
        fevers.Values.ToList().ForEach(x => StopFever(x.type));

        currentTapCount = 0;
        tapParty = 0;
        chickenBuffet = 0;
        downContract = 0;
        SetFeverInfo();
        feverGaugeFull = false;

        // Entry i is taken as the expire time of the fever whose enum value is i, so the saved
        // list must follow enum order and hold no more entries than there are types;
        // DateTime.Parse throws on text it cannot read.
        for (int i = 0; i < loadedExpireTimes.Count; i++)
        {
            Fever fever = fevers[(FeverType)i];
            fever.expireTime = DateTime.Parse(loadedExpireTimes[i]);
        }

        adsButtonBody.gameObject.SetActive(true);
        adsButtonBody.anchoredPosition = new Vector2(adsButtonBody.anchoredPosition.x, adsButtonHidePosition);

        foreach (FeverType type in Enum.GetValues(typeof(FeverType)))
        {
            Fever fever = fevers[type];
            // Unexpired fevers resume with only their remaining seconds, so an expire time 12 s
            // ahead restarts a 12 s run; their effects, one-off grants included, are applied
            // again.
            if(fever.expireTime > DateTime.Now)
            {
                fever.coroutine = StartCoroutine(_StartFever(type, (fever.expireTime - DateTime.Now).TotalSeconds));
            }
        }

        // Until this is set, IncreaseFeverTapCount ignores taps.
        isInitialized = true;
    }

    /// <summary>
    /// Recomputes the tap target and fever durations and effects from research, each as base ×
    /// (research effect + 1): a base of 30 with research effect 0.5 becomes 45, and a
    /// FeverRequiredTap effect of 300 lowers the target from 1500 to 1200. Values change only when
    /// this runs.
    /// </summary>
    public void SetFeverInfo()
    {
        var researches = ResearchManager.instance.researches;

        targetTapCount = (baseTargetTapCount - (int)researches[ResearchType.FeverRequiredTap].effect);

        tapGauge.fillAmount = (float)currentTapCount / targetTapCount;
        tapLabel.text = $"{currentTapCount}/{targetTapCount}";


        // Only TapParty, ChickenBuffet and DownContract durations scale with research; other
        // durations are not touched here.
        fevers[FeverType.TapParty].duration = fevers[FeverType.TapParty].baseDuration * (researches[ResearchType.TapPartyDuration].effect + 1);
        fevers[FeverType.ChickenBuffet].duration = fevers[FeverType.ChickenBuffet].baseDuration * (researches[ResearchType.ChickenBuffetDuration].effect + 1);
        fevers[FeverType.DownContract].duration = fevers[FeverType.DownContract].baseDuration * (researches[ResearchType.DownContractDuration].effect + 1);

        fevers[FeverType.TapParty].effect = fevers[FeverType.TapParty].baseEffect * (researches[ResearchType.TapPartyEfficiency].effect + 1);
        fevers[FeverType.ChickenBuffet].effect = fevers[FeverType.ChickenBuffet].baseEffect * (researches[ResearchType.ChickenBuffetEfficiency].effect + 1);
        fevers[FeverType.HeavenlyTaste].effect = fevers[FeverType.HeavenlyTaste].baseEffect * (researches[ResearchType.HeavenlyTasteEffency].effect + 1);
        fevers[FeverType.DownContract].effect = fevers[FeverType.DownContract].baseEffect * (researches[ResearchType.DownContractEfficiency].effect + 1);
        fevers[FeverType.CaramelFarming].effect = fevers[FeverType.CaramelFarming].baseEffect * (researches[ResearchType.CaramelFarmingEfficiency].effect + 1);

        fevers[FeverType.MachineTap].effect = fevers[FeverType.MachineTap].baseEffect * (researches[ResearchType.MachineTapEfficiency].effect + 1);
        fevers[FeverType.HeavyMachineTap].effect = fevers[FeverType.HeavyMachineTap].baseEffect * (researches[ResearchType.HeavyMachineTapEfficiency].effect + 1);
    }

    /// <summary>
    /// Counts one tap toward the gauge. On reaching the target it either starts a random free fever
    /// with probability fatirus.autoFeverRatio (0.2 means one time in five) or slides in the ads
    /// button.
    /// </summary>
    public void IncreaseFeverTapCount()
    {
        if (!isInitialized || feverGaugeFull) return;

        currentTapCount += 1;


        tapGauge.fillAmount = (float)currentTapCount / targetTapCount;
        tapLabel.text = $"{currentTapCount}/{targetTapCount}";

        if (currentTapCount >= targetTapCount)
        {
            feverGaugeFull = true;
            if (UnityEngine.Random.value <= fatirus.autoFeverRatio)
            {
                FeverType type = GetRandomFeverType();
                Fever fever = fevers[type];

                StartFever(type, fever.duration);

                // With removeAdsPurchased, an extra HeavenlyTaste fever is granted alongside the
                // random one.
                if (fatirus.removeAdsPurchased)
                    StartFever(FeverType.HeavenlyTaste, fevers[FeverType.HeavenlyTaste].duration);
            }
            else
            {
                StartCoroutine(ShowAdsButton());
            }
        }
    }

    /// <summary>
    /// Ads button handler: the fever is chosen before the ad plays and started from the ad
    /// callback, or at once when ads were removed; the button hides immediately in both cases.
    /// </summary>
    public void ShowAds()
    {
        FeverType type = GetRandomFeverType();
        Fever fever = fevers[type];
        if (!fatirus.removeAdsPurchased)
        {
            AdsManager.instance.Open(AdsType.RewardedVideo, (ShowResult result) => StartFever(type, fever.duration));

        }
        else
        {
            StartFever(type, fever.duration);
        }

        HideAdsButton();
    }

    /// <summary>
    /// Starts a paid fever for the given seconds, or for its configured duration when seconds is
    /// negative (the default); non-paid types are refused with a warning.
    /// </summary>
    public void PurchaseFever(FeverType type, double seconds = -1)
    {
        if (!fevers[type].paid)
        {
            Debug.LogWarningFormat("Only paid fever can be purchased.");
            return;
        }

        seconds = seconds < 0 ? fevers[type].duration : seconds;
        StartFever(type, seconds);
    }

    /// <summary>
    /// Restarting a running fever stops it first and adds its remaining time, so 20 s left plus a
    /// new 120 s gives a 140 s run. Stopping first also removes the old progress row, so
    /// feverElements.Add in _StartFever meets no duplicate key.
    /// </summary>
    private void StartFever(FeverType type, double duration)
    {
        double originRemainingTime = 0;
        Fever fever = fevers[type];
        if (fever.coroutine != null)
        {
            StopFever(type);
            // An expire time already past adds nothing rather than a negative amount.
            originRemainingTime = (fever.expireTime < DateTime.Now) ? 0d : (fever.expireTime - DateTime.Now).TotalSeconds;
        }

        fever.coroutine = StartCoroutine(_StartFever(type, duration + originRemainingTime));
        SoundManager.instance.PlayEffect(SfxType.FeverStart);
    }

    /// <summary>
    /// Applies the effect, shows the progress row, then ticks until the run ends; duration is this
    /// run's real length and can differ from fever.duration when resumed or stacked.
    /// </summary>
    private IEnumerator _StartFever(FeverType type, double duration)
    {
        Fever fever = fevers[type];
        // expireTime is what Initialize reads back to resume a fever.
        fever.expireTime = DateTime.Now.AddSeconds(duration);

        switch (type)
        {
            case FeverType.TapParty:
                tapParty = fever.effect;
                AlertManager.instance.Message(string.Format("탭 파티!\n<color=#47FFCAFF>{0}초 간 탭 칼로리 {1}% 증가!</color>", fever.duration, tapParty * 100));
                fatirus.CalcCalorieProduction();
                break;
            case FeverType.ChickenBuffet:
                chickenBuffet = fever.effect;
                AlertManager.instance.Message(string.Format("치킨 뷔페!\n<color=#47FFCAFF>{0}초 간 시설 효율 {1}% 증가!</color>", fever.duration, chickenBuffet * 100));
                fatirus.CalcCalorieProduction();

                break;
            case FeverType.HeavenlyTaste:
                // One-off grant: the average of tap and automatic calorie rates times the effect,
                // e.g. (100 + 300) / 2 × 120 = 24000.
                double value = ((fatirus.tapCalorie + fatirus.autoCalorie) / 2) * fever.effect;
                AlertManager.instance.Message($"존맛!!\n<color=#47FFCAFF>칼로리 +{VirusMaker.Format(value, false, true)}</color>");
                fatirus.AddCalorie(value);
                break;
            case FeverType.DownContract:
                downContract = fever.effect;
                AlertManager.instance.Message(string.Format("다운 계약서!\n<color=#47FFCAFF>{0}초 간 시설 가격 {1}% 감소!</color>", fever.duration, downContract * 100));
                FacilityManager.instance.RecalcFacilityCost(false);

                break;
            case FeverType.CaramelFarming:
                // One-off grant of a fraction of total caramel, with the effect clamped to 0..1
                // and the result raised to at least 1: at effect 0.01, 500 total gives 5 and 50
                // total gives 1.
                double currentCaramel = Math.Max(fatirus.totalCaramel * Math.Min(1, Math.Max(0, fever.effect)), 1);
                AlertManager.instance.Message($"카라멜 재배!\n<color=#47FFCAFF>카라멜 +{VirusMaker.Format(currentCaramel, false, true)}</color>");
                fatirus.AddCaramel(currentCaramel);
                break;
            case FeverType.MachineTap:
            case FeverType.HeavyMachineTap:
                // The virtual-tap coroutine is kept so StopFever can end it.
                fever.activeFever = tapReceiver.StartVirtualTap((float)fever.effect);

                break;
            case FeverType.CarpetBomb:
                carpetBomb = fever.effect;
                AlertManager.instance.Message($"칼로리 융단 폭격!\n<color=#47FFCAFF>600초 간 전체 효율 400% 증가!</color>");
                fatirus.CalcCalorieProduction();
                break;
        }

        // Only free fevers consume the gauge: the tap count restarts and the fever counts toward
        // the character animation.
        if (!fever.paid)
        {
            currentTapCount = 0;
            tapGauge.fillAmount = 0;
            tapLabel.text = $"{currentTapCount}/{targetTapCount}";
            feverGaugeFull = false;
            activeFeversForAnimation.Add(type);
        }

        fatirusAnimator.SetFever(activeFeversForAnimation.Count != 0);

        FeverElement element = Instantiate(feverElementPrefab, feverView);
        // For an enum, GetHashCode gives its numeric value, so type 3 loads Icon/Fever/03.
        element.icon.sprite = Resources.Load<Sprite>($"Icon/Fever/{fever.type.GetHashCode():D2}");
        element.title.text = fever.title;
        element.progress.fillAmount = 0;
        feverElements.Add(fever.type, element);

        // When fewer seconds remain than the configured duration, as in a resumed run, the bar
        // spans the configured length and starts partly filled: 12 s left of 30 starts at 18/30 =
        // 0.6. A longer stacked run spans its own length from zero.
        double feverDuration = fever.duration > duration ? fever.duration : duration;
        double feverTime = fever.duration > duration ? fever.duration - duration : 0;

        while (true)
        {
            double remainingTime = feverDuration - feverTime;
            // Tick size shrinks as the end nears: 10 s while over ten minutes remain, 1 s while
            // over one minute remains, otherwise 0.1 s. The bar advances before each wait, so it
            // runs one tick ahead.
            float period = (remainingTime > 600) ? 10f : (remainingTime > 60) ? 1f : 0.1f;
            feverTime += period;
            element.progress.fillAmount = (float)(feverTime / feverDuration);

            if (feverTime >= feverDuration)
            {
                // Timing follows WaitForSeconds in game time, not expireTime.
                StopFever(fever.type);
                yield break;
            }
            yield return new WaitForSeconds(period);
        }
    }

    /// <summary>
    /// Undoes a running fever's effect and removes its row; HeavenlyTaste and CaramelFarming have
    /// nothing to undo.
    /// </summary>
    private void StopFever(FeverType type)
    {
        Fever fever = fevers[type];
        if (fever.coroutine == null) return;

        switch (fever.type)
        {
            case FeverType.TapParty:
                tapParty = 0;
                fatirus.CalcCalorieProduction();
                break;
            case FeverType.ChickenBuffet:
                chickenBuffet = 0;
                fatirus.CalcCalorieProduction();
                break;
            case FeverType.DownContract:
                downContract = 0;
                FacilityManager.instance.RecalcFacilityCost(false);
                break;
            case FeverType.MachineTap:
            case FeverType.HeavyMachineTap:
                if(fever.activeFever != null) StopCoroutine(fever.activeFever);
                fever.activeFever = null;
                break;
            case FeverType.CarpetBomb:
                carpetBomb = 0;
                fatirus.CalcCalorieProduction();
                break;
        }

        // Paid types never enter this list, so Remove does nothing for them.
        activeFeversForAnimation.Remove(type);
        fatirusAnimator.SetFever(activeFeversForAnimation.Count != 0);

        StopCoroutine(fever.coroutine);
        fever.coroutine = null;

        // The row exists here, because _StartFever adds it before its first yield, which
        // StartCoroutine reaches synchronously.
        Destroy(feverElements[type].gameObject);
        feverElements.Remove(type);
    }

    /// <summary>
    /// Slides the ads button from the hidden to the shown y along VirusMaker.Spring over
    /// transitionSpeed seconds (0.5 s by default) and keeps it unclickable until it arrives.
    /// </summary>
    private IEnumerator ShowAdsButton()
    {
        SoundManager.instance.PlayEffect(SfxType.FeverShow);

        float updateTime = 0f;

        adsButtonBody.anchoredPosition = new Vector2(adsButtonBody.anchoredPosition.x, adsButtonHidePosition);

        adsButton.interactable = false;

        while (true)
        {
            updateTime = Mathf.Clamp01(updateTime + Time.deltaTime / transitionSpeed);
            adsButtonBody.anchoredPosition = new Vector2(adsButtonBody.anchoredPosition.x, VirusMaker.Spring(adsButtonHidePosition, adsButtonShowPosition, updateTime));

            if (updateTime >= 1)
            {
                adsButtonBody.anchoredPosition = new Vector2(adsButtonBody.anchoredPosition.x, adsButtonShowPosition);

                adsButton.interactable = true;
                break;
            }
            yield return null;
        }
    }

    private void HideAdsButton()
    {

        adsButton.interactable = false;

        adsButtonBody.anchoredPosition = new Vector2(adsButtonBody.anchoredPosition.x, adsButtonHidePosition);

    }

    /// <summary>
    /// Weighted pick among free fevers only: 30% TapParty, 30% ChickenBuffet, 25% DownContract, 12%
    /// CaramelFarming, 3% HeavenlyTaste.
    /// </summary>
    private FeverType GetRandomFeverType()
    {
        float value = UnityEngine.Random.value;
        return (value < 0.3f) ? FeverType.TapParty :
                                (value < 0.6f) ? FeverType.ChickenBuffet :
                                (value < 0.85f) ? FeverType.DownContract :
                                (value < 0.97f) ? FeverType.CaramelFarming : FeverType.HeavenlyTaste;
    }
}
