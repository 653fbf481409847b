/*
 * Keeps a client-side record of each main hero's fetter entries, keyed by main hero ID, and keeps
 * it in step with the server. Load rebuilds the whole record from the player/getfetterdata
 * response. RankUP and LevelUP send the next rank or level read from the record, and only on an
 * "OK" state do they bump the local entry, consume items, refresh the UI and show the power
 * change. Equip and UnEquip only flip local flags, and SendEquip later pushes the first two
 * equipped fetters when they differ from the old pair. The other methods read config tables for
 * cost and condition checks and for power and attribute totals.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using WebService;

/// <summary>
/// One fetter link of a main hero; HeroID is the linked hero, while the owning main hero is the
/// FetterRecord key the entry is stored under.
/// </summary>
public class Fetter
{
    public int HeroID;
    public int Rank;
    public int Level;
    public bool Equip;
    /// <summary>
    /// A fresh link starts at rank 0, level 1, unequipped.
    /// </summary>
    public Fetter(int id)
    {
        HeroID = id;
        Rank = 0;
        Level = 1;
        Equip = false;
    }

    public Fetter(int id, int rank, int level, bool equip)
    {
        HeroID = id;
        Rank = rank;
        Level = level;
        Equip = equip;
    }
}

public class FetterManager
{
    /// <summary>
    /// Lists are not deduplicated by HeroID; RankUP and LevelUP read the last matching entry's
    /// value but update the first match.
    /// </summary>
    public Dictionary<int, List<Fetter>> FetterRecord = new Dictionary<int, List<Fetter>>();

    /// <summary>
    /// Uses the localized text under key LS2006 as the connect text.
    /// </summary>
    public void Load(Action onLoaded)
    {
        Load(Localization.Get("LS2006"), onLoaded);
    }

    public void Load(string connecttext, Action onLoaded)
    {
        CUIWebService.RequestWithConnectUI("player/getfetterdata", "{}", true, connecttext, true,
            (CWebServiceResult result) =>
            {
                // Cleared first so a reload replaces the record instead of appending duplicate
                // entries.
                FetterRecord.Clear();
                List<object> tempList = new List<object>();
                tempList = result.jsonValue.GetList();
                Dictionary<string, object> dic = new Dictionary<string, object>();
                foreach (object temp in tempList)
                {
                    dic = temp as Dictionary<string, object>;
                    bool check = false;
                    // Equip arrives as a number; Convert.ToBoolean turns any nonzero value into
                    // true.
                    int equip = Convert.ToInt32(dic["Equip"]);
                    check = Convert.ToBoolean(equip);
                    Fetter f = new Fetter(Convert.ToInt32(dic["FetterHeroID"]), Convert.ToInt32(dic["Rank"]), Convert.ToInt32(dic["Level"]), check);
                    // Entries are grouped by MainHeroID, and a list is created the first time a
                    // main hero is seen.
                    if (FetterRecord.ContainsKey(Convert.ToInt32(dic["MainHeroID"])))
                    {
                        FetterRecord[Convert.ToInt32(dic["MainHeroID"])].Add(f);
                    }
                    else
                    {
                        List<Fetter> newList = new List<Fetter>();
                        newList.Add(f);
                        FetterRecord.Add(Convert.ToInt32(dic["MainHeroID"]), newList);
                    }
                }
                // Runs only after the record is fully rebuilt, so the callback sees the new data.
                if (onLoaded != null)
                    onLoaded();
            }, null);
    }

    /// <summary>
    /// Requests the current rank plus one; il is the material list removed locally once the server
    /// answers OK. Example: a stored rank of 2 sends Rank 3, and a fetter with no entry sends Rank
    /// 1.
    /// </summary>
    public void RankUP(int mainID, int fetterID, List<Item> il, Action onFnish)
    {
        int rank = 0;
        var tdir = new Dictionary<string, object>();
        tdir.Add("HeroID", mainID);
        tdir.Add("FHeroID", fetterID);
        if (FetterRecord.ContainsKey(mainID))
        {
            foreach (Fetter f in FetterRecord[mainID])
            {
                if (f.HeroID == fetterID)
                {
                    rank = f.Rank;
                }
            }
        }
        tdir.Add("Rank", rank + 1);

        CUIWebService.RequestWithConnectUI("hero/fetterherorankup", Json.Serialize(tdir), true, true,
       (CWebServiceResult result) =>
       {
           var getdir = new Dictionary<string, object>();
           getdir = result.jsonValue.GetMap();
           var state = Convert.ToString(getdir["State"]);
           if (state == "OK")
           {
               // Power is read before and after the local record change, and both values go to
               // ShowForce.
               int preForce = Singleton<MainPlayer>.Instance.GetHeroByID(mainID).Power;

               if (FetterRecord.ContainsKey(mainID))
               {
                   bool check = false;
                   for (int i = 0, count = FetterRecord[mainID].Count; i < count; i++)
                   {
                       if (FetterRecord[mainID][i].HeroID == fetterID)
                       {
                           FetterRecord[mainID][i].Rank += 1;
                           check = true;
                           break;
                       }
                   }
                   // With no existing entry, one is added at rank 1, level 1, unequipped, matching
                   // the Rank 1 that was sent.
                   if (!check)
                   {
                       FetterRecord[mainID].Add(new Fetter(fetterID, 1, 1, false));
                   }
               }
               else
               {
                   List<Fetter> newList = new List<Fetter>();
                   newList.Add(new Fetter(fetterID, 1, 1, false));
                   FetterRecord.Add(mainID, newList);
               }

               int curForce = Singleton<MainPlayer>.Instance.GetHeroByID(mainID).Power;

               // Materials are deleted only after the server confirms, so a failed request keeps
               // the player's items.
               for (int i = 0, count = il.Count; i < count; i++)
               {
                   Singleton<MainPlayer>.Instance.DeleteItem(il[i].ID, il[i].Amount);
               }

               if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
                   Singleton<MainPlayer>.Instance.fnUpdateUI();

               Singleton<CUIManager>.Instance.ShowForce(preForce, curForce);
               onFnish();
           }
           else
           {
               // Any non-OK state string is shown as the message text, and the record is left
               // unchanged.
               Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, state, null);
           }
       }, null);
    }

    /// <summary>
    /// Level defaults to 1, so a fetter with no entry sends Level 2. cost is the amount of the main
    /// hero's soul item to remove on success.
    /// </summary>
    public void LevelUP(int mainID, int fetterID, int cost, Action onFnish)
    {
        int level = 1;
        var tdir = new Dictionary<string, object>();
        tdir.Add("HeroID", mainID);
        tdir.Add("FHeroID", fetterID);
        if (FetterRecord.ContainsKey(mainID))
        {
            foreach (Fetter f in FetterRecord[mainID])
            {
                if (f.HeroID == fetterID)
                {
                    level = f.Level;
                }
            }
        }
        tdir.Add("Level", level + 1);

        CUIWebService.RequestWithConnectUI("hero/fetterherolevelup", Json.Serialize(tdir), true, true,
       (CWebServiceResult result) =>
       {
           var getdir = new Dictionary<string, object>();
           getdir = result.jsonValue.GetMap();
           var state = Convert.ToString(getdir["State"]);
           if (state == "OK")
           {
               int preForce = Singleton<MainPlayer>.Instance.GetHeroByID(mainID).Power;

               // Only an existing entry is updated here; unlike RankUP, no entry or list is
               // created.
               for (int i = 0, count = FetterRecord[mainID].Count; i < count; i++)
               {
                   if (FetterRecord[mainID][i].HeroID == fetterID)
                   {
                       FetterRecord[mainID][i].Level += 1;
                       break;
                   }
               }

               // The item consumed is the soul item from the hero table, the same item CanLevelUp
               // counts.
               int item = CommonData.Instance.mHeroTable.GetValue<int>(mainID, "HeroDataSoulItemID");
               Singleton<MainPlayer>.Instance.DeleteItem(item, cost);

               int curForce = Singleton<MainPlayer>.Instance.GetHeroByID(mainID).Power;
               Singleton<CUIManager>.Instance.ShowForce(preForce, curForce);
               onFnish();
           }
           else
           {
               Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, state, null);
           }
       }, null);
    }

    /// <summary>
    /// Shared no-op callback, so the equip response is not inspected.
    /// </summary>
    static Action<CWebServiceResult> SendEquip_del = (CWebServiceResult result) => { };
    /// <summary>
    /// Takes the first two equipped fetters in list order, with 0 for an empty slot, and compares
    /// them with the old pair in either order. Example: old (5,7) and current (7,5) leaves [5]
    /// after removing 7, which contains 5, so nothing is sent. Old (5,7) and current (5,0) leaves
    /// [7], which lacks 0, so the request is sent.
    /// </summary>
    public void SendEquip(int mainID, int Oldfetter1, int Oldfetter2)
    {
        int fetter1 = 0, fetter2 = 0;
        if (FetterRecord.ContainsKey(mainID))
        {
            foreach (Fetter f in FetterRecord[mainID])
            {
                if (f.Equip && fetter1 == 0)
                {
                    fetter1 = f.HeroID;
                }
                else if (f.Equip && fetter2 == 0)
                {
                    fetter2 = f.HeroID;
                }
            }
        }

        List<int> oldlist = new List<int>();
        oldlist.Add(Oldfetter1);
        oldlist.Add(Oldfetter2);

        if (oldlist.Contains(fetter1))
        {
            oldlist.Remove(fetter1);
            if (oldlist.Contains(fetter2)) // 先前裝備和之後裝備相同
                return;
        }

        var tdir = new Dictionary<string, object>();
        tdir.Add("HeroID", mainID);
        tdir.Add("FHeroID1", fetter1);
        tdir.Add("FHeroID2", fetter2);

        CUIWebService.RequestWithConnectUI("hero/fetterheroequip", Json.Serialize(tdir), true, true, SendEquip_del, null);
    }

    /// <summary>
    /// Sets the flag on every matching entry locally, without a server call or a MaxFetterEquip
    /// check; onFnish runs even when nothing matched.
    /// </summary>
    public void Equip(int mainID, int fetterID, Action onFnish)
    {
        if (FetterRecord.ContainsKey(mainID))
        {
            for (int i = 0, count = FetterRecord[mainID].Count; i < count; i++)
            {
                if (FetterRecord[mainID][i].HeroID == fetterID)
                {
                    FetterRecord[mainID][i].Equip = true;
                }
            }
        }
        onFnish();
    }

    public void UnEquip(int mainID, int fetterID, Action onFnish)
    {
        if (FetterRecord.ContainsKey(mainID))
        {
            for (int i = 0, count = FetterRecord[mainID].Count; i < count; i++)
            {
                if (FetterRecord[mainID][i].HeroID == fetterID)
                {
                    FetterRecord[mainID][i].Equip = false;
                }
            }
        }
        onFnish();
    }

    /// <summary>
    /// Returns false once the equipped count reaches the MaxFetterEquip setting. Example: with max
    /// 2 and two equipped, it returns false. A main hero with no record always returns true.
    /// int.Parse throws if the setting is not an integer.
    /// </summary>
    public bool checkCanEquip(int Main)
    {
        bool check = true;
        int count = 0;
        int max = int.Parse(CommonData.Instance.GetSetting("MaxFetterEquip"));

        if (FetterRecord.ContainsKey(Main))
        {
            for (int i = 0, cnt = FetterRecord[Main].Count; i < cnt; i++)
            {
                if (FetterRecord[Main][i].Equip)
                    count++;
            }

            if (count >= max)
                check = false;
        }
        return check;
    }

    /// <summary>
    /// The material ID comes from the rank condition table, and each of its rows in mFetterMat adds
    /// one material and count. No rows gives an empty list.
    /// </summary>
    public List<Item> getMatList(int mainID, int fetterID, int rank)
    {
        int matID = getRankMatID(mainID, fetterID, rank);
        List<Item> il = new List<Item>();
        for (int i = 0, count = CommonData.Instance.mFetterMat.GetIDCount(matID); i < count; i++)
        {
            string material = CommonData.Instance.mFetterMat.GetValue<string>(matID, i, "Mat");
            int amount = CommonData.Instance.mFetterMat.GetValue<int>(matID, i, "MatCount");
            il.Add(new Item(material, amount));
        }
        return il;
    }
    public int getRankMatID(int mainID, int fetterID, int rank)
    {
        return CommonData.Instance.mFetterRankCondition.GetValue<int>(mainID, fetterID, rank, "FetterMatID");
    }

    public int getRankCondition(int mainID, int fetterID, int rank)
    {
        return CommonData.Instance.mFetterRankCondition.GetValue<int>(mainID, fetterID, rank, "FetterConditionParameter");
    }

    /// <summary>
    /// The FetterMatID column of the level table is used by CanLevelUp as a soul item count.
    /// </summary>
    public int getLevelCost(int mainID, int fetterID, int level)
    {
        return CommonData.Instance.mFetterLevelCondition.GetValue<int>(mainID, fetterID, level, "FetterMatID");
    }

    public int getLevelCondition(int mainID, int fetterID, int level)
    {
        return CommonData.Instance.mFetterLevelCondition.GetValue<int>(mainID, fetterID, level, "FetterCondition");
    }

    /// <summary>
    /// The current Rank must reach the level's condition, and the soul item stock must cover the
    /// cost. Example: condition 3 with Rank 2 returns false before any items are looked up.
    /// </summary>
    public bool CanLevelUp(int mainID, int fetterID, int Fetterlevel, int Rank)
    {
        int rankCondition = getLevelCondition(mainID, fetterID, Fetterlevel);
        if (Rank >= rankCondition)
        {
            int cost = getLevelCost(mainID, fetterID, Fetterlevel);
            int itemID = CommonData.Instance.mHeroTable.GetValue<int>(mainID, "HeroDataSoulItemID");
            if (Singleton<MainPlayer>.Instance.GetItemAmountByID(itemID) >= cost)
                return true;
        }
        return false;
    }

    public bool CanRankUp(int mainID, int fetterID, int FetteRank, int Star)
    {
        int rankCondition = getRankCondition(mainID, fetterID, FetteRank);
        // && short-circuits, so the material list is built only when Star meets the condition.
        if (Star >= rankCondition && Singleton<MainPlayer>.Instance.checkItemList(getMatList(mainID, fetterID, FetteRank)))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sums over every entry, equipped or not; the column is picked by rank, so rank 2 reads
    /// "FetterColor2".
    /// </summary>
    public int getFetterPower(int heroid)
    {
        int Power = 0;
        if (FetterRecord.ContainsKey(heroid))
        {
            foreach (Fetter f in FetterRecord[heroid])
            {
                Power += CommonData.Instance.mFetterPower.GetValue<int>(heroid, f.HeroID, f.Level, string.Format("FetterColor{0}", f.Rank));
            }
        }
        return Power;
    }

    public void getFetterAttribute(Hero h, int heroid, ref Dictionary<ItemAttribute, int> attr)
    {
        getFetterAttribute(h, heroid, FetterRecord, ref attr);
    }

    /// <summary>
    /// Takes the record as a parameter so a record other than this manager's can be evaluated. Only
    /// equipped entries count.
    /// </summary>
    public void getFetterAttribute(Hero h, int heroid, Dictionary<int, List<Fetter>> FetterRecord, ref Dictionary<ItemAttribute, int> attr)
    {
        if (FetterRecord.ContainsKey(heroid))
        {
            foreach (Fetter f in FetterRecord[heroid])
            {
                if (f.Equip)
                {
                    string attrName = CommonData.Instance.mFetterEffect.GetValue<string>(heroid, f.HeroID, f.Level, "FetterType");
                    ItemAttribute key = CommonData.Instance.GetAttrType(attrName);
                    float value = h.GetOneTypeHeroAttrbute(key);
                    // The table value is in ten-thousandths. Example: 500 gives 0.05, and a base
                    // attribute of 1000 then adds (int)(1000 * 0.05 * 100) = 5000, with any
                    // fraction truncated.
                    float Percent = CommonData.Instance.mFetterEffect.GetValue<float>(heroid, f.HeroID, f.Level, string.Format("FetterColor{0}", f.Rank)) / 10000f;
                    setAttr(key, (int)(value * Percent * 100), ref attr);
                }
            }
        }
    }

    /// <summary>
    /// Accumulates into attr, adding to an existing key or inserting a new one, so several fetters
    /// with the same attribute add up.
    /// </summary>
    void setAttr(ItemAttribute attr, int value, ref Dictionary<ItemAttribute, int> Attr)
    {
        if (Attr.ContainsKey(attr))
        {
            Attr[attr] += value;
        }
        else
        {
            Attr.Add(attr, value);
        }
    }
}
