using System;
using System.Collections.Generic;

/// <summary>
/// Rune mines (MainPlayer.mineManager): the player's own mine, the three world mines (1-3), what
/// was robbed from the player's world mines and the fight log.
/// </summary>
public class MineManager
{
    public enum WorldMineType
    {
        None,
        Rune,
        Money,
        Exp,
    }

    public const int WORLD_MINE_COUNT = 3;

    public MinePerson m_MinePerson = new MinePerson();
    public MineWorld[] m_MineWorld = new MineWorld[WORLD_MINE_COUNT + 1];
    public Dictionary<int, List<Item>> m_RobItems = new Dictionary<int, List<Item>>();
    public Dictionary<int, int> m_RobCoin = new Dictionary<int, int>();
    public List<MineLog> m_MineLogList = new List<MineLog>();

    public WorldMineType GetMineType(int mineID)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Whether something was robbed from the world mine (1-3).
    /// </summary>
    public bool IsMineRob(int mineID)
    {
        return m_RobItems.ContainsKey(mineID - 1) || m_RobCoin.ContainsKey(mineID - 1);
    }

    /// <summary>
    /// Whether the player owns every world mine.
    /// </summary>
    public bool IsAllWorldMineOwner()
    {
        for (int i = 1; i <= WORLD_MINE_COUNT; ++i)
        {
            if (m_MineWorld[i] == null || m_MineWorld[i].m_iOwnerID != Singleton<MainPlayer>.Instance.AccountID)
            {
                return false;
            }
        }
        return true;
    }

    public void RefreshMineWorld(Action onLoaded, bool showConnect)
    {
        throw new System.NotImplementedException();
    }

    public void GetRobReward(int mineID, Action onLoaded)
    {
        throw new System.NotImplementedException();
    }

    public void ChallengeMine(int mineID, Action onLoaded)
    {
        throw new System.NotImplementedException();
    }

    public void GetMineLog(Action onLoaded, bool showConnect)
    {
        throw new System.NotImplementedException();
    }
}
