using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ARAM mode choice window (story, rank, guild), filled from the server's arena/allAramInit
/// answer, or with null when the ranked modes are not open yet.
/// </summary>
public class UIAramChoice : CUIWindow
{
    public UIButton StoryBtn;
    public UIButton RankBtn;
    public UIButton GuildBtn;
    public UIButton CloseBtn;
    public UILabel Ranklb;
    public UILabel Scorelb;
    public UILabel GuildScorelb;
    public GameObject RankLock;

    private Dictionary<string, object> m_Dict;

    public override string GetPath()
    {
        return "UILocal/Prefabs/PVP/UIAramChoice";
    }

    public override void Initialize()
    {
        StoryBtn.onClick.Add(new EventDelegate(() => Singleton<CUIManager>.Instance.ShowWindowByType(UIWindowType.Aram)));
        RankBtn.onClick.Add(new EventDelegate(() => OnRanked(UIWindowType.AramRank, "AramRank")));
        GuildBtn.onClick.Add(new EventDelegate(() => OnRanked(UIWindowType.AramGuild, "AramGuild")));
        CloseBtn.onClick.Add(new EventDelegate(OnClose));
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    /// <summary>
    /// Shows the ranked mode's rank and score and the guild mode's score; null locks both.
    /// </summary>
    public void SettingUI(Dictionary<string, object> dict)
    {
        m_Dict = dict;
        RankLock.SetActiveSafe(dict == null);
        Dictionary<string, object> aram = dict != null ? dict["Aram"] as Dictionary<string, object> : null;
        Dictionary<string, object> guild = dict != null ? dict["Guild"] as Dictionary<string, object> : null;
        Ranklb.text = aram != null && aram.ContainsKey("Rank") ? (System.Convert.ToInt32(aram["Rank"]) != 0 ? System.Convert.ToString(aram["Rank"]) : Localization.Get("UI20255")) : string.Empty;
        Scorelb.text = aram != null && aram.ContainsKey("Score") ? System.Convert.ToString(aram["Score"]) : string.Empty;
        GuildScorelb.text = guild != null && guild.ContainsKey("Score") ? System.Convert.ToString(guild["Score"]) : string.Empty;
    }

    /// <summary>
    /// A ranked mode: locked without the server's answer, else the heroes' ARAM state is loaded
    /// (arena/getAram) before the mode's window.
    /// </summary>
    private void OnRanked(UIWindowType type, string systemLabel)
    {
        if (m_Dict == null)
        {
            Singleton<CUIManager>.Instance.ShowSystemLock(systemLabel);
            return;
        }
        Singleton<MainPlayer>.Instance.aramManger.LoginAramInfo(() => Singleton<CUIManager>.Instance.ShowWindowByType(type));
    }
}
