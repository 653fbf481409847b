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

    /// <summary>
    /// What the world mine gives: its MineType row's Type.
    /// </summary>
    public WorldMineType GetMineType(int mineID)
    {
        return (WorldMineType)CommonData.Instance.mMineTypeTable.GetValue<int>(mineID, "Type", 0);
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

    /// <summary>
    /// Asks the server (mine/getmineworld) for the player's own mine, the world mines 1-3 with
    /// their owners, and what was robbed from the player's world mines (by mine index 0-2).
    /// </summary>
    public void RefreshMineWorld(Action onLoaded, bool showConnect)
    {
        CUIWebService.RequestWithConnectUI("mine/getmineworld", "{}", showConnect, true, result =>
        {
            if (_IsError(result))
            {
                return;
            }
            Dictionary<string, object> map = result.jsonValue.GetMap();
            m_MinePerson.Load(map["Person"] as Dictionary<string, object>);
            for (int i = 1; i <= WORLD_MINE_COUNT; ++i)
            {
                m_MineWorld[i] = null;
            }
            foreach (object o in map["World"] as List<object>)
            {
                MineWorld world = new MineWorld();
                world.Load(o as Dictionary<string, object>);
                m_MineWorld[world.m_iID] = world;
            }
            m_RobItems.Clear();
            m_RobCoin.Clear();
            foreach (KeyValuePair<string, object> rob in map["Rob"] as Dictionary<string, object>)
            {
                Dictionary<string, object> robbed = rob.Value as Dictionary<string, object>;
                List<Item> items = new List<Item>();
                foreach (KeyValuePair<string, object> item in robbed["Items"] as Dictionary<string, object>)
                {
                    items.Add(new Item(item.Key, Convert.ToInt32(item.Value)));
                }
                m_RobItems[int.Parse(rob.Key)] = items;
                m_RobCoin[int.Parse(rob.Key)] = Convert.ToInt32(robbed["Coin"]);
            }
            if (onLoaded != null)
            {
                onLoaded();
            }
        });
    }

    /// <summary>
    /// Takes back what was robbed from the world mine (mine/getrobreward): its items and coins.
    /// </summary>
    public void GetRobReward(int mineID, Action onLoaded)
    {
        Dictionary<string, object> post = new Dictionary<string, object> { { "ID", mineID } };
        CUIWebService.RequestWithConnectUI("mine/getrobreward", MiniJSON.Json.Serialize(post), true, true, result =>
        {
            if (_IsError(result))
            {
                return;
            }
            MainPlayer player = Singleton<MainPlayer>.Instance;
            if (m_RobItems.ContainsKey(mineID - 1))
            {
                foreach (Item item in m_RobItems[mineID - 1])
                {
                    player.AddItem(item.ID, item.Amount);
                }
            }
            if (m_RobCoin.ContainsKey(mineID - 1))
            {
                player.Coin += (uint)m_RobCoin[mineID - 1];
            }
            m_RobItems.Remove(mineID - 1);
            m_RobCoin.Remove(mineID - 1);
            if (onLoaded != null)
            {
                onLoaded();
            }
        });
    }

    /// <summary>
    /// Challenges the owner of the world mine with the world team (group 8): the server
    /// (mine/challengemine) agrees, and the mine's battle is entered against the owner's heroes.
    /// </summary>
    public void ChallengeMine(int mineID, Action onLoaded)
    {
        MineWorld world = m_MineWorld[mineID];
        Dictionary<string, object> post = new Dictionary<string, object> { { "ID", mineID }, { "OwnerID", world.m_iOwnerID } };
        CUIWebService.RequestWithConnectUI("mine/challengemine", MiniJSON.Json.Serialize(post), true, true, result =>
        {
            if (_IsError(result))
            {
                return;
            }
            BattleInfo battle = Singleton<BattleInfo>.Instance;
            battle.PVPOpponentTeam.Clear();
            battle.PVPOpponentTeam.AddRange(world.m_Heros);
            battle._enemyName = world.m_sOwnerName;
            battle._enemyLevel = world.m_iOwnerLevel;
            battle.LevelPower = world.TeamPower();
            if (onLoaded != null)
            {
                onLoaded();
            }
            battle.EnterMineBattle();
        });
    }

    /// <summary>
    /// Reads the fights over the player's world mines (mine/getminelog), newest first.
    /// </summary>
    public void GetMineLog(Action onLoaded, bool showConnect)
    {
        CUIWebService.RequestWithConnectUI("mine/getminelog", "{}", showConnect, true, result =>
        {
            if (_IsError(result))
            {
                return;
            }
            m_MineLogList.Clear();
            foreach (object o in result.jsonValue.GetMap()["Log"] as List<object>)
            {
                Dictionary<string, object> row = o as Dictionary<string, object>;
                MineLog log = new MineLog();
                log.OpponentName = Convert.ToString(row["Name"]);
                log.OpponentIcon = Convert.ToInt32(row["Icon"]);
                log.OpponentLevel = Convert.ToInt32(row["Level"]);
                log.Win = Convert.ToBoolean(row["Win"]);
                GLib.GUtTime.CTimeToLocalTime(Convert.ToInt64(row["Time"]), ref log.ResultTime);
                log.Index = Convert.ToInt32(row["Index"]);
                m_MineLogList.Add(log);
            }
            m_MineLogList.Sort((a, b) => b.ResultTime.CompareTo(a.ResultTime));
            if (onLoaded != null)
            {
                onLoaded();
            }
        });
    }

    /// <summary>
    /// A reply with an error code shows the server's message.
    /// </summary>
    public static bool _IsError(WebService.CWebServiceResult result)
    {
        if (result.jsonValue.Get<int>("errorcode") > 0)
        {
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
            return true;
        }
        return false;
    }
}
