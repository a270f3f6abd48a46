/*
 * Shows a research item's details in a popup that fades in and slides up. Open fills the texts,
 * sizes the views to the new content, registers with the back-button manager and starts
 * AnimateOpen. Close hides the panel at once and deregisters it, and Escape calls Close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResearchInfoPanel : MonoBehaviour
{
    [SerializeField]
    private Fatirus fatirus;
    [SerializeField]
    private CanvasGroup root;
    [SerializeField]
    private RectTransform body;
    [SerializeField]
    private RectTransform mainView;
    [SerializeField]
    private RectTransform infoView;
    [SerializeField]
    private Text title;
    [SerializeField]
    private Text levelCost;
    [SerializeField]
    private Text description;
    [SerializeField]
    private Text flavor;

    private bool isOpened;
    private float openPosY;
    private float transitionSpeed = 0.3f;

    private void Update()
    {
        // Update runs only while the object is active, so Escape reaches Close only while the
        // panel is shown.
        if(Input.GetKeyUp(KeyCode.Escape))
        {
            Close();
        }
    }

    public void Open(Research research)
    {
        if(isOpened)
        {
            Debug.LogError("This panel is already opened.");
            return;
        }

        isOpened = true;
        gameObject.SetActive(true);

        root.alpha = 0;
        title.text = research.title;
        levelCost.text = string.Format("[Level: <color=#47FFCAFF>{0} / {1}</color>]  [비용: <color=#47FFCAFF>{2}</color>]", research.level, research.maxLevel, VirusMaker.Format(research.cost, false, true));
        // Percentage effects are multiplied by 100 for display, so an effect of 0.21 fills the
        // colored "{0}%" slot with 21.
        description.text = string.Format(research.descFormat, VirusMaker.Format(research.effect * (research.isPercentage ? 100 : 1), false, true));
        flavor.text = string.Format("\"{0}\"", research.flavor);

        // The forced canvas updates and the active toggles make the layout take in the new texts
        // before infoView's height is read. The views then get 20 and 80 px of extra height, and
        // body starts one full height below its anchor, hidden, ready for the slide.
        Canvas.ForceUpdateCanvases();
        mainView.gameObject.SetActive(false);
        mainView.gameObject.SetActive(true);
        Canvas.ForceUpdateCanvases();
        mainView.gameObject.SetActive(false);
        mainView.gameObject.SetActive(true);
        mainView.sizeDelta = new Vector2(mainView.sizeDelta.x, infoView.rect.height + 20);
        body.sizeDelta = new Vector2(body.sizeDelta.x, mainView.rect.height + 80);
        body.anchoredPosition = new Vector2(0, -body.rect.height);

        SoundManager.instance.PlayEffect(SfxType.Popup);
        BackbuttonManager.instance.Register(gameObject);

        StartCoroutine(AnimateOpen());
    }

    public void Close()
    {
        if(!isOpened)
        {
            Debug.LogWarning("This panel is already closed.");
            return;
        }

        // Returns the panel to its hidden pose; deactivating the object also stops any AnimateOpen
        // still running.
        root.alpha = 0;
        body.anchoredPosition = new Vector2(0, -body.rect.height);

        gameObject.SetActive(false);
        isOpened = false;

        BackbuttonManager.instance.Deregister(gameObject);
    }

    private IEnumerator AnimateOpen()
    {
        float updateTime = 0.0f;

        while(true)
        {
            // Progress goes from 0 to 1 over transitionSpeed seconds (0.3 s, about 18 frames at 60
            // fps). Alpha rises linearly while VirusMaker.Spring moves the body from below toward
            // openPosY, and the loop ends on the frame progress reaches 1.
            updateTime = Mathf.Clamp01(updateTime + Time.deltaTime / transitionSpeed);
            root.alpha = Mathf.Lerp(0.0f, 1.0f, updateTime);
            body.anchoredPosition = new Vector2(0, VirusMaker.Spring(-body.rect.height, openPosY, updateTime));

            if(updateTime >= 1.0f)
                break;

            yield return null;
        }
    }
}
