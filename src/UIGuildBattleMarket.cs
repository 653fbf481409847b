/*
 * Lists the guild's open chip requests and counts down until the local player may post another
 * one. SettingUI stores the list and wires the main button to UIGuildBegging, whose success
 * callback starts the cooldown, replaces the list and rebuilds the grid. Each row reports back an
 * index to drop. Update redraws the countdown while _keepupdate is set and calls refreshMarketTime
 * when it lapses.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class UIGuildBattleMarket : CUIWindow {
	public UIButton _main_Btn;
	public UIButton _close_Btn;
	
	public UILabel _wait_Time_Text;
	public UILabel _today_Count;
	public GameObject _noty;
	
	public UIWrapContent _beg_Grid;
	public UIScrollView _begView;
	
	/// <summary>
	/// After SettingUI this refers to the caller's list, so the Clear, AddRange and Remove calls
	/// here also change that list; each entry is a dictionary with AccountID, Gift and BegTime.
	/// </summary>
	private List<object> _datalist = new List<object>();
    
	private bool _beggingcost;
	
	private bool _keepupdate;
	
	public override void Initialize ()
	{
		UIPanel upper = this._begView.GetComponent<UIPanel>();
		upper.depth = this.Depth + 1;	
				
		_close_Btn.onClick.Add(new EventDelegate(delegate {OnClose ();}));
	}
	
	public void SettingUI(List<object> datalist, Action begaction, bool beggingcost){
		_datalist = datalist;
		_beggingcost=beggingcost;
		SetBattleMarketUI();
		
		_main_Btn.onClick.Add(new EventDelegate(delegate{
			GameObject temp = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Guild/UIGuildBegging", true, true, true, false);
			
			if (temp != null){
				UIGuildBegging tempdata = temp.GetComponent<UIGuildBegging>();
				
				tempdata.SettingUI(delegate (List<object> newdatalist) {
					// The cooldown ends at now plus GuildChipLimitTime seconds, and Update counts
					// down to it; for example, a setting of 3600 shows one hour.
					Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.BeggingTime = DateTime.UtcNow.AddSeconds(Convert.ToInt32(CommonData.Instance.GetSetting("GuildChipLimitTime")));
					
					if (begaction != null)
						begaction();
					
					_main_Btn.isEnabled =false;
					
					_datalist.Clear();
					_datalist.AddRange(newdatalist);
					
					if (_datalist.Count >=3)
						_begView.enabled = true;
					
					// Rows use non-positive indices: five entries give minIndex -4 and maxIndex 0,
					// and onInitializeItem maps index -k to entry k.
					_beg_Grid.minIndex = -_datalist.Count()+1;
					_beg_Grid.maxIndex = 0;
					_beg_Grid.Reset();
					_beg_Grid.Init ();
					_begView.ResetPosition();
					
					_keepupdate=true;
					
					_noty.SetActiveSafe(false);
					
					Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildBegging);
					Singleton<MainPlayer>.Instance._guildbegnotify= false;
				}, _beggingcost);
			}
		}));
		
		var item = (Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject);
		
		if (_datalist.Count <3)
			_begView.enabled = false;
		else
			_begView.enabled = true;
		
		_beg_Grid.onInitializeItem=(GameObject go, int Wrap, int index) =>
		{
			go.SetActiveSafe(false);
			
			UIGuildBeggingList wrap = go.GetComponent<UIGuildBeggingList>();
			// Index -2 becomes entry 2; a row whose entry lies past the end of the list stays
			// hidden by the line above.
			int temp = 0;
			if (index !=0)
				temp = Mathf.Abs(index);

			if(_datalist.Count>temp){
				go.SetActiveSafe(true);	
				Dictionary<string, object> chipdata = _datalist[temp] as Dictionary<string, object>;
				
				wrap.SettingUI(Convert.ToInt32(chipdata["Gift"]) ,Convert.ToInt32(chipdata["AccountID"]), item ,GLib.GUtTime.UnixTimeToDateTime(Convert.ToInt64(chipdata["BegTime"])) ,temp, delegate(int delindex) {
					_datalist.Remove(_datalist[delindex]);
					_begView.ResetPosition();
					_beg_Grid.Reset();
					_beg_Grid.minIndex = -_datalist.Count()+1;
					_beg_Grid.maxIndex = 0;
					SetBattleMarketUI();
				}); 
			}
		};
		
		_beg_Grid.minIndex = -_datalist.Count()+1;
		_beg_Grid.maxIndex = 0;
		_beg_Grid.Reset();
		_beg_Grid.Init ();
		_begView.ResetPosition();
	}
	
	/// <summary>
	/// Runs from Update once the cooldown looks over. It rechecks the time, and on expiry removes
	/// the first entry with the local AccountID, resets the grid and re-enables posting.
	/// </summary>
	private void refreshMarketTime(){
		TimeSpan TS = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.BeggingTime-DateTime.UtcNow;
		if (TS.TotalSeconds > 0)
		{
			// TS.Hours, Minutes and Seconds are components of the span, so 3725 seconds left shows
			// 1, 2 and 5.
			_wait_Time_Text.text = Localization.Get("UI20826").Replace("%hour", Convert.ToString(TS.Hours))
				.Replace("%min", Convert.ToString(TS.Minutes))
					.Replace("%sec", Convert.ToString(TS.Seconds));
			
			_noty.SetActiveSafe(false);
		}else{
			_noty.SetActiveSafe(true);
			
			foreach( object obj_member in _datalist){
				
                Dictionary<string, object> dict_member = obj_member as Dictionary<string, object>;
                if (Convert.ToInt32(dict_member["AccountID"]) == Singleton<MainPlayer>.Instance.AccountID)
                {
                    _datalist.Remove(obj_member);
                    // Leaving the loop right after Remove avoids the exception a List throws when
                    // it is iterated after being modified.
                    break;
                }
            }
			if (_datalist.Count >=3)
				_begView.enabled = true;
			else
				_begView.enabled = false;
			_beg_Grid.Reset();
			_begView.ResetPosition();

			_main_Btn.isEnabled = true;
			_keepupdate =false;
		}
	}
	
	private void SetBattleMarketUI(){
		string DonateMax = Singleton<MainPlayer>.Instance.GetVIPService<string>("GuildContributionCount");
		
		_today_Count.text =  Localization.Get("UI20825").Replace("%min",  Convert.ToString(Singleton<MainPlayer>.Instance.guildChipGiveCount)).Replace("%max", DonateMax);

		// While the cooldown is still running, the button stays off and Update keeps the countdown
		// going; otherwise the label is emptied and posting is offered.
		if((Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.BeggingTime-DateTime.UtcNow).TotalSeconds > 0){
			_main_Btn.isEnabled =false;
			
			_keepupdate=true;
			
			_noty.SetActiveSafe(false);
		}else{
			_wait_Time_Text.text = string.Empty;
			
			_main_Btn.isEnabled = true;
			
			_keepupdate =false;
			
			_noty.SetActiveSafe(true);
		}
	}

    void Update()
    {
		TimeSpan TS = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.BeggingTime-DateTime.UtcNow;
		
        // Once TS reaches zero, the else branch calls refreshMarketTime, which clears _keepupdate,
        // so that call happens once per cooldown.
        if (TS.TotalSeconds > 0 && _keepupdate ==true)
        {
			_wait_Time_Text.text = Localization.Get("UI20826").Replace("%hour", Convert.ToString(TS.Hours))
				.Replace("%min", Convert.ToString(TS.Minutes))
					.Replace("%sec", Convert.ToString(TS.Seconds));
        }
		else if(_keepupdate ==true)
		{ 
			refreshMarketTime();
		}
    }
	
	public override string GetPath()
	{
		return "UILocal/Prefabs/Guild/UIGuildBattleMarket";
	}
	
	public override bool OnUndo ()
	{
		OnClose();
        return true;
	}
}
