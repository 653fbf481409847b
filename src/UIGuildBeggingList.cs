/*
 * Shows one guild chip request and lets the player give the requested item. SettingUI fills in the
 * requester name, the item, how many the player holds and how long ago the request was made, then
 * binds the button. A give goes through a confirm dialog and guild/givechip. On OK the give count
 * rises, one item is removed, _givechip(_index) lets the market drop the row and the rewards are
 * shown. An expired request skips the server and only removes the row.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

public class UIGuildBeggingList : MonoBehaviour {
	
	public UIButton _Main_Btn;
	
	public UILabel _name_Text;
	public UILabel _item_Text;
	public UILabel _time_Text;
	public UILabel _amount_Text;
	public GameObject _item_Object;
	
	public ItemSlot _main_Item;
	
	private int _itemID;
	private int _accountID;
	
	private DateTime _begtime;
	
	/// <summary>
	/// Position of this request in the market's list, handed back through _givechip.
	/// </summary>
	public int _index;

	public void SettingUI(int itemID, int account, GameObject it, DateTime begtime, int index, Action<int> _givechip){
		_index=index;
		_begtime=begtime;
        TimeSpan TS = DateTime.Now - begtime;

		Item temp = new Item(itemID, 1);
		
		_itemID =itemID;
		_accountID=account;
		_name_Text.text = Localization.Get("UI20827").Replace("%name", Singleton<MainPlayer>.Instance.GuildInformation.FindMemberName(account));
		_amount_Text.text = Localization.Get("UI20828").Replace("%amount", Convert.ToString(Singleton<MainPlayer>.Instance.GetItemAmountByTableID(temp)));
		_item_Text.text = temp.Name;
		// The item slot is created from the prefab on the first call and reused after that.
		if (_main_Item == null){
            _main_Item = NGUITools.AddChild(_item_Object, it).GetComponent<ItemSlot>();
			_main_Item.SetItem(temp, false, ItemSlotType.None, false);
		}else{
            _main_Item.SetItem(temp, true, ItemSlotType.None, false);
		}
		// When begtime is not before now, _time_Text keeps whatever it showed before.
		if (TS.TotalSeconds >0){
			// Hours text starts at two full hours; below that the whole minutes, e.g. 1 h 30 m gives 90.
			if (TS.TotalHours >= 2){
				_time_Text.text = Localization.Get("UI20832").Replace("%hour", Convert.ToString((int)TS.TotalHours));
			}
			else
			{
				_time_Text.text = Localization.Get("UI20831").Replace("%min", Convert.ToString((int)TS.TotalMinutes));
			}
		}
		
		
		// Clearing first stops a reused row from keeping handlers bound to an earlier request.
		_Main_Btn.onClick.Clear();
		
		// Giving is blocked for the player's own request, and once guildChipGiveCount reaches the
		// VIP GuildContributionCount.
		if(account == Singleton<MainPlayer>.Instance.AccountID
				|| Singleton<MainPlayer>.Instance.guildChipGiveCount >= Singleton<MainPlayer>.Instance.GetVIPService<int>("GuildContributionCount"))
			_Main_Btn.isEnabled = false;
		else
		{
			_Main_Btn.isEnabled = true;

			_Main_Btn.onClick.Add(new EventDelegate(delegate {
				// Age is checked at click time. Past GuildChipLimitTime seconds the player gets a
				// notice, and on confirming it the row is removed without any request.
				if((DateTime.Now - _begtime).TotalSeconds > Convert.ToInt32(CommonData.Instance.GetSetting("GuildChipLimitTime"))){
					Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI20835"), new EventDelegate(delegate {
						_givechip(_index);
					}));
					return;
				}
				
				if(Convert.ToInt32(Singleton<MainPlayer>.Instance.GetItemAmountByID(_itemID))<=0){
					Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI20836"), null);
					return;
				}
				
				Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty,string.Empty,  Localization.Get("UI20834"), 
					new  EventDelegate(delegate{
					Dictionary<string, object> dict = new Dictionary<string, object> ();
					dict["account"]=_accountID;
					dict["chipitem"] = _itemID;
					CUIWebService.RequestWithConnectUI("guild/givechip", Json.Serialize(dict), true, true, delegate(WebService.CWebServiceResult result) {
						// Element 0 carries State; on OK, element 1 is a list of rewards with
						// AttachmentID and Amount.
						List<object> SystemData = result.jsonValue.GetList();
						
						Dictionary<string, object> stateCheck = SystemData[0] as Dictionary<string, object>;
						
						if (Convert.ToString(stateCheck["State"]) == "OK"){
							Singleton<MainPlayer>.Instance.guildChipGiveCount = Singleton<MainPlayer>.Instance.guildChipGiveCount+1;
							List<object> reward = SystemData[1] as List<object>;
							
							List<Item> rewarditem = new List<Item>();
							foreach(object data in reward){
								Dictionary<string, object> itemdata = data as Dictionary<string, object>;

								Item _temp = new Item(Convert.ToString(itemdata["AttachmentID"]), Convert.ToInt32(itemdata["Amount"]));
								rewarditem.Add(_temp);
							}

							// The local inventory is reduced by one only after the server has
							// answered OK.
							Singleton<MainPlayer>.Instance.DeleteItem(Convert.ToString(_itemID), 1, true);
							
							_givechip(_index);
							
							Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty, string.Empty, rewarditem, true, null);
						}else{
							// Not Join resets the guild state; the other known states map to their
							// own alerts, and anything else shows a generic one.
							if (Convert.ToString(stateCheck["State"]) == "Not Join"){
								Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();			
							}else if (Convert.ToString(stateCheck["State"]) == "Count Error"){
								Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20838"));
							}
							else if (Convert.ToString(stateCheck["State"]) == "Opp Error"){
								Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20839"));
							}
							else if (Convert.ToString(stateCheck["State"]) == "Not Have"){
								Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20836"));
							}else{
								Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20652"));
							}
						}
					});
				}), null, null); 
			}));
		}
	}
}
