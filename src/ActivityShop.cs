/*
 * Models event-shop offers parsed from server JSON and tracks how many of each offer the player
 * has bought. CheckShopID must fill m_ActivityShopList before GetActivityShop runs.
 * GetActivityShop requests only the shops not yet loaded, then replaces the names, offers and
 * purchase records with whichever sections the response contains. The purchases left on an offer
 * are its BuyCount minus the recorded count, and that number drives both the sold-out test and the
 * hint test. BuyActivityShop, on a successful response, deducts the price locally, records one
 * purchase, refreshes the hint UI and shows the item as a reward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

/// <summary>
/// One offer row, built from a single JSON object in the "shop" section of the server response.
/// </summary>
public class ActivityShopData
{
    public int m_iShopID;

    public int m_iIndex;

    public Item m_Item;

    /// <summary>
    /// Maps a currency or item id to the total amount owed for one purchase.
    /// </summary>
    public Dictionary<string, int> m_Price = new Dictionary<string, int>();

    /// <summary>
    /// Maximum number of purchases allowed, left at 1 when the row has no BuyCount.
    /// </summary>
    public int m_iBuyCount = 1;
    public ActivityShopData(Dictionary<string, object> dict)
    {
        if (dict.ContainsKey("ShopID"))
        {
            m_iShopID = Convert.ToInt32(dict["ShopID"]);
        }
        if (dict.ContainsKey("Index"))
        {
            m_iIndex = Convert.ToInt32(dict["Index"]);
        }
        // The item is created only when both keys exist, so m_Item can stay null.
        if (dict.ContainsKey("ItemID") && dict.ContainsKey("Amount"))
        {
            m_Item = new Item(Convert.ToString(dict["ItemID"]), Convert.ToInt32(dict["Amount"]));
        }
        if (dict.ContainsKey("BuyCount"))
        {
            m_iBuyCount = Convert.ToInt32(dict["BuyCount"]);
        }
        // Reads Money1/Price1, then Money2/Price2 and so on, stopping at the first number missing
        // either key, so a gap ends the scan. For example, Money1="gold", Price1=10,
        // Money2="gold", Price2=5 gives m_Price["gold"]=15.
        for (int i = 1; dict.ContainsKey("Money"+i.ToString()) && dict.ContainsKey("Price"+i.ToString()); i++)
        {
            string key = Convert.ToString(dict["Money"+i.ToString()]);
            int num = Convert.ToInt32(dict["Price"+i.ToString()]);
            // An empty id or "0" marks an unused slot, and its price is dropped.
            if (!string.IsNullOrEmpty(key) && key != "0")
            {
                if (m_Price.ContainsKey(key))
                {
                    m_Price[key] += num;
                }
                else
                {
                    m_Price.Add(key, num);
                }
            }
        }
    }

    /// <summary>
    /// True only when the player holds at least the required amount of every price entry; an offer
    /// with an empty price map is always affordable.
    /// </summary>
    public bool IsItemEnough()
    {
        Dictionary<string, int>.Enumerator enumerator = m_Price.GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (Singleton<MainPlayer>.Instance.GetItemAmountByID(enumerator.Current.Key) < enumerator.Current.Value)
            {
                return false;
            }
        }
        return true;
    }
}
public class ActivityShop
{
    /// <summary>
    /// Activities of the shop type; each one's m_iParam is used as a shop id.
    /// </summary>
    public List<Activity> m_ActivityShopList;

    private Dictionary<int, string> m_ShopName = new Dictionary<int, string>();

    public Dictionary<int, List<ActivityShopData>> m_ShopData = new Dictionary<int, List<ActivityShopData>>();

    /// <summary>
    /// Purchase counts, keyed by shop id and then by offer index.
    /// </summary>
    private Dictionary<int, Dictionary<int, int>> m_ShopRecord = new Dictionary<int, Dictionary<int, int>>();
    public void CheckShopID()
    {
        m_ActivityShopList = Singleton<Main>.Instance.ActivityManager.GetActivityList((int)ActivityType.eShop, 0, 0);
    }

    /// <summary>
    /// True if any loaded shop has an offer that can be bought right now.
    /// </summary>
    public bool IsActivityShopHint()
    {
        using (Dictionary<int, List<ActivityShopData>>.Enumerator enumerator = m_ShopData.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                if (IsActivityShopHint(enumerator.Current.Key))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// An offer counts when it still has purchases left and the player can pay for it.
    /// </summary>
    public bool IsActivityShopHint(int shopID)
    {
        if (m_ShopData.ContainsKey(shopID))
        {
            for (int i = 0, count = m_ShopData[shopID].Count; i < count; i++)
            {
                if (!IsBuyed(shopID, m_ShopData[shopID][i].m_iIndex))
                {
                    if (m_ShopData[shopID][i].IsItemEnough())
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public ActivityShopData GetActivityShopData(int shopID, int index)
    {
        if (m_ShopData.ContainsKey(shopID))
        {
            using (List<ActivityShopData>.Enumerator enumerator = m_ShopData[shopID].GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    ActivityShopData current = enumerator.Current;
                    if (current.m_iIndex == index)
                    {
                        return current;
                    }
                }
            }
        }
        return null;
    }

    public string GetShopName(int shopID)
    {
        if (m_ShopName.ContainsKey(shopID))
        {
            return m_ShopName[shopID];
        }
        // Falls back to the numeric id as text when the server sent no name.
        return shopID.ToString();
    }

    /// <summary>
    /// Remaining purchases are BuyCount (1 if the offer isn't loaded) minus the recorded count. For
    /// example, BuyCount 3 with 2 recorded gives 1.
    /// </summary>
    public int GetShopItemAmount(int shopID, int index)
    {
        int num = 1;
        ActivityShopData activityShopData = GetActivityShopData(shopID, index);
        if (activityShopData != null)
        {
            num = activityShopData.m_iBuyCount;
        }
        if (m_ShopRecord.ContainsKey(shopID) && m_ShopRecord[shopID].ContainsKey(index))
        {
            return num - m_ShopRecord[shopID][index];
        }
        return num;
    }


    /// <summary>
    /// Sold out only at exactly zero; a negative remainder, where the record exceeds BuyCount, is
    /// not treated as bought.
    /// </summary>
    public bool IsBuyed(int shopID, int index)
    {
        return GetShopItemAmount(shopID, index) == 0;
    }

    /// <summary>
    /// Adds to any existing count, creating the per-shop table on first use.
    /// </summary>
    private void AddRecord(int shopID, int index, int amount)
    {
        if (!m_ShopRecord.ContainsKey(shopID))
        {
            m_ShopRecord.Add(shopID, new Dictionary<int, int>());
        }
        if(m_ShopRecord[shopID].ContainsKey(index))
        {
            m_ShopRecord[shopID][index] += amount;
        }
        else
        {
            m_ShopRecord[shopID].Add(index, amount);
        }
    }

    public void GetActivityShop(Action onFinished)
    {
        // Collects only shops with no loaded offers. If every shop is already loaded, no request
        // is sent and onFinished runs at once.
        List<int> list = new List<int>(m_ActivityShopList.Count);
        for (int i = 0, count = m_ActivityShopList.Count; i < count; i++)
        {
            int iParam = m_ActivityShopList[i].m_iParam;
            if (!m_ShopData.ContainsKey(iParam))
            {
                list.Add(iParam);
            }
        }
        if (list.Count > 0)
        {
            Dictionary<string,string> dict = new Dictionary<string, string>();
            dict.Add("ShopIDList", Json.Serialize(list));
            CUIWebService.RequestWithConnectUI("activity/activityshop", Json.Serialize(dict), true, Localization.Get("LS2006"), true, delegate(WebService.CWebServiceResult result)
            {
                Dictionary<string, object> map = result.jsonValue.GetMap();
                if (map.ContainsKey("name"))
                {
                    // Each section that is present replaces its whole table, including shops that
                    // were not in this request.
                    m_ShopName.Clear();
                    Dictionary<string, object> dictionary = map["name"] as Dictionary<string, object>;
                    using (Dictionary<string, object>.Enumerator enumerator = dictionary.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            KeyValuePair<string, object> current = enumerator.Current;
                            int key = Convert.ToInt32(current.Key);
                            m_ShopName.Add(key, Convert.ToString(current.Value));
                        }
                    }
                }
                if (map.ContainsKey("shop"))
                {
                    m_ShopData.Clear();
                    List<object> list2 = map["shop"] as List<object>;
                    int i;
                    for (i = 0; i < list2.Count; i++)
                    {
                        Dictionary<string, object> dictionary2 = list2[i] as Dictionary<string, object>;
                        // Entries are grouped by their own ShopID, so one shop's offers can arrive
                        // spread through the list.
                        int num = Convert.ToInt32(dictionary2["ShopID"]);
                        if (!m_ShopData.ContainsKey(num))
                        {
                            m_ShopData.Add(num, new List<ActivityShopData>());
                        }
                        m_ShopData[num].Add(new ActivityShopData(dictionary2));
                    }
                    using (Dictionary<int, List<ActivityShopData>>.Enumerator enumerator2 = m_ShopData.GetEnumerator())
                    {
                        while (enumerator2.MoveNext())
                        {
                            KeyValuePair<int, List<ActivityShopData>> current2 = enumerator2.Current;
                            // Sorts ascending by index so that offers display in index order.
                            current2.Value.Sort(delegate(ActivityShopData x, ActivityShopData y)
                            {
                                return x.m_iIndex - y.m_iIndex;
                            });
                        }
                    }
                }
                if (map.ContainsKey("record"))
                {
                    // A present "record" section replaces all local purchase counts with the
                    // server's.
                    m_ShopRecord.Clear();
                    List<object> list3 = map["record"] as List<object>;
                    for (int i = 0, count = list3.Count; i < count; i++)
                    {
                        Dictionary<string, object> dictionary3 = list3[i] as Dictionary<string, object>;
                        int num2 = Convert.ToInt32(dictionary3["ShopID"]);
                        int num3 = Convert.ToInt32(dictionary3["Index"]);
                        // A record with no BuyCount counts as one purchase.
                        int num4 = 1;
                        if (dictionary3.ContainsKey("BuyCount"))
                        {
                            num4 = Convert.ToInt32(dictionary3["BuyCount"]);
                        }
                        if (!m_ShopRecord.ContainsKey(num2))
                        {
                            m_ShopRecord.Add(num2, new Dictionary<int, int>());
                        }
                        // Uses Add, so a repeated shop/index pair in the record list throws
                        // instead of summing.
                        m_ShopRecord[num2].Add(num3, num4);
                    }
                }
                // Runs after whichever sections were present have been applied, even if the
                // response had none of them.
                if (onFinished != null)
                {
                    onFinished();
                }
            },null);
        }
        else if (onFinished != null)
        {
            onFinished();
        }
    }

    public void BuyActivityShop(ActivityShopData data, Action onFinished)
    {
        Dictionary<string,string> dict = new Dictionary<string, string>();
        dict.Add("shopID", data.m_iShopID.ToString());
        dict.Add("index", data.m_iIndex.ToString());
        CUIWebService.RequestWithConnectUI("activity/buyactivityshop", Json.Serialize(dict), true, true, delegate(WebService.CWebServiceResult result)
        {
            // Deducts each price entry from the player's items locally, so affordability checks
            // use the new balance.
            using (Dictionary<string, int>.Enumerator enumerator = data.m_Price.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    KeyValuePair<string, int> current = enumerator.Current;
                    Singleton<MainPlayer>.Instance.DeleteItem(current.Key, current.Value, true);
                }
            }
            // Each successful request is recorded as exactly one purchase, which lowers
            // GetShopItemAmount by one.
            AddRecord(data.m_iShopID, data.m_iIndex, 1);
            // Refreshes the hint after the record and the items have changed, so
            // IsActivityShopHint sees the new state.
            Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eActivityShop);
            List<Item> list = new List<Item>(1);
            list.Add(data.m_Item);
            // The purchased item is shown in a reward dialog, and onFinished is passed on to that
            // dialog.
            Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty, string.Empty, list, true, onFinished);
        }, null);
    }
}
