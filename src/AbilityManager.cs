/*
 * Holds one Ability per AbilityType and performs level-up purchases. Awake publishes the instance
 * and builds the table, and Initialize applies saved levels by type value. LevelupAbility checks
 * the level cap and calorie cost, raises the level, lets the facility manager recompute where
 * needed, recalculates Fatirus production, charges the calories and raises OnAbilityLevelup. Other
 * classes read the abilities dictionary directly; for example, Fatirus uses it to compute tap
 * production.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class AbilityManager : MonoBehaviour
{

    /// <summary>
    /// Set in Awake; if several AbilityManagers exist, the last one to wake is the one stored.
    /// </summary>
    public static AbilityManager instance = null;

    [SerializeField] private Fatirus fatirus;

    public Dictionary<AbilityType, Ability> abilities = new Dictionary<AbilityType, Ability>();

    /// <summary>
    /// Starts with an empty handler so Invoke never hits null before anyone subscribes.
    /// </summary>
    public UnityAction<Ability> OnAbilityLevelup = (Ability a) => { };


    private void Awake()
    {
        instance = this;

        // Each type is added once, because Dictionary.Add throws on a repeated key.
        abilities.Add(AbilityType.VirusDuty,      new Ability(
            AbilityType.VirusDuty,
            "바이러스의 의무",
            openCondition: 1,
            costExponential: 1.13,
            baseEffect: 1,
            baseCost: 17.3913,
            isPercentage: false,
            descFormat: "바이러스를 탭하여 칼로리를 생산한다.\n탭 당 칼로리 획득량: {0}\n\n10레벨마다 2배 증가, 100레벨마다 4배 증가, 200레벨마다 4배 증가",
            flavor: "탭, 탭, 탭, 탭, 탭, 탭, 탭, 탭, 탭, 탭, 탭, 탭, 탭, 지금 이게 쉬워 보여?"
            ));
        abilities.Add(AbilityType.CarbonNanoBurger,  new Ability(AbilityType.CarbonNanoBurger, "탄소나노융합버거",   10,     1.3,  10,     Math.Pow(10, 9),        true,   "시설 효율 {0}% 증가",                                          "나도 모르고 아무도 모르는 기술 이름을 붙였더니 모두가 좋은 줄 안다."           ));
        abilities.Add(AbilityType.Rebate,            new Ability(AbilityType.Rebate, "뒷거래",                   20,     1.35, 10,     Math.Pow(10, 12),       true,   "시설 구입비 {0}% 감소",                                      "아, 수익형 부동산 찾으시는구나?"                ));
        abilities.Add(AbilityType.ProfessorF,        new Ability(AbilityType.ProfessorF, "프로페서 F",                  30,     1.4,  3,      100*Math.Pow(10,15),    true,   "오픈한 연구 과제 수에 따라 탭 칼로리 {0}% 증가",                "이제 나는 살덩이를 생각만으로 움직일 수 있다! 물론 너도!"        ));
        abilities.Add(AbilityType.FatSyringe,        new Ability(AbilityType.FatSyringe, "지방 주사기",                50,    1.45, 10,     Math.Pow(10, 21),       true,   "탭 칼로리 {0}% 증가",                                          "매우 효과적으로 칼로리를 주입할 수 있습니다. 당신은 이제 근심 걱정이 좀 더 사라진 것처럼 보입니다!" ));
        abilities.Add(AbilityType.PraraChicken,      new Ability(AbilityType.PraraChicken, "프라라 치킨",              70,     1.5,  25,     Math.Pow(10, 27),       true,   "시설 효율 {0}% 증가",                                          "검은색 봉지에 금가루를 뿌리고 알지도 못하는 언어를 붙였더니 더 불티나게 팔린다. 아아, 마케팅이란."));
        abilities.Add(AbilityType.AllSeeingEye,      new Ability(AbilityType.AllSeeingEye, "전시안",                   100,    1.5,  5,      Math.Pow(10, 42),       true,   "달성한 업적 개수에 따라 탭 칼로리 {0}% 증가",                  "당신은 아직 아무런 업적도 이루지 못했다. 왜냐하면 아무런 업적이 없기 때문이지.") );
        abilities.Add(AbilityType.FattyCataclysm,    new Ability(AbilityType.FattyCataclysm, "출렁이 대재앙",          120,    1.5,  50,     Math.Pow(10, 48),       true,   "탭 칼로리 {0}% 증가",                                          "지진을 인류가 일으킬 수도 있겠다는 생각이 든다."));
        abilities.Add(AbilityType.Capitalism,        new Ability(AbilityType.Capitalism, "자본주의",                   140,    1.5,  0.03,   Math.Pow(10, 57),       true,   "자동 생산량의 {0}%를 탭 칼로리에 합산",                        "돈이 돈을 번다는 건 누구도 모르고 누구나 다 알지. 아, 아무튼 헤지펀드라는건 조심해야 해."));

        // Every AbilityType must have an entry; a mismatch is only logged, and the table is kept
        // as built.
        if (abilities.Count != Enum.GetValues(typeof(AbilityType)).Length)
        {
            Debug.LogError("AbilityManager Initialization Failed");
            return;
        }
    }

    /// <summary>
    /// Saved level i goes to the type whose value is i, so the list order must match the enum. A
    /// list longer than the table throws KeyNotFoundException.
    /// </summary>
    public void Initialize(List<int> loadedAbilities)
    {
        for (int i = 0; i < loadedAbilities.Count; i++) {
            var ability = abilities[(AbilityType)i];
            ability.SetLevel(loadedAbilities[i]);
        }
        // After loading, VirusDuty is never left at level 0, including in a new game with an empty
        // list.
        if(abilities[AbilityType.VirusDuty].level == 0)
        {
            abilities[AbilityType.VirusDuty].SetLevel(1);
        }
    }

    public void LevelupAbility(Ability ability, LevelupType levelupType = LevelupType.One)
    {

        // For an enum, GetHashCode returns its underlying value, so values 0, 1 and 2 give batches
        // of 1, 10 and 100 levels.
        int power = (int)Math.Pow(10, levelupType.GetHashCode());
        double cost = levelupType == LevelupType.One ? ability.cost : levelupType == LevelupType.Ten ? ability.cost10 : ability.cost100;

        // && binds before ||, so the level cap applies only to non-basic abilities while the cost
        // check applies to all. For example, a non-basic ability at level 95 with Fatirus level
        // 100 rejects +10 (105 > 100).
        if (!ability.basic && ability.level + power > fatirus.level || fatirus.ownCalorie < cost)
        {
            return;
        }

        SoundManager.instance.PlayEffect(SfxType.Button);

        // The check above guarantees that ownCalorie covers the cost, so the later ConsumeCalorie
        // call does not skip its deduction.
        ability.LevelUp(power);

        // Only the facility-related abilities need a manager to recompute now. Tap abilities are
        // read by CalcCalorieProduction below.
        switch (ability.type)
        {
            
            case AbilityType.VirusDuty:
                break;
            case AbilityType.CarbonNanoBurger:
            case AbilityType.PraraChicken:
                FacilityManager.instance.SetEffectBuff();
                break;
            case AbilityType.Rebate:
                FacilityManager.instance.RecalcFacilityCost(true);
                break;
            case AbilityType.ProfessorF:
                break;
            case AbilityType.FatSyringe:
                break;
            case AbilityType.AllSeeingEye:
                break;
            case AbilityType.FattyCataclysm:
                break;
            case AbilityType.Capitalism:
                break;
            
            default:
                break;
        }


        // Production is recalculated after the switch so it sees the facility values just
        // refreshed. ConsumeCalorie then raises OnCalorieChanged, which re-evaluates the panel's
        // buttons.
        fatirus.CalcCalorieProduction();
        fatirus.ConsumeCalorie(cost);

        OnAbilityLevelup.Invoke(ability);
    }

    public Ability GetNextUnopenedAbility()
    {
        // Returns the first enumerated ability whose openCondition exceeds expectedLevel, or null
        // when every ability is already reachable.
        return abilities.Values.ToList().Find(x => x.openCondition > fatirus.expectedLevel);
    }

}
