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
    private int m_iPower;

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

    /// <summary>
    /// The hero's own power (RefreshPower), without what team level, chess board, relics and
    /// fetters add (m_OtherAddPower).
    /// </summary>
    public int Power
    {
        get
        {
            RefreshPower();
            return m_iPower;
        }
    }

    public int HP
    {
        get { return Mathf.RoundToInt(GetOneTypeHeroAttrbute(ItemAttribute.HP, false) * 100); }
    }

    public int MP
    {
        get { return Mathf.RoundToInt(GetOneTypeHeroAttrbute(ItemAttribute.MP, false) * 100); }
    }

    /// <summary>
    /// The rank's HeroAttribute STR, plus the star's growth for each level past the first.
    /// </summary>
    public int OriSTR
    {
        get { return _OriAttr(_BaseAttribute().m_iStr, m_HeroStarGrow.m_fStrUp); }
    }

    public int OriAGI
    {
        get { return _OriAttr(_BaseAttribute().m_iAgi, m_HeroStarGrow.m_fAgiUp); }
    }

    public int OriINT
    {
        get { return _OriAttr(_BaseAttribute().m_iInt, m_HeroStarGrow.m_fIntUp); }
    }

    public int OriVIT
    {
        get { return _OriAttr(_BaseAttribute().m_iVit, m_HeroStarGrow.m_fVitUp); }
    }

    /// <summary>
    /// Exp to fill the hero's level: the HeroExp table's row of the level, column "HeroExp" + the
    /// hero's exp type.
    /// </summary>
    public int MaxExp
    {
        get { return CommonData.Instance.mHeroExpTable.GetValue<int>(m_iLevel, "HeroExp" + m_HeroData.m_iExpType, 0); }
    }

    private HeroAttribute _BaseAttribute()
    {
        return new HeroAttribute(m_iHeroID, m_iRank);
    }

    private int _OriAttr(int baseValue, float grow)
    {
        return baseValue + (int)(grow * (m_iLevel - 1));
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

    /// <summary>
    /// Sprite of the main attribute's icon, e.g. "MainAttr_Str".
    /// </summary>
    public string MainAttrIconName
    {
        get { return "MainAttr_" + m_HeroData.m_eMainAttr; }
    }

    /// <summary>
    /// The name (with the title when withTitle is set) in the rank's colour, followed by "+N" for
    /// the rank's step inside its colour (rank 3 is green +1, rank 6 blue +2), and the rank's text
    /// when withRank is set.
    /// </summary>
    public string ColorNamePlus(bool withRank = false, bool withTitle = false)
    {
        int plus = m_iRank - s_RankColorStart[Math.Min(StarRankOfRank(m_iRank), s_RankColorStart.Length - 1)];
        string text = ColorString + (withTitle ? Title(false) : Name) + (plus > 0 ? "+" + plus : string.Empty) + "[-]";
        if (withRank)
        {
            text += " " + GetHeroRankText(m_iRank, true);
        }
        return text;
    }

    // The first rank of each colour of CommonData.GetHeroRankColorString: white, green, blue,
    // purple, gold.
    private static readonly int[] s_RankColorStart = { 1, 2, 4, 7, 12 };

    private static int StarRankOfRank(int rank)
    {
        int colour = 0;
        while (colour + 1 < s_RankColorStart.Length && rank >= s_RankColorStart[colour + 1])
        {
            ++colour;
        }
        return colour;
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
        if (m_iLevel >= maxLevel)
        {
            return false;
        }
        m_iEXP += exp;
        while (m_iLevel < maxLevel && MaxExp > 0 && m_iEXP >= MaxExp)
        {
            m_iEXP -= MaxExp;
            ++m_iLevel;
        }
        if (m_iLevel >= maxLevel)
        {
            // What is left over at the cap is lost.
            m_iEXP = 0;
        }
        return true;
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

    /// <summary>
    /// Power that the team level's attributes give this hero.
    /// </summary>
    public int GetLevelTeamAddPower(int teamLevel)
    {
        return (int)GetPowerByDict(GetFixedAttrForPower(m_HeroData.m_eMainAttr, GetTeamPowerAttr(teamLevel)), MainItemAttr());
    }

    /// <summary>
    /// The raw attributes: the rank's HeroAttribute with the Ori four, what the worn equipment (at
    /// its enchance level) and parts add, and m_HeroOtherAddAttribute when withOtherAdd is set.
    /// </summary>
    public Dictionary<ItemAttribute, int> GetAttrbuteDict(bool withOtherAdd)
    {
        HeroAttribute a = _BaseAttribute();
        Dictionary<ItemAttribute, int> dict = new Dictionary<ItemAttribute, int>
        {
            { ItemAttribute.Str, OriSTR }, { ItemAttribute.Dex, OriAGI }, { ItemAttribute.Int, OriINT }, { ItemAttribute.Vit, OriVIT },
            { ItemAttribute.AD, a.m_iAD }, { ItemAttribute.AD_Penetrate, a.m_iADBreak }, { ItemAttribute.AD_Crit_Damage, a.m_iADCriticalDamage },
            { ItemAttribute.AD_Life_Steal, a.m_iADLifeSteal }, { ItemAttribute.AP, a.m_iAP }, { ItemAttribute.AP_Penetrate, a.m_iAPBreak },
            { ItemAttribute.AP_Crit_Damage, a.m_iAPCriticalDamage }, { ItemAttribute.AP_Life_Steal, a.m_iAPLifeSteal },
            { ItemAttribute.Crit, a.m_iCritical }, { ItemAttribute.CR, a.m_iCR }, { ItemAttribute.AS, a.m_iAttackSpeed },
            { ItemAttribute.AR, a.m_iADDef }, { ItemAttribute.MR, a.m_iAPDef }, { ItemAttribute.RR, a.m_iToughness },
            { ItemAttribute.HP, a.m_iHP }, { ItemAttribute.MP, a.m_iMP }, { ItemAttribute.HP_Restore, a.m_iHPRecovery },
            { ItemAttribute.MP_Restore, a.m_iMPRecovery }, { ItemAttribute.CD_Reduce, a.m_iCDReduce },
            { ItemAttribute.R_HP_Per_Kill, a.m_iHPKillRecovery }, { ItemAttribute.R_MP_Per_Kill, a.m_iMPKillRecovery },
            { ItemAttribute.Buff_Heal, a.m_iHealUp }, { ItemAttribute.Cost_Reduce, a.m_iCostDown },
        };
        for (int i = 0; i < m_listEquipment.Count; ++i)
        {
            if (m_listEquipment[i].m_bEquip && m_HeroEquipment.m_iItemID[i] != 0)
            {
                _AddAttr(dict, new Item(m_HeroEquipment.m_iItemID[i].ToString(), 1).GetAttr(m_listEquipment[i].m_iLevel, true));
            }
        }
        for (int i = 0; i < m_listParts.Count; ++i)
        {
            if (m_listParts[i].IsEquiped())
            {
                _AddAttr(dict, m_listParts[i].GetItem().GetAttr(m_listParts[i].m_iLevel, true));
            }
        }
        if (withOtherAdd)
        {
            _AddAttr(dict, m_HeroOtherAddAttribute);
        }
        return dict;
    }

    private static void _AddAttr(Dictionary<ItemAttribute, int> dict, Dictionary<ItemAttribute, int> add)
    {
        foreach (KeyValuePair<ItemAttribute, int> pair in add)
        {
            int value;
            dict.TryGetValue(pair.Key, out value);
            dict[pair.Key] = value + pair.Value;
        }
    }

    /// <summary>
    /// One attribute as the hero has it: the raw attributes (GetAttrbuteDict) with what STR, AGI,
    /// INT and VIT add to the derived ones (CalculateAttr), in whole units (the dictionary's
    /// hundredths over 100).
    /// </summary>
    public float GetOneTypeHeroAttrbute(ItemAttribute type, bool withOtherAdd = true)
    {
        int value;
        GetFixedAttrForPower(m_HeroData.m_eMainAttr, GetAttrbuteDict(withOtherAdd)).TryGetValue(type, out value);
        return value / 100f;
    }

    /// <summary>
    /// The player's own bonuses: team level, chess board, relics and fetters of MainPlayer.
    /// </summary>
    public void GetOtherAddAttrbute(bool formation)
    {
        MainPlayer player = Singleton<MainPlayer>.Instance;
        m_HeroOtherAddAttribute.Clear();
        Dictionary<ItemAttribute, int> dict = GetTeamPowerAttr(player.teamPowerLevel);
        player.ChessBoardList.getChessBoardAttr(player.ChessBoardList.ChessBoardData, ref dict);
        player.relicRecord.getAllAttr(ref dict, m_HeroData.m_eMainAttr);
        player.fetterManager.getFetterAttribute(this, m_iHeroID, ref dict);
        _SetOtherAdd(dict, formation);
    }

    /// <summary>
    /// An opponent's bonuses as a reply gives them: team level, the chess board's attributes by
    /// name, relics and fetters.
    /// </summary>
    public void GetOtherAddAttrbute(int teamLevel, Dictionary<string, object> chessRecord, Dictionary<int, Relic> relicMap,
        Dictionary<int, List<Fetter>> fetterRecord, bool formation)
    {
        m_HeroOtherAddAttribute.Clear();
        Dictionary<ItemAttribute, int> dict = GetTeamPowerAttr(teamLevel);
        if (chessRecord != null)
        {
            foreach (KeyValuePair<string, object> pair in chessRecord)
            {
                _AddAttr(dict, new Dictionary<ItemAttribute, int> { { CommonData.Instance.GetAttrType(pair.Key), Convert.ToInt32(pair.Value) } });
            }
        }
        Singleton<MainPlayer>.Instance.relicRecord.getAllAttr(ref dict, m_HeroData.m_eMainAttr, relicMap);
        Singleton<MainPlayer>.Instance.fetterManager.getFetterAttribute(this, m_iHeroID, fetterRecord, ref dict);
        _SetOtherAdd(dict, formation);
    }

    // The formation's bonus (FormationPVPInfor.adddict) joins when formation is set.
    private void _SetOtherAdd(Dictionary<ItemAttribute, int> dict, bool formation)
    {
        dict.Remove(ItemAttribute.None);
        if (formation)
        {
            _AddAttr(dict, Singleton<MainPlayer>.Instance.FormationPVPInfor.adddict);
        }
        _AddAttr(m_HeroOtherAddAttribute, dict);
    }

    /// <summary>
    /// Power of the player's own bonuses (team level, chess board, relics, fetters), kept in
    /// m_OtherAddPower.
    /// </summary>
    public int GetOtherAddPower()
    {
        MainPlayer player = Singleton<MainPlayer>.Instance;
        m_OtherAddPower = GetLevelTeamAddPower(player.teamPowerLevel)
            + player.ChessBoardList.getChessBoardPower(true, MainItemAttr(), m_HeroData.m_eMainAttr)
            + player.relicRecord.getAllPower(m_HeroData.m_eMainAttr)
            + player.fetterManager.getFetterPower(m_iHeroID);
        return m_OtherAddPower;
    }

    /// <summary>
    /// An opponent's bonus power: its team level, chess board power and relics.
    /// </summary>
    public int GetOtherAddPower(int teamLevel, int chessPower, Dictionary<int, Relic> relicMap)
    {
        m_OtherAddPower = GetLevelTeamAddPower(teamLevel) + chessPower
            + Singleton<MainPlayer>.Instance.relicRecord.getAllPower(relicMap, m_HeroData.m_eMainAttr);
        return m_OtherAddPower;
    }

    /// <summary>
    /// Recomputes Power from the hero's numbers: the power of its attributes (GetPowerByDict over
    /// GetFixedAttrForPower) and its skill levels, AddHeroSkillPower for each PerHeroSkillPower levels.
    /// </summary>
    public void RefreshPower()
    {
        int skillLevels = 0;
        foreach (int level in m_iSkillLevel)
        {
            skillLevels += level;
        }
        int per = Math.Max(CommonData.Instance.PerHeroSkillPower, 1);
        m_iPower = (int)GetPowerByDict(GetFixedAttrForPower(m_HeroData.m_eMainAttr, GetAttrbuteDict(false)), MainItemAttr())
            + skillLevels * CommonData.Instance.AddHeroSkillPower / per;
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

    /// <summary>
    /// The colour step of a star (CommonData.GetHeroStarColorString): 1 star 0 (white), 2 green,
    /// 3 blue, 4 purple, 5 and up 4 (gold); 0 or less gives 0.
    /// </summary>
    public static int StarRank(int star)
    {
        return Math.Min(Math.Max(star - 1, 0), 4);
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

    /// <summary>
    /// The stars' sprite, one a star count ("HeroStar_3").
    /// </summary>
    public static string GetHeroStarSpriteName(int star)
    {
        return "HeroStar_" + star;
    }

    /// <summary>
    /// The card frame of the star's colour (StarRank), e.g. "HeroFrame_blue".
    /// </summary>
    public static string GetHeroStarTextureName(int star)
    {
        return "HeroFrame_" + CommonData.Instance.GetHeroStarColorString(star);
    }

    public static string GetHeroStarBackgroundName(int star)
    {
        return "HeroBottom_" + CommonData.Instance.GetHeroStarColorString(star);
    }

    public static string GetHeroStarTopRightName(int star)
    {
        return "HeroCorner_" + CommonData.Instance.GetHeroStarColorString(star);
    }

    /// <summary>
    /// What the team level gives every hero: the TeamPowerAttr row of the level, columns STR, DEX,
    /// INT and VIT; none below level 1.
    /// </summary>
    public static Dictionary<ItemAttribute, int> GetTeamPowerAttr(int teamLevel)
    {
        Dictionary<ItemAttribute, int> dict = new Dictionary<ItemAttribute, int>();
        foreach (string label in new[] { "STR", "DEX", "INT", "VIT" })
        {
            int value = CommonData.Instance.mTeamPowerAttr.GetValue<int>(teamLevel, label, 0);
            if (value != 0)
            {
                dict.Add(CommonData.Instance.GetAttrType(label), value);
            }
        }
        return dict;
    }

    /// <summary>
    /// The attributes as they count for power: a copy of attr whose AD, AP, HP, AR, MR, CR,
    /// penetrations and Crit take what STR, AGI, INT and VIT add to them (CalculateAttr), as
    /// CommonData.GetChangePower turns them, each present even when attr lacks it.
    /// </summary>
    public static Dictionary<ItemAttribute, int> GetFixedAttrForPower(HeroData.EMainAttr mainAttr, Dictionary<ItemAttribute, int> attr)
    {
        Dictionary<ItemAttribute, int> dict = new Dictionary<ItemAttribute, int>(attr);
        foreach (ItemAttribute key in new[] { ItemAttribute.Str, ItemAttribute.Dex, ItemAttribute.Int, ItemAttribute.Vit, ItemAttribute.AD,
            ItemAttribute.AP, ItemAttribute.HP, ItemAttribute.AR, ItemAttribute.MR, ItemAttribute.CR, ItemAttribute.AD_Penetrate,
            ItemAttribute.AP_Penetrate, ItemAttribute.Crit })
        {
            if (!dict.ContainsKey(key))
            {
                dict.Add(key, 0);
            }
        }
        int str = dict[ItemAttribute.Str];
        int agi = dict[ItemAttribute.Dex];
        int inte = dict[ItemAttribute.Int];
        int vit = dict[ItemAttribute.Vit];
        dict[ItemAttribute.AD] = CalculateAttr.CalculateAD(dict[ItemAttribute.AD], mainAttr, str, inte, agi, vit);
        dict[ItemAttribute.AP] = CalculateAttr.CalculateAP(dict[ItemAttribute.AP], mainAttr, str, inte, agi, vit);
        dict[ItemAttribute.HP] = CalculateAttr.CalculateHP(dict[ItemAttribute.HP], mainAttr, str, vit, agi, inte);
        dict[ItemAttribute.AR] = (int)CalculateAttr.CalculateAR(dict[ItemAttribute.AR], str, vit, agi);
        dict[ItemAttribute.MR] = (int)CalculateAttr.CalculateMR(dict[ItemAttribute.MR], inte, str, agi);
        dict[ItemAttribute.CR] = CalculateAttr.CalculateCR(dict[ItemAttribute.CR], inte, agi, vit);
        dict[ItemAttribute.AD_Penetrate] = CalculateAttr.CalculateARP(dict[ItemAttribute.AD_Penetrate], agi, str, vit);
        dict[ItemAttribute.AP_Penetrate] = CalculateAttr.CalculateMRP(dict[ItemAttribute.AP_Penetrate], agi, inte, vit);
        dict[ItemAttribute.Crit] = CalculateAttr.CalculateCRI(dict[ItemAttribute.Crit], agi);
        return dict;
    }

    /// <summary>
    /// Power of the attributes: the ATK, DEF and HEAL rows of the HeroPower table, each truncated
    /// before they are summed.
    /// </summary>
    public static float GetPowerByDict(Dictionary<ItemAttribute, int> attr, ItemAttribute mainType)
    {
        return (int)CommonData.Instance.GetPowerByKey("ATK", attr, mainType) + (int)CommonData.Instance.GetPowerByKey("DEF", attr, mainType)
            + (int)CommonData.Instance.GetPowerByKey("HEAL", attr, mainType);
    }
}
