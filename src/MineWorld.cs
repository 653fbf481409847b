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
        throw new System.NotImplementedException();
    }
}
