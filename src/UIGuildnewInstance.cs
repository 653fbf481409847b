/*
 * Shows the guild instance list: one UIBattleGuildSlot per guild level table row whose Version is
 * not 0, with stamina, rules, an item log and a hold-to-view stamina popup. Initialize wires the
 * buttons and panel depths. SettingUI builds the slots, calls getGuildInstance to build
 * instancedata in the same table order, and then configures slot i from instancedata[i], so the
 * two lists must use the same row filter. Each slot gets an updateInstanceList callback that marks
 * its instance open, refreshes stamina, calls _buy_Instance and re-applies the slot's updated
 * list. Pending guild instance reward items are shown once and then cleared.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using MiniJSON;
using GLib;

public class UIGuildnewInstance : CUIWindow
{
	public UIButton _rule_Btn;

	public UIButton _assignLog_Btn;

	public UIButton _active_Btn;

	public UILabel _active_Text;

	public UIScrollView _scrollview;

	public UIGrid grid;

	public Action _buy_Instance;

	public int _state;

	public List<UIBattleGuildSlot> guildLevelList = new List<UIBattleGuildSlot>();

	private List<object> instancedata = new List<object>();	

	public override void Initialize()
	{
		// On destroy, each created slot re-runs checkhint.
		onSubDestroy.Add(() =>
		{
			for (int i = 0, max = guildLevelList.Count; i < max; i++)
			{
				guildLevelList[i].checkhint();
			}
		});

		UIPanel p = _scrollview.GetComponent<UIPanel>();
		// The scroll panel sits one above this window's depth, and slot panels are set to depth +
		// 3 and + 4 in SettingUI so they draw above it.
		p.depth = Depth + 1;

		_active_Text.text = Convert.ToString(Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.stamina);

		_rule_Btn.onClick.Clear();
		_rule_Btn.onClick.Add(new EventDelegate(delegate
		{
			GameObject rule = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Guild/UIGuildInstanceRule", true, true, false, false);

			if (rule != null)
			{
				
			}
		}));

		_assignLog_Btn.onClick.Clear();
		_assignLog_Btn.onClick.Add(new EventDelegate(delegate
		{

			// The log request sends an empty JSON object; "Not Join" calls NotInGuild and stops,
			// an empty log list shows an alert, and otherwise the log window is opened with the
			// entries.
			CUIWebService.RequestWithConnectUI("guild/getguilditemlog", "{}", true, true, (result) =>
			{				
				var res = result.jsonValue.GetList();
				var resinfo = res[0] as Dictionary<string, object>;
				if (Convert.ToString(resinfo["State"]) == "Not Join")
				{
					Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
					return;
				}

				var logs = res[1] as List<object>;
				if (logs.Count == 0)
				{
					Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20741"));
				}
				else
				{
					GameObject itemLog = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Guild/UIGuildItemLog", true, true, false, false);

					if (itemLog != null)
					{
						var logUI = itemLog.GetComponent<UIGuildItemLog>();
						logUI.SettingUI(logs);
					}
				}
			});

			
		}));


		// tempui is shared by the press and press-out handlers: the stamina popup is created only
		// while tempui is null, and releasing calls OnClose on it.
		UIGuildStaminaInfo tempui = null;
		_active_Btn.onPress.Add(new EventDelegate(delegate 
		{
			if (tempui == null)
			{
				GameObject bag = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Guild/UIGuildStaminaInfo", false, false, false, false);
				if (bag != null)
				{
					tempui = bag.GetComponent<UIGuildStaminaInfo>();
					tempui.SetUI(_active_Btn.gameObject);
				}
			}

		}));

		_active_Btn.onPressOut.Add(new EventDelegate(delegate
		{
			if (tempui != null)
			{
				tempui.OnClose();
			}
		}));

		Singleton<CUIManager>.Instance.SetSoftClipSfx(_scrollview.GetComponent<UIPanel>(), this, true, null);
	}

	public void SettingUI(List<object> instancelist, List<object> instancelist2, int state)
	{
		_state = state;


		//生成ScrollView內的物件
		foreach (int i in CommonData.Instance.mGuildLevelTable.GetIDList ())
		{
			if (CommonData.Instance.mGuildLevelTable.GetValue<int>(i, "Version", 0) == 0)
			{
				continue;
			}

				var ress = Resources.Load("UILocal/Prefabs/Battle/UIBattleGuildSlot") as GameObject;
				var res = NGUITools.AddChild(grid.gameObject, ress);
				guildLevelList.Add(res.GetComponent<UIBattleGuildSlot>());



		}

		getGuildInstance(instancelist);		//開啟關卡計分

		//層級設定
		int depth = GetComponent<UIPanel>().depth;
		for (int i = 0; i < guildLevelList.Count; i++)
		{
			var data = guildLevelList[i];
			var tempdict = new Dictionary<string, object>();
			tempdict = instancedata[i] as Dictionary<string, object>;

			data.panel2.depth = depth + 3;
			data.panel3.depth = depth + 4;

			// A closed instance gets DateTime.MinValue and 0 points, and an open one gets its
			// StartTime timestamp converted to local time plus its points.
			if (Convert.ToInt32(tempdict["Open"]) == 0)
			{
				data.SettingUI(state, DateTime.MinValue, 0, Convert.ToInt32(tempdict["InstanceID"]), Convert.ToInt32(tempdict["Limit"]));
			}
			else
			{
				data.SettingUI(state, Convert.ToInt64(tempdict["StartTime"]).TimeStampToLocalTime(), Convert.ToInt32(tempdict["InstancePoint"]), Convert.ToInt32(tempdict["InstanceID"]), Convert.ToInt32(tempdict["Limit"]));
			}


			data.GetImfor(instancelist2);

			//buy更改
			data.updateInstanceList = () =>
			{						
				for (int j = 0; j < instancedata.Count; j++)		//更改為已開啟當前副本
				{
					var info = instancedata[j] as Dictionary<string, object>;

					if (Convert.ToInt32(info["InstanceID"]) == data.LevelID)
					{
						info["Open"] = 1;
						break;
					}
				}

				_active_Text.text = Convert.ToString(Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.stamina);
				// _buy_Instance is invoked without a null check, so it must be assigned before any
				// slot fires this callback.
				_buy_Instance();

				instancelist = data.updatelist;

				for (int j = 0; j < instancelist.Count; j++)
				{
					var res = guildLevelList[j];
					var info = new Dictionary<string, object>();
					info = instancedata[j] as Dictionary<string, object>;

					var tempres = instancelist[j] as Dictionary<string, object>;

					// Slot j is re-set only when its LevelID equals the InstanceID at the same
					// index of the updated list, and entries still closed keep the closed form.
					if (res.LevelID == Convert.ToInt32(tempres["InstanceID"]))
					{

						if (Convert.ToInt32(info["Open"]) == 0)
						{
							res.SettingUI(state, DateTime.MinValue, 0, Convert.ToInt32(info["InstanceID"]), Convert.ToInt32(info["Limit"]));
						}
						else
						{
							res.SettingUI(state, Convert.ToInt64(tempres["StartTime"]).TimeStampToLocalTime(), Convert.ToInt32(tempres["InstancePoint"]), Convert.ToInt32(tempres["InstanceID"]), Convert.ToInt32(info["Limit"]));
						}

					}
				}
			};
		}

		// Hint badges are refreshed after all slots are set up.
		Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildInstance);		//檢查副本獎勵與是否開啟關卡
		Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuild);
		Singleton<CUIManager>.Instance.UpdateOneTypeHint(UpdateHintType.eGuildInstance);
		

		// Pending reward item IDs are shown in one dialog and then cleared, so they appear only
		// once.
		if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInstanceItem.Count != 0)		//任務獎勵小視窗
		{
			var rewardlist = new List<Item>();

			for (int i = 0; i < Singleton<MainPlayer>.Instance.GuildInformation.GuildInstanceItem.Count; i++)
			{
				var item = new Item(Convert.ToInt32(Singleton<MainPlayer>.Instance.GuildInformation.GuildInstanceItem[i]), 1);
				rewardlist.Add(item);
			}

			Singleton<CUIManager>.Instance.ShowRewardDialog(Localization.Get("UI20789"), Localization.Get("UI20788"), rewardlist, false, null);
			Singleton<MainPlayer>.Instance.GuildInformation.GuildInstanceItem.Clear();
		}
	}


	/// <summary>
	/// Builds one entry per table row whose Version is not 0, holding InstanceID, Open (0 or 1) and
	/// Limit (1 locked, 0 unlocked), plus StartTime and InstancePoint for open instances.
	/// </summary>
	public void getGuildInstance(List<object> instancelist)
	{
		instancedata.Clear();
		foreach (int i in CommonData.Instance.mGuildLevelTable.GetIDList())
		{
			var info = new Dictionary<string, object>();

			if (CommonData.Instance.mGuildLevelTable.GetValue<int>(i, "Version", 0) == 0)
			{
				continue;
			}

			info.Add("InstanceID", i);
			info.Add("Open", 0);
			info.Add("Limit", 1);		//開啟條件
			// Unlocked when there is no prerequisite (PreOpenLevel 0) or the player has a stage
			// record for it.
			if (Singleton<MainPlayer>.Instance.GetStageRecord(CommonData.Instance.mGuildLevelTable.GetValue<int>(i, "PreOpenLevel", 0)) != null || CommonData.Instance.mGuildLevelTable.GetValue<int>(i, "PreOpenLevel", 0) == 0)
			{
				info["Limit"] = 0;
			}

			for (int j = 0; j < instancelist.Count; j++)
			{
				var tempinfo = instancelist[j] as Dictionary<string, object>;

				// A server entry for this ID marks it open, copies its time and points, and stores
				// the points in GuildInstanceschedule keyed by the ID string.
				if (Convert.ToInt32(tempinfo["InstanceID"]) == i)
				{
					info["Open"] = 1;
					info["StartTime"] = tempinfo["StartTime"];
					info["InstancePoint"] = tempinfo["InstancePoint"];
					info["InstanceID"] = tempinfo["InstanceID"];

					Singleton<MainPlayer>.Instance.GuildInformation.GuildInstanceschedule[Convert.ToString(i)] = tempinfo["InstancePoint"];
				}
				else if (Convert.ToInt32(tempinfo["InstanceID"]) == CommonData.Instance.mGuildLevelTable.GetValue<int>(i, "PreOpenLevel", 0) && Convert.ToInt64(tempinfo["FirstEndTime"]) != 0)
				{
					info["Limit"] = 0;
				}
			}

			instancedata.Add(info);
		}
	}

	public override string GetPath()
	{
		return "UILocal/Prefabs/UIGuildnewInstance";
	}

	/// <summary>
	/// Back closes the window and reports the undo as handled.
	/// </summary>
	public override bool OnUndo()
	{
		OnClose();
		return true;
	}
}
