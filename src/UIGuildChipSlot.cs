/*
 * One selectable soul item in the begging window: it shows the item and how many the player holds,
 * and a click posts a request for it at a gem price. With _beggingcost set, the price comes from
 * guild/getchipcost; otherwise it comes from the GuildBegCost setting. Both paths confirm the
 * price, check gems locally, then call guild/setchip. On OK they deduct gems, pass the new request
 * list to setChip, call closeui and refresh the main UI.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

public class UIGuildChipSlot : MonoBehaviour {
	
	public UIButton _main_Btn;
	public UILabel _amount_Text;
	
	public ItemSlot _main_Item;
	
	public GameObject _item_Object;
	
	public int _itemID;
	
	private bool _beggingcost;
	
	public void SettingUI(int itemID, GameObject it, Action<List<object>> setChip, Action closeui, bool beggingcost){
		_beggingcost=beggingcost;
		// The wrap grid refills rows, so old click handlers are removed before the new item is
		// bound.
		_main_Btn.onClick.Clear();
		_itemID =itemID;
		
		Item tempitem = new Item(_itemID, 1);
		_amount_Text.text = Localization.Get("UI20828").Replace("%amount", Convert.ToString(Singleton<MainPlayer>.Instance.GetItemAmountByTableID(tempitem)));
		// Shared by the closures below: it is set when the button is clicked, then read by the
		// confirm text, the gem check and the deduction.
		int cost =0;
		if (_main_Item == null){
            _main_Item = NGUITools.AddChild(_item_Object, it).GetComponent<ItemSlot>();
			_main_Item.SetItem(tempitem, false, ItemSlotType.None, false);
		}else{
			_main_Item.SetItem(tempitem, false, ItemSlotType.None, false);
		}
		
		_main_Btn.onClick.Add(new EventDelegate(delegate{
			if (_beggingcost){
				// Server-priced path: the cost is fetched first, and the confirm dialog opens only
				// inside the response.
				CUIWebService.RequestWithConnectUI("guild/getchipcost", "{}", true, true, delegate(WebService.CWebServiceResult result) {
					Dictionary<string, object> SystemData = result.jsonValue.GetMap();
					
					cost = Convert.ToInt32(SystemData["Cost"]);
					
					Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty,string.Empty,  Localization.Get("UI20830").Replace("%item", tempitem.Name).Replace("%gem", Convert.ToString(cost)), 
		                                          new  EventDelegate(delegate{
						// Too few gems opens the no-gem dialog and sends no request.
						if((long)Singleton<MainPlayer>.Instance.Gem<cost){
							Singleton<CUIManager>.Instance.ShowNoGemDialog(Singleton<CUIManager>.Instance.LastWindow());
							return;}
						
						Dictionary<string, object> dict = new Dictionary<string, object> ();
						dict["chipitem"] = _itemID;
						CUIWebService.RequestWithConnectUI("guild/setchip", Json.Serialize(dict), true, true, delegate(WebService.CWebServiceResult result2) {
							List<object> SystemData2 = result2.jsonValue.GetList();
							
							Dictionary<string, object> stateCheck = SystemData2[0] as Dictionary<string, object>;
							
							if (Convert.ToString(stateCheck["State"]) == "OK"){
								// Element 1 is the updated request list; setChip runs before
								// closeui, so the market rebuilds its grid before this window
								// closes.
								List<object> chipData = SystemData2[1] as List<object>; 

								// Gems are deducted locally only after the server answers OK.
								Singleton<MainPlayer>.Instance.Gem -= Convert.ToUInt32(cost);
								if (setChip !=null)
									setChip(chipData);
								
								if (closeui !=null)
									closeui();
								
								if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
									Singleton<MainPlayer>.Instance.fnUpdateUI();
							}else{
								// Only Not Join, Time Limit and No Gem get a response; any other
								// state shows nothing.
								if (Convert.ToString(stateCheck["State"]) == "Not Join"){
									Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();			
								}
								else if (Convert.ToString(stateCheck["State"]) == "Time Limit"){
									Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20837"));
								}
								else if (Convert.ToString(stateCheck["State"]) == "No Gem"){
									Singleton<CUIManager>.Instance.ShowNoGemDialog(Singleton<CUIManager>.Instance.LastWindow());
								}
							}
						});
					}), null, null);
				});
			}else{
				// Fixed-price path: the same flow as above, with the cost read from GuildBegCost.
				cost = Convert.ToInt32(CommonData.Instance.GetSetting("GuildBegCost"));
				Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty,string.Empty,  Localization.Get("UI20830").Replace("%item", tempitem.Name).Replace("%gem", Convert.ToString(cost)), 
	                                          new  EventDelegate(delegate{
					if((long)Singleton<MainPlayer>.Instance.Gem<cost){
						Singleton<CUIManager>.Instance.ShowNoGemDialog(Singleton<CUIManager>.Instance.LastWindow());
						return;}
					
					Dictionary<string, object> dict = new Dictionary<string, object> ();
					dict["chipitem"] = _itemID;
					CUIWebService.RequestWithConnectUI("guild/setchip", Json.Serialize(dict), true, true, delegate(WebService.CWebServiceResult result) {
						List<object> SystemData = result.jsonValue.GetList();
						
						Dictionary<string, object> stateCheck = SystemData[0] as Dictionary<string, object>;
						
						if (Convert.ToString(stateCheck["State"]) == "OK"){
							List<object> chipData = SystemData[1] as List<object>; 
							
							Singleton<MainPlayer>.Instance.Gem -= Convert.ToUInt32(cost);
							if (setChip !=null)
								setChip(chipData);

							if (closeui !=null)
								closeui();
							
							if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
								Singleton<MainPlayer>.Instance.fnUpdateUI();
						}else{
							if (Convert.ToString(stateCheck["State"]) == "Not Join"){
								Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();			
							}
							else if (Convert.ToString(stateCheck["State"]) == "Time Limit"){
								Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20837"));
							}
							else if (Convert.ToString(stateCheck["State"]) == "No Gem"){
								Singleton<CUIManager>.Instance.ShowNoGemDialog(Singleton<CUIManager>.Instance.LastWindow());
							}
						}
					});
				}), null, null);
			}
			
		}));
	}
	
	private void SetChip(){}
}
