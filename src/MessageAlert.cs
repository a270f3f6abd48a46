/*
 * Shows one message at a time, rising and fading in and out over four seconds. Messages that
 * arrive meanwhile wait in a list and are shown in arrival order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MessageAlert : MonoBehaviour
{
	[SerializeField] CanvasGroup root = default;
	[SerializeField] RectTransform body = default;
	[SerializeField] Text message = default;

	bool isOpened = false;
	float transitionSpeed = 4;

	List<string> messageQueue = new List<string>();

	public void Open(string message)
	{
		if(isOpened)
		{
			messageQueue.Add(message);
			return;
		}

		isOpened = true;
		this.message.text = message;
		// The forced canvas update and the body toggle make the layout pick up the new text before
		// the animation starts.
		Canvas.ForceUpdateCanvases();
		body.gameObject.SetActive(false);
		body.gameObject.SetActive(true);
		StartCoroutine(AnimateBody());
	}
	
	IEnumerator AnimateBody()
	{
		float updateTime = 0;
		body.anchoredPosition = new Vector2(0, 260);
		while (true)
		{
			updateTime = Mathf.Clamp01(updateTime + Time.deltaTime / transitionSpeed);
			body.anchoredPosition = new Vector2(0, Mathf.Lerp(body.anchoredPosition.y, 360, updateTime));

			if (updateTime < 0.2f)
			{
				// Alpha here is 5 × t, reaching 1 at t = 0.2 (0.8 s), and the late branch mirrors
				// it as 5 − 5t, giving 1 at t = 0.8 and 0 at t = 1.
				root.alpha = Mathf.Lerp(0, 5, updateTime);
			}
			else if (updateTime > 0.8f)
			{
				root.alpha = Mathf.Lerp(5, 0, updateTime);
			}

			if (updateTime >= 1)
			{
				isOpened = false;
				if (messageQueue.Count > 0)
				{
					// isOpened is already false, so Open displays this entry instead of queueing
					// it again, and it is removed afterwards.
					Open(messageQueue[0]);
					messageQueue.RemoveAt(0);
				}
				yield break;
			}

			yield return null;
		}
	}
}
