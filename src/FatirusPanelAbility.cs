/*
 * One row of the ability list. Initialize binds an Ability and Fatirus, loads sprites by the
 * ability type number and wires the info and level-up buttons. FatirusPanel calls
 * UpdateRelatedComponents and PlayEffect after a level-up; the effect fades two overlays over half
 * a second while an arrow rises.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FatirusPanelAbility : MonoBehaviour
{
    public Fatirus fatirus;
    public Ability ability;

    public Image icon;
    public Image iconBackground;
    public CanvasGroup backgroundEffectRoot;
    public CanvasGroup arrowEffectRoot;
    public RectTransform arrowEffectBody;
    public Text title;
    public Text level;
    public Text description;
    public Button infoButton;
    public Button levelupButton;
    public Text cost;
    public Text levelupEffect;

    private Coroutine effectCoroutine;

    public void Initialize(Ability ability, AbilityInfoPanel infoPanel, Fatirus fatirus)
    {
        this.fatirus = fatirus;
        this.ability = ability;

        // The type's integer value is padded to two digits, so type 3 loads Icon/Ability/03.
        icon.sprite = Resources.Load<Sprite>($"Icon/Ability/{((int)ability.type):D2}");
        iconBackground.sprite = Resources.Load<Sprite>($"Icon/Ability/Background/{((int)ability.type):D2}");
        title.text = ability.title;

        // Listeners are only added here; FatirusPanel creates new elements on each Initialize
        // rather than reusing them.
        infoButton.onClick.AddListener(() => infoPanel.Open(ability));
        levelupButton.onClick.AddListener(() => AbilityManager.instance.LevelupAbility(ability, LevelupType.One));

        UpdateRelatedComponents();
    }

    public void UpdateRelatedComponents()
    {
        // Non-basic abilities show the Fatirus level as their cap, the same bound used by
        // SetElementActivation.
        level.text = $"Lv. <color=#47FFCAFF>{ability.level}</color> / <color=#47FFCAFF>{(ability.basic ? "Inf." : fatirus.level.ToString())}</color>";
        description.text = string.Format(ability.descFormat, VirusMaker.Format(ability.effect, true, true));
        cost.text = VirusMaker.Format(ability.cost, false, true);
        // The gain of the next level is effectNext1 minus effect, with a percent sign for
        // percentage abilities.
        levelupEffect.text = $"능력치 +{VirusMaker.Format(ability.effectNext1 - ability.effect, true, true)}{(ability.isPercentage ? "%" : string.Empty)}";
    }

    public void PlayEffect()
    {
        // Stopping the running effect lets quick repeated level-ups restart the animation from the
        // beginning.
        if (effectCoroutine != null)
        {
            StopCoroutine(effectCoroutine);
        }

        effectCoroutine = StartCoroutine(_PlayEffect());
    }

    private IEnumerator _PlayEffect()
    {
        float updateTime = 0f;
        // The arrow starts at y −20 and each frame moves toward y 30 by the progress fraction, so
        // it eases out over the 0.5 seconds.
        arrowEffectBody.anchoredPosition = new Vector2(arrowEffectBody.anchoredPosition.x, -20f);

        while (true)
        {
            // 알파값, 위치 갱신
            updateTime = Mathf.Clamp01(updateTime + Time.deltaTime / 0.5f);
            backgroundEffectRoot.alpha = Mathf.Lerp(1f, 0f, updateTime);
            arrowEffectRoot.alpha = Mathf.Lerp(1f, 0f, updateTime);
            arrowEffectBody.anchoredPosition = new Vector2(arrowEffectBody.anchoredPosition.x, Mathf.Lerp(arrowEffectBody.anchoredPosition.y, 30f, updateTime));

            // 종료
            if (updateTime >= 1f)
            {
                backgroundEffectRoot.alpha = 0f;
                arrowEffectRoot.alpha = 0f;
                yield break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Disabling stops running coroutines, so the overlays are hidden here rather than left partly
    /// visible.
    /// </summary>
    private void OnDisable()
    {
        backgroundEffectRoot.alpha = 0f;
        arrowEffectRoot.alpha = 0f;
    }
}
