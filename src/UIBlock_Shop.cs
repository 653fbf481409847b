/*
 * Renders one ShopBlock into a shop cell. It creates an ItemSlot under broad when needed and fills
 * in the icon and name, swapping in a limited-time icon and name when m_isBlack is positive. It
 * then shows the sold-out marker when stock is gone, picks the currency sprite, and compares the
 * total price with the player's matching balance to format the price label. RedPoint and SoldOut
 * toggle their markers directly.
 */
using UnityEngine;
using System;

public class UIBlock_Shop : MonoBehaviour {

	public GameObject broad;

	public ItemSlot ItemSlot;

	//價格文字
	public UILabel Lb_Price;

	//物品名稱
	public UILabel Lb_ItemName;
	//貨幣類型
	public UISprite Sp_MoneyType;
    //售完標示
    public GameObject Obj_SoldOut;
    //貨幣紅點
    public GameObject Obj_Redpoint;




	public UIBlock_Shop() { }

	public void SetItem( ShopBlock _block){
		// A block whose shop lookup failed has no MainItem, so nothing is redrawn and the cell
		// keeps its previous contents.
		if(_block.MainItem==null)
			return;


		Item _item = _block.MainItem;
		if(ItemSlot==null){
			var _GObj = NGUITools.AddChild(broad, Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject);
			if(_GObj!=null)
			{
				_GObj.transform.localPosition = new Vector3(-36, -6.2f);
				ItemSlot = _GObj.GetComponent<ItemSlot>();
			}
		}
		// Only NewEquip items that are not limited-time use the Info slot type; every other item
		// uses None with the last flag set to true.
		if(_item.Type == ItemType.NewEquip && _block.m_isBlack == 0)
			ItemSlot.SetItem(_item,false,ItemSlotType.Info,false);
		else
			ItemSlot.SetItem(_item,false,ItemSlotType.None,true);

		Lb_ItemName.text	= _item.ColorName;
		if(_block.m_isBlack > 0)
        {
            // Takes the hundreds and thousands digits, e.g. 12345 % 10000 = 2345 and 2345 / 100 =
            // 23; this index selects both the Blackpic column and the name key.
            int ShopID = (_block.m_isBlack % 10000) / 100;

            string Item_Icon = CommonData.Instance.mShopSettingTable.GetValue<string>(_block.m_iShopID, "Blackpic" + ShopID,null);
            ItemSlot.ItemIcon.mainTexture = Resources.Load("Texture/Icon/" + Item_Icon) as Texture;
            Lb_ItemName.text = Localization.Get("UI6100" + ShopID);
            ItemSlot.ItemAmount.text = string.Empty;
            ItemSlot.Itemgrade.spriteName = "iconframe_1_1";
            ItemSlot.Itemgrade.color = new Color(0.7058824f, 0.7058824f, 0.7058824f,1);
        }

        // Zero or negative stock shows the sold-out marker.
        if (_block.m_iAmount > 0)    
            this.Obj_SoldOut.gameObject.SetActiveSafe(false);
        else
            this.Obj_SoldOut.gameObject.SetActiveSafe(true);

        bool Not_enough = false;
        // The total is the unit price times the table Amount of MainItem, e.g. 50 × 3 = 150, and
        // that total is what is checked against the balance.
        int price = _block.m_iPrice * _block.MainItem.Amount;
		switch(_block.MoneyType)
		{
			case 1:
			Sp_MoneyType.spriteName = "ID_top_p14";
			if(price > Singleton<MainPlayer>.Instance.Coin)
				Not_enough = true;
			break;
			case 2:
			Sp_MoneyType.spriteName = "ID_top_p12";
			if(price > Singleton<MainPlayer>.Instance.Gem)
				Not_enough = true;
			break;
            case 9:
            Sp_MoneyType.spriteName = "ID_icon_item9_a";
            if (price > Singleton<MainPlayer>.Instance.BlackCoin)
                Not_enough = true;
            break;
            // Money types 3 and 8 both charge AramCoin, while the default case reuses the Coin
            // sprite and never flags a shortage.
            case 3:
			case 8:
			Sp_MoneyType.spriteName = "ID_top_p25";
			if(price > Singleton<MainPlayer>.Instance.AramCoin)
				Not_enough = true;
			break;
			case 4:
			Sp_MoneyType.spriteName = "ID_top_p19";
			if(price > Singleton<MainPlayer>.Instance.ArenaCoin)
				Not_enough = true;
			break;
			case 5:
			Sp_MoneyType.spriteName = "ID_top_p22";
			if(price > Singleton<MainPlayer>.Instance.ExpeditionCoin)
				Not_enough = true;
			break;
			case 6:
			Sp_MoneyType.spriteName = "ID_top_p20";
			if(price > Singleton<MainPlayer>.Instance.GuildCoin)
				Not_enough = true;
			break;
			case 10:
			Sp_MoneyType.spriteName = "ID_top_p23";
			if(price > Singleton<MainPlayer>.Instance.GachaCoin)
				Not_enough = true;
			break;
			default:
			Sp_MoneyType.spriteName = "ID_top_p14";
			break;
		}

        // A shortage shows the red markup from CUIManager followed by "x " and the total, instead
        // of the localized price template.
        if (Not_enough)
			Lb_Price.text = Singleton<CUIManager>.Instance.redlb + "x " + price.ToString();
        else
        {
            // A zero or negative unit price always shows "0".
            if (_block.m_iPrice > 0)
            {
                // With a positive unit price, the product is zero only when Amount is zero, and
                // then the unit price is shown instead, e.g. a price of 20 with Amount 0 shows 20.
                if(_block.m_iPrice*_block.MainItem.Amount == 0)
					Lb_Price.text = Localization.Get("UI60029").Replace("%price", _block.m_iPrice.ToString());
				else
					Lb_Price.text = Localization.Get("UI60029").Replace("%price", price.ToString());
            }
            else
                Lb_Price.text = Localization.Get("UI60029").Replace("%price", "0");
        }
	}

    public void RedPoint(bool _bool)
    {
        this.Obj_Redpoint.gameObject.SetActiveSafe(_bool);
    }
    public void SoldOut(bool _bool)
    {
        this.Obj_SoldOut.gameObject.SetActiveSafe(_bool);
    }

}
