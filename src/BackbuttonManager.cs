/*
 * Tracks open popup objects and, when Escape is released with none registered, shows a quit
 * confirmation whose confirm action sends the Android activity to the background. Popups call
 * Register when shown and Deregister when closed. Removal is delayed by 0.1 s, and a coroutine
 * started in Awake drops inactive entries every 60 s.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class BackbuttonManager : MonoBehaviour {
	public static BackbuttonManager instance = null;

	List<GameObject> popupObjects = new List<GameObject> ();

	void Awake ()
	{
		instance = this;

		StartCoroutine (RemoveInactiveRegisteredObjects ());
    }

	void Update ()
	{
		if (Input.GetKeyUp (KeyCode.Escape)) {

			// Any registered popup suppresses the quit prompt entirely.
			if (popupObjects.Count > 0)
				return;

            AlertManager.instance.Popup("게임 종료",
                                        "종료하시겠습니까? 진행사항은 안전하게 저장됩니다.", null,
                                        closeApplication);
        }
    }

	public void Register (GameObject popupObject)
	{
		// Duplicates are skipped, so one Deregister removes a popup however often it was
		// registered.
		if (!popupObjects.Exists (x => x.Equals (popupObject))) {
			popupObjects.Add (popupObject);
		}
	}

	public void Deregister (GameObject popupObject)
	{
		StartCoroutine (_Deregister (popupObject));
	}

	private IEnumerator _Deregister (GameObject popupObject)
	{
		// The delay keeps the popup counted for a moment after it closes, so an Escape release in
		// that window does not also open the quit prompt.
		yield return new WaitForSeconds (0.1f);
		popupObjects.Remove (popupObject);
	}

	IEnumerator RemoveInactiveRegisteredObjects ()
	{
		while (true) {
			popupObjects.RemoveAll (x => !x.activeInHierarchy);
			yield return new WaitForSeconds (60);
		}
	}

	void closeApplication ()
    {
        var activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        activity.Call<bool>("moveTaskToBack", true);
    }
}
