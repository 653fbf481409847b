/*
 * Shows one reward entry. The first init creates an ItemSlot child under _item_Father from a
 * prefab, and later calls reuse it, then set the amount and colored name.
 */
using UnityEngine;

public class RewardItem : MonoBehaviour {
	
	public Item Item;

	public UILabel Big_Name,Small_Name;
	public GameObject _item_Father;
	private ItemSlot _itemslot;


	public void init(Item Item){
		if(_itemslot == null){
			GameObject item= NGUITools.AddChild(_item_Father, Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject);	
			
			_itemslot = item.GetComponent<ItemSlot>();	
		}	

		_itemslot.SetItem(Item);
		// The amount is wrapped in NGUI color tags, so it renders yellow.
		_itemslot.ItemAmount.text ="x [FFFF00]"+Item.Amount.ToString()+"[-]";

		string name = string.Empty;

		name = Item.Name;

		// Both labels are hidden first so exactly one ends up shown. en-US always uses Small_Name;
		// in other languages a 6-character name picks Big_Name.
		Big_Name.gameObject.SetActiveSafe(false);
		Small_Name.gameObject.SetActiveSafe(false);

		UILabel label ;

		if(Localization.language == "en-US"){
			label = Small_Name;
		}else if (name.Length > 5){
			label = Big_Name;
		}else {
			label =Small_Name;
		}

		label.gameObject.SetActiveSafe(true);

		label.text = Item.ColorName;

	}
}
