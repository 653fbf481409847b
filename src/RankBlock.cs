/*
 * Holds one row of a ranking list: rank, player name, level, score, icon name, guild name, a
 * comparison value and the player's heroes, filled by the constructor and later through setters.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankBlock
{
    public int m_iRank;
    public string m_sPlayerName;
    public int m_iPlayerLevel;
    public int m_iScore;
    public string m_IconName;
    string m_GuildName;
    int m_Compare;
    public bool m_isSelf;
    
    public List<Hero> m_HeroData = new List<Hero>();


    public RankBlock(int iRank, string sPlayerName, int iPlayerLevel, int iScore, string IconName, bool fake = false,bool isSelf = false)
    {
        m_iRank = iRank;
        // For fake rows the name argument is a localization key, and the stored name is its
        // translated text.
        if(fake)
        {
            m_sPlayerName = Localization.Get(sPlayerName);
        }
        else
        {
            m_sPlayerName = sPlayerName;
        }
        m_iPlayerLevel = iPlayerLevel;
        m_iScore = iScore;
        m_IconName = IconName;
        // Guild name starts empty and the comparison value starts at 0 until set through their
        // properties.
        m_GuildName = string.Empty;
        m_Compare = 0;
        m_isSelf = isSelf;
    }

    public string GuildName
    {
        get { return m_GuildName; }
        set { m_GuildName = value; }
    }

    public int CompareValue
    {
        get { return m_Compare; }
        set { m_Compare = value; }
    }


    public string m_TeamInfo;
    public string TeamInfo
    {
        get { return m_TeamInfo; }
        set { m_TeamInfo = value; }
    }

    public void AddHero(Hero _hero)
    {
        m_HeroData.Add(_hero);
    }
}
