/*
 * Shows a guild item assignment log as a recycled scroll list. Initialize runs first: it sets the
 * panel depth and puts one item slot under each row. SettingUI then binds a list of server
 * records, each a dictionary with ItemID, AccountID, AssignTime, AssignType and Assigner. The wrap
 * content calls back once for each visible row to fill it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGuildItemLog : CUIWindow
{
	public UILabel _title;
	public UIScrollView _scrollView;
	public UIWrapContent _wrapcontent;

	public override void Initialize ()
	{
		_title.text = Localization.Get("UI20734");

		var panel = _scrollView.GetComponent<UIPanel>();
		panel.depth = Depth + 1;

		var itemSlot = Resources.Load ("UILocal/Prefabs/ItemSlot") as GameObject;

		var InstanceList = new List<UIGuildInstanceItemList>();
		_wrapcontent.GetComponentsInChildren(InstanceList);

		for (int i = 0; i < InstanceList.Count; i++) {
			NGUITools.AddChild(InstanceList[i]._item_Father, itemSlot);
		}
	}

	public void SettingUI(List<object> data)
	{
		// Row indices run from 0 down to -(Count-1), and the callback maps them back with
		// Mathf.Abs; for 3 records, indices 0, -1 and -2 become rows 0, 1 and 2.
		_wrapcontent.minIndex = -data.Count + 1;
		_wrapcontent.maxIndex = 0;

		_wrapcontent.onInitializeItem =  (go, Wrap, index) =>
		{
			var item = go.GetComponent<UIGuildInstanceItemList>();
			
			var tempindex = 0;
			
			if(index !=0)
			{
				tempindex = Mathf.Abs(index);
			}
			
			// Rows past the end of the data are hidden rather than bound.
			if( data.Count <= tempindex)
			{
				go.SetActiveSafe(false);
				return;
			}
			
			go.SetActiveSafe(true);

			var dict = data[tempindex] as Dictionary<string, object>;
			
			DateTime _datetime_logout = new DateTime(); 
			
			GLib.GUtTime.CTimeToLocalTime(Convert.ToInt64(dict["AssignTime"]), ref _datetime_logout);

			item.SettingUI(Convert.ToString(dict["ItemID"]), Convert.ToString(dict["AccountID"]), _datetime_logout, 
			               Convert.ToInt32(dict["AssignType"]) , Convert.ToString(dict["Assigner"]));
		};
		
		_wrapcontent.Reset();
		_wrapcontent.Init();

		// Scrolling is turned on only from 4 records up.
		if (data.Count < 4) 
		{
			_scrollView.enabled = false; 
		}
		else
		{
			_scrollView.enabled = true;
		}
	}

	public override string GetPath ()
	{
		return "UILocal/Prefabs/Guild/UIGuildItemLog";
	}	
	
	public override bool OnUndo()
	{	
		OnClose();
		return true;
	}
}
