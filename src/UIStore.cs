using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Gem store window; ShowVIP switches it to its VIP page.
/// </summary>
public class UIStore : CUIWindow
{
    public UIGrid m_Grid;
    public UILabel m_VIPPage;
    public UILabel Lb_VIP;
    public UILabel Lb_Charge;
    public UIButton Btn_VIP;
    public UIButton Btn_Store;

    public override string GetPath()
    {
        return "UILocal/Prefabs/Store/UIStore";
    }

    public override void Initialize()
    {
        Btn_VIP.onClick.Clear();
        Btn_VIP.onClick.Add(new EventDelegate(ShowVIP));
        Btn_Store.onClick.Clear();
        Btn_Store.onClick.Add(new EventDelegate(ShowStore));

        // The goods are the store rows that the platform's product list holds (open, of this
        // platform, their version enabled), two a StoreGridCtrl row.
        List<AppStore.Product> products = CommonData.Instance.GetIAPProductList(Singleton<Main>.Instance.BuildPlatform);
        List<Store> stores = new List<Store>();
        foreach (int id in CommonData.Instance.mStoreTable.GetIDList())
        {
            Store store = new Store(id);
            if (products.Exists(x => x.ID == store.m_ProductID))
            {
                stores.Add(store);
            }
        }
        for (int i = 0; i < stores.Count; i += 2)
        {
            GameObject go = NGUITools.AddChild(m_Grid.gameObject, Resources.Load("UILocal/Prefabs/Store/StoreGridCtrl") as GameObject);
            StoreGridCtrl row = go.GetComponent<StoreGridCtrl>();
            SetBlock(row.Item0, row.button0, stores[i]);
            if (i + 1 < stores.Count)
            {
                SetBlock(row.Item1, row.button1, stores[i + 1]);
            }
            else
            {
                row.Item1.gameObject.SetActiveSafe(false);
                row.button1.gameObject.SetActiveSafe(false);
            }
        }
        m_Grid.Reposition();

        SetVIP();
        Singleton<MainPlayer>.Instance.fnUpdateUI += SetVIP;
        onDestroy.Add(() =>
        {
            Singleton<MainPlayer>.Instance.fnUpdateUI -= SetVIP;
        });
        ShowStore();
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    public void ShowVIP()
    {
        // The next level's services that differ from level 0's, in UIVIPPost's words.
        MainPlayer player = Singleton<MainPlayer>.Instance;
        int level = player.IsMaxVIP ? player.MaxVIPLevel : player.VIP + 1;
        System.Text.StringBuilder text = new System.Text.StringBuilder(Localization.Get("UI60007").Replace("%int", level.ToString()));
        foreach (string label in CommonData.Instance.mVIPTable.GetLabelList())
        {
            int value = CommonData.Instance.mVIPTable.GetValue<int>(level, label);
            if (label != "Charge" && value > 0 && value != CommonData.Instance.mVIPTable.GetValue<int>(0, label))
            {
                text.Append("\n" + Localization.Get("VIP" + label + "_post").Replace("%value", value.ToString()));
            }
        }
        m_VIPPage.text = text.ToString();
        m_Grid.gameObject.SetActiveSafe(false);
        m_VIPPage.gameObject.SetActiveSafe(true);
    }

    void ShowStore()
    {
        m_VIPPage.gameObject.SetActiveSafe(false);
        m_Grid.gameObject.SetActiveSafe(true);
    }

    void SetBlock(UIBlock_Store block, UIButton button, Store store)
    {
        block.SetItem(store);
        button.onClick.Clear();
        button.onClick.Add(new EventDelegate(() => Buy(store)));
    }

    /// <summary>
    /// The player's VIP level, and what is still to charge for the next one (UIVIPPost's words).
    /// </summary>
    void SetVIP()
    {
        MainPlayer player = Singleton<MainPlayer>.Instance;
        Lb_VIP.text = Localization.Get("UI60007").Replace("%int", player.VIP.ToString());
        if (player.IsMaxVIP)
        {
            Lb_Charge.text = string.Empty;
            return;
        }
        int need = CommonData.Instance.mVIPTable.GetValue<int>(player.VIP + 1, "Charge") - player.ChargeMoney;
        Lb_Charge.text = Localization.Get("VIPCharge_post").Replace("%value", need > 0 ? need.ToString() : "0");
    }

    /// <summary>
    /// The highest VIP level whose Charge the charged total reaches.
    /// </summary>
    public static int VIPLevelByCharge(int chargeMoney)
    {
        int vip = 0;
        foreach (int level in CommonData.Instance.mVIPTable.GetIDList())
        {
            if (level > vip && CommonData.Instance.mVIPTable.GetValue<int>(level, "Charge") <= chargeMoney)
            {
                vip = level;
            }
        }
        return vip;
    }

    /// <summary>
    /// Buys the product through the platform's store (AppStoreManager), as UILevelGift does; the
    /// store's receipt is verified by the server before anything is granted.
    /// </summary>
    void Buy(Store store)
    {
        Singleton<CUIManager>.Instance.UIConnect("Store_BuyIAP", 0.0f, null);
        AppStoreManager.Instance.PurchaseCallback = (mapParam, e) =>
        {
            Singleton<CUIManager>.Instance.CloseConnect("Store_BuyIAP");
            if (e != string.Empty)
            {
                Debug.Log("Purchase Product Error = " + e);
                Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI60010"), null);
                return;
            }
            CUIWebService.RequestWithConnectUI("store/verify", MiniJSON.Json.Serialize(mapParam), true, true, result =>
            {
                if (!result.jsonValue.Get<bool>("success"))
                {
                    Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI60010"), null);
                    return;
                }
                // The first purchase of a product adds its first-purchase bonus; the gems bought
                // count toward the VIP charge.
                MainPlayer player = Singleton<MainPlayer>.Instance;
                int gem = store.Amount;
                if (!player.Storecontent.Contains(store.m_ProductID))
                {
                    gem += store.Amount_Fitst;
                    player.Storecontent.Add(store.m_ProductID);
                }
                player.ChargeMoney += store.Amount;
                player.VIP = VIPLevelByCharge(player.ChargeMoney);
                player.ChangeGem((uint)gem, 0);
            });
        };
        AppStoreManager.Instance.PurchaseItem(store.m_ProductID);
    }
}
