using System;

/// <summary>
/// State of one hero during an expedition: HP, MP and UC in percent, and when it can be used again.
/// </summary>
public class ExpeditionHero
{
    public int m_iID;
    public int Hp;
    public int Mp;
    public int Uc;
    public DateTime UnLockTime = DateTime.UtcNow;

    public ExpeditionHero(int id, int hp, int mp, int uc)
    {
        m_iID = id;
        Hp = hp;
        Mp = mp;
        Uc = uc;
    }

    public long getSeconds()
    {
        return (long)(UnLockTime - DateTime.UtcNow).TotalSeconds;
    }
}
