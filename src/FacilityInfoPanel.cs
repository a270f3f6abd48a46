/*
 * Popup that shows one facility's stats and lets the player buy 1, 10 or 100 of it. Open copies
 * the facility's figures into the texts, sizes the stacked sections to fit them, then springs the
 * body up from below while fading it in. While the panel is active, every calorie change
 * re-evaluates which buy buttons are affordable. Purchase passes the buy to FacilityManager and
 * redraws the figures; Close hides the object and deregisters it from the back-button handling.
 */
using UnityEngine;
using UnityEngine.UI;

public class FacilityInfoPanel : MonoBehaviour
{
    [SerializeField] private Fatirus fatirus;
    [SerializeField] private CanvasGroup root;
    [SerializeField] private RectTransform body;
    [SerializeField] private RectTransform mainView;
    [SerializeField] private RectTransform infoView;
    [SerializeField] private RectTransform statView;
    [SerializeField] private RectTransform purchaseView;
    [SerializeField] private Image icon;
    [SerializeField] private Text title;
    [SerializeField] private Text qtyCost;
    [SerializeField] private Text description;
    [SerializeField] private Text flavor;
    [SerializeField] private Text statistics;
    [SerializeField] private Button purchase100Button;
    [SerializeField] private Text purchase100Cost;
    [SerializeField] private Text purchase100Effect;
    [SerializeField] private Button purchase10Button;
    [SerializeField] private Text purchase10Cost;
    [SerializeField] private Text purchase10Effect;
    [SerializeField] private Button purchase1Button;
    [SerializeField] private Text purchase1Cost;
    [SerializeField] private Text purchase1Effect;
    private Facility facility;
    private bool isOpened;
    /// <summary>
    /// This field is private and never assigned, so the open animation always ends at y 0.
    /// </summary>
    private float openPosY;
    /// <summary>
    /// Seconds the open animation takes; AnimateOpen divides deltaTime by this value.
    /// </summary>
    private float transitionSpeed = 0.3f;

    private void OnEnable()
    {
        SetPurchaseButtonActivation();
        // The handler is attached only while the panel is enabled and removed in OnDisable, so a
        // closed panel ignores calorie changes.
        fatirus.OnCalorieChanged += SetPurchaseButtonActivation;
    }
    private void OnDisable()
    {
        fatirus.OnCalorieChanged -= SetPurchaseButtonActivation;
    }

    private void Update()
    {
        if(Input.GetKeyUp(KeyCode.Escape))
            Close();
    }

    /// <summary>
    /// 시설 정보창을 엽니다.
    /// </summary>
    /// <param name="facility">Facility Data</param>
    public void Open(Facility facility)
    {
        // A second Open without a Close in between is rejected, and the current facility stays
        // shown.
        if(isOpened == true)
        {
            Debug.LogError("This panel is already opened.");
            return;
        }

        // This must come before SetActive(true), because activation runs OnEnable, which reads
        // facility to set the buttons.
        this.facility = facility;
        isOpened = true;
        gameObject.SetActive(true);
        root.alpha = 0;
        // The icon path uses the enum's numeric value padded to two digits, so type value 3 loads
        // Icon/Facility/03.
        icon.sprite = Resources.Load<Sprite>($"Icon/Facility/{facility.type.GetHashCode():D2}");
        title.text = facility.title;
        qtyCost.text = $"[Qty: <color=#47FFCAFF>{facility.qty}</color>]  [비용: <color=#47FFCAFF>{VirusMaker.Format(facility.cost)}</color>]";
        description.text = string.Format(facility.descFormat, VirusMaker.Format(facility.effect));
        flavor.text = $"\"{facility.flavor}\"";
        // The one-unit line uses baseEffect × effectBuff without effectUpgrade, while the total
        // line uses effect, which includes it. The last line divides the next price by that
        // one-unit figure.
        statistics.text = $"- {facility.title} 1개는 초 당 <color=#47FFCAFF>{VirusMaker.Format(facility.baseEffect * facility.effectBuff, true)}</color> 칼로리를 제공합니다.\n- {facility.title} 전체는 초 당 <color=#47FFCAFF>{VirusMaker.Format(facility.effect, true)}</color> 칼로리를 제공합니다.\n- {facility.title} 구매 시 1 칼로리 당 비용은 <color=#47FFCAFF>{VirusMaker.Format(facility.cost / (facility.baseEffect * facility.effectBuff), true)}</color>입니다.";
        purchase1Cost.text = $"{VirusMaker.Format(facility.cost)}";
        purchase10Cost.text = $"{VirusMaker.Format(facility.cost10)}";
        purchase100Cost.text = $"{VirusMaker.Format(facility.cost100)}";
        purchase1Effect.text = $"1개 구매\nCPS +{VirusMaker.Format(facility.effectNext1 - facility.effect)}";
        purchase10Effect.text = $"10개 구매\nCPS +{VirusMaker.Format(facility.effectNext10 - facility.effect)}";
        purchase100Effect.text = $"100개 구매\nCPS +{VirusMaker.Format(facility.effectNext100 - facility.effect)}";

        // 창 레이아웃 크기 계산
        Canvas.ForceUpdateCanvases();   // 강제로 창 크기 재계산
                                        // 재활성화시켜 컨텐츠 사이즈 피터가 언어 길이에 따라 조정될 수 있도록
        mainView.gameObject.SetActive(false);
        mainView.gameObject.SetActive(true);
        Canvas.ForceUpdateCanvases();
        mainView.gameObject.SetActive(false);
        mainView.gameObject.SetActive(true);
        // Stacks the sections from top to bottom using their measured heights. With info 200, stat
        // 100 and purchase 150, stat sits at −220 and purchase at −330, mainView becomes 490 tall
        // and body 570.
        statView.anchoredPosition = new Vector2(statView.anchoredPosition.x, -infoView.rect.height - 20f);
        purchaseView.anchoredPosition = new Vector2(purchaseView.anchoredPosition.x, -infoView.rect.height - statView.rect.height - 30f);
        mainView.sizeDelta = new Vector2(mainView.sizeDelta.x, infoView.rect.height + statView.rect.height + purchaseView.rect.height + 40f);
        body.sizeDelta = new Vector2(body.sizeDelta.x, mainView.rect.height + 80f);
        // Parks the body one full height below its anchor, which is where AnimateOpen starts the
        // slide.
        body.anchoredPosition = new Vector2(0, -body.rect.height);

        SoundManager.instance.PlayEffect(SfxType.Popup);
        BackbuttonManager.instance.Register(gameObject);
        // Layout has to be finished first, because the animation reads body.rect.height every
        // frame as its start point.
        StartCoroutine(AnimateOpen());
    }

    /// <summary>
    /// 시설 정보창을 닫습니다.
    /// <para>OnClick()에 등록하여 사용합니다.</para>
    /// </summary>
    public void Close()
    {
        if(isOpened == false)
        {
            Debug.LogWarning("This panel is already closed.");
            return;
        }

        // Restores the hidden start state. Deactivating the object also stops any running
        // AnimateOpen and runs OnDisable, which unsubscribes from calorie changes.
        root.alpha = 0;
        body.anchoredPosition = new Vector2(0, -body.rect.height);
        gameObject.SetActive(false);
        isOpened = false;
        BackbuttonManager.instance.Deregister(gameObject);
    }

    private System.Collections.IEnumerator AnimateOpen()
    {
        float updateTime = 0f;

        while(true)
        {
            // Progress reaches 1 after transitionSpeed seconds, about 18 frames at 60 fps. The
            // clamp makes the last frame land exactly on full alpha and on openPosY, since Spring
            // returns the target at 1.
            updateTime = Mathf.Clamp01(updateTime + Time.deltaTime / transitionSpeed);
            root.alpha = Mathf.Lerp(0, 1, updateTime);
            body.anchoredPosition = new Vector2(0, VirusMaker.Spring(-body.rect.height, openPosY, updateTime));

            if(updateTime >= 1f)
                yield break;

            yield return null;
        }
    }

    private void SetPurchaseButtonActivation()
    {
        if(this.facility == null)
        {
            Debug.LogWarning("Facility cannot be null.");
            return;
        }

        // Each button is usable only when its own total price is at most the owned calories. Since
        // cost100 ≥ cost10 ≥ cost, the buttons unlock from the 1-unit button upward.
        purchase100Button.interactable = facility.cost100 <= fatirus.ownCalorie;
        purchase10Button.interactable = facility.cost10 <= fatirus.ownCalorie;
        purchase1Button.interactable = facility.cost <= fatirus.ownCalorie;
    }

    /// <summary>
    /// 시설을 구입합니다.
    /// <para>OnClick()에 등록하여 사용합니다.</para>
    /// </summary>
    /// <param name="typeIndex">구입 타입(0: 1개, 1: 10개. 2: 100개)</param>
    public void Purchase(int typeIndex)
    {
        // 값 체크
        if(facility == null)
        {
            Debug.LogWarning("Facility cannot be null.");
            return;
        }
        // The range check counts LevelupType members, so it assumes they are numbered 0, 1, 2 with
        // no gaps, to match the cast below.
        if(typeIndex < 0 || typeIndex >= System.Enum.GetValues(typeof(LevelupType)).Length)
        {
            Debug.LogWarningFormat("Invalid Index: {0}", typeIndex);
            return;
        }

        // This method doesn't check calories itself; it passes the facility and the amount to
        // FacilityManager.
        LevelupType type = (LevelupType)typeIndex;

        // 구입
        FacilityManager.instance.PurchaseFacility(facility, type);

        // Redraws only the figures that depend on count and price, reading the facility after the
        // purchase; icon, title and flavor keep what Open set.
        qtyCost.text = $"[Qty: <color=#47FFCAFF>{facility.qty}</color>]  [비용: <color=#47FFCAFF>{VirusMaker.Format(facility.cost)}</color>]";
        description.text = string.Format(facility.descFormat, VirusMaker.Format(facility.effect));
        statistics.text = $"- {facility.title} 1개는 초 당 <color=#47FFCAFF>{VirusMaker.Format(facility.baseEffect * facility.effectBuff, true)}</color> 칼로리를 제공합니다.\n- {facility.title} 전체는 초 당 <color=#47FFCAFF>{VirusMaker.Format(facility.effect, true)}</color> 칼로리를 제공합니다.\n- {facility.title} 구매 시 1 칼로리 당 비용은 <color=#47FFCAFF>{VirusMaker.Format(facility.cost / (facility.baseEffect * facility.effectBuff), true)}</color>입니다.";
        purchase1Cost.text = $"{VirusMaker.Format(facility.cost)}";
        purchase10Cost.text = $"{VirusMaker.Format(facility.cost10)}";
        purchase100Cost.text = $"{VirusMaker.Format(facility.cost100)}";
        purchase1Effect.text = $"1개 구매\nCPS +{VirusMaker.Format(facility.effectNext1 - facility.effect)}";
        purchase10Effect.text = $"10개 구매\nCPS +{VirusMaker.Format(facility.effectNext10 - facility.effect)}";
        purchase100Effect.text = $"100개 구매\nCPS +{VirusMaker.Format(facility.effectNext100 - facility.effect)}";
    }
}
