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

    public void SetGuildRecord()
    {
        isNowGuildTalk = true;
    }

    public void SetWorldRecord()
    {
        isNowGuildTalk = false;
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
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Shows the lines already received, without asking the server again.
    /// </summary>
    public void TooFastClickTop(GameObject talkBtn, bool isLobbyOpen, bool isGuildTalk)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Asks the server whether new lines came, sets the hints, then calls onLoaded.
    /// </summary>
    public void CheckTalkHint(Action onLoaded)
    {
        throw new System.NotImplementedException();
    }
}
