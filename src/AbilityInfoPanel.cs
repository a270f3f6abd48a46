/*
 * Shows a popup describing one Ability and lets the player level it up by 1, 10 or 100 at once.
 * Open fills every text from the ability, resizes the layout to fit those texts, then fades and
 * slides the body in through the AnimateOpen coroutine; Close hides the panel and resets its alpha
 * and position. While enabled, the panel listens to the Fatirus calorie event, so the three
 * level-up buttons are interactable only when the player can afford them and stays within the
 * level cap. Levelup passes the purchase to AbilityManager and then rewrites the texts from the
 * updated ability.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AbilityInfoPanel : MonoBehaviour
{

    [SerializeField] private Fatirus fatirus;
    
    [SerializeField] private CanvasGroup root;

    [SerializeField] private RectTransform body;
    [SerializeField] private RectTransform mainView;
    [SerializeField] private RectTransform infoView;
    [SerializeField] private RectTransform levelupView;

    [SerializeField] private Image icon;
    [SerializeField] private Image iconBackground;
    [SerializeField] private Text title;
    [SerializeField] private Text levelCost;
    [SerializeField] private Text description;
    [SerializeField] private Text flavor;

    [SerializeField] private Button levelup100Button;
    [SerializeField] private Text levelup100Cost;
    [SerializeField] private Text levelup100Effect;
    [SerializeField] private Button levelup10Button;
    [SerializeField] private Text levelup10Cost;
    [SerializeField] private Text levelup10Effect;
    [SerializeField] private Button levelup1Button;
    [SerializeField] private Text levelup1Cost;
    [SerializeField] private Text levelup1Effect;

    /// <summary>
    /// Ability currently shown. Open sets it and Close does not clear it.
    /// </summary>
    private Ability ability = null;

    private bool isOpened = false;
    /// <summary>
    /// Seconds the open animation takes. AnimateOpen advances its 0..1 progress by deltaTime
    /// divided by this value, so 0.3 takes about 18 frames at 60 fps.
    /// </summary>
    private float transitionSpeed = 0.3f;

    /// <summary>
    /// Target y of body at the end of AnimateOpen. The animation starts at minus the body height.
    /// </summary>
    private float openPosY;

    private void OnEnable()
    {
        // Refreshes the buttons at once instead of waiting for the next calorie event. Open
        // assigns ability before it activates the object, so this call already sees the new
        // ability.
        SetLevelupButtonActivation();
        fatirus.OnCalorieChanged += SetLevelupButtonActivation;
    }

    private void OnDisable()
    {
        // Paired with the subscription in OnEnable, so a hidden panel stops recomputing its
        // buttons on each calorie change.
        fatirus.OnCalorieChanged -= SetLevelupButtonActivation;
    }

    private void Update()
    {
        // Update runs only while the object is active, so Escape closes the panel only while it is
        // shown.
        if(Input.GetKeyUp(KeyCode.Escape)){
            Close();
        }
    }

    public void Open(Ability ability)
    {
        // A second Open while the panel is shown is rejected, so the BackbuttonManager
        // registration and the animation are not doubled.
        if (isOpened)
        {
            Debug.LogError("This panel is already opened.");
            return;
        }
        this.ability = ability;
        isOpened = true;
        gameObject.SetActive(true);

        // Alpha starts at 0 so the content is not visible while it is resized; AnimateOpen then
        // fades it in.
        root.alpha = 0;

        // The sprite path ends in the ability type's numeric value written as two digits, because
        // GetHashCode of an enum returns its underlying value. For example, a value of 3 loads
        // Icon/Ability/03.
        icon.sprite = Resources.Load<Sprite>("Icon/Ability/" + ability.type.GetHashCode().ToString("D2"));
        iconBackground.sprite = Resources.Load<Sprite>("Icon/Ability/Background/" + ability.type.GetHashCode().ToString("D2"));
        title.text = ability.title;
        // Basic abilities show Inf. as their cap and the others are capped at the Fatirus level,
        // matching the checks in SetLevelupButtonActivation.
        levelCost.text = $"[Level: <color=#47FFCAFF>{ability.level} / {(ability.basic ? "Inf." : fatirus.level.ToString())}</color>]  " +
            $"[비용: <color=#47FFCAFF>{VirusMaker.Format(ability.cost, false, true)}</color>]";
        description.text = string.Format(ability.descFormat, VirusMaker.Format(ability.effect, true, true));
        flavor.text = $"\"{ability.flavor}\"";

        levelup1Cost.text = VirusMaker.Format(ability.cost, false, true);
        levelup10Cost.text = VirusMaker.Format(ability.cost10, false, true);
        levelup100Cost.text = VirusMaker.Format(ability.cost100, false, true);

        // Each effect line shows the gain: the effect after 1, 10 or 100 more levels minus the
        // current effect, followed by a percent sign for percentage abilities.
        levelup1Effect.text =   $"1레벨 강화\n" +
                                $"능력치 +{VirusMaker.Format(ability.effectNext1 - ability.effect, true, true)}" +
                                $"{(ability.isPercentage ? "%" : string.Empty)}";
        levelup10Effect.text =  $"10레벨 강화\n" +
                                $"능력치 +{VirusMaker.Format(ability.effectNext10 - ability.effect, true, true)}" +
                                $"{(ability.isPercentage ? "%" : string.Empty)}";
        levelup100Effect.text = $"100레벨 강화\n" +
                                $"능력치 +{VirusMaker.Format(ability.effectNext100 - ability.effect, true, true)}" +
                                $"{(ability.isPercentage ? "%" : string.Empty)}";
        

        // Forcing a canvas update and toggling mainView makes Unity rebuild the layout. This way
        // infoView and levelupView report heights for the new texts before those heights are read
        // below.
        Canvas.ForceUpdateCanvases();
        mainView.gameObject.SetActive(false);
        mainView.gameObject.SetActive(true);

        Canvas.ForceUpdateCanvases();
        mainView.gameObject.SetActive(false);
        mainView.gameObject.SetActive(true);

        // Places levelupView 20 units under infoView and grows mainView and body to fit both. For
        // example, an info height of 200 and a levelup height of 150 give mainView 380 and body
        // 460.
        levelupView.anchoredPosition = new Vector2(levelupView.anchoredPosition.x, -infoView.rect.height - 20);
        mainView.sizeDelta = new Vector2(mainView.sizeDelta.x, infoView.rect.height + levelupView.rect.height + 30);
        body.sizeDelta = new Vector2(body.sizeDelta.x, mainView.rect.height + 80);
        // The body starts one full height below its anchor, which is the same start position
        // AnimateOpen animates from.
        body.anchoredPosition = new Vector2(0, -body.rect.height);

        SoundManager.instance.PlayEffect(SfxType.Popup);
        // Registered here and deregistered in Close, so each open and close pair keeps the
        // manager's entries balanced.
        BackbuttonManager.instance.Register(gameObject);

        StartCoroutine(AnimateOpen());
    }

    public void Close()
    {
        // Close on a panel that is already closed only logs a warning, so the deregistration is
        // never doubled.
        if (!isOpened)
        {
            Debug.LogWarning("This panel is already closed.");
            return;
        }
        root.alpha = 0;
        // Resets alpha and position so the next Open starts from the hidden state. Deactivating
        // the object also stops an AnimateOpen that is still running.
        body.anchoredPosition = new Vector2(0, -body.rect.height);
        gameObject.SetActive(false);
        isOpened = false;
        BackbuttonManager.instance.Deregister(gameObject);
    }

    private System.Collections.IEnumerator AnimateOpen()
    {
        float updateTime = 0;

        while (true)
        {
            // Progress is clamped to 1, so the loop ends on the first frame that reaches it, with
            // alpha and position exactly at their end values.
            updateTime = Mathf.Clamp01(updateTime + Time.deltaTime / transitionSpeed);

            root.alpha = Mathf.Lerp(0, 1, updateTime);
            // Position comes from VirusMaker.Spring between the hidden y and openPosY, using the
            // same progress value that drives alpha.
            body.anchoredPosition = new Vector2(0, VirusMaker.Spring(-body.rect.height, openPosY, updateTime));

            if (updateTime >= 1)
            {
                break;
            }
            yield return null;
        }
    }

    private void SetLevelupButtonActivation()
    {
        if (ability == null)
        {
            Debug.LogWarning("Ability cannot be null.");
            return;
        }
        // Each button needs enough calories for its batch cost. For non-basic abilities the batch
        // also must not raise the level past the Fatirus level: at ability level 5 and Fatirus
        // level 12, +1 is allowed (5 < 12) but +10 is not (15 > 12).
        levelup100Button.interactable = ability.cost100 <= fatirus.ownCalorie && (ability.basic || ability.level + 100 <= fatirus.level);
        levelup10Button.interactable = ability.cost10 <= fatirus.ownCalorie && (ability.basic || ability.level + 10 <= fatirus.level);
        levelup1Button.interactable = ability.cost <= fatirus.ownCalorie && (ability.basic || ability.level < fatirus.level);
    }

    /// <summary>
    /// Buttons call this with a batch index, which must fall within the number of LevelupType
    /// values.
    /// </summary>
    public void Levelup(int typeIndex)
    {
        if (ability == null)
        {
            Debug.LogWarning("Ability cannot be null.");
            return;
        }
        if ((typeIndex < 0 || typeIndex >= Enum.GetValues(typeof(LevelupType)).Length))
        {
            Debug.LogWarningFormat("Invalid Index: {0}", typeIndex);
            return;
        }
        LevelupType levelupType = (LevelupType)Enum.ToObject(typeof(LevelupType), typeIndex);

        // AbilityManager may refuse the purchase, and the texts below are rewritten either way. On
        // success, the buttons refresh through the calorie event that ConsumeCalorie raises.
        AbilityManager.instance.LevelupAbility(ability, levelupType);

        levelCost.text = $"[Level: <color=#47FFCAFF>{ability.level} / {(ability.basic ? "Inf." : fatirus.level.ToString())}</color>]  " +
    $"[비용: <color=#47FFCAFF>{VirusMaker.Format(ability.cost, false, true)}</color>]";
        description.text = string.Format(ability.descFormat, VirusMaker.Format(ability.effect, true, true));

        levelup1Cost.text = VirusMaker.Format(ability.cost, false, true);
        levelup10Cost.text = VirusMaker.Format(ability.cost10, false, true);
        levelup100Cost.text = VirusMaker.Format(ability.cost100, false, true);

        levelup1Effect.text = $"1레벨 강화\n" +
                                $"능력치 +{VirusMaker.Format(ability.effectNext1 - ability.effect, true, true)}" +
                                $"{(ability.isPercentage ? "%" : string.Empty)}";
        levelup10Effect.text = $"10레벨 강화\n" +
                                $"능력치 +{VirusMaker.Format(ability.effectNext10 - ability.effect, true, true)}" +
                                $"{(ability.isPercentage ? "%" : string.Empty)}";
        levelup100Effect.text = $"100레벨 강화\n" +
                                $"능력치 +{VirusMaker.Format(ability.effectNext100 - ability.effect, true, true)}" +
                                $"{(ability.isPercentage ? "%" : string.Empty)}";
        
    }

}
