/*
 * Summary popup shown after a rebirth. Open fills labels from Fatirus, registers with
 * BackbuttonManager, and fades in while sliding the body up from below. Close, also triggered by
 * Escape, resets that start pose, hides the object and deregisters. isOpened makes a second Open
 * or Close only log.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RebirthCompletePanel : MonoBehaviour
{
    [SerializeField] private Fatirus fatirus;
    [SerializeField] private CanvasGroup root;
    [SerializeField] private RectTransform body;

    [SerializeField] private Text rebirthCount;
    [SerializeField] private Text fatirusLevel;
    [SerializeField] private Text calorieWholeLife;
    [SerializeField] private Text ownCaramel;
    [SerializeField] private Text caramelBuff;

    private bool isOpened;
    private float transitionSpeed = 0.3f;

    private void Update()
    {
        // Update runs only while the object is active, so Escape only closes an open panel.
        if (Input.GetKeyUp(KeyCode.Escape)) Close();
    }

    public void Open()
    {
        if (isOpened)
        {
            Debug.LogError("This panel is already opened.");
            return;
        }

        isOpened = true;
        gameObject.SetActive(true);

        root.alpha = 0f;
        // Starts one body height below its rest position so AnimateOpen can bring it to y 0.
        body.anchoredPosition = new Vector2(0f, -body.rect.height);

        rebirthCount.text = $"[ <color=#47FFCAFF>{fatirus.totalRebirthCount + 1}</color>번째 바이러스 ]";
        fatirusLevel.text = $"바이러스 레벨: <color=#47FFCAFF>{fatirus.level}</color>";
        calorieWholeLife.text = $"총 칼로리 생산량: <color=#47FFCAFF>{VirusMaker.Format(fatirus.totalCalorieWholeLife, false, true)}</color>";
        ownCaramel.text = $"보유 카라멜: <color=#47FFCAFF>{VirusMaker.Format(fatirus.ownCaramel, false, true)}</color>";
        // totalCaramel × 10 is passed for formatting; e.g. 3 caramel gives 30.
        caramelBuff.text = $"카라멜 버프: <color=#47FFCAFF>{VirusMaker.Format(fatirus.totalCaramel * 10, false, true)}%</color>";

        BackbuttonManager.instance.Register(gameObject);
        StartCoroutine(AnimateOpen());
    }

    public void Close()
    {
        if (!isOpened)
        {
            Debug.LogWarning("This panel is already closed.");
            return;
        }

        // Restores the hidden pose so the next Open starts from the same place.
        root.alpha = 0f;
        body.anchoredPosition = new Vector2(0f, -body.rect.height);

        gameObject.SetActive(false);
        isOpened = false;

        BackbuttonManager.instance.Deregister(gameObject);
    }

    /// <summary>
    /// Progress reaches 1 after 0.3 seconds; alpha rises linearly while the y position follows
    /// VirusMaker.Spring.
    /// </summary>
    private IEnumerator AnimateOpen()
    {
        float updateTime = 0f;

        while (true)
        {
            updateTime = Mathf.Clamp01(updateTime + Time.deltaTime / transitionSpeed);
            root.alpha = Mathf.Lerp(0f, 1f, updateTime);
            body.anchoredPosition = new Vector2(0f, VirusMaker.Spring(-body.rect.height, 0f, updateTime));

            if (updateTime >= 1f)
            {
                yield break;
            }

            yield return null;
        }
    }
}
