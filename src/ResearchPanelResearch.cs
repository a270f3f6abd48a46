/*
 * Displays one research entry as a row showing level, description, cost and next-level gain, with
 * info and level-up buttons bound to that entry. PlayEffect runs a short fade-and-rise highlight
 * after a level-up and restarts it if called again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResearchPanelResearch : MonoBehaviour
{
	public Research research = default;
	public Image icon = default;
	public Image iconBackground = default;
	public CanvasGroup backgroundEffectRoot = default;
	public CanvasGroup arrowEffectRoot = default;
	public RectTransform arrowEffectBody = default;
	public Text title = default;
	public Text level = default;
	public Text description = default;
	public Button infoButton = default;
	public Button levelupButton = default;
	public Text cost = default;
	public Text levelupEffect = default;

	Coroutine effectCoroutine = default;
	
	public void Initialize(Research research, ResearchInfoPanel infoPanel)
	{
		this.research = research;
		title.text = research.title;
		// The lambdas capture the research passed in, so a second Initialize on the same row would
		// add a second set of listeners.
		infoButton.onClick.AddListener(() => infoPanel.Open(research));
		levelupButton.onClick.AddListener(() => ResearchManager.instance.LevelupResearch(research));
		UpdateRelatedComponents();
	}

	public void UpdateRelatedComponents()
	{
		level.text = $"Lv. <color=#47FFCAFF>{research.level}</color>";
		// Percentage effects are scaled by 100 before formatting, so an effect of 0.4 is shown as
		// 40.
		description.text = string.Format(research.descFormat, VirusMaker.Format(research.effect * (research.isPercentage ? 100 : 1)));
		cost.text = VirusMaker.Format(research.cost);
		// The gain is nextEffect − effect, so going from 0.4 to 0.6 shows +20 with a % suffix, and
		// non-percentage values get no suffix.
		levelupEffect.text = $"능력치 +{VirusMaker.Format((research.nextEffect - research.effect) * (research.isPercentage ? 100 : 1))}{(research.isPercentage ? "%" : string.Empty)}";
	}

	const float transitionSpeed = 0.5f;
	public void PlayEffect()
	{
		if (effectCoroutine != default)
			StopCoroutine(effectCoroutine);
		effectCoroutine = StartCoroutine(_PlayEffect());
	}
	IEnumerator _PlayEffect()
	{
		float updateTime = 0;
		// The arrow starts at y = -20 and each frame moves toward 30 by a growing fraction, easing
		// out as both alphas fall from 1 to 0 over half a second.
		arrowEffectBody.anchoredPosition = new Vector2(arrowEffectBody.anchoredPosition.x, -20);
		while (true)
		{
			updateTime = Mathf.Clamp01(updateTime + Time.deltaTime / transitionSpeed);
			backgroundEffectRoot.alpha = Mathf.Lerp(1, 0, updateTime);
			arrowEffectRoot.alpha = Mathf.Lerp(1, 0, updateTime);
			arrowEffectBody.anchoredPosition = new Vector2(arrowEffectBody.anchoredPosition.x, Mathf.Lerp(arrowEffectBody.anchoredPosition.y, 30, updateTime));
			if(updateTime >= 1)
			{
				backgroundEffectRoot.alpha = 0;
				arrowEffectRoot.alpha = 0;
				yield break;
			}
			yield return null;
		}
	}

	void OnDisable()
	{
		// Coroutines stop when the object is disabled, so the alphas are cleared here to avoid a
		// half-faded highlight when it returns.
		backgroundEffectRoot.alpha = 0;
		arrowEffectRoot.alpha = 0;
	}
}
