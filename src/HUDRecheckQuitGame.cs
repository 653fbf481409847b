using UnityEngine;

/// <summary>
/// "Really quit the battle?" dialog of the battle HUD. EnablingFinalDoorDialog is true while it
/// is up. The ARAM pause's surrender shows it in place of the pause page (PauseDialog): OK ends
/// the ARAM as lost, Cancel brings the pause page back.
/// </summary>
public class HUDRecheckQuitGame : MonoBehaviour
{
    public bool EnablingFinalDoorDialog = false;
    public GameObject PauseDialog;
    public UILabel Text;
    public UIButton OKBtn;
    public UIButton CancelBtn;

    void Awake()
    {
        Text.text = Localization.Get("QuitBattle");
        OKBtn.onClick.Add(new EventDelegate(OnOKClick));
        CancelBtn.onClick.Add(new EventDelegate(OnCancelClick));
    }

    /// <summary>
    /// The pause closes as its continue does (its page back in place under it), then the ARAM
    /// ends as lost: the player's core falls and the result follows.
    /// </summary>
    public void OnOKClick()
    {
        IDialog pause = GetComponentInParent<IDialog>();
        OnCancelClick();
        pause.OnContinueClick();
        (FightingBehavior.Manager.Instance as FightingBehavior.ARAM).Surrender();
    }

    public void OnCancelClick()
    {
        EnablingFinalDoorDialog = false;
        gameObject.SetActive(false);
        PauseDialog.SetActive(true);
    }
}
