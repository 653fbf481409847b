/*
 * Shows how many boss stamina purchases remain at the player's VIP level, plus the values of
 * BossStaminaCountDown and AllBossStaminaCountDown as HH:MM:SS, both refreshed once per second.
 */
using UnityEngine;

public class UIBossStamina : CUIWindow
{
    public UILabel buyCount;

    public UILabel point;
    public UILabel fullpoint;
    private float startTime;

    public override void Initialize()
    {
        int totalcount = CommonData.Instance.mVIPTable.GetValue<int>(
                                Singleton<MainPlayer>.Instance.VIP,
                                "BossStaminaRecoveryTime", 0);

        // Remaining purchases are the VIP allowance minus the purchases already used; an allowance
        // of 5 with 2 used shows "3 / 5".
        int count = totalcount - Singleton<MainPlayer>.Instance.boss_stamina_recovery_count;

        buyCount.text = count.ToString() + " / " + totalcount;

        updatetimer();

    }

    void Update()
    {
        startTime += Time.deltaTime;

        // Resetting to zero rather than subtracting one second drops any overshoot, so refreshes
        // drift slightly past one-second intervals.
        if (startTime >= 1.0f)
        {
            startTime = 0.0f;
            updatetimer();
        }
    }

    void updatetimer()
    {
        int tempTime = Singleton<MainPlayer>.Instance.BossStaminaCountDown(); ;

        int tempTime2 = Singleton<MainPlayer>.Instance.AllBossStaminaCountDown();

        // TimeSpan.Hours runs from 0 to 23, so a value of a day or more shows only the part past
        // whole days; 3725 seconds shows 01:02:05.
        System.TimeSpan t = System.TimeSpan.FromSeconds(tempTime);

        point.text = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);


        System.TimeSpan t2 = System.TimeSpan.FromSeconds(tempTime2);
        fullpoint.text = string.Format("{0:D2}:{1:D2}:{2:D2}", t2.Hours, t2.Minutes, t2.Seconds);
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/Boss/UIBossStamina";
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

}
