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
    /// The mine's state from the server: in use, seconds left, digging heroes and its items.
    /// </summary>
    public virtual void Load(Dictionary<string, object> map)
    {
        m_bUsing = Convert.ToBoolean(map["Using"]);
        m_EndTime = DateTime.UtcNow.AddSeconds(Convert.ToInt32(map["Time"]));
        m_HeroIDList.Clear();
        foreach (object id in map["Heros"] as List<object>)
        {
            m_HeroIDList.Add(Convert.ToInt32(id));
        }
        m_ItemList.Clear();
        m_ItemAmountList.Clear();
        foreach (KeyValuePair<string, object> item in map["Items"] as Dictionary<string, object>)
        {
            m_ItemList.Add(item.Key);
            m_ItemAmountList.Add(Convert.ToInt32(item.Value));
        }
    }

    /// <summary>
    /// Asks the server to start digging, then calls onFinished.
    /// </summary>
    public void UseMine(Action onFinished)
    {
        _Send("mine/usemine", 7, onFinished);
    }

    /// <summary>
    /// Asks the server to end digging and give the rewards, then calls onFinished.
    /// </summary>
    public void EndMine(Action onFinished)
    {
        _Send("mine/endmine", 0, onFinished);
    }

    /// <summary>
    /// Sends the action for this mine (ID 0 the player's own) with the heroes of the team group, if
    /// any; the reply's mine state is taken, and its reward (Items, Coin) given to the player.
    /// </summary>
    protected void _Send(string action, int teamGroup, Action onFinished)
    {
        List<int> heros = new List<int>();
        if (teamGroup != 0 && Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList.ContainsKey(teamGroup))
        {
            foreach (GroupInfo info in Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList[teamGroup].m_Group.Values)
            {
                if (info.m_iID != 0)
                {
                    heros.Add(info.m_iID);
                }
            }
        }
        Dictionary<string, object> post = new Dictionary<string, object> { { "ID", MineID() }, { "Heros", heros } };
        CUIWebService.RequestWithConnectUI(action, MiniJSON.Json.Serialize(post), true, true, result =>
        {
            if (MineManager._IsError(result))
            {
                return;
            }
            Dictionary<string, object> map = result.jsonValue.GetMap();
            Load(map["Mine"] as Dictionary<string, object>);
            if (map.ContainsKey("Reward"))
            {
                Dictionary<string, object> reward = map["Reward"] as Dictionary<string, object>;
                foreach (KeyValuePair<string, object> item in reward["Items"] as Dictionary<string, object>)
                {
                    Singleton<MainPlayer>.Instance.AddItem(item.Key, Convert.ToInt32(item.Value));
                }
                Singleton<MainPlayer>.Instance.Coin += Convert.ToUInt32(reward["Coin"]);
            }
            if (onFinished != null)
            {
                onFinished();
            }
        });
    }

    /// <summary>
    /// 0: the player's own mine.
    /// </summary>
    protected virtual int MineID()
    {
        return 0;
    }
}
