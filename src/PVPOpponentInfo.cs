using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Window with a PVP opponent's details: icon, ranks, wins, guild, team and power. Opened from the
/// opponent list or, with the revenge button, from the fight log.
/// </summary>
public class PVPOpponentInfo : CUIWindow
{
    public int oppID;
    public string logtime = string.Empty;
    public DateTime CDTime;
    public Action<Action> resetCDtime;
    public Action<Action> resetCount;

    public HeadIcon Icon;
    public UILabel Namelb;
    public UILabel Ranklb;
    public UILabel PVPRanklb;
    public UILabel WinCountlb;
    public UILabel Guildlb;
    public UILabel Powerlb;
    public List<UIHeroIcon> TeamIcons = new List<UIHeroIcon>();
    public UIButton CloseBtn;
    public UIButton RevengeBtn;

    /// <summary>
    /// Shows the opponent; team holds up to three heroes, null for an empty place. Only a card
    /// opened from the fight log offers the revenge fight.
    /// </summary>
    public void Init(string iconName, string rank, string name, string pvpRank, string winCount, string guildName,
        List<Hero> team, int power, bool fromLog)
    {
        Icon.Init(iconName);
        Namelb.text = name;
        Ranklb.text = rank;
        PVPRanklb.text = pvpRank;
        WinCountlb.text = winCount;
        Guildlb.text = guildName;
        Powerlb.text = power.ToString();
        for (int i = 0; i < TeamIcons.Count; ++i)
        {
            if (i < team.Count && team[i] != null)
            {
                TeamIcons[i].gameObject.SetActiveSafe(true);
                TeamIcons[i].Init(team[i], null, UIHeroIcon.Type.eNormal);
            }
            else
            {
                TeamIcons[i].gameObject.SetActiveSafe(false);
            }
        }
        RevengeBtn.gameObject.SetActiveSafe(fromLog);
    }

    public override void Initialize()
    {
        CloseBtn.onClick.Add(new EventDelegate(OnClose));
        RevengeBtn.onClick.Add(new EventDelegate(OnRevenge));
    }

    /// <summary>
    /// The revenge fight, as the arena's own challenge: with no attempts left it offers to buy
    /// some, during the cooldown a cooldown reset, else the arena team (group 2) enters the fight
    /// against this opponent, the log's time telling the server which loss is avenged.
    /// </summary>
    private void OnRevenge()
    {
        if (int.Parse(CommonData.Instance.GetSetting("PVPCount")) - Singleton<MainPlayer>.Instance.PVPCount <= 0)
        {
            if (resetCount != null)
                resetCount(null);
        }
        else if (CDTime > DateTime.Now)
        {
            if (resetCDtime != null)
                resetCDtime(null);
        }
        else
        {
            Singleton<BattleInfo>.Instance.OpponentID = oppID;
            Singleton<BattleInfo>.Instance.RevengeTime = logtime;
            Singleton<BattleInfo>.Instance.PVPOpponentTeam.Clear();
            GameObject go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UITeam", true, true, false, false);
            if (go == null)
                return;
            UITeam team = go.GetComponent<UITeam>();
            team.levelID = 90013;
            team.Init(2, 0, () => Singleton<BattleInfo>.Instance.EnterPVP(), UITeam.UIType.Arena, null);
        }
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/PVP/PVPOpponentInfo";
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
}
