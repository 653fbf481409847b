using UnityEngine;

/// <summary>
/// The normal pause dialog of the battle HUD.
/// </summary>
public class HUDOptionDialog : MonoBehaviour, IDialog
{
    /// <summary>
    /// The pause ends: the dialog closes, the HUD comes back and time flows again.
    /// </summary>
    public void OnContinueClick()
    {
        gameObject.SetActive(false);
        Scene3D.Scene3DInstance.GameUI.ToggleHUD(true);
        PauseController.Instance.UIPause = false;
    }
}
