/*
 * Builds one chat entry from a dictionary in a layout chosen by type. Type 1 is a guild gift entry
 * whose name, icon, level and, during guild talk, state come from guild member lookups by
 * AccountID. Type 0 is a chat message read mostly from the dictionary, with state taken from the
 * guild member list during guild talk. Type 2 takes only a name, content and a ready DateTime. Any
 * other type, and any field a branch does not set, keeps its initializer.
 */
using System;
using MiniJSON;
using Game;
using System.Collections.Generic;


public class TalkData
{
	public int Type;
	public int Gift;
	/// <summary>
	/// This stays 2 unless a guild-talk lookup replaces it.
	/// </summary>
	public int State = 2;
	public int Level;
	public int AccountID;
	public string Name = "";
	public string Icon = "";
	public string TalkText = "";
	public DateTime TalkTime = DateTime.UtcNow;
	public string GiveChipName = "";
	public int Vip;
	public int WingID;

	public TalkData(Dictionary<string, object> dict, int type = 0)
	{
		this.Type = type;
		if (type == 1)
		{
			AccountID = System.Convert.ToInt32(dict["AccountID"]);
			Gift = System.Convert.ToInt32(dict["Gift"]);
			Name = Singleton<MainPlayer>.Instance.GuildInformation.FindMemberName(AccountID);
			// BegTime is read as Unix time and converted to a DateTime.
			TalkTime = GLib.GUtTime.UnixTimeToDateTime(Convert.ToInt64(dict["BegTime"]));
			if (Singleton<MainPlayer>.Instance.TalkInformation.isNowGuildTalk)
				State = Singleton<MainPlayer>.Instance.GuildInformation.FindmemberState(AccountID);
			Icon = Singleton<MainPlayer>.Instance.GuildInformation.FindmemberIcon(AccountID);
			Level = Singleton<MainPlayer>.Instance.GuildInformation.FindmemberLevel(AccountID);
			GiveChipName = Convert.ToString(dict["GiveAccountName"]);
			Vip = Convert.ToInt32(dict["VIP"]);
		}
		else if (type == 0)
		{
			Level = System.Convert.ToInt32(dict["Level"]);
			AccountID = System.Convert.ToInt32(dict["AccountID"]);
			Vip = System.Convert.ToInt32(dict["VipRank"]);
			Name = Convert.ToString(dict["Name"]);
			Icon = Convert.ToString(dict["Icon"]);
			TalkText = Convert.ToString(dict["Text"]);
			// TalkTime is the server time plus the given number of seconds.
			TalkTime = Singleton<Main>.Instance.ServerTime.AddSeconds(Convert.ToInt64(dict["TalkTime"]));
			// WingID is optional and stays 0 when absent.
			if(dict.ContainsKey("WingID"))
				WingID = Convert.ToInt32(dict["WingID"]);
			if (Singleton<MainPlayer>.Instance.TalkInformation.isNowGuildTalk)
			{
				// The list is scanned linearly and the first member with this account sets State.
				// If none matches, the default stays.
				for (int i = 0; i < Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count; i++)
					if (Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[i].account == AccountID)
					{
						State = Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[i].state;
						break;
					}
			}
		}
		else if (type == 2)
		{
			Name = System.Convert.ToString(dict["Name"]);
			TalkText = System.Convert.ToString(dict["Content"]);
			// This is a direct cast, so the value must already be a boxed DateTime.
			TalkTime = (DateTime)dict["TalkTime"];
		}
	}
}
