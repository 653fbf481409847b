/*
 * Loads activity quests from a web service into a main → sub → tab → quest tree held in
 * ActivityQuestMap, and indexes every server quest by uid in record. The static, table-driven subs
 * are then merged under main ID 0. loadActivityQuest clears all three maps, sends the request and
 * parses the reply inside the callback. It then fills phaseRecord, merges the static entries and
 * only after that calls onLoaded, so callers must wait for that callback. AddRecord and Refresh
 * change progress through record, which holds the same quest objects as the tab lists, so the tree
 * shows the change too. The getter methods walk the tree by ID.
 */
using System.Collections.Generic;
using System;
using Algorithms;
using UnityEngine;
using WebService;

public class ActivityQuestRecord
{
	/// <summary>
	/// Keyed by mainID. SortActivityQuestMap re-adds the entries in ascending mainID order after
	/// each load.
	/// </summary>
	public Dictionary<int, ActivityQuestMain> ActivityQuestMap = new Dictionary<int, ActivityQuestMain>();

	/// <summary>
	/// Holds only quests parsed from the server reply, keyed by uid; quests built from the static
	/// tables never enter it, so AddRecord and Refresh never touch them. Add throws on a repeated
	/// uid, which would stop the parse part-way.
	/// </summary>
	public Dictionary<string, ActivityQuest> record = new Dictionary<string, ActivityQuest>();

	/// <summary>
	/// Filled from ActivityQuestPhaseRecord, with the numeric string keys parsed to int.
	/// </summary>
	public Dictionary<int, int> phaseRecord = new Dictionary<int, int>();

	public ActivityQuestRecord()
	{
	}

	/// <summary>
	/// Uses the localized "LS2006" text as the connecting message.
	/// </summary>
	public void loadActivityQuest( System.Action onLoaded )
	{
        loadActivityQuest(Localization.Get("LS2006"), onLoaded);
	}

    /// <summary>
    /// All three maps are emptied before the request, so anything read between this call and the
    /// callback finds them empty.
    /// </summary>
    public void loadActivityQuest(string connectText, System.Action onLoaded)
    {
        // Clear 
        this.ActivityQuestMap.Clear();
        this.record.Clear();
		this.phaseRecord.Clear();

		var param = new Dictionary<string, object>();
		param.Add("language", Localization.language);

		CUIWebService.RequestWithConnectUI("quest/getactivityquestlist", MiniJSON.Json.Serialize(param), true, connectText, true, (result) =>
		{
			var map = result.jsonValue.GetMap();
			
			if (map.ContainsKey("ActivityQuest"))
			{


					var activityQuestMap = map["ActivityQuest"] as Dictionary<string,object>;

					foreach (var activityQuest in activityQuestMap)
					{
						// The top-level keys must be numeric strings; Convert.ToInt32 throws a
						// FormatException on anything else.
						int mainID = Convert.ToInt32(activityQuest.Key);

						var activityQuestMain = new ActivityQuestMain();
						var questMap = activityQuest.Value as Dictionary<string,object>;
						activityQuestMain.mainID = mainID;

						// These defaults are set before the key loop, so a "T" or "I" key the
						// server sends for main 0 still overrides them.
						if (mainID == 0)
						{
                            activityQuestMain.title = Localization.Get("UI220014");
							activityQuestMain.iconName = "ID_UI_p291";
						}

						// Keys T, I, PRI, QC, ET and PR are fields of the main entry. Every other
						// key is treated as a sub ID, so any other non-numeric key makes int.Parse
						// throw.
						foreach (var qMap in questMap)
						{
							if (qMap.Key == "T")
							{
								activityQuestMain.title = qMap.Value.ToString();
							}
							else if (qMap.Key == "I")
							{
								activityQuestMain.iconName = qMap.Value.ToString();
							}
							else if (qMap.Key == "PRI")
							{
								activityQuestMain.phaseIconName = qMap.Value.ToString();
							}
							else if (qMap.Key == "QC")
							{
								activityQuestMain.questCount = Convert.ToInt32(qMap.Value);
							}
							else if (qMap.Key == "ET")
							{
								// ET is a count of seconds, added to the device clock at parse
								// time: ET = 3600 parsed at local time T gives EndTime T + 1 hour.
								activityQuestMain.EndTime = DateTime.Now.AddSeconds(Convert.ToInt64(qMap.Value));
								activityQuestMain.HasEndTime = true;
							}
							else if (qMap.Key == "PR")
							{
								// Each phase key maps to a set of item-key → count pairs. The
								// phase number is recorded both in phaseList and as the key for
								// its reward list.
								var phaseRecord = questMap["PR"] as Dictionary<string, object>;
								foreach (var pRecord in phaseRecord)
								{
									var ppRewards = pRecord.Value as Dictionary<string, object>;
									var rewardList = new List<Item>();

									foreach (var pReward in ppRewards)
									{
										rewardList.Add(new Item(pReward.Key, Convert.ToInt32(pReward.Value)));
									}
									activityQuestMain.phaseList.Add(int.Parse(pRecord.Key));
									activityQuestMain.phaseRewardList.Add(int.Parse(pRecord.Key), rewardList);
								}

								// Sorted ascending, so phaseList runs from the lowest phase to the
								// highest whatever order the JSON gave.
								activityQuestMain.phaseList.Sort(delegate(int x, int y) {
									return x - y;
								});
							}
							else
							{
								// Inside a sub, T, Ct, O and ET are fields, and every other key is
								// a tab ID.
								var activityQuestSub = new ActivityQuestSub();
								int subID = int.Parse(qMap.Key);
								activityQuestSub.subID = subID;

								var subMap = qMap.Value as Dictionary<string,object>;

								foreach (var sMap in subMap)
								{
									if (sMap.Key == "T")
									{
										activityQuestSub.title = sMap.Value.ToString();
									}
									else if (sMap.Key == "Ct")
									{
										activityQuestSub.content = sMap.Value.ToString();
									}
									else if (sMap.Key == "O")
									{
										activityQuestSub.order = Convert.ToInt32(sMap.Value);
									}
									else if (sMap.Key == "ET")
									{
										// ET also overwrites order with the remaining seconds, so
										// whichever of O or ET comes later in the map wins. For
										// example, O = 5 followed by ET = 7200 leaves order at
										// 7200.
										long endTime = Convert.ToInt64(sMap.Value);
										activityQuestSub.EndTime = DateTime.Now.AddSeconds(endTime);
										activityQuestSub.HasEndTime = true;
										activityQuestSub.order = (int)endTime;
									}
									else
									{
										// Inside a tab, T and O are fields, and every other key is
										// a quest uid whose value is the quest's field map.
										var activityQuestTab = new ActivityQuestTab();
										int tabID = int.Parse(sMap.Key);
										activityQuestTab.tabID = tabID;

										var tabMap = sMap.Value as Dictionary<string,object>;

										foreach (var tMap in tabMap)
										{
											if (tMap.Key == "T")
											{
												activityQuestTab.title = tMap.Value.ToString();
											}
											else if (tMap.Key == "O")
											{
												activityQuestTab.order = Convert.ToInt32(tMap.Value);
											}
											else
											{
												// The quest fields are read with the dictionary
												// indexer, so a missing key (for example no "R")
												// throws KeyNotFoundException and stops the load.
												var activityQuest1 = new ActivityQuest();

												activityQuest1.uid = tMap.Key.ToString();

												var questMap1 = tMap.Value as Dictionary<string,object>;

												activityQuest1.mainID = mainID;
												activityQuest1.subID = subID;
												activityQuest1.tabID = tabID;
												activityQuest1.order = Convert.ToInt32(questMap1["O"]);
												activityQuest1.questID = Convert.ToInt32(questMap1["I"]);
												activityQuest1.content = questMap1["Ct"].ToString();
												activityQuest1.getType = Convert.ToInt32(questMap1["GT"]);
												activityQuest1.getParam = Convert.ToInt32(questMap1["GP"]);
												activityQuest1.getValue = Convert.ToInt32(questMap1["GV"]);
												activityQuest1.limitType = Convert.ToInt32(questMap1["LT"]);
												activityQuest1.limitParam = Convert.ToInt32(questMap1["LP"]);
												activityQuest1.limitValue = Convert.ToInt32(questMap1["LV"]);
												activityQuest1.targetType = Convert.ToInt32(questMap1["TT"]);
												activityQuest1.targetParam = Convert.ToInt32(questMap1["TP"]);
												activityQuest1.targetValue = Convert.ToInt32(questMap1["TV"]);
												activityQuest1.guideType = Convert.ToInt32(questMap1["gT"]);
												activityQuest1.guideValue = Convert.ToInt32(questMap1["gV"]);
												activityQuest1.value = Convert.ToInt32(questMap1["V"]);

												var rewardMap = questMap1["R"] as Dictionary<string,object>;
												var rewardList = new List<Item>();
												foreach (var reward in rewardMap)
												{
													rewardList.Add(new Item(reward.Key, Convert.ToInt32(reward.Value)));
												}
												activityQuest1.rewardList = rewardList;
												activityQuestTab.activityQuestList.Add(activityQuest1);
												// The same object goes into the tab list and into
												// record, so later progress updates through record
												// also show in the tree.
												record.Add(activityQuest1.uid, activityQuest1);
											}
										}
										activityQuestTab.sortQuest();
										activityQuestSub.activityQuestTabList.Add(activityQuestTab);
									}
								}
								// Tabs are ordered by ascending order; subs are sorted the same
								// way just below.
								activityQuestSub.activityQuestTabList.Sort(delegate(ActivityQuestTab x, ActivityQuestTab y) {
									return x.order-y.order;
								});
								activityQuestMain.activityQuestSubList.Add(activityQuestSub);
							}
						}
						activityQuestMain.activityQuestSubList.Sort(delegate(ActivityQuestSub x, ActivityQuestSub y) {
							return x.order-y.order;
						});
						this.ActivityQuestMap.Add(activityQuestMain.mainID, activityQuestMain);
					}

				}

			// Phase records are read after the quest tree but before the static merge and before
			// the callback.
			if (map.ContainsKey("ActivityQuestPhaseRecord"))
			{
					var pRecord = map["ActivityQuestPhaseRecord"] as Dictionary<string,object>;
					foreach (var pMap in pRecord)
					{
						this.phaseRecord.Add(int.Parse(pMap.Key), Convert.ToInt32(pMap.Value));
					}
				}
				// This must run after the server parse, because it reuses main 0 if the server
				// sent one and then re-sorts the whole map.
				loadStatisicActivityQuest();
				if (onLoaded != null)  onLoaded();
			
		});
	}

	/// <summary>
	/// Updates the progress of every quest in record whose targetType equals type and which is not
	/// closed, not yet at its target, and open under its limits. How param and value are used
	/// depends on the target type.
	/// </summary>
	public void AddRecord(int type, int param = 0, int value = 1)
	{
		foreach (var questItem in this.record.Values)
		{
			if (!questItem.isClose() && !questItem.isFullTarget() && questItem.isLimitOpen() && questItem.targetType == type)
			{
				// Type 16 reads targetParam's decimal digits as two-digit codes. For targetParam
				// 10203 the text "10203" gives codes 10 and 20, and the trailing "3" is skipped,
				// so param 20 adds value once.
				if (questItem.targetType == 16)
				{
					string s = questItem.targetParam.ToString();
					for (int i = 0; i < s.Length; i += 2)
					{
						if (i + 2 > s.Length)
						{
							break;
						}
						if (int.Parse(s.Substring(i, 2)) == param)
						{
							questItem.value += value;
						}
					}
				}
				else if (questItem.targetType == 22)
				{
					// Type 22 counts heroes whose star is above targetParam. Progress only ever
					// rises to that count and is never lowered.
					int amount = 0;
					foreach (Hero hero in Singleton<MainPlayer>.Instance.Heros.GetHeroLists())
					{
						if (hero.m_iStar > questItem.targetParam)
						{
							amount++;
						}
					}
					if (questItem.value < amount)
					{
						questItem.value = amount;
					}
				}
				else if (questItem.targetType == 27)
				{
					// A targetParam of 0 tracks the highest Power among the active heroes. Any
					// other targetParam tracks only the active hero with that hero ID. In both
					// cases the value only ever increases.
					if (questItem.targetParam == 0)
					{
						foreach (Hero hero2 in Singleton<MainPlayer>.Instance.Heros.GetActiveHeroLists())
						{
							if (hero2.Power > questItem.value)
							{
								questItem.value = hero2.Power;
							}
						}
					}
					else
					{
						foreach (Hero hero3 in Singleton<MainPlayer>.Instance.Heros.GetActiveHeroLists())
						{
							if (questItem.targetParam == hero3.m_iHeroID)
							{
								if (hero3.Power > questItem.value)
								{
									questItem.value = hero3.Power;
								}
								break;
							}
						}
					}
				}
				else if (questItem.targetType == 24)
				{
					// Type 24 keeps the largest value reported so far instead of adding them up.
					if (value > questItem.value)
					{
						questItem.value = value;
					}
				}
                else if (questItem.targetType == 29)
                {
                    // Types 29 and 31 ignore param and value and copy the player's current totals.
                    questItem.value = Singleton<MainPlayer>.Instance.ExpeditionRecord;
                }
                else if (questItem.targetType == 31)
                {
                    questItem.value = Singleton<MainPlayer>.Instance.GetStagePassCountByType(Game.BattleType.ARAMStory);
                }
                else if (questItem.targetType == 35)
                {
                    // Type 35 keeps the largest reported value in m_value rather than in value.
                    if (questItem.m_value < value)
                    {
                        questItem.m_value = value;
                    }
                }
                else if (questItem.targetParam == param)
				{
					questItem.value += value;
				}
			}
		}
		// The hint refresh runs even when no quest matched.
		Singleton<CUIManager>.Instance.UpdateOneTypeHint(UpdateHintType.eActivityQuest);
	}

	/// <summary>
	/// Pulls the current condition value for each open, unfinished, limit-open quest in record from
	/// the player's quest record.
	/// </summary>
	public void Refresh()
	{
		foreach (ActivityQuest current in this.record.Values)
		{
			if (!current.isClose() && current.isLimitOpen() && !current.isFullTarget())
			{
				int conditionValue = Singleton<MainPlayer>.Instance.questrecord.ConditionValue((int)current.targetType, current.targetParam);
				// Type 28 keeps the lowest value and treats 0 as unset. Conditions of 5, then 3,
				// then 7 leave the value at 5, then 3, then still 3. Every other type only ever
				// increases.
				if (current.targetType == 28)
				{
					if (current.value == 0 || current.value > conditionValue)
					{
						current.value = conditionValue;
					}
				}
				else if (current.value < conditionValue)
				{
					current.value = conditionValue;
				}
			}
		}
	}

	/// <summary>
	/// Reuses the server's main 0 if it exists, or builds one with the same default title and icon
	/// as the parser. It then appends the static subs and re-sorts. Because the map was cleared at
	/// load start, the static subs are appended only once per load.
	/// </summary>
	private void loadStatisicActivityQuest()
	{
		ActivityQuestMain activityQuestMain = null;
		if (ActivityQuestMap.ContainsKey(0))
		{
			activityQuestMain = ActivityQuestMap[0];
		}
		if (activityQuestMain == null)
		{
			activityQuestMain = new ActivityQuestMain();
			activityQuestMain.title = Localization.Get("UI220014");
			activityQuestMain.iconName = "ID_UI_p291";
		}
		activityQuestMain = setTableData(activityQuestMain);
		if (activityQuestMain.activityQuestSubList.Count > 0)
			activityQuestMain.activityQuestSubList.Sort(delegate(ActivityQuestSub x, ActivityQuestSub y) { return (x.order - y.order); } );

		if (!ActivityQuestMap.ContainsKey(0))
		{
			ActivityQuestMap.Add(0, activityQuestMain);
		}
		SortActivityQuestMap();
	}

	/// <summary>
	/// The caller passes in the main that receives the subs. A sub whose Active column is 0 is
	/// skipped. Table IDs are negated, so sub table 3 becomes sub -3, which marks static entries
	/// apart from the server-parsed ones.
	/// </summary>
	private ActivityQuestMain setTableData(ActivityQuestMain aqm = null)
	{
		foreach (int subTableID in CommonData.Instance.mStaticAcivitySubTable.GetIDList())
		{
			if (CommonData.Instance.mStaticAcivitySubTable.GetValue<int>(subTableID, "Active", 0) == 0)
			{
				continue;
			}
			int subID = subTableID * -1;
			ActivityQuestSub activityQuestSub = new ActivityQuestSub();
			activityQuestSub.content = Localization.Get(CommonData.Instance.mStaticAcivitySubTable.GetValue<string>(subTableID, "Content", null));
			activityQuestSub.title = Localization.Get(CommonData.Instance.mStaticAcivitySubTable.GetValue<string>(subTableID, "Title", null));
			activityQuestSub.subID = subID;
			int[] tabIDs = new int[]
			{
				CommonData.Instance.mStaticAcivitySubTable.GetValue<int>(subTableID, "Tab_1", 0),
				CommonData.Instance.mStaticAcivitySubTable.GetValue<int>(subTableID, "Tab_2", 0),
				CommonData.Instance.mStaticAcivitySubTable.GetValue<int>(subTableID, "Tab_3", 0)
			};
			// Sub table 2, when none of the three money version flags is enabled, is kept only if
			// at least one of its non-zero tabs passes CheckGrowOpen.
			if (subTableID == 2 && !CommonData.Instance.IsVersionEnable(VersionControl.NormalMoney) && !CommonData.Instance.IsVersionEnable(VersionControl.GreatMoney) && !CommonData.Instance.IsVersionEnable(VersionControl.BestMoney))
			{
				bool noGrowOpen = true;
				int j = 0;
				int tabCount = tabIDs.Length;
				while (j < tabCount)
				{
					if (tabIDs[j] != 0 && Singleton<MainPlayer>.Instance.staticactivituquest.CheckGrowOpen(tabIDs[j]))
					{
						noGrowOpen = false;
						break;
					}
					j++;
				}
				if (noGrowOpen)
				{
					continue;
				}
			}
			// Each of the three tab slots is used unless it is 0. A tab is added when its Version
			// is enabled or it passes CheckGrowOpen. A sub can therefore end up with an empty tab
			// list and still be added.
			int k = 0;
			int tabCount2 = tabIDs.Length;
			while (k < tabCount2)
			{
				if (tabIDs[k] != 0)
				{
					int version = CommonData.Instance.mStaticAcivityTabTable.GetValue<int>(tabIDs[k], "Version", 0);
					if (CommonData.Instance.IsVersionEnable(version) || Singleton<MainPlayer>.Instance.staticactivituquest.CheckGrowOpen(tabIDs[k]))
					{
						activityQuestSub.activityQuestTabList.Add(this.setTableDataSub(subID, tabIDs[k]));
					}
				}
				k++;
			}
			aqm.activityQuestSubList.Add(activityQuestSub);
		}
		return aqm;
	}

	/// <summary>
	/// Builds one static tab whose ID, and every quest's tabID, is the negated table ID. Its quests
	/// come from the QuestList column in list order.
	/// </summary>
	private ActivityQuestTab setTableDataSub(int subID, int tabID)
	{
		ActivityQuestTab activityQuestTab = new ActivityQuestTab();
		activityQuestTab.tabID = tabID * -1;
		activityQuestTab.title = Localization.Get(CommonData.Instance.mStaticAcivityTabTable.GetValue<string>(tabID, "TabTitle", null));
		activityQuestTab.textureName = CommonData.Instance.mStaticAcivityTabTable.GetValue<string>(tabID, "TabTexture", null);
		activityQuestTab.btnContent = Localization.Get(CommonData.Instance.mStaticAcivityTabTable.GetValue<string>(tabID, "ButtonContent", null));
		activityQuestTab.guideType = CommonData.Instance.mStaticAcivityTabTable.GetValue<int>(tabID, "GuideType", 0);
		activityQuestTab.guideValue = CommonData.Instance.mStaticAcivityTabTable.GetValue<int>(tabID, "GuildValue", 0);
		string text = CommonData.Instance.mStaticAcivityTabTable.GetValue<string>(tabID, "QuestList", null);
		// Colons become commas so that the text parses as a JSON array: "[101:102:103]" becomes
		// [101,102,103]. The result is cast to List<object>.
		text = text.Replace(":", ",");
		List<object> list = MiniJSON.Json.Deserialize(text.ToString()) as List<object>;
		int preQuestID = 0;
		int i = 0;
		int count = list.Count;
		while (i < count)
		{
			int questID = System.Convert.ToInt32(list[i]);
			ActivityQuest activityQuest = new ActivityQuest();
			activityQuest.questID = questID;
			activityQuest.subID = subID;
			activityQuest.tabID = tabID * -1;
			// The order equals questID, so the later sortQuest ranks the quests by ID.
			activityQuest.order = questID;
			// Quests are chained: each quest after the first gets the previous quest's ID as
			// prequestID, and the first is left unset.
			if (preQuestID != 0)
			{
				activityQuest.prequestID = preQuestID;
			}
			activityQuest.m_staticActivityTargetType = (StaticActivityQuest.StaticActivityTargetType)CommonData.Instance.mStaticActivityQuestTable.GetValue<int>(questID, "TargetType", 0);
			activityQuest.content = Localization.Get(CommonData.Instance.mStaticActivityQuestTable.GetValue<string>(questID, "Content", null));
			activityQuest.targetValue = CommonData.Instance.mStaticActivityQuestTable.GetValue<int>(questID, "TargetValue", 0);
			activityQuest.guideType = CommonData.Instance.mStaticActivityQuestTable.GetValue<int>(questID, "GuideType", 0);
			activityQuest.guideValue = CommonData.Instance.mStaticActivityQuestTable.GetValue<int>(questID, "GuildValue", 0);
			int value = CommonData.Instance.mStaticActivityQuestTable.GetValue<int>(questID, "RewardID", 0);
			activityQuest.rewardList = CommonData.Instance.GetRewardList(value);
			activityQuest.Vip = CommonData.Instance.mStaticActivityQuestTable.GetValue<int>(questID, "VIP", 0);
			activityQuest.VipRate = CommonData.Instance.mStaticActivityQuestTable.GetValue<int>(questID, "VIPAdditionGiftRate", 0);
			activityQuestTab.activityQuestList.Add(activityQuest);
			preQuestID = questID;
			i++;
		}
		activityQuestTab.sortQuest();
		return activityQuestTab;
	}

	

	/// <summary>
	/// Returns true as soon as any main reports Notify.
	/// </summary>
	public bool checkNotify()
	{
		foreach (var item in ActivityQuestMap.Values)
		{
			if (item.Notify)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Looks only at the last sub, in sorted order, that has at least one tab. It gathers that
	/// sub's quests across all its tabs and returns the first one not closed. It returns null if
	/// mainID is unknown, no sub has tabs, or every such quest is closed.
	/// </summary>
	public ActivityQuest get7DayLastQuest(int mainID)
	{
		List<ActivityQuest> qList = new List<ActivityQuest>();

		if (ActivityQuestMap.ContainsKey(mainID))
		{
			for (int i = ActivityQuestMap[mainID].activityQuestSubList.Count - 1; i >= 0; i--)
			{
				if (ActivityQuestMap[mainID].activityQuestSubList[i].activityQuestTabList.Count > 0)
				{
					foreach (var item in ActivityQuestMap[mainID].activityQuestSubList[i].activityQuestTabList)
					{
						qList.AddRange((item as ActivityQuestTab).activityQuestList);
					}
					break;
				}
			}
		}
		
		for (int i = 0, icnt = qList.Count; i < icnt; ++i)
		{
			if (!qList[i].isClose())
				return qList[i];
		}

		return null;
	}

	/// <summary>
	/// A linear search through the subs. It returns an empty string when the main or the sub is not
	/// found.
	/// </summary>
	public string getSubTitle(int mainID, int subID)
	{
		if (ActivityQuestMap.ContainsKey(mainID))
		{
			for (int i = 0, icnt = ActivityQuestMap[mainID].activityQuestSubList.Count; i < icnt; ++i)
			{
				if (ActivityQuestMap[mainID].activityQuestSubList[i].subID == subID)
				{
					return ActivityQuestMap[mainID].activityQuestSubList[i].title;
				}
			}
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Searches only inside the first sub whose subID matches, and returns an empty string if no
	/// tab there has tabID.
	/// </summary>
	public string getTabTitle(int mainID, int subID, int tabID)
	{
		if (ActivityQuestMap.ContainsKey(mainID))
		{
			for (int i = 0, icnt = ActivityQuestMap[mainID].activityQuestSubList.Count; i < icnt; i++)
			{
				if (ActivityQuestMap[mainID].activityQuestSubList[i].subID == subID)
				{
					for (int j = 0, jcnt = ActivityQuestMap[mainID].activityQuestSubList[i].activityQuestTabList.Count; j < jcnt; j++)
					{
						if (ActivityQuestMap[mainID].activityQuestSubList[i].activityQuestTabList[j].tabID == tabID)
						{
							return ActivityQuestMap[mainID].activityQuestSubList[i].activityQuestTabList[j].title;
						}
					}
				}
			}
		}

		return string.Empty;
	}

    /// <summary>
    /// Copies the values out, sorts them by mainID, and refills the dictionary in that order.
    /// Callers that enumerate ActivityQuestMap after a load get the mains in ascending ID order.
    /// </summary>
    public void SortActivityQuestMap()
    {
        List<ActivityQuestMain> tempList = new List<ActivityQuestMain>(ActivityQuestMap.Values);
        ActivityQuestMap.Clear();

        SortList.Sort(tempList, x => x.mainID);

        for (int i = 0, icnt = tempList.Count; i < icnt; ++i)
            ActivityQuestMap.Add(tempList[i].mainID, tempList[i]);
    }
}
