/*
 * Loads player progress from the server at startup, hands each list to its manager, and saves it
 * back periodically, on focus loss, on quit, after rebirth and on reset. Start waits for the
 * manager singletons. Initialize then calls LoadData, whose callback fills the managers in a fixed
 * order and raises OnInitialized. SaveData packs state into GameData, encrypts it with Security
 * and posts it. The reply restarts SaveByPeriod, which waits saveInterval and saves once, so each
 * completed save schedules the next.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// The save payload for JsonUtility; values carry no keys, so each list is read by position and
/// SaveData's order is its only layout.
/// </summary>
public class GameData
{
    public List<double> fatirus;
    public List<int> ability;
    public List<int> facility;
    public List<int> facilityUpgrade;
    public List<int> research;
    public List<string> fevers;

    public GameData()
    {
        fatirus = new List<double>();
        ability = new List<int>();
        facility = new List<int>();
        facilityUpgrade = new List<int>();
        research = new List<int>();

        fevers = new List<string>();
    }
}

/// <summary>
/// Server reply to LoadData: a positive appUpdateRequired shows an update notice, and 2 also quits
/// when it is dismissed; data is the Base64 encrypted GameData, or empty when nothing is stored.
/// </summary>
[System.Serializable]
public class JsonGameData
{
    public int appUpdateRequired;
    public bool newUser;
    public string data;
}

public class GameManager : MonoBehaviour
{
    public static GameManager instance = null;

    [SerializeField]
    private float saveInterval = 120f;

    [SerializeField]
    private Fatirus fatirus;
    [SerializeField]
    private FatirusPanel fatirusPanel;
    [SerializeField]
    private FacilityPanel facilityPanel;
    [SerializeField]
    private ResearchPanel researchPanel;

    [SerializeField]
    private LoadingPanel loadingPanel;

    [SerializeField]
    private CutToon cutToon;

    [SerializeField]
    private NewsFeed newsFeed;

    private Coroutine saveCoroutine;

    private bool isNewUser = false;
    /// <summary>
    /// Gates every save, so nothing is written until a load has filled the managers.
    /// </summary>
    private bool isInitialized = false;

    public event UnityAction OnInitialized = delegate { };

    void Awake()
    {
        instance = this;

        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    IEnumerator Start()
    {
        // Polls every 0.1 s until these four singletons exist, because Initialize and LoadData
        // call into them.
        while (AbilityManager.instance == null || FacilityManager.instance == null || ResearchManager.instance == null || NetworkManager.instance == null)
        {
            yield return new WaitForSeconds(0.1f);
        }
        Initialize(true);

        saveCoroutine = StartCoroutine(SaveByPeriod());
    }

    private void Initialize(bool firstInitialize = false)
    {
        // The loading panel appears only on the first load; reloads after rebirth or reset run
        // without it.
        loadingPanel.gameObject.SetActive(firstInitialize);

        // CalcCalorieProduction is called last, once every manager has received its saved values.
        LoadData((gameData) =>
        {
            ResearchManager.instance.Initialize(gameData.research);
            AbilityManager.instance.Initialize(gameData.ability);
            FeverBox.instance.Initialize(gameData.fevers);
            fatirus.Initialize(gameData.fatirus);
            if (isNewUser)
            {
                fatirus.AddGarnet(200);
            }
            newsFeed.Initialize();
            FacilityManager.instance.Initialize(gameData.facility, gameData.facilityUpgrade);
            fatirus.CalcCalorieProduction();

            isInitialized = true;
            OnInitialized();

            loadingPanel.gameObject.SetActive(false);
        });
    }

    IEnumerator SaveByPeriod()
    {
        // Waits one interval, keeps waiting in saveInterval steps until loading is done, then
        // saves once; the save's reply starts the next cycle.
        yield return new WaitForSeconds(saveInterval);
        while (!isInitialized)
            yield return new WaitForSeconds(saveInterval);
        SaveData();
    }

    void OnApplicationFocus(bool focus)
    {
        // Saves whenever the app loses focus, for example when it is sent to the background.
        if (isInitialized && !focus)
        {
            SaveData();
        }
    }

    void OnApplicationQuit()
    {
        if (isInitialized)
        {
            SaveData();
        }
    }

    private void LoadData(UnityAction<GameData> OnComplete)
    {
        NetworkManager.instance.Request(Api.LoadData, "{\"appVersion\":\"" + Application.version + "\"}", false, (ServerErrorCode e, string json) =>
        {
            // Any error or empty reply shows a popup that quits on confirm. OnComplete is not
            // called, so the managers stay uninitialized and no save runs.
            if (e != ServerErrorCode.None || string.IsNullOrEmpty(json))
            {
                AlertManager.instance.Popup("서버 문제가..", "우리 서버가 문제거나 아니면 통신사의 농간일겁니다.\n아마도 절대 당신 문제는 아..", null, () => { Application.Quit();  }, null, false);
                return;
            }

            var jsonGameData = JsonUtility.FromJson<JsonGameData>(json);
            // Loading continues after the notice; only a value of 2 quits, and only once the popup
            // is dismissed.
            if (jsonGameData.appUpdateRequired > 0)
            {
                AlertManager.instance.Popup("새 업데이트!", "새 버전이 업데이트 되었습니다.\n업데이트를 진행해주세요.", Resources.Load<Sprite>("Icon/Facility/07"), () =>
                {
                    if (jsonGameData.appUpdateRequired == 2)
                    {
                        Application.Quit();
                    }
                }, null, false);
            }

            isNewUser = jsonGameData.newUser;
            cutToon.gameObject.SetActive(isNewUser);

            // With no stored data the managers receive empty lists, which is a fresh game.
            if (string.IsNullOrEmpty(jsonGameData.data))
            {
                OnComplete(new GameData());
                return;
            }

            // Reverses SaveData's Security.Encrypt; malformed or wrongly keyed data throws here.
            var decryptedData = Security.Decrypt(jsonGameData.data);
            GameData gameData = JsonUtility.FromJson<GameData>(decryptedData);

            Debug.LogFormat("Loaded data={0}", decryptedData);
            OnComplete(gameData);
        });
    }

    public void SaveData(UnityAction OnComplete = null)
    {
        // fatirus holds ten numbers by position: the five calorie and caramel totals (rounded to
        // whole numbers), rebirth count, level, garnets, the ads flag as a number, and auto-fever
        // purchases. Research is flattened into order and level pairs, so two researches give [o1,
        // l1, o2, l2].
        var gameData = new GameData();

        // save fatirus data
        gameData.fatirus.AddRange(new List<double>()
        {
            Math.Round(fatirus.totalCalorieWholeLife, 0),
            Math.Round(fatirus.totalCalorieThisLife, 0),
            Math.Round(fatirus.ownCalorie, 0),
            Math.Round(fatirus.totalCaramel, 0),
            Math.Round(fatirus.ownCaramel, 0),
            fatirus.totalRebirthCount,
            fatirus.level,
            fatirus.ownGarnet,
            Convert.ToDouble(fatirus.removeAdsPurchased),
            fatirus.autoFeverPurchaseCount
        });

        // save ability data
        AbilityManager.instance.abilities.Values.ToList().ForEach(x => gameData.ability.Add(x.level));

        // save facility data
        FacilityManager.instance.facilities.Values.ToList().ForEach(x => gameData.facility.Add(x.qty));

        // save facility upgrade data (purchased upgrade only)
        FacilityManager.instance.upgrades.Values.ToList().FindAll(x => x.purchased).ForEach(x => gameData.facilityUpgrade.Add(x.type.GetHashCode()));

        // save research data
        ResearchManager.instance.researches.Values.ToList().ForEach(x => gameData.research.AddRange(new List<int>()
        {
            x.order,
            x.level
        }));

        // save fever data
        FeverBox.instance.fevers.Values.ToList().ForEach(x => gameData.fevers.Add(x.expireTime.ToString()));

        // Encrypt returns Base64, which has no quote or backslash characters, so it can sit inside
        // the hand-built JSON string below.
        string rawData = JsonUtility.ToJson(gameData);
        string encryptedData = Security.Encrypt(rawData);

        Debug.LogFormat("Saved data={0}", rawData);

        NetworkManager.instance.Request(Api.SaveData, string.Format("{{\"data\":\"{0}\"}}", encryptedData), false, (ServerErrorCode e, string json) =>
        {
            // Restarting here, whatever e holds, resets the period after every save, including
            // saves triggered by focus loss or rebirth.
            if (saveCoroutine != null)
            {
                StopCoroutine(saveCoroutine);
            }
            saveCoroutine = StartCoroutine(SaveByPeriod());

            if (OnComplete != null)
            {
                OnComplete();
            }
        });
    }

    public void ProcessRebirth(double earningCaramel)
    {
        // The first rebirth adds a 5-caramel bonus: earning 10 at totalRebirthCount 0 credits 15,
        // and later rebirths credit 10.
        fatirus.AddCaramel(earningCaramel + (fatirus.totalRebirthCount == 0 ? 5 : 0));
        fatirus.ProcessRebirth();
        // Abilities, facilities and upgrades reset while research is kept. Initialize runs only
        // after the save completes, so the reload fetches the reset state.
        AbilityManager.instance.abilities.Values.ToList().ForEach(x => x.SetLevel(0));
        FacilityManager.instance.facilities.Values.ToList().ForEach(x => x.Reset());
        FacilityManager.instance.upgrades.Values.ToList().ForEach(x => x.Reset());

        SaveData(() => Initialize(false));
    }

    public void ResetData()
    {
        // Posts an empty GameData. The local reset and reload happen only in the reply, whatever
        // its error code.
        var encryptedData = string.Format("{{\"data\":\"{0}\"}}", Security.Encrypt(JsonUtility.ToJson(new GameData())));

        NetworkManager.instance.Request(Api.SaveData, encryptedData, false, (ServerErrorCode e, string json) =>
        {
            AbilityManager.instance.abilities.Values.ToList().ForEach(x => x.SetLevel(0));
            FacilityManager.instance.facilities.Values.ToList().ForEach(x => x.Reset());
            FacilityManager.instance.upgrades.Values.ToList().ForEach(x => x.Reset());
            ResearchManager.instance.researches.Values.ToList().ForEach(x => x.Reset());
            FeverBox.instance.fevers.Values.ToList().ForEach(x => x.expireTime = DateTime.MinValue);

            Initialize();
        });
    }

    public void AddCaramel(float caramel)
    {
        fatirus.AddCaramel(caramel);
    }
}
