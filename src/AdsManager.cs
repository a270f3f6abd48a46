/*
 * Connects to the ad network on a timed retry loop, then plays a plain or rewarded video on
 * request and passes the result to the caller's callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class AdsManager : MonoBehaviour
{
    const string iosId = "YOUR_IOS_GAME_ID";
    const string androidId = "YOUR_ANDROID_GAME_ID";
    const string normalVideoId = "video";
    const string rewardedVideoId = "rewardedVideo";

    public static AdsManager instance = null;

    [SerializeField] private float retryInterval = 3f;
    [SerializeField] private int maxRetry = 10;

    void Awake()
    {
        instance = this;
    }

    IEnumerator Start()
    {
        // Each check uses up one retry, so the default of 10 allows ten attempts.
        while (!Advertisement.isInitialized && maxRetry-- > 0)
        {
            Initialize();
            yield return new WaitForSeconds(retryInterval);
        }
    }

    void Initialize()
    {
        Advertisement.Initialize(androidId);
    }

    public void Open(AdsType type, Action<ShowResult> Done)
    {
        // Any type other than NormalVideo uses the rewarded placement.
        string videoId = type == AdsType.NormalVideo ? normalVideoId : rewardedVideoId;

        if (Advertisement.IsReady(videoId))
        {
            var option = new ShowOptions() { resultCallback = Done };
            Advertisement.Show(videoId, option);
        }
        else
        {
            // If no ad is ready, the callback runs at once with Failed.
            Done(ShowResult.Failed);
        }
    }
}
