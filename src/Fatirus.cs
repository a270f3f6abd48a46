/*
 * Tracks the player's calories, caramel and garnet, the experience level, and the calorie
 * production per tap and per second. Initialize restores state from a positional list of doubles,
 * derives the expected level from lifetime calories, computes production and starts a coroutine
 * that adds automatic calories every 0.1 s. Calorie gains raise OnCalorieChanged through a
 * throttle that fires at most about once every 0.2 s, while spending raises it at once.
 * CheckLevelUp listens to that event and raises OnExpectedLevelChanged when lifetime calories
 * cross the next doubling threshold. Garnet changes and purchases are saved through GameManager.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Fatirus : MonoBehaviour
{

    [SerializeField] private Text ownCalorieLabel;
    [SerializeField] private Text cpsLabel;

    /// <summary>
    /// Each event starts with an empty handler so Invoke works with no subscribers.
    /// </summary>
    public event UnityAction OnCalorieChanged = () => { };
    public event UnityAction OnCaramelChanged = () => { };
    public event UnityAction OnExpectedLevelChanged = () => { };
    public event UnityAction OnGarnetChanged = () => { };

    /// <summary>
    /// Time of the last OnCalorieChanged; the throttled invoker waits until 0.2 s after it.
    /// </summary>
    private DateTime lastCalorieChangeInvokedTime = DateTime.MinValue;
    /// <summary>
    /// True while an invoker coroutine is waiting, so further AddCalorie calls start no second one.
    /// </summary>
    private bool waitingForCalorieChangeInvoke = false;
    private Coroutine autoCollector;

    public double totalCalorieWholeLife { get; private set; }
    public double totalCalorieThisLife { get; private set; }
    public double ownCalorie { get; private set; }

    public double totalCaramel { get; private set; }
    public double ownCaramel { get; private set; }
    /// <summary>
    /// Caramel earned for this life: the floor of (floor(totalCalorieThisLife / 1e6)) raised to the
    /// 0.1 power. For example, 1e16 calories gives 1e10, which gives 10 caramel.
    /// </summary>
    public double earningCaramel { get { return Math.Floor(Math.Pow(Math.Floor(totalCalorieThisLife / (baseExperience * 0.001)), 0.1)); } }
    /// <summary>
    /// Each total caramel adds 10% production, so 20 caramel gives a 3x multiplier.
    /// </summary>
    public double caramelBuff {  get { return totalCaramel * 0.1 + 1; } }

    public int ownGarnet { get; private set; }
    public bool removeAdsPurchased { get; private set; }
    public int autoFeverPurchaseCount { get; private set; }
    public double autoFeverRatio { get; private set; }

    public int totalRebirthCount { get; private set; }
    public double firstRebirthCondition { get { return 1E+11; } }

    public int level { get; private set; }
    public double baseExperience { get { return 1E+9; } }
    /// <summary>
    /// The level implied by lifetime calories. The player's level only moves to it in
    /// ProcessRebirth.
    /// </summary>
    public int expectedLevel { get; private set; }
    /// <summary>
    /// requiredExperience is the lifetime total at which expectedLevel next rises, and
    /// processedExperience is the total at which the current expected level began.
    /// </summary>
    public double requiredExperience { get; private set; }
    public double processedExperience { get; private set; }
    public double remainingExperience { get { return requiredExperience - totalCalorieWholeLife; } }

    public double tapCalorie { get; private set; }
    public double autoCalorie { get; private set; }

    private void Awake()
    {
        // CheckLevelUp runs on every OnCalorieChanged, both the throttled and the immediate ones.
        OnCalorieChanged += CheckLevelUp;
    }

    /// <summary>
    /// Values are read by position: 0 lifetime calories, 1 this-life calories, 2 owned calories, 3
    /// total caramel, 4 owned caramel, 5 rebirths, 6 level, 7 garnet, 8 remove-ads flag, 9
    /// auto-fever purchases. An empty list starts from defaults.
    /// </summary>
    public void Initialize(System.Collections.Generic.List<double> loadedData) {
        if(loadedData.Count == 0)
        {
            totalCalorieWholeLife = 0;
            totalCalorieThisLife = 0;
            ownCalorie = 0;
            totalCaramel = 0;
            ownCaramel = 0;
            totalRebirthCount = 0;
            level = 1;
            ownGarnet = 0;
            removeAdsPurchased = false;
            autoFeverPurchaseCount = 0;
        }
        else
        {
            // In a shorter list, each missing entry falls back to its default, and only the last
            // out-of-range exception is logged.
            ArgumentOutOfRangeException ex = null;

            try {
                totalCalorieWholeLife = loadedData[0];
            } catch (ArgumentOutOfRangeException e) {
                ex = e;
                totalCalorieWholeLife = 0;
            }
            try {
                totalCalorieThisLife = loadedData[1];
            } catch (ArgumentOutOfRangeException e) {
                ex = e;
                totalCalorieThisLife = 0;
            }
            try {
                ownCalorie = loadedData[2];
            } catch (ArgumentOutOfRangeException e) {
                ex = e;
                ownCalorie = 0;
            }
            try {
                totalCaramel = loadedData[3];
            } catch (ArgumentOutOfRangeException e) {
                ex = e;
                totalCaramel = 0;
            }
            try {
                ownCaramel = loadedData[4];
            } catch (ArgumentOutOfRangeException e) {
                ex = e;
                ownCaramel = 0;
            }
            try {
                // Integer fields are stored as doubles and rounded before the cast.
                totalRebirthCount = (int)Math.Round(loadedData[5]);
            } catch (ArgumentOutOfRangeException e) {
                ex = e;
                totalRebirthCount = 0;
            }
            try {
                level = (int)Math.Round(loadedData[6]);
            } catch (ArgumentOutOfRangeException e) {
                ex = e;
                level = 1;
            }
            try {
                ownGarnet = (int)Math.Round(loadedData[7]);
            } catch (ArgumentOutOfRangeException e) {
                ex = e;
                ownGarnet = 0;
            }
            try {
                // Any value that is nonzero after rounding reads as true.
                removeAdsPurchased = Convert.ToBoolean(Math.Round(loadedData[8]));
            } catch (ArgumentOutOfRangeException e) {
                ex = e;
                removeAdsPurchased = false;
            }
            try {
                autoFeverPurchaseCount = (int)Math.Round(loadedData[9]);
            } catch (ArgumentOutOfRangeException e) {
                ex = e;
                autoFeverPurchaseCount = 0;
            }

            if (ex != null)
            {
                Debug.LogWarningFormat("Fatirus Initialization Warning: {0}", ex);
            }
        }

        // Each level doubles the threshold: level = floor(log2(total / 1e9)) + 2, with a minimum
        // of 1. With 4e9 lifetime calories, log2 4 = 2 gives level 4, processed 4e9 and required
        // 8e9. With 0, the log is negative infinity and Max yields 1, so required is 1e9.
        expectedLevel = (int)Math.Max(Math.Floor(Math.Log(totalCalorieWholeLife / baseExperience, 2)) + 2, 1);
        processedExperience = expectedLevel == 1 ? 0 : Math.Pow(2, expectedLevel - 2) * baseExperience;
        requiredExperience = Math.Pow(2, expectedLevel - 1) * baseExperience;

        // Each auto-fever purchase adds 0.2, and rounding to one decimal keeps the sum exact; for
        // example, 3 purchases give 0.6.
        autoFeverRatio = Math.Round(autoFeverPurchaseCount * 0.2, 1);

        ownCalorieLabel.text = VirusMaker.Format(ownCalorie, false, true) + "  calories";
        
        // Reads the AbilityManager, FacilityManager, FeverBox and ResearchManager instances, so
        // those must exist before Initialize runs.
        CalcCalorieProduction();

        // Stopping the old collector keeps a single automatic income loop when Initialize is
        // called again.
        if (autoCollector != null)
            StopCoroutine(autoCollector);
        autoCollector = StartCoroutine(AutoCollectCalorie());

    }

    public void CalcCalorieProduction()
    {
        autoCalorie = 0;

        // autoCalorie is completed before tapCalorie because Capitalism adds a share of it to each
        // tap.
        FacilityManager.instance.facilities.Values.ToList().ForEach(x => autoCalorie += x.effect);

        autoCalorie *= caramelBuff;
        autoCalorie *= FeverBox.instance.chickenBuffet + 1;
        autoCalorie *= FeverBox.instance.carpetBomb + 1;
        cpsLabel.text = "CPS: " + VirusMaker.Format(autoCalorie, true, true);

        var abilityDict = AbilityManager.instance.abilities;

        tapCalorie = abilityDict[AbilityType.VirusDuty].effect;
        // Each percentage ability multiplies the tap value by 1 + effect/100, so a FatSyringe
        // effect of 50 gives x1.5. ProfessorF's effect is further scaled by the number of opened
        // research items.
        tapCalorie *= abilityDict[AbilityType.ProfessorF].effect * ResearchManager.instance.GetOpenedResearchCount() * 0.01 + 1;
        tapCalorie *= abilityDict[AbilityType.FatSyringe].effect * 0.01 + 1;
        tapCalorie *= abilityDict[AbilityType.AllSeeingEye].effect * 0 * 0.01 + 1;
        tapCalorie *= abilityDict[AbilityType.FattyCataclysm].effect * 0.01 + 1;
        tapCalorie *= caramelBuff;
        tapCalorie *= FeverBox.instance.tapParty + 1;
        tapCalorie *= FeverBox.instance.carpetBomb + 1;
        // Added after all the multipliers: a Capitalism effect of 0.03 with 1e6 calories per
        // second adds 300 per tap.
        tapCalorie += abilityDict[AbilityType.Capitalism].effect * 0.01 * autoCalorie;
    }

    private IEnumerator AutoCollectCalorie()
    {
        while (true)
        {
            // Adds a tenth of the per-second rate every 0.1 s. Because AddCalorie drops amounts
            // below 1, a rate under 10 per second adds nothing.
            AddCalorie(autoCalorie * 0.1);
            yield return new WaitForSeconds(0.1f);
        }
    }

    private IEnumerator CalorieChangeEventInvoker()
    {
        if (waitingForCalorieChangeInvoke)
        {
            yield break;
        }

        waitingForCalorieChangeInvoke = true;
        // Polls every 0.05 s until 0.2 s have passed since the last invoke, so many gains collapse
        // into one event.
        while (DateTime.Now < lastCalorieChangeInvokedTime.AddSeconds(0.2))
        {
            yield return new WaitForSeconds(0.05f);
        }

        OnCalorieChanged.Invoke();
        lastCalorieChangeInvokedTime = DateTime.Now;
        waitingForCalorieChangeInvoke = false;
    }

    public void AddCalorie(double addedCalorie)
    {
        // Gains below 1 are dropped, including zero and negative amounts.
        if (addedCalorie < 1)
            return;

        totalCalorieWholeLife += addedCalorie;
        totalCalorieThisLife += addedCalorie;
        ownCalorie += addedCalorie;

        ownCalorieLabel.text = VirusMaker.Format(ownCalorie, false, true) + "  calories";

        // Each gain starts an invoker coroutine, which ends at once if another is already waiting.
        StartCoroutine(CalorieChangeEventInvoker());
    }

    public void ConsumeCalorie(double consumedCalorie)
    {
        // Spending more than is owned is ignored without notice, so callers check affordability
        // first.
        if (consumedCalorie > ownCalorie)
            return;

        ownCalorie -= consumedCalorie;

        ownCalorieLabel.text = VirusMaker.Format(ownCalorie, false, true) + "  calories";
        
        // Raised immediately, not throttled. The new timestamp also delays any throttled invoke
        // that is already waiting.
        OnCalorieChanged.Invoke();
        lastCalorieChangeInvokedTime = DateTime.Now;
    }

    public void AddCaramel(double addedCaramel)
    {
        totalCaramel += addedCaramel;
        ownCaramel += addedCaramel;
        // New caramel raises caramelBuff, so production is recalculated.
        CalcCalorieProduction();

        OnCaramelChanged.Invoke();
    }

    public void ConsumeCaramel(double consumedCaramel)
    {
        if (consumedCaramel > ownCaramel)
            return;

        ownCaramel -= consumedCaramel;

        OnCaramelChanged.Invoke();
    }

    public void AddGarnet(int addedGarnet)
    {
        ownGarnet += addedGarnet;
        // Garnet changes are saved right away, before listeners are notified.
        GameManager.instance.SaveData(null);
        OnGarnetChanged.Invoke();
    }

    public void ConsumeGarnet(int consumedGarnet)
    {
        if (consumedGarnet > ownGarnet)
            return;

        ownGarnet -= consumedGarnet;
        GameManager.instance.SaveData(null);
        OnGarnetChanged.Invoke();
    }

    private void CheckLevelUp()
    {
        // Fires only once the lifetime total reaches the threshold, and the expected level is then
        // at least 2, so the processed formula needs no level-1 case.
        if (totalCalorieWholeLife >= requiredExperience)
        {
            expectedLevel = (int)Math.Max(Math.Floor(Math.Log(totalCalorieWholeLife / baseExperience, 2)) + 2, 1);

            processedExperience = Math.Pow(2, expectedLevel - 2) * baseExperience;
            requiredExperience = Math.Pow(2, expectedLevel - 1) * baseExperience;

            OnExpectedLevelChanged.Invoke();
        }
    }

    public void ProcessRebirth()
    {
        // Rebirth clears this life's calories and the owned calories, keeps lifetime calories and
        // caramel, and adopts expectedLevel as the new level.
        totalRebirthCount++;
        totalCalorieThisLife = 0;
        ownCalorie = 0;
        level = expectedLevel;
    }

    public void PurchaseRemoveAds()
    {
        removeAdsPurchased = true;
        GameManager.instance.SaveData(null);
    }

    public void PurchaseAutoFever()
    {
        autoFeverPurchaseCount++;
        autoFeverRatio = Math.Round(autoFeverPurchaseCount * 0.2, 1);
        GameManager.instance.SaveData(null);
    }

}
