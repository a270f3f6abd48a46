/*
 * Plays a tap-driven sequence of cartoon panels. A continue prompt appears after a 2.5 s delay,
 * and each tap while it shows slides the current panel 1500 units left over half a second. After
 * the last panel the object hides itself and shows a reward popup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CutToon : MonoBehaviour, IPointerDownHandler
{
	[SerializeField] Fatirus fatirus = default;
	[SerializeField] RectTransform[] cartoons = default;
	[SerializeField] GameObject continueText = default;

	int toonIndex = 0;
	readonly int toonsCount = 4;
	float waitingTime = 2.5f;
	float transitionSpeed = 0.5f;

	IEnumerator Start()
	{
		continueText.SetActive(false);
		yield return new WaitForSeconds(waitingTime);
		continueText.SetActive(true);
	}

	public void OnPointerDown(PointerEventData data)
	{
		// A tap only counts while the prompt is visible, so taps during a slide or the wait cannot
		// start a second animation.
		if (continueText.activeSelf)
		{
			continueText.SetActive(false);
			StartCoroutine(StartAnimation());
		}
	}

	IEnumerator StartAnimation()
	{
		float updateTime = 0;
		while (true)
		{
			updateTime = Mathf.Clamp01(updateTime + Time.deltaTime / transitionSpeed);
			cartoons[toonIndex].anchoredPosition = new Vector2(Mathf.Lerp(0, -1500, updateTime), 0);
			if (updateTime >= 1)
			{
				toonIndex++;
				// cartoons needs at least toonsCount entries, and the fourth finished slide ends
				// the sequence.
				if (toonIndex == toonsCount)
				{
					gameObject.SetActive(false);
					AlertManager.instance.Popup("신규 바이러스 혜택", "가넷 200개 지급", Resources.Load<Sprite>("Icon/Resource/Garnet128"));
					yield break;
				}
				yield return new WaitForSeconds(waitingTime);
				continueText.SetActive(true);
				yield break;
			}
			yield return null;
		}
	}
}
