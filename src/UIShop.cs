/*
 * Shows one shop. Init reads the shop's goods, manual-refresh count and last update time from a
 * JSON string in MainPlayer.Shopcontent, fetching that string first when it is absent. It then
 * fills in the name, a random NPC line, the next refresh time, the player's coin count and a grid
 * of item tiles. Buying through a tile marks its stock sold, writes the goods back to Shopcontent
 * in the same key layout and redraws the grid. The refresh button asks for gems, calls the server,
 * stores every shop string the server returns and runs Init again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Shop window. Init takes the shop number: 1 normal, 2 black market, 3 ARAM, 4 PVP, 5 expedition,
/// 6 guild, 7 gacha.
/// </summary>
public class UIShop : CUIWindow
{
    /// <summary>
    /// Only the ARAM shop has a named value; Init(SHOPINDEX) casts it to the same int that keys
    /// Shopcontent.
    /// </summary>
    public enum SHOPINDEX
    {
        AramShop = 3,
    }

    public UILabel Lb_ShopName;
    public UILabel NPC_Talk;
    public UILabel Lb_Money;
    public UISprite Sp_Money;
    public UILabel Lb_RefreshTime;
    public UIButton Btn_Refresh;
    public UIGrid m_Grid;

    private Shop MainShop;
    private List<ShopGridCtrl> m_GridList = new List<ShopGridCtrl>();

    public override string GetPath()
    {
        return "UILocal/Prefabs/Shop/UIShop";
    }

    public override void Initialize()
    {
        // Clearing first keeps a repeated Initialize from adding PayToRefresh twice, which would
        // open two pay dialogs for each click.
        Btn_Refresh.onClick.Clear();
        Btn_Refresh.onClick.Add(new EventDelegate(PayToRefresh));
        Singleton<MainPlayer>.Instance.fnUpdateUI += SetMoney;
        // Unsubscribing on destroy stops MainPlayer's update event from calling SetMoney on this
        // window after the window is gone.
        onDestroy.Add(() =>
        {
            Singleton<MainPlayer>.Instance.fnUpdateUI -= SetMoney;
        });
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    public void Init(int shopIndex)
    {
        // The goods come with the black market's (MainPlayer.GetBlackShop), kept in Shopcontent in
        // the form UIShopLowPower.ShopItemToData writes.
        if (!Singleton<MainPlayer>.Instance.Shopcontent.ContainsKey(shopIndex))
        {
            // Nothing is drawn yet: Init runs again from the callback once the fetch has finished.
            Singleton<MainPlayer>.Instance.GetBlackShop(string.Empty, () => Init(shopIndex));
            return;
        }

        MainShop = new Shop(shopIndex);
        Dictionary<string, object> map = CJsonValue.Parse(Singleton<MainPlayer>.Instance.Shopcontent[shopIndex]).GetMap();
        MainShop.RefreshTimes = Convert.ToInt32(map["manualupdate"]);
        MainShop.m_LastUpdateTime = Convert.ToInt64(map["lastupdatetime"]);
        // Slots are numbered 1 to 24, and reading stops at the first missing uid. A uid of 0 or
        // less marks an empty slot, which is how ShopItemToData pads unused slots.
        for (int i = 1; i < 25 && map.ContainsKey("uid" + i); i++)
        {
            int uid = Convert.ToInt32(map["uid" + i]);
            if (uid > 0)
            {
                MainShop.AddShopItem(uid, map["itemID" + i].ToString(), Convert.ToInt32(map["amount" + i]));
            }
        }

        Lb_ShopName.text = MainShop.ShopName;
        if (MainShop.ShopTalk.Count > 0)
        {
            // Random.Range with int arguments excludes the upper bound, so any line from index 0
            // to Count-1 can be picked.
            NPC_Talk.text = MainShop.ShopTalk[UnityEngine.Random.Range(0, MainShop.ShopTalk.Count)];
        }
        int next = NextRefreshTime(MainShop.refresh_time, Singleton<Main>.Instance.ServerTime);
        // Minutes of the day are shown as hours and minutes, e.g. 570 gives "09:30". With no
        // refresh marks the label is left empty.
        Lb_RefreshTime.text = next < 0 ? string.Empty : string.Format("{0:D2}:{1:D2}", next / 60, next % 60);
        SetMoney();
        MakeBlock();
    }

    public void Init(SHOPINDEX shopIndex)
    {
        Init((int)shopIndex);
    }

    /// <summary>
    /// The next of the shop's refresh marks (minutes after midnight) after now, the first of
    /// tomorrow when today's are past, or -1 when the shop has none.
    /// </summary>
    public static int NextRefreshTime(List<int> refreshTimes, DateTime now)
    {
        if (refreshTimes.Count == 0)
        {
            return -1;
        }
        // Only the hour and minute of now count, and the marks are taken in list order, so they
        // must be ascending. With [360, 720, 1260] at 13:05 (785) the result is 1260; at 22:00
        // (1320) no mark is later, so 360 is returned. At exactly 12:00 the strict > skips 720 and
        // gives 1260.
        int minutes = now.Hour * 60 + now.Minute;
        foreach (int time in refreshTimes)
        {
            if (time > minutes)
            {
                return time;
            }
        }
        return refreshTimes[0];
    }

    void SetMoney()
    {
        // MainShop is null until Init has run, and the update event can fire before that happens.
        if (MainShop != null)
        {
            // The shop's coin type, cast to its number, is used as the item ID whose amount the
            // player holds.
            Lb_Money.text = Singleton<MainPlayer>.Instance.GetItemAmountByID(((int)MainShop.CoinType).ToString()).ToString();
        }
    }

    /// <summary>
    /// Two tiles a row, one ShopGridCtrl a row, each tile opening the buy dialog.
    /// </summary>
    void MakeBlock()
    {
        for (int i = 0; i < MainShop.shopitemlist.Count; i += 2)
        {
            // Rows are created only when missing, so later calls reuse them. Row i/2 holds items i
            // and i+1, e.g. 5 items fill rows 0, 1 and 2, and the last row gets only Item0.
            if (m_GridList.Count <= i / 2)
            {
                GameObject go = NGUITools.AddChild(m_Grid.gameObject, Resources.Load("UILocal/Prefabs/Shop/ShopGridCtrl") as GameObject);
                m_GridList.Add(go.GetComponent<ShopGridCtrl>());
            }
            ShopGridCtrl row = m_GridList[i / 2];
            SetBlock(row.Item0, row.button0, MainShop.shopitemlist[i]);
            if (i + 1 < MainShop.shopitemlist.Count)
            {
                SetBlock(row.Item1, row.button1, MainShop.shopitemlist[i + 1]);
            }
        }
        m_Grid.Reposition();
    }

    void SetBlock(UIBlock_Shop tile, UIButton button, ShopBlock block)
    {
        tile.SetItem(block);
        // Clearing before adding keeps each redraw from stacking another buy handler on a reused
        // tile.
        button.onClick.Clear();
        button.onClick.Add(new EventDelegate(() => ShowBuy(block)));
    }

    void ShowBuy(ShopBlock block)
    {
        // A sold-out tile (amount 0) opens no dialog.
        if (block.m_iAmount <= 0)
        {
            return;
        }
        GameObject go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Shop/UIShopOnBuy", true, false, false);
        UIShopOnBuyItem buy = go.GetComponent<UIShopOnBuyItem>();
        buy.SetItem(block, MainShop.ShopID);
        buy.callback = ok =>
        {
            // The stock is sold: the tile shows sold out, also when the window opens again.
            block.m_iAmount = 0;
            // Saving before redrawing means the next Init of this shop reads the sold-out stock
            // back.
            ShopItemToData();
            MakeBlock();
        };
    }

    /// <summary>
    /// Keeps the goods as UIShopLowPower.ShopItemToData does.
    /// </summary>
    void ShopItemToData()
    {
        Dictionary<string, string> map = new Dictionary<string, string>();
        // All 24 slots are always written, empty ones as "0", so Init's uid > 0 test skips them.
        // Items past the 24th are not kept.
        for (int i = 1; i < 25; i++)
        {
            ShopBlock block = i <= MainShop.shopitemlist.Count ? MainShop.shopitemlist[i - 1] : null;
            map.Add("uid" + i, block != null ? block.m_iShopItemID.ToString() : "0");
            map.Add("itemID" + i, block != null ? block.m_iItemid : "0");
            map.Add("amount" + i, block != null ? block.m_iAmount.ToString() : "0");
        }
        map.Add("manualupdate", MainShop.RefreshTimes.ToString());
        map.Add("lastupdatetime", MainShop.m_LastUpdateTime.ToString());
        Singleton<MainPlayer>.Instance.Shopcontent[MainShop.ShopID] = MiniJSON.Json.Serialize(map);
    }

    /// <summary>
    /// The refresh costs the gems of the shop's price for the refreshes done so far (the last
    /// price past the list's end), asked for in a dialog first.
    /// </summary>
    void PayToRefresh()
    {
        if (MainShop == null || MainShop.Refresh_Price.Count == 0)
        {
            return;
        }
        // The price index is the number of refreshes already made, capped at the last entry. With
        // prices [10, 20, 50], refresh counts 0, 1 and 4 cost 10, 20 and 50.
        int pay = MainShop.Refresh_Price[Math.Min(MainShop.RefreshTimes, MainShop.Refresh_Price.Count - 1)];
        Singleton<CUIManager>.Instance.ShowSpendCoinDialog(string.Empty, string.Empty, Localization.Get("UI60030"),
            Localization.Get("UI60031").Replace("%amount", pay.ToString()), new EventDelegate(() => RefreshShop(pay)), null, (int)RssType.GEM, 0);
    }

    void RefreshShop(int pay)
    {
        // The gem check happens only after the player confirms the dialog, against the gem total
        // at that moment.
        if (Singleton<MainPlayer>.Instance.Gem < pay)
        {
            Singleton<CUIManager>.Instance.ShowNoMoneyDialog(null, MainPlayer.EMoney.eGem);
            return;
        }
        Dictionary<string, string> fields = new Dictionary<string, string>
        {
            { "shop_id", MainShop.ShopID.ToString() },
            { "doupdate", "1" },
            { "refreshtime", MainShop.m_LastUpdateTime.ToString() },
        };
        CUIWebService.RequestWithConnectUI("blackshop/RefreshBlackShop", MiniJSON.Json.Serialize(fields), true, true, result =>
        {
            if (result.IsTimeout || result.IsError)
            {
                return;
            }
            // Each reply key is "shop" plus a shop number, e.g. "shop2" replaces Shopcontent[2],
            // so one refresh can update several shops.
            foreach (KeyValuePair<string, object> shop in result.jsonValue.GetMap())
            {
                Singleton<MainPlayer>.Instance.Shopcontent[int.Parse(shop.Key.Replace("shop", string.Empty))] = shop.Value.ToString();
            }
            // ChangeGem runs only after a reply with no timeout or error; on failure this code
            // changes neither the shop content nor the gems.
            Singleton<MainPlayer>.Instance.ChangeGem(0, (uint)pay);
            Init(MainShop.ShopID);
        });
    }
}
