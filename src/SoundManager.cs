/*
 * Plays short effects by SfxType through one shared AudioSource. Awake maps each enum value to its
 * clip from the inspector, and PlayEffect looks the clip up and plays it with PlayOneShot, so
 * effects overlap rather than cut each other off.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance = null;

    [SerializeField]
    private AudioSource bgmSource;

    [SerializeField]
    private AudioSource sfxSource;

    [SerializeField]
    private AudioClip tapFx;

    [SerializeField]
    private AudioClip buttonFx;

    [SerializeField]
    private AudioClip tabFx;

    [SerializeField]
    private AudioClip feverStartFx;

    [SerializeField]
    private AudioClip feverShowFx;

    [SerializeField]
    private AudioClip popupFx;

    [SerializeField]
    private AudioClip alertFx;

    [SerializeField]
    private AudioClip rebirthFx;

    /// <summary>
    /// Filled once in Awake. Add throws on a repeated key, and any SfxType not added here makes
    /// PlayEffect throw KeyNotFoundException.
    /// </summary>
    Dictionary<SfxType, AudioClip> sfxs = new Dictionary<SfxType, AudioClip>();

    void Awake()
    {
        instance = this;

        sfxs.Add(SfxType.Tap, tapFx);
        sfxs.Add(SfxType.Button, buttonFx);
        sfxs.Add(SfxType.Tab, tabFx);
        sfxs.Add(SfxType.FeverStart, feverStartFx);
        sfxs.Add(SfxType.FeverShow, feverShowFx);
        sfxs.Add(SfxType.Popup, popupFx);
        sfxs.Add(SfxType.Alert, alertFx);
        sfxs.Add(SfxType.Rebirth, rebirthFx);
    }

    public void PlayEffect(SfxType type)
    {
        sfxSource.PlayOneShot(sfxs[type]);
    }
}
