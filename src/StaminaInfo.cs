/*
 * Shows the stamina info window. It displays how many stamina purchases remain for the player's
 * VIP level, plus two countdowns: one to the next stamina point and one to full stamina.
 * Initialize fills the purchase count and both timers once. Update then refreshes the timers
 * roughly once per second.
 */
using UnityEngine;
using Game;

public class StaminaInfo : CUIWindow
{
    public UILabel buyCount;          //体力购买次数
    public UILabel point;             //下一点
    public UILabel fullpoint;         //全部回满

    private float startTime;

	public override void Initialize()
	{
        int total = CommonData.Instance.mVIPTable.GetValue<int>(Singleton<MainPlayer>.Instance.VIP, "StaminaRecoveryTime");
        // Remaining purchases are the VIP allowance minus purchases already used; for example, a
        // total of 5 with 2 used shows "3 / 5".
        int c = total - Singleton<MainPlayer>.Instance.stamina_recovery_count;
        buyCount.text = c.ToString() + " / " + total;
        updatetimer();
    }

	override public string GetPath()
	{
	    return "UILocal/Prefabs/StaminaInfo";
	}

	override public bool OnUndo()
	{
        OnClose();
        return true;
	}

    private void Update()
    {
        // Frame time accumulates and is reset to zero rather than reduced by one, so the fraction
        // past one second is dropped.
        startTime += Time.deltaTime;
        if (startTime >= 1.0f)
        {
            startTime = 0.0f;

            updatetimer();
        }
    }

    private void updatetimer()
    {
        int stamina_sec = Singleton<MainPlayer>.Instance.StaminaCountDown();
        int stamina_allsec = Singleton<MainPlayer>.Instance.AllStaminaCountDown();
        System.TimeSpan mts = System.TimeSpan.FromSeconds(stamina_sec);
        System.TimeSpan allstamina_mts = System.TimeSpan.FromSeconds(stamina_allsec);
        // Only hours, minutes and seconds are printed, so the days part of a span of 24 hours or
        // more is not shown.
        point.text = string.Format("{0:D2}:{1:D2}:{2:D2}", mts.Hours, mts.Minutes, mts.Seconds);
        fullpoint.text = string.Format("{0:D2}:{1:D2}:{2:D2}", allstamina_mts.Hours, allstamina_mts.Minutes, allstamina_mts.Seconds);
    }
}
