/*
 * Shows one currency reward: an item slot prefab spawned under the icon node at 0.4 scale, with
 * its grade and amount hidden.
 */
using UnityEngine;

public class CurrencySlot : MonoBehaviour {
    public GameObject icon;
    public UILabel value;

	//==========================================================
	public void Init(Item i){
		GameObject newGo = NGUITools.AddChild(icon, Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject);
		ItemSlot itemslot = newGo.GetComponent<ItemSlot>();
		itemslot.transform.localScale = new Vector3(0.4f, 0.4f);
		itemslot.SetItem(i, false, ItemSlotType.None, false);
		itemslot.Itemgrade.gameObject.SetActiveSafe(false);
		itemslot.ItemAmount.gameObject.SetActiveSafe(false);
		// The amount sits after an NGUI color tag, so only the number takes that color.
		value.text = "x [FCE630]" + i.Amount;
	}
}
