/*
 * Shows the virus's calorie, caramel, level and next-ability figures in a panel that fades in and
 * rises from below. Open refreshes the labels and forces a layout pass. It then sizes mainView and
 * body to the measured infoView height, registers with BackbuttonManager and starts the animation.
 * Close hides the panel at once and deregisters it. While enabled, the panel listens to
 * fatirus.OnCalorieChanged so the labels follow calorie changes, and Escape closes it; isOpened
 * makes a second Open or Close only log.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 바이러스 스탯 관련 정보를 띄우는 패널입니다.
/// </summary>
public class StatPanel : MonoBehaviour
{
    [SerializeField] private Fatirus fatirus;

    [SerializeField] private CanvasGroup root;
    [SerializeField] private RectTransform body;

    [SerializeField] private RectTransform mainView;
    [SerializeField] private RectTransform infoView;

    [SerializeField] private Text calorieThisLife;
    [SerializeField] private Text calorieWholeLife;

    [SerializeField] private Text ownCaramel;
    [SerializeField] private Text caramelBuff;
    [SerializeField] private Text requiredExperienceForCaramel;

    [SerializeField] private Text fatirusLevel;
    [SerializeField] private Text requiredExperienceForLevelup;

    [SerializeField] private Text nextAbility;

    private bool isOpened;
    /// <summary>
    /// Length of the open animation in seconds: progress grows by deltaTime / 0.3 each frame, so it
    /// finishes after about 0.3 s.
    /// </summary>
    private float transitionSpeed = 0.3f;

    private void OnEnable()
    {
        // Labels refresh on calorie changes only while the panel is enabled; changes made while it
        // is hidden are picked up by the UpdateLabels call in Open.
        fatirus.OnCalorieChanged += UpdateLabels;
    }

    private void OnDisable()
    {
        fatirus.OnCalorieChanged -= UpdateLabels;
    }

    /// <summary>
    /// Update runs only while the object is active, so Escape is seen only when the panel is shown.
    /// </summary>
    private void Update()
    {
        // Back 버튼
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Close();
        }
    }

    /// <summary>
    /// 패널을 엽니다.
    /// </summary>
    public void Open()
    {
        if (isOpened)
        {
            Debug.LogError("This panel is already opened.");
            return;
        }

        isOpened = true;
        gameObject.SetActive(true);
        root.alpha = 0;
        // Parks the body one full height below its anchor so the panel starts hidden; this is
        // repeated after resizing because the height changes.
        body.anchoredPosition = new Vector2(0, -body.rect.height);

        // View 크기 조절
        UpdateLabels();
        // 캔버스 강제 업데이트
        Canvas.ForceUpdateCanvases();
        // The labels are filled first and the canvases forced to lay out, then mainView is toggled
        // and the pass repeated, so infoView.rect reflects the new text before its height is read
        // below.
        mainView.gameObject.SetActive(false);
        mainView.gameObject.SetActive(true);
        // 캔버스 강제 업데이트
        Canvas.ForceUpdateCanvases();
        mainView.gameObject.SetActive(false);
        mainView.gameObject.SetActive(true);
        // Derived sizes: with an infoView 600 high, mainView becomes 620 and body 700, and the
        // body then starts at y = -700.
        mainView.sizeDelta = new Vector2(mainView.sizeDelta.x, infoView.rect.height + 20); 
        body.sizeDelta = new Vector2(body.sizeDelta.x, mainView.rect.height + 80); // System 부분의 버튼 높이만큼 추가
        // Recomputed from the new body height so the hidden start position matches the resized
        // panel.
        body.anchoredPosition = new Vector2(0, -body.rect.height);

        // 패널 열림 효과음 재생
        SoundManager.instance.PlayEffect(SfxType.Popup);

        // Paired with the Deregister in Close; isOpened keeps the two from running twice in a row.
        BackbuttonManager.instance.Register(gameObject);

        StartCoroutine(AnimateOpen());
    }

    /// <summary>
    /// 패널을 닫습니다.
    /// </summary>
    public void Close()
    {
        if (!isOpened)
        {
            Debug.LogWarning("This panel is already closed.");
            return;
        }

        // Closing is immediate: the panel is reset to its transparent, off-screen start state
        // before deactivation, which also stops a running AnimateOpen.
        root.alpha = 0;
        body.anchoredPosition = new Vector2(0, -body.rect.height);
        gameObject.SetActive(false);

        isOpened = false;

        BackbuttonManager.instance.Deregister(gameObject);
    }

    private IEnumerator AnimateOpen()
    {
        float updateTime = 0;
        while (true)
        {
            // Clamp01 pins progress to exactly 1 on the last frame so alpha and position land on
            // their end values; at 60 fps each frame adds about 0.0167 / 0.3 ≈ 0.056, so the
            // animation takes about 18 frames.
            updateTime = Mathf.Clamp01(updateTime + Time.deltaTime / transitionSpeed);
            root.alpha = Mathf.Lerp(0, 1, updateTime);
            // The off-screen start is read from body.rect every frame, so it follows any change to
            // the body height during the animation.
            body.anchoredPosition = new Vector2(0, VirusMaker.Spring(-body.rect.height, 0, updateTime));
            if (updateTime >= 1)
            {
                yield break;
            }
            yield return null;
        }
    }

    private void UpdateLabels()
    {
        // Each figure goes through VirusMaker.Format with beautify before being wrapped in a color
        // tag.
        calorieThisLife.text = string.Format("칼로리 생산 (이번 라이프): <color=#47FFCAFF>{0}</color>", VirusMaker.Format(fatirus.totalCalorieThisLife, beautify: true));
        calorieWholeLife.text = string.Format("칼로리 생산 (모든 라이프): <color=#47FFCAFF>{0}</color>", VirusMaker.Format(fatirus.totalCalorieWholeLife, beautify: true));
        ownCaramel.text = string.Format("[진화] 카라멜 보유량: <color=#47FFCAFF>{0}</color> → <color=#47FFCAFF>{1}</color>", VirusMaker.Format(fatirus.ownCaramel, beautify: true), VirusMaker.Format(fatirus.ownCaramel + fatirus.earningCaramel, beautify: true));
        // Each caramel counts as 10 percent: with 3 in total and 2 being earned, the label reads
        // 30% → 50%.
        caramelBuff.text = string.Format("[진화] 카라멜 버프: <color=#47FFCAFF>{0}%</color> → <color=#47FFCAFF>{1}%</color>", VirusMaker.Format(fatirus.totalCaramel * 10, beautify: true), VirusMaker.Format((fatirus.totalCaramel + fatirus.earningCaramel) * 10, beautify: true));
        // Calories still needed for the next caramel are (earningCaramel + 1)^10 × baseExperience
        // × 0.001 minus this life's calories; with earningCaramel 1, baseExperience 1000 and 500
        // calories produced, that is 1024 × 1000 × 0.001 − 500 = 524.
        requiredExperienceForCaramel.text = string.Format("다음 카라멜까지 남은 칼로리: <color=#47FFCAFF>{0}</color>", VirusMaker.Format(System.Math.Pow(fatirus.earningCaramel + 1, 10) * fatirus.baseExperience * 0.001 - fatirus.totalCalorieThisLife, beautify: true));
        fatirusLevel.text = string.Format("[진화] 바이러스 레벨: <color=#47FFCAFF>{0}</color> → <color=#47FFCAFF>{1}</color>", fatirus.level, fatirus.expectedLevel);
        requiredExperienceForLevelup.text = string.Format("다음 레벨업까지 남은 칼로리: <color=#47FFCAFF>{0}</color>", VirusMaker.Format(fatirus.remainingExperience, beautify: true));
        var nextUnopenedAbility = AbilityManager.instance.GetNextUnopenedAbility();
        // When GetNextUnopenedAbility returns null, the title shows 없음 and the level shows ???
        // instead of reading the missing ability.
        nextAbility.text = string.Format("다음 능력치(<color=#47FFCAFF>{0}</color>) 오픈 레벨: <color=#47FFCAFF>{1}</color>", nextUnopenedAbility == null ? "없음" : nextUnopenedAbility.title, nextUnopenedAbility == null ? "???" : nextUnopenedAbility.openCondition.ToString());
    }
}
