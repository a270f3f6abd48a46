/// <summary>
/// Five sub-panels of the main view, numbered zero to four.
/// </summary>
public enum MainViewSubPanelType
{
    FatirusPanel,
    FacilityPanel,
    ResearchPanel,
    ConquerPanel,
    StorePanel
}
