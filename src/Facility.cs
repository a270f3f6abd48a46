/*
 * Holds one facility's fixed data and its owned count, and recomputes the derived output and price
 * figures whenever the count or a multiplier changes. Each mutator ends by calling SetEffect,
 * SetCosts or both, so the public figures are current after every call and readers only need to
 * read them. Output grows linearly with the count, while the price grows by costExponential for
 * each unit owned.
 */
using System;
using UnityEngine;

/// <summary>
/// 시설 데이터 클래스입니다.
/// </summary>
public class Facility
{
    /// <summary>
    /// 시설 타입
    /// </summary>
    public readonly FacilityType type;
    /// <summary>
    /// 시설 이름
    /// </summary>
    public readonly string title;
    /// <summary>
    /// 기본 효과량
    /// </summary>
    public readonly double baseEffect;
    /// <summary>
    /// 기본 비용
    /// </summary>
    public readonly double baseCost;
    /// <summary>
    /// 설명 텍스트 포맷
    /// </summary>
    public readonly string descFormat;
    /// <summary>
    /// 플레이버 텍스트
    /// </summary>
    public readonly string flavor;
    /// <summary>
    /// 비용의 지수적 증가분
    /// </summary>
    public readonly double costExponential = 1.15d;

    /// <summary>
    /// 시설 데이터 생성자
    /// </summary>
    /// <param name="type">시설 타입</param>
    /// <param name="title">시설 이름</param>
    /// <param name="baseEffect">기본 효과량</param>
    /// <param name="baseCost">기본 비용</param>
    /// <param name="descFormat">설명 텍스트 포맷</param>
    /// <param name="flavor">플레이버 텍스트</param>
    public Facility(FacilityType type, string title, double baseEffect, double baseCost, string descFormat, string flavor)
    {
        this.type = type;
        this.title = title;
        this.baseEffect = baseEffect;
        this.baseCost = baseCost;
        // Wraps every {0} placeholder in a color tag, so a later string.Format inserts the value
        // already highlighted.
        this.descFormat = descFormat.Replace("{0}", "<color=#47FFCAFF>{0}</color>");
        this.flavor = flavor;
        this.qty = 0;
        this.effectUpgrade = 1d;
        this.effectBuff = 1d;
        SetEffect();
        // SetCosts reads FeverBox.instance and AbilityManager.instance, so both must exist before
        // any Facility is built.
        SetCosts();
    }

    /// <summary>
    /// 시설 보유수량
    /// </summary>
    public int qty { get; private set; }
    /// <summary>
    /// 시설이 제공하는 효과(CPS)
    /// </summary>
    public double effect { get; private set; }
    /// <summary>
    /// 해당 시설의 업그레이드 보너스
    /// </summary>
    public double effectUpgrade { get; private set; }
    /// <summary>
    /// 해당 시설의 전체 버프 보너스
    /// </summary>
    public double effectBuff { get; private set; }
    /// <summary>
    /// 바로 다음수량의 시설이 제공하는 효과(CPS)
    /// </summary>
    public double effectNext1 { get; private set; }
    /// <summary>
    /// 10개 후 수량의 시설이 제공하는 효과(CPS)
    /// </summary>
    public double effectNext10 { get; private set; }
    /// <summary>
    /// 100개 후 수량의 시설이 제공하는 효과(CPS)
    /// </summary>
    public double effectNext100 { get; private set; }
    /// <summary>
    /// 바로 다음수량의 시설을 구입하기 위하여 필요한 칼로리
    /// </summary>
    public double cost { get; private set; }
    /// <summary>
    /// 10개 후 수량의 시설을 구입하기 위하여 필요한 칼로리
    /// </summary>
    public double cost10 { get; private set; }
    /// <summary>
    /// 100개 후 수량의 시설을 구입하기 위하여 필요한 칼로리
    /// </summary>
    public double cost100 { get; private set; }

    /// <summary>
    /// 시설을 구입합니다.
    /// </summary>
    public void Purchase(int increase = 1)
    {
        // Only the count changes here; no calories are checked or spent.
        qty += increase;
        SetEffect();
        SetCosts();
    }

    /// <summary>
    /// 시설 수량을 직접 조정합니다.
    /// <para>주로 데이터 로드시 사용합니다.</para>
    /// </summary>
    /// <param name="newQty"></param>
    public void SetQty(int newQty)
    {
        qty = newQty;
        SetEffect();
        SetCosts();
    }

    /// <summary>
    /// 시설의 수량, 버프 등을 초기화합니다.
    /// </summary>
    public void Reset()
    {
        qty = 0;
        effectUpgrade = 1d;
        effectBuff = 1d;
        SetEffect();
        SetCosts();
    }

    /// <summary>
    /// 해당 시설에 업그레이드를 적용합니다.
    /// </summary>
    public void ApplyUpgrade(double upgradeEffect)
    {
        // Upgrades stack multiplicatively, so applying 2 and then 1.5 leaves effectUpgrade at 3.
        // Prices don't use this value, so costs aren't recomputed.
        effectUpgrade *= upgradeEffect;
        SetEffect();
    }

    /// <summary>
    /// 전체 버프를 업데이트합니다.
    /// </summary>
    public void UpdateEffectBuff(double buffValue)
    {
        // Unlike upgrades, the buff replaces the previous value instead of stacking.
        effectBuff = buffValue;
        SetEffect();
    }

    /// <summary>
    /// 전체 비용 버프를 업데이트합니다.
    /// </summary>
    public void UpdateCostBuff()
    {
        // Call this after the external discount values read by SetCosts change, because otherwise
        // prices are refreshed only when the count changes.
        SetCosts();
    }

    private void SetEffect()
    {
        // Output is linear in qty, so each next-N figure minus effect is exactly N more units'
        // output.
        this.effect = baseEffect * effectUpgrade * effectBuff * qty;
        this.effectNext1 = baseEffect * effectUpgrade * effectBuff * (qty + 1);
        this.effectNext10 = baseEffect * effectUpgrade * effectBuff * (qty + 10);
        this.effectNext100 = baseEffect * effectUpgrade * effectBuff * (qty + 100);
    }

    private void SetCosts()
    {
        // Price of the next unit: baseCost grown by 1.15 per owned unit, divided by the FeverBox
        // downContract discount and by the Rebate ability taken as a percent, then rounded.
        cost = Math.Round(baseCost * Math.Pow(costExponential, qty) / (1d + FeverBox.instance.downContract) / (1d + (AbilityManager.instance.abilities[AbilityType.Rebate].effect * 0.01d)));
        // Geometric sum of the next 10 prices, starting from the rounded cost, with each price
        // 1.15 times the one before. For baseCost 100 at qty 0 with no discounts: 100 × (1.15^10 −
        // 1) / 0.15 ≈ 2030.
        cost10 = Math.Round(cost * (Math.Pow(costExponential, 10d) - 1d) / (costExponential - 1d));
        cost100 = Math.Round(cost * (Math.Pow(costExponential, 100d) - 1d) / (costExponential - 1d));
    }
}
