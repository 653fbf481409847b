/*
 * Keeps the client-side copy of the player's guild: its info, member list, chat messages, guild
 * instance progress and per-level hint flags. LoadGuild, GetGuildTalkList and GetGuildInstanceList
 * call web endpoints and fill these fields in their response callbacks, and the Find* lookups then
 * read the member list. Many writes go through Singleton<MainPlayer>.Instance.GuildInformation
 * rather than this, so they land on whichever object that property holds. When the player is out
 * of a guild, NotInGuild and its variants reset the guild state, the stored talk read time and the
 * hint badges. They then show a message whose confirm can close the open windows one after
 * another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildManager
{
    /// <summary>
    /// Guild record filled in by ChangeInfo and replaced in LoadGuild. The leave handlers reset the
    /// copy held by MainPlayer's GuildInformation, not this field directly.
    /// </summary>
    public Guild GuildInfor = new Guild();
    public bool GuildInstaceState = false;

    /// <summary>
    /// Filled by LoadGuild. Every member lookup below scans it linearly by account ID, so results
    /// mean something only after a load.
    /// </summary>
    public List<GuildMember> GuildMemberList = new List<GuildMember>();
    public List<GuildIconUse> GuildIconList = new List<GuildIconUse>();
    /// <summary>
    /// Cleared and rebuilt on each successful guild/getguildtalk response.
    /// </summary>
    public List<GuildTalk> GuildTalkList = new List<GuildTalk>();

    public int OldGuildPoint = 0;

    public List<object> GuildInstanceItem = new List<object>();

    /// <summary>
    /// Maps level ID strings to count strings. SetGuildInstaneceList merges into it and
    /// GetGuildInstanceList replaces it.
    /// </summary>
    public Dictionary<string, object> GuildInstancelist = new Dictionary<string, object>();

    /// <summary>
    /// Maps instance ID strings to point strings. CheckHint treats a level as available only when
    /// its ID is a key here.
    /// </summary>
    public Dictionary<string, object> GuildInstanceschedule = new Dictionary<string, object>();

    /// <summary>
    /// Maps guild level ID to a hint flag. ClearHint resets the flags to 0, and CheckHint returns
    /// false for a level whose flag is 1.
    /// </summary>
    public Dictionary<int, int> GuildInstanceHint = new Dictionary<int, int>();

    /// <summary>
    /// When true, GetGuildTalkList opens the chat from the cached GuildTalkList without sending a
    /// request.
    /// </summary>
    public bool TalkFast = false;

    /// <summary>
    /// Set when LoadGuild's response arrives. Until then FindMemberName returns "Not Found" and
    /// FindMemberLevel returns 0.
    /// </summary>
    public bool hasDownload = false;

    /// <summary>
    /// Cleared when chat is fetched or the guild is left, each time followed by a refresh of the
    /// eGuildTalk hint.
    /// </summary>
    public bool GuildTalkHint = false;
    public bool GuildTalkOpen = false;
    public bool Checkbeg = false;

    /// <summary>
    /// Chat window component captured when the chat opens in lobby mode. Later non-lobby calls
    /// refresh it instead of opening a new window.
    /// </summary>
    private UIGuildTalk ui;


    /// <summary>
    /// Sets the flag of every guild level whose Version is nonzero to 0, adding any missing
    /// entries, then stores the whole dictionary as JSON. Entries for levels with Version 0 are
    /// left untouched.
    /// </summary>
    public void ClearHint()
    {
        IEnumerator enumerator = CommonData.Instance.mGuildLevelTable.GetIDList().GetEnumerator();
        while (enumerator.MoveNext())
        {
            var current = (int)enumerator.Current;
            int num = CommonData.Instance.mGuildLevelTable.GetValue<int>(current, "Version", 0);
            if (num == 0)
            {
                continue;
            }
            if (GuildInstanceHint.ContainsKey(current))
            {
                GuildInstanceHint[current] = 0;
            }
            else
            {
                GuildInstanceHint.Add(current, 0);
            }
        }
        // The key includes PlayerUniqueLabel, so each account on the device keeps its own flags.
        // PlayerPrefs.Save writes them out immediately.
        PlayerPrefs.SetString("GuildGiftHint" + Singleton<Main>.Instance.PlayerUniqueLabel, MiniJSON.Json.Serialize(GuildInstanceHint));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns true only when the level has a nonzero Version, appears in GuildInstanceschedule, is
    /// not flagged 1, and drops an item of type 8 that the player rates as better than what they
    /// have.
    /// </summary>
    public bool CheckHint(int levelID)
    {
        bool result;
        // Version 0 excludes the level. For any other level, ClearHint has created a
        // GuildInstanceHint entry, which the flag check below indexes directly.
        int num = CommonData.Instance.mGuildLevelTable.GetValue<int>(levelID, "Version", 0);
        if (num == 0)
        {
            result = false;
        }
        else if (!GuildInstanceschedule.ContainsKey(Convert.ToString(levelID)))
        {
            result = false;
        }
        else if (GuildInstanceHint[levelID] == 1)
        {
            result = false;
        }
        else
        {
            var strValue1 = "0";
            var strValue2 = "0";
            var item = strValue1 + "0" + strValue2;
            // Each treasure row for this level is checked in turn, and the first upgrade found
            // returns true at once.
            for (int i = 0, count = CommonData.Instance.mTreasureListTable.GetIDCount(levelID); i < count; i++)
            {
                strValue1 = CommonData.Instance.mTreasureListTable.GetValue<string>(levelID, i, "Drop_ItemID");
                int chestID = Convert.ToInt32(strValue1);
                int num3 = CommonData.Instance.mItemTable.GetValue<int>(chestID, "Item_Type");
                // Only drops whose item has Item_Type 8 are compared; other rows are skipped.
                if (num3 == 8)
                {
                    strValue2 = CommonData.Instance.mTreasureListTable.GetValue<string>(levelID, i, "DropMaxQuality");
                    // The item key joins the drop ID, a literal "0" and the max quality. For
                    // example, drop "3001" with quality "5" gives "300105".
                    item = strValue1 + "0" + strValue2;
                    if (Singleton<MainPlayer>.Instance.isItemBatterThenHave(new Item(item, 1))) { return true; }
                }
            }
            result = false;
        }

        return result;
    }

    public void LoadGuild(Action onLoaded)
    {
        // Passes the LS2006 localized text as the connecting message.
        LoadGuild(Localization.Get("LS2006"), onLoaded);
    }

    public void LoadGuild(string connecttext, Action onLoaded)
    {
        // The response list starts with a state entry. On OK it is followed by the guild and its
        // member list; otherwise by join and week timing values.
        CUIWebService.RequestWithConnectUI("guild/loadguild", "{}", true, connecttext, true, delegate (WebService.CWebServiceResult result)
        {
           
                // The member and icon lists are replaced before the state is checked, so a non-OK
                // reply leaves them empty.
                GuildInfor = Singleton<MainPlayer>.Instance.GuildInformation.CreateGuild();
                GuildMemberList = new List<GuildMember>();
                GuildIconList = new List<GuildIconUse>();
                var list = result.jsonValue.GetList();
                var dictionary = list[0] as Dictionary<string, object>;
                var s = Convert.ToString(dictionary["State"]);
                if (s == "OK")
                {
                    var dictionary2 = list[1] as Dictionary<string, object>;
                    // Guild data goes to MainPlayer's GuildInformation, while members go to this
                    // object's list.
                    Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor = new Guild(dictionary2);
                    var list2 = list[2] as List<object>;
                    for (int i = 0; i < list2.Count; i++)
                    {
                        var dictionary3 = list2[i] as Dictionary<string, object>;
                        var guildMember = new GuildMember(dictionary3);
                        GuildMemberList.Add(guildMember);
                    }
                }
                else
                {
                    var dictionary4 = list[1] as Dictionary<string, object>;
                    // Positional order is OldJoinTime, JoinTime, WeekTime, WeekCount. NotInGuild
                    // passes its exit settings in the same order.
                    var guild = new Guild(Convert.ToInt32(dictionary4["OldJoinTime"]), Convert.ToInt32(dictionary4["JoinTime"]), Convert.ToInt32(dictionary4["WeekTime"]), Convert.ToInt32(dictionary4["WeekCount"]));
                    Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor = guild;
                }
                // Must be set before the mercenary loop, because FindMemberName and
                // FindMemberLevel return placeholders while it is false.
                hasDownload = true;
                // Mercenaries loaded earlier only now get names and levels. If mercenaries have
                // not loaded yet, this loop is skipped.
                if (Singleton<MainPlayer>.Instance.Mercenarys.hasDownload)
                {
                    for (int j = 0; j < Singleton<MainPlayer>.Instance.Mercenarys.GuildMercenaryList.Count; j++)
                    {
                        Singleton<MainPlayer>.Instance.Mercenarys.GuildMercenaryList[j].m_Name = FindMemberName(Singleton<MainPlayer>.Instance.Mercenarys.GuildMercenaryList[j].m_iAccountID);
                        Singleton<MainPlayer>.Instance.Mercenarys.GuildMercenaryList[j].m_Level = FindMemberLevel(Singleton<MainPlayer>.Instance.Mercenarys.GuildMercenaryList[j].m_iAccountID);
                    }
                }
               
                // Runs after all state is updated, so the callback can read the new member list.
                if(onLoaded != null)
                {
                    onLoaded.Invoke();
                }
        });
    }

    public Guild CreateGuild()
    {
        var guild = new Guild();
        // Only guildcount is set, from the GuildExitTime setting; the other fields keep whatever
        // Guild() gives them.
        guild.guildcount = Convert.ToInt32(CommonData.Instance.GetSetting("GuildExitTime"));
        return guild;
    }

    public void GetGuildTalkList(GameObject talkBtn, bool isLobbyOpen)
    {
        var tableID = Singleton<MainPlayer>.Instance.IcontoInt();
        var heroid = CommonData.Instance.mHeroTable.GetValue<int>(tableID, "HeroDataMainID", 0);
        var hero = Singleton<MainPlayer>.Instance.GetHeroByID(heroid);
        var mywing = hero.m_iNowWing;
        // The cached list is reused as is, with no refresh of guild info.
        if (TalkFast)
        {
            OpenGuildTalk(talkBtn, isLobbyOpen);
        }
        else
        {
            // On OK, the hint is cleared, the talk list is rebuilt, guild info is refreshed from
            // list[2], and the chat opens. On "Not Join", the player is treated as out of the
            // guild. Any other state does nothing.
            CUIWebService.RequestWithConnectUI("guild/getguildtalk", "{}", true, true, delegate (WebService.CWebServiceResult result)
            {
                var list = result.jsonValue.GetList();
                var dictionary = list[0] as Dictionary<string, object>;
                var s = Convert.ToString(dictionary["State"]);
                if (s == "OK")
                {
                    GuildTalkHint = false;
                    Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildTalk);
                    GuildTalkList.Clear();
                    var list2 = list[1] as List<object>;
                    for (int i = 0; i < list2.Count; i++)
                    {
                        var dictionary3 = list2[i] as Dictionary<string, object>;
                        var guildTalk = new GuildTalk(dictionary3);
                        GuildTalkList.Add(guildTalk);
                    }

                    SortTalk();
                    var dictionary4 = list[2] as Dictionary<string, object>;
                    // Refreshes this object's GuildInfor from the third response entry before the
                    // window is shown.
                    ChangeInfo(dictionary4);
                    OpenGuildTalk(talkBtn, isLobbyOpen);
                }
                else if (s == "Not Join")
                {
                    NotInGuild();
                }
            });
        }
    }

    /// <summary>
    /// Copies guild settings from a response dictionary into GuildInfor. Every key read must be
    /// present; otherwise the indexer throws KeyNotFoundException partway, leaving GuildInfor
    /// partly updated.
    /// </summary>
    public void ChangeInfo(Dictionary<string, object> dict)
    {
        this.GuildInfor.guildid = Convert.ToInt32(dict["GuildID"]);
        this.GuildInfor.creater = Convert.ToInt32(dict["Creater"]);
        this.GuildInfor.level = Convert.ToInt32(dict["LimitLv"]);
        this.GuildInfor.whocanjoin = Convert.ToInt32(dict["WhoCanJoin"]);
        this.GuildInfor.cutline = Convert.ToInt32(dict["CutLine"]);
        this.GuildInfor.stamina = Convert.ToInt32(dict["Stamina"]);
        this.GuildInfor.membercount = Convert.ToInt32(dict["MemberCount"]);
        this.GuildInfor.giftday = Convert.ToInt32(dict["GiftDay"]);
        this.GuildInfor.giftcount = Convert.ToInt32(dict["GiftCount"]);

        var b = Convert.ToString(dict["Post"]);
        b = CommonData.Instance.CheckBanText(b);
        this.GuildInfor.guildname = Convert.ToString(dict["GuildName"]);
        this.GuildInfor.guildrank = Convert.ToString(dict["Rank"]);
        this.GuildInfor.guildicon = Convert.ToString(dict["Pic"]);
        this.GuildInfor.postguild = Convert.ToInt32(dict["PostGuild"]);
    }

    public void SortTalk()
    {
    }

    /// <summary>
    /// In lobby mode, opens the chat window under talkBtn and slides it in. Otherwise it only
    /// refreshes the window kept from an earlier lobby-mode call.
    /// </summary>
    private void OpenGuildTalk(GameObject talkBtn, bool isLobbyOpen)
    {
        if (isLobbyOpen)
        {
            var uiguildTalk = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Guild/UITalk");
            GameObjectExtensions.SetActiveSafe(talkBtn.gameObject, true);
            if (uiguildTalk != null)
            {
                // The window becomes a child of the button's transform, so its tween positions are
                // relative to the button.
                uiguildTalk.transform.parent = talkBtn.transform;
                Singleton<MainPlayer>.Instance.TalkInformation.SetGuildRecord();
                var tweenposition = uiguildTalk.GetComponent<TweenPosition>();
                if (tweenposition == null)
                {
                    tweenposition = uiguildTalk.AddComponent<TweenPosition>();
                }
                // The tween is disabled while from, to and duration are set, then enabled again.
                // It moves the window on x from -510 to 580 over 0.3 seconds.
                tweenposition.enabled = false;
                tweenposition.from = new Vector3(-510f, 0, 0);
                tweenposition.to = new Vector3(580f, 0, 0);
                tweenposition.duration = 0.3f;
                tweenposition.enabled = true;
                var createguildui = uiguildTalk.GetComponent<UIGuildTalk>();
                GuildTalkOpen = true;
                ui = createguildui;
            }
        }
        else
        {
            // ui is set only by an earlier lobby-mode call; without one, non-lobby calls do
            // nothing.
            if (ui != null)
            {
                ui.Create_TalkList();
            }
        }
    }

    public void CheckTalkHint(Action onLoaded = null)
    {
        // Passes straight to MainPlayer's TalkInformation with the same optional callback.
        Singleton<MainPlayer>.Instance.TalkInformation.CheckTalkHint(onLoaded);
    }

    /// <summary>
    /// True when the player's own member entry has a state below 2, such as 0 or 1. False for state
    /// 2 or higher, and when the player is not in the list.
    /// </summary>
    public bool CheckMyState()
    {
        for (int i = 0; i < GuildMemberList.Count; i++)
        {
            if (GuildMemberList[i].account == Singleton<MainPlayer>.Instance.AccountID)
            {
                if (GuildMemberList[i].state < 2)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the player's own state, or 2 when the player is not in the list, the same fallback
    /// FindmemberState uses.
    /// </summary>
    public int FindState()
    {
        for (int i = 0; i < GuildMemberList.Count; i++)
        {
            if (GuildMemberList[i].account == Singleton<MainPlayer>.Instance.AccountID)
            {
                return GuildMemberList[i].state;
            }
        }
        return 2;
    }

    /// <summary>
    /// The player's own icon comes from MainPlayer, so it is current even before members load. An
    /// account not in the list gets the fixed string "10101".
    /// </summary>
    public string FindmemberIcon(int accountID)
    {
        if (accountID == Singleton<MainPlayer>.Instance.AccountID)
        {
            return Singleton<MainPlayer>.Instance.IconHero;
        }
        for (int i = 0; i < GuildMemberList.Count; i++)
        {
            if (GuildMemberList[i].account == accountID)
            {
                return GuildMemberList[i].icon;
            }
        }
        return "10101";
        //找不到壓表情
    }

    /// <summary>
    /// Unlike FindMemberLevel, this answers for the player's own account from MainPlayer and does
    /// not check hasDownload.
    /// </summary>
    public int FindmemberLevel(int accountID)
    {
        if (accountID == Singleton<MainPlayer>.Instance.AccountID)
        {
            return Singleton<MainPlayer>.Instance.Level;
        }
        for (int i = 0; i < GuildMemberList.Count; i++)
        {
            if (GuildMemberList[i].account == accountID)
            {
                return GuildMemberList[i].level;
            }
        }
        return 0;
    }

    /// <summary>
    /// State of any listed account, or 2 when the account is not found.
    /// </summary>
    public int FindmemberState(int accountID)
    {
        for (int i = 0; i < GuildMemberList.Count; i++)
        {
            if (GuildMemberList[i].account == accountID)
            {
                return GuildMemberList[i].state;
            }
        }
        return 2;
    }

    /// <summary>
    /// Returns the first member whose state is 0, or null if none has it, so callers must handle
    /// null.
    /// </summary>
    public GuildMember FindGuilder()
    {
        for (int i = 0; i < GuildMemberList.Count; i++)
        {
            if (GuildMemberList[i].state == 0)
            {
                return GuildMemberList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Player's own active value, or 0 when the player is not in the list.
    /// </summary>
    public int FindMyActive()
    {
        for (int i = 0; i < GuildMemberList.Count; i++)
        {
            if (GuildMemberList[i].account == Singleton<MainPlayer>.Instance.AccountID)
            {
                return GuildMemberList[i].active;
            }
        }
        return 0;
    }

    /// <summary>
    /// Sets the player's state to _mystate and the member's state to targetstate in one pass. If
    /// member is the player's own account, both checks match the same entry, and targetstate wins
    /// because it is assigned second.
    /// </summary>
    public void ChangePower(int member, int _mystate, int targetstate)
    {
        for (int i = 0; i < GuildMemberList.Count; i++)
        {
            if (GuildMemberList[i].account == Singleton<MainPlayer>.Instance.AccountID)
            {
                GuildMemberList[i].state = _mystate;
            }
            if (GuildMemberList[i].account == member)
            {
                GuildMemberList[i].state = targetstate;
            }
        }
    }

    public int CheckPreLevel(int level)
    {
        // Reads the PreOpenLevel column for the given level, passing 0 as the fallback argument.
        return CommonData.Instance.mGuildLevelTable.GetValue<int>(level, "PreOpenLevel", 0);
    }
    string getAlertString(string tableName)
    {
        // Looks up CUIManager's lock message for the given table name.
        return Singleton<CUIManager>.Instance.GetSystemLockMessage(tableName);
    }

    /// <summary>
    /// Keeps the existing Guild object but records the old ID, zeroes the ID, and sets the name to
    /// the UI20722 text. It then clears members, mercenaries and instance data, refreshes the
    /// hints, and shows a message whose confirm closes every window.
    /// </summary>
    public void DeleteGuild()
    {
        // OldGuildID must be copied before guildid is zeroed on the next line.
        Singleton<MainPlayer>.Instance.OldGuildID = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildid;
        Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildid = 0;
        Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildname = Localization.Get("UI20722");
        // BeggingTime is stamped in UTC at the moment of leaving.
        Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.BeggingTime = System.DateTime.UtcNow;
        Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList = new List<GuildMember>();
        Singleton<MainPlayer>.Instance.Mercenarys.ClearMercenary();
        PlayerPrefs.SetString("ID_Read_Talk_Time" + Singleton<Main>.Instance.PlayerUniqueLabel, "0");
        PlayerPrefs.Save();
        Singleton<MainPlayer>.Instance.GuildInformation.GuildTalkHint = false;
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildTalk);
        Singleton<MainPlayer>.Instance.GuildInformation.GuildInstancelist.Clear();
        Singleton<MainPlayer>.Instance.GuildInformation.GuildInstanceschedule.Clear();
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildInstance);
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuild);
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eExplore);
        // eSubBotContronl is refreshed only when a lobby exists and its ShowMenu2 is false.
        if (UILobby.Instance != null)
        {
            if (!UILobby.Instance.ShowMenu2)
            {
                Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eSubBotContronl);
            }
        }
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildBegging);
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildTalk);
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eTalk);
        GuildTalkHint = false;
        // Confirming the message runs CloseGuildUI, which closes the open windows one after
        // another.
        Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("UI20698"), string.Empty, Localization.Get("UI20694"), new EventDelegate(() => {
            CloseGuildUI();
        }));
    }

    /// <summary>
    /// Same reset as NotInGuild, except the message's confirm callback is empty, so the open
    /// windows stay up.
    /// </summary>
    public void NotInGuildNoCloseUI()
    {
        Singleton<MainPlayer>.Instance.OldGuildID = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildid;
        Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildid = 0;
        Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildname = Localization.Get("UI20722");
        Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.BeggingTime = System.DateTime.UtcNow;
        // guildcount and weekguild are read from the current Guild before it is replaced below.
        var tg = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildcount;
        var dt = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.weekguild;
        // The new Guild takes GuildExitBack and GuildExitJoin as its first two values, keeps
        // weekguild, and lowers the count by one; for example, guildcount 3 becomes 2.
        Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor = new Guild(Convert.ToInt32(CommonData.Instance.GetSetting("GuildExitBack")), Convert.ToInt32(CommonData.Instance.GetSetting("GuildExitJoin")), dt, tg-1);
        Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList = new List<GuildMember>();
        Singleton<MainPlayer>.Instance.Mercenarys.ClearMercenary();
        PlayerPrefs.SetString("ID_Read_Talk_Time" + Singleton<Main>.Instance.PlayerUniqueLabel, "0");
        PlayerPrefs.Save();
        Singleton<MainPlayer>.Instance.GuildInformation.GuildTalkHint = false;
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildTalk);
        Singleton<MainPlayer>.Instance.GuildInformation.GuildInstancelist.Clear();
        Singleton<MainPlayer>.Instance.GuildInformation.GuildInstanceschedule.Clear();
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuild);
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildInstance);
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eExplore);
        if (UILobby.Instance != null)
        {
            if (!UILobby.Instance.ShowMenu2)
            {
                Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eSubBotContronl);
            }
        }
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildBegging);
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildTalk);
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eTalk);
        GuildTalkHint = false;
        Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("UI20698"), string.Empty, Localization.Get("UI20694"), new EventDelegate(() => {
        }));
    }

    /// <summary>
    /// Called when the server reports "Not Join". It rebuilds GuildInfor from the exit settings and
    /// clears members, mercenaries, instance data and the talk read time. It then refreshes hints
    /// and closes the windows once the message is confirmed.
    /// </summary>
    public void NotInGuild()
    {
        Singleton<MainPlayer>.Instance.OldGuildID = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildid;
        Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildid = 0;
        Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildname = Localization.Get("UI20722");
        Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.BeggingTime = System.DateTime.UtcNow;
        var tg = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildcount;
        // As in NotInGuildNoCloseUI, tg and dt are captured before GuildInfor is swapped.
        var dt = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.weekguild;
        Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor = new Guild(Convert.ToInt32(CommonData.Instance.GetSetting("GuildExitBack")), Convert.ToInt32(CommonData.Instance.GetSetting("GuildExitJoin")), dt, tg - 1);
        Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList = new List<GuildMember>();
        Singleton<MainPlayer>.Instance.Mercenarys.ClearMercenary();
        // The talk read time is reset to "0" under the per-player key and saved immediately.
        PlayerPrefs.SetString("ID_Read_Talk_Time" + Singleton<Main>.Instance.PlayerUniqueLabel, "0");
        PlayerPrefs.Save();
        Singleton<MainPlayer>.Instance.GuildInformation.GuildTalkHint = false;
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildTalk);
        Singleton<MainPlayer>.Instance.GuildInformation.GuildInstancelist.Clear();
        Singleton<MainPlayer>.Instance.GuildInformation.GuildInstanceschedule.Clear();
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildInstance);
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuild);
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eExplore);
        if (UILobby.Instance != null)
        {
            if (!UILobby.Instance.ShowMenu2)
            {
                Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eSubBotContronl);
            }
        }
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildBegging);
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildTalk);
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eTalk);
        GuildTalkHint = false;
        Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("UI20698"), string.Empty, Localization.Get("UI20694"), new EventDelegate(() => {
            CloseGuildUI();
        }));
    }

    public void CloseGuildUI()
    {
        // Closes the top window and chains itself onto that window's destroy event, so the windows
        // close one by one until none remain.
        if (Singleton<CUIManager>.Instance.getWindowCount() != 0)
        {
            // The callback is registered before the close so that destroying this window triggers
            // the next call.
            Singleton<CUIManager>.Instance.LastWindow().onDestroy.Add(delegate ()
            {
                CloseGuildUI();
            });
            // The loading window is not closed here, but its callback is still registered, so the
            // chain resumes when that window is destroyed by other code.
            if (Singleton<CUIManager>.Instance.LastPath() != "UILocal/Prefabs/UILoading")
            {
                Singleton<CUIManager>.Instance.LastWindow().OnClose();
            }
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// Checks in this order: download flag, own account, member list, and finally the localized
    /// UI20858 text for an account not in the list.
    /// </summary>
    public string FindMemberName(int memberID)
    {
        if (hasDownload == false) { return "Not Found"; }
        if(memberID == Singleton<MainPlayer>.Instance.AccountID)
        {
            return Singleton<MainPlayer>.Instance.Username;
        }
        for(int i = 0; i < GuildMemberList.Count; i++)
        {
            if(memberID == GuildMemberList[i].account)
            {
                return GuildMemberList[i].name;
            }
        }
        return Localization.Get("UI20858");
    }

    /// <summary>
    /// Does not special-case the player's own account, so it finds the player's level only if the
    /// player is in GuildMemberList.
    /// </summary>
    public int FindMemberLevel(int memberID)
    {
        if(hasDownload == false) { return 0; }
        for (int i = 0; i < GuildMemberList.Count; i++)
        {
            if (memberID == GuildMemberList[i].account)
            {
                return GuildMemberList[i].level;
            }
        }
        return 0;
    }

    /// <summary>
    /// Merges into the existing dictionaries. Matching keys are overwritten and new keys added, and
    /// keys not in the input are kept. Values are stored as strings.
    /// </summary>
    /// <summary>
    /// The levels' hint flags start at 0 the first time the guild's instances are read.
    /// </summary>
    private void InitHint()
    {
        // Only an empty dictionary triggers ClearHint, so existing flags, including 1s, survive
        // later calls.
        if (GuildInstanceHint.Count == 0)
        {
            ClearHint();
        }
    }

    /// <summary>
    /// Merges server rows into MainPlayer's GuildInformation. playerinfo rows map LevelID to Count
    /// in GuildInstancelist, and instancelist rows map InstanceID to InstancePoint in
    /// GuildInstanceschedule.
    /// </summary>
    public void SetGuildInstaneceList(List<object> instancelist,List<object> playerinfo)
    {
        // Hint flags are set up first, so CheckHint can index them once the schedule holds levels.
        InitHint();
        for (int i = 0; i < playerinfo.Count; i++)
        {
            Dictionary<string, object> dictionary = playerinfo[i] as Dictionary<string, object>;
            // Keys are converted to strings, so an ID that arrives as a number or as a string
            // lands on the same key.
            if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInstancelist.ContainsKey(Convert.ToString(dictionary["LevelID"])))
            {
                Singleton<MainPlayer>.Instance.GuildInformation.GuildInstancelist[Convert.ToString(dictionary["LevelID"])] = Convert.ToString(dictionary["Count"]);
            }
            else
            {
                Singleton<MainPlayer>.Instance.GuildInformation.GuildInstancelist.Add(Convert.ToString(dictionary["LevelID"]),
                    Convert.ToString(dictionary["Count"]));
            }
        }
        for (int i = 0; i < instancelist.Count; i++)
        {
            Dictionary<string, object> dictionary = instancelist[i] as Dictionary<string, object>;
            if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInstanceschedule.ContainsKey(Convert.ToString(dictionary["InstanceID"])))
            {
                Singleton<MainPlayer>.Instance.GuildInformation.GuildInstanceschedule[Convert.ToString(dictionary["InstanceID"])] = Convert.ToString(dictionary["InstancePoint"]);
            }
            else
            {
                Singleton<MainPlayer>.Instance.GuildInformation.GuildInstanceschedule.Add(Convert.ToString(dictionary["InstanceID"]),
                    Convert.ToString(dictionary["InstancePoint"]));
            }
        }
    }

    public void GetGuildInstanceList(Action onLoaded)
    {
        
            // An OK reply replaces both dictionaries whole, so keys missing from the reply are
            // dropped; a non-OK reply leaves them unchanged.
            CUIWebService.RequestWithConnectUI("guild/checkguildinstance", "{}", false, false, delegate (WebService.CWebServiceResult result)
            {
                var list = result.jsonValue.GetList();
                var dictionary = list[0] as Dictionary<string, object>;
                var s = Convert.ToString(dictionary["State"]);
                if (s == "OK")
                {
                    // The as cast yields null if the entry is not a dictionary with string keys.
                    Singleton<MainPlayer>.Instance.GuildInformation.GuildInstancelist = list[1] as Dictionary<string, object>;
                    Singleton<MainPlayer>.Instance.GuildInformation.GuildInstanceschedule = list[2] as Dictionary<string, object>;
                }
                // InitHint and the callback run whatever the state, so onLoaded also fires on a
                // non-OK reply.
                Singleton<MainPlayer>.Instance.GuildInformation.InitHint();
                if (onLoaded != null)
                {
                    onLoaded.Invoke();
                }

            });
        
        
    }

}
