/*
 * Shows the main-screen tutorial in a panel that fades in, rises from below by its own height and
 * closes on Escape. Open plays the popup sound, registers with BackbuttonManager and starts the
 * animation. Close hides the panel at once, moves the body back off-screen and deregisters it.
 * isOpened makes a second Open or Close only log.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 메인 화면 튜토리얼을 위한 패널입니다.
/// </summary>
public class TutorialPanel : MonoBehaviour
{
    [SerializeField] private CanvasGroup root;
    [SerializeField] private RectTransform body;

    [SerializeField] private RectTransform mainView;
    [SerializeField] private RectTransform messageView;
    [SerializeField] private Text tutorialLabel;

    private bool isOpened;
    private float transitionSpeed = 0.3f;

    private void Update()
    {
        // Back 버튼
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Close();
        }
    }

    /// <summary>
    /// 패널을 엽니다.
    /// </summary>
    public void Open()
    {
        if (isOpened)
        {
            Debug.LogError("This panel is already opened.");
            return;
        }

        isOpened = true;
        gameObject.SetActive(true);
        // Open does not move the body: it relies on the off-screen position left by Close, or on
        // the first animation frame, which computes the position from body.rect.
        root.alpha = 0;

        // 패널 열림 효과음 재생
        SoundManager.instance.PlayEffect(SfxType.Popup);

        BackbuttonManager.instance.Register(gameObject);

        StartCoroutine(AnimateOpen());
    }

    /// <summary>
    /// 패널을 닫습니다.
    /// </summary>
    public void Close()
    {
        if (!isOpened)
        {
            Debug.LogWarning("This panel is already closed.");
            return;
        }

        root.alpha = 0;
        body.anchoredPosition = new Vector2(0, -body.rect.height);
        gameObject.SetActive(false);

        isOpened = false;

        BackbuttonManager.instance.Deregister(gameObject);
    }

    /// <summary>
    /// Reaches alpha 1 and y = 0 in about 0.3 s; deactivating the object in Close stops the
    /// coroutine if it is still running.
    /// </summary>
    private IEnumerator AnimateOpen()
    {
        float updateTime = 0;
        while (true)
        {
            updateTime = Mathf.Clamp01(updateTime + Time.deltaTime / transitionSpeed);
            root.alpha = Mathf.Lerp(0, 1, updateTime);
            body.anchoredPosition = new Vector2(0, VirusMaker.Spring(-body.rect.height, 0, updateTime));
            if (updateTime >= 1)
            {
                yield break;
            }
            yield return null;
        }
    }
}
