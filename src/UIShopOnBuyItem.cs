/*
 * Runs the shop purchase dialog. Initialize binds Buy to fnOnBuy, or to CheckGoldOK when fnOnBuy
 * is unset, and binds Close to OnUndo. SetItem stores the item, the currency code and the total
 * price, then fills the main slot, the name, the owned count and the currency icon. It also calls
 * MakeBorder, which lays out attribute lines through setItemDetial and shows hero icons through
 * MakeRightBroad. CheckGoldOK compares the player's held amount of that currency with price before
 * calling BuyItem, which posts to the server. On a successful reply, buyok deducts the price
 * locally, refreshes the UI, reports to callback and closes the window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using System;

public class UIShopOnBuyItem : CUIWindow
{
    /// <summary>
    /// In this file it is only ever invoked with true, from buyok after a successful purchase.
    /// </summary>
    public System.Action<bool> callback;
    public UIButton Btn_Close;
    public UIButton Btn_Buy;
    public UILabel ItemName;
    public UILabel ItemNumber;
    public UILabel ItemCombineNumber;
    public UIGrid ItemDetail;
    public UISprite AttrBroader;
    public UILabel Lb_BuyAmount;
    public List<string> NoMoney = new List<string>();
    public UISprite Sp_MoneyType;
    public UILabel Lb_BuyPrice;
    public UILabel Label_Buy;
    public UILabel Lb_Describe;
    public List<UILabel> ItemAttr;
    /// <summary>
    /// TargetItem, ShopID, price and MoneyType are all set by SetItem and read later by BuyItem,
    /// CheckGoldOK and buyok, so SetItem must run before Buy is pressed.
    /// </summary>
    Item TargetItem;
    int ShopID;
    int price;
    public ItemSlot MainItem;
    /// <summary>
    /// A string currency code. One or two characters are parsed as a numeric currency id. Longer
    /// codes are passed on whole, for example to build an Item in SetItem's default case.
    /// </summary>
    string MoneyType;
    public GameObject broad;
    public GameObject right;
    public GameObject rightbroad;
    public UIPanel leftscrollviewpanel;
    public UIPanel rightscrollviewpanel;

    /// <summary>
    /// When set, it replaces CheckGoldOK as the Buy button's action, so no money check or request
    /// happens here.
    /// </summary>
    public Action fnOnBuy;

    static string resoursepath = "Texture/Icon/";

    public override void Initialize()
    {
        Label_Buy.text = Localization.Get("UI60028");
        // The scroll panels are placed 3 and 4 depth steps above the window's own panel so they
        // draw over it. For example, window depth 10 gives 13 and 14.
        leftscrollviewpanel.depth = GetComponent<UIPanel>().depth + 3;
        rightscrollviewpanel.depth = GetComponent<UIPanel>().depth + 4;

        // Clearing before Add means a repeated Initialize leaves a single handler on each button
        // instead of firing several.
        Btn_Buy.onClick.Clear();
        Btn_Buy.onClick.Add(new EventDelegate(() =>
        {
            if (fnOnBuy != null)
            {
                fnOnBuy();
            }
            else
            {
                CheckGoldOK();
            }
        }
            ));
        Btn_Close.onClick.Clear();
        Btn_Close.onClick.Add(new EventDelegate(() =>
        {
            OnUndo();
        }
            ));
    }
    public override string GetPath()
    {
        return "UILocal/Prefabs/Shop/UIShopOnBuy";
    }
    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
    public void setItemNumber(string _number)
    {
        ItemNumber.text = Localization.Get("UI50005").Replace("%amount", _number);
    }
    public void setItemNumber(int _number)
    {
        setItemNumber(_number.ToString());
    }
    /// <summary>
    /// Fills ItemAttr in pairs: a name label, then a value label. Non-positive values are skipped.
    /// Values are divided by 100, so 250 shows as "+2.5". The return value is the number of pairs
    /// written; three positive attributes give Detail_Count 6 and a return of 3.
    /// </summary>
    public int setItemDetial(Dictionary<ItemAttribute, int> _attr)
    {
        int Detail_Count = 0;

        if (_attr != null)
            foreach (KeyValuePair<ItemAttribute, int> each in _attr)
            {
                if (each.Value > 0)
                {
                    ItemAttr[Detail_Count].text = CommonData.Instance.ItemAttrToString(each.Key);
                    // The value label's position is taken before the index advances: the name
                    // label's position shifted right by the name label's width.
                    Vector3 pos = ItemAttr[Detail_Count].transform.localPosition + new Vector3(0 + ItemAttr[Detail_Count].width, 0);
                    Detail_Count++;
                    ItemAttr[Detail_Count].text = ("+" + ((float)each.Value / 100).ToString());
                    ItemAttr[Detail_Count].transform.localPosition = pos;
                    Detail_Count++;
                }
            }
        // Blanks every label from the last written index through index 11, so lines from a
        // previously shown item do not linger.
        for (int i = Detail_Count; i < 12; i++)
        {
            ItemAttr[i].text = string.Empty;
        }
        return Detail_Count / 2;
    }
    public void SetItem(ShopBlock _SItem, int shopid = 0)
    {
        // The price passed on is the total: unit price times amount, for example 50 × 3 = 150.
        SetItem(_SItem.MainItem, _SItem.MoneyType.ToString(), _SItem.m_iPrice * _SItem.m_iAmount, shopid);
    }
    public void SetItem(Item item, string moneyType, int moneyprice, int shopid = 0)
    {
        TargetItem = item;
        MoneyType = moneyType;
        price = moneyprice;
        // The main slot is created once, on the first SetItem, at a fixed position under broad,
        // and is reused on later calls.
        if (MainItem == null)
        {
            GameObject item2 = NGUITools.AddChild(broad, Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject);
            if (item2 != null)
            {
                item2.transform.localPosition = new Vector3(-202f, 206.4f);
                MainItem = item2.GetComponent<ItemSlot>();
            }
        }
        if (TargetItem.Type == ItemType.Equip || TargetItem.Type == ItemType.NewEquip)
        {
            MainItem.SetItem(TargetItem, false, ItemSlotType.Info, false);
        }
        else
        {
            MainItem.SetItem(TargetItem);
        }
        MainItem.ItemAmount.text = string.Empty;
        ShopID = shopid;
        ItemName.text = TargetItem.Name;
        MakeBorder(TargetItem);
        // Runs after MakeBorder, which had set ItemNumber to the item's own Amount. This
        // overwrites it with how many the player already holds.
        ItemNumber.text = Localization.Get("UI50005").Replace("%amount", (Singleton<MainPlayer>.Instance.GetItemAmountByID(TargetItem.ID)).ToString());
        // Shows the quantity being bought, which is the item's Amount.
        Lb_BuyAmount.text = Localization.Get("UI60027").Replace("%amount", item.Amount.ToString());

        // Codes longer than two characters map to 0 and so reach default. Shorter codes are
        // parsed, so "4" becomes 4. Numbers without a case, such as 3 or 7, also reach default.
        int mt = (MoneyType.Length > 2) ? 0 : int.Parse(MoneyType);
        switch (mt)
        {
            case 1:
                Sp_MoneyType.spriteName = "ID_top_p14";
                break;
            case 2:
                Sp_MoneyType.spriteName = "ID_top_p12";
                break;
            case 4:
                Sp_MoneyType.spriteName = "ID_top_p19";
                break;
            case 5:
                Sp_MoneyType.spriteName = "ID_top_p22";
                break;
            case 6:
                Sp_MoneyType.spriteName = "ID_top_p20";
                break;
            case 8:
                Sp_MoneyType.spriteName = "ID_top_p25";
                break;
            case 9:
                Sp_MoneyType.spriteName = "ID_icon_item9_a";
                break;
            case 10:
                Sp_MoneyType.spriteName = "ID_top_p23";
                break;
            default:
                {
                    // With no dedicated sprite, the currency is drawn as a half-scale item icon
                    // built from the code with amount 1, and its amount text is blanked.
                    Sp_MoneyType.enabled = false;
                    GameObject NPC_ItemSlot = (NGUITools.AddChild(Sp_MoneyType.gameObject, Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject));
                    NPC_ItemSlot.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    ItemSlot Icon_Belong = NPC_ItemSlot.GetComponent<ItemSlot>();
                    Item temp = new Item(MoneyType, 1);
                    Icon_Belong.SetItem(temp);
                    Icon_Belong.ItemAmount.text = string.Empty;
                }
                break;
        }

        // A zero or negative price is displayed as "0". For example, -5 shows "0".
        if (price > 0)
            Lb_BuyPrice.text = Localization.Get("UI60029").Replace("%price", price.ToString());
        else
            Lb_BuyPrice.text = Localization.Get("UI60029").Replace("%price", "0");
    }
    /// <summary>
    /// A null item clears the name, count, combine and attribute texts and sets the border height
    /// to 300, then returns before MakeRightBroad runs.
    /// </summary>
    public void MakeBorder(Item _item)
    {
        if (_item == null)
        {
            ItemName.text = string.Empty;
            setItemNumber(0);
            ItemCombineNumber.text = string.Empty;
            setItemDetial(null);
            AttrBroader.height = 300;
            return;
        }
        ItemName.text = string.Empty;
        // A non-empty title goes on its own line above the colored name.
        if (_item.TitleName != string.Empty)
            ItemName.text = _item.TitleName + "\n";

        ItemName.text = ItemName.text + _item.ColorName;

        setItemNumber(_item.Amount);
        // For Chip items, the combine count is the value of the first pair that CombineMaterial's
        // enumerator yields. The line is shown only when that value is above zero.
        if (_item.Type == ItemType.Chip)
        {
            IEnumerator<KeyValuePair<int, int>> temp = _item.CombineMaterial.GetEnumerator();
            temp.MoveNext();
            int count = temp.Current.Value;
            if (count > 0)
            {
                ItemCombineNumber.text = Localization.Get("UI50007").Replace("%amount", count.ToString());
            }
            else
            {
                ItemCombineNumber.text = string.Empty;
            }
        }
        else
        {
            ItemCombineNumber.text = string.Empty;
        }

        Dictionary<ItemAttribute, int> dic = _item.GetAttr(0, false);
        if (dic != null)
        {
            int t = setItemDetial(dic);
            // The border is 60 tall plus 80 per attribute pair, so 3 pairs give 300. The
            // description sits below it at y offset -24 - height/2, which is -174 for a height of
            // 300, using integer division.
            AttrBroader.height = 60 + t * 80;
            Lb_Describe.transform.localPosition = AttrBroader.transform.localPosition + new Vector3(33, -24 - AttrBroader.height / 2);
            Lb_Describe.color = Color.white;
            Lb_Describe.fontSize = 20;
            Lb_Describe.text = _item.Descript;
            Lb_Describe.effectStyle = UILabel.Effect.Outline;
        }
        else
        {
            // Without attributes, the border has a fixed height of 300 and the description shows
            // EffectInfo in black with no outline, instead of Descript.
            setItemDetial(null);
            AttrBroader.height = 300;
            Lb_Describe.transform.localPosition = AttrBroader.transform.localPosition + new Vector3(33, -18);
            Lb_Describe.color = Color.black;
            Lb_Describe.fontSize = 20;
            Lb_Describe.text = _item.EffectInfo;
            Lb_Describe.effectStyle = UILabel.Effect.None;
        }
        MakeRightBroad(_item);
    }
    public void MakeRightBroad(Item _item)
    {
        // The right panel is shown only for Equip and NewEquip. It is hidden again below if no
        // heroes are listed.
        if (_item.Type != ItemType.Equip && _item.Type != ItemType.NewEquip)
        {
            right.SetActiveSafe(false);
        }
        else
        {
            right.SetActiveSafe(true);
        }


        List<Hero> havelist = Singleton<MainPlayer>.Instance.ListItemBatterThenHave(_item);
        if (havelist.Count > 0)
        {
            for (int i = 0; i < havelist.Count; i++)
            {
                GameObject item = NGUITools.AddChild(rightbroad, Resources.Load("UILocal/Common/HeroIcon") as GameObject);
                if (item != null)
                {
                    // Icons are stacked 120 apart starting at y 160. For example, the third hero
                    // (i = 2) lands at y -80.
                    item.transform.localPosition = new Vector3(83f, 160f - i * 120f);            
                    UIHeroIcon ii = item.GetComponent<UIHeroIcon>();
                    ii.Init(havelist[i]);
                }    
            }
        }
        else { right.SetActiveSafe(false);}
    }

    public void CheckGoldOK()
    {

        // While IsCurNewGuideType(611) holds, the money check is skipped and the purchase goes
        // straight to BuyItem.
        if (Singleton<NewGuide>.Instance.IsCurNewGuideType(611))
        {
            BuyItem();
            return;
        }

        // price is the total from SetItem, compared with the player's held amount of the MoneyType
        // item.
        bool ok = Singleton<MainPlayer>.Instance.GetItemAmountByID(MoneyType) >= price;
        if (ok)
            BuyItem();
        else
        {
            // Only a code of at most two characters is parsed as a currency number for the
            // no-money dialog. Longer codes get no dialog.
            if (MoneyType.Length <= 2)
                Singleton<CUIManager>.Instance.ShowNoMoneyDialog(null, int.Parse(MoneyType)); 
        }
    }
    public void BuyItem()
    {
        // A NewEquip item with a full equipment bag sends no request. A message is shown instead,
        // and its action hides and then reopens the backpack window.
        if (TargetItem.Type == ItemType.NewEquip && !Singleton<MainPlayer>.Instance.IsNewEquipItemBagNotFull())
        {
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI50029"), new EventDelegate(() =>
            {
                Singleton<CUIManager>.Instance.HideLastWindow("UILocal/Prefabs/BackPack/UIBackpack");
                Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIBackpack");
            }));
            return;
        }

        Dictionary<string, string> fields = new Dictionary<string, string>();
        fields.Add("shop_id", ShopID.ToString());
        fields.Add("itemid", TargetItem.ID.ToString());
        fields.Add("amount", TargetItem.Amount.ToString());
        // The request is stamped with the current time as Unix time.
        fields.Add("time", GLib.GUtTime.DataTimeToUnixTime(DateTime.Now).ToString());

        string sendmessage = "shop/buyitem";
        // In guide mode, the request goes to a different endpoint and itemid is forced to "611",
        // whatever the target item is.
        if (Singleton<NewGuide>.Instance.IsCurNewGuideType(611))
        {
            sendmessage = "shop/buynewguideitem";
            fields["itemid"] = "611";
        }
        CUIWebService.RequestWithConnectUI(sendmessage, Json.Serialize(fields), true, true, (result) =>
        {
            bool ok = result.jsonValue.Get<bool>("bResult", false);
            // A reply without a true bResult stops here. Nothing is added or deducted and the
            // window stays open.
            if (!ok)
                return;
            // The added item and amount come from the reply's itemid and itemamount, not from
            // TargetItem.
            string itemlist = result.jsonValue.Get<string>("itemid", "0");
            int itemamount = result.jsonValue.Get<int>("itemamount", 0);
            Singleton<MainPlayer>.Instance.AddItem(itemlist, itemamount);
            buyok();
        });
    }
    void buyok()
    {
        // The cost is deducted locally only after the server confirms. fnUpdateUI is checked for
        // null because it may be unset.
        Singleton<MainPlayer>.Instance.DeleteItem(MoneyType, price);
        if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
        {
            Singleton<MainPlayer>.Instance.fnUpdateUI();
        }
        if (callback != null)
            callback(true);

        OnUndo();
    }
}
