/*
 * Shows the sell-all dialog for OnSell items. Initialize resets the list and total, caches layout
 * offsets from Sprite_Equip's starting position, binds the buttons and moves the window.
 * SetItemList then collects up to eight OnSell items, and MakeBlock lays them out in two columns
 * through SetSellItem, growing the frame by one step per extra row. Sell posts a request, and on
 * reply the inventory and coins are updated locally.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using System;

public class UIShopOnSell : CUIWindow
{
    public Action callback;
    public UIButton Btn_Close;
    public UILabel Label_Equip;
    public UISprite Sprite_Equip;
    public UIButton Btn_Sell;
    public UILabel Label_Sell;
    public UILabel Label_Earn;
    public UILabel Label_Title;
    private int price;
    public GameObject ScrollBroad;
    public GameObject MoneyBlock;
    public UISprite background;
    public UILabel Label_Price;
    /// <summary>
    /// Set in Initialize. blocklocate is Sprite_Equip's position at that time, and every item
    /// position is an offset from it.
    /// </summary>
    Vector3 blocklocate;
    Vector3 blockshift;
    Vector3 item1baseshift;
    Vector3 item2shift;
    Vector3 shiftdown;
    Vector3 blocknameshift;
    List<Item> SellItem = new List<Item>();
    List<ItemDetailType> BlockControler = new List<ItemDetailType>();

    public override void Initialize()
    {
        SellItem.Clear();
        price = 0;
        blocklocate = Sprite_Equip.transform.localPosition;
        blockshift = new Vector3(0, -130);
        item1baseshift = new Vector3(38, -38);
        item2shift = new Vector3(252, 0);
        shiftdown = new Vector3(0, -60);
        blocknameshift = new Vector3(248, 17);
        // The label's current text is used as its own localization key.
        Label_Sell.text = Localization.Get(Label_Sell.text);
        Label_Earn.text = Localization.Get("UI60034");
        Label_Title.text = Localization.Get("UI60035");
        Btn_Close.onClick.Clear();
        Btn_Close.onClick.Add(new EventDelegate(() =>
        {
            OnUndo();
        }
            ));
        Btn_Sell.onClick.Clear();
        Btn_Sell.onClick.Add(new EventDelegate(() =>
        {
            SellAll();
        }
            ));

        gameObject.transform.localPosition = new Vector3(85, -76);

        SetItemList();

    }
    public void SetItemList()
    {
        foreach (Item each in (Singleton<MainPlayer>.Instance.GetItemLists()))
        {
            if (each.Type == ItemType.OnSell)
                SellItem.Add(each);
            // The count is checked after each add, so at most eight items are listed and totaled.
            if (SellItem.Count >= 8)
                break;
        }
        Debug.Log("SellItem.Count = " + SellItem.Count);
        // Marks which blocks MakeBlock draws. Only Item is ever added here.
        BlockControler.Add(ItemDetailType.Item);
        MakeBlock();
    }
    void MakeBlock()
    {
        Vector3 pos = blocklocate;
        if (BlockControler.Contains(ItemDetailType.Item))
        {
            Sprite_Equip.transform.localPosition = pos;
            Label_Equip.transform.localPosition = pos + blocknameshift;
            int itemShift = SetSellItem(pos);
            // Counts the rows beyond the first. Five items give (5 - 1) / 2 = 2, so the frame
            // grows by 120 and the money block moves down 120. Zero items give (0 - 1) / 2 = 0,
            // because C# truncates toward zero.
            itemShift = (itemShift - 1) / 2;
            Sprite_Equip.height += itemShift * 60;
            MoneyBlock.gameObject.transform.localPosition += itemShift * shiftdown;
            background.height += itemShift * 60;
        }
    }
    int SetSellItem(Vector3 _locate)
    {
        price = 0;
        int loadcount = 0;
        if (SellItem.Count != 0)
        {
            foreach (Item each in SellItem)
            {
                GameObject item = NGUITools.AddChild(ScrollBroad, Resources.Load("UILocal/Prefabs/BackPack/UIBlock_Item") as GameObject);
                if (item != null)
                {
                    item.transform.localScale = new Vector3(1, 1);
                    UIBlock_Item ii = item.GetComponent<UIBlock_Item>();
                    ii.SetItem(each);
                    // Each listed item adds Price × Amount to the displayed total. loadcount
                    // advances even if the prefab fails to load.
                    price += (each.Price * each.Amount);
                    // Even indexes go in the left column and odd indexes in the right column, 252
                    // further along. Row j moves down 60. For example, loadcount 3 is row 1, right
                    // column: base + (38, -38) + (0, -60) + (252, 0) = base + (290, -98).
                    int j = loadcount / 2;
                    if (loadcount % 2 == 0)
                    {
                        item.transform.localPosition = _locate + item1baseshift + j * shiftdown;

                    }
                    else
                    {
                        item.transform.localPosition = _locate + item1baseshift + j * shiftdown + item2shift;

                    }

                }
                loadcount++;

            }

        }
        // The bracketed hex is NGUI color markup applied to the price digits.
        Label_Price.text = "x [FCE630]" + price;
        return loadcount;
    }
    void SellAll()
    {
        Dictionary<string, string> args = new Dictionary<string, string>();

        args["shop_id"] = "0";
        args["time"] = GLib.GUtTime.DataTimeToUnixTime(DateTime.Now).ToString();

        CUIWebService.RequestWithConnectUI("shop/sellallonsell", Json.Serialize(args), true, true, (result) =>
        {
            // On reply, removes every OnSell item and adds their summed price to coins locally.
            List<Item> sold = new List<Item>();
            // The reply body is not read. The items sold are every OnSell item in the inventory at
            // reply time, not only the eight or fewer listed, so the credited amount can exceed
            // the displayed price.
            foreach (Item each in Singleton<MainPlayer>.Instance.GetItemLists())
            {
                if (each.Type == ItemType.OnSell)
                    sold.Add(each);
            }
            int earned = 0;
            foreach (Item each in sold)
            {
                earned += (each.Price * each.Amount);
                Singleton<MainPlayer>.Instance.DeleteItem(each.ID, each.Amount, false);
            }
            // The summed earnings are cast to uint and added to Coin, then fnUpdateUI is called
            // without a null check.
            Singleton<MainPlayer>.Instance.Coin = Singleton<MainPlayer>.Instance.Coin + (uint)earned;
            Singleton<MainPlayer>.Instance.fnUpdateUI();
            OnUndo();
        });
    }
    public override string GetPath()
    {
        return "UILocal/Prefabs/Shop/UIShopOnSell";
    }
    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
}
