/*
 * Highlight state of one tab button: On shows the on sprite over white, Off the off sprite over
 * light grey; every switch starts off.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabIconSwitch : MonoBehaviour
{
    public MainViewSubPanelType type;
    [SerializeField] private Image icon;
    [SerializeField] private Image background;
    [SerializeField] private Sprite on;
    [SerializeField] private Sprite off;

    private void Awake()
    {
        Off();
    }

    public void On()
    {
        icon.sprite = on;
        background.color = new Color(1, 1, 1);
    }

    public void Off()
    {
        icon.sprite = off;
        background.color = new Color(0.8f, 0.8f, 0.8f);
    }
}
