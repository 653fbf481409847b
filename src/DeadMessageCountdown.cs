/*
 * Shows a death countdown on the HUD in whole seconds, starting from the time given to Play and
 * running at the pause controller's time-flow speed. Init must run first and leaves the component
 * disabled until Play enables it.
 */
using UnityEngine;

public class DeadMessageCountdown : MonoBehaviour
{
    private float deadMessageTime;
    private int countTime;

    private HUDGameUI gameUI;
    private PauseController pauseCtrl;

    private void Update()
    {
        deadMessageTime = deadMessageTime - Time.deltaTime * pauseCtrl.TimeFlowSpeed;
        // Example: Play(2.5) shows 3, and once remaining time is 2 or less, 2 is shown. This drops
        // at most one step per frame.
        if (countTime - deadMessageTime >= 1f)
        {
            countTime = countTime - 1;
            gameUI.UpdateDeadMessage(countTime);
        }
    }

    public void Play(float deadMessageTime)
    {
        this.deadMessageTime = deadMessageTime;
        countTime = Mathf.CeilToInt(deadMessageTime);
        gameUI.UpdateDeadMessage(countTime);
        this.enabled = true;
    }

    public void Stop()
    {
        gameUI.UpdateDeadMessage(0);
        this.enabled = false;
    }

    public void Init(HUDGameUI gameUI, PauseController pauseCtrl)
    {
        this.gameUI = gameUI;
        this.pauseCtrl = pauseCtrl;
        this.enabled = false;
    }
}
