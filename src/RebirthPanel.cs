/*
 * Confirmation popup for rebirth. Open stores a callback, fills labels that OnCalorieChanged keeps
 * refreshed while active, sizes the layout to the info content and slides in. ConfirmRebirth,
 * called from the buttons or on Escape, passes the choice to the callback and then closes. The
 * labels preview current values next to post-rebirth caramel, buff and level.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class RebirthPanel : MonoBehaviour
{
    [SerializeField] private Fatirus fatirus;
    [SerializeField] private CanvasGroup root;
    [SerializeField] private RectTransform body;
    [SerializeField] private RectTransform mainView;
    [SerializeField] private RectTransform infoView;
    [SerializeField] private RectTransform buttonView;

    [SerializeField] private Text calorieThisLife;
    [SerializeField] private Text calorieWholeLife;
    [SerializeField] private Text ownCaramel;
    [SerializeField] private Text caramelBuff;
    [SerializeField] private Text requiredExperienceForCaramel;
    [SerializeField] private Text fatirusLevel;
    [SerializeField] private Text requiredExperienceForLevelup;
    [SerializeField] private Text nextAbility;

    /// <summary>
    /// Set by Open; ConfirmRebirth does nothing while it is null.
    /// </summary>
    private UnityAction<bool> OnClosed;
    private bool isOpened;
    private float transitionSpeed = 0.3f;

    private void OnEnable()
    {
        fatirus.OnCalorieChanged += UpdateLabels;
    }

    private void OnDisable()
    {
        fatirus.OnCalorieChanged -= UpdateLabels;
    }

    private void Update()
    {
        // Escape counts as declining.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            ConfirmRebirth(false);
        }
    }

    public void Open(UnityAction<bool> OnClosed)
    {
        if (isOpened)
        {
            Debug.LogError("This panel is already opened.");
            return;
        }

        isOpened = true;
        // Activating first runs OnEnable, which subscribes UpdateLabels, and lets the layout work
        // below run on active objects.
        gameObject.SetActive(true);

        // 기존 창 초기화
        root.alpha = 0f;
        body.anchoredPosition = new Vector2(0f, -body.rect.height);

        // 텍스트 초기화
        UpdateLabels();

        // 닫기 이벤트 설정
        this.OnClosed = OnClosed;

        // 뷰 크기 갱신
        Canvas.ForceUpdateCanvases();
        // Toggling mainView around the forced canvas updates, twice, makes it lay out again so
        // infoView's height is current before it is read.
        mainView.gameObject.SetActive(false);
        mainView.gameObject.SetActive(true);
        Canvas.ForceUpdateCanvases();
        mainView.gameObject.SetActive(false);
        mainView.gameObject.SetActive(true);

        // Main height is info height plus 270; e.g. info 400 gives 670.
        mainView.sizeDelta = new Vector2(mainView.sizeDelta.x, infoView.rect.height + 240f + 30f);

        // Buttons sit 80 units below the main view, and the body holds both plus 90; e.g. main 670
        // and buttons 150 give buttons at y −750 and a body of 910, which is then moved one new
        // height below its rest position.
        buttonView.anchoredPosition = new Vector2(buttonView.anchoredPosition.x, -(mainView.rect.height + 70f + 10f));
        body.sizeDelta = new Vector2(body.sizeDelta.x, mainView.rect.height + buttonView.rect.height + 90f);
        body.anchoredPosition = new Vector2(0f, -body.rect.height);

        SoundManager.instance.PlayEffect(SfxType.Popup);
        BackbuttonManager.instance.Register(gameObject);
        StartCoroutine(AnimateOpen());
    }

    private void Close()
    {
        if (!isOpened)
        {
            Debug.LogWarning("This panel is already closed.");
            return;
        }

        root.alpha = 0f;
        body.anchoredPosition = new Vector2(0f, -body.rect.height);

        gameObject.SetActive(false);
        isOpened = false;

        BackbuttonManager.instance.Deregister(gameObject);
    }

    private IEnumerator AnimateOpen()
    {
        float updateTime = 0f;

        while (true)
        {
            updateTime = Mathf.Clamp01(updateTime + Time.deltaTime / transitionSpeed);
            root.alpha = Mathf.Lerp(0f, 1f, updateTime);
            body.anchoredPosition = new Vector2(0f, VirusMaker.Spring(-body.rect.height, 0f, updateTime));

            if (updateTime >= 1f)
            {
                yield break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// The callback runs before Close, so the caller's handler runs while the panel is still open.
    /// </summary>
    public void ConfirmRebirth(bool confirm)
    {
        if (OnClosed == null) return;

        OnClosed(confirm);
        Close();
    }

    private void UpdateLabels()
    {
        // 우측 레이블
        calorieThisLife.text = $"칼로리 생산 (이번 라이프): <color=#47FFCAFF>{VirusMaker.Format(fatirus.totalCalorieThisLife, false, true)}</color>";
        calorieWholeLife.text = $"칼로리 생산 (모든 라이프): <color=#47FFCAFF>{VirusMaker.Format(fatirus.totalCalorieWholeLife, false, true)}</color>";
        ownCaramel.text = $"카라멜 보유량: <color=#47FFCAFF>{VirusMaker.Format(fatirus.ownCaramel, false, true)}</color> → <color=#47FFCAFF>{VirusMaker.Format(fatirus.ownCaramel + fatirus.earningCaramel, false, true)}</color>";
        // Buff is totalCaramel × 10 now and (totalCaramel + earningCaramel) × 10 after rebirth,
        // the same scale RebirthCompletePanel shows.
        caramelBuff.text = $"카라멜 버프: <color=#47FFCAFF>{VirusMaker.Format(fatirus.totalCaramel * 10, false, true)}%</color> → <color=#47FFCAFF>{VirusMaker.Format((fatirus.totalCaramel + fatirus.earningCaramel) * 10, false, true)}%</color>";
        // Calories left for the next caramel are (earningCaramel + 1)^10 × baseExperience × 0.001
        // minus this life's calories; e.g. earning 1, baseExperience 1000 and 500 calories give
        // 1024 − 500 = 524.
        requiredExperienceForCaramel.text = $"다음 카라멜까지 남은 칼로리: <color=#47FFCAFF>{VirusMaker.Format(Math.Pow(fatirus.earningCaramel + 1, 10) * fatirus.baseExperience * 0.001 - fatirus.totalCalorieThisLife, false, true)}</color>";

        fatirusLevel.text = $"바이러스 레벨: <color=#47FFCAFF>{fatirus.level}</color> → <color=#47FFCAFF>{fatirus.expectedLevel}</color>";
        requiredExperienceForLevelup.text = $"다음 레벨업까지 남은 칼로리: <color=#47FFCAFF>{VirusMaker.Format(fatirus.remainingExperience, false, true)}</color>";

        // When no unopened ability remains, placeholders stand in for the title and open level.
        Ability ability = AbilityManager.instance.GetNextUnopenedAbility();
        nextAbility.text = $"다음 능력치(<color=#47FFCAFF>{(ability == null ? "없음" : ability.title)}</color>) 오픈 레벨: <color=#47FFCAFF>{(ability == null ? "???" : ability.openCondition.ToString())}</color>";
    }
}
