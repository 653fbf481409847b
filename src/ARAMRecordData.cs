using System.Collections.Generic;

/// <summary>
/// One fighter's ARAM record: the characters it killed, its deaths and the damage it dealt.
/// </summary>
public class ARAMRecordData
{
    private List<IController> m_Kills = new List<IController>();
    private int m_iDead;
    private int m_iDamage;

    public int Dead
    {
        get { return m_iDead; }
    }

    public int Damage
    {
        get { return m_iDamage; }
    }

    public void AddKill(IController target)
    {
        m_Kills.Add(target);
    }

    public void AddDead()
    {
        ++m_iDead;
    }

    public void AddDamage(IController target, int damage)
    {
        m_iDamage += damage;
    }

    /// <summary>
    /// Counts the killed player characters that were not of the given camp.
    /// </summary>
    public int HeroKillCount(CampType camp)
    {
        int count = 0;
        foreach (IController target in m_Kills)
        {
            if (target is PCController && target.Camp != camp)
            {
                ++count;
            }
        }
        return count;
    }
}
