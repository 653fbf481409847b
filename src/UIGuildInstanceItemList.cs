/*
 * Fills one row of a guild instance record list with an item icon, a player name, a type text and
 * a timestamp.
 */
using UnityEngine;
using System;

public class UIGuildInstanceItemList : MonoBehaviour {

	public UILabel _accountName;
	public UILabel _date_Text;
	public UILabel _type_Text;

	public GameObject _item_Father;

	private string resoursepath = "Texture/Icon/";

	/// <summary>
	/// Type 1 sets a fixed text, and type 2 puts value in place of %player. Any other type leaves
	/// the label as it was. Each date part is padded to two digits, e.g. month 3 becomes "03".
	/// </summary>
	public void SettingUI(string itemID, string playerName,DateTime AssignTime, int type, string value)
	{
		Item temp = new Item(itemID,1);
		// Uses the first ItemSlot found under _item_Father, so that object must already hold one.
		ItemSlot itemSlot = _item_Father.GetComponentInChildren<ItemSlot>();
		itemSlot.SetItem(temp,true,ItemSlotType.None,false);
		itemSlot.ItemAmount.text = string.Empty;

		_accountName.text = playerName;

		switch(type)
		{
		case 1:
			_type_Text.text = Localization.Get("UI20744");
			break;
		case 2:
			_type_Text.text = Localization.Get("UI20745").Replace("%player",value);
			break;
		}
		_date_Text.text = Localization.Get("UI20747").Replace("%month",string.Format("{0:D2}",AssignTime.Month)).Replace("%day",string.Format("{0:D2}", AssignTime.Day)).Replace("%hour",string.Format("{00:D2}", AssignTime.Hour)).Replace("%min",string.Format("{00:D2}", AssignTime.Minute));

	}
}
