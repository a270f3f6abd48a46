/*
 * Shows a popup with one facility upgrade's icon, texts and price, plus a purchase button. Open
 * fills the texts, forces layout passes to measure the content, resizes the views to fit, and then
 * slides the body up from below the screen while fading it in. Close hides the panel at once. Open
 * and Close register and deregister the panel with BackbuttonManager, and Escape also closes it.
 * While the panel is enabled, the purchase button follows the calorie count.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FacilityUpgradeInfoPanel : MonoBehaviour
{
    [SerializeField] private Fatirus fatirus = null;

    [SerializeField] private CanvasGroup root = null;
    [SerializeField] private RectTransform body = null;
    [SerializeField] private RectTransform mainView = null;
    [SerializeField] private RectTransform infoView = null;
    [SerializeField] private RectTransform purchaseView = null;

    [SerializeField] private Image icon = null;
    [SerializeField] private Text title = null;
    [SerializeField] private Text description = null;
    [SerializeField] private Text flavor = null;
    [SerializeField] private Text cost = null;
    [SerializeField] private Button purchaseButton = null;

    private FacilityUpgrade upgrade;
    /// <summary>
    /// Guards against opening twice or closing twice.
    /// </summary>
    private bool isOpened = false;

    private float openPosY;

    /// <summary>
    /// This is the open animation's duration in seconds (0.3 s), not a speed.
    /// </summary>
    private float transitionSpeed = 0.3f;

    private void OnEnable()
    {
        // Open assigns upgrade before activating the object, so this check sees the new upgrade;
        // on an enable before any Open it only logs a warning.
        SetPurchaseButtonActivation();

        fatirus.OnCalorieChanged += SetPurchaseButtonActivation;
    }

    private void OnDisable()
    {
        fatirus.OnCalorieChanged -= SetPurchaseButtonActivation;
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Close();
        }
    }

    /// <summary>
    /// Open this information panel with given data.
    /// </summary>
    /// <param name="upgrade">Facility upgrade data with information on panel</param>
    public void Open(FacilityUpgrade upgrade)
    {
        if (isOpened)
        {
            Debug.LogError("This panel is already opened.");
            return;
        }

        this.upgrade = upgrade;

        isOpened = true;
        gameObject.SetActive(true);

        root.alpha = 0f;
        // Starts the body a full height below its anchor so it can slide in.
        body.anchoredPosition = new Vector2(0f, -body.rect.height);

        icon.sprite = Resources.Load<Sprite>(string.Format("Icon/Facility/Upgrade/{0:D4}", upgrade.type.GetHashCode()));
        title.text = upgrade.title;
        description.text = string.Format(upgrade.descFormat, VirusMaker.Format(upgrade.effect, false, true));
        flavor.text = string.Format("\"{0}\"", upgrade.flavor);
        cost.text = VirusMaker.Format(upgrade.cost, false, true);

        // Two rounds of a forced canvas update plus toggling mainView make the text-driven rects
        // report their new heights before they are measured below.
        Canvas.ForceUpdateCanvases();

        mainView.gameObject.SetActive(false);
        mainView.gameObject.SetActive(true);

        Canvas.ForceUpdateCanvases();

        mainView.gameObject.SetActive(false);
        mainView.gameObject.SetActive(true);

        // Places the purchase view 20 units below the info view and sizes the containers around
        // both. Example: an info height of 200 puts the purchase view at -220; mainView then
        // becomes 230 plus the purchase height, and body becomes mainView plus 80.
        purchaseView.anchoredPosition = new Vector2(purchaseView.anchoredPosition.x, -infoView.rect.height - 20f);

        mainView.sizeDelta = new Vector2(mainView.sizeDelta.x, infoView.rect.height + purchaseView.rect.height + 30f);

        body.sizeDelta = new Vector2(body.sizeDelta.x, mainView.rect.height + 80f);

        // The body is moved off-screen again using its new height, which the resize may have
        // changed.
        body.anchoredPosition = new Vector2(0f, -body.rect.height);

        SoundManager.instance.PlayEffect(SfxType.Popup);

        BackbuttonManager.instance.Register(this.gameObject);

        StartCoroutine(AnimateOpen());
    }

    /// <summary>
    /// Close this information panel.
    /// </summary>
    public void Close()
    {
        if (!isOpened)
        {
            Debug.LogWarning("This panel is already closed.");
            return;
        }

        root.alpha = 0f;
        body.anchoredPosition = new Vector2(0f, -body.rect.height);

        this.gameObject.SetActive(false);

        isOpened = false;

        BackbuttonManager.instance.Deregister(this.gameObject);
    }

    private IEnumerator AnimateOpen()
    {
        float updateTime = 0f;

        while (true)
        {
            updateTime = Mathf.Clamp01(updateTime + Time.deltaTime / transitionSpeed);

            root.alpha = Mathf.Lerp(0f, 1f, updateTime);
            // Springs the body from hidden toward openPosY while root fades in over the same
            // progress.
            body.anchoredPosition = new Vector2(0f, VirusMaker.Spring(-body.rect.height, openPosY, updateTime));

            if (updateTime >= 1f)
            {
                yield break;
            }

            yield return null;
        }
    }

    private void SetPurchaseButtonActivation()
    {
        if(upgrade == null)
        {
            Debug.LogWarning("Facility Upgrade cannot be null.");
            return;
        }

        // The button is enabled once calories reach the cost.
        purchaseButton.interactable = fatirus.ownCalorie >= upgrade.cost;
    }

    public void PurchaseUpgrade()
    {
        if (upgrade == null)
        {
            Debug.LogWarning("Facility Upgrade cannot be null.");
            return;
        }

        FacilityManager.instance.PurchaseUpgrade(upgrade);

        // The panel closes right after the purchase request, whatever it did.
        Close();
    }
}
