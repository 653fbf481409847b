/*
 * Fills one member row of a gift list with a rank badge or number, name, level and icon. For type
 * 0 it also shows the point total and wires a button that asks for confirmation and then asks the
 * server to give the gift item to that member. Type 1, which the detail window uses, leaves the
 * point label and button as they were. A successful assignment sets guildgiftassgin to 1 and calls
 * onAssign, which the owner must set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGuildGiftAssignListItem : MonoBehaviour
{
	public UIButton _main_Btn;

	public UILabel _name;

	public UILabel _level;

	public UILabel _point;

	public UILabel _rank1;

	public UILabel _rank2;

	public GameObject _first;

	public GameObject _second;

	public GameObject _third;

	public HeadIcon _heroicon;

	public Action onAssign;

	/// <summary>
	/// A row can be filled more than once, so every badge and rank label is cleared before the new
	/// rank is shown.
	/// </summary>
	private void init()
	{
		this._first.SetActiveSafe(false);
		this._second.SetActiveSafe(false);
		this._third.SetActiveSafe(false);
		this._rank1.text = string.Empty;
		this._rank2.text = string.Empty;
	}

	public void SettingUI(Dictionary<string, object> dict, int d, string itemID, int type = 0)
	{
		this.init();
		this._heroicon.Init(CommonData.Instance.HeroIDtoIcon(Convert.ToInt32(dict["Icon"])));
		// Ranks 1 to 3 show a badge object; any other value, 0 included, is written as text into
		// both rank labels.
		switch (Convert.ToInt32(dict["Rank"]))
		{
		case 1:
			this._first.SetActiveSafe(true);
			break;
		case 2:
			this._second.SetActiveSafe(true);
			break;
		case 3:
			this._third.SetActiveSafe(true);
			break;
		default:
			this._rank1.text = Convert.ToString(dict["Rank"]);
			this._rank2.text = Convert.ToString(dict["Rank"]);
			break;
		}
		this._name.text = Convert.ToString(dict["Name"]);
		this._level.text = Convert.ToString(dict["Level"]);
		if (type == 0)
		{
			this._point.text = Convert.ToString(dict["Point"]);
			this._main_Btn.onClick.Clear();
			this._main_Btn.onClick.Add(new EventDelegate(delegate
			{
				// The item is built only to read its display name for the confirmation text.
				Item item = new Item(Convert.ToString(itemID), 1);
				Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("UI20635"), Localization.Get("UI20678"), string.Empty, Localization.Get("UI20758").Replace("%item", item.Name).Replace("%player", Convert.ToString(dict["Name"])), new EventDelegate(delegate
				{
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					dictionary["accountID"] = Convert.ToInt32(dict["AccountID"]);
					dictionary["itemID"] = Convert.ToString(dict["ItemID"]);
					dictionary["count"] = 1;
					// Sends count 1 for the row's account; the first element of the response
					// carries State.
					CUIWebService.RequestWithConnectUI("guild/assignItem", MiniJSON.Json.Serialize(dictionary), true, true, delegate(WebService.CWebServiceResult result)
					{
						List<object> list = result.jsonValue.GetList();
						Dictionary<string, object> dictionary2 = list[0] as Dictionary<string, object>;
						if (Convert.ToString(dictionary2["State"]) == "Not Join")
						{
							Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
						}
						else if (Convert.ToString(dictionary2["State"]) == "Power Error")
						{
							Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20727"));
						}
						else if (Convert.ToString(dictionary2["State"]) == "Lock Now")
						{
							Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20821"));
						}
						else
						{
							Singleton<MainPlayer>.Instance.guildgiftassgin = 1;
							this.onAssign();
						}
						return;
					}, null, new object[0]);
					return;
				}), null, null);
				return;
			}));
		}
	}
}
