/*
 * Shows the guild members' ranking for one instance. Initialize puts the scroll panel and the
 * empty notice above the window depth. SettingUI merges the server's rank entries with the local
 * guild member list through SetData, which also sorts them. It then drives a UIWrapContent whose
 * item callback maps each index to a row.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIGuildInstanceRank : CUIWindow
{
	public UIScrollView _scrollview;
	public UIWrapContent _wrapcontent;
	public GameObject _no_People;
	
	private List<object> ranklist = new List<object>();

	public override void Initialize()
	{
		UIPanel panel = _scrollview.GetComponent<UIPanel>();
		panel.depth = Depth + 1;

		panel = _no_People.GetComponent<UIPanel>();
		panel.depth = Depth + 2;

		_no_People.SetActiveSafe(false);

	}
	public void SettingUI(List<object> list)
	{
		SetData(list);

		// Indices run from -(Count-1) to 0; e.g. 3 rows give -2..0, and index -2 maps to row 2,
		// shown as rank 3. Items whose row does not exist are hidden.
		_wrapcontent.minIndex = -ranklist.Count + 1;
		_wrapcontent.maxIndex = 0;
        _wrapcontent.onInitializeItem = delegate(GameObject go, int Wrap, int index)
        {
            UIGuildRankSlot uiGuildRankSlot = go.GetComponent<UIGuildRankSlot>();
            int num = 0;
            if (index != 0)
            {
                num = Mathf.Abs(index);
            }
            if (ranklist.Count <= num)
            {
                GameObjectExtensions.SetActiveSafe(go, false);
                return;
            }
            GameObjectExtensions.SetActiveSafe(go, true);
            Dictionary<string, object> userinfo = new Dictionary<string, object>();
            userinfo = (ranklist[num] as Dictionary<string, object>);
            uiGuildRankSlot.SettingUI(userinfo, num + 1);
        };
		_wrapcontent.Reset();
		_wrapcontent.Init();

		// With fewer than five rows the scroll view is disabled.
		if(ranklist.Count < 5)
		{
			_scrollview.enabled = false;
		}
		else
		{
			_scrollview.enabled = true;
		}
	}

	/// <summary>
	/// For each guild member, finds the server entry with the same AccountID. It builds a row from
	/// the member's name, account, level and icon plus the entry's Maxpoint and FinishTime. The
	/// matched entry is removed from the caller's list. Server entries for non-members are not
	/// shown.
	/// </summary>
	void SetData(List<object> list)
	{
		for(int i = 0; i < Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count; i++)
		{
			for(int j = 0; j < list.Count; j++)
			{
				var temp = list[j] as Dictionary<string,object>;
				if(Convert.ToInt32(temp["AccountID"]) == (long)Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[i].account)
				{
					Dictionary<string, object> tempdata = new Dictionary<string, object>();
					tempdata.Add("Name",Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[i].name);
					tempdata.Add("AccountID",Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[i].account);
					tempdata.Add("Level",Convert.ToString(Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[i].level));
					tempdata.Add("Icon",Convert.ToString(Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[i].icon));
					tempdata["MaxPoint"] = Convert.ToInt32(temp["Maxpoint"]);
					tempdata["FinishTime"] = temp["FinishTime"];
					ranklist.Add(tempdata);
					list.Remove(list[j]);
					break;
				}
			}
		}
		// No member matched, so the empty notice is shown.
		if(ranklist.Count == 0)
		{
			GameObjectExtensions.SetActiveSafe(_no_People,true);
		}
		if(ranklist.Count > 1)
		{
			SortRank();
		}
	}
	/// <summary>
	/// Higher MaxPoint ranks first; e.g. 500 comes before 300. On equal points the smaller
	/// FinishTime ranks first.
	/// </summary>
	private void SortRank()
	{
		ranklist.Sort(delegate(object x, object y)
		{
			Dictionary<string,object> tempdataX = x as Dictionary<string,object>;
			Dictionary<string,object> tempdataY = y as Dictionary<string,object>;
			if(Convert.ToInt32(tempdataX["MaxPoint"]) == Convert.ToInt32(tempdataY["MaxPoint"]))
			{
				return Convert.ToInt32(tempdataX["FinishTime"]) - Convert.ToInt32(tempdataY["FinishTime"]);  
			}
			else
			return Convert.ToInt32(tempdataY["MaxPoint"]) - Convert.ToInt32(tempdataX["MaxPoint"]);
		});
	}

	public override string GetPath()
	{
		return "UILocal/Prefabs/UIGuildInstanceRank";
	}

	public override bool OnUndo()
	{
		this.OnClose();
		return true;
	}

}
