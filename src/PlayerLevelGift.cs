/*
 * Tracks level gift packs: per quest ID it keeps a LevelGift with its progress, whether it can be
 * bought, whether it is closed, its end time and whether its offer window should pop up.
 * GetGiftQuest rebuilds the records from the server, applies purchase records to set end times and
 * close bought or expired packs, then runs checkValue, CaculateLessTime and RefreshValue in that
 * order before calling back. RefreshValue and AddRecord raise progress, open packs whose goal is
 * met and notify the server through AddGiftRecord. PlayerPrefs keys built from the player label
 * and gift ID decide whether a pack's window is still due, and ShowLevelGiftStore opens that
 * window. Most methods work through Singleton<MainPlayer>.Instance.PlayerLevelGiftData, while the
 * fill step in GetGiftQuest and AddRecord use this object's own dictionary.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using WebService;
using System.Text;
using Game;
using static AppStore;
using UnityEngine;
public class PlayerLevelGift
{
    /// <summary>
    /// Keyed by the server's _questID; the same ID twice in one response makes Dictionary.Add
    /// throw.
    /// </summary>
    public Dictionary<int, LevelGift> LevelGiftRecord = new Dictionary<int, LevelGift>();
    public List<Item> buyItemList = new List<Item>();
    /// <summary>
    /// Set by ShowLevelGiftStore to the ID of the gift whose window it opens.
    /// </summary>
    public int buyIndex = 0;   
    /// <summary>
    /// Raised when a pack becomes due for display and cleared when its store product is missing or
    /// has price 0; drives the special gift hint.
    /// </summary>
    public bool isShowHint = false;
    public bool isBuying = false;
    /// <summary>
    /// Earliest EndTime among open, buyable, time-limited packs, as computed by CaculateLessTime;
    /// left unchanged when no pack qualifies.
    /// </summary>
    public DateTime closestTime;
    /// <summary>
    /// Once set by ShowLevelGiftStore, it makes every later call return early until other code
    /// clears it.
    /// </summary>
    public bool isOpenLevelGiftStore = false;
    public void GetGiftQuest(Action onLoaded)
    {
        // Cleared before the request is sent, so the dictionary stays empty until the response
        // arrives.
        LevelGiftRecord.Clear();
        CUIWebService.RequestWithConnectUI("quest/getgiftquestlist", "{}", true, Localization.Get("LS2006"), true, (WebService.CWebServiceResult result) =>
       {
           Dictionary<string, object> dic = result.jsonValue.GetMap();
           // GiftQuest.record is a map whose values each hold _questID and _value; each entry
           // becomes a fresh LevelGift.
           if (dic.ContainsKey("GiftQuest"))
           {
               Dictionary<string, object> giftQuest = dic["GiftQuest"] as Dictionary<string, object>;
               if (giftQuest.ContainsKey("record"))
               {
                   Dictionary<string, object> recordDic = giftQuest["record"] as Dictionary<string, object>;
                   foreach (var record in recordDic)
                   {
                       Dictionary<string, object> value = record.Value as Dictionary<string, object>;
                       int _questId = Convert.ToInt32(value["_questID"]);
                       int _value = Convert.ToInt32(value["_value"]);
                       LevelGift gift = new LevelGift(_questId,_value);
                       LevelGiftRecord.Add(_questId, gift);
                   }
               }             
           }
           // Record lists purchases, each with GiftIndex, Amount and BuyTimer; entries whose
           // GiftIndex is not a known gift are skipped.
           if (dic.ContainsKey("Record"))//快购后返回数据
           {
               List<object> giftRecord = dic["Record"] as List<object>;
               if (giftRecord != null)
               {
                   foreach (var record in giftRecord)
                   {
                       Dictionary<string, object> value = record as Dictionary<string, object>;
                       int GiftIndex = Convert.ToInt32(value["GiftIndex"]);
                       int Amount = Convert.ToInt32(value["Amount"]);
                       if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord.ContainsKey(GiftIndex))
                       {
                           DateTime endTime = Singleton<Main>.Instance.ServerTime;
                           // The end time is the Unix time BuyTimer plus the gift's LimitTime; for
                           // example, BuyTimer 1000 and LimitTime 3600 give Unix time 4600.
                           endTime = GLib.GUtTime.UnixTimeToDateTime(Convert.ToInt64(value["BuyTimer"]) + Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[GiftIndex].LimitTime);
                           Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[System.Convert.ToInt32(value["GiftIndex"])].EndTime = endTime;
                           Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[GiftIndex].ServerAmount = Amount;
                           // A pack closes once it has been bought at least once or its end time
                           // has passed.
                           if (Amount >= 1 || (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[GiftIndex].EndTime - Singleton<Main>.Instance.ServerTime).TotalSeconds < 0)
                           {
                               Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[GiftIndex].isLimit = true;
                               // An isUnLimit pack that has passed its end time but was never
                               // bought stays open, so time expiry alone does not close it.
                               if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[GiftIndex].isUnLimit && Amount<1)
                               {
                                   Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[GiftIndex].isLimit = false;
                               }
                               // Storing "1" marks the window as already shown, so
                               // CheckPlayerPrefsLevelGift will not flag this pack again.
                               PlayerPrefs.SetString("ShowLevelGift" + Singleton<Main>.Instance.PlayerUniqueLabel + GiftIndex, "1");
                               PlayerPrefs.Save();
                           }
                       }
                   }
               }
               
           }
           // checkValue must run before CaculateLessTime, which skips packs that are not yet
           // buyable; RefreshValue then updates progress and may open more packs.
           checkValue();
           CaculateLessTime();
           RefreshValue();
           if (onLoaded != null)
           {
               onLoaded();
           }
           return;
       }, null);

    }
    public void AddLevelGiftRecord(Action onLoaded, int Index)
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();
        // The index is sent as a string, so Index 5 produces the body {"index":"5"}.
        dic.Add("index", Index.ToString());
        CUIWebService.RequestWithConnectUI("quest/addLevelGiftRecord", MiniJSON.Json.Serialize(dic), false, false, (WebService.CWebServiceResult result) =>
        {
            // The server result is not read; onLoaded runs as soon as any response arrives.
            if (onLoaded != null)
            {
                onLoaded();
            }
            return;
        }, null);

    }
    public void checkValue()
    {
        foreach (var gift in Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord)
        {
            // Marks a pack buyable once its progress reaches AppearValue; it never sets IsCanBuy
            // back to false.
            if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[gift.Value.ID].Value >= Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[gift.Value.ID].AppearValue)
            {
                Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[gift.Value.ID].IsCanBuy = true;
            }
        }
    }
    public bool IsShowSpecialGiftBtn()
    {
        foreach (var gift in Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord)
        {
            // True as soon as one pack is still open; an empty record dictionary gives false.
            if (!gift.Value.isLimit)
            {
                return true;
            }
        }
        return false;
    }
    public bool IsHavePackCanBuy()
    {
        foreach (var gift in Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord)
        {
            // Unlike IsShowSpecialGiftBtn, this also requires the pack to be buyable and not
            // isUnLimit.
            if (!gift.Value.isLimit  && gift.Value.IsCanBuy&&!gift.Value.isUnLimit)
            {
                return true;
            }
        }
        return false;
    }
    public void CaculateLessTime()
    {
        // The flag is local, so every call seeds closestTime again from the first qualifying pack
        // rather than keeping an older value.
        bool isFirst = false;
        foreach (var gift in Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord)
        {
            // Closed, not-yet-buyable and isUnLimit packs have no countdown and are ignored.
            if (gift.Value.isLimit || !gift.Value.IsCanBuy||gift.Value.isUnLimit)
            {
                continue;
            }
            if (!isFirst)
            {
                Singleton<MainPlayer>.Instance.PlayerLevelGiftData.closestTime = gift.Value.EndTime;
                isFirst = true;
            }
            TimeSpan Less = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.closestTime - Singleton<Main>.Instance.ServerTime;
            TimeSpan LessSecond = gift.Value.EndTime - Singleton<Main>.Instance.ServerTime;
            // Keeps the end time that is fewer seconds away; with packs ending 10 and 5 minutes
            // from now, closestTime ends 5 minutes ahead.
            if (Less.TotalSeconds > LessSecond.TotalSeconds)
            {
                Singleton<MainPlayer>.Instance.PlayerLevelGiftData.closestTime = gift.Value.EndTime;
            }
        }

    }  
    public void RefreshValue()
    {
        foreach (var gift in Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord)
        {
            int ID;
            int appearType;
            int appearParam;
            ID = gift.Value.ID;
            appearType = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[ID].AppearType;
            appearParam = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[ID].AppearParam;
            // Progress is only raised to the quest record's condition value, never lowered.
            int qustValu = Singleton<MainPlayer>.Instance.questrecord.ConditionValue(appearType, appearParam);
            if (gift.Value.Value < qustValu)
            {
                gift.Value.Value = qustValu;
            }
          
            

            // A pack is opened here only once: after IsCanBuy is set, later refreshes skip this
            // block.
            if (gift.Value.isFull() && !Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[ID].IsCanBuy && !gift.Value.isLimit)
            {
                gift.Value.IsCanBuy = true;
                AddGiftRecord(gift.Value.ID);
                DateTime endTime = Singleton<Main>.Instance.ServerTime;
                // The countdown starts at the current server time; LimitTime 3600 gives an end one
                // hour later.
                endTime = endTime.AddSeconds(Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[ID].LimitTime);
                gift.Value.EndTime = endTime;
                gift.Value.isNeedShow = true;
                Singleton<MainPlayer>.Instance.PlayerLevelGiftData.isShowHint = true;
                Product product = AppStoreManager.Instance.GetProductByProductID(gift.Value.GoogleID);
                // A pack with no store product or price 0 is opened but not advertised.
                if (product == null|| product.Price == 0)
                {
                    gift.Value.isNeedShow = false;
                    Singleton<MainPlayer>.Instance.PlayerLevelGiftData.isShowHint = false;
                }
                // Marks the window as handled so CheckPlayerPrefsLevelGift leaves this pack alone
                // unless the day has changed.
                PlayerPrefs.SetString("ShowLevelGift" + Singleton<Main>.Instance.PlayerUniqueLabel + Convert.ToString(ID), "1");
                PlayerPrefs.Save();
            }
            CaculateLessTime();//计算最短过期时间
            CheckPlayerPrefsLevelGift(gift.Value.ID);
        }
        // Both hint types are refreshed once after all packs are processed.
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eSpecialGift);
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eIAP);
    }
    public void AddGiftRecord(int Index)
    {

        // Goes through the shared instance, so the request is sent no matter which PlayerLevelGift
        // object calls this.
        Singleton<MainPlayer>.Instance.PlayerLevelGiftData.AddLevelGiftRecord(() =>
        {
            Debug.Log("Add New Level Gift Record");
            return;
        }, Index);

    }
    public void CheckPlayerPrefsLevelGift(int i)
    {
        // i must be a key of the shared record dictionary, or the indexer throws; only open,
        // buyable packs are checked.
        if (!Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[i].isLimit && Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[i].IsCanBuy)
        {
            // The date key is per player, not per gift, so on a new day only the first pack
            // checked has its show key reset to "0"; later packs see today's date already stored.
            if (PlayerPrefs.GetString("FirstLoginGiftToday" + Singleton<Main>.Instance.PlayerUniqueLabel, string.Empty) != DateTime.Today.ToString())
            {//每天刷新礼包缓存
                PlayerPrefs.SetString("ShowLevelGift" + Singleton<Main>.Instance.PlayerUniqueLabel + i, "0");
                PlayerPrefs.SetString("FirstLoginGiftToday" + Singleton<Main>.Instance.PlayerUniqueLabel, DateTime.Today.ToString());
                PlayerPrefs.Save();
            }
            // A pack with no show key is treated as never shown: it gets "0" and is flagged for
            // display.
            if (!PlayerPrefs.HasKey("ShowLevelGift" + Singleton<Main>.Instance.PlayerUniqueLabel + i))
            {
                PlayerPrefs.SetString("ShowLevelGift" + Singleton<Main>.Instance.PlayerUniqueLabel + i, "0");
                PlayerPrefs.Save();
                Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[i].isNeedShow = true;
                Singleton<MainPlayer>.Instance.PlayerLevelGiftData.isShowHint = true;
                string goodID = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[i].GoogleID;
                Product product = AppStoreManager.Instance.GetProductByProductID(goodID);
                if (product == null || product.Price == 0)
                {
                    Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[i].isNeedShow = false;
                    Singleton<MainPlayer>.Instance.PlayerLevelGiftData.isShowHint = false;
                }
            }
            else if (PlayerPrefs.GetString("ShowLevelGift" + Singleton<Main>.Instance.PlayerUniqueLabel + i) == "0")
            {
                Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[i].isNeedShow = true;
                Singleton<MainPlayer>.Instance.PlayerLevelGiftData.isShowHint = true;
                string goodID = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[i].GoogleID;
                Product product = AppStoreManager.Instance.GetProductByProductID(goodID);
                if (product == null || product.Price == 0)
                {
                    Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[i].isNeedShow = false;
                    Singleton<MainPlayer>.Instance.PlayerLevelGiftData.isShowHint = false;
                }
            }

        }
    }
    public void ShowLevelGiftStore()
    {
        // At most one level gift window is opened per session flag, and none when the SpecialGift
        // version switch is off.
        if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.isOpenLevelGiftStore == true)
        {
            return;
        }
        if (!CommonData.Instance.IsVersionEnable(VersionControl.SpecialGift))
        {
            return;
        }
        // The first flagged pack in dictionary order wins, and the loop returns after opening one
        // window.
        foreach (var gift in Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord)
        {
            if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[gift.Value.ID].isNeedShow)
            {
                Singleton<MainPlayer>.Instance.PlayerLevelGiftData.buyIndex = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[gift.Value.ID].ID;

                //判断图片类型
                if (Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[gift.Value.ID].BigIcon == "0")
                {
                    Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UILevelGiftNew", true, true, true, false);
                    Singleton<MainPlayer>.Instance.PlayerLevelGiftData.isOpenLevelGiftStore = true;
                }
                else
                {
                    Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UILevelGiftNew2", true, true, true, false);
                    Singleton<MainPlayer>.Instance.PlayerLevelGiftData.isOpenLevelGiftStore = true;
                }
                // Marking the key "1" and clearing isNeedShow keeps the same pack from opening
                // again on the next call.
                PlayerPrefs.SetString("ShowLevelGift" + Singleton<Main>.Instance.PlayerUniqueLabel + gift.Value.ID, "1");
                PlayerPrefs.Save();
                Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[gift.Value.ID].isNeedShow = false;
                return;
            }
        }
    }
    void OnSGiftBtn()
    {
         // Opens the UILimitGiftNew window; the UILimitGift component is fetched only when the
         // window object is not null.
         GameObject obj= Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UILimitGiftNew", true, true, true, false);
        if (obj != null)
        {
            UILimitGift script = obj.GetComponent<UILimitGift>();
        }
    }
    public void AddRecord(int type, int param = 0,int value=1)
    {
        // Iterates this object's own dictionary; only packs that are not closed, not full and
        // match the event type are updated.
        foreach(LevelGift gift in LevelGiftRecord.Values)
        {
            if (!gift.isClose() && !gift.isFull() && gift.AppearType == type)
            {
                if (gift.AppearType == 16)
                {
                    // AppearParam is read as decimal digit pairs, and each pair equal to param
                    // adds value once; with 102030 and param 20 the pairs are 10, 20 and 30, so
                    // value is added once.
                    int typeValue = gift.AppearParam;
                    string typeStr = typeValue.ToString();
                    for (int i = 0; i < typeStr.Length; i += 2)
                    {
                        // An odd digit count leaves the last digit unread, so 12345 gives the
                        // pairs 12 and 34.
                        if (i + 2 > typeStr.Length)
                        {
                            break;
                        }
                        if (int.Parse(typeStr.Substring(i, 2)) == param)
                        {
                            gift.Value += value;
                        }
                    }
                    continue;
                }
                if (gift.AppearType == 22)
                {
                        // Progress becomes the number of heroes with more than AppearParam stars;
                        // with stars 3, 5 and 6 and AppearParam 4 it is 2, and it is never
                        // lowered.
                        List<Hero> heroList = Singleton<MainPlayer>.Instance.Heros.GetHeroLists();
                        int aboveCnt = 0;
                        foreach (Hero hero in heroList)
                        {
                            if (hero.m_iStar > gift.AppearParam)
                            {
                                ++aboveCnt;
                            }
                        }
                        if (gift.Value < aboveCnt) gift.Value = aboveCnt;
                    continue;
                }
                if (gift.AppearType == 27)
                {
                        // AppearParam 0 tracks the highest Power among all active heroes; any
                        // other value tracks only the active hero with that m_iHeroID.
                        if (gift.AppearParam == 0)
                        {
                            List<Hero> heroList = Singleton<MainPlayer>.Instance.Heros.GetActiveHeroLists();
                            foreach (Hero hero in heroList)
                            {
                                if (hero.Power > gift.Value)
                                {
                                    gift.Value = hero.Power;
                                }
                            }
                        }
                        else
                        {
                            List<Hero> heroList = Singleton<MainPlayer>.Instance.Heros.GetActiveHeroLists();
                            foreach (Hero hero in heroList)
                            {
                                if (gift.AppearParam == hero.m_iHeroID)
                                {
                                    if (hero.Power > gift.Value)
                                    {
                                        gift.Value = hero.Power;
                                    }
                                    break;
                                }
                            }
                        }
                    continue;
                }
                if (gift.AppearType == 24)
                {
                    // Types 24 and 35 keep the largest value reported and ignore param.
                    if (value > gift.Value)
                    {
                        gift.Value = value;
                    }
                    continue;
                }
                if (gift.AppearType == 29)
                {           
                        // Types 29 and 31 copy a counter directly, so progress can also go down
                        // here.
                        gift.Value = Singleton<MainPlayer>.Instance.ExpeditionRecord;
                    continue;
                }
                if (gift.AppearType == 31)
                {
                    gift.Value = Singleton<MainPlayer>.Instance.GetStagePassCountByType(BattleType.ARAMStory);
                    continue;
                }
                if (gift.AppearType == 35)
                {
                    if(gift.Value<value)
                    {
                        gift.Value = value;
                    }
                    continue;                 
                }
                // Any other type counts matching events: with the default value of 1, each call
                // whose param equals AppearParam adds 1.
                if (gift.AppearParam == param)
                {
                    gift.Value += value;
                }
            }
        }
        // Runs after the loop even when no pack matched the type.
        Singleton<CUIManager>.Instance.UpdateOneTypeHint(UpdateHintType.eActivityQuest);
    }
}
