/*
 * Scales the EventSystem's drag threshold with screen density, 6 pixels at 150 dpi, so 300 dpi
 * gives 12.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragCorrector : MonoBehaviour {
	private int dragThreshold;
	private int baseThreshold = 6;
	private int basePPI = 150;

	void Start ()
	{
		dragThreshold = baseThreshold * (int)Screen.dpi / basePPI;

		EventSystem e = GetComponent<EventSystem> ();
		if (e)
			e.pixelDragThreshold = dragThreshold;
	}
}
