/*
 * Holds one relic's id, item, level, star, break flags, main attribute and four slot values. State
 * comes from Init for a new relic or from Load for a server dictionary. Table lookups go itemID to
 * relic table id to attribute id through the player's relicRecord, then read the level or star
 * attribute table at row level-1 or star-1. The cost, rate and break material getters give 0 when
 * either id comes back as 0.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

public class Relic
{
    public int id;
    public int itemID;
    public int level;
    public int star;
    /// <summary>
    /// Both break flags start true, so a relic whose Load lacks these keys never reports a pending
    /// break.
    /// </summary>
    public bool levelBreak = true;
    public bool starBreak = true;
    public int levelBreakLv;
    public int starBreakLv;
    /// <summary>
    /// Four slots, filled in by the "slot1" to "slot4" keys in Load; missing keys leave 0.
    /// </summary>
    public List<int> Slot = new List<int>() { 0, 0, 0, 0 };
    public HeroData.EMainAttr mainAttr = HeroData.EMainAttr.Str;
    static Dictionary<String, int> bkp;

    public Relic() { }

    //获取圣遗物名称
    public string RelicName
    {
        get
        {
            return Localization.Get(CommonData.Instance.mItemTable.GetValue<string>(this.itemID, "Item_Name", string.Empty));
        }
    }

    /// <summary>
    /// Gives the number of stars shown within the current group of ten. For example, star 23 gives
    /// 3. Star 20 gives 10 while its star break is still pending and 0 after it. At the table's
    /// maximum star it gives 10.
    /// </summary>
    public int StarCount
    {
        get
        {
            if (star == getMaxStar())
            {
                return 10;
            }
            else if (star % 10 == 0)
            {
                if (IsNeedStarBreak())
                {
                    return 10;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return star % 10;
            }
        }

    }
    public void Init(int ID, int ItemID)
    {
        this.id = ID;
        this.itemID = ItemID;
        this.level = 1;
        this.star = 1;
        // mainAttr is looked up from itemID, so itemID has to be set before this line.
        this.mainAttr = getMainAttr();
    }
    /// <summary>
    /// Only keys that are present overwrite fields, and unknown keys are ignored. Loading "itemID"
    /// also looks up mainAttr again.
    /// </summary>
    public void Load(Dictionary<string, object> dict)
    {
        foreach (var pair in dict)
        {
            switch (pair.Key)
            {
                case "relicID":
                    this.id = Convert.ToInt32(pair.Value);
                    break;
                case "itemID":
                    this.itemID = Convert.ToInt32(pair.Value);
                    this.mainAttr = getMainAttr();
                    break;
                case "level":
                    this.level = Convert.ToInt32(pair.Value);
                    break;
                case "star":
                    this.star = Convert.ToInt32(pair.Value);
                    break;
                case "levelBreak":
                    this.levelBreak = Convert.ToBoolean(pair.Value);
                    break;
                case "starBreak":
                    this.starBreak = Convert.ToBoolean(pair.Value);
                    break;
                case "levelBreakLv":
                    this.levelBreakLv = Convert.ToInt32(pair.Value);
                    break;
                case "starBreakLv":
                    this.starBreakLv = Convert.ToInt32(pair.Value);
                    break;
                case "slot1":
                    this.Slot[0] = Convert.ToInt32(pair.Value);
                    break;
                case "slot2":
                    this.Slot[1] = Convert.ToInt32(pair.Value);
                    break;
                case "slot3":
                    this.Slot[2] = Convert.ToInt32(pair.Value);
                    break;
                case "slot4":
                    this.Slot[3] = Convert.ToInt32(pair.Value);
                    break;

            }
        }
    }

    public int getLevelBreakMid()
    {
        int MID = 0;
        int tableID = Singleton<MainPlayer>.Instance.relicRecord.getRelicTableID(itemID);
        if (tableID == 0)
        {
            return MID;
        }
        int attrID = Singleton<MainPlayer>.Instance.relicRecord.getAttrID(tableID);
        if (attrID == 0)
        {
            return MID;
        }
        // Row level-1 holds the data for the current level, so level 1 reads row 0. A non-zero
        // BreakMat means this level has a break step with that material.
        MID = CommonData.Instance.mRelicLvAttr.GetValue<int>(attrID, level - 1, "BreakMat");

        return MID;
    }
    public int getStarBreakMid()
    {
        int MID = 0;
        int tableID = Singleton<MainPlayer>.Instance.relicRecord.getRelicTableID(itemID);
        if (tableID == 0)
        {
            return MID;
        }
        int attrID = Singleton<MainPlayer>.Instance.relicRecord.getAttrID(tableID);
        if (attrID == 0)
        {
            return MID;
        }
        MID = CommonData.Instance.mRelicStarAttr.GetValue<int>(attrID, star - 1, "BreakMat");

        return MID;
    }

    public int getLevelCost()
    {
        int cost = 0;
        int tableID = Singleton<MainPlayer>.Instance.relicRecord.getRelicTableID(itemID);
        if (tableID == 0)
        {
            return cost;
        }
        int attrID = Singleton<MainPlayer>.Instance.relicRecord.getAttrID(tableID);
        if (attrID == 0)
        {
            return cost;
        }
        cost = CommonData.Instance.mRelicLvAttr.GetValue<int>(attrID, level - 1, "LvUPCost");

        return cost;
    }
    public int getStarCost()
    {
        int cost = 0;
        int tableID = Singleton<MainPlayer>.Instance.relicRecord.getRelicTableID(itemID);
        if (tableID == 0)
        {
            return cost;
        }
        int attrID = Singleton<MainPlayer>.Instance.relicRecord.getAttrID(tableID);
        if (attrID == 0)
        {
            return cost;
        }
        cost = CommonData.Instance.mRelicStarAttr.GetValue<int>(attrID, star - 1, "LvUPCost");

        return cost;
    }
    /// <summary>
    /// A break is pending only when the current row has a break material and the matching flag is
    /// still false.
    /// </summary>
    public bool IsNeedLvBreak()
    {
        return getLevelBreakMid() != 0 && (!this.levelBreak);
    }
    public bool IsNeedStarBreak()
    {
        return getStarBreakMid() != 0 && (!this.starBreak);
    }

    public int getLevelRate()
    {
        int rate = 0;
        int tableID = Singleton<MainPlayer>.Instance.relicRecord.getRelicTableID(itemID);
        if (tableID == 0)
        {
            return rate;
        }
        int attrID = Singleton<MainPlayer>.Instance.relicRecord.getAttrID(tableID);
        if (attrID == 0)
        {
            return rate;
        }
        rate = CommonData.Instance.mRelicLvAttr.GetValue<int>(attrID, level - 1, "LvUPRate");

        return rate;
    }
    public int getStarRate()
    {
        int rate = 0;
        int tableID = Singleton<MainPlayer>.Instance.relicRecord.getRelicTableID(itemID);
        if (tableID == 0)
        {
            return rate;
        }
        int attrID = Singleton<MainPlayer>.Instance.relicRecord.getAttrID(tableID);
        if (attrID == 0)
        {
            return rate;
        }
        rate = CommonData.Instance.mRelicStarAttr.GetValue<int>(attrID, star - 1, "LvUPRate");

        return rate;
    }

    private HeroData.EMainAttr getMainAttr()
    {
        HeroData.EMainAttr attr = HeroData.EMainAttr.Agi;
        var tableID = Singleton<MainPlayer>.Instance.relicRecord.getRelicTableID(itemID);
        // Unlike the other getters, this has no zero-id check; the table's MainAttr value is cast
        // straight to the enum.
        attr = (HeroData.EMainAttr)CommonData.Instance.mRelic.GetValue<int>(tableID, "MainAttr");
        return attr;
    }
    /// <summary>
    /// Only the four attributes handled here have localized names; any other value gives an empty
    /// string.
    /// </summary>
    public string DattrString()
    {
        if (mainAttr == HeroData.EMainAttr.Str)
            return Localization.Get("UI290007");
        else if (mainAttr == HeroData.EMainAttr.Agi)
            return Localization.Get("UI290008");
        else if (mainAttr == HeroData.EMainAttr.Int)
            return Localization.Get("UI290009");
        else if (mainAttr == HeroData.EMainAttr.Vit)
            return Localization.Get("UI290010");
        return string.Empty;
    }

    /// <summary>
    /// The maximum level is the number of rows under attrID in the level table; getMaxStar counts
    /// rows in the star table the same way.
    /// </summary>
    public int getMaxLevel()
    {
        int tableID = Singleton<MainPlayer>.Instance.relicRecord.getRelicTableID(itemID);
        int attrID = Singleton<MainPlayer>.Instance.relicRecord.getAttrID(tableID);
        return CommonData.Instance.mRelicLvAttr.GetIDCount(attrID);
    }

    public int getMaxStar()
    {
        int tableID = Singleton<MainPlayer>.Instance.relicRecord.getRelicTableID(itemID);
        int attrID = Singleton<MainPlayer>.Instance.relicRecord.getAttrID(tableID);
        return CommonData.Instance.mRelicStarAttr.GetIDCount(attrID);
    }

    /// <summary>
    /// Finds the level of the next break point after the current level. Row index level is the row
    /// after the current one, since the current row is level-1.
    /// </summary>
    public int getnextBreakLevel()
    {
        int tableID = Singleton<MainPlayer>.Instance.relicRecord.getRelicTableID(itemID);
        int attrID = Singleton<MainPlayer>.Instance.relicRecord.getAttrID(tableID);
        int count = CommonData.Instance.mRelicLvAttr.GetIDCount(attrID);
        // For example, with level 3 and 10 rows, rows 3 to 9 are scanned. The first row with a
        // non-zero BreakMat gives its RelicLV. If none has one, i reaches 10 and the count is
        // returned.
        for (int i = this.level; i <= count; i++)
        {
            if (i == count)
            {
                return count;
            }
            if (CommonData.Instance.mRelicLvAttr.GetValue<int>(attrID, i, "BreakMat") != 0)
            {
                return CommonData.Instance.mRelicLvAttr.GetValue<int>(attrID, i, "RelicLV");
            }
        }
        // Reached only when level is above the row count, because the loop then does not run.
        return 0;
    }
}
