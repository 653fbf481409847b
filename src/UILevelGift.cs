/*
 * Shows one level-gift offer (price, a derived original price, reward slots or a banner, and a
 * countdown) and runs its in-app purchase, keeping purchase receipts in PlayerPrefs slots 1 to 9
 * until the server verifies them. Initialize first resends any pending, unexpired receipts through
 * PurchaseBack, then fills the window from the record at PlayerLevelGiftData.buyIndex and wires
 * the buy button to PurchaseAppStoreItem. The store result reaches _PurchaseBack, which stores the
 * receipt in a slot before PurchaseBack posts it to store/verify. The verify callback clears that
 * slot and grants the rewards. Update redraws the countdown for the same id every tenth of a
 * second.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UILevelGift : CUIWindow
{
    //***UI
    public ItemSlot[] slot;
    public UITexture rewardItemBG;
    public UIButton btn_buy;
    public UILabel buyTimer;
    public UIGrid itemSlotGrid;
    public UILabel price;
    public UILabel Oprice;
    public UITexture bigPicture;
    public UILabel titleText;
    public UILabel packtext;
    /// <summary>
    /// The record captured at Initialize; the buy handler's callback calls BuyGift on it.
    /// </summary>
    LevelGift gift;
    public UISprite redLine;
    public UILabel lb_vipAdd;
    public UIScrollView sv; 
   
    /// <summary>
    /// True when the record's BigIcon is "0": the window shows a reward-slot grid instead of a
    /// banner.
    /// </summary>
    bool isUILevelGift;
    /// <summary>
    /// Key into LevelGiftRecord, read from buyIndex in Initialize and used by Update, so Initialize
    /// must run before the countdown shows a record.
    /// </summary>
    int id;
    /// <summary>
    /// Seconds left until Update next redraws the countdown.
    /// </summary>
    float timer;
   
    public override void Initialize()
    {
        // Counts slots that are empty or expired; it stays 0 only when all nine slots hold a
        // pending receipt.
        int num = 0;      
        for (int i = 1; i < 10; i++)
        {
            if (!isIapDataNull(i))
            {
                string data = GetIAPData(i);
                // An empty error string makes PurchaseBack treat the stored receipt as a
                // successful purchase and send it for verification again.
                PurchaseBack(data, string.Empty);
            }
            else
            {
                num++;
            }
        }

        // With every slot occupied, a localized message is shown, and its button closes the window
        // through OnUndo.
        if(num == 0)
        {
            Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("UI20698"), string.Empty, Localization.Get("UI180005"), new EventDelegate(delegate
                {
                    OnUndo();
                }));
        }
        // Puts the scroll view's panel one depth above the window so the reward grid draws over
        // it.
        sv.GetComponent<UIPanel>().depth = Depth + 1;
        id = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.buyIndex;
        AppStore.Product _Product = AppStoreManager.Instance.GetProductByProductID(Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].GoogleID);
        if (_Product == null || _Product.Price == 0.0f)
        {
           _Product  = AppStoreManager.Instance.GetProductByProductID(Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].GoogleID);
        }
        // Prices are overwritten only when the store returns the product with a nonzero price.
        // OriginPrice is Price_Real divided by Discount, truncated, plus one: 4.99 with a
        // fractional Discount of 0.5 gives 9.98, then 9, then 10.
        if (_Product != null && _Product.Price != 0.0f)
        {
            Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Price_Real = _Product.Price;
            Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].OriginPrice = (int)(Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Price_Real / Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Discount)+1;
        }
            else
            {
                // Without a product the record keeps its existing prices, and the buy button later
                // starts no purchase.
                Debug.Log("can't find product");
            }

        if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].BigIcon == "0")
        {
            isUILevelGift = true;
        }
        else
        {
            isUILevelGift = false;         
        }

        string InventoryIcon = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].InventoryIcon;
    
        price.text = "$" + Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].Price_Real.ToString();
      
        Oprice.text = "$" + Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].OriginPrice.ToString();
     
        titleText.text = Localization.Get(Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].TitleID);
        lb_vipAdd.text = Localization.Get("UI60009").Replace("%int", Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].VIPAdd.ToString());

        // The red line's height grows by 16 per character of the original-price text: "$10" has 3
        // characters, so the height is 48.
        int len = Oprice.text.Length;
            
        redLine.height = len * 16;
      
        List<Item> itemList = new List<Item>();        
        // The reward list comes from the record's RewardID. Only the grid layout uses it.
        itemList = CommonData.Instance.GetRewardList(Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].RewardID);
        
        if (isUILevelGift)
        {
            packtext.text = Localization.Get(Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].TipID);
            rewardItemBG.mainTexture = Resources.Load("Texture/Icon/" + InventoryIcon) as Texture;
            var itemUI = Resources.Load("UILocal/Prefabs/ItemSlot");
            // Creates one ItemSlot prefab per reward under the grid and shows each at
            // three-quarter scale.
            for (int i = 0; i < itemList.Count; i++)
            {
                ItemSlot slot = NGUITools.AddChild(itemSlotGrid.gameObject, itemUI as GameObject).GetComponent<ItemSlot>();
                slot.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
                slot.SetItem(itemList[i], true, ItemSlotType.None);
            }

            // Scrolling is switched off for eight or fewer rewards. The null check keeps a missing
            // scroll view from throwing here, although the depth step above already dereferences
            // sv.
            if (itemList.Count <= 8 && sv != null)
                sv.enabled = false;
                
        }
        else
        {
            //畫面Banner
            string bigIcon = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].BigIcon;
            // The banner texture is loaded from Texture/Banner by the BigIcon name.
            bigPicture.mainTexture = Resources.Load("Texture/Banner/" + bigIcon) as Texture;           
                    
        }
        // Removing old handlers before adding the new one means a repeated Initialize does not
        // start several purchases per click.
        btn_buy.onClick.Clear();
        btn_buy.isEnabled = true;

        gift = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id];

        btn_buy.onClick.Add(new EventDelegate(() =>
        {
            Debug.Log("Buying");
            System.Action<bool,System.Action> callback = (bool check_price, System.Action onFinished) =>
            {
                if (check_price)
                {
                     
                }

                if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
                {
                    Singleton<MainPlayer>.Instance.fnUpdateUI();
                }

                gift.BuyGift(() =>
                {
                    Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty, string.Empty, Singleton<MainPlayer>.Instance.PlayerLevelGiftData.buyItemList, true,() =>
                    {
                        OnUndo();
                    });
                    
                    if (onFinished != null)
                    {
                        onFinished();
                    }
                }, id);

                if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
                {
                    Singleton<MainPlayer>.Instance.fnUpdateUI();
                }
            };

            // _Product is the one captured above, so a purchase starts only if the store knew the
            // product when the window opened.
            if (_Product != null)
                PurchaseAppStoreItem(Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].GoogleID);                
        }));

        Debug.Log("[AF] af_initiated_checkout!");
        Dictionary<string, object> dic2 = new Dictionary<string, object>();
        // An af_initiated_checkout event with an empty payload is sent each time the window
        // initializes.
        GALVOTIXPlugin.Instance.AfTrackEvent("af_initiated_checkout", MiniJSON.Json.Serialize(dic2));

    }

    void Update()
    {
        // Counts down real frame time; the redraw below then resets it to 0.1, so the label
        // refreshes at most ten times a second.
        timer -= Time.deltaTime;
        if (timer <= 0)
        {
            if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord.ContainsKey(id))
            {

                // Remaining time is measured against server time, not the device clock.
                TimeSpan timeNow = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].EndTime - Singleton<Main>.Instance.ServerTime;
                if (timeNow.TotalSeconds > 0)
                {
                    if (timeNow.Days >= 1)
                    {
                        // Whole days are folded into hours so the label never shows days: 1 day 3
                        // hours gives 27, padded with the minutes and seconds to two digits.
                        int hour = (timeNow.Days * 24) + timeNow.Hours;
                        buyTimer.text = Localization.Get("UI164002")
                                    .Replace("%hour", string.Format("{0:00}", hour))
                                    .Replace("%min", string.Format("{0:00}", timeNow.Minutes))
                                    .Replace("%sec", string.Format("{0:00}", timeNow.Seconds));
                    }
                    else
                    {
                        // Under a day the hours, minutes and seconds are inserted unpadded, and
                        // that text is then placed into a second localized template.
                        string SH = Localization.Get("UI20826")
                                                   .Replace("%hour", Convert.ToString(timeNow.Hours))
                                                   .Replace("%min", Convert.ToString(timeNow.Minutes))
                                                   .Replace("%sec", Convert.ToString(timeNow.Seconds));
                        buyTimer.text = Localization.Get("UI160016")
                                   .Replace("%num", SH);
                    }

                }
                else
                {
                    // Once the end time has passed, an expired text is shown, unless the record is
                    // unlimited; then the label is cleared.
                    buyTimer.text = Localization.Get("UI20835");
                    if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[id].isUnLimit)
                    {
                        buyTimer.text = string.Empty;
                    }
                }

            }
            else
            {
                // A missing record logs an error on every redraw, so about ten times a second.
                Debug.LogError("no key");
            }

            timer = 0.1f;
        }
    }

    public void PurchaseAppStoreItem(string m_ProductID)
    {
	    // Shows a blocking connect indicator named Levelgift_BuyIAP, which _PurchaseBack closes on
	    // both success and error.
	    Singleton<CUIManager>.Instance.UIConnect("Levelgift_BuyIAP", 0.0f, null);
        // The callback is set before PurchaseItem so the result of this purchase is routed to
        // _PurchaseBack.
        AppStoreManager.Instance.PurchaseCallback = new AppStoreCallBack.PurchaseHanlder(_PurchaseBack);
        AppStoreManager.Instance.PurchaseItem(m_ProductID);
       
    }

    public override string GetPath()
    {

        return "UILocal/Prefabs/UILevelGift";
    }

    public override bool OnUndo()
    {
        // Marks the window for removal and clears the store-open flag before closing.
        RemoveOnClose = true;
		Singleton<MainPlayer>.Instance.PlayerLevelGiftData.isOpenLevelGiftStore = false;
        OnClose();
        return true;
    }

    public void _PurchaseBack(Dictionary<string, string> mapParam, string e)
    {
        // An empty error string means the store reported success.
        if( e == string.Empty)
        {
            // The receipt is stored before verification so it can be resent by Initialize if
            // verification never completes. PurchaseBack gets the same serialized text, so
            // GetIAPNumber can later find the slot by exact string match. When no slot is free,
            // nothing is stored.
            SeveIapData(MiniJSON.Json.Serialize(mapParam).ToString());
            PurchaseBack(MiniJSON.Json.Serialize(mapParam),e);
            Singleton<CUIManager>.Instance.CloseConnect("Levelgift_BuyIAP");
        }
        else
        {
            Debug.Log("Purchase Product Error = " + e);
             Singleton<CUIManager>.Instance.CloseConnect("Levelgift_BuyIAP");
        }
    }

    /// <summary>
    /// Handles both new purchases and receipts replayed from Initialize. Any non-empty error string
    /// only logs.
    /// </summary>
    public void PurchaseBack (string mapParam,string e)
    {

		if (e == string.Empty)
        {
            Debug.Log("[AF] af_spent_credits!");
            Dictionary<string, object> dic = new Dictionary<string, object>();
            // Logs an af_spent_credits event with an empty payload before verification.
            GALVOTIXPlugin.Instance.AfTrackEvent("af_spent_credits", MiniJSON.Json.Serialize(dic));
				
            					CUIWebService.RequestWithConnectUI("store/verify", mapParam, true, true, result =>
            					{
            					    // The stored receipt is cleared as soon as the server answers,
            					    // whether or not it reports success.
            					    ClearIAPData(GetIAPNumber(mapParam));
            					    bool bSuccess = result.jsonValue.Get<bool>("success");
            					    string sProductID = result.jsonValue.Get<string>("productID");

            					    // itemID stays 0 when the response has no itemid field, and
            					    // the LevelGiftRecord and table lookups below then use 0.
            					    int itemID = 0;
            					    if (result.jsonValue.Contains("itemid"))
            					    {
            					        itemID = result.jsonValue.Get<int>("itemid");
            					    }
            
            					    if (bSuccess)
            					    {
            					        AppStore.Product _product = AppStoreManager.Instance.GetProductByProductID(sProductID);

            					        Debug.Log("[AF] af_purchase!  " + _product.ID + ":" + _product.PaymentType.ToString() + ":" + _product.Price + ":" + _product.PriceString);
            					        Dictionary<string, object> purchaseDic = new Dictionary<string, object>();
            					        purchaseDic["af_content_id"] = _product.ID;
            					        purchaseDic["af_content_type"] = _product.PaymentType.ToString();
            					        purchaseDic["af_revenue"] = _product.Price.ToString();
            					        purchaseDic["af_currency"] = _product.PriceType;

            					        GALVOTIXPlugin.Instance.AfTrackEvent("af_purchase", MiniJSON.Json.Serialize(purchaseDic));

            					        // rewardList arrives as a JSON string holding a map from
            					        // item key to count, and each count is parsed as an int to
            					        // build an Item.
            					        string rewardList = result.jsonValue.Get<string>("rewardList");
            					        CJsonValue rewardListCJsonValue = CJsonValue.Parse(rewardList);
            					        var rewardListDic = rewardListCJsonValue.GetMap();
            					        List<Item> items = new List<Item>();
            
            
            					        foreach (KeyValuePair<string, object> item in rewardListDic)
            					        {
            					            Item temp = new Item(item.Key, int.Parse(item.Value.ToString()));
            					            items.Add(temp);
            					        }

            					        // The gem and VIP amounts come from the local level-gift
            					        // table row for itemID, not from the server response.
            					        int vip = CommonData.Instance.mLevelGiftTable.GetValue<int>(itemID, "AddVip");
            					        int gem = CommonData.Instance.mLevelGiftTable.GetValue<int>(itemID, "AddGem");
            					        Singleton<MainPlayer>.Instance.Gem += (uint)gem;
            					        Singleton<MainPlayer>.Instance.ChargeMoney += vip;

            					        // Marks the gift as bought, and a PlayerPrefs flag keyed
            					        // by player and item ID records the purchase across
            					        // sessions.
            					        Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[itemID].isLimit = true;
            					        Singleton<MainPlayer>.Instance.PlayerLevelGiftData.isBuying = true;
            					        PlayerPrefs.SetString("ShowLevelGift" + Singleton<Main>.Instance.PlayerUniqueLabel + itemID.ToString(),"1");
            					        PlayerPrefs.Save();

            					        // The reward dialog closes this window when dismissed.
            					        Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty, Localization.Get("UI3010"), items, true, OnClose);
            					        
            					        if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
            					        {
            					            Singleton<MainPlayer>.Instance.fnUpdateUI();
            					        }
            					    }
            					    else
            					    {						       
            					        Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty, "Error bSuccess False", null);
            					    }

            					    // The purchase count for the product ID is raised even when
            					    // verification reports failure.
            					    if (Singleton<MainPlayer>.Instance.Storehistory.ContainsKey(sProductID))
            					    {
            					        Singleton<MainPlayer>.Instance.Storehistory[sProductID] += 1;
            					    }
            					    else
            					    {
            					        Singleton<MainPlayer>.Instance.Storehistory.Add(sProductID, 1);
            					    }

            					});

            }
            else
            {
                Debug.Log("Purchase Product Error = " + e);
        }
    }
	/// <summary>
    /// 伺服器驗證時可能會斷線等問題,故需要存暫時存起來
    /// 方便讀取後,能補回沒有驗證的儲存值
    /// </summary>
    /// <param name="_Data"></param>
    /// <returns></returns>

    public int SeveIapData(string _Data)
    {
        // Slots are tried from 1 upward. An expired slot counts as free and is overwritten, and 0
        // is returned when all nine are in use.
        for ( int i = 1 ; i < 10;i++)
        {
            if ( isIapDataNull(i))
            {
                _SaveIAPData(i,_Data);
                return i;
            }
        }
        return 0;       
    }
    
    /// <summary>
    /// 該欄位是否為空
    /// </summary>
    /// <param name="_number"></param>
    /// <returns></returns>
    public bool isIapDataNull( int _number)
    {        
        string s = PlayerPrefs.GetString(Singleton<Main>.Instance.PlayerUniqueLabel + "GiftIAP" + _number.ToString(), string.Empty);

        //不等於空值就代表是存有物件
       
        if(s == string.Empty)
        {
            return true;//是空值返回true
        }

        //超過下保留日數,則回傳true
        int day = PlayerPrefs.GetInt(Singleton<Main>.Instance.PlayerUniqueLabel + "GiftIAP" + _number.ToString() + "_day",0);
        int now = Singleton<Main>.Instance.ServerTime.Day;
        if (day == 0 || Math.Abs(now - day) > 3)
        {
            return true;
        }      
        return false;  

    }
    /// <summary>
    /// 取索引值
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public int GetIAPNumber( string data)
    {
        for (int i = 1; i < 10; i++)
        {
            // Matching is exact string equality, so only the text given to _SaveIAPData is found.
            // The result is 0 when no slot matches.
            if( data == PlayerPrefs.GetString(Singleton<Main>.Instance.PlayerUniqueLabel + "GiftIAP" + i.ToString()))
            {
                return i;
            }
        }
        return 0;
    }
    /// <summary>
    /// 清除資料
    /// </summary>
    /// <param name="_number"></param>
    private void ClearIAPData(int _number)
    {      
        // Removes both the receipt and its day so the slot reads as empty afterwards.
        PlayerPrefs.DeleteKey(Singleton<Main>.Instance.PlayerUniqueLabel + "GiftIAP" + _number.ToString());
        PlayerPrefs.DeleteKey(Singleton<Main>.Instance.PlayerUniqueLabel + "GiftIAP" + _number.ToString() + "_day");
        PlayerPrefs.Save();
    }
    /// <summary>
    /// 儲存購買資料
    /// </summary>
    /// <param name="number"></param>
    /// <param name="data"></param>
    private void _SaveIAPData(int number,string data)
    {      
        PlayerPrefs.SetString(Singleton<Main>.Instance.PlayerUniqueLabel + "GiftIAP" + number.ToString() , data);
        // Saves the server's day of the month, which isIapDataNull compares to decide expiry.
        PlayerPrefs.SetInt(Singleton<Main>.Instance.PlayerUniqueLabel + "GiftIAP" + number.ToString() + "_day", Singleton<Main>.Instance.ServerTime.Day);
        PlayerPrefs.Save();
    }

    public string GetIAPData(int _number)
    {
        // Returns an empty string for an unused slot.
        string s = PlayerPrefs.GetString(Singleton<Main>.Instance.PlayerUniqueLabel + "GiftIAP" + _number.ToString(), string.Empty);
        
        return s;
    }
}
