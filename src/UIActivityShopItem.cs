/*
 * Fills one row of the activity shop list from an ActivityShopData: name, remaining amount, icon,
 * price display and buy button. A price keyed only by "2" is shown as a single label. Any other
 * price is spread over the MoneyItem slots, each with owned and required counts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIActivityShopItem : MonoBehaviour {
    public UILabel ItemName;
    public UILabel AmountText;
	
	public ItemSlot ItemIcon;
    public UIGrid MoneyGrid;
    public GameObject[] MoneyItem;

	public UIButton Button;
	public CUIHint Hint;
    public GameObject SellOut;
	
	public UILabel MoneyLabel;
	
	public void Init (ActivityShopData data, int amount, Action onConfirm) {
        this.ItemName.text = data.m_Item.ColorName;
        // %amount is replaced with the amount passed in by the caller.
        this.AmountText.text = Localization.Get("UI62001").Replace("%amount", amount.ToString());
		this.ItemIcon.SetItem (data.m_Item, true, ItemSlotType.None, true);
	
		if ( data.m_Price.Count == 1 && data.m_Price.ContainsKey("2") ) {
			
			for ( int i = 0; i < this.MoneyItem.Length; i++) {
				this.MoneyItem[i].SetActiveSafe (false);
			}
			
			this.MoneyLabel.gameObject .SetActiveSafe (true);
			this.MoneyLabel.text = data.m_Price["2"] .ToString();
		} else {
			
			int iCount = 0;
			foreach ( KeyValuePair <string, int> pair in data.m_Price ) {
				// Price entries beyond the available MoneyItem slots are counted but not
				// displayed.
				if ( iCount < this.MoneyItem.Length ) {
					this.MoneyItem[iCount].SetActiveSafe (true);
					
					ItemSlot slot = MoneyItem[iCount].transform.Find ("ItemSlot").GetComponent<ItemSlot> ();
					Item _Item = new Item (pair.Key, 1);
		            slot.SetItem (_Item, false, ItemSlotType.None, true);

					UIButton button = slot.gameObject.GetComponent<UIButton>();
					if ( button != null ) {
						// Init can run again on the same row, so old click handlers are cleared
						// before the new one is added.
						button .onClick .Clear();
						button.onClick.Add (new EventDelegate (delegate() {
							GameObject go = Singleton<CUIManager>.Instance.ShowWindow ("UILocal/Prefabs/BackPack/UIItemOnDetail", true, true, true);
							if (go != null) {
								UIItemOnDetail detail = go.GetComponent<UIItemOnDetail> ();
								if (detail != null) {
									detail.SetMainItem (_Item);
								}
							}
						}));
					}				
					
					slot.ItemAmount .text = string.Empty;
					
					UILabel moneyLabel = MoneyItem[iCount].transform.Find ("Label").GetComponent<UILabel>();
					int iOwnMoney = Singleton<MainPlayer>.Instance.GetItemAmountByID (pair.Key );
					// Shown as owned/required: green when the player holds enough, red otherwise.
					moneyLabel.text = iOwnMoney.ToString () + "/" + pair.Value.ToString ();
					if ( iOwnMoney >= pair.Value ) {
						moneyLabel.color = new Color ( 0, 1, 0);
						moneyLabel.effectDistance = new Vector2 ( 1, 1);
					} else {
						moneyLabel.color = new Color ( 1, 0.25882354f, 0.25882354f );
						moneyLabel.effectDistance = new Vector2 ( 1.2f, 1.2f);
					}
				}
				
				iCount ++;
			}
			this.MoneyGrid.Reposition();
			
			// Hides the slots this price leaves unused.
			for ( ; iCount < this.MoneyItem.Length; iCount ++ ) {
				this.MoneyItem[iCount].SetActiveSafe (false);
			}
			
			this.MoneyLabel.gameObject.SetActiveSafe (false);
			
		}	
		
		// When IsItemEnough is false, the button's collider is disabled, so it cannot be clicked.
		if ( data.IsItemEnough () ) {
			this.Button.normalSprite = "ID_button_p01";
			this.Button.collider.enabled = true;
			this.Button.defaultColor = Color.white;
		} else {
			this.Button.normalSprite = "ID_button_p03a";
			this.Button.collider.enabled = false;
			this.Button.defaultColor = Color.white;
		}
		// Cleared for the same reason as the price slots, so each confirm fires once.
		this.Button.onClick.Clear();
		this.Button.onClick.Add (new EventDelegate (delegate() {
			if ( onConfirm != null ) {
				onConfirm ();
			}
		}));
		// The hint shows only when stock remains and the price is affordable; SellOut appears at
		// exactly zero stock.
		this.Hint.SetActiveType( amount > 0 && data.IsItemEnough ());
		this.SellOut.SetActiveSafe(amount == 0);
	}	
}
