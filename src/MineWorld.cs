using System;
using System.Collections.Generic;

/// <summary>
/// One of the world rune mines: its owner, the owner's heroes and what digging gives.
/// </summary>
public class MineWorld : MinePerson
{
    public int m_iID;
    public int m_iOwnerID;
    public string m_sOwnerName = string.Empty;
    public string m_sGuildName = string.Empty;
    public int m_iOwnerLevel;
    public int m_iOwnerIconHero;
    public List<Hero> m_Heros = new List<Hero>();

    /// <summary>
    /// The summed power of the owner's heroes.
    /// </summary>
    public override int TeamPower()
    {
        int power = 0;
        foreach (Hero hero in m_Heros)
        {
            power += hero.Power;
        }
        return power;
    }

    /// <summary>
    /// Asks the server to take the empty mine, then calls onFinished.
    /// </summary>
    public void GetEmptyMine(Action onFinished)
    {
        _Send("mine/getemptymine", 8, onFinished);
    }

    protected override int MineID()
    {
        return m_iID;
    }

    /// <summary>
    /// The world mine's owner and the owner's heroes, then its digging state.
    /// </summary>
    public override void Load(Dictionary<string, object> map)
    {
        m_iID = Convert.ToInt32(map["ID"]);
        m_iOwnerID = Convert.ToInt32(map["OwnerID"]);
        m_sOwnerName = Convert.ToString(map["OwnerName"]);
        m_sGuildName = Convert.ToString(map["GuildName"]);
        m_iOwnerLevel = Convert.ToInt32(map["OwnerLevel"]);
        m_iOwnerIconHero = Convert.ToInt32(map["OwnerIconHero"]);
        m_Heros.Clear();
        foreach (object hero in map["OwnerHeros"] as List<object>)
        {
            m_Heros.Add(new Hero(hero as Dictionary<string, object>));
        }
        base.Load(map);
    }
}
