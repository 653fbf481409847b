/*
 * Builds a gift shop window from the player's LevelGiftRecord. Each gift's real price comes from
 * the app store product list and is cached back into the record, together with a derived original
 * price. Init sorts gifts by the level gift table's Sequence column and sets up the wrap content,
 * whose onInitializeItem calls MakeButtom to fill each block. Update refreshes the countdown
 * labels that MakeButtom registered every 0.1 seconds and marks expired buyable gifts as limited.
 * When a purchase flag is set, Update springs the list back to its start and rebuilds it. If a
 * price is still unknown, a product query starts once, and QueryBack reruns Init on success.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UILimitGift : CUIWindow
{

    /// <summary>
    /// Snapshot of one record for display; m_Price and m_OPrice are already formatted as strings
    /// for the labels.
    /// </summary>
    public class LimitGift
    {
        public int id;
        public string m_name = string.Empty;
        public bool m_isCanBuy;
        public string m_Icon = string.Empty;
        public string m_Price = string.Empty;
        public string m_OPrice = string.Empty;
        public float price;
        public string productID = string.Empty;
    }

    /// <summary>
    /// Paired lists: timeLabelList[i] shows the countdown for the gift whose id is timeLabelInt[i],
    /// so both must be appended together.
    /// </summary>
    private List<UILabel> timeLabelList = new List<UILabel>();
    private List<int> timeLabelInt = new List<int>();
    /// <summary>
    /// Gifts that are not limited and can be bought; this is what the wrap content displays.
    /// </summary>
    private List<LimitGift> m_listGift = new List<LimitGift>();
    /// <summary>
    /// Gifts that are not limited but cannot be bought.
    /// </summary>
    private List<LimitGift> m_listGiftCantBuy = new List<LimitGift>();
    /// <summary>
    /// Holds up to 3 - m_listGift.Count entries taken from m_listGiftCantBuy.
    /// </summary>
    private List<LimitGift> m_listGiftTemp = new List<LimitGift>();

    public UIPanel scrollviewpanel;
    public UIWrapContent WrapContent;
    public UIScrollView scrollview;
    public SpringPanel springpanel;
    /// <summary>
    /// Vector3.zero means the position has not been recorded yet, so it is captured on the first
    /// Init only; Update springs back to it after a purchase.
    /// </summary>
    private Vector3 StartPos = Vector3.zero;

    public GameObject lockObject;
    public UILabel Gem;
    
    /// <summary>
    /// Makes the store query in Init start at most once per window instance.
    /// </summary>
    bool isQuerryed = false;

    public void Init()
    {
        timeLabelList.Clear();
        timeLabelInt.Clear();
        m_listGift.Clear();
        m_listGiftCantBuy.Clear();
        m_listGiftTemp.Clear();
        int count = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord.Count;

        foreach (KeyValuePair<int, LevelGift> pair in Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord)
        {
            LimitGift gift = new LimitGift();

            int id = pair.Value.ID;

            gift.productID = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].GoogleID;
            AppStore.Product product = AppStoreManager.Instance.GetProductByProductID(gift.productID);
            // Caches the store price when the record has none. Example: Price_Real 4.99 with
            // Discount 0.5 gives 9.98, cast to 9, plus 1, so OriginPrice is 10.
            if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Price_Real == 0f)
            {
                if (product != null && product.Price > 0f)
                {

                    Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Price_Real = product.Price;
                    Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].OriginPrice = (int)(Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Price_Real / Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Discount) + 1;

                }
            }
            // Still no price, so the product list is queried, with QueryBack set to rerun Init
            // afterwards.
            if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Price_Real == 0f)
            {
                Debug.Log("can't find product" + pair.Value.ID);
                if (isQuerryed == false)
                {
                    isQuerryed = true;
                    AppStoreManager.Instance.Initialize();
                    AppStoreManager.Instance.QueryProducts();
                    AppStoreManager.Instance.QueryCallback = QueryBack;
                }
            }

            // Looks the product up again in case the query has filled it in by now.
            if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Price_Real == 0)
            {

                product = AppStoreManager.Instance.GetProductByProductID(gift.productID);
                if (product != null && product.Price > 0f)
                {
                    Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Price_Real = product.Price;
                    //只有当Sdk读不到产品的时候才使用配置表里写的钱数
                    Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].OriginPrice = (int)(Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Price_Real / Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Discount) + 1;
                }

            }

            // Gifts with no resolved price are left out of every list.
            if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Price_Real != 0)
            {
                gift.id = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].ID;
                gift.price = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Price_Real;
                gift.m_name = Localization.Get(Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].TitleID.ToString());
                gift.m_Icon = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].InventoryIcon;
                gift.m_Price = gift.price.ToString();
                gift.m_isCanBuy = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].IsCanBuy;
                gift.m_OPrice = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].OriginPrice.ToString();
                int hour = -1;
                int day = -1;
                // Only gifts that are both not limited and buyable reach the displayed list.
                if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].isLimit == false)
                {
                    if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].IsCanBuy == true)
                    {
                        m_listGift.Add(gift);
                    }
                }
            }
        }
        // Same price resolution as the first pass, without starting a query, but this pass
        // collects the gifts that are not limited and cannot be bought.
        foreach (KeyValuePair<int, LevelGift> pair in Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord)
        {
            LimitGift gift = new LimitGift();

            int id = pair.Value.ID;
            gift.productID = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].GoogleID;
            AppStore.Product product = AppStoreManager.Instance.GetProductByProductID(gift.productID);
            if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Price_Real == 0f)
            {
                if (product != null && product.Price > 0f)
                {

                    Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Price_Real = product.Price;
                    Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].OriginPrice = (int)(Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Price_Real / Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Discount) + 1;

                }
            }

            if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Price_Real == 0f)
            {

                product = AppStoreManager.Instance.GetProductByProductID(gift.productID);
                if (product != null && product.Price > 0f)
                {
                    Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Price_Real = product.Price;
                    //只有当Sdk读不到产品的时候才使用配置表里写的钱数
                    Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].OriginPrice = (int)(Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Price_Real / Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Discount) + 1;
                }

            }

            if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Price_Real != 0)
            {
                gift.id = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].ID;
                gift.price = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Price_Real;
                gift.m_name = Localization.Get(Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].TitleID.ToString());
                gift.m_Icon = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].InventoryIcon;
                gift.m_Price = gift.price.ToString();
                gift.m_isCanBuy = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].IsCanBuy;
                gift.m_OPrice = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].OriginPrice.ToString();
                int hour = -1;
                int day = -1;
                if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].isLimit == false)
                {
                    if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].IsCanBuy == false)
                    {
                        m_listGiftCantBuy.Add(gift);
                    }
                }
            }
        }

        // Orders gifts by the Sequence column for their id; a missing value counts as 0.
        Algorithms.SortList.Sort<LimitGift, int>(m_listGift, delegate(LimitGift x) { return CommonData.Instance.mLevelGiftTable.GetValue<int>(x.id, "Sequence", 0); });

        if (StartPos == Vector3.zero)
        {
            StartPos = scrollview.transform.localPosition;
        }

        // With fewer than 3 buyable gifts, the sorted unbuyable list tops up m_listGiftTemp.
        // Example: 1 buyable and 5 unbuyable adds 2.
        if(m_listGift.Count < 3)
        {
            Algorithms.SortList.Sort<LimitGift, int>(m_listGiftCantBuy, delegate(LimitGift x) { return CommonData.Instance.mLevelGiftTable.GetValue<int>(x.id, "Sequence", 0); });

            for (int i = 0; i < 3 - m_listGift.Count; i++)
            { 
                if(m_listGiftCantBuy.Count > i)
                {
                    m_listGiftTemp.Add(m_listGiftCantBuy[i]);
                }
            }
        }
        
        WrapContent.ResetAll();
        WrapContent.minIndex = 0;
        // An empty list gives maxIndex -1, so every index fails the range check in
        // onInitializeItem and every block is hidden.
        WrapContent.maxIndex = m_listGift.Count - 1;
        // Three or fewer gifts fit without scrolling, so the scroll view and wrapping are turned
        // off.
        if (m_listGift.Count <= 3)
        {
            scrollview.enabled = false;
            (WrapContent).enabled = false;
        }
        else
        {
            scrollview.enabled = true;
            (WrapContent).enabled = true;
        }
        // Assigned before WrapContent.Init so the first layout already uses it; blocks outside the
        // index range are hidden.
        WrapContent.onInitializeItem = delegate(GameObject go, int Wrap, int index)
        {
            UIBlock_Gift block = go.transform.Find("UIBlock_Gift").GetComponent<UIBlock_Gift>();
            if(index <= WrapContent.maxIndex && index >= WrapContent.minIndex)
                MakeButtom(index, block);
            else
                block.gameObject.SetActiveSafe(false);
        };
        WrapContent.Init();
    }

    /// <summary>
    /// Fills one recycled block from m_listGift[_index] and returns without changes for an
    /// out-of-range index.
    /// </summary>
    public void MakeButtom(int _index, UIBlock_Gift ui)
    {
        if (_index < 0 || _index >= m_listGift.Count)
        {
            return;
        }
        LimitGift gift = m_listGift[_index];
        ui.gameObject.SetActiveSafe(true);
        ui.m_Lb_Name.text = gift.m_name;
        // Loads the icon texture from Resources by name under Texture/Icon.
        ui.m_Texture.mainTexture = Resources.Load("Texture/Icon/" + gift.m_Icon) as Texture;
        ui.m_Lb_Price.text = "$" + gift.m_Price;
        ui.m_titleLabel.gameObject.SetActiveSafe(true);
        ui.m_originPrice.text = "$" + gift.m_OPrice;
        // The strike line grows 16 per character of the original price text, so "$10" gives 3 × 16
        // = 48.
        int strLength = ui.m_originPrice.text.Length;
        ui.m_redLine.height = strLength * 16;
        NewGuideButton.AddNewGuideButton(ui.gameObject, "Button", "UILimitGift", gift.id.ToString());

        ui.m_Texture.color = Color.white;

        // Blocks are reused by the wrap content, so earlier handlers are cleared; the new closure
        // captures this block's gift.
        ui.m_Button.onClick.Clear();
        ui.m_Button.onClick.Add(new EventDelegate(delegate()
        {
            BuyGift(gift);
        }));
        // An unbuyable gift is locked and greyed, shows its ContentID text instead of the timer,
        // and loses its click handler.
        if (gift.m_isCanBuy == false)
        {
            ui.m_LockObject.SetActiveSafe(true);

            ui.m_Texture.color = new Color(0.4f, 0.4f, 0.4f, 1f);
            ui.m_Label_Time.enabled = false;
            ui.m_Label_Limit.gameObject.SetActiveSafe(true);
            ui.m_Label_Limit.text = Localization.Get(Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[gift.id].ContentID);
            ui.m_titleLabel.gameObject.SetActiveSafe(false);
            ui.m_Button.onClick.Clear();
        }
        else
        {
            ui.m_Label_Time.enabled = true;
            ui.m_LockObject.SetActiveSafe(false);
        }

        // Registers the block's time label for the countdown in Update.
        if(Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord.ContainsKey(gift.id))
        {
            timeLabelList.Add(ui.m_Label_Time);
            timeLabelInt.Add(gift.id);
        }
    }

    /// <summary>
    /// Countdown to the next label refresh; it starts at 0, so the first Update refreshes at once.
    /// </summary>
    float t = 0;
    void Update()
    {

        t -= Time.deltaTime;
        if (t <= 0)
        {
            t = 0.1f;

            for (int i = 0; i < timeLabelList.Count; i++)

            {



                // Remaining time until the record's EndTime, measured against server time.
                TimeSpan span = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[timeLabelInt[i]].EndTime - Singleton<Main>.Instance.ServerTime;

                if (span.TotalSeconds > 0)
                {
                    // From one day up, days are folded into hours: 1 day 3 hours shows 27. {0:00}
                    // pads each field to two digits.
                    if (span.Days >= 1)
                    {
                        int hour = span.Days * 24 + span.Hours;
                        timeLabelList[i].text = Localization.Get("UI164002").Replace("%hour", string.Format("{0:00}", hour)).Replace("%min", string.Format("{0:00}", span.Minutes)).Replace("%sec", string.Format("{0:00}", span.Seconds));
                    }
                    else
                    {
                        timeLabelList[i].text = Localization.Get("UI164002").Replace("%hour", string.Format("{0:00}", span.Hours)).Replace("%min", string.Format("{0:00}", span.Minutes)).Replace("%sec", string.Format("{0:00}", span.Seconds));
                    }
                }
                else
                {
                    // Expired: the expired text is shown, or nothing for unlimited gifts. Buyable
                    // gifts that are not unlimited get isLimit set, so the next Init leaves them
                    // out of the displayed list.
                    timeLabelList[i].text = Localization.Get("UI20835");
                    if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[timeLabelInt[i]].isUnLimit == true)
                    {
                        timeLabelList[i].text = string.Empty;
                    }
                    if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord.ContainsKey(timeLabelInt[i]))
                    {
                        if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[timeLabelInt[i]].IsCanBuy == true && Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[timeLabelInt[i]].isUnLimit == false)
                        {
                            Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[timeLabelInt[i]].isLimit = true;
                        }
                    }
                }
            }
        }
        // The purchase flag is consumed once; the spring panel scrolls back to StartPos, then
        // calls Initialize to rebuild the list.
        if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.isBuying == true)
        {
            Singleton<MainPlayer>.Instance.PlayerLevelGiftData.isBuying = false;
            springpanel.target = StartPos;
            springpanel.onFinished = Initialize;
            springpanel.enabled = true;


        }
    }


    /// <summary>
    /// Stores the gift id in buyIndex, then opens one of two purchase windows, chosen by whether
    /// BigIcon equals "0".
    /// </summary>
    void BuyGift(LimitGift gift)
    {
        Singleton<MainPlayer>.Instance.PlayerLevelGiftData.buyIndex = gift.id;

        if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[gift.id].BigIcon == "0")
        {
            Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UILevelGiftNew", true, true, true);
        }
        else        
        {
            Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UILevelGiftNew2", true, true, true);
        }
    }

    /// <summary>
    /// An empty error string means the query succeeded, so the list is rebuilt with the new prices.
    /// </summary>
    public void QueryBack(string e)
    {
        if (e == string.Empty)
        {
            Init();
        }
        else
        {
            Debug.Log("Query Product Error = " + e);
        }
    }
    /// <summary>
    /// Keeps the scroll panel one depth above the window before building the list.
    /// </summary>
    public override void Initialize()
    {
        scrollviewpanel.depth = Depth + 1;
        Init();
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/UILimitGift";
    }

    /// <summary>
    /// Closes the window and returns true.
    /// </summary>
    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
}
