/*
 * Draws one facility row in the list. Initialize stores the facility, loads its icon and
 * background sprites from the type's hash code, wires the info button to open the info panel and
 * the buy button to buy one level through FacilityManager, then fills in the texts.
 * UpdateRelatedComponents re-reads the facility's quantity, effect and cost, and the owning panel
 * calls it after each change. PlayEffect runs a half-second flash with a rising arrow.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FacilityPanelFacility : MonoBehaviour
{
    public Facility facility;

    public Image icon;
    public Image iconBackground;
    public CanvasGroup backgroundEffectRoot;
    public CanvasGroup arrowEffectRoot;
    public RectTransform arrowEffectBody;

    public Text title;
    public Text qty;
    public Text description;

    public Button infoButton;
    public Button purchaseButton;
    public Text cost;
    public Text purchaseEffect;

    private Coroutine effectCoroutine;

    /// <summary>
    /// Initialize all informations on the element of facility with given data.
    /// </summary>
    /// <param name="facility">Facility and its basic information data</param>
    /// <param name="infoPanel">Information panel to be open</param>
    public void Initialize(Facility facility, FacilityInfoPanel infoPanel)
    {
        this.facility = facility;

        // The hash code is padded to two digits, so a value of 3 loads Icon/Facility/03.
        icon.sprite = Resources.Load<Sprite>(string.Format("Icon/Facility/{0:D2}", facility.type.GetHashCode()));
        iconBackground.sprite = Resources.Load<Sprite>(string.Format("Icon/Facility/Background/{0:D2}", facility.type.GetHashCode()));

        title.text = facility.title;

        // Listeners are added on every call, so Initialize is meant to run once per instance; the
        // panel creates a fresh row each time.
        infoButton.onClick.AddListener(() => infoPanel.Open(facility));

        purchaseButton.onClick.AddListener(() => FacilityManager.instance.PurchaseFacility(facility, LevelupType.One));

        UpdateRelatedComponents();
    }

    /// <summary>
    /// Set informations to show with given facility data.
    /// </summary>
    public void UpdateRelatedComponents()
    {
        qty.text = string.Format("Qty: <color=#47FFCAFF>{0}</color>", facility.qty);

        description.text = string.Format(facility.descFormat, VirusMaker.Format(facility.effect, false, true));

        cost.text = VirusMaker.Format(facility.cost, false, true);

        // Shows the gain from buying one more, effectNext1 minus effect.
        purchaseEffect.text = "CPS +" + VirusMaker.Format(facility.effectNext1 - facility.effect, false, true);
    }

    /// <summary>
    /// Play effect when purchased.
    /// </summary>
    public void PlayEffect()
    {
        // Stops an earlier run so that two coroutines don't drive the same alpha values at once.
        if (effectCoroutine != null)
        {
            StopCoroutine(effectCoroutine);
        }

        effectCoroutine = StartCoroutine(_PlayEffect());
    }

    private IEnumerator _PlayEffect()
    {
        float updateTime = 0f;

        arrowEffectBody.anchoredPosition = new Vector2(arrowEffectBody.anchoredPosition.x, -20f);

        while (true)
        {
            // Progress runs from 0 to 1 over 0.5 seconds and is clamped so it never overshoots.
            updateTime = Mathf.Clamp01(updateTime + Time.deltaTime / 0.5f);

            backgroundEffectRoot.alpha = Mathf.Lerp(1f, 0f, updateTime);
            arrowEffectRoot.alpha = Mathf.Lerp(1f, 0f, updateTime);
            // Lerping from the current y toward 30 with a growing factor moves the arrow up from
            // -20 and slows it down near the end.
            arrowEffectBody.anchoredPosition = new Vector2(arrowEffectBody.anchoredPosition.x, Mathf.Lerp(arrowEffectBody.anchoredPosition.y, 30f, updateTime));

            if (updateTime >= 1f)
            {
                backgroundEffectRoot.alpha = 0f;
                arrowEffectRoot.alpha = 0f;

                yield break;
            }

            yield return null;
        }
    }

    private void OnDisable()
    {
        // Disabling the row can end the coroutine mid-fade, so both effects are hidden here so
        // they don't stay visible.
        backgroundEffectRoot.alpha = 0f;
        arrowEffectRoot.alpha = 0f;
    }
}
