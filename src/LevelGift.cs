/*
 * Describes one level gift read from the level gift table and buys it through the web service. The
 * constructor copies the row's columns, derives an original price and picks a big icon for the
 * current language; Value holds the player's progress toward AppearValue, with -1 meaning closed.
 * BuyGift posts the purchase and, on success, applies items, gems and charge to MainPlayer before
 * calling the caller's callback.
 */
using System;
using System.Collections.Generic;

public class LevelGift
{
    public string TitleID = string.Empty;
    public string TipID = string.Empty;
    public string ContentID = string.Empty;
    public string InventoryIcon = string.Empty;
    public string GoogleID = string.Empty;
    public string AppleID = string.Empty;
    public string BigIcon = string.Empty;
    public string Big_Icon_CN = string.Empty;
    public string Big_Icon_US = string.Empty;
    public string Big_Icon_JP = string.Empty;
    public string Big_Icon_KR = string.Empty;

    public int ID;
    public int AppearType;
    public int AppearParam;
    public int AppearValue;
    public int RewardID;
    public int Amount;
    public int LimitTime;
    public float Price_Real;
    public bool IsCanBuy;

    public int Value;
    public int ServerAmount;
    public bool isBought = false;
    public bool isLimit = false;
    public bool isNeedShow = false;
    /// <summary>
    /// Holds the construction time until something overwrites it.
    /// </summary>
    public DateTime EndTime = DateTime.UtcNow;
    public float Discount;
    public int OriginPrice;
    public int VIPAdd;
    public bool isUnLimit = false;
    /// <summary>
    /// Forces construction through the id constructor so callers always get values read from the
    /// table.
    /// </summary>
    private LevelGift() { }

    public LevelGift(int id, int value = 0)
    {
        ID = id;
        Value = value;

        AppearType = CommonData.Instance.mLevelGiftTable.GetValue<int>(ID, "AppearType", 0);
        AppearParam = CommonData.Instance.mLevelGiftTable.GetValue<int>(ID, "AppearParam", 0);
        AppearValue = CommonData.Instance.mLevelGiftTable.GetValue<int>(ID, "AppearValue", 0);
        RewardID = CommonData.Instance.mLevelGiftTable.GetValue<int>(ID, "RewardID", 0);
        Amount = CommonData.Instance.mLevelGiftTable.GetValue<int>(ID, "Amount", 0);
        LimitTime = CommonData.Instance.mLevelGiftTable.GetValue<int>(ID, "LimitTime", 0);
        TitleID = CommonData.Instance.mLevelGiftTable.GetValue<string>(ID, "TitleID", null);
        ContentID = CommonData.Instance.mLevelGiftTable.GetValue<string>(ID, "ContentID", null);
        InventoryIcon = CommonData.Instance.mLevelGiftTable.GetValue<string>(ID, "InventoryIcon", null);
        GoogleID = CommonData.Instance.mLevelGiftTable.GetValue<string>(ID, "GoogleID", null);
        AppleID = CommonData.Instance.mLevelGiftTable.GetValue<string>(ID, "AppleID", null);
        BigIcon = CommonData.Instance.mLevelGiftTable.GetValue<string>(ID, "Big_Icon", null);
        Big_Icon_CN = CommonData.Instance.mLevelGiftTable.GetValue<string>(ID, "Big_Icon_CN", null);
        Big_Icon_US = CommonData.Instance.mLevelGiftTable.GetValue<string>(ID, "Big_Icon_US", null);
        Big_Icon_JP = CommonData.Instance.mLevelGiftTable.GetValue<string>(ID, "Big_Icon_JP", null);
        Big_Icon_KR = CommonData.Instance.mLevelGiftTable.GetValue<string>(ID, "Big_Icon_KR", null);
        TipID = CommonData.Instance.mLevelGiftTable.GetValue<string>(ID, "TipID", null);
        VIPAdd = CommonData.Instance.mLevelGiftTable.GetValue<int>(ID, "AddVip", 0);
        Discount = CommonData.Instance.mLevelGiftTable.GetValue<float>(ID, "Discount", 0);
        Price_Real = CommonData.Instance.mLevelGiftTable.GetValue<float>(ID, "Price_Real", 0);
        // Example: Price_Real 4.99 and Discount 0.5 give 9.98, truncated to 9, plus 10, so 19.
        OriginPrice = (int)(Price_Real / Discount) + 10;

        // Each check compares the exact language string; "ja" selects Big_Icon_JP, and any
        // unlisted language keeps the Big_Icon column.
        if (Localization.language == "zh-CN")
        {
            BigIcon = Big_Icon_CN;
        }
        if (Localization.language == "en-US")
        {
            BigIcon = Big_Icon_US;
        }
        if (Localization.language == "ko-KR")
        {
            BigIcon = Big_Icon_KR;
        }
        if (Localization.language == "ja")
        {
            BigIcon = Big_Icon_JP;
        }
        // A negative LimitTime marks the gift as having no time limit.
        if (LimitTime < 0)
        {
            isUnLimit = true;
        }
    }

    public bool isFull()
    {
        // Example: with AppearValue 30, a Value of 30 or more counts as full.
        return Value >= AppearValue;
    }

    public bool isClose()
    {
        return Value == -1;
    }

    /// <summary>
    /// Index is sent as a string and, on success, also used as the table key and the
    /// LevelGiftRecord index.
    /// </summary>
    public void BuyGift(Action OnFinish, int Index)
    {
        var param = new Dictionary<string, object>();
        param.Add("index", Index.ToString());
        CUIWebService.RequestWithConnectUI("player/buy_player_level_gift", MiniJSON.Json.Serialize(param), true, true, delegate (WebService.CWebServiceResult result)
        {
            // On a positive errorcode the server message is shown and OnFinish is not called.
            if (result.jsonValue.Get<int>("errorcode") > 0)
            {
                Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"), null);
                return;
            }

            var itemList = result.jsonValue.GetMap();
            if (itemList.ContainsKey("ItemDic"))
            {
                // The bought item list is replaced, not merged; each ItemDic value is converted to
                // int.
                Singleton<MainPlayer>.Instance.PlayerLevelGiftData.buyItemList.Clear();
                foreach (var pair in itemList["ItemDic"] as Dictionary<string, object>)
                {
                    Singleton<MainPlayer>.Instance.PlayerLevelGiftData.buyItemList.Add(new Item(pair.Key, Convert.ToInt32(pair.Value)));
                }
            }

            int nAddVip = CommonData.Instance.mLevelGiftTable.GetValue<int>(Index, "AddVip", 0);
            int addGem = CommonData.Instance.mLevelGiftTable.GetValue<int>(Index, "AddGem", 0);
            // AddGem is read as int and cast to uint before it is added.
            Singleton<MainPlayer>.Instance.Gem += (uint)addGem;

            Singleton<MainPlayer>.Instance.ChargeMoney += nAddVip;

            // Both flags are set before OnFinish runs, so the callback sees the gift already
            // marked.
            Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[Index].isLimit = true;
            Singleton<MainPlayer>.Instance.PlayerLevelGiftData.isBuying = true;

            if (OnFinish != null)
            {
                OnFinish();
            }

        });
    }
}
