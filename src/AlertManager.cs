/*
 * Gives static access to two kinds of alert. Each Popup call spawns a new PopupAlert on the
 * always-on-top canvas, while Message reuses one shared MessageAlert.
 */
using UnityEngine;
using UnityEngine.Events;

public class AlertManager : MonoBehaviour
{
	public static AlertManager instance = null;

	[SerializeField] PopupAlert popupAlertPrefab = default;
	[SerializeField] MessageAlert messageAlert = default;
	[SerializeField] Transform alwaysOnTopCanvas = default;

	void Awake()
	{
		instance = this;
	}

	public void Popup(string title, string message, Sprite sprite = null, UnityAction OnYes = null, UnityAction OnCancel = null, bool selectable = false)
	{
		Instantiate(popupAlertPrefab, alwaysOnTopCanvas).Open(title, message, sprite, OnYes, OnCancel, selectable);
	}

	public void Message(string message)
	{
		// The shared MessageAlert queues text that arrives while it is busy.
		messageAlert.Open(message);
	}
}
