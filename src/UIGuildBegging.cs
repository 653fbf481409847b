/*
 * Lets the player pick which hero soul item to request from the guild. SettingUI fills _datalist
 * from GetItemList and lays the IDs out four per wrap-grid row. Each UIGuildChipSlot gets the
 * caller's setChip callback and setEnd, which closes this window after a successful request. The
 * rule panel opens over the window, and OnUndo closes it before closing the window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIGuildBegging : CUIWindow {
	
	public UIButton _rule_Btn;
	public UIButton _close_Btn;
	
	public UILabel _title_Text;
	
	public GameObject _rule_UI;
	
	public UIPanel up;
	
	public UIScrollView _scorllview;
	public UIWrapContent _wrapcontent;
	
	private List<int> _datalist = new List<int>();
	
	private bool _beggingcost;
	
	private bool _ruleopen;
	
	public override void Initialize ()
	{
		_rule_Btn.onClick.Add(new EventDelegate(delegate {
			_rule_UI.SetActiveSafe(true);
			_ruleopen =true;
		}));
		
		_close_Btn.onClick.Add(new EventDelegate(delegate{
			_rule_UI.SetActiveSafe(false);
			
			_ruleopen =false;
		}));
		
		// The rule panel sits two above the window depth, and SettingUI puts the scroll panel one
		// above, so the rules draw on top.
		up.depth=this.Depth+2;
	}
	
	public void SettingUI(Action<List<object>> setChip, bool beggingcost)
	{
		_datalist = GetItemList();
		_beggingcost=beggingcost;
		UIPanel upper = this._scorllview.GetComponent<UIPanel>();
		upper.depth = this.Depth + 1;	
		
		
		int listCount = _datalist.Count;
		
		// Scrolling is turned off for eight or fewer items, that is, at most two rows of four.
		if (listCount <=8)
			_scorllview.enabled = false;

		var item = (Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject);
		// Integer division: nine items give -2, so rows 0, -1 and -2 cover positions 0-3, 4-7 and
		// 8. Eight items also give -2, and that third row hides all four of its slots.
		_wrapcontent.minIndex = -_datalist.Count / 4;
		_wrapcontent.maxIndex = 0;
		_wrapcontent.onInitializeItem = (GameObject go, int Wrap, int index) =>
		{
			List<UIGuildChipSlot> wrap = new List<UIGuildChipSlot>();
			wrap.Add(go.transform.FindChild("0").GetComponent<UIGuildChipSlot>());
			wrap.Add(go.transform.FindChild("1").GetComponent<UIGuildChipSlot>());
			wrap.Add(go.transform.FindChild("2").GetComponent<UIGuildChipSlot>());
			wrap.Add(go.transform.FindChild("3").GetComponent<UIGuildChipSlot>());

			int temp = 0;
			// Row -1 starts at position 4; slot n is shown only while temp+n is below the list
			// count.
			temp= Mathf.Abs(index*4);
			if (listCount>temp && _datalist.Count>=1){
				wrap[0].gameObject.SetActiveSafe(true);
				wrap[0].SettingUI(_datalist[temp],item ,setChip, setEnd, _beggingcost);
			}else{
				wrap[0].gameObject.SetActiveSafe(false);
			}
				
			if (listCount> temp+1 && _datalist.Count>=2){
				wrap[1].gameObject.SetActiveSafe(true);
				wrap[1].SettingUI( _datalist[temp+1],item ,setChip, setEnd, _beggingcost);
			}else{
				wrap[1].gameObject.SetActiveSafe(false);
			}

			if (listCount> temp+2 && _datalist.Count>=3){
				wrap[2].gameObject.SetActiveSafe(true);
				wrap[2].SettingUI( _datalist[temp+2],item ,setChip, setEnd, _beggingcost);
			}else{
				wrap[2].gameObject.SetActiveSafe(false);
			}
			
			if (listCount> temp+3 && _datalist.Count>=4){
				wrap[3].gameObject.SetActiveSafe(true);
				wrap[3].SettingUI( _datalist[temp+3],item ,setChip, setEnd, _beggingcost);
			}else{
				wrap[3].gameObject.SetActiveSafe(false);
			}
		};
	}
	
	private void setEnd(){
		OnClose();
	}
	
	/// <summary>
	/// Collects the soul item IDs of heroes whose InHeroUI is 1, taking only IDs equal to their own
	/// HeroDataMainID. For an owned hero, the soul items spent on its current star count toward the
	/// total. An unowned hero is built with new Hero(id, 1, 1, 1) and skipped if its used count
	/// already reaches GuildBegLimit. Held soul items are then added, and the ID is kept while the
	/// total stays under GuildBegLimit; for example, a limit of 50 with 30 spent and 15 held gives
	/// 45, so it stays.
	/// </summary>
	private List<int> GetItemList(){
        List<int> Temp = new List<int>();
		int HeroCount =0;
		
		foreach(int id in CommonData.Instance.mHeroTable.GetIDList()){
			HeroCount =0;
			if(CommonData.Instance.mHeroTable.GetValue <int>(id, "InHeroUI", 0) != 0 
					&& id == CommonData.Instance.mHeroTable.GetValue<int>(id, "HeroDataMainID", 0) &&
					CommonData.Instance.mHeroTable.GetValue <int>(id, "InHeroUI", 0) == 1){
				
				Hero tempdata =  Singleton<MainPlayer>.Instance.Heros.GetHero(id);
				if (tempdata != null){
					HeroCount = tempdata.GetUsedSoulItem(tempdata.m_iStar);
				}else{
					Hero _herodata = new Hero(id, 1,1,1);
					int count = _herodata.GetUsedSoulItem(_herodata.m_iStar);
					
					if (count >= Convert.ToInt32(CommonData.Instance.GetSetting("GuildBegLimit"))){
						continue;
					}
				}
			
				HeroCount += Singleton<MainPlayer>.Instance.GetItemAmountByID(CommonData.Instance.mHeroTable.GetValue<int>(id, "HeroDataSoulItemID", 0));					
				
				if(HeroCount <Convert.ToInt32(CommonData.Instance.GetSetting("GuildBegLimit"))){
					Temp.Add(CommonData.Instance.mHeroTable.GetValue<int>(id, "HeroDataSoulItemID", 0));
				}
			}
 		}

		return Temp;
	}
	
	public override string GetPath()
	{
		return "UILocal/Prefabs/Guild/UIGuildBegging";
	}
	
	public override bool OnUndo ()
	{
        if (_ruleopen)
        {
            _ruleopen = false;
            _rule_UI.SetActiveSafe(false);
        }
        else
        {
            OnClose();
        }
		return true;
	}
}
