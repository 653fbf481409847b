/*
 * Displays one growing stamp: its name, level, icon and bonus text, with the upgrade materials in
 * item slots. At max level (the MaxLevel setting) it hides the material row and the upgrade
 * button. Otherwise it grays slots the player can't afford and disables the button if any material
 * is short. The button upgrades through the record and then opens the level-up window, whose onOK
 * deletes the cost items and calls updateUI.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIStamp : MonoBehaviour {

	public UISprite Icon;
	public UILabel statuslabel;
	public UILabel Title;
	public UILabel Title2;
	public UILabel BtnLb;
	public UIButton tweenBtn;
	public UIButton Btn;
	public System.Action updateUI;

	int id;
	int level;

	public List<ItemSlot> slotList = new List<ItemSlot>();
	List<Item> cost = new List<Item>();

	public void Init (GrowingStamp stamp)
	{
		id = stamp.id;
		level = stamp.level;
		Title.text = stamp.getName () + " LV: " + level.ToString();
		Title2.text = stamp.getName ();
		Icon.spriteName = Singleton<MainPlayer>.Instance.growingStampRecord.getIconName (stamp.id);
		statuslabel.text = stamp.getAttrString ();

		// MaxLevel is parsed from settings on each Init. The material row is found as the parent
		// of the first slot, so slotList needs at least one entry here.
		if (stamp.level >= int.Parse (CommonData.Instance.GetSetting ("MaxLevel"))) {
			var obj = slotList [0].transform.parent.gameObject;
			statuslabel.transform.localPosition = new Vector3 (0, 63);
			obj.SetActiveSafe (false);
			Btn.gameObject.SetActiveSafe (false);
			return;
		}
		cost = Singleton<MainPlayer>.Instance.growingStampRecord.GetMaterialList (stamp.id);
		setItem(cost);

		bool result = true;
		for (int i = 0, j = cost.Count; i < j; ++i)
		{
			if (Singleton<MainPlayer>.Instance.GetItemAmountByID (cost[i].ID) < cost[i].Amount)
			{
				result = false;
				break;
			}
		}
		if (result)
		{
			BtnLb.text = Localization.Get ("UI240004");
		}
		else
		{
			Btn.isEnabled = false;
			BtnLb.text = Localization.Get ("UI240006");
		}

		Btn.onClick.Clear ();
		Btn.onClick.Add (new EventDelegate (onBtn));
	}
	public void setItem(List<Item> list)
	{
		// Slots beyond the material count are hidden; materials beyond the slot count are not
		// shown.
		for (int i = 0, j = this.slotList.Count; i < j; ++i)
		{
			if (i < list.Count)
			{
				this.slotList[i].gameObject.SetActiveSafe(true);
				this.slotList[i].SetItem(list[i], true, ItemSlotType.None, true);
				if (Singleton<MainPlayer>.Instance.GetItemAmountByID(list[i].ID) < list[i].Amount)
				{	
					this.slotList[i].Gray(true);
				}
				else
				{
					this.slotList[i].Gray(false);
				}
			}
			else
			{
				this.slotList[i].gameObject.SetActiveSafe(false);
			}
		}
	}

	void onBtn()
	{
		Singleton<MainPlayer>.Instance.growingStampRecord.upgrade (id, ()=> {
			var obj = CUIManager.Instance.ShowWindow("UILocal/Prefabs/GrowingStamp/UIGrowingStsmpLevelUp",ShowWindowParam.eMask);
			if (obj != null)
			{
				var Window = obj.GetComponent<UIGrowingStsmpLevelUp> ();
				Window.onOK = ()=>{
					// Items are deleted only once the level-up window is confirmed, using the cost
					// field as set by the last Init.
					for (var i = 0; i < cost.Count; i++) {
						Singleton<MainPlayer> .Instance.DeleteItem (cost [i].ID, cost [i].Amount);
					}
					if (updateUI != null)
						updateUI ();
				};
				Window.Init (id, level, level + 1);
			}
		});
	}
}
