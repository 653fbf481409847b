/*
 * One row of the gift request list: it shows the item, its request count and where the player
 * stands in the item's queue, and it sends join, cancel or cancel-and-apply requests to the
 * server. SettingUI reads ItemID, Count, FirstLine and the JSON Line list from the entry, sets
 * state to 1 and rank when the player is queued, and binds the three buttons. After a successful
 * server reply the refreshed entry goes into _newlist and _oncancel is called. The owner must set
 * _oncancel and _onclose before any button is clicked.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIGuildGiftRequestChip : MonoBehaviour
{
	public UIButton _detail_Btn;
	public UIButton _haveRequest_Btn;
	public UIButton _notRequest_Btn;
	public UILabel _detail_Button_Text;
	public UILabel _haveRequest_Button_Text;
	public UILabel _notRequest_Button_Text;
	public UILabel _myrank;
	public UILabel _item_Name;
	public UILabel _item_Count_Zero;
	public UILabel _item_Count;
	public GameObject _item_Father;
	public Action _onclose;
	public Action _oncancel;
	public CUIHint _cuihint;
	GameObject _myitem;
	/// <summary>
	/// Entry returned by the last server action; the _oncancel handler reads it to replace the
	/// matching list entry.
	/// </summary>
	public Dictionary<string, object> _newlist = new Dictionary<string, object>();
	public string itemid = "0";
	public int _dataid;
	/// <summary>
	/// 1 when the player holds a place in the queue, otherwise 0; passed on to the detail window.
	/// </summary>
	int state = 0;
	int count = 0;
	/// <summary>
	/// The player's queue place, 1 for the first holder and 0 when not queued.
	/// </summary>
	int rank = 0;
	List<object> _linelist = new List<object>();
	public void SettingUI(Dictionary<string, object> itemdata, int id, int levelID)
	{
		_dataid = id;
		// Reset on every call because the chip is recycled; only the first-holder branch and
		// getCount set it to 1.
		state = 0;
		_detail_Btn.gameObject.SetActiveSafe(false);
		itemid = Convert.ToString(itemdata["ItemID"]);
		count = System.Convert.ToInt32(itemdata["Count"]);
		bool isbuy = false;
		// The ItemSlot child is created once per chip; later calls reuse it and only assign the
		// new item.
		if (_myitem == null)
		{
			_myitem = NGUITools.AddChild(_item_Father, Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject);
			Item item = new Item(itemid, 1);
			ItemSlot _slot = _myitem.GetComponent<ItemSlot>();
			_slot.SetItem(item, true, ItemSlotType.None, false);
			_slot.ItemAmount.text = string.Empty;
			_item_Name.text = item.ColorName;
			// The hint is updated only while the level's flag is not 1; once it is 1,
			// SetActiveType is not called and the hint keeps its last state.
			if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInstanceHint[levelID] != 1)
				_cuihint.SetActiveType(Singleton<MainPlayer>.Instance.isItemBatterThenHave(item));
		}
		else
		{
			Item item = new Item(itemid, 1);
			ItemSlot _slot = _myitem.GetComponent<ItemSlot>();
			_slot.SetItem(item, true, ItemSlotType.None, false);
			_slot.ItemAmount.text = string.Empty;
			_item_Name.text = item.ColorName;
			if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInstanceHint[levelID] != 1)
				_cuihint.SetActiveType(Singleton<MainPlayer>.Instance.isItemBatterThenHave(item));
		}
		// FirstLine holds the account ID of the first requester, with 0 meaning nobody.
		if (Convert.ToInt32(itemdata["FirstLine"]) == 0)
		{
			state = 0;
			rank = 0;
			_haveRequest_Btn.gameObject.SetActiveSafe(false);
			_notRequest_Btn.gameObject.SetActiveSafe(true);
			_myrank.gameObject.SetActiveSafe(false);
		}
		else if (Convert.ToInt32(itemdata["FirstLine"]) == Singleton<MainPlayer>.Instance.AccountID)
		{
			state = 1;
			rank = 1;
			_myrank.gameObject.SetActiveSafe(true);
			_detail_Btn.gameObject.SetActiveSafe(true);
			_myrank.text = Localization.Get("UI20767").Replace("%rank", Convert.ToString(rank));
			_haveRequest_Btn.gameObject.SetActiveSafe(true);
			_notRequest_Btn.gameObject.SetActiveSafe(false);
		}
		else
		{
			// Someone else is first; Line is a JSON array of the account IDs queued after them.
			_myrank.gameObject.SetActiveSafe(true);
			if (Convert.ToString(itemdata["Line"]) == string.Empty || Convert.ToString(itemdata["Line"]) == "[]")
			{
				if (Convert.ToInt32(itemdata["FirstLine"]) != 0)
				{
					_myrank.gameObject.SetActiveSafe(true);
					_myrank.text = Localization.Get("UI20812").Replace("%number", Convert.ToString(1));
				}
				else
				{
					_myrank.gameObject.SetActiveSafe(false);
				}
				_haveRequest_Btn.gameObject.SetActiveSafe(false);
				_notRequest_Btn.gameObject.SetActiveSafe(true);
			}
			else
			{
				getCount(MiniJSON.Json.Deserialize(Convert.ToString(itemdata["Line"])) as List<object>);
			}
		}
		// Both labels get the same text; only which label is shown depends on whether the count is
		// zero.
		if (count == 0)
		{
			_item_Count_Zero.gameObject.SetActiveSafe(true);
			_item_Count.gameObject.SetActiveSafe(false);
			_item_Count_Zero.text = Localization.Get("UI20766").Replace("%number", Convert.ToString(count));
		}
		else
		{
			_item_Count_Zero.gameObject.SetActiveSafe(false);
			_item_Count.gameObject.SetActiveSafe(true);
			_item_Count.text = Localization.Get("UI20766").Replace("%number", Convert.ToString(count));
		}
		_detail_Button_Text.text = Localization.Get("UI20763");
		_haveRequest_Button_Text.text = Localization.Get("UI20764");
		_notRequest_Button_Text.text = Localization.Get("UI20765");
		// Handlers are cleared before adding because the chip is reused, and they would otherwise
		// stack up.
		_detail_Btn.onClick.Clear();
		_detail_Btn.onClick.Add(new EventDelegate(() =>
		{
			var window = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Guild/UIGuildGiftDetail", true, true, false, false);
			if (window != null)
			{
				var ui = window.GetComponent<UIGuildGiftDetail>();
				// state and rank are read when the button is clicked, so the window gets the
				// values from the latest SettingUI.
				ui.SettingUI(itemdata, state, rank);
				ui._oncancel = () =>
				{
					_newlist = ui._newlist;
					_oncancel();
				};
				ui._callonclose = () =>
				{
					_onclose();
				};
			}
		}));
		_haveRequest_Btn.onClick.Clear();
		_haveRequest_Btn.onClick.Add(new EventDelegate(() =>
		{
			Dictionary<string, object> post = new Dictionary<string, object>();
			post["itemID"] = Convert.ToString(itemdata["ItemID"]);
			// After confirmation, asks the server to drop the player's request; lly[0] carries
			// State, and on "OK" lly[1] is the updated entry.
			Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("UI20698"), Localization.Get("UI20678"), string.Empty, Localization.Get("UI20773"), new EventDelegate(() =>
			{
				CUIWebService.RequestWithConnectUI("guild/cancelitemline", MiniJSON.Json.Serialize(post), true, true, (result) =>
				{
					List<object> lly = result.jsonValue.GetList();
					Dictionary<string, object> itemdata1 = lly[0] as Dictionary<string, object>;
					if (Convert.ToString(itemdata1["State"]) == "Not Join")
						Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
					else if (Convert.ToString(itemdata1["State"]) == "Already Cancel")
						Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("UI20698"), string.Empty, Localization.Get("UI20809"), new EventDelegate(() =>
						{
							_onclose();
						}));
					else if (Convert.ToString(itemdata1["State"]) == "Lock Now")
						Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20821"));
					else if(Convert.ToString(itemdata1["State"]) == "OK")
					{
						// "0" means the player has no pending request, which the request button
						// checks.
						Singleton<MainPlayer>.Instance.guildgiftitem = "0";
						_newlist = lly[1] as Dictionary<string, object>;
						_oncancel();
					}
				});
			}), null, null);
		}));
		_notRequest_Btn.onClick.Clear();
		_notRequest_Btn.onClick.Add(new EventDelegate(() =>
		{
			// Refuses locally once the player's gift count has reached the guild's limit.
			if (Singleton<MainPlayer>.Instance.guildgiftcount >= Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.giftcount)
			{
				Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20808"));
				return;
			}
			// The player is already waiting on another item, so the request is moved through
			// CancelandApply instead of a plain join.
			if (Singleton<MainPlayer>.Instance.guildgiftitem != "0")
			{
				Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, Localization.Get("UI20811"), Localization.Get("UI20810"), new EventDelegate(() =>
				{
					CancelandApply(Convert.ToString(itemdata["ItemID"]));
				}), null, null);
			}
			else
			{
				Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("UI20698"), Localization.Get("UI20678"), string.Empty, Localization.Get("UI20774"), new EventDelegate(() =>
				{
					Dictionary<string, object> post = new Dictionary<string, object>();
					post["itemID"] = Convert.ToString(itemdata["ItemID"]);
					post["cutLine"] = 0;
					CUIWebService.RequestWithConnectUI("guild/joinitemline", MiniJSON.Json.Serialize(post), true, true, (result) =>
					{
						List<object> lly = result.jsonValue.GetList();
						Dictionary<string, object> itemdata1 = lly[0] as Dictionary<string, object>;
						if (Convert.ToString(itemdata1["State"]) == "Not Join")
							Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
						else if (Convert.ToString(itemdata1["State"]) == "Max Count")
							Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20808"));
						else if (Convert.ToString(itemdata1["State"]) == "Max Line")
						{
							// "Max Line" is handled like "OK": the item is recorded as pending and
							// the entry is refreshed.
							Singleton<MainPlayer>.Instance.guildgiftitem = Convert.ToString(itemdata["ItemID"]);
							_newlist = lly[1] as Dictionary<string, object>;
							_oncancel();
						}else if (Convert.ToString(itemdata1["State"]) == "Lock Now")
							Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20821"));
						else if(Convert.ToString(itemdata1["State"]) == "OK")
						{
							Singleton<MainPlayer>.Instance.guildgiftitem = Convert.ToString(itemdata["ItemID"]);
							_newlist = lly[1] as Dictionary<string, object>;
							_oncancel();
						}
					});
				}), null, null);
			}
		}));
	}

	/// <summary>
	/// On "OK", lly[1] holds the refreshed entry for the item left and lly[2] the one for the item
	/// joined. Each goes into _newlist and through _oncancel in turn, since the handler replaces
	/// one entry per call. An empty lly[1] skips the first refresh.
	/// </summary>
	void CancelandApply(string itemid)
	{
		Dictionary<string, object> post = new Dictionary<string, object>();
		post["itemID"] = itemid;
		CUIWebService.RequestWithConnectUI("guild/cancelandapply", MiniJSON.Json.Serialize(post), true, true, (result) =>
		{
			List<object> lly = result.jsonValue.GetList();
			Dictionary<string, object> itemdata = lly[0] as Dictionary<string, object>;
			if (Convert.ToString(itemdata["State"]) == "OK")
			{
				_newlist = new Dictionary<string, object>();
				_newlist = lly[1] as Dictionary<string, object>;
				if (_newlist.Count != 0)
				{
					itemid = Convert.ToString(_newlist["ItemID"]);
					_oncancel();
				}

				_newlist = new Dictionary<string, object>();
				_newlist = lly[2] as Dictionary<string, object>;
				itemid = Convert.ToString(_newlist["ItemID"]);
				_oncancel();
			}else if (Convert.ToString(itemdata["State"]) == "Not Join")
				Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
			else if (Convert.ToString(itemdata["State"]) == "Max Count")
				Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20808"));
			else if (Convert.ToString(itemdata["State"]) == "Lock Now")
				Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20821"));
		});
	}

	/// <summary>
	/// Places are counted from 2 because the FirstLine holder is place 1. A match at index j gives
	/// rank j+2 and state 1. With no match, coutn1 ends at Count+2 and the label shows Count+1, the
	/// number of people in line. For Line [5,9], account 9 gets rank 3 and account 7 sees 3. An
	/// empty list leaves the labels unchanged.
	/// </summary>
	void getCount(List<object> linedata)
	{
		if (linedata.Count != 0)
		{
			rank = 0;
			_linelist = linedata;
			int coutn1 = 2;
			for (int j = 0; j < _linelist.Count; j++)
			{
				if (Convert.ToInt32(_linelist[j]) == Singleton<MainPlayer>.Instance.AccountID)
				{
					rank = coutn1;
					state = 1;
					break;
				}
				coutn1++;
			}
			if(state == 0)
			{
				_myrank.text = Localization.Get("UI20812").Replace("%number", Convert.ToString(coutn1 - 1));
				_haveRequest_Btn.gameObject.SetActiveSafe(false);
				_notRequest_Btn.gameObject.SetActiveSafe(true);
			}else
			{
				_detail_Btn.gameObject.SetActiveSafe(true);
				_myrank.gameObject.SetActiveSafe(true);
				_myrank.text = Localization.Get("UI20767").Replace("%rank", Convert.ToString(rank));
				_haveRequest_Btn.gameObject.SetActiveSafe(true);
				_notRequest_Btn.gameObject.SetActiveSafe(false);
			}
		}
	}
}
