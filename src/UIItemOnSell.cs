/*
 * Dialog for selling a chosen amount of one item. SetItem shows the item and its unit price. The
 * add, reduce and max buttons keep the amount between 1 and the item's stock, while ReFreshBroad
 * updates the amount and earnings. OK posts the item ID and amount to player/sellitem; SellOK then
 * credits coins, removes the items locally and closes.
 */
using System;
using System.Collections.Generic;

public class UIItemOnSell : CUIWindow
{
    public Action callback;

    public UILabel Label_Item_Name;

    public UILabel Label_Item_Number;

    public UILabel Label_Sell_String;

    public UILabel Label_Sell_Price;

    public UILabel Label_Sell_Amount;

    public UILabel Label_Earn_String;

    public UILabel Label_Earn_Money;

    public UILabel Label_OK;

    public UILabel Label_Max;

    public UILabel Label_Sell_Setting;

    public UITexture ItemSellIcon;

    public UISprite ItemSellgrade;

    public UIButton Btn_Close;

    public UIButton Btn_Add;

    public UIButton Btn_Reduce;

    public UIButton Btn_OK;
	
    public UIButton Btn_Max;
	
	
	static string resoursepath = "Texture/Icon/";

	
    /// <summary>
    /// Amount to sell, kept between 1 and TargetItem.Amount by the buttons.
    /// </summary>
    int sellamount = 0;

    /// <summary>
    /// Unit price; it stays 0 until SetItem copies it from the item.
    /// </summary>
    int perprice = 0;

    Item TargetItem;

    public override void Initialize()
    {
        sellamount = 1;
        perprice = 0;
        Label_Sell_String.text = Localization.Get("UI50001");
        Label_Sell_Price.text = "0";
        Label_Sell_Amount.text = "1";
        Label_Earn_String.text = Localization.Get("UI50002");
        Label_Earn_Money.text = "0";
        Label_OK.text = Localization.Get("UI50003");
        Label_Max.text = Localization.Get("UI50004");
        Label_Sell_Setting.text = Localization.Get("UI50006");

        // Handlers are cleared first so a repeated Initialize does not bind each one twice.
        Btn_OK.onClick.Clear();
        Btn_Close.onClick.Clear();
        Btn_Add.onClick.Clear();
        Btn_Reduce.onClick.Clear();
		Btn_Max.onClick.Clear();

        Btn_OK.onClick.Add(new EventDelegate(() =>
        {
            SellItem();

        }));
        Btn_Close.onClick.Add(new EventDelegate(() =>
        {
            OnUndo();
        }));
        // These handlers read TargetItem, so SetItem must run before they are pressed.
        Btn_Add.onClick.Add(new EventDelegate(() =>
        {
            sellamount++;
            if (sellamount > TargetItem.Amount) sellamount = TargetItem.Amount;
            ReFreshBroad();
        }));
        Btn_Reduce.onClick.Add(new EventDelegate(() =>
        {
            sellamount--;
            if (sellamount < 1) sellamount = 1;
            ReFreshBroad();
        }));
        Btn_Max.onClick.Add(new EventDelegate(() =>
        {
			sellamount = TargetItem.Amount;
			ReFreshBroad();
        }));
		
		
		gameObject.transform.localPosition = new UnityEngine.Vector3(20, -50);
    }


    public override string GetPath()
    {
        return "UILocal/Prefabs/BackPack/UIItemOnSell";
    }


    public void SellItem()
    {
        Dictionary<string, string> send = new Dictionary<string, string>();
        send.Add("item_id", TargetItem.ID.ToString());
        send.Add("item_amount", sellamount.ToString());
        CUIWebService.RequestWithConnectUI("player/sellitem", MiniJSON.Json.Serialize(send), 0, true, result =>
        {
            // Only a response whose errorcode reads false counts as success; otherwise nothing
            // changes and the window stays open.
            if (!result.jsonValue.Get<bool>("errorcode"))
            {
                SellOK();
            }
        });
    }
    public void SellOK()
    {
        // Credits the same product the dialog displays: 3 items at 25 give 75 coins.
        Singleton<MainPlayer>.Instance.Coin += Convert.ToUInt32(perprice * sellamount);
        Singleton<MainPlayer>.Instance.fnUpdateUI();
        Singleton<MainPlayer>.Instance.DeleteItem(TargetItem.ID, sellamount, true);
        OnUndo();
    }
    /// <summary>
    /// Shows the amount and its earnings; for example, amount 4 at price 12 shows 48.
    /// </summary>
    public void ReFreshBroad()
    {
        Label_Sell_Amount.text = sellamount.ToString();
        int m = sellamount * perprice;

        Label_Earn_Money.text = m.ToString();
    }

    public void SetItem(Item _item)
    {
        TargetItem = _item;

        // The icon loads from Resources under Texture/Icon/ plus the item's icon name; the frame
        // sprite name is iconframe_ plus its quality.
        ItemSellIcon.mainTexture = UnityEngine.Resources.Load(resoursepath + _item.Icon) as UnityEngine.Texture;

        ItemSellgrade.spriteName = "iconframe_" + _item.Quality;

        Label_Item_Name.text = _item.Name;
        setItemNumber(_item.Amount);
        Label_Sell_Price.text = _item.Price.ToString();
        perprice = _item.Price;
        ReFreshBroad();

    }

    public void setItemNumber( string _number )
    {
        // Fills the %amount placeholder in the localized text with the given number.
        Label_Item_Number.text = Localization.Get( "UI50005" ).Replace( "%amount", _number );
    }
    public void setItemNumber(int _number)
    {
        setItemNumber(_number.ToString());
    }
    /// <summary>
    /// Runs the callback before closing, both for the close button and after a completed sale.
    /// </summary>
    public override bool OnUndo()
    {
        if (callback != null)
        {
            callback();
        }

        OnClose();
        return true;
    }
}
