using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One hero slot of the ARAM rank and guild windows. m_HeroList holds the heroes picked in its
/// picker; the window's refresh callback spreads them over its two slots.
/// </summary>
public class UIAramChoiceHero : MonoBehaviour
{
    public List<int> m_HeroList = new List<int>();

    public UIHeroIcon m_Icon;
    public GameObject m_ChoiceUI;
    public UIButton m_ChoiceBtn;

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
        m_ChoiceBtn.onClick.Add(new EventDelegate(OnChoice));
    }

    /// <summary>
    /// The picker: the team window of the mode's team group; its heroes become m_HeroList.
    /// </summary>
    private void OnChoice()
    {
        GameObject go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UITeam", true, true);
        if (go == null)
        {
            return;
        }
        UITeam team = go.GetComponent<UITeam>();
        team.isShowFightWindow = false;
        team.Init((int)m_TeamIndex, 0, () =>
        {
            m_HeroList.Clear();
            for (int i = 0, max = Singleton<MainPlayer>.Instance.GetTeamCount((int)m_TeamIndex); i < max; i++)
            {
                Hero hero = Singleton<MainPlayer>.Instance.GetTeamMember((int)m_TeamIndex, i);
                if (hero != null)
                {
                    m_HeroList.Add(hero.m_iHeroID);
                }
            }
            if (m_fnRefresh != null)
            {
                m_fnRefresh();
            }
        }, UITeam.UIType.ARAMEnterFight);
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

    /// <summary>
    /// Puts the hero in the slot: one of the player's own, or else (a mercenary) shown by its ID.
    /// </summary>
    public void SetHero(int heroID)
    {
        m_iHeroID = heroID;
        m_ChoiceUI.SetActiveSafe(false);
        Hero hero = Singleton<MainPlayer>.Instance.GetHeroByID(heroID);
        if (hero != null)
        {
            m_Icon.Init(hero, null, UIHeroIcon.Type.eNormal);
        }
        else
        {
            m_Icon.Init(heroID, 1, 0, 0, 0, null, UIHeroIcon.Type.eNormal);
        }
    }

    /// <summary>
    /// Empties the slot back to its "choose a hero" look.
    /// </summary>
    public void SetChoiceUI()
    {
        m_iHeroID = 0;
        isMerceny = false;
        m_Icon.SetType(UIHeroIcon.Type.eHide);
        m_ChoiceUI.SetActiveSafe(true);
    }
}
