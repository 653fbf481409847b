/*
 * Keeps the player's gift lists and per-gift purchase counts, all rebuilt by LoadGift. LoadGift
 * empties everything and requests the server gift list. From the reply it fills the purchase
 * records and server gifts, then adds one VIP gift per row of the VIP pack table and may raise the
 * privilege hint. The server list is kept sorted by descending Index.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GiftsManager
{
    public List<Gift> GiftList = new List<Gift>();

    /// <summary>
    /// Holds the server purchase count per gift ID, which Gift.BuyGift increments locally after
    /// each purchase.
    /// </summary>
    public Dictionary<int,int> Gift_record = new Dictionary<int, int>();
    /// <summary>
    /// A copy of the server counts that also gains a zero entry for each unrecorded VIP table row,
    /// for the hint check.
    /// </summary>
    public Dictionary<int, int> Gift_recordClinet = new Dictionary<int, int>();

    public List<Gift> VIPGiftList = new List<Gift>();


    public GiftsManager()
    {

    }
    /// <summary>
    /// Counts gifts by the same rule as Gift.IsActive, checked against the server clock on each
    /// read.
    /// </summary>
    public int GiftCount
    {
        get
        {
            int count = 0;
            for (int i = 0, giftListCount = GiftList.Count; i < giftListCount; i++)
            {
                if (GiftList[i].ADStartTimer <= 0 && GiftList[i].EndTimer > 0)
                {
                    count++;
                }
            }
            return count;
        }
    }

    public void LoadGift(Action action)
    {
        LoadGift(Localization.Get("LS2006"), action);
    }

    /// <summary>
    /// All four collections are cleared before the request, so until the reply arrives the lists
    /// read empty and GiftCount is 0.
    /// </summary>
    public void LoadGift(string connectText,Action action)
    {
        GiftList.Clear();
        Gift_record.Clear();
        VIPGiftList.Clear();
        Gift_recordClinet.Clear();
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("language", Localization.language);
        // Creates the per-player hint flag as 0 on first use, so the later comparison finds a
        // value.
        if (!PlayerPrefs.HasKey("ShowVIPGiftHint" + Singleton<Main>.Instance.PlayerUniqueLabel))
        {
            PlayerPrefs.SetString("ShowVIPGiftHint" + Singleton<Main>.Instance.PlayerUniqueLabel, "0");
        }
        CUIWebService.RequestWithConnectUI("gifts/getgift", MiniJSON.Json.Serialize(dict), true, connectText, action != null, delegate (WebService.CWebServiceResult result) {

            if (Singleton<MainPlayer>.Instance.FirstLogin == 0)
            {
                PlayerPrefs.SetString("ShowVIPGiftHint" + Singleton<Main>.Instance.PlayerUniqueLabel, "0");
            }
            Dictionary<string, object> obj = result.jsonValue.GetMap();

            if (obj.ContainsKey("Record"))
            {
                foreach (object data in obj["Record"] as List<object>)
                {
                    Dictionary<string, object> new_data = data as Dictionary<string, object>;

                    // Dictionary.Add throws on a repeated GiftID, so the reply must list each gift
                    // once.
                    Gift_record.Add(Convert.ToInt32(new_data["GiftID"]), Convert.ToInt32(new_data["Count"]));
                    Gift_recordClinet.Add(Convert.ToInt32(new_data["GiftID"]), Convert.ToInt32(new_data["Count"]));
                }
            }
            if (obj.ContainsKey("Gifts"))
            {
                foreach (KeyValuePair<string, object> kv in obj["Gifts"] as Dictionary<string, object>)
                {
                    Gift g = new Gift(kv.Value as Dictionary<string, object>);
                    GiftList.Add(g);
                }
            }

            List<int> TmpList = CommonData.Instance.mVIPGiftPackTable.GetIDList();

            // Each table row becomes a VIPGiftList entry. The purchase lookup is keyed by the row
            // ID n, whereas AddGift takes the Gift's Index from the row's GiftID column.
            foreach (int n in TmpList)
            {
                int index = n;
                int Amount = CommonData.Instance.mVIPGiftPackTable.GetValue<int>(n, "Amount");
                int HasBuy;
                int VIPRequest = CommonData.Instance.mVIPGiftPackTable.GetValue<int>(n, "VIPRequest");
                AddGift(n, VIPGiftList);
          
                if(Gift_recordClinet.ContainsKey(index))
                {
                    HasBuy = Gift_recordClinet[index];
                }else
                {
                    HasBuy = 0;
                    Gift_recordClinet.Add(index, HasBuy);
                }
                // The hint is raised when any unbought VIP pack is within the player's VIP level
                // and the flag reads 0. Nothing here clears the hint.
                if (HasBuy <= 0)
                {
                    if (PlayerPrefs.GetString("ShowVIPGiftHint" + Singleton<Main>.Instance.PlayerUniqueLabel) == "0" && Singleton<MainPlayer>.Instance.VIP >= VIPRequest)
                    {
                        Singleton<MainPlayer>.Instance.isPrivilegeHint = true;
                    }
                }
            }
            Singleton<CUIManager>.Instance.UpdateHintUI(HintType.ePrivilege);
            sortGiftList();
            if (action != null)
                action();
        });
    }

    /// <summary>
    /// Builds a Gift from one VIP table row instead of server data, so its times stay default.
    /// </summary>
    public void AddGift(int ID,List<Gift> _GiftList)
    {
        Gift g = new Gift();

        g.Index = CommonData.Instance.mVIPGiftPackTable.GetValue<int>(ID, "GiftID");
        g.Price = CommonData.Instance.mVIPGiftPackTable.GetValue<int>(ID, "Price");
        g.OriginPrice = CommonData.Instance.mVIPGiftPackTable.GetValue<int>(ID, "OriginPrice");
        g.ItemList = CommonData.Instance.GetRewardList(CommonData.Instance.mVIPGiftPackTable.GetValue<int>(ID, "GiftContent")); ;
        g.Amount = CommonData.Instance.mVIPGiftPackTable.GetValue<float>(ID, "Amount");
        g.Name = CommonData.Instance.mVIPGiftPackTable.GetValue<string>(ID, "Name"); ;
        g.VipRequest = CommonData.Instance.mVIPGiftPackTable.GetValue<float>(ID, "VIPRequest"); ;
        g.IconUrl = CommonData.Instance.mVIPGiftPackTable.GetValue<string>(ID, "Icon");
        g.TextureUrl = CommonData.Instance.mVIPGiftPackTable.GetValue<string>(ID, "Background");
      

        g.iconTexture_load = Resources.Load("Texture/Icon/" + g.IconUrl) as Texture;
        g.texture_loadLocal = Resources.Load("UILocal/Texture/" + g.TextureUrl) as Texture;
        _GiftList.Add(g);
    }

    /// <summary>
    /// Removes by list position, not by Gift.Index. An out-of-range position throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public void RemoveGiftIndex(int _Index)
    {
        GiftList.RemoveAt(_Index);
        sortGiftList();
    }

    public void sortGiftList()
    {

        // Sorts by descending Index: for x=3 and y=7 the comparer returns 4, which places 7 first.
        GiftList.Sort(delegate(Gift x, Gift y) {

            return y.Index - x.Index;
        });

    }
}
