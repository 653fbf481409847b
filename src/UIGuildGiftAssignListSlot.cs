/*
 * Shows a titled section of a gift assignment list, adding one row per entry and passing each
 * row's successful assignment on to the given callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIGuildGiftAssignListSlot : MonoBehaviour {

	public GameObject _line_Father;

	public GameObject _line_Perfab;

	public UILabel _title;

	public void SettintUI(List<Dictionary<string,object>> datalist,string title,string itemID,int depth,Action cllback)
	{
		_title.text = title;
		for (int i = 0; i < datalist.Count; i++) {
			GameObject tempar = NGUITools.AddChild(_line_Father,_line_Perfab);
			tempar.SetActiveSafe(true);
			UIGuildGiftAssignListItem tempclass = tempar.GetComponent<UIGuildGiftAssignListItem>();
			// Rows are filled as type 0, so each has a point label and an assign button.
			tempclass.SettingUI(datalist[i],depth+2,itemID,0);
			// onAssign is read only when the server replies, so setting it after SettingUI still
			// works.
			tempclass.onAssign = delegate() {
				cllback();
			};
		}
	}
}
