/*
 * Builds a guild gift assignment window that lists members in two sections: those queued for the
 * gift, in queue order, and the rest, ranked by points. SettingUI merges the queue (an optional
 * front account plus a JSON list) with the per-member data rows through gettwolist, which fills
 * listtop and listbottom. createDataList then keeps the rows for the level and joins them with
 * guild member info, and for the bottom section only it re-ranks by points. Each section becomes
 * one slot prefab under _object_Father. A successful assignment in any row runs callback, which
 * closes the window and hands _onAssign to its destruction.
 */
using global::System.Collections;
using global::System.Collections.Generic;
using global::System;
using global::System.Linq;
using global::System.Text;

public class UIGuildGiftAssignList : CUIWindow
{
	public UIScrollView _scrollview;

	public UnityEngine.GameObject _object_Father;

	public UIWrapContent _wrapcontent;

	public UnityEngine.GameObject _object_prefab;

	public Action _onAssign;

	/// <summary>
	/// Rows for queued accounts, in queue order; gettwolist appends to it and createDataList then
	/// replaces it with the display rows.
	/// </summary>
	private List<Dictionary<string, object>> listtop = new List<Dictionary<string, object>>();

	/// <summary>
	/// Rows for accounts that are not queued; gettwolist appends to it and createDataList replaces
	/// it with rows ranked by points.
	/// </summary>
	private List<Dictionary<string, object>> listbottom = new List<Dictionary<string, object>>();

	public override void Initialize()
	{
	}

	/// <summary>
	/// Runs through a slot after a successful assignment. _onAssign is attached to onDestroy rather
	/// than called here, so it runs with the window's destruction, and only if it was set.
	/// </summary>
	private void callback()
	{
		this.OnClose();
		this.onDestroy.Add(delegate
		{
			if (this._onAssign != null)
			{
				this._onAssign();
			}
			return;
		});
	}

	public void SettingUI(List<object> datalist, int levelID, string itemID, int first, string line)
	{
		// The scroll panel sits one depth above the window so the list draws over it.
		UIPanel component = this._scrollview.GetComponent<UIPanel>();
		component.depth = this.Depth + 1;
		List<object> list = new List<object>();
		// The queue is first (skipped when 0) followed by the accounts decoded from line; if line
		// does not decode to a JSON array, only first is used.
		if (0 != first)
		{
			list.Add(first);
		}
		List<object> lineEntries = MiniJSON.Json.Deserialize(line) as List<object>;
		if (lineEntries != null)
		{
			list.AddRange(lineEntries);
		}
		// gettwolist removes matched rows from datalist, so the caller's list is changed by this
		// call.
		this.gettwolist(datalist, list, levelID);
		UnityEngine.GameObject gameObject;
		UIGuildGiftAssignListSlot uIGuildGiftAssignListSlot;
		float num = 0f;
		// With an empty queue no top slot is made and the bottom slot stays at y = 0. Otherwise
		// the bottom slot moves down 70 plus 130 per queued account: for 3 queued accounts, num =
		// -70 - 390 = -460.
		if (list.Count > 0)
		{
			// The top section is not sorted, so it keeps queue order, and Rank is the position
			// among the rows for levelID.
			this.listtop = this.createDataList(this.listtop, levelID, itemID, false);
			gameObject = NGUITools.AddChild(this._object_Father, this._object_prefab);
			gameObject.SetActiveSafe(true);
			uIGuildGiftAssignListSlot = gameObject.GetComponent<UIGuildGiftAssignListSlot>();
			uIGuildGiftAssignListSlot.SettintUI(this.listtop, Localization.Get("UI20813"), itemID, this.Depth, new Action(this.callback));
			num = (float)(-70 - 130 * list.Count);
		}
		this.listbottom = this.createDataList(this.listbottom, levelID, itemID, true);
		gameObject = NGUITools.AddChild(this._object_Father, this._object_prefab);
		gameObject.SetActiveSafe(true);
		gameObject.transform.localPosition = new UnityEngine.Vector3(0f, num, 0f);
		uIGuildGiftAssignListSlot = gameObject.GetComponent<UIGuildGiftAssignListSlot>();
		uIGuildGiftAssignListSlot.SettintUI(this.listbottom, Localization.Get("UI20814"), itemID, this.Depth, new Action(this.callback));
	}

	/// <summary>
	/// Each queued account gets a row with Count and InstancePoint at zero, overwritten from the
	/// first data row with the same account, which is then removed from datalist. A queued account
	/// with no data row still appears, with zeros. The data rows left over go to listbottom unless
	/// their account is queued.
	/// </summary>
	private void gettwolist(List<object> datalist, List<object> linelist, int levelID)
	{
		for (int i = 0; i < linelist.Count; i++)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("AccountID", Convert.ToString(linelist[i]));
			dictionary.Add("GuildID", Convert.ToString(Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildid));
			dictionary.Add("LevelID", Convert.ToString(levelID));
			dictionary.Add("Count", Convert.ToString(0));
			dictionary.Add("InstancePoint", Convert.ToString(0));
			for (int j = 0; j < datalist.Count; j++)
			{
				Dictionary<string, object> dictionary2 = datalist[j] as Dictionary<string, object>;
				if (Convert.ToInt32(dictionary2["AccountID"]) == Convert.ToInt32(linelist[i]))
				{
					dictionary["Count"] = Convert.ToString(dictionary2["Count"]);
					dictionary["InstancePoint"] = Convert.ToString(dictionary2["InstancePoint"]);
					datalist.Remove(datalist[j]);
					break;
				}
			}
			this.listtop.Add(dictionary);
		}
		for (int k = 0; k < datalist.Count; k++)
		{
			Dictionary<string, object> dictionary3 = datalist[k] as Dictionary<string, object>;
			// Catches a data row for a queued account that the first loop left in place, such as a
			// second row for the same account.
			if (!linelist.Exists((object id) => Convert.ToInt64(id) == Convert.ToInt64(dictionary3["AccountID"])))
			{
				this.listbottom.Add(dictionary3);
			}
		}
	}

	/// <summary>
	/// Returns one display row per entry for levelID whose account is a current guild member, with
	/// Point taken from InstancePoint. Entries for non-members are dropped but still advance the
	/// rank counter: entries A, B, C where B is not in the member list give A rank 1 and C rank 3.
	/// When linelist is true, Sortmember re-ranks the rows and closes such gaps.
	/// </summary>
	private List<Dictionary<string, object>> createDataList(List<Dictionary<string, object>> datalist, int levelID, string itemID, bool linelist = false)
	{
		List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
		List<object> list2 = this.findleveldata(datalist, levelID);
		int num = 1;
		for (int i = 0; i < list2.Count; i++)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary.Add("AccountID", Convert.ToString(0));
			dictionary.Add("Point", "0");
			dictionary.Add("Icon", string.Empty);
			dictionary.Add("Name", string.Empty);
			dictionary.Add("Level", Convert.ToString(0));
			dictionary.Add("ItemID", itemID);
			dictionary.Add("Rank", Convert.ToString(num));
			Dictionary<string, object> dictionary2 = new Dictionary<string, object>();
			dictionary2 = (list2[i] as Dictionary<string, object>);
			for (int j = 0; j < Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count; j++)
			{
				if (Convert.ToInt32(dictionary2["AccountID"]) == Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[j].account)
				{
					dictionary["AccountID"] = Convert.ToString(Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[j].account);
					dictionary["Icon"] = Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[j].icon;
					dictionary["Name"] = Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[j].name;
					dictionary["Level"] = Convert.ToString(Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[j].level);
					dictionary["Point"] = Convert.ToString(dictionary2["InstancePoint"]);
					list.Add(dictionary);
					break;
				}
			}
			num++;
		}
		if (linelist)
		{
			list = this.Sortmember(list);
		}
		return list;
	}

	/// <summary>
	/// Compares LevelID as an integer and returns the same dictionary objects, not new ones.
	/// </summary>
	private List<object> findleveldata(List<Dictionary<string, object>> datalist, int levelID)
	{
		List<object> list = new List<object>();
		for (int i = 0; i < datalist.Count; i++)
		{
			if (Convert.ToInt32(datalist[i]["LevelID"]) == levelID)
			{
				list.Add(datalist[i]);
			}
		}
		return list;
	}

	private List<Dictionary<string, object>> Sortmember(List<Dictionary<string, object>> reallist)
	{
		// Sorts by Point, highest first, using a subtraction comparer, then renumbers Rank from 1:
		// rows with 50, 120 and 80 points end as 120 rank 1, 80 rank 2, 50 rank 3. List.Sort is
		// unstable, so tied rows have no fixed order.
		reallist.Sort((Dictionary<string, object> x, Dictionary<string, object> y) => Convert.ToInt32(y["Point"]) - Convert.ToInt32(x["Point"]));
		int num = 1;
		for (int i = 0; i < reallist.Count; i++)
		{
			reallist[i]["Rank"] = Convert.ToString(num);
			num++;
		}
		return reallist;
	}

	public override string GetPath()
	{
		return "UILocal/Prefabs/Guild/UIGuildGiftAssignList";
	}

	public override bool OnUndo()
	{
		this.OnClose();
		return true;
	}
}
