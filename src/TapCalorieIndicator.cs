/*
 * Plays a pooled pop-up for one tap. It places the indicator, sets its text, restarts the particle
 * and runs a coroutine that raises the label by raiseHeight while fading it, then deactivates
 * itself. The coroutine handle is kept, so a new Show on a busy indicator stops the running rise
 * and starts over.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 탭하여 획득한 칼로리를 알려주는 인디케이터입니다.
/// </summary>
public class TapCalorieIndicator : MonoBehaviour
{
    [SerializeField] public RectTransform body;
    [SerializeField] private CanvasGroup labelRoot;
    [SerializeField] public RectTransform labelBody;
    [SerializeField] public Text label;
    [SerializeField] private ParticleSystem particle;

    private Coroutine coroutine;

    [SerializeField] private float raiseHeight = 300f;
    [SerializeField] private float showingTime = 2f;

    /// <summary>
    /// 해당 인디케이터를 사용합니다.
    /// </summary>
    /// <param name="position">인디케이터의 위치</param>
    /// <param name="message">문구</param>
    public void Show(Vector2 position, string message)
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        body.anchoredPosition = position;
        label.text = message;
        gameObject.SetActive(true);
        // Deactivating and then reactivating the particle object puts it through activation again
        // on every reuse.
        particle.gameObject.SetActive(false);
        particle.gameObject.SetActive(true);
        coroutine = StartCoroutine(RaiseLabel());
    }

    private IEnumerator RaiseLabel()
    {
        float updateTime = 0;
        Vector2 startPosition = new Vector2(0, 0);
        Vector2 endPosition = new Vector2(0, raiseHeight);

        while (true)
        {
            updateTime = Mathf.Clamp01(updateTime + Time.deltaTime / showingTime);
            // Alpha starts at 3.3333 and falls linearly, staying at or above 1 until progress
            // reaches about 0.7; the label looks fully opaque for about 1.4 s of the default 2 s,
            // then fades over the last 0.6 s.
            labelRoot.alpha = Mathf.Lerp(3.3333f, 0, updateTime);
            labelBody.anchoredPosition = Vector2.Lerp(startPosition, endPosition, updateTime);
            if (updateTime >= 1)
            {
                gameObject.SetActive(false);
                coroutine = null;
                yield break;
            }
            yield return null;
        }
    }
}
