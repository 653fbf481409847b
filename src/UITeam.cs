using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Team window: picks the heroes of a team group for a battle kind (UIType), within the level's
/// limits, and calls onConfirm when the team goes to fight. levelID is the level the team is for.
/// TeamGrid shows the team's heroes (a tap takes one out), HeroGrid the player's heroes (a tap puts
/// one in or takes it out), PowerLabel the team's power against the level's, and FightButton
/// confirms.
/// </summary>
public class UITeam : CUIWindow
{
    public enum UIType
    {
        BattleNormal,
        BattleExpedition,
        RaidsExpedition,
        EnterFight,
        ARAMEnterFight,
        Arena,
        SetGroup,
        WorldBoss,
        Runes,
        RunesWolrd,
    }

    public int levelID = 0;

    /// <summary>
    /// Whether the fight window follows the team pick.
    /// </summary>
    public bool isShowFightWindow = true;

    /// <summary>
    /// Whether the lobby music fades out when the team goes to fight.
    /// </summary>
    public bool m_bFadeOutBGM = true;

    public UIGrid TeamGrid;
    public UIGrid HeroGrid;
    public UILabel PowerLabel;
    public UIButton FightButton;
    public UILabel FightLabel;

    private int m_iGroupID = 0;
    private int m_iLevelPower = 0;
    private UIType m_eType = UIType.BattleNormal;
    private System.Action m_fnConfirm = null;
    private Dictionary<Game.LevelLimitType, int> m_Limits = new Dictionary<Game.LevelLimitType, int>();

    public override string GetPath()
    {
        return "UILocal/Prefabs/UITeam";
    }

    public override void Initialize()
    {
        FightButton.onClick.Add(new EventDelegate(_OnConfirm));
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    public void Init(int teamGroupID, int levelPower, System.Action onConfirm, UIType type, Dictionary<Game.LevelLimitType, int> levelLimits = null)
    {
        m_iGroupID = teamGroupID;
        m_iLevelPower = levelPower;
        m_fnConfirm = onConfirm;
        m_eType = type;
        m_Limits = levelLimits != null ? levelLimits : new Dictionary<Game.LevelLimitType, int>();
        if (!Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList.ContainsKey(teamGroupID))
        {
            Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList[teamGroupID] = new HeroGroup(teamGroupID);
        }
        // A team that is only set (a defence team, a rune team) is saved; the others go to fight.
        FightLabel.text = Localization.Get(type == UIType.SetGroup || !isShowFightWindow ? "LS7" : "UI20009");
        _Refresh();
    }

    /// <summary>
    /// The world mine whose owner the team challenges: the owner's heroes are the enemy team.
    /// </summary>
    public void SetWorldMineEnemyTeam(MineWorld mineWorld)
    {
        Singleton<BattleInfo>.Instance.PVPOpponentTeam.Clear();
        Singleton<BattleInfo>.Instance.PVPOpponentTeam.AddRange(mineWorld.m_Heros);
    }

    private HeroGroup _Group()
    {
        return Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList[m_iGroupID];
    }

    private int _SlotOf(int heroID)
    {
        foreach (KeyValuePair<int, GroupInfo> pair in _Group().m_Group)
        {
            if (pair.Value.m_iID == heroID)
            {
                return pair.Key;
            }
        }
        return -1;
    }

    /// <summary>
    /// A hero whose power passes the level's HeroPower limit may not join or fight; the player is told.
    /// </summary>
    private bool _IsLimited(Hero hero)
    {
        int power;
        if (!m_Limits.TryGetValue(Game.LevelLimitType.HeroPower, out power) || power <= 0 || hero.Power <= power)
        {
            return false;
        }
        Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UITeamPowerLimit").Replace("%hero", Localization.Get(CommonData.Instance.mHeroTable.GetValue<string>(hero.m_iHeroID, "HeroNameID"))));
        return true;
    }

    /// <summary>
    /// Puts the hero in the first free slot, or takes it out of the team.
    /// </summary>
    private void _Toggle(Hero hero)
    {
        int slot = _SlotOf(hero.m_iHeroID);
        if (slot >= 0)
        {
            _Group().m_Group.Remove(slot);
        }
        else if (_IsLimited(hero))
        {
            return;
        }
        else if (Singleton<MainPlayer>.Instance.GetTeamCount(m_iGroupID) < HeroGroup.GROUP_SIZE)
        {
            for (int i = 0; i < HeroGroup.GROUP_SIZE; i++)
            {
                GroupInfo info;
                if (!_Group().m_Group.TryGetValue(i, out info) || info.m_iID == 0)
                {
                    _Group().m_Group[i] = new GroupInfo(hero.m_iHeroID);
                    break;
                }
            }
        }
        _Refresh();
    }

    private void _Refresh()
    {
        _Clear(TeamGrid);
        _Clear(HeroGrid);
        int power = 0;
        for (int i = 0, max = Singleton<MainPlayer>.Instance.GetTeamCount(m_iGroupID); i < max; i++)
        {
            Hero hero = Singleton<MainPlayer>.Instance.GetTeamMember(m_iGroupID, i);
            if (hero != null)
            {
                _AddIcon(TeamGrid, hero, UIHeroIcon.Type.eNormal);
                power += hero.Power + hero.GetOtherAddPower();
            }
        }
        foreach (Hero hero in Singleton<MainPlayer>.Instance.Heros.GetHeroLists())
        {
            _AddIcon(HeroGrid, hero, _SlotOf(hero.m_iHeroID) >= 0 ? UIHeroIcon.Type.eSelect : UIHeroIcon.Type.eNormal);
        }
        TeamGrid.Reposition();
        HeroGrid.Reposition();
        PowerLabel.text = m_iLevelPower > 0 ? power + "/" + m_iLevelPower : power.ToString();
    }

    private void _Clear(UIGrid grid)
    {
        for (int i = grid.transform.childCount - 1; i >= 0; i--)
        {
            GameObject child = grid.transform.GetChild(i).gameObject;
            child.transform.parent = null;
            Destroy(child);
        }
    }

    private void _AddIcon(UIGrid grid, Hero hero, UIHeroIcon.Type type)
    {
        GameObject go = NGUITools.AddChild(grid.gameObject, Resources.Load("UILocal/Common/HeroIcon") as GameObject);
        go.name = "Hero" + hero.m_iHeroID;
        go.GetComponent<UIHeroIcon>().Init(hero, delegate() { _Toggle(hero); }, type);
    }

    /// <summary>
    /// An empty team, or a saved one with a hero over the power limit, may not go; otherwise the
    /// window closes and onConfirm runs, the lobby music fading first when the team goes to fight.
    /// </summary>
    private void _OnConfirm()
    {
        if (Singleton<MainPlayer>.Instance.GetTeamCount(m_iGroupID) == 0)
        {
            Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20012"));
            return;
        }
        for (int i = 0, max = Singleton<MainPlayer>.Instance.GetTeamCount(m_iGroupID); i < max; i++)
        {
            Hero hero = Singleton<MainPlayer>.Instance.GetTeamMember(m_iGroupID, i);
            if (hero != null && _IsLimited(hero))
            {
                return;
            }
        }
        if (m_eType != UIType.SetGroup && isShowFightWindow && m_bFadeOutBGM)
        {
            Singleton<GameSoundManager>.Instance.FadeMusic(1f);
        }
        OnClose();
        if (m_fnConfirm != null)
        {
            m_fnConfirm();
        }
    }
}
