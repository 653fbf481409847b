/*
 * Shows one guild gift (its item, count, the player's queue place and the queue of members waiting
 * for it) and lets the player join the queue, cancel, or pay gems to move to the front. linelist
 * holds queued account IDs in order: ReadLine fills it, getList turns it into display rows, and
 * SetWarp binds those rows to the wrap list. Initialize sets depth and fixed labels, and SettingUI
 * then fills the data and wires the three buttons. Each server reply is a list whose first element
 * holds State and, on OK, whose second holds the updated gift, kept in _newlist; _oncancel runs
 * after every successful change.
 */
using global::System.Collections;
using global::System.Collections.Generic;
using global::System;
using global::System.Linq;
using global::System.Text;
using global::UnityEngine;

public class UIGuildGiftDetail : CUIWindow
{
	public UIButton _cutline_Btn;

	public UIButton _haveRequest_Btn;

	public UIButton _notRequest_Btn;

	public UILabel _cutlin_Button_Text;

	public UILabel _haveRequest_Button_Text;

	public UILabel _notRequest_Button_Text;

	public UILabel _title_Text;

	public UILabel _rank;

	public UILabel _count;

	public UIScrollView _scrollview;

	public UIWrapContent _wrapcontent;

	/// <summary>
	/// Called after each successful join, cut or cancel.
	/// </summary>
	public Action _oncancel;

	/// <summary>
	/// Run when the window closes after the server reports the request was already cancelled.
	/// </summary>
	public Action _callonclose;

	public GameObject _item_Father;

	/// <summary>
	/// Queued account IDs in queue order, front first.
	/// </summary>
	private List<object> linelist = new List<object>();

	/// <summary>
	/// The latest gift record returned by the server.
	/// </summary>
	public Dictionary<string, object> _newlist = new Dictionary<string, object>();

	public override void Initialize()
	{
		UIPanel component = this._scrollview.GetComponent<UIPanel>();
		component.depth = this.Depth + 1;
		this._title_Text.text = Localization.Get("UI20772");
		this._cutlin_Button_Text.text = Localization.Get("UI20771");
		this._haveRequest_Button_Text.text = Localization.Get("UI20764");
		this._notRequest_Button_Text.text = Localization.Get("UI20765");
	}

	/// <summary>
	/// A state of 0 means the player is not queued, which shows the join button; any other value
	/// shows the cancel button. rank is the player's queue position and drives both the label and
	/// the gem cost of cutting the line.
	/// </summary>
	public void SettingUI(Dictionary<string, object> itemlist, int state, int rank)
	{
		this._count.text = Localization.Get("UI20766").Replace("%number", Convert.ToString(itemlist["Count"]));
		this._rank.text = Localization.Get("UI20770").Replace("%number", Convert.ToString(rank));
		if (state == 0)
		{
			this._haveRequest_Btn.gameObject.SetActiveSafe(false);
			this._notRequest_Btn.gameObject.SetActiveSafe(true);
		}
		else
		{
			this._notRequest_Btn.gameObject.SetActiveSafe(false);
			this._haveRequest_Btn.gameObject.SetActiveSafe(true);
		}
		// linelist is only appended to here, never cleared, so this method is meant to run once
		// per window.
		this.ReadLine(itemlist);
		Item item = new Item(Convert.ToString(itemlist["ItemID"]), 1);
		GameObject gameObject = NGUITools.AddChild(this._item_Father, Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject);
		ItemSlot component = gameObject.GetComponent<ItemSlot>();
		component.SetItem(item, true, ItemSlotType.None, false);
		component.ItemAmount.text = string.Empty;
		this._cutline_Btn.onClick.Clear();
		this._cutline_Btn.onClick.Add(new EventDelegate(delegate
		{
			// A player already at the front cannot cut, so neither a dialog nor a request follows.
			if (Convert.ToInt32(itemlist["FirstLine"]) == Singleton<MainPlayer>.Instance.AccountID)
			{
				Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20805"));
			}
			else
			{
				// The cost grows with the places skipped: with GuildCutLinePay 10 and rank 4 it is
				// 10 * 3 = 30, and rank 1 costs 0.
				int cost = Convert.ToInt32(CommonData.Instance.GetSetting("GuildCutLinePay")) * (rank - 1);
				Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("UI20698"), Localization.Get("UI20678"), string.Empty, Localization.Get("UI20775").Replace("%cost", Convert.ToString(cost)), new EventDelegate(delegate
				{
					// The comparison is strict, so a player holding exactly the cost, 30 gems for
					// a cost of 30, gets the no-gem dialog instead of a request.
					if ((long)((ulong)Singleton<MainPlayer>.Instance.Gem) > (long)cost)
					{
						Dictionary<string, object> dictionary = new Dictionary<string, object>();
						dictionary["itemID"] = Convert.ToString(itemlist["ItemID"]);
						// A cutLine of 1 asks to jump to the front; the join button sends 0.
						dictionary["cutLine"] = 1;
						CUIWebService.RequestWithConnectUI("guild/joinitemline", MiniJSON.Json.Serialize(dictionary), true, true, delegate(WebService.CWebServiceResult result)
						{
							List<object> list3 = result.jsonValue.GetList();
							Dictionary<string, object> dictionary2 = list3[0] as Dictionary<string, object>;
							if (Convert.ToString(dictionary2["State"]) == "Not Join")
							{
								Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
							}
							else if (Convert.ToString(dictionary2["State"]) == "No Money")
							{
								Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
							}
							else if (Convert.ToString(dictionary2["State"]) == "Already Cancel")
							{
								// Confirming the message closes the window, and _callonclose runs
								// through onClose.
								Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("UI20698"), string.Empty, Localization.Get("UI20809"), new EventDelegate(delegate
								{
									this.onClose.Add(delegate
									{
										this._callonclose();
										return;
									});
									this.OnClose();
									return;
								}));
							}
							else if (Convert.ToString(dictionary2["State"]) == "Already First")
							{
								Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20805"));
							}
							else if (Convert.ToString(dictionary2["State"]) == "Lock Now")
							{
								Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20821"));
							}
							else if (Convert.ToString(dictionary2["State"]) == "OK")
							{
								// After a cut the player is first, so the rank is set to 1
								// directly. linelist is rebuilt from the returned gift's FirstLine
								// and Line and the list is redrawn. The third response element
								// holds the player's new gem total, which is stored and passed to
								// fnUpdateUI when that is set.
								this._haveRequest_Btn.gameObject.SetActive(true);
								this._rank.gameObject.SetActiveSafe(true);
								this._notRequest_Btn.gameObject.SetActive(false);
								this._rank.text = Localization.Get("UI20770").Replace("%number", Convert.ToString(1));
								this._newlist = (list3[1] as Dictionary<string, object>);
								this.linelist.Clear();
								this.linelist.Add(Convert.ToInt32(this._newlist["FirstLine"]));
								List<object> list4 = MiniJSON.Json.Deserialize(Convert.ToString(this._newlist["Line"])) as List<object>;
								for (int j = 0; j < list4.Count; j++)
								{
									this.linelist.Add(Convert.ToInt32(list4[j]));
								}
								this._oncancel();
								this.SetWarp();
								Dictionary<string, object> dictionary3 = list3[2] as Dictionary<string, object>;
								Singleton<MainPlayer>.Instance.Gem = Convert.ToUInt32(dictionary3["Gem"]);
								if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
								{
									Singleton<MainPlayer>.Instance.fnUpdateUI();
								}
							}
							return;
						}, null, new object[0]);
					}
					else
					{
						Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
					}
					return;
				}), null, null);
			}
			return;
		}));
		this._haveRequest_Btn.onClick.Clear();
		this._haveRequest_Btn.onClick.Add(new EventDelegate(delegate
		{
			Dictionary<string, object> post = new Dictionary<string, object>();
			post["itemID"] = Convert.ToString(itemlist["ItemID"]);
			Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("UI20698"), Localization.Get("UI20678"), string.Empty, Localization.Get("UI20773"), new EventDelegate(delegate
			{
				CUIWebService.RequestWithConnectUI("guild/cancelitemline", MiniJSON.Json.Serialize(post), true, true, delegate(WebService.CWebServiceResult result)
				{
					List<object> list3 = result.jsonValue.GetList();
					Dictionary<string, object> dictionary = list3[0] as Dictionary<string, object>;
					if (Convert.ToString(dictionary["State"]) == "Not Join")
					{
						Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
					}
					else if (Convert.ToString(dictionary["State"]) == "Already Cancel")
					{
						Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("UI20698"), string.Empty, Localization.Get("UI20809"), new EventDelegate(delegate
						{
							this.onClose.Add(delegate
							{
								this._callonclose();
								return;
							});
							this.OnClose();
							return;
						}));
					}
					else if (Convert.ToString(dictionary["State"]) == "Lock Now")
					{
						Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20821"));
					}
					else if (Convert.ToString(dictionary["State"]) == "OK")
					{
						// A guildgiftitem of "0" marks no requested gift, and the join path stores
						// the item ID there. The window then closes, so the list is not redrawn.
						Singleton<MainPlayer>.Instance.guildgiftitem = "0";
						this._haveRequest_Btn.gameObject.SetActive(false);
						this._notRequest_Btn.gameObject.SetActive(true);
						this._rank.gameObject.SetActiveSafe(false);
						this._newlist = (list3[1] as Dictionary<string, object>);
						this._oncancel();
						this.OnClose();
					}
					return;
				}, null, new object[0]);
				return;
			}), null, null);
			return;
		}));
		this._notRequest_Btn.onClick.Clear();
		this._notRequest_Btn.onClick.Add(new EventDelegate(delegate
		{
			// The join limit is checked here first: at or over the guild's giftcount no request is
			// sent, and the alert is the same one the server's Max Count answer gives.
			if (Singleton<MainPlayer>.Instance.guildgiftcount >= Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.giftcount)
			{
				Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20808"));
			}
			else
			{
				Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("UI20698"), Localization.Get("UI20678"), string.Empty, Localization.Get("UI20774"), new EventDelegate(delegate
				{
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					dictionary["itemID"] = Convert.ToString(itemlist["ItemID"]);
					dictionary["cutLine"] = 0;
					CUIWebService.RequestWithConnectUI("guild/joinitemline", MiniJSON.Json.Serialize(dictionary), true, true, delegate(WebService.CWebServiceResult result)
					{
						List<object> list3 = result.jsonValue.GetList();
						Dictionary<string, object> dictionary2 = list3[0] as Dictionary<string, object>;
						if (Convert.ToString(dictionary2["State"]) == "Not Join")
						{
							Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
						}
						else if (Convert.ToString(dictionary2["State"]) == "Max Count")
						{
							Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20808"));
						}
						else if (Convert.ToString(dictionary2["State"]) == "Max Line")
						{
							Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20810"));
						}
						else if (Convert.ToString(dictionary2["State"]) == "Lock Now")
						{
							Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20821"));
						}
						else if (Convert.ToString(dictionary2["State"]) == "OK")
						{
							Singleton<MainPlayer>.Instance.guildgiftitem = Convert.ToString(itemlist["ItemID"]);
							this._haveRequest_Btn.gameObject.SetActive(true);
							this._rank.gameObject.SetActiveSafe(true);
							this._notRequest_Btn.gameObject.SetActive(false);
							this._newlist = (list3[1] as Dictionary<string, object>);
							this.linelist.Clear();
							this.ReadLine(this._newlist);
							// The position is the player's index in linelist plus one: for [101,
							// 205, 333] and account 205 the label reads 2. If the account is
							// absent, FindIndex gives -1 and the label reads 0.
							this._rank.text = Localization.Get("UI20770").Replace("%number", Convert.ToString(this.linelist.FindIndex(x => Convert.ToInt32(x) == Singleton<MainPlayer>.Instance.AccountID) + 1));
							this._oncancel();
							List<Dictionary<string, object>> _datalist2 = new List<Dictionary<string, object>>();
							_datalist2 = this.getList(this.linelist);
							// Rebinds the wrap list the same way SetWarp does, but leaves the
							// scroll view's enabled state unchanged.
							this._wrapcontent.onInitializeItem = delegate(GameObject go, int Wrap, int index)
							{
								UIGuildGiftAssignListItem uIGuildGiftAssignListItem = go.GetComponent<UIGuildGiftAssignListItem>();
								int num = 0;
								if (index != 0)
								{
									num = Mathf.Abs(index);
								}
								if (_datalist2.Count <= num)
								{
									go.SetActiveSafe(false);
								}
								else
								{
									go.SetActiveSafe(true);
									Dictionary<string, object> dictionary3 = _datalist2[num];
									uIGuildGiftAssignListItem.SettingUI(dictionary3, this.Depth + 1, "0", 1);
								}
								return;
							};
							this._wrapcontent.Reset();
							this._wrapcontent.Init();
							this._wrapcontent.minIndex = 0 - _datalist2.Count + 1;
							this._wrapcontent.maxIndex = 0;
						}
						return;
					}, null, new object[0]);
					return;
				}), null, null);
			}
			return;
		}));
		// Draws the queue that ReadLine took from itemlist above.
		this.SetWarp();
	}

	// Appends a gift's queue to linelist: FirstLine, where it is not 0 (the front spot empty), then
	// the Line list, which an empty string leaves empty.
	private void ReadLine(Dictionary<string, object> gift)
	{
		if (Convert.ToInt32(gift["FirstLine"]) != 0)
		{
			this.linelist.Add(Convert.ToInt32(gift["FirstLine"]));
		}
		List<object> list = (MiniJSON.Json.Deserialize(Convert.ToString(gift["Line"])) as List<object>) ?? new List<object>();
		for (int i = 0; i < list.Count; i++)
		{
			this.linelist.Add(Convert.ToInt32(list[i]));
		}
	}

	/// <summary>
	/// Wrap indices run from 0 down to 1 - n, and Abs(index) picks the row: with 3 queued accounts
	/// minIndex is -2, and index -2 shows the third row. Items whose position is past the end of
	/// the list are hidden.
	/// </summary>
	private void SetWarp()
	{
		List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
		list = this.getList(this.linelist);
		this._wrapcontent.onInitializeItem = delegate(GameObject go, int Wrap, int index)
		{
			UIGuildGiftAssignListItem uIGuildGiftAssignListItem = go.GetComponent<UIGuildGiftAssignListItem>();
			int num = 0;
			if (index != 0)
			{
				num = Mathf.Abs(index);
			}
			if (list.Count <= num)
			{
				go.SetActiveSafe(false);
			}
			else
			{
				go.SetActiveSafe(true);
				Dictionary<string, object> dictionary = list[num];
				uIGuildGiftAssignListItem.SettingUI(dictionary, this.Depth + 1, "0", 1);
			}
			return;
		};
		this._wrapcontent.Reset();
		this._wrapcontent.Init();
		this._wrapcontent.minIndex = 0 - list.Count + 1;
		this._wrapcontent.maxIndex = 0;
		// Scrolling is turned off when there are fewer than 4 rows.
		if (list.Count < 4)
		{
			this._scrollview.enabled = false;
		}
		else
		{
			this._scrollview.enabled = true;
		}
	}

	/// <summary>
	/// Builds one row per account, with name, icon and level looked up among guild members and Rank
	/// set to the position starting at 1. No Point is set, which is why these rows are shown with
	/// type 1, the path that never reads it.
	/// </summary>
	private List<Dictionary<string, object>> getList(List<object> data)
	{
		List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
		int num = 1;
		foreach (object current in data)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary["AccountID"] = Convert.ToString(current);
			dictionary["EventID"] = "0";
			dictionary["Icon"] = Singleton<MainPlayer>.Instance.GuildInformation.FindmemberIcon(Convert.ToInt32(current));
			dictionary["Level"] = Singleton<MainPlayer>.Instance.GuildInformation.FindmemberLevel(Convert.ToInt32(current));
			dictionary["Name"] = Singleton<MainPlayer>.Instance.GuildInformation.FindMemberName(Convert.ToInt32(current));
			dictionary["Rank"] = Convert.ToString(num);
			num++;
			list.Add(dictionary);
		}
		return list;
	}

	public override string GetPath()
	{
		return "UILocal/Prefabs/Guild/UIGuildGiftDetail";
	}

	public override bool OnUndo()
	{
		this.OnClose();
		return true;
	}
}
