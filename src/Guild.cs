/*
 * Client-side holders for a guild, its members, its icon choices and its chat lines, each filled
 * from a server reply dictionary with fixed key names. Guild also has a copy constructor and two
 * constructors that set only the rejoin and weekly timers. Timers the server sends as counts of
 * seconds are stored as absolute times, by adding them to the current time when the object is
 * built.
 */
using System;
using System.Collections.Generic;
using GLib;

public class Guild
{
    public int guildid = 0;
    public string guildname = string.Empty;
    public int creater = 0;
    public int level = 0;
    public string post = string.Empty;
    public int whocanjoin = 0;
    public int cutline = 0;
    public int stamina = 0;
    public string guildrank = string.Empty;
    public int membercount = 0;
    public string guildicon = string.Empty;
    public int giftday = 0;
    public int giftcount = 0;
    public int postguild = 0;
    /// <summary>
    /// Each time field starts at the moment of construction, and a seconds value from the reply is
    /// added to that moment.
    /// </summary>
    public DateTime createtime = DateTime.UtcNow;
    public DateTime backoldguild = DateTime.UtcNow;
    public DateTime joinguild = DateTime.UtcNow;
    public DateTime weekguild = DateTime.UtcNow;
    public DateTime cheerTime = DateTime.UtcNow;
    public DateTime BeggingTime = DateTime.UtcNow;
    public int guildcount = 0;

    /// <summary>
    /// Only SetState changes this; no constructor sets it, so every new Guild, including a copy,
    /// starts as false.
    /// </summary>
    public bool canUpdate = false;

    public Guild()
    {

    }

    /// <summary>
    /// Copies the fields one by one; createtime, cheerTime and canUpdate are not copied and keep
    /// the values set at construction.
    /// </summary>
    public Guild(Guild newguild)
    {
        guildname = newguild.guildname;
        guildid = newguild.guildid;
        creater = newguild.creater;
        level = newguild.level;
        whocanjoin = newguild.whocanjoin;
        cutline = newguild.cutline;
        stamina = newguild.stamina;
        membercount = newguild.membercount;
        giftday = newguild.giftday;
        giftcount = newguild.giftcount;
        post = newguild.post;
        // The copied post is passed through CheckBanText once more.
        post = CommonData.Instance.CheckBanText(post);
        guildrank = newguild.guildrank;
        guildicon = newguild.guildicon;
        postguild = newguild.postguild;
        backoldguild = newguild.backoldguild;
        joinguild = newguild.joinguild;
        weekguild = newguild.weekguild;
        BeggingTime = newguild.BeggingTime;
        guildcount = newguild.guildcount;
    }

    /// <summary>
    /// Each key read without a ContainsKey check must be present, or the Dictionary indexer throws.
    /// Values go through Convert, so a number sent as text still parses.
    /// </summary>
    public Guild(Dictionary<string, object> dict)
    {
        // The localized default name is replaced a few lines below by the required GuildName
        // value.
        guildname = Localization.Get("UI20722");
        guildid = Convert.ToInt32(dict["GuildID"]);
        creater = Convert.ToInt32(dict["Creater"]);
        level = Convert.ToInt32(dict["LimitLv"]);
        whocanjoin = Convert.ToInt32(dict["WhoCanJoin"]);
        cutline = Convert.ToInt32(dict["CutLine"]);
        stamina = Convert.ToInt32(dict["Stamina"]);
        membercount = Convert.ToInt32(dict["MemberCount"]);
        giftday = Convert.ToInt32(dict["GiftDay"]);
        giftcount = Convert.ToInt32(dict["GiftCount"]);
        post = Convert.ToString(dict["Post"]);
        post = CommonData.Instance.CheckBanText(post);
        guildname = Convert.ToString(dict["GuildName"]);
        guildrank = Convert.ToString(dict["Rank"]);
        guildicon = Convert.ToString(dict["Pic"]);
        postguild = Convert.ToInt32(dict["PostGuild"]);

        if (dict.ContainsKey("OldJoinTime"))
        {
            // OldJoinTime, JoinTime and WeekTime are seconds from now in UTC. For example, a
            // JoinTime of 3600 puts joinguild one hour after this constructor runs. An absent key
            // leaves the time at construction.
            backoldguild = DateTime.UtcNow.AddSeconds(Convert.ToInt64(dict["OldJoinTime"]));
        }

        if (dict.ContainsKey("JoinTime"))
        {
            joinguild = DateTime.UtcNow.AddSeconds(Convert.ToInt64(dict["JoinTime"]));
        }

        if (dict.ContainsKey("WeekTime"))
        {
            weekguild = DateTime.UtcNow.AddSeconds(Convert.ToInt64(dict["WeekTime"]));
        }

        if (dict.ContainsKey("BegTime"))
        {
            // BegTime is counted from Main's ServerTime instead of the device's UtcNow.
            BeggingTime = Singleton<Main>.Instance.ServerTime.AddSeconds(Convert.ToInt64(dict["BegTime"]));
        }

        if (dict.ContainsKey("WeekCount"))
        {
            guildcount = Convert.ToInt32(dict["WeekCount"]);
        }

        if (dict.ContainsKey("InspireTime"))
        {
            int time = Convert.ToInt32(dict["InspireTime"]);
            // A positive InspireTime is a number of seconds from now; zero or less sets cheerTime
            // to now.
            if (Convert.ToInt32(dict["InspireTime"]) > 0)
            {
                cheerTime = DateTime.UtcNow.AddSeconds(Convert.ToInt64(dict["InspireTime"]));
            }
            else
                cheerTime = DateTime.UtcNow;
        }
    }

    /// <summary>
    /// Sets only the timers and the weekly count, each timer that many seconds from now; the name
    /// is the localized default and the id stays 0.
    /// </summary>
    public Guild(int backtime, int exittime, int weektime, int count)
    {
        guildname = Localization.Get("UI20722");
        backoldguild = DateTime.UtcNow.AddSeconds(backtime);
        joinguild = DateTime.UtcNow.AddSeconds(exittime);
        weekguild = DateTime.UtcNow.AddSeconds(weektime);
        guildcount = count;
    }

    /// <summary>
    /// Works like the constructor above, except that the weekly time is taken as an absolute time
    /// instead of an offset.
    /// </summary>
    public Guild(int backtime, int exittime, DateTime weektime, int count)
    {
        guildname = Localization.Get("UI20722");
        backoldguild = DateTime.UtcNow.AddSeconds(backtime);
        joinguild = DateTime.UtcNow.AddSeconds(exittime);
        weekguild = weektime;
        guildcount = count;
    }

    public void SetState(bool state)
    {
        canUpdate = state;
    }
}

public class GuildMember
{
    public int account = 0;
    public string name = string.Empty;
    public int level = 0;
    public int state = 0;
    public int instancecount = 0;
    public int active = 0;
    public string icon = string.Empty;
    public DateTime alivetime = DateTime.UtcNow;

    /// <summary>
    /// All seven keys are required. AliveTime is read as a long and handed to
    /// GUtTime.CTimeToLocalTime, which writes alivetime through ref.
    /// </summary>
    public GuildMember(Dictionary<string, object> dict)
    {
        account = Convert.ToInt32(dict["AccountID"]);
        active = Convert.ToInt32(dict["Active"]);
        level = Convert.ToInt32(dict["Level"]);
        state = Convert.ToInt32(dict["State"]);
        instancecount = Convert.ToInt32(dict["InstanceCount"]);
        name = Convert.ToString(dict["Name"]);
        icon = Convert.ToString(dict["Icon"]);
        GUtTime.CTimeToLocalTime(Convert.ToInt64(dict["AliveTime"]), ref alivetime);
    }

    public GuildMember()
    {

    }
}

public class GuildIconUse
{
    public int key;
    public int type;

    public GuildIconUse(Dictionary<string, object> dict)
    {
        // Both keys are required.
        key = Convert.ToInt32(dict["IconKey"]);
        type = Convert.ToInt32(dict["Type"]);
    }
}

public class GuildTalk
{
    public int Level = 0;
    public int AccountID = 0;
    public int Vip = 0;
    public int WindID = 0;
    /// <summary>
    /// Stays 2 unless the constructor finds the speaker in the local player's guild member list.
    /// </summary>
    public int State = 2;
    public string Name = string.Empty;
    public string Icon = string.Empty;
    public string TalkText = string.Empty;
    public DateTime TalkTime = DateTime.UtcNow;

    public GuildTalk(Dictionary<string, object> dict)
    {
        Level = Convert.ToInt32(dict["Level"]);
        AccountID = Convert.ToInt32(dict["AccountID"]);
        Vip = Convert.ToInt32(dict["VipRank"]);
        Name = Convert.ToString(dict["Name"]);
        Icon = Convert.ToString(dict["Icon"]);
        TalkText = Convert.ToString(dict["Text"]);
        GUtTime.CTimeToLocalTime(Convert.ToInt64(dict["TalkTime"]), ref TalkTime);
        // WingID is optional and is stored in WindID; without it WindID stays 0.
        if (dict.ContainsKey("WingID"))
        {
            WindID = Convert.ToInt32(dict["WingID"]);
        }

        // Takes the state of the first member whose account matches AccountID, and scans the list
        // again for every chat line built.
        for (int i = 0; i < Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count; i++)
        {
            if (Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[i].account == AccountID)
            {
                State = Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[i].state;
                break;
            }
        }
    }
}
