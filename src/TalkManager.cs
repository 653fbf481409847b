using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// World and guild chat (MainPlayer.TalkInformation): the lines received, the list shown and the
/// new-line hints.
/// </summary>
public class TalkManager
{
    public List<TalkData> TalkList = new List<TalkData>();
    public List<TalkData> GuildTalkList = new List<TalkData>();
    public List<TalkData> TempTalkList = new List<TalkData>();
    public bool isNowGuildTalk;
    public bool WorldTalkHint;
    public bool GuildTalkHint;

    /// <summary>
    /// The guild lines are read now: their read time is kept (IDReadTalkTime, in Unix seconds).
    /// </summary>
    public void SetGuildRecord()
    {
        isNowGuildTalk = true;
        GuildTalkHint = false;
        PlayerPrefs.SetString("IDReadTalkTime" + Singleton<Main>.Instance.PlayerUniqueLabel, Convert.ToString(GLib.GUtTime.DataTimeToUnixTime(DateTime.Now)));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The world lines are read now: their read time is kept (IDReadTalkTime2, in Unix seconds).
    /// </summary>
    public void SetWorldRecord()
    {
        isNowGuildTalk = false;
        WorldTalkHint = false;
        PlayerPrefs.SetString("IDReadTalkTime2" + Singleton<Main>.Instance.PlayerUniqueLabel, Convert.ToString(GLib.GUtTime.DataTimeToUnixTime(DateTime.Now)));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Sorts the lines oldest first.
    /// </summary>
    public void SortTalk(List<TalkData> list)
    {
        list.Sort((x, y) => x.TalkTime.CompareTo(y.TalkTime));
    }

    /// <summary>
    /// Asks the server for the world or guild lines, then shows them.
    /// </summary>
    public void GetTalk(GameObject talkBtn, bool isLobbyOpen, bool isGuildTalk)
    {
        // The reply: list[0] holds State, list[1] the lines; the guild's adds list[2], its fields.
        CUIWebService.RequestWithConnectUI(isGuildTalk ? "guild/getguildtalk" : "player/gettalk", "{}", true, true, (WebService.CWebServiceResult result) =>
        {
            List<object> list = result.jsonValue.GetList();
            string state = Convert.ToString((list[0] as Dictionary<string, object>)["State"]);
            if (state == "Not Join")
            {
                Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
                return;
            }
            if (state != "OK")
            {
                return;
            }
            // TalkData looks up the members' states only while the guild lines are current.
            isNowGuildTalk = isGuildTalk;
            List<TalkData> talks = isGuildTalk ? GuildTalkList : TalkList;
            talks.Clear();
            foreach (object line in list[1] as List<object>)
            {
                talks.Add(new TalkData(line as Dictionary<string, object>, TalkType.Talk));
            }
            if (isGuildTalk)
            {
                Singleton<MainPlayer>.Instance.GuildInformation.ChangeInfo(list[2] as Dictionary<string, object>);
            }
            TooFastClickTop(talkBtn, isLobbyOpen, isGuildTalk);
        });
    }

    /// <summary>
    /// Shows the lines already received, without asking the server again.
    /// </summary>
    public void TooFastClickTop(GameObject talkBtn, bool isLobbyOpen, bool isGuildTalk)
    {
        TempTalkList = new List<TalkData>(isGuildTalk ? GuildTalkList : TalkList);
        SortTalk(TempTalkList);
        // A line sent (UIGuildTalk.UseTalking) reads both read times: a channel never read reads as 0.
        foreach (string key in new[] { "IDReadTalkTime", "IDReadTalkTime2" })
        {
            if (!PlayerPrefs.HasKey(key + Singleton<Main>.Instance.PlayerUniqueLabel))
            {
                PlayerPrefs.SetString(key + Singleton<Main>.Instance.PlayerUniqueLabel, "0");
            }
        }
        if (isGuildTalk)
        {
            SetGuildRecord();
        }
        else
        {
            SetWorldRecord();
        }
        if (isLobbyOpen)
        {
            Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Guild/UITalk");
        }
        else
        {
            UIGuildTalk ui = UnityEngine.Object.FindObjectOfType<UIGuildTalk>();
            if (ui != null)
            {
                ui.Create_TalkList();
            }
        }
    }

    /// <summary>
    /// Asks the server for the world lines, which are kept (the lobby's marquee scrolls them), and
    /// whether new world and guild lines came; sets the hints, then calls onLoaded.
    /// </summary>
    public void CheckTalkHint(Action onLoaded)
    {
        CUIWebService.RequestWithConnectUI("player/gettalk", "{}", false, false, (WebService.CWebServiceResult result) =>
        {
            List<object> list = result.jsonValue.GetList();
            if (Convert.ToString((list[0] as Dictionary<string, object>)["State"]) == "OK")
            {
                TalkList.Clear();
                foreach (object line in list[1] as List<object>)
                {
                    TalkList.Add(new TalkData(line as Dictionary<string, object>, TalkType.Talk));
                }
                WorldTalkHint = _HasNewLine(TalkList, "IDReadTalkTime2");
                Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eWorldTalk);
                Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eTalk);
            }
            _CheckGuildTalkHint(onLoaded);
        });
    }

    /// <summary>
    /// Asks the server whether new guild lines came (none outside a guild), sets the hint, then
    /// calls onLoaded.
    /// </summary>
    private void _CheckGuildTalkHint(Action onLoaded)
    {
        if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildid == 0)
        {
            GuildTalkHint = false;
            if (onLoaded != null)
            {
                onLoaded();
            }
            return;
        }
        CUIWebService.RequestWithConnectUI("guild/getguildtalk", "{}", false, false, (WebService.CWebServiceResult result) =>
        {
            List<object> list = result.jsonValue.GetList();
            if (Convert.ToString((list[0] as Dictionary<string, object>)["State"]) == "OK")
            {
                List<TalkData> talks = new List<TalkData>();
                foreach (object line in list[1] as List<object>)
                {
                    talks.Add(new TalkData(line as Dictionary<string, object>, TalkType.Talk));
                }
                GuildTalkHint = _HasNewLine(talks, "IDReadTalkTime");
                Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildTalk);
                Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eTalk);
            }
            if (onLoaded != null)
            {
                onLoaded();
            }
        });
    }

    /// <summary>
    /// Whether a line of another player was sent after the lines were last read (the time kept
    /// under readKey).
    /// </summary>
    private bool _HasNewLine(List<TalkData> talks, string readKey)
    {
        string read = PlayerPrefs.GetString(readKey + Singleton<Main>.Instance.PlayerUniqueLabel);
        DateTime readTime = GLib.GUtTime.UnixTimeToDateTime(read == string.Empty ? 0 : Convert.ToInt64(read)).Add(Singleton<Main>.Instance.ServerNowDiff());
        return talks.Exists(talk => talk.AccountID != Singleton<MainPlayer>.Instance.AccountID && talk.TalkTime > readTime);
    }
}
