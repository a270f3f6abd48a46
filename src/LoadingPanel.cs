/*
 * Loading screen icon: each time the panel is enabled it shows a random sprite from
 * iconCandidates, and every frame it bounces vertically along VirusMaker.Bounce.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanel : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private List<Sprite> iconCandidates;
    [SerializeField] private float bouncingSpeed = 1.8f;
    [SerializeField] private float bouncingPower = 50f;

    private void OnEnable()
    {
        if(iconCandidates.Count != 0)
        {
            // Integer Random.Range excludes the upper bound, so every index is valid; an empty
            // list keeps the current sprite.
            icon.sprite = iconCandidates[UnityEngine.Random.Range(0, iconCandidates.Count)];
        }
    }

    void Update()
    {
        // The phase repeats every bouncingSpeed seconds (1.8 by default); the Bounce value times
        // bouncingPower gives the y offset.
        this.icon.rectTransform.anchoredPosition = new Vector3(0, VirusMaker.Bounce(Time.time / bouncingSpeed % 1) * bouncingPower, 0);
    }
}
