using UnityEngine;

/// <summary>
/// A chest in a room: a scene object that is opened instead of broken, with a radar mark.
/// </summary>
public class ChestController : DObjectController
{
    public string ChestType;
    public bool isOpening;

    /// <summary>
    /// Where the chest's radar mark stands on the HUD (the open-chest button is put there).
    /// </summary>
    public Vector3 Radar2DPosition
    {
        get { return RadarSprite.Radar2DPosition; }
    }

    HUDTargetRadarSprite RadarSprite
    {
        get { return HUDObject.HUDRadarPosControl.radarSprite.GetComponent<HUDTargetRadarSprite>(); }
    }

    /// <summary>
    /// The radar mark takes the colour of the index (the selected chest's first).
    /// </summary>
    public void ChangeRadarTexture(int index)
    {
        RadarSprite.SwitchSprite((HUDTargetRadarSprite.RadarColor)index);
    }

    /// <summary>
    /// The chest is no longer the one the main PC would open: its mark turns back, and the open
    /// key's dialog closes when asked.
    /// </summary>
    public void UnselectChest(bool hideDialog)
    {
        TELRIRELMainController main = TELRIRELMainController.Instance;
        if (main.SelectedChest == this)
        {
            main.SelectedChest = null;
        }
        ChangeRadarTexture((int)HUDTargetRadarSprite.RadarColor.Radar_YELLOW);
        if (hideDialog)
        {
            main.GameUI.ToggleKeyDialog(false);
        }
    }

    /// <summary>
    /// Drops the chest into the room once its round is cleared: from then on the main PC may
    /// select and open it.
    /// </summary>
    public void ChestIn()
    {
        eICtrlType = EICtrlType.Chest;
        CanInterAct = true;
        TELRIRELMainController.Instance.iCtrlManager.AddController(this);
        HUDObject.HUDRadarPosControl.ToggleRadar(true);
    }
}
