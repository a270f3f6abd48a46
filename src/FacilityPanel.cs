/*
 * Builds and keeps up to date a scrolling list of facility rows and upgrade icons. Initialize
 * destroys any earlier rows, creates one per facility and one per unpurchased upgrade, and sorts
 * each into a shown or a hidden list before subscribing to the FacilityManager events. While the
 * panel is enabled, each calorie change calls SetElementActivation, which may reveal the next
 * hidden facility and refreshes buy buttons and icon dimming. Purchase events refresh the bought
 * facility's row, reveal upgrades whose condition is now met, and remove bought upgrades. A
 * separate placeholder row previews the cheapest hidden facility, called the candidate.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FacilityPanel : MainViewSubPanel
{
    [SerializeField] private Fatirus fatirus = null;
    [SerializeField] private FacilityPanelFacility facilityPrefab = null;
    [SerializeField] private FacilityPanelUpgrade upgradePrefab = null;
    [SerializeField] private FacilityInfoPanel infoPanel = null;
    [SerializeField] private FacilityUpgradeInfoPanel upgradeInfoPanel = null;
    [SerializeField] private Transform facilityView = null;
    [SerializeField] private Transform upgradeView = null;
    [SerializeField] private Transform facilityCandidateElement = null;
    [SerializeField] private Text facilityCandidateElementCost = null;
    [SerializeField] private Text facilityCandidateElementEffect = null;

    /// <summary>
    /// Rows only move from the inactive lists to the active ones; Initialize is the only place that
    /// empties the lists.
    /// </summary>
    private List<FacilityPanelFacility> activeFacilityElements = new List<FacilityPanelFacility>();
    private List<FacilityPanelFacility> inactiveFacilityElements = new List<FacilityPanelFacility>();
    private List<FacilityPanelUpgrade> activeUpgradeElements = new List<FacilityPanelUpgrade>();
    private List<FacilityPanelUpgrade> inactiveUpgradeElements = new List<FacilityPanelUpgrade>();
    private Facility facilityCandidate;

    private void OnEnable()
    {
        SetElementActivation();

        fatirus.OnCalorieChanged += SetElementActivation;
    }

    private void OnDisable()
    {
        fatirus.OnCalorieChanged -= SetElementActivation;
    }

    /// <summary>
    /// Initialize this panel's elements with facility data.
    /// </summary>
    public void Initialize()
    {
        // Initialize may run more than once, so earlier rows are destroyed first to avoid
        // duplicates.
        activeFacilityElements.ForEach(x => Destroy(x.gameObject));
        activeFacilityElements.Clear();

        inactiveFacilityElements.ForEach(x => Destroy(x.gameObject));
        inactiveFacilityElements.Clear();

        activeUpgradeElements.ForEach(x => Destroy(x.gameObject));
        activeUpgradeElements.Clear();

        inactiveUpgradeElements.ForEach(x => Destroy(x.gameObject));
        inactiveUpgradeElements.Clear();

        facilityCandidate = null;
        facilityCandidateElement.gameObject.SetActive(false);

        // Handlers are removed here and added again only at the end, so repeated Initialize calls
        // never register them twice and no event reaches half-built lists.
        FacilityManager.instance.OnFacilityPurchased -= UpdateFacilityElement;
        FacilityManager.instance.OnUpgradePurchased -= UpdateUpgradeElement;
        FacilityManager.instance.OnFacilityDataChanged -= UpdateAllFacilityElements;

        foreach(var facility in FacilityManager.instance.facilities.Values)
        {
            var element = Instantiate(facilityPrefab, facilityView);
            element.Initialize(facility, infoPanel);

            // A facility is shown once owned or once 70% of its cost is below the calories held;
            // for example a cost of 1000 is shown above 700 calories.
            if (facility.qty > 0 || facility.cost * 0.7d < fatirus.ownCalorie)
            {
                element.gameObject.SetActive(true);
                activeFacilityElements.Add(element);
            }
            else
            {
                element.gameObject.SetActive(false);
                inactiveFacilityElements.Add(element);
            }
        }

        // The candidate must be chosen after the sort, because it is picked from the inactive
        // list.
        SetFacilityCandidateElement();

        foreach (var upgrade in FacilityManager.instance.upgrades.Values)
        {
            // Bought upgrades get no icon at all.
            if (upgrade.purchased)
            {
                continue;
            }

            var element = Instantiate(upgradePrefab, upgradeView);
            element.Initialize(upgrade, upgradeInfoPanel);

            // An upgrade is shown once its facility's quantity reaches the upgrade's
            // openCondition.
            if(upgrade.openCondition <= upgrade.facility.qty)
            {
                element.gameObject.SetActive(true);
                activeUpgradeElements.Add(element);
            }
            else
            {
                element.gameObject.SetActive(false);
                inactiveUpgradeElements.Add(element);
            }
        }

        SetElementActivation();

        ResizeScrollView();

        FacilityManager.instance.OnFacilityPurchased += UpdateFacilityElement;
        FacilityManager.instance.OnUpgradePurchased += UpdateUpgradeElement;
        FacilityManager.instance.OnFacilityDataChanged += UpdateAllFacilityElements;
    }

    /// <summary>
    /// Update activation of all facility elements.
    /// </summary>
    private void SetElementActivation()
    {
        // Only the current candidate is checked, so at most one hidden facility is revealed per
        // call; the next one waits for a later calorie change.
        if(facilityCandidate != null && facilityCandidate.cost * 0.7d < fatirus.ownCalorie)
        {
            // A missing row returns early, which also skips the button and icon refresh below.
            var candidateElement = inactiveFacilityElements.Find(x => x.facility.Equals(facilityCandidate));

            if(candidateElement == null)
            {
                Debug.LogWarning("Cannot find facility candidate element.");

                return;
            }

            candidateElement.gameObject.SetActive(true);

            // A row is revealed at 70% of its cost but is only clickable at full cost.
            candidateElement.purchaseButton.interactable = facilityCandidate.cost <= fatirus.ownCalorie;

            candidateElement.UpdateRelatedComponents();

            inactiveFacilityElements.Remove(candidateElement);
            activeFacilityElements.Add(candidateElement);

            SetFacilityCandidateElement();

            ResizeScrollView();
        }

        activeFacilityElements.ForEach(x =>
        {
            x.purchaseButton.interactable = x.facility.cost <= fatirus.ownCalorie;
        });

        activeUpgradeElements.ForEach(x =>
        {
            // Unaffordable upgrade icons are drawn at half brightness and half alpha.
            var value = x.upgrade.cost <= fatirus.ownCalorie ? 1f : 0.5f;

            x.icon.color = new Color(value, value, value, value);
        });
    }

    /// <summary>
    /// Update all informations to show on the facility element.
    /// </summary>
    /// <param name="facility">Facility data to update</param>
    private void UpdateFacilityElement(Facility facility)
    {
        var element = activeFacilityElements.Find(x => x.facility.Equals(facility));

        // A facility whose row is still hidden is ignored.
        if (!element)
        {
            return;
        }

        element.UpdateRelatedComponents();
        element.PlayEffect();

        // FindAll returns a separate list, so removing rows from inactiveUpgradeElements inside
        // the loop does not disturb the iteration.
        var inactiveUpgrades = inactiveUpgradeElements.FindAll(x => x.upgrade.facility.Equals(facility));

        for (int i = inactiveUpgrades.Count - 1; i >= 0; i--)
        {
            var upgrade = inactiveUpgrades[i];

            if(upgrade.upgrade.openCondition <= facility.qty)
            {
                upgrade.gameObject.SetActive(true);

                var value = upgrade.upgrade.cost <= fatirus.ownCalorie ? 1f : 0.5f;

                upgrade.icon.color = new Color(value, value, value, value);

                activeUpgradeElements.Add(upgrade);
                inactiveUpgradeElements.Remove(upgrade);
            }
        }

        // Forcing a canvas update and toggling the cost text makes it redo its layout with the new
        // string.
        Canvas.ForceUpdateCanvases();
        element.cost.enabled = false;
        element.cost.enabled = true;
    }

    /// <summary>
    /// Update all informations to show on the facility upgrade element.
    /// </summary>
    /// <param name="upgrade">Facility upgrade data to update</param>
    private void UpdateUpgradeElement(FacilityUpgrade upgrade)
    {
        var element = activeUpgradeElements.Find(x => x.upgrade.Equals(upgrade));

        if (!element)
        {
            return;
        }

        // A bought upgrade's icon is destroyed rather than hidden; its facility row is then
        // refreshed.
        activeUpgradeElements.Remove(element);
        Destroy(element.gameObject);

        UpdateFacilityElement(upgrade.facility);
    }

    /// <summary>
    /// Update all informations to show on facility elements.
    /// </summary>
    private void UpdateAllFacilityElements()
    {
        // The candidate row's texts are not held by any entry, so they are refreshed here as well.
        if(facilityCandidate != null)
        {
            facilityCandidateElementCost.text = VirusMaker.Format(facilityCandidate.cost, false, true);
            facilityCandidateElementEffect.text = string.Format("CPS +{0}", VirusMaker.Format(facilityCandidate.effectNext1 - facilityCandidate.effect, false, true));
        }

        foreach (var element in activeFacilityElements)
        {
            element.UpdateRelatedComponents();

            Canvas.ForceUpdateCanvases();
            element.cost.enabled = false;
            element.cost.enabled = true;
        }
    }

    /// <summary>
    /// Set candidate facility for a fade-out effect.
    /// </summary>
    private void SetFacilityCandidateElement()
    {
        // Picks the hidden facility with the lowest baseCost, not the lowest current cost; on ties
        // the first one in list order wins.
        var baseCost = double.MaxValue;
        Facility candidate = null;

        foreach (var element in inactiveFacilityElements)
        {
            if (element.facility.baseCost < baseCost)
            {
                baseCost = element.facility.baseCost;
                candidate = element.facility;
            }
        }

        facilityCandidate = candidate;

        if (facilityCandidate == null)
        {
            facilityCandidateElement.gameObject.SetActive(false);
        }
        else
        {
            facilityCandidateElement.gameObject.SetActive(true);

            facilityCandidateElementCost.text = VirusMaker.Format(facilityCandidate.cost, false, true);
            facilityCandidateElementEffect.text = string.Format("CPS +{0}", VirusMaker.Format(facilityCandidate.effectNext1 - facilityCandidate.effect, false, true));

            // Keeps the placeholder row at the end of the list, below the rows already shown.
            facilityCandidateElement.SetAsLastSibling();
        }
    }
}
