/*
 * Base for main-view tab panels, exposing the scroll view, content layout and panelHeight that
 * MainView uses to size and pad them.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainViewSubPanel : MonoBehaviour
{

    [SerializeField] private RectTransform mainViewBody;
    [SerializeField] public RectTransform scrollView;
    [SerializeField] public VerticalLayoutGroup content;
    /// <summary>
    /// Body anchorMax.y ratio that MainView animates to when this panel is selected.
    /// </summary>
    [SerializeField]public float panelHeight;

    /// <summary>
    /// Applies MainView's padding rule; toggling the scroll view off and on makes Unity rebuild its
    /// layout with the new padding.
    /// </summary>
    protected void ResizeScrollView()
    {
        content.padding = new RectOffset(0, 0, 0, (int)(scrollView.rect.height - scrollView.anchoredPosition.y - mainViewBody.rect.size.y));
        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);
    }
}
