/*
 * Turns pointer presses on the virus into calories. Each tap shows a pooled indicator, plays the
 * tap animation and sound, adds fatirus.tapCalorie and counts toward fever. Awake builds separate
 * pools for real and virtual taps, and both pools are reused in round-robin order. StartVirtualTap
 * runs an endless coroutine of automatic taps at a set rate through the same path, without
 * animation or sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 바이러스의 화면 터치를 받아 칼로리를 생산, 재생성하는 클래스입니다. 바이러스에 부착됩니다.
/// </summary>
public class TapReceiver : MonoBehaviour, IPointerDownHandler
{
    [SerializeField] private Fatirus fatirus;
    [SerializeField] private FatirusAnimator fatirusAnimator;
    [SerializeField] private TapCalorieIndicator tapCalorieIndicator;
    [SerializeField] private AutoTapCalorieIndicator autoTapCalorieIndicator;
    [SerializeField] private RectTransform body;

    /// <summary>
    /// Pool sizes; once every indicator is in use the oldest is restarted, so these cap how many
    /// pop-ups show at once.
    /// </summary>
    [SerializeField] private int indicatorCount = 10;
    [SerializeField] private int autoIndicatorCount = 5;

    private int indicatorIndex;
    private int autoIndicatorIndex;
    private List<TapCalorieIndicator> indicators = new List<TapCalorieIndicator>();
    private List<AutoTapCalorieIndicator> autoIndicators = new List<AutoTapCalorieIndicator>();

    void Awake()
    {
        for (int i = 0; i < autoIndicatorCount; i++)
        {
            AutoTapCalorieIndicator indicator = Instantiate(autoTapCalorieIndicator, body);
            indicator.gameObject.SetActive(false);
            autoIndicators.Add(indicator);
        }
        for (int i = 0; i < indicatorCount; i++)
        {
            TapCalorieIndicator indicator = Instantiate(tapCalorieIndicator, body);
            indicator.gameObject.SetActive(false);
            indicators.Add(indicator);
        }
    }

    public void OnPointerDown(PointerEventData data)
    {
        // Converts screen pixels to body units by the ratio of body size to screen size, then
        // lifts the point by 100; with a 1080×1920 screen, a 720×1280 body and a tap at (540,
        // 960), the indicator goes to (360, 740).
        Vector2 position = new Vector2(
            data.position.x * body.rect.size.x / Display.main.systemWidth,
            data.position.y * body.rect.size.y / Display.main.systemHeight + 100
        );
        ShowTapCalorie(position);
    }

    private void ShowTapCalorie(Vector2 position, bool auto = false)
    {
        if (auto)
        {
            autoIndicators[(autoIndicatorIndex++) % autoIndicatorCount].Show(position, "+ " + VirusMaker.Format(fatirus.tapCalorie, beautify: true));
        }
        else
        {
            // Post-increment and modulo cycle through the pool: with 10 indicators the 11th tap
            // reuses index 0, whose Show restarts it.
            indicators[(indicatorIndex++) % indicatorCount].Show(position, "+ " + VirusMaker.Format(fatirus.tapCalorie, beautify: true));
            fatirusAnimator.Tap();
            SoundManager.instance.PlayEffect(SfxType.Tap);
        }
        // The pop-up text is built before AddCalorie, so it reports the tapCalorie in effect at
        // the moment of the tap.
        fatirus.AddCalorie(fatirus.tapCalorie);
        FeverBox.instance.IncreaseFeverTapCount();
    }

    #region 가상 터치
    /// <summary>
    /// 초당 tapPerSecond 회 가상으로 터치합니다.
    /// </summary>
    /// <param name="tapPerSecond">초당 탭 수</param>
    public Coroutine StartVirtualTap(float tapPerSecond)
    {
        // Example: 10 taps per second becomes 10.5, giving a delay of 1 / 10.5 ≈ 0.095 s between
        // virtual taps.
        float correctedTapPerSecond = tapPerSecond * 1.05f; // 탭하는 시간보다 숫자가 오르는 시간을 1.05f 배정도 느리게 잡아야 정확하게 측정됨
        // The Coroutine is returned because DoVirtualTap never ends by itself, and the caller
        // needs the handle to stop it.
        return StartCoroutine(DoVirtualTap(1 / correctedTapPerSecond));
    }
    
    /// <summary>
    /// delay 초마다 임의의 위치를 터치합니다.
    /// </summary>
    /// <param name="delay">탭 딜레이</param>
    private IEnumerator DoVirtualTap(float delay)
    {
        while (true)
        {
            // Virtual taps land at a random x between -80 and 80 on y = 0.
            ShowTapCalorie(new Vector2(Random.Range(-80f, 80f), 0), true);

            // Waiting in real time keeps the tap rate independent of Time.timeScale.
            yield return new WaitForSecondsRealtime(delay);
        }
    }
    #endregion
}
