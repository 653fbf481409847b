/*
 * Shows one selectable guild icon. _settingUI loads the icon's texture and frame, and if the icon
 * ID is a key of dict the icon is unlocked and a click calls choice. Otherwise the lock and the
 * Condition1 cost are shown and a click calls buy.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIGuildIcon : MonoBehaviour 
{
	public UIButton _main_Btn;
	public UILabel _cost;
	public UITexture _icon;
	public UISprite _rank;
	public bool state = false;
	public GameObject _lock;

	public Action buy;
	public Action choice;
	public int _number;
	public string iconpath = string.Empty;
	string resoursepath = "Texture/Icon/";

	public void _settingUI(int icon, Dictionary<int, object> dict, string rank)
	{
		// An empty rank falls back to the frame "iconframe_1_1".
		if (rank == string.Empty)
			_rank.spriteName = "iconframe_1_1";
		else
			_rank.spriteName = rank;
		_number = icon;
		iconpath = CommonData.Instance.mGuildIconTable.GetValue<string>(icon, "IconName", null);
		_icon.mainTexture = Resources.Load(resoursepath + iconpath) as Texture;
		if (dict.ContainsKey(icon))
			state = true;
		else
			state = false;
		// Cleared first so a reused icon does not stack handlers; buy or choice must be set before
		// the click, or the call throws.
		_main_Btn.onClick.Clear();
		if (state)
		{
			_lock.SetActiveSafe(false);
			_main_Btn.onClick.Add(new EventDelegate(() =>
			{
				choice();
			}));
		}
		else
		{
			_cost.text = CommonData.Instance.mGuildIconTable.GetValue<string>(icon, "Condition1", null);
			_lock.SetActiveSafe(true);
			_main_Btn.onClick.Add(new EventDelegate(() =>
			{
				buy();
			}));
		}
	}
}
