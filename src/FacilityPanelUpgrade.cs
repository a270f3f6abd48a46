using UnityEngine;
using UnityEngine.UI;

public class FacilityPanelUpgrade : MonoBehaviour
{
    public FacilityUpgrade upgrade;

    public Image icon;
    public Button infoButton;

    /// <summary>
    /// Initialize all informations on the element of facility updgrade with given data.
    /// </summary>
    /// <param name="upgrade">Facility upgrade and its basic information data</param>
    /// <param name="infoPanel">Information panel to be open</param>
    public void Initialize(FacilityUpgrade upgrade, FacilityUpgradeInfoPanel infoPanel)
    {
        this.upgrade = upgrade;

        icon.sprite = Resources.Load<Sprite>(string.Format("Icon/Facility/Upgrade/{0:D4}", upgrade.type.GetHashCode()));

        infoButton.onClick.AddListener(() => infoPanel.Open(upgrade));
    }
}
