using System;

/// <summary>
/// One of the player's heroes sent out as a guild mercenary: its slot, the money earned before
/// the last dispatch and the dispatch time.
/// </summary>
public class Mercenary
{
    public int m_iHeroID;
    public int m_iMoney;
    public int m_iSlot;
    public DateTime m_DispatchUTCTime;
    public Hero m_merhero;

    public Mercenary(int heroID, int money, int slot, DateTime dispatchUTCTime, Hero hero)
    {
        m_iHeroID = heroID;
        m_iMoney = money;
        m_iSlot = slot;
        m_DispatchUTCTime = dispatchUTCTime;
        m_merhero = hero;
    }
}
