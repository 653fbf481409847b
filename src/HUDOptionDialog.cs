using UnityEngine;

/// <summary>
/// The normal pause dialog of the battle HUD.
/// </summary>
public class HUDOptionDialog : MonoBehaviour, IDialog
{
    public void OnContinueClick()
    {
        throw new System.NotImplementedException();
    }
}
