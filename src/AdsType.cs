/*
 * Distinguishes the two kinds of ad video: a normal one and a rewarded one.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public enum AdsType
{
    NormalVideo,
    RewardedVideo
}
