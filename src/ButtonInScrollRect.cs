/*
 * A Button that ignores a press made while its parent ScrollRect moves faster than 20 units per
 * second, so flicking a list does not click the item under the finger.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonInScrollRect : Button {
	public ScrollRect parent;

	private bool isClickable = true;

	protected override void Awake ()
	{
        parent = GetComponentInParent<ScrollRect>();
        base.Awake();
    }

	public override void OnPointerClick (PointerEventData data)
	{
		// A suppressed press also swallows the click that follows, then re-arms.
		if (!isClickable) {
			isClickable = true;
			return;
		}

		base.OnPointerClick (data);
	}

	public override void OnPointerDown (PointerEventData data)
	{
        if (parent != null) {
			if (parent.velocity.magnitude > 20.0f) {
				isClickable = false;
				return;
			}
		}	

        base.OnPointerDown (data);
    }
}
