/*
 * Owns the catalogue of research entries and the caramel prices for unlocking and levelling them.
 * Initialize restores order and level from a saved flat list. OpenResearch unlocks a random locked
 * entry at a price set by how many are already open, and LevelupResearch raises one entry. Both
 * paths recompute that entry's cost, charge caramel, push the change to the fever or facility
 * systems, then fire a callback.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

public class ResearchManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so it is null until this component has awoken.
	/// </summary>
	public static ResearchManager instance = null;

	[SerializeField] Fatirus fatirus = default;

	public Dictionary<ResearchType, Research> researches = new Dictionary<ResearchType, Research>();
	/// <summary>
	/// Holds the entries whose level is 0 after Initialize, and OpenResearch draws from and removes
	/// from this list.
	/// </summary>
	public List<Research> unopenedResearches = new List<Research>();
	/// <summary>
	/// Counts opened entries and also serves as the order given to the next opened research.
	/// </summary>
	public int openedResearchCount { get; private set; }

	/// <summary>
	/// Both callbacks start as empty actions, so Invoke works before anything subscribes.
	/// </summary>
	public UnityEngine.Events.UnityAction<Research> OnResearchLevelup = (Research a) => { };
	public UnityEngine.Events.UnityAction<Research> OnResearchOpened = (Research a) => { };

	/// <summary>
	/// Every price is round(5 × 1.5^n). Math.Round rounds halves to the even integer, so n = 1
	/// gives 7.5 → 8 and n = 2 gives 11.25 → 11.
	/// </summary>
	double firstResearchCost = 5d;
	double costExponential = 1.5d;

	void Awake()
	{
		instance = this;

		// The first eleven entries are linear and refresh FeverBox when levelled. The last eight
		// are exponential and refresh facility output.
		researches.Add(ResearchType.FeverRequiredTap, new Research(type: ResearchType.FeverRequiredTap, effectType: EffectType.Linear, title: "물바일체", baseEffect: 20, effectExponential: 0, maxLevel: 50, isPercentage: false, descFormat: "피버 탭 요구치 감소: {0}", flavor: "이건 무슨 연구일 것 같아?"));
		researches.Add(ResearchType.TapPartyDuration, new Research(type: ResearchType.TapPartyDuration, effectType: EffectType.Linear, title: "올나잇 파티", baseEffect: 0.2d, effectExponential: 0, maxLevel: 30, isPercentage: true, descFormat: "탭 파티 지속시간 {0}% 증가", flavor: "이건 무슨 연구일 것 같아?"));
		researches.Add(ResearchType.ChickenBuffetDuration, new Research(type: ResearchType.ChickenBuffetDuration, effectType: EffectType.Linear, title: "뷔페 연장권", baseEffect: 0.2d, effectExponential: 0, maxLevel: 30, isPercentage: true, descFormat: "치킨 뷔페 지속시간 {0}% 증가", flavor: "이건 무슨 연구일 것 같아?"));
		researches.Add(ResearchType.DownContractDuration, new Research(type: ResearchType.DownContractDuration, effectType: EffectType.Linear, title: "부동산 버블", baseEffect: 0.2d, effectExponential: 0, maxLevel: 30, isPercentage: true, descFormat: "다운계약서 지속시간 {0}% 증가", flavor: "이건 무슨 연구일 것 같아?"));
		researches.Add(ResearchType.TapPartyEfficiency, new Research(type: ResearchType.TapPartyEfficiency, effectType: EffectType.Linear, title: "육손", baseEffect: 0.1d, effectExponential: 0, maxLevel: 25, isPercentage: true, descFormat: "탭 파티 효율 {0}% 증가", flavor: "이건 무슨 연구일 것 같아?"));
		researches.Add(ResearchType.ChickenBuffetEfficiency, new Research(type: ResearchType.ChickenBuffetEfficiency, effectType: EffectType.Linear, title: "오늘 첫 끼", baseEffect: 0.1d, effectExponential: 0, maxLevel: 25, isPercentage: true, descFormat: "치킨 뷔페 효율 {0}% 증가", flavor: "이건 무슨 연구일 것 같아?"));
		researches.Add(ResearchType.HeavenlyTasteEffency, new Research(type: ResearchType.HeavenlyTasteEffency, effectType: EffectType.Linear, title: "핵맛!!", baseEffect: 0.2d, effectExponential: 0, maxLevel: 20, isPercentage: true, descFormat: "존맛!! 효율 {0}% 증가", flavor: "이건 무슨 연구일 것 같아?"));
		researches.Add(ResearchType.DownContractEfficiency, new Research(type: ResearchType.DownContractEfficiency, effectType: EffectType.Linear, title: "갭 투자", baseEffect: 0.1d, effectExponential: 0, maxLevel: 20, isPercentage: true, descFormat: "다운계약서 효율 {0}% 증가", flavor: "이건 무슨 연구일 것 같아?"));
		researches.Add(ResearchType.CaramelFarmingEfficiency, new Research(type: ResearchType.CaramelFarmingEfficiency, effectType: EffectType.Linear, title: "시럽", baseEffect: 0.5d, effectExponential: 0, maxLevel: 18, isPercentage: true, descFormat: "카라멜 재배 효율 {0}% 증가", flavor: "이건 무슨 연구일 것 같아?"));
		researches.Add(ResearchType.MachineTapEfficiency, new Research(type: ResearchType.MachineTapEfficiency, effectType: EffectType.Linear, title: "머신 건", baseEffect: 0.08d, effectExponential: 0, maxLevel: 5, isPercentage: true, descFormat: "머신 탭 효율 {0}% 증가", flavor: "이건 무슨 연구일 것 같아?"));
		researches.Add(ResearchType.HeavyMachineTapEfficiency, new Research(type: ResearchType.HeavyMachineTapEfficiency, effectType: EffectType.Linear, title: "헤비머신 건", baseEffect: 0.08d, effectExponential: 0, maxLevel: 5, isPercentage: true, descFormat: "헤비머신 탭 효율 {0}% 증가", flavor: "이건 무슨 연구일 것 같아?"));
		researches.Add(ResearchType.HamburgerEfficiency, new Research(type: ResearchType.HamburgerEfficiency, effectType: EffectType.Exponential, title: "4차 산업혁명 버거", baseEffect: 1, effectExponential: 0.3d, maxLevel: 50, isPercentage: true, descFormat: "햄버거 CPS {0}% 증가", flavor: "이건 무슨 연구일 것 같아?"));
		researches.Add(ResearchType.ChickenEfficiency, new Research(type: ResearchType.ChickenEfficiency, effectType: EffectType.Exponential, title: "화나 이글스", baseEffect: 1, effectExponential: 0.3d, maxLevel: 50, isPercentage: true, descFormat: "치킨 CPS {0}% 증가", flavor: "이건 무슨 연구일 것 같아?"));
		researches.Add(ResearchType.ScalesEfficiency, new Research(type: ResearchType.ScalesEfficiency, effectType: EffectType.Exponential, title: "오우거 체중계", baseEffect: 1, effectExponential: 0.3d, maxLevel: 50, isPercentage: true, descFormat: "체중계 CPS {0}% 증가", flavor: "이건 무슨 연구일 것 같아?"));
		researches.Add(ResearchType.MirrorEfficiency, new Research(type: ResearchType.MirrorEfficiency, effectType: EffectType.Exponential, title: "매직 미러", baseEffect: 1, effectExponential: 0.3d, maxLevel: 50, isPercentage: true, descFormat: "거울 CPS {0}% 증가", flavor: "이건 무슨 연구일 것 같아?"));
		researches.Add(ResearchType.TaxiEfficiency, new Research(type: ResearchType.TaxiEfficiency, effectType: EffectType.Exponential, title: "플라잉 택시", baseEffect: 1, effectExponential: 0.3d, maxLevel: 50, isPercentage: true, descFormat: "택시 CPS {0}% 증가", flavor: "이건 무슨 연구일 것 같아?"));
		researches.Add(ResearchType.SofaEfficiency, new Research(type: ResearchType.SofaEfficiency, effectType: EffectType.Exponential, title: "S.O.F.A", baseEffect: 1, effectExponential: 0.3d, maxLevel: 50, isPercentage: true, descFormat: "소파 CPS {0}% 증가", flavor: "이건 무슨 연구일 것 같아?"));
		researches.Add(ResearchType.AcademyEfficiency, new Research(type: ResearchType.AcademyEfficiency, effectType: EffectType.Exponential, title: "아카데미 환급반", baseEffect: 1, effectExponential: 0.3d, maxLevel: 50, isPercentage: true, descFormat: "아카데미 CPS {0}% 증가", flavor: "이건 무슨 연구일 것 같아?"));
		researches.Add(ResearchType.PortalEfficiency, new Research(type: ResearchType.PortalEfficiency, effectType: EffectType.Exponential, title: "비프로스트", baseEffect: 1, effectExponential: 0.3d, maxLevel: 50, isPercentage: true, descFormat: "포탈 CPS {0}% 증가", flavor: "이건 무슨 연구일 것 같아?"));
		
		// This catches a mismatch between the catalogue and ResearchType by count alone, and on a
		// mismatch it only logs an error.
		if (researches.Count != Enum.GetValues(typeof(ResearchType)).Length)
		{
			Debug.LogError("ResearchManager Initialization Failed");
			return;
		}
	}

	public void Initialize(List<int> loadedResearches)
	{
		// The list holds whole [order, level] pairs, and pair k applies to the ResearchType whose
		// value is k. Every such value must be a key in researches.
		for (int i = 0; i < loadedResearches.Count; i += 2)
		{
			// Pairs beyond the number of ResearchType values are ignored.
			if (i / 2 > Enum.GetValues(typeof(ResearchType)).Length - 1)
				break;
			
			Research research = researches[(ResearchType)(i / 2)];
			research.order = loadedResearches[i];
			research.SetLevel(loadedResearches[i + 1]);
			// For example, order 3 and level 2 give baseCost round(16.875) = 17 and cost round(17
			// × 2.25 = 38.25) = 38.
			research.baseCost = System.Math.Round(firstResearchCost * System.Math.Pow(costExponential, research.order), 0);
			research.cost = System.Math.Round(research.baseCost * System.Math.Pow(costExponential, research.level));
		}
		// An entry counts as unopened if its level is 0 after loading, and the opened count is
		// derived from that rather than stored.
		unopenedResearches = researches.Values.ToList().FindAll(x => x.level == 0);
		openedResearchCount = GetOpenedResearchCount();
	}

	public void OpenResearch()
	{
		// The price uses the count before this unlock. The new research then takes that count as
		// its order, so its baseCost equals the price just paid.
		double cost = GetOpenCost();
		if (fatirus.ownCaramel < cost || unopenedResearches.Count == 0)
			return;

		SoundManager.instance.PlayEffect(SfxType.Button);
		// Integer Random.Range excludes the upper bound, so every index in the list can be picked.
		Research research = unopenedResearches[UnityEngine.Random.Range(0, unopenedResearches.Count)];
		// This is a post-increment: order takes the old count, then openedResearchCount grows by
		// one.
		research.order = openedResearchCount++;
		research.LevelUp(1);
		research.baseCost = System.Math.Round(firstResearchCost * System.Math.Pow(costExponential, research.order), 0);
		// For example, order 2 gives baseCost 11, and at level 1 the cost is round(16.5) = 16
		// under round-half-to-even.
		research.cost = System.Math.Round(research.baseCost * System.Math.Pow(costExponential, research.level));

		unopenedResearches.Remove(research);
		fatirus.ConsumeCaramel(cost);

		ApplyResearchLevelup(research);
		// The callback runs after level, cost and effects are updated, so listeners see the new
		// values.
		OnResearchOpened.Invoke(research);
	}
	public void LevelupResearch(Research research)
	{
		// Either guard returns silently, with no sound, no charge and no callback.
		if (fatirus.ownCaramel < research.cost)
			return;
		if (research.maxLevel <= research.level)
			return;
		
		SoundManager.instance.PlayEffect(SfxType.Button);
		// The price is read before LevelUp because cost is recomputed for the new level. For
		// example, baseCost 11 at level 1 charges 16, then cost becomes round(24.75) = 25.
		double cost = research.cost;

		research.LevelUp(1);
		research.cost = System.Math.Round(research.baseCost * System.Math.Pow(costExponential, research.level));
		fatirus.ConsumeCaramel(cost);

		ApplyResearchLevelup(research);
		OnResearchLevelup.Invoke(research);
	}

	void ApplyResearchLevelup(Research research)
	{
		// Fever-side types only refresh FeverBox. Facility types refresh the facility buff and
		// then recompute calorie production, in that order, and a type in neither group does
		// nothing.
		switch (research.type)
		{
			case ResearchType.FeverRequiredTap:
			case ResearchType.TapPartyDuration:
			case ResearchType.ChickenBuffetDuration:
			case ResearchType.DownContractDuration:
			case ResearchType.TapPartyEfficiency:
			case ResearchType.ChickenBuffetEfficiency:
			case ResearchType.HeavenlyTasteEffency:
			case ResearchType.DownContractEfficiency:
			case ResearchType.CaramelFarmingEfficiency:
			case ResearchType.MachineTapEfficiency:
			case ResearchType.HeavyMachineTapEfficiency:
				FeverBox.instance.SetFeverInfo();
				break;
			case ResearchType.HamburgerEfficiency:
			case ResearchType.ChickenEfficiency:
			case ResearchType.ScalesEfficiency:
			case ResearchType.MirrorEfficiency:
			case ResearchType.TaxiEfficiency:
			case ResearchType.SofaEfficiency:
			case ResearchType.AcademyEfficiency:
			case ResearchType.PortalEfficiency:
				FacilityManager.instance.SetEffectBuff();
				fatirus.CalcCalorieProduction();
				break;
		}
	}

	public double GetOpenCost()
	{
		// This is the baseCost formula applied to the current opened count: 0 → 5, 1 → 8, 2 → 11,
		// 3 → 17.
		return System.Math.Round(firstResearchCost * System.Math.Pow(costExponential, openedResearchCount), 0);
	}
	public bool HasUnopenedResearch() => unopenedResearches.Count > 0;
	/// <summary>
	/// Clamped at 0 and recomputed from the two collections, unlike the openedResearchCount
	/// property.
	/// </summary>
	public int GetOpenedResearchCount() => Mathf.Max(0, researches.Count - unopenedResearches.Count);
}
