/*
 * Tracks the player's progress in two server-driven activities, online-time gifts and growth
 * gifts, kept as loosely typed JSON lists keyed by sub-type. LoadStaticActivityQuest fills the
 * dictionary from the server and then sets loadend, which the check methods require before
 * answering. SetOnlineTime and SetGrowGift claim a reward; on an OK reply they write the claimed
 * target into the local lists and show the rewards. Online time is the larger of a locally saved
 * value and the server value, plus seconds since comparetime. Most methods read and write the
 * dictionary held by the MainPlayer singleton's staticactivituquest rather than this instance's
 * own field.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using Game;
using UnityEngine;

public class StaticActivityQuest
{
	public enum StaticActivityTargetType
	{
		None = 0,
		OnlineTime,	//線上時長
		Level,		//等級
		FreeStamina,		//免儲值免費玩家不分等級
		/// <summary>
		/// STATIC shares the value 0 with None, so it takes the None branch in every switch.
		/// </summary>
		STATIC = None,
	}

	/// <summary>
	/// The numeric values matter: GetTypeData casts an int subtype to this enum and compares it
	/// with OnlineGift (1) and GrowGift (2).
	/// </summary>
	public enum StaticActivitySubType
	{
		None = 0,
		OnlineGift,	//線上時長
		GrowGift,		//等級
		FreeStamina,		//免儲值免費玩家不分等級
	}

	/// <summary>
	/// Each list holds Dictionary&lt;string, object&gt; entries with "Parma" and "Value" keys.
	/// GrowGift entries also carry a "Type" for the tab.
	/// </summary>
	public Dictionary<StaticActivitySubType, List<object>> staticactivitylist = new Dictionary<StaticActivitySubType, List<object>>();

	/// <summary>
	/// Set only at the end of a successful load. CheckProcess, CheckGrowOpen and GetTypeData return
	/// false until then.
	/// </summary>
	public bool loadend;
	/// <summary>
	/// Cleared after each successful claim.
	/// </summary>
	public bool canupdate;
	/// <summary>
	/// The first online-time quest target above the stored progress, as chosen by GetNextProcess.
	/// </summary>
	public int nextprocess; //線上時間
	/// <summary>
	/// Seconds counted up to comparetime. GetProcessValue adds the time elapsed since then.
	/// </summary>
	public double onlinetime;//累積線上時間
	public double difftime;//進置游戲到同步前 累積線上時間

	public DateTime comparetime = new DateTime();

	public Action RefreshUI;

	public void Reset()
	{
		// Nothing happens unless the OnlineGift key exists, which needs a prior load.
		if (staticactivitylist.ContainsKey(StaticActivitySubType.OnlineGift))
		{
			staticactivitylist[StaticActivitySubType.OnlineGift].Clear();
			onlinetime = 0;
			comparetime = DateTime.Now;
			// The list was just cleared, so stored progress reads as 0 and the first target above
			// zero becomes nextprocess.
			GetNextProcess();
			if (RefreshUI != null)
				RefreshUI();
		}
	}


	public void LoadStaticActivityQuest(Action onLoaded)
	{
		CUIWebService.RequestWithConnectUI("activity/getstaticactivity", "{}", true, Localization.Get("LS2006"), true, delegate (WebService.CWebServiceResult result)
		{
			// The dictionary is cleared first because Dictionary.Add throws on a key that is
			// already present.
			Singleton<MainPlayer>.Instance.staticactivituquest.staticactivitylist.Clear();
			List<object> list = result.jsonValue.GetList();
			for (int j = 0; j < list.Count; j++)
			{
				StaticActivitySubType sub = StaticActivitySubType.None;
				// Entry 0 maps to OnlineGift and entry 1 to GrowGift. Every later entry maps to
				// None, so a reply with four or more entries adds None twice and throws.
				if (j == 0)
				{
					sub = StaticActivitySubType.OnlineGift;
				}
				else if (j == 1)
				{
					sub = StaticActivitySubType.GrowGift;
				}
				List<object> subList = new List<object>();
				subList = list[j] as List<object>;
				Singleton<MainPlayer>.Instance.staticactivituquest.staticactivitylist.Add(sub, subList);
			}
			// This must follow the refill, because both calls read the new lists. comparetime is
			// reset afterwards so elapsed time counts from the load.
			GetNextProcess();
			GetOnlineTime();
			comparetime = DateTime.Now;
			loadend = true;
			if (onLoaded != null)
				onLoaded();
		});
	}

	public void SetOnlineTime(int quest, Action _callback, int target)
	{
		Dictionary<string, object> dict_value = new Dictionary<string, object>();
		dict_value["Parma"] = 1;
		dict_value["Quest"] = quest;
		CUIWebService.RequestWithConnectUI("activity/setonlinetime", Json.Serialize(dict_value), true, true, delegate (WebService.CWebServiceResult result)
		{
			List<object> list = result.jsonValue.GetList();
			// The reply's first element carries "State". The second is a reward dictionary whose
			// keys become item IDs and whose values become counts.
			var dict = list[0] as Dictionary<string, object>;
			if (Convert.ToString(dict["State"]) == "OK")
			{
				// Indexing by OnlineGift throws if no load has created that key.
				List<object> onlinetimelist = Singleton<MainPlayer>.Instance.staticactivituquest.staticactivitylist[StaticActivitySubType.OnlineGift];
				bool melist = true;
				if (onlinetimelist.Count > 0)
				{
					foreach (var local in onlinetimelist)
					{
						var inlocal = local as Dictionary<string, object>;
						// Every entry with Parma 1 gets the claimed target as its new Value.
						if (inlocal.ContainsKey("Parma") && Convert.ToInt32(inlocal["Parma"]) == 1)
						{
							inlocal["Value"] = target;
							melist = false;
						}
					}
				}
				if (melist)
				{
					Dictionary<string, object> local_list = new Dictionary<string, object>();
					local_list.Add("Parma", 1);
					local_list.Add("Value", target);
					List<object> localdataList = new List<object>();
					localdataList.Add(local_list);
					// With no matching entry, the whole OnlineGift list is replaced by a single
					// new entry.
					Singleton<MainPlayer>.Instance.staticactivituquest.staticactivitylist[StaticActivitySubType.OnlineGift] = localdataList;
				}


				Dictionary<string, object> dict_rewards = list[1] as Dictionary<string, object>;
				List<Item> rewardItems = new List<Item>();
				foreach (KeyValuePair<string, object> reward in dict_rewards)
				{
					Item item = new Item(Convert.ToString(reward.Key), Convert.ToInt32(reward.Value));
					rewardItems.Add(item);
				}
				Singleton<CUIManager>.Instance.ShowRewardDialog("", "", rewardItems, true, null);
				// Recomputed after Value changes so the next target lies above the claim. With
				// targets 600, 1800 and 3600, claiming 600 makes nextprocess 1800.
				GetNextProcess();
				Singleton<MainPlayer>.Instance.staticactivituquest.canupdate = false;
				if (_callback != null)
					_callback();
			}
			else
			{
				Singleton<CUIManager>.Instance.ShowAlertMessage("key Error");
			}
		});
	}

	private void GetNextProcess()
	{
		int key = 1;
		List<int> idArray = CommonData.Instance.mStaticAcivitySubTable.GetIDList();
		for (int i = 0; i < idArray.Count; i++)
		{
			key = idArray[i];
			// Only sub-table ID 1 is handled. If it is inactive, the method returns and
			// nextprocess keeps its old value.
			if (key == 1)
			{
				if (CommonData.Instance.mStaticAcivitySubTable.GetValue<int>(key, "Active", 0) == 0)
					return;
				string andNextStr = CommonData.Instance.mStaticAcivityTabTable.GetValue<string>(1, "QuestList", null);
				// Colons become commas so the stored text parses as a JSON list of quest IDs.
				andNextStr = andNextStr.Replace(":", ",");
				List<object> QuestList = Json.Deserialize(andNextStr) as List<object>;
				double process = GetDBProcess(StaticActivityTargetType.OnlineTime);
				for (int j = 0, jcnt = QuestList.Count; j < jcnt; j++)
				{
					int quest = Convert.ToInt32(QuestList[j]);
					var target = CommonData.Instance.mStaticActivityQuestTable.GetValue<int>(quest, "TargetValue", 0);
					// This needs a target strictly greater than progress: at 1800 with targets
					// 600, 1800 and 3600, the result is 3600. If no target is greater, nextprocess
					// is unchanged.
					if (target > process)
					{
						nextprocess = target;
						return;
					}
				}
			}
		}
	}

	//成長禮券
	public void SetGrowGift(int tabtype, int Quest, Action _callback, int target)
	{
		Dictionary<string, object> dict_value = new Dictionary<string, object>();
		dict_value["Type"] = tabtype;
		dict_value["Parma"] = 1;
		dict_value["Quest"] = Quest;
		CUIWebService.RequestWithConnectUI("activity/setgrowmoney", Json.Serialize(dict_value), true, true, delegate (WebService.CWebServiceResult result)
		{
			List<object> list = result.jsonValue.GetList();
			var dict = list[0] as Dictionary<string, object>;
			if (Convert.ToString(dict["State"]) == "OK")
			{
				List<object> onlinetimelist = Singleton<MainPlayer>.Instance.staticactivituquest.staticactivitylist[StaticActivitySubType.GrowGift];
				bool melist = true;
				if (onlinetimelist.Count > 0)
				{
					foreach (var local in onlinetimelist)
					{
						var inlocal = local as Dictionary<string, object>;
						// Matches the entry for this tab whose Parma is 1.
						if (inlocal.ContainsKey("Type") && Convert.ToInt32(inlocal["Type"]) == tabtype &&
							Convert.ToInt32(inlocal["Parma"]) == 1)
						{
							inlocal["Value"] = target;
							melist = false;
						}
					}
				}
				if (melist)
				{
					Dictionary<string, object> local_list = new Dictionary<string, object>();
					local_list.Add("Type", tabtype);
					local_list.Add("Parma", 1);
					local_list.Add("Value", target);
					// Unlike SetOnlineTime, a missing entry is appended, because the growth list
					// holds one entry per tab type.
					Singleton<MainPlayer>.Instance.staticactivituquest.staticactivitylist[StaticActivitySubType.GrowGift].Add(local_list);
				}


				Dictionary<string, object> dict_rewards = list[1] as Dictionary<string, object>;
				List<Item> rewardItems = new List<Item>();
				foreach (KeyValuePair<string, object> reward in dict_rewards)
				{
					Item item = new Item(Convert.ToString(reward.Key), Convert.ToInt32(reward.Value));
					rewardItems.Add(item);
				}
				Singleton<CUIManager>.Instance.ShowRewardDialog("", "", rewardItems, true, null);
				Singleton<MainPlayer>.Instance.staticactivituquest.canupdate = false;
				if (_callback != null)
					_callback();

			}
			else
			{
				Singleton<CUIManager>.Instance.ShowAlertMessage("key Error");
			}
		});
	}


	//取累積線上時間
	public void GetOnlineTime()
	{
		// The saved value is per player label, stored as a string and parsed as Int64, so
		// non-numeric text throws.
		if (PlayerPrefs.HasKey("IDOnlineTime" + Singleton<Main>.Instance.PlayerUniqueLabel))
		{
			onlinetime = Convert.ToInt64(PlayerPrefs.GetString("IDOnlineTime" + Singleton<Main>.Instance.PlayerUniqueLabel));
		}
		// The larger of the saved and server values wins. For example, saved 1200 with server 1800
		// gives 1800.
		if (onlinetime < GetDBProcess(StaticActivityTargetType.OnlineTime)){
			onlinetime = GetDBProcess(StaticActivityTargetType.OnlineTime);
		}
	}

	//檢查過沒有
	public bool CheckProcess(StaticActivityTargetType _type, int subID, int _pre, int target, int tabID)
	{
		if (!loadend)
			return false;
		double dbprocess = GetDBProcess(_type, subID, tabID);
		// A first step (_pre 0) with no stored progress counts as open.
		if (_pre == 0 && dbprocess == 0)
			return true;
		// The result is true only when stored progress lies in [_pre, target). With _pre 600 and
		// target 1800, stored 600 gives true, while stored 1800 or 0 gives false.
		if (_pre > dbprocess)
			return false;
		else if (dbprocess >= target)
			return false;
		else
			return true;
	}



	public bool CheckGrowOpen(int tabtype)
	{
		if (!loadend)
			return false;
		string product = string.Empty;
		// Tabs 2, 3 and 5 map to store Version values 10041, 10042 and 10043. The tab is open if
		// any product of that version is in Storecontent. Any other tab returns false.
		if (tabtype == 2)
		{
			List<int> idArray = CommonData.Instance.mStoreTable.GetIDList();
			for (int i = 0; i < idArray.Count; i++)
			{ 
				int version = CommonData.Instance.mStoreTable.GetValue<int>(idArray[i], "Version", 0);
				if (version != 0 && version == 10041)
				{
					product = CommonData.Instance.mStoreTable.GetValue<string>(idArray[i], "ProductID", null);
					if (Singleton<MainPlayer>.Instance.Storecontent.Contains(product))
					{
						return true;
					}
				}
			}
		}
		else if (tabtype == 3)
		{
			List<int> idArray = CommonData.Instance.mStoreTable.GetIDList();
			for (int i = 0; i < idArray.Count; i++)
			{
				int version = CommonData.Instance.mStoreTable.GetValue<int>(idArray[i], "Version", 0);
				if (version != 0 && version == 10042)
				{
					product = CommonData.Instance.mStoreTable.GetValue<string>(idArray[i], "ProductID", null);
					if (Singleton<MainPlayer>.Instance.Storecontent.Contains(product))
					{
						return true;
					}
				}
			}
		}
		else if (tabtype == 5)
		{
			List<int> idArray = CommonData.Instance.mStoreTable.GetIDList();
			for (int i = 0; i < idArray.Count; i++)
			{
				int version = CommonData.Instance.mStoreTable.GetValue<int>(idArray[i], "Version", 0);
				if (version != 0 && version == 10043)
				{
					product = CommonData.Instance.mStoreTable.GetValue<string>(idArray[i], "ProductID", null);
					if (Singleton<MainPlayer>.Instance.Storecontent.Contains(product))
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	public bool GetTypeData(int subtype, int tabtype, int target)
	{
		bool running = false;
		if (!loadend)
			return running;
		int value = 0;
		if (Singleton<MainPlayer>.Instance.staticactivituquest.staticactivitylist.ContainsKey((StaticActivitySubType)subtype))
		{
			List<object> subList = Singleton<MainPlayer>.Instance.staticactivituquest.staticactivitylist[(StaticActivitySubType)subtype];
			// The loop does not stop at a match, so the last matching entry's Value wins.
			for (int j = 0, jcnt = subList.Count; j < jcnt; j++)
			{
				var inList = subList[j] as Dictionary<string, object>;
				if (subtype == Convert.ToInt32(StaticActivitySubType.OnlineGift))
				{
					if (inList.ContainsKey("Parma") && Convert.ToInt32(inList["Parma"]) == 1)
					{
						value = Convert.ToInt32(inList["Value"]);
					}
				}
				else if (subtype == Convert.ToInt32(StaticActivitySubType.GrowGift))
				{
					if (inList.ContainsKey("Type") && Convert.ToInt32(inList["Type"]) == tabtype &&
						inList.ContainsKey("Parma") && Convert.ToInt32(inList["Parma"]) == 1 &&
						inList.ContainsKey("Value"))
					{
						value = Convert.ToInt32(inList["Value"]);
					}
				}
			}
		}
		// The result is true once the stored value reaches the target. If no entry matches, the
		// value stays 0 and only a target of 0 or less returns true.
		if (target > value)
			running = false;
		else
			running = true;
		return running;
	}

	//取在DB中的數值
	private double GetDBProcess(StaticActivityTargetType _type, int subID = 0, int tabID = 0)
	{
		// An empty dictionary, as before any load, reads as zero progress for every type.
		if (Singleton<MainPlayer>.Instance.staticactivituquest.staticactivitylist.Count <= 0)
			return 0;
		var list = new List<object>();
		switch (_type)
		{
			case StaticActivityTargetType.None:
				{
					return 0;
				}
			case StaticActivityTargetType.OnlineTime:
				{
					list = Singleton<MainPlayer>.Instance.staticactivituquest.staticactivitylist[StaticActivitySubType.OnlineGift];
					if (list.Count > 0)
					{
						// Only the first OnlineGift entry is checked.
						Dictionary<string, object> data = list[0] as Dictionary<string, object>;
						if (data.ContainsKey("Parma") && Convert.ToInt32(data["Parma"]) == 1)
							return Convert.ToInt64(data["Value"]);
					}
				}
				break;
			case StaticActivityTargetType.Level:
				{
					// The Level type reads growth-gift entries and returns the one whose Type
					// equals tabID.
					list = Singleton<MainPlayer>.Instance.staticactivituquest.staticactivitylist[StaticActivitySubType.GrowGift];
					if (list.Count > 0)
						foreach (var tempList in list)
						{
							Dictionary<string, object> data = tempList as Dictionary<string, object>;
							if (Convert.ToInt32(data["Type"]) == tabID && Convert.ToInt32(data["Parma"]) == 1)
								return Convert.ToInt64(data["Value"]);
						}
				}
				break;
			default:
				{
					return 0;
				}
		}

		return 0;
	}

	//取目前數值
	public double GetProcessValue(StaticActivityTargetType _type)
	{
		switch (_type)
		{
			case StaticActivityTargetType.None:
				{
					return 0;
				}
			case StaticActivityTargetType.OnlineTime:
				{
					// The time online since the load (or the day's reset); a negative difference is
					// clamped so the total never drops below the stored time.
					difftime = (DateTime.Now - comparetime).TotalSeconds;
					if (difftime < 0)
						difftime = 0;
					return onlinetime + difftime;
				}
			case StaticActivityTargetType.Level:
				{
					return Singleton<MainPlayer>.Instance.Level;
				}
			case StaticActivityTargetType.FreeStamina:
				// This is reported as 1 or 0 so it can be compared with numeric targets.
				if (Singleton<MainPlayer>.Instance.IsFreeStamina())
				{
					return 1;
				}
				else
				{
					return 0;
				}
			default:
				{
					return 0;
				}
		}
	}
}
