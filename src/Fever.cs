/*
 * Holds one fever's identity and tuning. The base duration and effect stay apart from the current
 * duration and effect, which start as copies and can change on their own.
 */
using System;
using UnityEngine;

public class Fever
{
    public readonly FeverType type;
    public readonly string title;

    public double baseDuration;
    public double baseEffect;
    public readonly bool paid; //유료 상품 구입 여부

    public double duration;
    public double effect;

    public DateTime expireTime;
    public Coroutine coroutine;
    public Coroutine activeFever;

    public Fever(FeverType type, string title, double baseDuration, double baseEffect, bool paid = false)
    {
        this.type = type;
        this.title = title;
        this.baseDuration = baseDuration;
        this.baseEffect = baseEffect;
        this.paid = paid;
        this.duration = this.baseDuration;
        this.effect = this.baseEffect;
        // MinValue is earlier than any real time, so until it is set the fever compares as already
        // expired.
        this.expireTime = DateTime.MinValue;
    }
}
