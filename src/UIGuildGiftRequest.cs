/*
 * Shows a window listing the gifts that one guild instance level can drop, each with the player's
 * place in that item's request queue. SettingUI merges the server's entries into the level's
 * treasure-table rows through getGiftList, then hooks the wrap content so each recycled chip is
 * filled from _datalist. A chip's _oncancel puts its refreshed entry in place of the entry with
 * the same ItemID and rebuilds the list. OnUndo stores the level's hint flag in PlayerPrefs before
 * closing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIGuildGiftRequest : CUIWindow
{
	public UILabel _title_Text;
	public UILabel _main_Text;
	public UIInfiniteScrollBar _scrollbar;
	public UIScrollView _scrollview;
	
	public UIWrapContent _wrapcontent;
	
	public List<object> _datalist = new List<object>();
	int _levelID;
	public override void Initialize ()
	{
		_title_Text.text = Localization.Get("UI20768");
		_main_Text.text = Localization.Get("UI20769");

		UIPanel panel = _scrollview.GetComponent<UIPanel>();
		// Keeps the scroll panel one depth above this window's own depth.
		panel.depth = Depth + 1;
	}

	public void SettingUI(List<object> itemlist,int levelID)
	{
		_levelID = levelID;
		_datalist.Clear();
		_datalist = getGiftList(itemlist, levelID);
		// Wrap indices run from 0 down to -(Count-1), because of the minIndex set below, so
		// Mathf.Abs turns them into list positions; a slot past the end is hidden.
		_wrapcontent.onInitializeItem = (GameObject go, int Wrap, int index) =>
		{
			var ctrl = go.GetComponent<UIGuildGiftRequestChip>();
			int newindex = 0;
			if (index != 0)
				newindex = Mathf.Abs(index);
			if (_datalist.Count <= newindex)
			{
				go.SetActiveSafe(false);
				return;
			}
			go.SetActiveSafe(true);
			Dictionary<string, object> itemdict = _datalist[newindex] as Dictionary<string, object>;
			ctrl.SettingUI(itemdict,newindex,levelID);
			ctrl._oncancel = () =>
			{
				for (int i = 0; i < _datalist.Count; i++)
				{
					var itdict = _datalist[i] as Dictionary<string, object>;
					string item2 = Convert.ToString(itdict["ItemID"]);
					string item1 = Convert.ToString(ctrl._newlist["ItemID"]);
					// Writes the ID back as a string so later string comparisons against this
					// entry still match.
					ctrl._newlist["ItemID"] = item1;
					if (item1 == item2)
					{
						_datalist[i] = ctrl._newlist;
						break;
					}
				}

				// The wrap content is reset and given its range again because an entry may have
				// changed.
				_wrapcontent.Reset ();
				_wrapcontent.minIndex = 0 - _datalist.Count + 1;
				_wrapcontent.maxIndex = 0;
			};
			ctrl._onclose = () =>
			{
				OnClose();
			};
		};
		_wrapcontent.Reset ();
		_wrapcontent.minIndex = 0 - _datalist.Count + 1;
		_wrapcontent.maxIndex = 0;
		_scrollbar.Reposition();
		// With fewer than three entries the scroll view is switched off, so the list cannot
		// scroll.
		if (_datalist.Count < 3)
			_scrollview.enabled = false;
		else
			_scrollview.enabled = true;

		// Empties the caller's list; getGiftList has already removed the entries it matched.
		itemlist.Clear();
	}

	List<object> getGiftList(List<object> datalist, int levelID)
	{
		List<object> listindatalist = new List<object>();
		int num = 0;
		bool isbuy = false;
		for (int i = 0, imax = CommonData.Instance.mTreasureListTable.GetIDCount(levelID); i < imax; i++)
		{
			string drop_itemid = CommonData.Instance.mTreasureListTable.GetValue<string>(levelID, i, "Drop_ItemID", null);
			string quality = CommonData.Instance.mTreasureListTable.GetValue<string>(levelID, i, "DropMaxQuality", null);
			// The key is the drop ID, then "0", then the max quality: "12" and "3" give "1203",
			// which must equal the server's ItemID for the entries to pair.
			string item = drop_itemid + "0" + quality;
			// int.Parse throws on an empty or non-numeric ID; rows whose ID is 0 or below are
			// skipped.
			if (int.Parse(drop_itemid) > 0)
			{
				Dictionary<string, object> itemdict = new Dictionary<string, object>();
				itemdict.Clear ();
				isbuy = false;
				// The default entry has no requests, no first holder and an empty queue.
				itemdict.Add("Count", 0);
				itemdict.Add("ItemID", item);
				itemdict.Add("FirstLine", 0);
				itemdict.Add("Line", "[]");
				for (int j = 0, jmax = datalist.Count; j < jmax; j++)
				{
					Dictionary<string, object> itemdata = datalist[j] as Dictionary<string, object>;
					if (item == Convert.ToString(itemdata["ItemID"]))
					{
						itemdata["ItemID"] = item;
						listindatalist.Add(itemdata);
						isbuy = true;
						// Removing the matched entry lets a later row with the same key pair with
						// the next server entry; the break stops the loop before it runs over the
						// shifted indexes.
						datalist.Remove(datalist[j]);
						break;
					}
				}

				if (!isbuy)
				{
					listindatalist.Add(itemdict);
				}
			}
		}
		return listindatalist;
	}

	public override string GetPath ()
	{
		return "UILocal/Prefabs/Guild/UIGuildGiftRequest";
	}

	public override bool OnUndo ()
	{
		// A value of 1 makes chips skip the better-item hint for this level.
		Singleton<MainPlayer>.Instance.GuildInformation.GuildInstanceHint[_levelID] = 1;
		PlayerPrefs.SetString("GuildGiftHint" + Singleton<Main>.Instance.PlayerUniqueLabel, MiniJSON.Json.Serialize(Singleton<MainPlayer>.Instance.GuildInformation.GuildInstanceHint));
		PlayerPrefs.Save();
		OnClose();
		return true;
	}
}
