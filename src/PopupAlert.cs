/*
 * Runs a single alert instance. Open fills in the text and optional image, wires the buttons,
 * measures the body and places it below its rest point, then animates it in. Update keeps the
 * symbol bouncing and maps Escape to a callback. Close unregisters from BackbuttonManager and
 * destroys the object, so each instance is shown once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupAlert : MonoBehaviour
{
	[SerializeField] CanvasGroup root = default;
	[SerializeField] RectTransform body = default;
	[SerializeField] Image symbol = default;
	[SerializeField] Text title = default;
	[SerializeField] Text description = default;
	[SerializeField] Image image = default;
	[SerializeField] Button cancelButton = default;
	[SerializeField] Button confirmButton = default;

	bool selectable = default;
	UnityEngine.Events.UnityAction OnConfirm = default;
	UnityEngine.Events.UnityAction OnCancel = default;

	float transitionSpeed = 0.3f;
	float symbolPosY = default;

	void Update()
	{
		symbol.rectTransform.anchoredPosition = new Vector3(
			0,
			VirusMaker.Bounce(Time.time / 1.8f % 1) * 30 - symbolPosY,
			0);
		
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape runs the cancel callback when a cancel button exists and the confirm callback
			// otherwise, then closes either way.
			if (selectable && OnCancel != null)
				OnCancel();
			else if (!selectable && OnConfirm != null)
				OnConfirm();
			Close();
		}
	}

	public void Open(string title, string description, Sprite sprite = null, UnityEngine.Events.UnityAction OnConfirm = null, UnityEngine.Events.UnityAction OnCancel = null, bool selectable = false)
	{
		root.alpha = 0;
		this.title.text = title;
		this.description.text = description;
		this.image.sprite = sprite;
		this.image.gameObject.SetActive(sprite != null);
		this.selectable = selectable;
		this.OnConfirm = OnConfirm;
		this.OnCancel = OnCancel;
		cancelButton.gameObject.SetActive(selectable);

		// A null callback is replaced by an empty action, so the button still closes the popup.
		confirmButton.onClick.AddListener(OnConfirm ?? (() => { }));
		confirmButton.onClick.AddListener(Close);
		cancelButton.onClick.AddListener(OnCancel ?? (() => { }));
		cancelButton.onClick.AddListener(Close);

		// The double update-and-toggle lets the body's rect take its final size from the new text
		// before body.rect.height is read below.
		Canvas.ForceUpdateCanvases();
		body.gameObject.SetActive(false);
		body.gameObject.SetActive(true);
		Canvas.ForceUpdateCanvases();
		body.gameObject.SetActive(false);
		body.gameObject.SetActive(true);

		// The body starts one full height below its rest point of 0. The symbol is centred on the
		// body's lower edge, so a 400-high body and a 100-high symbol give y = -250.
		body.anchoredPosition = new Vector2(0, -body.rect.height);
		symbol.rectTransform.anchoredPosition = new Vector2(0, -body.rect.height * 0.5f - symbol.rectTransform.rect.height * 0.5f);
		symbolPosY = symbol.rectTransform.anchoredPosition.y;

		SoundManager.instance.PlayEffect(SfxType.Alert);
		BackbuttonManager.instance.Register(this.gameObject);
		StartCoroutine(AnimateOpen());
	}

	public void Close()
	{
		BackbuttonManager.instance.Deregister(this.gameObject);
		Destroy(this.gameObject);
	}

	IEnumerator AnimateOpen()
	{
		float updateTime = 0;
		while (true)
		{
			updateTime = Mathf.Clamp01(updateTime + Time.deltaTime / transitionSpeed);

			root.alpha = Mathf.Lerp(0, 1, updateTime);
			body.anchoredPosition = new Vector2(0, VirusMaker.Spring(-body.rect.height, 0, updateTime));

			if (updateTime >= 1)
				yield break;
			yield return null;
		}
	}
}
