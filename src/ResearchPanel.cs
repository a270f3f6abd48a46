/*
 * Lists the opened research entries as rows and keeps the unlock button, price and caramel labels
 * in step with ResearchManager. Initialize rebuilds every row and re-subscribes to the manager's
 * opened and level-up callbacks. Those callbacks add a row or refresh one, and while the panel is
 * enabled, caramel changes re-evaluate which buttons are clickable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResearchPanel : MainViewSubPanel
{
	[SerializeField] Fatirus fatirus = default;
	[SerializeField] ResearchPanelResearch researchPrefab = default;
	[SerializeField] ResearchInfoPanel infoPanel = default;
	[SerializeField] Transform researchView = default;
	[SerializeField] Text currentStateLabel = default;
	[SerializeField] Text currentCaramelBuffLabel = default;
	[SerializeField] Button openButton = default;
	[SerializeField] Text openCostLabel = default;
	[SerializeField] Text ownCaramelLabel = default;
	
	double openCost = default;
	List<ResearchPanelResearch> activeResearchElements = new List<ResearchPanelResearch>();

	void OnEnable()
	{
		SetElementActivation();
		// Refreshes once on enable, so the buttons reflect caramel that changed while the panel
		// was hidden.
		fatirus.OnCaramelChanged += SetElementActivation;
	}

	void OnDisable()
	{
		fatirus.OnCaramelChanged -= SetElementActivation;
	}

	public void Initialize()
	{
		activeResearchElements.ForEach(x => Destroy(x.gameObject));
		activeResearchElements.Clear();

		// Unsubscribing first keeps repeated Initialize calls from stacking handlers, which are
		// re-added at the end once the rows exist.
		ResearchManager.instance.OnResearchOpened -= OpenResearchElement;
		ResearchManager.instance.OnResearchLevelup -= UpdateResearchElement;

		foreach (Research research in ResearchManager.instance.researches.Values)
		{
			// Entries with a negative order get no row.
			if (research.order < 0)
				continue;
			
			ResearchPanelResearch researchElement = Instantiate(researchPrefab, researchView);
			researchElement.Initialize(research, infoPanel);
			activeResearchElements.Add(researchElement);
		}

		// Rows are arranged on screen by research order, the sequence in which entries were
		// opened.
		activeResearchElements.ForEach(x => x.transform.SetSiblingIndex(x.research.order));

		currentStateLabel.text = $"보유 연구과제: <color=#47FFCAFF>{ResearchManager.instance.GetOpenedResearchCount()}</color> / <color=#47FFCAFF>{ResearchManager.instance.researches.Count}</color>";
		openCost = ResearchManager.instance.GetOpenCost();
		// Listeners are cleared first, so the unlock handler is bound only once.
		openButton.onClick.RemoveAllListeners();
		openButton.onClick.AddListener(ResearchManager.instance.OpenResearch);
		openCostLabel.text = VirusMaker.Format(openCost);

		SetElementActivation();
		ResizeScrollView();

		ResearchManager.instance.OnResearchOpened += OpenResearchElement;
		ResearchManager.instance.OnResearchLevelup += UpdateResearchElement;
	}

	void SetElementActivation()
	{
		ownCaramelLabel.text = VirusMaker.Format(fatirus.ownCaramel);
		// totalCaramel is multiplied by 10 before formatting, so a total of 3 reads as 30%.
		currentCaramelBuffLabel.text = $"카라멜 버프: <color=#47FFCAFF>{VirusMaker.Format(fatirus.totalCaramel * 10)}%</color>";
		// openCost is whatever Initialize or OpenResearchElement last read, and it is 0 before
		// either has run.
		openButton.interactable = openCost <= fatirus.ownCaramel && ResearchManager.instance != null && ResearchManager.instance.HasUnopenedResearch();
		activeResearchElements.ForEach(x => x.levelupButton.interactable = x.research.cost <= fatirus.ownCaramel && x.research.level < x.research.maxLevel);
	}

	void OpenResearchElement(Research research)
	{
		// The new row becomes the last child of researchView, which matches its place as the
		// newest opened entry.
		ResearchPanelResearch researchElement = Instantiate(researchPrefab, researchView);
		researchElement.Initialize(research, infoPanel);
		researchElement.levelupButton.interactable = research.cost <= fatirus.ownCaramel && research.level < research.maxLevel;
		activeResearchElements.Add(researchElement);

		currentStateLabel.text = $"보유 연구과제: <color=#47FFCAFF>{ResearchManager.instance.GetOpenedResearchCount()}</color> / <color=#47FFCAFF>{ResearchManager.instance.researches.Count}</color>";
		// The open price is re-read because the opened count has just grown.
		openCost = ResearchManager.instance.GetOpenCost();
		openCostLabel.text = VirusMaker.Format(openCost);
		openButton.interactable = openCost <= fatirus.ownCaramel && ResearchManager.instance.HasUnopenedResearch();

		ResizeScrollView();
	}

	void UpdateResearchElement(Research research)
	{
		ResearchPanelResearch researchElement = activeResearchElements.Find(x => x.research.Equals(research));
		// Level-ups for research without a row are ignored.
		if (!researchElement)
			return;
		researchElement.UpdateRelatedComponents();
		researchElement.PlayEffect();
		// Toggling the cost Text after a canvas update makes its layout rebuild for the new price.
		Canvas.ForceUpdateCanvases();
		researchElement.cost.enabled = false;
		researchElement.cost.enabled = true;
	}
}
