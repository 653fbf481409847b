using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One hero the player owns (or an opponent's hero read from a server reply): its table data,
/// level, rank, star, skills, skins, wings, equipment slots and parts.
/// </summary>
public class Hero : IComparable<Hero>
{
    /// <summary>
    /// One equipment slot of the hero: whether it is filled and its enchance level and exp.
    /// </summary>
    public class Equipment
    {
        public bool m_bEquip;
        public int m_iLevel;
        public int m_iExp;
    }

    /// <summary>
    /// One part slot of the hero: the item ID in it (empty when none) and its enchance level.
    /// </summary>
    public class Part
    {
        public string ID = string.Empty;
        public int m_iLevel;
        public int m_iExp;

        public bool IsEquiped()
        {
            return !string.IsNullOrEmpty(ID) && ID != "0";
        }

        public Item GetItem()
        {
            if (!IsEquiped())
            {
                return null;
            }
            Item item = new Item(ID, 1);
            item.SetEnchance(m_iLevel, m_iExp);
            return item;
        }
    }

    public int m_iHeroID;
    public int m_iLevel = 1;
    public int m_iEXP;
    public int m_iRank = 1;
    public int m_iStar = 1;
    public int[] m_iSkillLevel = new int[4];
    public int m_iNowskin;
    public int m_iNowWing;
    public List<int> m_iSkinState = new List<int>();
    public List<int> m_iWing = new List<int>();
    public string m_Title = string.Empty;
    public int m_OtherAddPower;

    public HeroData m_HeroData;
    public HeroEquipment m_HeroEquipment;
    public HeroParts m_HeroParts;
    public HeroStarGrow m_HeroStarGrow;
    public List<Equipment> m_listEquipment = new List<Equipment>();
    public List<Part> m_listParts = new List<Part>();
    public Dictionary<ItemAttribute, int> m_HeroOtherAddAttribute = new Dictionary<ItemAttribute, int>();

    public Hero(int id)
        : this(id, 1, 1, 0)
    {
    }

    public Hero(int id, int rank, int level, int star)
    {
        m_iHeroID = id;
        m_iRank = rank;
        m_iLevel = level;
        m_HeroData = new HeroData(id);
        m_iStar = star > 0 ? star : m_HeroData.m_iStartStar;
        for (int i = 0; i < m_iSkillLevel.Length; ++i)
        {
            m_iSkillLevel[i] = 1;
        }
        for (int i = 0; i < HeroEquipment.EQUIPMENT_COUNT; ++i)
        {
            m_listEquipment.Add(new Equipment());
        }
        _InitTables();
        for (int i = 0; i < m_HeroParts.m_dictParts.Count; ++i)
        {
            m_listParts.Add(new Part());
        }
    }

    /// <summary>
    /// Reads a hero map of a server reply: "id", "rk", "level", "star", and when present "exp",
    /// "nowskin", "nowwing", "skill" (list of levels), "skin" and "wing" (lists of IDs), "equip"
    /// (per equipment slot {"equip", "level", "exp"}) and "parts" (per part slot {"id", "level",
    /// "exp"}).
    /// </summary>
    public Hero(Dictionary<string, object> dict)
        : this(Convert.ToInt32(dict["id"]), _GetInt(dict, "rk", 1), _GetInt(dict, "level", 1), _GetInt(dict, "star", 0))
    {
        m_iEXP = _GetInt(dict, "exp", 0);
        m_iNowskin = _GetInt(dict, "nowskin", 0);
        m_iNowWing = _GetInt(dict, "nowwing", 0);
        List<object> skills = dict.ContainsKey("skill") ? dict["skill"] as List<object> : null;
        if (skills != null)
        {
            for (int i = 0; i < skills.Count && i < m_iSkillLevel.Length; ++i)
            {
                m_iSkillLevel[i] = Convert.ToInt32(skills[i]);
            }
        }
        _ReadIntList(dict, "skin", m_iSkinState);
        _ReadIntList(dict, "wing", m_iWing);
        List<object> equips = dict.ContainsKey("equip") ? dict["equip"] as List<object> : null;
        for (int i = 0; equips != null && i < equips.Count && i < m_listEquipment.Count; ++i)
        {
            Dictionary<string, object> e = equips[i] as Dictionary<string, object>;
            m_listEquipment[i].m_bEquip = _GetInt(e, "equip", 0) != 0;
            m_listEquipment[i].m_iLevel = _GetInt(e, "level", 0);
            m_listEquipment[i].m_iExp = _GetInt(e, "exp", 0);
        }
        List<object> parts = dict.ContainsKey("parts") ? dict["parts"] as List<object> : null;
        for (int i = 0; parts != null && i < parts.Count && i < m_listParts.Count; ++i)
        {
            Dictionary<string, object> p = parts[i] as Dictionary<string, object>;
            m_listParts[i].ID = p.ContainsKey("id") ? Convert.ToString(p["id"]) : string.Empty;
            m_listParts[i].m_iLevel = _GetInt(p, "level", 0);
            m_listParts[i].m_iExp = _GetInt(p, "exp", 0);
        }
    }

    public Hero(Hero other)
    {
        m_iHeroID = other.m_iHeroID;
        m_iLevel = other.m_iLevel;
        m_iEXP = other.m_iEXP;
        m_iRank = other.m_iRank;
        m_iStar = other.m_iStar;
        m_iSkillLevel = (int[])other.m_iSkillLevel.Clone();
        m_iNowskin = other.m_iNowskin;
        m_iNowWing = other.m_iNowWing;
        m_iSkinState = new List<int>(other.m_iSkinState);
        m_iWing = new List<int>(other.m_iWing);
        m_Title = other.m_Title;
        m_OtherAddPower = other.m_OtherAddPower;
        m_HeroData = other.m_HeroData;
        foreach (Equipment e in other.m_listEquipment)
        {
            m_listEquipment.Add(new Equipment { m_bEquip = e.m_bEquip, m_iLevel = e.m_iLevel, m_iExp = e.m_iExp });
        }
        foreach (Part p in other.m_listParts)
        {
            m_listParts.Add(new Part { ID = p.ID, m_iLevel = p.m_iLevel, m_iExp = p.m_iExp });
        }
        m_HeroOtherAddAttribute = new Dictionary<ItemAttribute, int>(other.m_HeroOtherAddAttribute);
        _InitTables();
    }

    private void _InitTables()
    {
        m_HeroEquipment = new HeroEquipment(m_iHeroID, m_iRank);
        m_HeroParts = new HeroParts(m_iHeroID);
        m_HeroStarGrow = new HeroStarGrow(m_iHeroID, m_iStar);
    }

    private static int _GetInt(Dictionary<string, object> dict, string key, int defaultValue)
    {
        return dict.ContainsKey(key) && dict[key] != null ? Convert.ToInt32(dict[key]) : defaultValue;
    }

    private static void _ReadIntList(Dictionary<string, object> dict, string key, List<int> list)
    {
        List<object> values = dict.ContainsKey(key) ? dict[key] as List<object> : null;
        if (values == null)
        {
            return;
        }
        foreach (object v in values)
        {
            list.Add(Convert.ToInt32(v));
        }
    }

    public int CompareTo(Hero other)
    {
        if (other == null)
        {
            return -1;
        }
        if (Power != other.Power)
        {
            return other.Power.CompareTo(Power);
        }
        return m_iHeroID.CompareTo(other.m_iHeroID);
    }

    public string Name
    {
        get { return Localization.Get(m_HeroData.m_iNameID); }
    }

    public int SkinID
    {
        get { return m_iNowskin != 0 ? m_iNowskin : m_iHeroID; }
    }

    /// <summary>
    /// The hero's title (when it has one) and name, in the hero's colour when withColor is set.
    /// </summary>
    public string Title(bool withColor = true)
    {
        string title = string.IsNullOrEmpty(m_Title) ? Name : Localization.Get(m_Title) + Name;
        return withColor ? ColorString + title + "[-]" : title;
    }

    public int Star
    {
        get { return m_iStar; }
    }

    public int Power
    {
        get { throw new System.NotImplementedException(); }
    }

    public int HP
    {
        get { throw new System.NotImplementedException(); }
    }

    public int MP
    {
        get { throw new System.NotImplementedException(); }
    }

    public int OriSTR
    {
        get { throw new System.NotImplementedException(); }
    }

    public int OriAGI
    {
        get { throw new System.NotImplementedException(); }
    }

    public int OriINT
    {
        get { throw new System.NotImplementedException(); }
    }

    public int OriVIT
    {
        get { throw new System.NotImplementedException(); }
    }

    public int MaxExp
    {
        get { throw new System.NotImplementedException(); }
    }

    /// <summary>
    /// Soul items to go from this star to the next: the StarUpCost setting's entry for the star,
    /// 0 past the list's end.
    /// </summary>
    public int StarUpCost
    {
        get
        {
            List<int> costs = CommonData.Instance.HeroStarUpCost;
            return m_iStar < costs.Count ? costs[m_iStar] : 0;
        }
    }

    /// <summary>
    /// Soul items to summon the hero at its table start star.
    /// </summary>
    public int CreateSoulItemValue
    {
        get { return GetUsedSoulItem(m_HeroData.m_iStartStar); }
    }

    /// <summary>
    /// The colour of the hero's rank, as ColorString gives it.
    /// </summary>
    public Color Color
    {
        get
        {
            string hex = ColorString.Substring(1, 6);
            return new Color(Convert.ToInt32(hex.Substring(0, 2), 16) / 255f,
                Convert.ToInt32(hex.Substring(2, 2), 16) / 255f,
                Convert.ToInt32(hex.Substring(4, 2), 16) / 255f);
        }
    }

    /// <summary>
    /// The colour tag of the hero's rank (CommonData.GetHeroRankColorString), e.g. "[00BBFF]".
    /// </summary>
    public string ColorString
    {
        get { return CommonData.Instance.GetColorString(CommonData.Instance.GetHeroRankColorString(m_iRank)); }
    }

    public string ColorName
    {
        get { return ColorString + Name + "[-]"; }
    }

    public string MainAttrIconName
    {
        get { throw new System.NotImplementedException(); }
    }

    public string ColorNamePlus(bool withRank = false, bool withTitle = false)
    {
        throw new System.NotImplementedException();
    }

    public ItemAttribute MainItemAttr()
    {
        switch (m_HeroData.m_eMainAttr)
        {
            case HeroData.EMainAttr.Agi:
                return ItemAttribute.Dex;
            case HeroData.EMainAttr.Int:
                return ItemAttribute.Int;
            case HeroData.EMainAttr.Vit:
                return ItemAttribute.Vit;
            default:
                return ItemAttribute.Str;
        }
    }

    /// <summary>
    /// The highest rank with a row in the HeroEquipment table for the hero, 0 when it has none.
    /// </summary>
    public int MaxRank()
    {
        int max = 0;
        if (CommonData.Instance.mHeroEquipmentTable.HasKey(m_iHeroID))
        {
            foreach (int rank in CommonData.Instance.mHeroEquipmentTable.GetID2List(m_iHeroID))
            {
                max = Math.Max(max, rank);
            }
        }
        return max;
    }

    /// <summary>
    /// The level a skill can reach at the hero's rank: the MaxHeroSkillLevel setting's entry for
    /// the rank, its last entry past the list's end. Every slot shares the rank's cap.
    /// </summary>
    public int MaxSkillLevel(int slot = 0)
    {
        List<int> levels = CommonData.Instance.HeroSkillLevel;
        if (levels.Count == 0)
        {
            return 0;
        }
        return levels[Math.Min(Math.Max(m_iRank - 1, 0), levels.Count - 1)];
    }

    /// <summary>
    /// Adds exp and levels up while the exp fills a level, up to maxLevel. Returns false when the
    /// hero is already at maxLevel.
    /// </summary>
    public bool AddExp(int exp, int maxLevel)
    {
        throw new System.NotImplementedException();
    }

    public void StarUp(int star)
    {
        m_iStar = star;
        m_HeroStarGrow = new HeroStarGrow(m_iHeroID, m_iStar);
    }

    public void ChangeSKin(int skinID)
    {
        m_iNowskin = skinID;
    }

    public Item GetPart(int index)
    {
        return m_listParts[index].GetItem();
    }

    public int GetSummonCost()
    {
        return CreateSoulItemValue;
    }

    /// <summary>
    /// Soul items spent to reach the star: the StarUpCost setting's entries below it summed, as
    /// UIHeroView counts a summon. A star past the list's end gives 0.
    /// </summary>
    public int GetUsedSoulItem(int star)
    {
        List<int> costs = CommonData.Instance.HeroStarUpCost;
        int count = 0;
        if (star < costs.Count)
        {
            for (int i = 0; i < star; ++i)
            {
                count += costs[i];
            }
        }
        return count;
    }

    public int GetLevelTeamAddPower(int teamLevel)
    {
        throw new System.NotImplementedException();
    }

    public float GetOneTypeHeroAttrbute(ItemAttribute type, bool withOtherAdd = true)
    {
        throw new System.NotImplementedException();
    }

    public void GetOtherAddAttrbute(bool formation)
    {
        throw new System.NotImplementedException();
    }

    public void GetOtherAddAttrbute(int teamLevel, Dictionary<string, object> chessRecord, Dictionary<int, Relic> relicMap,
        Dictionary<int, List<Fetter>> fetterRecord, bool formation)
    {
        throw new System.NotImplementedException();
    }

    public int GetOtherAddPower()
    {
        throw new System.NotImplementedException();
    }

    public int GetOtherAddPower(int teamLevel, int chessPower, Dictionary<int, Relic> relicMap)
    {
        throw new System.NotImplementedException();
    }

    public void RefreshPower()
    {
        throw new System.NotImplementedException();
    }

    public Dictionary<string, object> ToData()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("id", m_iHeroID);
        data.Add("rk", m_iRank);
        data.Add("level", m_iLevel);
        data.Add("star", m_iStar);
        data.Add("exp", m_iEXP);
        data.Add("nowskin", m_iNowskin);
        data.Add("nowwing", m_iNowWing);
        data.Add("skill", new List<object>(Array.ConvertAll(m_iSkillLevel, x => (object)x)));
        data.Add("skin", m_iSkinState.ConvertAll(x => (object)x));
        data.Add("wing", m_iWing.ConvertAll(x => (object)x));
        data.Add("equip", m_listEquipment.ConvertAll(e => (object)new Dictionary<string, object>
        {
            { "equip", e.m_bEquip ? 1 : 0 }, { "level", e.m_iLevel }, { "exp", e.m_iExp }
        }));
        data.Add("parts", m_listParts.ConvertAll(p => (object)new Dictionary<string, object>
        {
            { "id", p.ID }, { "level", p.m_iLevel }, { "exp", p.m_iExp }
        }));
        return data;
    }

    public static int StarRank(int star)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// The rank's title, text "UI40" + the two-digit rank (as UIHeroRankItem shows it), in the
    /// rank's colour when withColor is set.
    /// </summary>
    public static string GetHeroRankText(int rank, bool withColor = false)
    {
        string text = Localization.Get("UI40" + rank.ToString("00"));
        if (withColor)
        {
            text = CommonData.Instance.GetColorString(CommonData.Instance.GetHeroRankColorString(rank)) + text + "[-]";
        }
        return text;
    }

    public static string GetHeroStarSpriteName(int star)
    {
        throw new System.NotImplementedException();
    }

    public static string GetHeroStarTextureName(int star)
    {
        throw new System.NotImplementedException();
    }

    public static string GetHeroStarBackgroundName(int star)
    {
        throw new System.NotImplementedException();
    }

    public static string GetHeroStarTopRightName(int star)
    {
        throw new System.NotImplementedException();
    }

    public static Dictionary<ItemAttribute, int> GetTeamPowerAttr(int teamLevel)
    {
        throw new System.NotImplementedException();
    }

    public static Dictionary<ItemAttribute, int> GetFixedAttrForPower(HeroData.EMainAttr mainAttr, Dictionary<ItemAttribute, int> attr)
    {
        throw new System.NotImplementedException();
    }

    public static float GetPowerByDict(Dictionary<ItemAttribute, int> attr, ItemAttribute mainType)
    {
        throw new System.NotImplementedException();
    }
}
