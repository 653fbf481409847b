using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Team editor of formation PVP for one hero group; onFinished runs after the team is saved.
/// A tap on one of the player's heroes puts it in the first empty place (main, then the two
/// supports) or takes it out again; the type buttons choose the formation (HP, ATK, DEF).
/// </summary>
public class UIFormationTeam : CUIWindow
{
    public UIGrid HeroGrid;
    public List<UIHeroIcon> Places = new List<UIHeroIcon>();
    public List<UIButton> TypeBtns = new List<UIButton>();
    public UILabel Typelb;
    public UIButton OKBtn;
    public UIButton CloseBtn;

    private int m_iGroup;
    private System.Action m_fnFinished;
    private int[] m_Picked = new int[3];
    private FormationType m_Type = FormationType.HP;

    public override string GetPath()
    {
        return "UILocal/Prefabs/PVP/UIFormationTeam";
    }

    public override void Initialize()
    {
        foreach (Hero hero in Singleton<MainPlayer>.Instance.Heros.GetActiveHeroLists())
        {
            GameObject go = NGUITools.AddChild(HeroGrid.gameObject, Resources.Load("UILocal/Common/HeroIcon") as GameObject);
            go.name = "Hero_" + hero.m_iHeroID;
            int heroID = hero.m_iHeroID;
            go.GetComponent<UIHeroIcon>().Init(hero, () => Pick(heroID), UIHeroIcon.Type.eNormal);
        }
        HeroGrid.repositionNow = true;
        for (int i = 0; i < TypeBtns.Count; ++i)
        {
            FormationType type = (FormationType)(i + 1);
            TypeBtns[i].onClick.Add(new EventDelegate(() =>
            {
                m_Type = type;
                Refresh();
            }));
        }
        OKBtn.onClick.Add(new EventDelegate(OnOK));
        CloseBtn.onClick.Add(new EventDelegate(OnClose));
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    /// <summary>
    /// Starts from the group's saved lineup, if any.
    /// </summary>
    public void Init(int heroGroup, System.Action onFinished)
    {
        m_iGroup = heroGroup;
        m_fnFinished = onFinished;
        FormationPVPHero lineup = Singleton<MainPlayer>.Instance.FormationPVPInfor.GetHeroGroup(heroGroup);
        if (lineup != null)
        {
            m_Picked = new int[] { lineup.MainHeroID, lineup.SupHeroID1, lineup.SupHeroID2 };
            m_Type = lineup.TeamType != FormationType.None ? lineup.TeamType : FormationType.HP;
        }
        Refresh();
    }

    private void Pick(int heroID)
    {
        int index = System.Array.IndexOf(m_Picked, heroID);
        if (index < 0)
        {
            index = System.Array.IndexOf(m_Picked, 0);
            if (index < 0)
            {
                return;
            }
            m_Picked[index] = heroID;
        }
        else
        {
            m_Picked[index] = 0;
        }
        Refresh();
    }

    private void Refresh()
    {
        for (int i = 0; i < Places.Count; ++i)
        {
            Hero hero = Singleton<MainPlayer>.Instance.GetHeroByID(m_Picked[i]);
            if (hero != null)
            {
                Places[i].Init(hero, null, UIHeroIcon.Type.eNormal);
            }
            else
            {
                Places[i].SetType(UIHeroIcon.Type.eHide);
            }
        }
        Typelb.text = m_Type.ToString();
    }

    /// <summary>
    /// A lineup without its main hero is refused, as the other team windows refuse an empty team
    /// (the draft shows each lineup's main hero).
    /// </summary>
    private void OnOK()
    {
        if (m_Picked[0] == 0)
        {
            Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20012"));
            return;
        }
        FormationPVPHero lineup = new FormationPVPHero();
        lineup.MainHeroID = m_Picked[0];
        lineup.SupHeroID1 = m_Picked[1];
        lineup.SupHeroID2 = m_Picked[2];
        lineup.TeamType = m_Type;
        Singleton<MainPlayer>.Instance.FormationPVPInfor.SetHeroGroup(m_iGroup, lineup);
        OnClose();
        if (m_fnFinished != null)
        {
            m_fnFinished();
        }
    }
}
