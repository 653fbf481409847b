/*
 * Fills one guild chat row from a TalkData: sender name, level, hero icon, VIP digits, wing
 * marker, rank badge and an age label that shows only the largest whole unit. Rows of Type 0 show
 * filtered chat text, and every other Type shows a part request with the requested item, the
 * player's own stock of it, and tip, close and give buttons. SettingUI stores _index, _itemID and
 * _accountID, and the button handlers read them later, so the handlers act on the latest call's
 * data. The give path checks age and stock, confirms, posts guild/givechip, and on "OK" bumps the
 * give count, removes one item locally, calls givechip with _index and shows the rewards.
 * SettingPostUI is a lighter variant that sets only the name, age and text.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using MiniJSON;
using GLib;

public class UIGuildTalkSlot : MonoBehaviour
{

	public UIButton _tip_Btn;

	public UIButton _beg_Btn;

	public UIButton _tipclose_Btn;

	public UILabel _chipname;

	public UILabel _level;

	public UILabel _time;

	public UILabel _text;

	public UILabel _chiptime;

	public UILabel _name_Text;

	public UILabel _amount_Text;

	public UILabel _item_Text;

	public UILabel _givechip_Name;

	public UILabel _chip_Count;

	public GameObject _request_UI;

	public GameObject _rank1;

	public GameObject _rank2;

	public GameObject _vip_Go;

	public GameObject _chip_UI;

	public GameObject _talk_UI;

	public GameObject _item_Object;

	public GameObject _tip_UI;

	public UIWidget _backGroud;

	public UITexture _icon;

	public ItemSlot _main_Item;

	public UISprite _vip_left;

	public UISprite _vip_right;

	public GameObject _wingObject;

	public UISprite _wingSprite;

	public int _index;

	private string resoursepath = "Texture/Icon/";

	private string vipname = "ID_top_p18_";

	private int _itemID;

	private int _accountID;

	public DateTime Ttime = DateTime.Now;

	public void SettingPostUI(TalkData data)
	{
		_name_Text.text = data.Name;

		TimeSpan diff;
		string talktime;
		// Server "now" is ServerTime plus ServerNowDiff in seconds, and the talk time is
		// subtracted from it; unlike SettingUI, a negative result is not clamped here.
		diff = (Singleton<Main>.Instance.ServerTime.AddSeconds(Singleton<Main>.Instance.ServerNowDiff().TotalSeconds) - data.TalkTime);
		talktime = string.Empty;

		// Only the largest whole unit is shown: 1 day 5 hours gives the days text with "1", and 2
		// hours 59 minutes gives the hours text with "2".
		if (diff.Days >= 1)
		{
			talktime = Localization.Get("UI20221").Replace("%t", diff.Days.ToString());
		}
		else if (diff.Hours >= 1)
		{
			talktime = Localization.Get("UI20222").Replace("%t", diff.Hours.ToString());
		}
		else if (diff.Minutes >= 1)
		{
			talktime = Localization.Get("UI20223").Replace("%t", diff.Minutes.ToString());
		}
		else
		{
			talktime = Localization.Get("UI20224").Replace("%t", diff.Seconds.ToString());
		}

		if (_time != null)
		{
			_time.text = talktime;
		}

		_text.text = data.TalkText;

	}


	public void SettingUI(TalkData data, int index, Action<int> givechip, Action opentip)
	{
		// The wing marker is shown only for a positive WingID; zero or negative hides it.
		if (data.WingID > 0)
		{
			_wingObject.SetActiveSafe(true);
		}
		else
		{
			_wingObject.SetActiveSafe(false);
		}

		_name_Text.text = data.Name;
		_chipname.text = Localization.Get("UI20827").Replace("%name", data.Name);
		_level.text = Convert.ToString(data.Level);
		// The icon path is the fixed texture folder plus the icon name that HeroIDtoIcon maps from
		// the numeric Icon value.
		_icon.mainTexture = Resources.Load(resoursepath + CommonData.Instance.HeroIDtoIcon(Convert.ToInt32(data.Icon))) as Texture;
		// Every optional part is switched off first and re-enabled below from this data, so
		// nothing from an earlier call on the same slot stays visible.
		_rank1.SetActiveSafe(false);
		_rank2.SetActiveSafe(false);
		_chip_UI.SetActiveSafe(false);
		_talk_UI.SetActiveSafe(false);
		_vip_Go.SetActive(true);
		_index = index;

		// The right digit is re-enabled on every call because the single-digit branch below hides
		// it.
		_vip_right.gameObject.SetActiveSafe(true);

		//vip生成
		if (data.Vip > 9)
		{
			// Two-digit VIP is split into tens and units, for example Vip 12 gives left sprite
			// vipname+"1" and right sprite vipname+"2".
			int left = (Convert.ToInt32(data.Vip) / 10);
			int right = (Convert.ToInt32(data.Vip) % 10);
			_vip_right.spriteName = vipname + Convert.ToString(right);
			_vip_left.spriteName = vipname + Convert.ToString(left);
		}
		else if (data.Vip == 0)
		{
			// VIP 0 hides the whole VIP group.
			_vip_Go.SetActive(false);
		}
		else
		{
			// A single digit goes on the left sprite and the right one is hidden, for example Vip
			// 7 gives only vipname+"7".
			_vip_right.gameObject.SetActive(false);
			_vip_left.spriteName = vipname + Convert.ToString(data.Vip);
		}

		Ttime = data.TalkTime;

		
		TimeSpan diff;
		string talktime;
		diff = Singleton<Main>.Instance.ServerTime.AddSeconds(Singleton<Main>.Instance.ServerNowDiff().TotalSeconds) - data.TalkTime;

		// If the talk time is ahead of the computed server now, the span is replaced by one of
		// about zero, so the label falls to the seconds branch.
		if (diff.TotalMinutes < 0)
		{
			diff = DateTime.UtcNow-DateTime.UtcNow;
		}
		talktime = string.Empty;

		if (diff.Days >= 1)
		{
			talktime = Localization.Get("UI20221").Replace("%t", diff.Days.ToString());
		}
		else if (diff.Hours >= 1)
		{
			talktime = Localization.Get("UI20222").Replace("%t", diff.Hours.ToString());
		}
		else if (diff.Minutes >= 1)
		{
			talktime = Localization.Get("UI20223").Replace("%t", diff.Minutes.ToString());
		}
		else
		{
			talktime = Localization.Get("UI20224").Replace("%t", diff.Seconds.ToString());
		}

		if (_time != null)
		{
			_time.text = talktime;
		}

		if (_chiptime != null)
		{
			_chiptime.text = talktime;
		}

		// State 0 shows the first rank badge, 1 the second, and any other value shows neither.
		if (data.State == 0)
		{
			_rank1.SetActiveSafe(true);

		}
		else if (data.State == 1)
		{
			_rank2.SetActiveSafe(true);
		}

		//聊天 || 零件
		if (data.Type == 0)
		{
			// Chat text is passed through CheckBanText before it is displayed.
			string talkcontent = CommonData.Instance.CheckBanText(data.TalkText);

			_text.text = talkcontent;
			_talk_UI.SetActiveSafe(true);
		}
		else
		{
			// The tip popup starts hidden and opens only from _tip_Btn.
			_tip_UI.SetActiveSafe(false);

			_itemID = data.Gift;
			Item item = new Item(_itemID, 1);
			_accountID = data.AccountID;

			// The amount shown is the player's own count of the requested item, not the
			// requester's.
			_amount_Text.text = Localization.Get("UI20828").Replace("%amount", Convert.ToString(Singleton<MainPlayer>.Instance.GetItemAmountByTableID(item)));
			_item_Text.text = item.Name;

			var itemRes = Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject;

			// The item slot prefab is instantiated under _item_Object only on the first request
			// row, and later calls reuse it through SetItem.
			if (_main_Item == null)
			{
				_main_Item = NGUITools.AddChild(_item_Object, itemRes).GetComponent<ItemSlot>();
				_main_Item.SetItem(item, false, ItemSlotType.None, false);
			}
			else
			{
				_main_Item.SetItem(item, true, ItemSlotType.None, false);
			}

			_chip_UI.SetActiveSafe(true);
			// The player cannot answer their own request, so the give button is hidden when the
			// requester is the current account.
			if (_accountID == Singleton<MainPlayer>.Instance.AccountID)
			{
				_beg_Btn.gameObject.SetActiveSafe(false);
			}
			else
			{
				_beg_Btn.gameObject.SetActiveSafe(true);
			}

			// Listeners are cleared before each Add so repeated SettingUI calls do not stack
			// handlers.
			_tip_Btn.onClick.Clear();
			_tip_Btn.onClick.Add(new EventDelegate(delegate 
			{
				// The tip shows the player's current give count against the limit that the VIP
				// service returns for GuildContributionCount.
				_chip_Count.text = Localization.Get("UI20825").Replace("%min", Convert.ToString(Singleton<MainPlayer>.Instance.guildChipGiveCount)).Replace("%max", Singleton<MainPlayer>.Instance.GetVIPService<string>("GuildContributionCount"));
                _tip_UI.SetActiveSafe(true);

				
			}));

			_tipclose_Btn.onClick.Clear();
			_tipclose_Btn.onClick.Add(new EventDelegate(delegate 
			{
                _tip_UI.SetActiveSafe(false);
			}));

			_beg_Btn.onClick.Clear();
			_beg_Btn.onClick.Add(new EventDelegate(delegate
			{
				// Age here is measured on the device clock, in local time as TalkTime is. An expired
				// request makes no server call; confirming only reports the index through givechip.
				if ((DateTime.Now - data.TalkTime).TotalSeconds > Convert.ToInt32(CommonData.Instance.GetSetting("GuildChipLimitTime")))	//時間超過
				{
					Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI20835"), new EventDelegate(delegate
					{
						givechip(_index);
					}));
				}
				else if (Convert.ToInt32(Singleton<MainPlayer>.Instance.GetItemAmountByID(_itemID)) <= 0)
				{
					Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI20836"), null);
				}
				else
				{
					
					// The server request is sent only after the player confirms this dialog.
					Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty, Localization.Get("UI20834"), new EventDelegate(delegate
					{
						
						var param = new Dictionary<string, object>();
						param["account"] = _accountID;
						param["chipitem"] = _itemID;

						CUIWebService.RequestWithConnectUI("guild/givechip", Json.Serialize(param), true, true, (result) =>
						{							
							// The response is a list: element 0 holds State, and on success
							// element 1 holds the reward entries.
							var res = result.jsonValue.GetList();
							var resinfo = res[0] as Dictionary<string, object>;
							if (Convert.ToString(resinfo["State"]) == "OK")
							{
								//給零件次數記錄+1
								Singleton<MainPlayer>.Instance.guildChipGiveCount = Singleton<MainPlayer>.Instance.guildChipGiveCount + 1;
								
								var rewardlist = res[1] as List<object>;
								var itemList = new List<Item>();

								// Each reward entry becomes an Item from its AttachmentID and
								// Amount.
								foreach (var reward in rewardlist)
								{						
									var info = reward as Dictionary<string, object>;
									var item = new Item(Convert.ToString(info["AttachmentID"]), Convert.ToInt32(info["Amount"]));
									itemList.Add(item);
								}

								// The given part is removed from the local inventory, one unit of
								// _itemID.
								Singleton<MainPlayer>.Instance.DeleteItem(Convert.ToString(_itemID), 1,true);
								
								givechip(_index);		//愛心傳遞
								Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty, string.Empty, itemList, true, null);
							}
							else
							{
								// Each known failure state maps to its own alert, "Not Join" calls
								// NotInGuild instead, and any other state shows a generic message.
								if (Convert.ToString(resinfo["State"]) == "Not Join")
								{
									Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
								}
								else if (Convert.ToString(resinfo["State"]) == "Count Error")
								{
									Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20838"));
								}
								else if (Convert.ToString(resinfo["State"]) == "Opp Error")
								{
									Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20839"));
								}
								else if (Convert.ToString(resinfo["State"]) == "Not Have")
								{
									Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20836"));
								}
								else if (Convert.ToString(resinfo["State"]) == "Already Have")
								{
									Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20845"));
								}
								else 
								{
									Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20652"));
								}
							}
						});
					}), null, null);
				}

			}));

			// A non-empty GiveChipName means the request was already answered, so the giver line
			// replaces the request area; item is the one built from data.Gift above.
			if (data.GiveChipName != string.Empty)
			{
				_givechip_Name.gameObject.SetActiveSafe(true);
				_givechip_Name.text = Localization.Get("UI20846").Replace("%mainplayer", data.Name).Replace("%giveplayer", data.GiveChipName).Replace("%item", item.Name);
				_request_UI.SetActiveSafe(false);

			}
			else
			{
				_givechip_Name.gameObject.SetActiveSafe(false);
				_request_UI.SetActiveSafe(true);
			}

		}

	}

}
