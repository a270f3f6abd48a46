/*
 * Static helpers for display and motion: Format shortens large numbers with letter units, Spring
 * eases a value toward a target with overshoot, and Bounce gives a bounce curve that fades out as
 * x goes from 0 to 1.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 정적인 기능입니다.
/// </summary>
public class VirusMaker
{
    /// <summary>
    /// 숫자를 단위에 기반한 문자로 바꿉니다.
    /// </summary>
    /// <param name="value">값</param>
    /// <param name="showUnitlessDecimal">단위가 없는 숫자에서 소수점을 표시할지 여부</param>
    /// <param name="beautify">단위가 있는 숫자에서 소수점을 표시할지 여부</param>
    /// <returns></returns>
    public static string Format(double value, bool showUnitlessDecimal = false, bool beautify = true)
    {
        int unitIndex = -1;
        int prefixIndex = 0;
        var nextUnit = 1000d;

        // Each pass moves up one power of 1000. For 1500 the loop stops with unitIndex = 0 and
        // nextUnit = 1e6, so value is divided by 1000 and prints "1.5a"; 2e6 prints "2b". Past 26
        // units a second letter is put in front, so unitIndex = 26 gives "aa".
        while(value >= nextUnit)
        {
            nextUnit *= 1000d;
            unitIndex++;
        }

        if(unitIndex < 0)
            return string.Format(showUnitlessDecimal == true ? "{0:0.###}" : "{0:0}", value);

        value /= nextUnit * 0.001d;

        prefixIndex = unitIndex / 26 - 1;
        unitIndex %= 26;

        return string.Format(beautify == true ? "{0:0.###}{1}{2}" : "{0:0}{1}{2}", value, prefixIndex < 0 ? string.Empty : string.Empty + Convert.ToChar(97 + prefixIndex), Convert.ToChar(97 + unitIndex));
    }

    /// <summary>
    /// [0, 1) 범위의 time을 기반으로 from~to 범위의 값을 스프링 형태로 계산합니다.
    /// </summary>
    /// <param name="from">초기값</param>
    /// <param name="to">목표값</param>
    /// <param name="time">[0, 1) 범위의 값. 시간의 흐름을 가정</param>
    /// <returns></returns>
    public static float Spring(float from, float to, float time)
    {
        time = Mathf.Clamp01(time);
        // The result equals from at time 0 and to at time 1, and overshoots in between: time 0.5
        // lands about 1.05 of the way.
        time = (Mathf.Sin(time * Mathf.PI * (0.2f + 2.5f * time * time * time)) * Mathf.Pow(1f - time, 2.2f) + time) * (1f + (1.2f * (1f - time)));
        return from + (to - from) * time;
    }

    public static float Bounce(float x)
    {
        return Mathf.Abs(Mathf.Sin(6.28f * (x + 1f) * (x + 1f)) * (1f - x));
    }
}
