using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One hero slot of the ARAM rank and guild windows. m_HeroList holds the heroes picked in its
/// picker; the window's refresh callback spreads them over its two slots.
/// </summary>
public class UIAramChoiceHero : MonoBehaviour
{
    public List<int> m_HeroList = new List<int>();

    /// <summary>
    /// True when the hero in this slot is a guild mercenary.
    /// </summary>
    public bool isMerceny = false;

    private int m_iHeroID = 0;
    private System.Action m_fnRefresh = null;
    private Game.UseTeamIndex m_TeamIndex;

    public void Init(System.Action onRefresh, Game.UseTeamIndex teamIndex)
    {
        m_fnRefresh = onRefresh;
        m_TeamIndex = teamIndex;
    }

    public int getHero()
    {
        return m_iHeroID;
    }

    /// <summary>
    /// A fight can start only with a hero in the slot.
    /// </summary>
    public bool CheckUseing()
    {
        return m_iHeroID != 0;
    }

    public void SetHero(int heroID)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Empties the slot back to its "choose a hero" look.
    /// </summary>
    public void SetChoiceUI()
    {
        throw new System.NotImplementedException();
    }
}
