using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using System.Linq;

public class FacilityManager : MonoBehaviour
{
    public static FacilityManager instance = null;
    [SerializeField]
    private Fatirus fatirus;
    public Dictionary<FacilityType, Facility> facilities = new Dictionary<FacilityType, Facility>();
    public Dictionary<FacilityUpgradeType, FacilityUpgrade> upgrades = new Dictionary<FacilityUpgradeType, FacilityUpgrade>();
    public UnityAction<Facility> OnFacilityPurchased = (a) => {};
    public UnityAction<FacilityUpgrade> OnUpgradePurchased = (a) => {};
    public UnityAction OnFacilityDataChanged = () => {};
    private void Awake()
    {
        instance = this;
        facilities.Add(FacilityType.Hamburger, new Facility(
            FacilityType.Hamburger,
            "햄버거",
            7 * Math.Pow(10, 5),
            2 * Math.Pow(10, 6),
            "햄버거를 판매하여 {0}의 칼로리를 자동으로 생산한다.",
            "솔직히 오늘 버거 각?"));
        facilities.Add(FacilityType.Chicken, new Facility(
            FacilityType.Chicken,
            "치킨",
            3 * Math.Pow(10, 8),
            8.76 * Math.Pow(10, 9),
            "치킨을 판매하여 {0}의 칼로리를 자동으로 생산한다.",
            "급훈: 일일일칰"));
        facilities.Add(FacilityType.Scales, new Facility(
            FacilityType.Scales,
            "체중계",
            9.2 * Math.Pow(10, 13),
            8.41 * Math.Pow(10, 17),
            "수상한 체중계로 사람들을 안심시켜 {0}의 칼로리를 자동으로 생산한다.",
            "매일 몸무게를 재는 건강한 습관을 기릅시다. 아마 정확할 겁니다."));
        facilities.Add(FacilityType.Mirror, new Facility(
            FacilityType.Mirror,
            "거울",
            3.75 * Math.Pow(10, 20),
            7.49 * Math.Pow(10, 25),
            "수상한 거울로 사람들을 더욱 안심시켜 {0}의 칼로리를 자동으로 생산한다.",
            "BMI를 자동으로 측정해주는 스마트 거울은 행복함을 정확하게 측정해줍니다."));
        facilities.Add(FacilityType.Taxi, new Facility(
            FacilityType.Taxi,
            "택시",
            1.82 * Math.Pow(10, 29),
            4.51 * Math.Pow(10, 35),
            "택시 무상 배포로 {0}의 칼로리를 자동으로 생산한다.",
            "가까운 거리도 택시를 이용하여 삶의 질을 높여 봅시다.\n(참고: 택시 조합과의 협의 극적 타결!)"));
        facilities.Add(FacilityType.Sofa, new Facility(
            FacilityType.Sofa,
            "소파",
            1.59 * Math.Pow(10, 38),
            6.2 * Math.Pow(10, 47),
            "소파의 푹신함은 {0}의 칼로리를 자동으로 생산한다.",
            "집에 돌아오면 가장 먼저 소파에 몸을 파묻는 습관을 들이는게 중요합니다."));
        facilities.Add(FacilityType.Academy, new Facility(
            FacilityType.Academy,
            "아카데미",
            1.27 * Math.Pow(10, 48),
            9.25 * Math.Pow(10, 62),
            "행복을 전파하는 아카데미는 {0}의 칼로리를 자동으로 생산한다.",
            "공부를 잘한다고 해서 돈이 많다고 해서 행복해지는게 아닙니다. 이제 행복해지는 방법을 무료로 배워볼까요?"));
        facilities.Add(FacilityType.Portal, new Facility(
            FacilityType.Portal,
            "포탈",
            3.18 * Math.Pow(10, 60),
            1.5 * Math.Pow(10, 81),
            "순간이동 포탈을 여기저기 설치하여 {0}의 칼로리를 자동으로 생산한다.",
            "누구나 포탈을 설치할 수 있습니다. 책상에서 침대까지도 포탈을 설치할 수 있습니다. 더, 더, 더 많이 설치합시다! 이제는 제발 걷지 맙시다!"));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Hamburger1, FacilityType.Hamburger, 2.0, 10, "5단 치즈", "햄버거의 생산량이 {0}배 증가한다.", "체다, 모짜렐라, 고르곤졸라, 리코타, 까망베르 다 들어 있습니다. 만족하실 겁니다."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Hamburger2, FacilityType.Hamburger, 4.0, 25, "튀김 공정", "햄버거의 생산량이 {0}배 증가한다.", "햄버거 제조 마지막에 튀김 단계를 추가했습니다. 아아, 바삭함에 다리가 풀릴 지경입니다."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Hamburger3, FacilityType.Hamburger, 8.0, 50, "빵맛 고기", "햄버거의 생산량이 {0}배 증가한다.", "빵맛 고기로 햄버거 빵을 대체합니다. 그립감이 좋군요!"));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Hamburger4, FacilityType.Hamburger, 16.0, 100, "참기름 코팅", "햄버거의 생산량이 {0}배 증가한다.", "※주의: 섭취 시 비닐 장갑을 착용하세요."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Hamburger5, FacilityType.Hamburger, 32.0, 150, "토마토맛 고기", "햄버거의 생산량이 {0}배 증가한다.", "우리는 토마토맛 고기로 맛의 황금 비율을 찾아냈습니다."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Hamburger6, FacilityType.Hamburger, 64.0, 200, "마요네즈 콜라", "햄버거의 생산량이 {0}배 증가한다.", "마요네즈맛 콜라가 아니라 콜라맛 마요네즈입니다. 때로는 모르는게 약입니다."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Chicken1, FacilityType.Chicken, 2.0, 10, "치킨 마요", "치킨의 생산량이 {0}배 증가한다.", "마요네즈 먹인 치킨을 사용합니다. 살코기에서 마요네즈 맛이 납니다. 우리는 언제나 고객의 최대 행복이 우선입니다."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Chicken2, FacilityType.Chicken, 4.0, 25, "치킨 삼합", "치킨의 생산량이 {0}배 증가한다.", "치킨 한 입, 삼겹살 한 입, 업진살 살살 녹는다~"));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Chicken3, FacilityType.Chicken, 8.0, 50, "7번 튀긴 치킨", "치킨의 생산량이 {0}배 증가한다.", "[실용신안 등록: 튀김옷이 일곱 배 두꺼운 치킨]"));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Chicken4, FacilityType.Chicken, 16.0, 100, "소스 치킨", "치킨의 생산량이 {0}배 증가한다.", "치킨을 찍어 먹는 소스도 치킨이라면 어떨까요? 지금 당장 주문하세요!"));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Chicken5, FacilityType.Chicken, 32.0, 150, "메가 치킨", "치킨의 생산량이 {0}배 증가한다.", "크긴 하지만 타조는 아니니 안심할 것"));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Chicken6, FacilityType.Chicken, 64.0, 200, "GMO 치킨", "치킨의 생산량이 {0}배 증가한다.", "한마리를 시키면 다리 8개, 날개 8개, 가슴살 8개, 이제 싸우지 마세요. 놀랍게도 가격은 동일합니다!"));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Scales1, FacilityType.Scales, 2.0, 10, "디지털 체중계", "체중계의 생산량이 {0}배 증가한다.", "바늘보다는 디지털 계기판이 읽기도 쉽고, 속이기도 쉽습니다."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Scales2, FacilityType.Scales, 4.0, 25, "환각 체중계", "체중계의 생산량이 {0}배 증가한다.", "어디선가 기분 좋은 냄새가 난다. 몸무게를 확인할 겨를이 없다."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Scales3, FacilityType.Scales, 8.0, 50, "단위 변환", "체중계의 생산량이 {0}배 증가한다.", "몸무게가 메가톤 단위로 표시됩니다. 당신의 몸무게는 0.0000001메가톤밖에 되질 않는군요. 아직은 안심하셔도 좋습니다."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Scales4, FacilityType.Scales, 16.0, 100, "AI 도우미", "체중계의 생산량이 {0}배 증가한다.", "사용자의 취향을 학습하여 원하는 몸무게를 알려줍니다. 아무리 먹어도 몸무게가 늘지를 않습니다."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Scales5, FacilityType.Scales, 32.0, 150, "무중력 체중계", "체중계의 생산량이 {0}배 증가한다.", "[SYSTEM: 당신의 몸무게는 0키로입니다.]"));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Scales6, FacilityType.Scales, 64.0, 200, "반중력 체중계", "체중계의 생산량이 {0}배 증가한다.", "[SYSTEM: 당신의 몸무게는 -90키로입니다. ※너무 가볍습니다!]"));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Mirror1, FacilityType.Mirror, 2.0, 10, "오목 거울", "거울의 생산량이 {0}배 증가한다.", "날씬합니다. 당장 더 먹어야 합니다."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Mirror2, FacilityType.Mirror, 4.0, 25, "빛 굴절기", "거울의 생산량이 {0}배 증가한다.", "특정 부위만 효과적으로 날씬하게 두드려줍니다. 중요한 건 자신의 만족 아닐까요?"));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Mirror3, FacilityType.Mirror, 8.0, 50, "모자이크 부품", "거울의 생산량이 {0}배 증가한다.", "보고 싶지 않은 곳은 모자이크로 가려줍니다."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Mirror4, FacilityType.Mirror, 16.0, 100, "스마트 시스템", "거울의 생산량이 {0}배 증가한다.", "언제든지 원하는 몸매를 감상할 수 있습니다."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Mirror5, FacilityType.Mirror, 32.0, 150, "공간 왜곡", "거울의 생산량이 {0}배 증가한다.", "※부작용: 지구의 것이 아닌 것들이 보일 수도 있습니다."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Mirror6, FacilityType.Mirror, 64.0, 200, "축소 광선", "거울의 생산량이 {0}배 증가한다.", "거인도 개미처럼 보입니다. 아아, 평화로운 세상이 다시 찾아왔어요."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Taxi1, FacilityType.Taxi, 2.0, 10, "반값!", "택시의 생산량이 {0}배 증가한다.", "우리 회사는 오늘부터 택시비 반값 할인을 선보입니다. 기한은 없습니다."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Taxi2, FacilityType.Taxi, 4.0, 25, "90% 할인!", "택시의 생산량이 {0}배 증가한다.", "우리 회사는 오늘부터 택시비 90% 할인을 선보입니다. 너무 부담없는 가격이라 부담될수도 있겠군요!"));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Taxi3, FacilityType.Taxi, 8.0, 50, "무료!", "택시의 생산량이 {0}배 증가한다.", "우리 회사는 오늘부터 무료 택시를 선보입니다. 상상이나 해본적 있나요."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Taxi4, FacilityType.Taxi, 16.0, 100, "전용 서비스", "택시의 생산량이 {0}배 증가한다.", "희소식! 개인 운전기사처럼 택시를 이용하세요. 탑승 거부는 없습니다."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Taxi5, FacilityType.Taxi, 32.0, 150, "시식 서비스", "택시의 생산량이 {0}배 증가한다.", "차량 내에 세계 각국의 음식들의 시식 코너를 마련했습니다. 물론 공짜입니다!"));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Taxi6, FacilityType.Taxi, 64.0, 200, "환불 서비스", "택시의 생산량이 {0}배 증가한다.", "택시 이용 중 불만이 있으셨다면 택시비를 전액 환불해드립니다. 아, 불만이 없으셔도 환불해드립니다. 아 참, 돈을 내지 않아도 환불됩니다!"));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Sofa1, FacilityType.Sofa, 2.0, 10, "라텍스 쿠션", "소파의 생산량이 {0}배 증가한다.", "너무 세게 앉으면 튕겨나갈 수도 있습니다."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Sofa2, FacilityType.Sofa, 4.0, 25, "기절 소파", "소파의 생산량이 {0}배 증가한다.", "과한 안락함은 다른 사람이 깨워주기 전까지 코마 상태를 만들어 버립니다."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Sofa3, FacilityType.Sofa, 8.0, 50, "마약 소파", "소파의 생산량이 {0}배 증가한다.", "매우 중독적입니다! 다른 소파에 앉으면 금단 현상을 겪을 수도 있습니다."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Sofa4, FacilityType.Sofa, 16.0, 100, "냉장고 소파", "소파의 생산량이 {0}배 증가한다.", "우리 연구진은 소파에 냉장고를 빌트인시켜 버리는데 성공했습니다. 이제 손만 뻗으면 언제든지 시원한 콜라를 맛볼 수 있습니다!"));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Sofa5, FacilityType.Sofa, 32.0, 150, "무중력 소파", "소파의 생산량이 {0}배 증가한다.", "온 몸에 힘이 빠져 마치 공중 부양을 한 듯한 느낌이 들지만 진짜 떠 있는게 아니니 조심하세요."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Sofa6, FacilityType.Sofa, 64.0, 200, "엄마품 소파", "소파의 생산량이 {0}배 증가한다.", "도로롱 도로롱"));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Academy1, FacilityType.Academy, 2.0, 10, "행복한 삶 강의", "아카데미의 생산량이 {0}배 증가한다.", "배부르고 등따신 돼지가 수명도 깁니다."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Academy2, FacilityType.Academy, 4.0, 25, "접시 아티스트", "아카데미의 생산량이 {0}배 증가한다.", "직경 20cm의 접시에 1미터 음식 탑 쌓는 방법"));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Academy3, FacilityType.Academy, 8.0, 50, "진짜 비건", "아카데미의 생산량이 {0}배 증가한다.", "고기를 적당히 요리하면 시금치 맛이 납니다. 네, 잠깐만요?"));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Academy4, FacilityType.Academy, 16.0, 100, "위장 제어", "아카데미의 생산량이 {0}배 증가한다.", "위장 자율신경에만 공간 창출을 맡기지 마세요. 스스로도 할 수 있습니다!"));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Academy5, FacilityType.Academy, 32.0, 150, "핑계의 달인", "아카데미의 생산량이 {0}배 증가한다.", "손 링도 용납할만한 핑계를 댈 수 있습니다."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Academy6, FacilityType.Academy, 64.0, 200, "유전주의자", "아카데미의 생산량이 {0}배 증가한다.", "물만 먹어도 살이 찌는건 유전 때문입니다."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Portal1, FacilityType.Portal, 2.0, 10, "가상현실", "포탈의 생산량이 {0}배 증가한다.", "다른 곳으로 즉시 이동을 원하시면 앞에 놓인 헤드셋을 착용하세요."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Portal2, FacilityType.Portal, 4.0, 25, "현실", "포탈의 생산량이 {0}배 증가한다.", "포탈이... 현실이 되었습니다!"));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Portal3, FacilityType.Portal, 8.0, 50, "휴대용 포탈건", "포탈의 생산량이 {0}배 증가한다.", "조금 무겁기는 하지만 이제 이동하면서 포탈을 생성하고 사용할 수 있습니다."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Portal4, FacilityType.Portal, 16.0, 100, "포탈건 손가락 이식", "포탈의 생산량이 {0}배 증가한다.", "포탈건의 소형화 기술은 손가락을 튕기기만 해도 해당 위치에 포탈을 생성해냅니다."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Portal5, FacilityType.Portal, 32.0, 150, "포탈건 각막 이식", "포탈의 생산량이 {0}배 증가한다.", "특정 위치를 약 10초 간 바라보면 포탈이 생성됩니다. ※주의: 자신을 바라보지 마시오."));
            AddUpgrade(new FacilityUpgrade(FacilityUpgradeType.Portal6, FacilityType.Portal, 64.0, 200, "포탈건 두뇌 이식", "포탈의 생산량이 {0}배 증가한다.", "생각 만으로 포탈을 생성합니다. 내가 앉아 있는 이 바닥을 떠올려 볼ㄲ......"));

        if (facilities.Count != Enum.GetValues(typeof(FacilityType)).Length ||
        upgrades.Count != Enum.GetValues(typeof(FacilityUpgradeType)).Length)
        {
            Debug.LogError("FacilityManager Initialization Failed");
            return;
        }
    }

    public void Initialize(List<int> loadedFacilities, List<int> loadedUpgrades)
    {
        for (int i = 0; i < loadedFacilities.Count; i++)
        {
            Facility facility = facilities[(FacilityType)i];
            facility.SetQty(loadedFacilities[i]);
        }
        foreach (int upgradeType in loadedUpgrades)
        {
            FacilityUpgrade facilityUpgrade = upgrades[(FacilityUpgradeType)upgradeType];
            facilityUpgrade.Purchase();
            ShowUpgradeNews(facilityUpgrade);
        }
        RecalcFacilityCost(true);
        SetEffectBuff();
    }

    public void PurchaseFacility(Facility facility, LevelupType levelupType = LevelupType.One)
    {
        int offsetQty = (int)Math.Pow(10, levelupType.GetHashCode());
        double cost = levelupType == LevelupType.One ? facility.cost : levelupType == LevelupType.Ten ? facility.cost10 : facility.cost100;
        if (fatirus.ownCalorie < cost)
        {
            return;
        }
        SoundManager.instance.PlayEffect(SfxType.Button);
        facility.Purchase(offsetQty);
        fatirus.ConsumeCalorie(cost);
        fatirus.CalcCalorieProduction();
        OnFacilityPurchased.Invoke(facility);
    }
    public void PurchaseUpgrade(FacilityUpgrade upgrade)
    {
        if (fatirus.ownCalorie < upgrade.cost)
        {
            return;
        }
        SoundManager.instance.PlayEffect(SfxType.Button);

        upgrade.Purchase();
        ShowUpgradeNews(upgrade);
        fatirus.ConsumeCalorie(upgrade.cost);
        fatirus.CalcCalorieProduction();
        OnUpgradePurchased.Invoke(upgrade);
    }

    public void RecalcFacilityCost(bool byAbilityLevelup)
    {
        facilities.Values.ToList().ForEach(x => { x.UpdateCostBuff(); });
        if (byAbilityLevelup)
        {
            upgrades.Values.ToList().FindAll(x => !x.purchased).ForEach(x => { x.UpdateCostBuff(); });
        }
        OnFacilityDataChanged.Invoke();
    }

    public void SetEffectBuff()
    {
        double abilityBuff = ((AbilityManager.instance.abilities[AbilityType.CarbonNanoBurger].effect * 0.01) + 1) * ((AbilityManager.instance.abilities[AbilityType.PraraChicken].effect * 0.01) + 1);
        Dictionary<ResearchType, Research> researches = ResearchManager.instance.researches;
        facilities[FacilityType.Hamburger].UpdateEffectBuff(abilityBuff * (researches[ResearchType.HamburgerEfficiency].effect + 1));
        facilities[FacilityType.Chicken].UpdateEffectBuff(abilityBuff * (researches[ResearchType.ChickenEfficiency].effect + 1));
        facilities[FacilityType.Scales].UpdateEffectBuff(abilityBuff * (researches[ResearchType.ScalesEfficiency].effect + 1));
        facilities[FacilityType.Mirror].UpdateEffectBuff(abilityBuff * (researches[ResearchType.MirrorEfficiency].effect + 1));
        facilities[FacilityType.Taxi].UpdateEffectBuff(abilityBuff * (researches[ResearchType.TaxiEfficiency].effect + 1));
        facilities[FacilityType.Sofa].UpdateEffectBuff(abilityBuff * (researches[ResearchType.SofaEfficiency].effect + 1));
        facilities[FacilityType.Academy].UpdateEffectBuff(abilityBuff * (researches[ResearchType.AcademyEfficiency].effect + 1));
        facilities[FacilityType.Portal].UpdateEffectBuff(abilityBuff * (researches[ResearchType.PortalEfficiency].effect + 1));
        OnFacilityDataChanged.Invoke();
    }

    private void AddUpgrade(FacilityUpgrade upgrade)
    {
        if (upgrade == null)
        {
            return;
        }
        upgrades.Add(upgrade.type, upgrade);
    }
    
    private void ShowUpgradeNews(FacilityUpgrade upgrade)
    {
        switch (upgrade.type)
        {
            case FacilityUpgradeType.Hamburger1:
                NewsFeed.instance.ShowEventNews("[뉴스] 패티러스 버거, 5단 치즈 버거 출시. 맛과 풍미 두 마리 토끼 다 잡아...", true);
                break;
            case FacilityUpgradeType.Hamburger2:
                NewsFeed.instance.ShowEventNews("[뉴스] 모 연예인, \"햄버거 튀김 소식을 듣고 주저 앉아... 내 어릴 적 꿈\"", true);
                break;
            case FacilityUpgradeType.Hamburger3:
                NewsFeed.instance.ShowEventNews("[뉴스] 패티러스 버거, 햄버거 빵을 고기로 대체 가능한 \"빵맛 고기\" 특허 등록", true);
                break;
            case FacilityUpgradeType.Hamburger4:
                NewsFeed.instance.ShowEventNews("[뉴스] 현장 르포: 거리에 가득한 고소한 향기의 근원은?", true);
                break;
            case FacilityUpgradeType.Hamburger5:
                NewsFeed.instance.ShowEventNews("[뉴스] 패티러스 버거, 토마토맛 고기를 사용한 토마토마토마토 버거 출시. 선 예약 100만 개 돌파 순항 중", true);
                break;
            case FacilityUpgradeType.Hamburger6:
                NewsFeed.instance.ShowEventNews("[뉴스] 패티러스 버거, 또 한 번 혁신. 마요네즈 콜라 전 세계 강타", true);
                break;
            case FacilityUpgradeType.Chicken1:
                NewsFeed.instance.ShowEventNews("[뉴스] 패티러스 치킨, 마요네즈 먹인 치킨 과대 광고 심의 열려...", true);
                break;
            case FacilityUpgradeType.Chicken2:
                NewsFeed.instance.ShowEventNews("[뉴스] 패티러스 치킨, 콜레스테롤 향상에 좋은 치킨 삼합 세트 출시", true);
                break;
            case FacilityUpgradeType.Chicken3:
                NewsFeed.instance.ShowEventNews("[뉴스] 모 정치인, \"7번 튀긴 치킨을 먹고 7선에 도전할 용기 생겨...\" 논란", true);
                break;
            case FacilityUpgradeType.Chicken4:
                NewsFeed.instance.ShowEventNews("[뉴스] 패티러스 치킨, 치킨이 먼저냐, 소스가 먼저냐 패러독스 이벤트 논란", true);
                break;
            case FacilityUpgradeType.Chicken5:
                NewsFeed.instance.ShowEventNews("[뉴스] 맛집 탐방 프로그램 관계자 A, \"패티러스 치킨 연구개발팀에서는 인류가 해서는 안될 짓 하고 있어...\"", true);
                break;
            case FacilityUpgradeType.Chicken6:
                NewsFeed.instance.ShowEventNews("[뉴스] 유전자 조작 치킨 출시한 패티러스 치킨, \"우리의 치킨 제품은 아이러니하게도 치킨에 국한되지 않아...\"", true);
                break;
            case FacilityUpgradeType.Scales1:
                NewsFeed.instance.ShowEventNews("[뉴스] 집중 탐구: 디지털 체중계 돌풍의 주역, \"타피루스 전자\"", true);
                break;
            case FacilityUpgradeType.Scales2:
                NewsFeed.instance.ShowEventNews("[뉴스] 타피루스 전자, 출시하는 신제품마다 연일 매진!", true);
                break;
            case FacilityUpgradeType.Scales3:
                NewsFeed.instance.ShowEventNews("[뉴스] 체중계 전문가, \"타피루스 전자의 제품들은 모두 사기다\" 논란 일파만파", true);
                break;
            case FacilityUpgradeType.Scales4:
                NewsFeed.instance.ShowEventNews("[뉴스] 환각 논란 극복한 타피루스 전자, AI 선두주자 발돋움 준비 중..", true);
                break;
            case FacilityUpgradeType.Scales5:
                NewsFeed.instance.ShowEventNews("[뉴스] 타피루스 전자 비판한 경쟁사 임원 실종 7일째, 수사 난항...", true);
                break;
            case FacilityUpgradeType.Scales6:
                NewsFeed.instance.ShowEventNews("[뉴스] 타피루스 전자, 반중력 소자 이용한 22세기형 체중계 선보여", true);
                break;
            case FacilityUpgradeType.Mirror2:
                NewsFeed.instance.ShowEventNews("[뉴스] 타피루스 가구, 최근 출시한 굴절 거울이 날씬한 몸매를 원하는 이들에게 필수 아이템으로 등극해", true);
                break;
            case FacilityUpgradeType.Mirror4:
                NewsFeed.instance.ShowEventNews("[뉴스] 현장 르포: 타피루스 거울이 진짜 매출에 도움이 될까?", true);
                break;
            case FacilityUpgradeType.Mirror6:
                NewsFeed.instance.ShowEventNews("[뉴스] oo전자 임원, \"우리는 가구 업체보다 못한 기술력 지녀... 왜 신은 나를 만들고 타피루스 가구를 만들었는가?\" 한탄해", true);
                break;
            case FacilityUpgradeType.Taxi2:
                NewsFeed.instance.ShowEventNews("[뉴스] 이루패스트 택시, 택시 요금 90% 할인 서비스 선보여 논란", true);
                break;
            case FacilityUpgradeType.Taxi4:
                NewsFeed.instance.ShowEventNews("[뉴스] 택시 운수 조합, \"이루패스트 택시는 공멸의 길 걷고 있어...\"", true);
                break;
            case FacilityUpgradeType.Taxi6:
                NewsFeed.instance.ShowEventNews("[뉴스] 공정거래위원회 이루패스트 택시 압수수색!", true);
                break;
            default:
                break;
        }
    }
}
