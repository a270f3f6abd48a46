/*
 * Icon, title and progress images that FeverBox fills for one running fever.
 */
using UnityEngine;
using UnityEngine.UI;

public class FeverElement : MonoBehaviour
{
    public Image icon;
    public Text title;
    public Image progress;
}
