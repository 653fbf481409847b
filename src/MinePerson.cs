using System;
using System.Collections.Generic;

/// <summary>
/// The player's own rune mine (MineManager.m_MinePerson): whether it is being dug, the heroes
/// digging, when digging ends and the items it gives.
/// </summary>
public class MinePerson
{
    public bool m_bUsing;
    public DateTime m_EndTime = DateTime.UtcNow;
    public List<int> m_HeroIDList = new List<int>();
    public List<string> m_ItemList = new List<string>();
    public List<int> m_ItemAmountList = new List<int>();

    /// <summary>
    /// The amount of m_ItemList[index].
    /// </summary>
    public int GetItemAmount(int index)
    {
        return m_ItemAmountList[index];
    }

    /// <summary>
    /// Seconds left until digging ends, 0 once it has.
    /// </summary>
    public int MineTimeCountDown()
    {
        return Math.Max(0, (int)(m_EndTime - DateTime.UtcNow).TotalSeconds);
    }

    /// <summary>
    /// The summed power of the digging heroes.
    /// </summary>
    public virtual int TeamPower()
    {
        int power = 0;
        foreach (int heroID in m_HeroIDList)
        {
            Hero hero = Singleton<MainPlayer>.Instance.GetHeroByID(heroID);
            if (hero != null)
            {
                power += hero.Power;
            }
        }
        return power;
    }

    /// <summary>
    /// Seconds a dig lasts for the team power: MineMaxTime less MineReduceRate per power point,
    /// the cut capped by MineMaxReduce (as UIRunesWorldWarReward counts a world mine).
    /// </summary>
    public int MineTime(int teamPower)
    {
        int totalTime = int.Parse(CommonData.Instance.GetSetting("MineMaxTime"));
        float rate = float.Parse(CommonData.Instance.GetSetting("MineReduceRate"));
        int maxReduce = int.Parse(CommonData.Instance.GetSetting("MineMaxReduce"));
        return totalTime - Math.Min((int)(rate * teamPower), maxReduce);
    }

    /// <summary>
    /// Asks the server to start digging, then calls onFinished.
    /// </summary>
    public void UseMine(Action onFinished)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Asks the server to end digging and give the rewards, then calls onFinished.
    /// </summary>
    public void EndMine(Action onFinished)
    {
        throw new System.NotImplementedException();
    }
}
