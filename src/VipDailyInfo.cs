/*
 * Holds one VIP level's daily reward state as given to the constructor. On first access,
 * RewardList builds that level's reward items from the VIP gift table and caches them.
 */
using System.Collections.Generic;

public class VipDailyInfo
{
    public int VIPID
    {
        get
        {
            return m_iVipID;
        }
    }

    public bool CanRewardNow { get { return m_todayget == 0; } }

    public int CanRewardDay { get { return m_icanRewardtime; } }

    public Dictionary<int, int> RewardList
    {
        get
        {
            if (Reward != null)
                return Reward;

            Reward = new Dictionary<int, int>();
            // Adds one entry per table row for this VIP ID, mapping ItemID to Amount; two rows
            // with the same ItemID make Dictionary.Add throw.
            for (int i = 0, num = CommonData.Instance.mVIPGiftTable.GetIDCount(m_iVipID); i < num; ++i)
            {
                Reward.Add(CommonData.Instance.mVIPGiftTable.GetValue<int>(m_iVipID, i, "ItemID", 0), CommonData.Instance.mVIPGiftTable.GetValue<int>(m_iVipID, i, "Amount", 0));
            }
            return Reward;
        }
    }

    public VipDailyInfo(int vipid, int Rewardtime, int todayget)
    {
        m_iVipID = vipid;
        m_icanRewardtime = Rewardtime;
        m_todayget = todayget;
    }

    private int m_iVipID; ///<VIP Level ID
    private int m_icanRewardtime;///< Can Reward in N days
    private int m_todayget;///< has got in today

    private Dictionary<int, int> Reward;///< Gift
}
