using UnityEngine;

/// <summary>
/// "Really quit the battle?" dialog of the battle HUD. EnablingFinalDoorDialog is true while it
/// is up.
/// </summary>
public class HUDRecheckQuitGame : MonoBehaviour
{
    public bool EnablingFinalDoorDialog = false;
}
