/*
 * Gives a tap pulse: Tap restarts a coroutine that snaps the scale to 97% of the scale saved in
 * Start and grows it back, ending exactly at that saved scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FatirusTapAnimator : MonoBehaviour
{
    private Vector3 origScale;
    private Coroutine coroutine;

    /// <summary>
    /// Seconds for the scale to recover; progress advances by deltaTime divided by this.
    /// </summary>
    private float transitionSpeed = 0.2f;

    private void Start()
    {
        origScale = transform.localScale;
    }

    public void Tap()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }

        coroutine = StartCoroutine(AnimateTap());
    }

    private IEnumerator AnimateTap()
    {
        float updateTime = 0f;

        while (true)
        {
            updateTime = Mathf.Clamp01(updateTime + Time.deltaTime / transitionSpeed);
            transform.localScale = Vector3.Lerp(origScale * 0.97f, origScale, updateTime);

            if (updateTime >= 1f)
            {
                transform.localScale = origScale;
                yield break;
            }

            yield return null;
        }
    }
}
