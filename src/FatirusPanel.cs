/*
 * Drives the ability list and rebirth controls of a sub-panel. Initialize builds one element per
 * ability from AbilityManager and splits them into shown and hidden lists by the basic flag or
 * open level. OnEnable subscribes the refresh methods to the Fatirus calorie and garnet events so
 * button states and labels follow the resources. Rebirth opens RebirthPanel, and on confirmation
 * DoRebirth runs a timed sequence around GameManager.ProcessRebirth. DoCalorieParty and
 * DoCalorieCarpetBomb check garnets first but spend them only inside the confirmation popup
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class FatirusPanel : MainViewSubPanel
{
    [SerializeField] private Fatirus fatirus;
    [SerializeField] private FatirusPanelAbility abilityPrefab;
    [SerializeField] private AbilityInfoPanel infoPanel;
    [SerializeField] private RebirthPanel rebirthPanel;
    [SerializeField] private RebirthCompletePanel rebirthCompletePanel;
    [SerializeField] private RebirthEffector rebirthEffector;
    [SerializeField] private GameObject tapBlocker;

    [SerializeField] private Transform abilityView;
    [SerializeField] private GameObject specialAbilityView;
    [SerializeField] private GameObject rebirthView;

    [SerializeField] private Button rebirthButton;
    [SerializeField] private Text tapCalorieLabel;
    [SerializeField] private Text totalCalorieLabel;
    [SerializeField] private Text caloriePartyCostLabel;
    [SerializeField] private Text caloriePartyEffectLabel;
    [SerializeField] private Text calorieCarpetBombCostLabel;
    [SerializeField] private Text rebirthCaramelLabel;
    [SerializeField] private Text rebirthIncreaseLabel;

    /// <summary>
    /// Elements shown in the list; only these get level-up button updates in SetElementActivation
    /// and effects in UpdateAbilityElement.
    /// </summary>
    private List<FatirusPanelAbility> activeAbilityElements = new List<FatirusPanelAbility>();
    /// <summary>
    /// Elements for abilities whose open level was above the Fatirus level when Initialize ran; in
    /// this class only a new Initialize call rebuilds them.
    /// </summary>
    private List<FatirusPanelAbility> inactiveAbilityElements = new List<FatirusPanelAbility>();

    /// <summary>
    /// Garnet prices of the two special abilities, shown in the cost labels and checked against
    /// ownGarnet before each popup.
    /// </summary>
    private int caloriePartyCost = 30;
    private int calorieCarpetBombCost = 70;

    private void OnEnable()
    {
        // 능력치
        SetElementActivation();

        // 레이블
        UpdateLabels();

        // 특별 능력
        UpdateSpecialAbilityLabels();

        // 이벤트 리스너 설정
        fatirus.OnCalorieChanged += SetElementActivation;
        // Handlers added here are removed in OnDisable, so they do not pile up across enable
        // cycles.
        fatirus.OnCalorieChanged += UpdateLabels;
        fatirus.OnGarnetChanged += UpdateSpecialAbilityLabels;
    }

    private void OnDisable()
    {
        fatirus.OnCalorieChanged -= SetElementActivation;
        fatirus.OnCalorieChanged -= UpdateLabels;
        fatirus.OnGarnetChanged -= UpdateSpecialAbilityLabels;
    }

    /// <summary>
    /// Safe to call again: it destroys the previous elements and clears both lists, drops the
    /// OnAbilityLevelup handler and re-adds it at the end so only one subscription remains, then
    /// rebuilds from the current abilities and Fatirus level.
    /// </summary>
    public void Initialize()
    {
        // 기존 능력치 오브젝트 초기화
        activeAbilityElements.ForEach((x) => Destroy(x.gameObject));
        activeAbilityElements.Clear();
        inactiveAbilityElements.ForEach((x) => Destroy(x.gameObject));
        inactiveAbilityElements.Clear();

        // 아이템 레벨업 이벤트 제거
        AbilityManager.instance.OnAbilityLevelup -= UpdateAbilityElement;

        // 능력치 오브젝트 생성 및 초기화
        foreach (Ability ability in AbilityManager.instance.abilities.Values)
        {
            FatirusPanelAbility element = Instantiate(abilityPrefab, abilityView);
            element.Initialize(ability, infoPanel, fatirus);

            // An ability is listed when it is basic or its openCondition has been reached; e.g.
            // openCondition 5 is listed from Fatirus level 5.
            if (ability.basic || ability.openCondition <= fatirus.level)
            {
                element.gameObject.SetActive(true);
                activeAbilityElements.Add(element);
            }
            else
            {
                element.gameObject.SetActive(false);
                inactiveAbilityElements.Add(element);
            }
        }

        // SP 능력 설정
        specialAbilityView.SetActive(fatirus.totalRebirthCount > 0);

        // 진화 버튼 설정
        rebirthView.SetActive(fatirus.totalRebirthCount > 0);

        SetElementActivation();

        // 레이블 초기화
        UpdateLabels();
        UpdateSpecialAbilityLabels();

        // 스크롤뷰 크기 조정
        ResizeScrollView();

        // 아이템 레벨업 이벤트 재등록
        AbilityManager.instance.OnAbilityLevelup += UpdateAbilityElement;
    }

    /// <summary>
    /// A level-up button is enabled when the ability is basic or below the Fatirus level, and its
    /// cost is affordable; e.g. a non-basic ability at level 4 with Fatirus level 4 stays disabled
    /// even with enough calories. The rebirth view is revealed once, before any rebirth, when this
    /// life's calories pass firstRebirthCondition.
    /// </summary>
    private void SetElementActivation()
    {
        // 능력치 버튼
        activeAbilityElements.ForEach((x) => x.levelupButton.interactable = (x.ability.basic || x.ability.level < fatirus.level) && x.ability.cost <= fatirus.ownCalorie);

        // 진화 버튼
        if (fatirus.totalRebirthCount == 0 && !rebirthView.activeSelf && fatirus.totalCalorieThisLife > fatirus.firstRebirthCondition)
        {
            rebirthView.SetActive(true);
            rebirthButton.interactable = true;
        }
    }

    /// <summary>
    /// The party label uses the same formula as DoCalorieParty, (tapCalorie × 10 + autoCalorie) ×
    /// 1200; e.g. tap 2 and auto 5 gives 30000. The increase label compares the post-rebirth
    /// multiplier (earning + total) × 0.1 + 1 with caramelBuff: earning 2, total 3 and buff 1.3
    /// gives (1.5 / 1.3 − 1) × 100 ≈ 15.38%.
    /// </summary>
    private void UpdateLabels()
    {
        tapCalorieLabel.text = $"탭 칼로리: <color=#47FFCAFF>{VirusMaker.Format(fatirus.tapCalorie, false, true)}</color>";
        totalCalorieLabel.text = $"총 칼로리: <color=#47FFCAFF>{VirusMaker.Format(fatirus.totalCalorieWholeLife, false, true)}</color>";
        caloriePartyEffectLabel.text = $"칼로리\n+{VirusMaker.Format((fatirus.tapCalorie * 10 + fatirus.autoCalorie) * 1200, false, true)}";
        rebirthCaramelLabel.text = $"[진화] 카라멜 획득량: <color=#47FFCAFF>{VirusMaker.Format(fatirus.earningCaramel, false, true)}</color>";
        rebirthIncreaseLabel.text = $"[진화] 카라멜 효율 증가: <color=#47FFCAFF>{(((fatirus.earningCaramel + fatirus.totalCaramel) * 0.1 + 1) / fatirus.caramelBuff - 1) * 100:F}%</color>";
    }

    private void UpdateSpecialAbilityLabels()
    {
        caloriePartyCostLabel.text = $"{caloriePartyCost} / {fatirus.ownGarnet}";
        calorieCarpetBombCostLabel.text = $"{calorieCarpetBombCost} / {fatirus.ownGarnet}";
    }

    /// <summary>
    /// Only listed elements react; a level-up of a hidden ability is ignored.
    /// </summary>
    private void UpdateAbilityElement(Ability ability)
    {
        FatirusPanelAbility item = activeAbilityElements.Find(x => x.ability.Equals(ability));

        if (!item)
        {
            return;
        }

        item.UpdateRelatedComponents();
        item.PlayEffect();

        // The forced canvas update applies the new texts to layout before the cost label is
        // toggled so it is laid out again.
        Canvas.ForceUpdateCanvases();

        // 가격 라벨 위치 갱신
        item.cost.enabled = false;
        item.cost.enabled = true;
    }

    /// <summary>
    /// The button stays disabled while the confirmation panel is open. It comes back on cancel, or
    /// at the end of DoRebirth on confirm.
    /// </summary>
    public void Rebirth()
    {
        rebirthButton.interactable = false;

        rebirthPanel.Open((confirm) =>
        {
            // 진화 취소
            if (!confirm)
            {
                rebirthButton.interactable = true;
                return;
            }

            // 진화 시작
            StartCoroutine(DoRebirth());
        });
    }

    private IEnumerator DoRebirth()
    {
        // 사운드 재생
        SoundManager.instance.PlayEffect(SfxType.Rebirth);

        // 탭 차단
        tapBlocker.SetActive(true);

        // 이펙트 재생
        rebirthEffector.gameObject.SetActive(true);

        // Waits until one second before the light effect ends, so the rebirth is processed and the
        // complete panel opens while the effect is still playing.
        yield return new WaitForSeconds(rebirthEffector.GetLightDuration() - 1f);

        // 초기화 및 보상 획득
        GameManager.instance.ProcessRebirth(fatirus.earningCaramel);

        // 진화 완료창 띄우기
        rebirthCompletePanel.Open();

        // Covers the last second of the effect before it is hidden and taps are unblocked.
        yield return new WaitForSeconds(1f);

        // 첫 진화 특전 지급 알림
        if (fatirus.totalRebirthCount == 1)
        {
            AlertManager.instance.Popup("첫 진화 특전!", "카라멜 5개를 추가로 드립니다!\n이제 천천히 탭해도 방금 드신 햄버거가 더 빠르게 소화됩니다!",
                Resources.Load<Sprite>("Icon/Resource/Caramel128"));
        }

        // 이펙트 제거
        rebirthEffector.gameObject.SetActive(false);

        // 진화 버튼 원래대로 돌리기
        rebirthButton.interactable = true;

        // 탭 차단 해제
        tapBlocker.SetActive(false);
    }

    /// <summary>
    /// partyCalorie is computed once and captured by the callback, so the amount granted is the one
    /// shown in the popup even if tap or auto values change while it is open.
    /// </summary>
    public void DoCalorieParty()
    {
        // 가넷이 부족할 경우 실행 취소
        if (fatirus.ownGarnet < caloriePartyCost)
        {
            AlertManager.instance.Popup("가넷 부족..", "슬픈 일입니다..\n대축제를 개최할 가넷이 부족합니다..\n\n상점으로 가면 가넷을 얻을 순 있지만...\n따, 딱히 널 위해서 바로가기 버튼을 띄워주진 않겠어!");
            return;
        }

        double partyCalorie = (fatirus.tapCalorie * 10 + fatirus.autoCalorie) * 1200;
        AlertManager.instance.Popup($"칼로리 대축제", $"가넷 {caloriePartyCost}개를 사용하여 칼로리 대축제를 벌여볼까요? <color=#47FFCAFF>{VirusMaker.Format(partyCalorie, false, true)}</color> 칼로리를 한 번에 생산합니다!\n현재 보유 가넷: {fatirus.ownGarnet}개", null,
        () =>
        {
            // 알림창 띄우기
            AlertManager.instance.Message($"칼로리 대축제!\n<color=#47FFCAFF>칼로리 +{VirusMaker.Format(partyCalorie, false, true)}</color>");

            // 가넷 소모
            fatirus.ConsumeGarnet(caloriePartyCost);

            // 칼로리 지급
            fatirus.AddCalorie(partyCalorie);
        }, null, true);
    }

    /// <summary>
    /// Same pattern as DoCalorieParty, but the callback spends garnets and starts a CarpetBomb
    /// fever through FeverBox.
    /// </summary>
    public void DoCalorieCarpetBomb()
    {
        // 가넷이 부족할 경우 실행 취소
        if (fatirus.ownGarnet < calorieCarpetBombCost)
        {
            AlertManager.instance.Popup("가넷 부족..", "슬픈 일입니다..\n폭격기를 호출할 가넷이 부족합니다..\n\n상점으로 가면 가넷을 얻을 순 있지만...\n따, 딱히 널 위해서 바로가기 버튼을 띄워주진 않겠어!");
            return;
        }

        AlertManager.instance.Popup($"칼로리 융단 폭격", $"가넷 {calorieCarpetBombCost}개를 사용하여 칼로리 융단 폭격기를 호출할까요?\n현재 보유 가넷: {fatirus.ownGarnet}개", null,
        () =>
        {
            // 가넷 소모
            fatirus.ConsumeGarnet(calorieCarpetBombCost);

            // 피버 실행
            FeverBox.instance.PurchaseFever(FeverType.CarpetBomb);
        }, null, true);
    }
}
