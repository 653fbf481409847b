/*
 * Builds an inventory item from an ID, reading its row from the shared item table in CommonData,
 * and derives display, price, enhancement, attribute and power values from it. The ID's first six
 * digits pick the table row; in longer IDs the next two digits give a rank, the next two a title,
 * and for generated equipment the characters from index 10 hold per-attribute multipliers. All
 * three ID constructors go through _Init, which fills the fields from the tables. Several getters
 * cache their results in fields the first time they run. Attribute dictionaries from GetAttr or
 * GetAttrMinorMax feed both the power scoring (ChangeAttribute, then CalculatePowerByKey) and the
 * colored text built by the attribute-string methods.
 */
using System.Collections.Generic;
using static Hero;

public class Item : System.IComparable<Item>
{
    /// <summary>
    /// Full ID string that _Init parses; its length decides which extra fields are read from it.
    /// </summary>
    public string ID;
    /// <summary>
    /// Row key into the item table: the first six digits of ID, or the whole ID when it is shorter
    /// than six characters.
    /// </summary>
    public int tableID;
    public string Icon;
    /// <summary>
    /// Raw large icon read from the table; BigIcon falls back to Icon when this is null or empty.
    /// </summary>
    string _BigIcon;
    public string Drop_Model;
    public ItemType Type;
    public int UseLevel;
    /// <summary>
    /// Quality string as stored by the Quality setter, which adds "_1" to single-character values.
    /// </summary>
    public string _Rank;
    /// <summary>
    /// Current enhancement level and experience; they change only through SetEnchance.
    /// </summary>
    int m_EnchanceLevel;
    int m_EnchanceExp;

    public string Name;
    public string OriName;
    public string EffectInfo;
    public string Descript;

    /// <summary>
    /// Amount is this stack's count, while MaxAmount is the stack limit read from
    /// Item_StackCountLimit.
    /// </summary>
    public int Amount;
    public int MaxAmount;
    public int Part;
    public int Item_SubType;
    public int ExtentionValue;


    /// <summary>
    /// -1 marks a price not loaded yet; the getters then read the table lazily.
    /// </summary>
    private int _Price = -1;
    private int _Price_Combine = -1;
    /// <summary>
    /// Base enhancement experience from Item_EnchanceExp; EnchanceAddExp scales it for new
    /// equipment.
    /// </summary>
    int _EnchanceAddExp;
    /// <summary>
    /// Defaults to 5 and is used as is only when the ID has fewer than eight characters and the
    /// table has no row; otherwise _Init overwrites it.
    /// </summary>
    public int iRank = 5;


    public int iNewEquipType;
    public string TitleName = string.Empty;
    public string EquipTypeName;
    /// <summary>
    /// Two-digit title parsed from ID characters 8–9, present only when the ID has at least ten
    /// characters.
    /// </summary>
    public int iTitle;

    /// <summary>
    /// Maps a combine material ID to the count needed, filled by _Init in column order.
    /// </summary>
    public Dictionary<int, int> CombineMaterial = new Dictionary<int, int>();
    /// <summary>
    /// Per-enhancement-level caches for GetAttrMinorMax, keyed by level; MinAttr holds minimum
    /// rolls and MaxAttr maximum rolls.
    /// </summary>
    public Dictionary<int, Dictionary<ItemAttribute, int>> MinAttr = new Dictionary<int, Dictionary<ItemAttribute, int>>();
    public Dictionary<int, Dictionary<ItemAttribute, int>> MaxAttr = new Dictionary<int, Dictionary<ItemAttribute, int>>();
    //熔炼出的金额
    public int MeltingMoney;
    // 主掉落ID(用于找掉落道具的地点)
    public int DropItemID;
    /// <summary>
    /// Left null by TryGetValue when GetDrop has no entry for DropItemID, and never assigned when
    /// DropItemID is 0 or less.
    /// </summary>
    public List<int> DropPlace;

    /// <summary>
    /// Leaves every table-derived field at its default because _Init is not run; tableID stays 0.
    /// </summary>
    public Item()
    {
    }

	/// <summary>
	/// A non-numeric ID makes _Init throw a FormatException from Convert.ToInt32.
	/// </summary>
	public Item( string _ItemID, int _Amount = 1 )
	{
		ID = _ItemID;
		Amount = _Amount;
		_Init();
	}

    /// <summary>
    /// Converts the number to a string so it takes the same parsing path as the string constructor.
    /// </summary>
    public Item(int _ItemID, int _Amount = 1)
    {
        ID = _ItemID.ToString();
        Amount = _Amount;
        _Init();
    }

	/// <summary>
	/// Reads only the "itemID" and "amount" keys and ignores the rest. Without "amount", Amount
	/// stays 0, not 1; without "itemID", ID stays null and _Init fails on ID.Length.
	/// </summary>
	public Item( Dictionary<string, object> dict )
	{
		foreach ( KeyValuePair<string, object> pair in dict )
		{
			switch ( pair.Key )
			{
				case "itemID":
					ID = pair.Value.ToString();
					break;
				case "amount":
					Amount = System.Convert.ToInt32( pair.Value );
					break;
			}
		}
		_Init();
	}

    /// <summary>
    /// Returns Icon when no big icon is set.
    /// </summary>
    public string BigIcon
    {
        get
        {
            if (string.IsNullOrEmpty(_BigIcon))
            {
                return Icon;
            }
            return _BigIcon;
        }
    }

    /// <summary>
    /// Any iRank above 9 reports "5_1" whatever _Rank holds; the setter stores "3" as "3_1" but
    /// keeps longer values such as "4_2" unchanged.
    /// </summary>
    public string Quality
    {
        get
        {
            //Rank表的5只到 对白金和紫金的特别处理
            if (iRank >9)
            {
                return "5_1";
            }
            return _Rank;
        }
        set { 
            if(value.Length==1)
                _Rank = value+"_1";
            else
            _Rank = value;
            }
    }
    public int EnchanceLevel
    {
        get { return m_EnchanceLevel; }
    }
    public int EnchanceExp
    {
        get { return m_EnchanceExp; }
    }
    /// <summary>
    /// Wraps Name in the rank color tag; the trailing "[-]" ends the color so text after it is
    /// unaffected.
    /// </summary>
    public string ColorName
    {
        get {
            return RankColorString + Name + "[-]";
        }
    }
    /// <summary>
    /// Only new equipment multiplies by rank; for example a base of 50 at iRank 4 gives 200, while
    /// other types return the base.
    /// </summary>
    public int EnchanceAddExp
    {
        get
        {
            int mul = 1;
            if (Type == ItemType.NewEquip)
                mul = iRank;
            return _EnchanceAddExp * mul;
        }
    }
    /// <summary>
    /// Loads Item_SellPrice on first read when the item has a table row and keeps it in _Price.
    /// With no row it returns 0 without caching. The setter also lets _Init store a rank-scaled
    /// price, which later reads return as is.
    /// </summary>
    public int Price
    {
        get
        {
            if (_Price == -1 && tableID > 0)
            {
                _Price = CommonData.Instance.mItemTable.GetValue<int>(tableID, "Item_SellPrice", 0);
            }
            if (_Price == -1)
            {
                return 0;
            }
            return _Price;
        }
        set
        {
            _Price = value;
        }
    }

    /// <summary>
    /// _Init assigns this directly from Item_CombinePrice; the lazy read covers items whose _Init
    /// returned early because the table had no row.
    /// </summary>
    public int Price_Combine
    {
        get
        {
            if (_Price_Combine == -1 && tableID > 0)
            {
                _Price_Combine = CommonData.Instance.mItemTable.GetValue<int>(tableID, "Item_CombinePrice", 0);
            }
            if (_Price_Combine == -1)
            {
                return 0;
            }
            return _Price_Combine;
        }
        set
        {
            _Price_Combine = value;
        }
    }

    /// <summary>
    /// Sorts higher ranks first and, within one rank, higher UseLevel first, because each
    /// comparison calls the other item's value against this one's; for example rank 5 comes before
    /// rank 3.
    /// </summary>
    public int CompareTo(Item value)
    {
        if (value.iRank == iRank)
        {
            return value.UseLevel.CompareTo(UseLevel);
        }
        return value.iRank.CompareTo(iRank);
    }

    /// <summary>
    /// 检测物品是否需要合成
    /// </summary>
    /// <returns></returns>
    public bool IsNeedCombine()
    {
        // Chips never need combining even if materials are listed; any other item needs it exactly
        // when it has at least one combine material.
        if (Type == ItemType.Chip)
        {
            return false;
        }
        return CombineMaterial.Count > 0;
    }

	/// <summary>
	/// Parses ID and then copies the table row into fields. For example, "12345603" gives tableID
	/// 123456 and iRank 3, and a ten-character ID adds iTitle from its last two digits.
	/// </summary>
	protected void _Init()
	{
        tableID = 0;
        if (ID.Length >= 6)
        {
            tableID = System.Convert.ToInt32(ID.Substring(0, 6));
            if (ID.Length >= 8)
            {
                iRank = System.Convert.ToInt32(ID.Substring(6, 2));
                if (ID.Length >= 10)
                {
                    iTitle = System.Convert.ToInt32(ID.Substring(8, 2));
                }
            }
        }
        else
        {
            // IDs shorter than six characters are used whole as the row key.
            tableID = System.Convert.ToInt32(ID);
        }

        // When the row is missing, every field below keeps its default and iRank keeps the value
        // parsed from the ID or its default of 5.
        if (!CommonData.Instance.mItemTable.HasKey(tableID))
            return;
		Icon = CommonData.Instance.mItemTable.GetValue<string>( tableID, "Item_Icon",null);
        _BigIcon = CommonData.Instance.mItemTable.GetValue<string>(tableID, "Item_bigIcon", null);
		Drop_Model = CommonData.Instance.mItemTable.GetValue<string>( tableID, "Item_DropModel",null);
		Type = (ItemType)CommonData.Instance.mItemTable.GetValue<int>( tableID, "Item_Type",0);
		UseLevel = CommonData.Instance.mItemTable.GetValue<int>( tableID, "Item_ItemLevel" ,0);
		MaxAmount = CommonData.Instance.mItemTable.GetValue<int>( tableID, "Item_StackCountLimit",0);
        // OriName holds a copy of the localized name as loaded here.
        Name = Localization.Get(CommonData.Instance.mItemTable.GetValue<string>(tableID, "Item_Name", string.Empty));
        OriName = Name;
		EffectInfo = Localization.Get(CommonData.Instance.mItemTable.GetValue<string>( tableID, "Item_EffectInfo",null));
		Descript = Localization.Get(CommonData.Instance.mItemTable.GetValue<string>( tableID, "Item_Description",null));
		Part = CommonData.Instance.mItemTable.GetValue<int>( tableID, "Item_Part" ,0);
		Item_SubType = CommonData.Instance.mItemTable.GetValue<int>( tableID, "Item_SubType",0);
		ExtentionValue = CommonData.Instance.mItemTable.GetValue<int>( tableID, "Item_ExtentionValue",0);
		_EnchanceAddExp = CommonData.Instance.mItemTable.GetValue<int>( tableID, "Item_EnchanceExp",0);
        Price_Combine = CommonData.Instance.mItemTable.GetValue<int>(tableID, "Item_CombinePrice", 0);
        
        iNewEquipType = CommonData.Instance.mItemTable.GetValue<int>(tableID, "EquipType",0);
        // Other item types take their rank from the table's Item_Rank, both as a number and as the
        // Quality string. New equipment instead adds 1 to the rank parsed from the ID, so digits
        // "02" give iRank 3 and Quality "3_1".
        if (Type != ItemType.NewEquip)
        {
            iRank = CommonData.Instance.mItemTable.GetValue<int>(tableID, "Item_Rank", 1);
            Quality = CommonData.Instance.mItemTable.GetValue<string>(tableID, "Item_Rank", "1_1");
        }
        else
        {
            iRank += 1;
            Quality = iRank.ToString();
        }

        // Runs after the rank is final because both the drop model suffix and the price multiplier
        // depend on iRank. For example, a sell price of 100 at iRank 3 is stored as 300.
        if (iNewEquipType > 0)
        {
            SetDropModel();
            Price = Price * iRank;
        }

        MeltingMoney = CommonData.Instance.mItemTable.GetValue<int>(tableID, "Item_MeltingMoney", 0);
        
        // Subtype -3 takes its drop source from the extension value; every other subtype looks up
        // drops under its own tableID.
        int nExtType = CommonData.Instance.mItemTable.GetValue<int>(tableID, "Item_SubType", 0);
        switch (nExtType)
        {
            case -3://英雄碎片
                DropItemID = CommonData.Instance.mItemTable.GetValue<int>(tableID, "Item_ExtentionValue", 0);
                break;
            default:
                DropItemID = tableID;
                break;
        }

        if (DropItemID > 0)
        {
            CommonData.Instance.GetDrop.TryGetValue(DropItemID, out DropPlace);
        }
        // Walks the numbered columns Item_Combinematerial1, 2 and so on for as long as the table
        // defines each label, and stops at the first one whose value is 0.
        for (int i = 1; CommonData.Instance.mItemTable.HasLabel("Item_Combinematerial" + i.ToString()); ++i)
        {
            int needCount = CommonData.Instance.mItemTable.GetValue<int>(tableID, "Item_Combinematerial" + i.ToString(), 0);
            if (needCount == 0)
            {
                break;
            }
            int materialID = CommonData.Instance.mItemTable.GetValue<int>(tableID, "Item_Combinematerial" + i.ToString(), 0);
            // If a material ID appears twice, the count from its first column is kept.
            if (!CombineMaterial.ContainsKey(materialID))
            {
                CombineMaterial.Add(materialID, CommonData.Instance.mItemTable.GetValue<int>(tableID, "Item_MaterialCount" + i.ToString(), 0));
            }
        }

	    

	}

    /// <summary>
    /// -1 means EquipRank has not been computed yet; once computed it is never refreshed, even if
    /// iRank changes later.
    /// </summary>
    int m_iEquipRank = -1;
    /// <summary>
    /// 装备阶段数值
    /// </summary>
    public int EquipRank
    {
        get
        {
            if (m_iEquipRank != -1)
                return m_iEquipRank;
            int stage = 0;
            foreach (int id in CommonData.Instance.mEquipAttrTable.GetIDList())
            {
                if (id <= UseLevel)
                    stage++;
            }
            m_iEquipRank = iRank * 100 + stage;
            return m_iEquipRank;
        }
    }
    /// <summary>
    /// Hero cards store the hero ID in ExtentionValue; every other type yields 0.
    /// </summary>
    public void ToHeroID(ref int heroID)
    {
        if (Type == ItemType.HeroCard)
        {
            heroID = ExtentionValue;
        }
        else
        {
            heroID = 0;
        }
    }

    /// <summary>
    /// Both outputs are reset to 0 first, so non-hero-card items always return zeros. Hero cards
    /// report the first combine material and its count.
    /// </summary>
    public void ToChip(ref int id,ref int amount)
    {
        id = 0; amount = 0;
        if (Type == ItemType.HeroCard)
        {
            id = CommonData.Instance.mItemTable.GetValue<int>(tableID, "Item_Combinematerial1", 0);
            amount = CommonData.Instance.mItemTable.GetValue<int>(tableID, "Item_MaterialCount1", 0);   
        }
    }
    #region CompareTo
    /// <summary>
    /// Always returns 0, so any comparison through this non-generic overload treats the items as
    /// equal.
    /// </summary>
    public int CompareTo(object obj)
    {
        return 0;
    }
    #endregion

    /// <summary>
    /// An Equipment whose m_bEquip is false resets enhancement to level 0 with 0 experience.
    /// </summary>
    public void SetEnchance(Equipment equip)
    {
        if (equip.m_bEquip)
            SetEnchance(equip.m_iLevel, equip.m_iExp);
        else
            SetEnchance(0, 0);
    }

    public void SetEnchance(int level, int exp = 0)
    {
        m_EnchanceLevel = level;
        m_EnchanceExp = exp;
    }

    /// <summary>
    /// Takes the base model name from the equip-type table, defaulting to "ID_drop_sword", and adds
    /// a color suffix for ranks 1 to 6. Any other rank gets "_White"; for example rank 4 gives the
    /// base name plus "_Purple".
    /// </summary>
    public void SetDropModel()
    {
        Drop_Model = CommonData.Instance.mEquipTypeTable.GetValue<string>(iNewEquipType, "Item_DropModel", "ID_drop_sword");
        if (iRank == 1)
        {
            Drop_Model = Drop_Model + "_White";
        }
        else if (iRank == 2)
        {
            Drop_Model = Drop_Model + "_Green";
        }
        else if (iRank == 3)
        {
            Drop_Model = Drop_Model + "_Blue";
        }
        else if (iRank == 4)
        {
            Drop_Model = Drop_Model + "_Purple";
        }
        else if (iRank == 5)
        {
            Drop_Model = Drop_Model + "_Gold";
        }
        else if (iRank == 6)
        {
            Drop_Model = Drop_Model + "_Red";
        }
        else
        {
            Drop_Model = Drop_Model + "_White";
        }
    }
    /// <summary>
    /// Reads the "probability" of the next level's row (EnchanceLevel + 1), not the current one; a
    /// missing row gives 0.
    /// </summary>
    public int EnchancePercent
    {
        get
        {
            return CommonData.Instance.mEnchance.GetValue<int>(EnchanceLevel + 1, "probability", 0);
        }
    }

    /// <summary>
    /// The enhancement counts as stable when the next level's probability is at least 10000.
    /// </summary>
    public bool IsEnchanceStable()
    {
        return EnchancePercent >= 10000;
    }

    public bool IsMaxEnchanceLevel()
    {
        return m_EnchanceLevel >= MaxEnchanceLevel();
    }

    /// <summary>
    /// The maximum level equals the number of rows in the enhancement table.
    /// </summary>
    public int MaxEnchanceLevel()
    {
        return CommonData.Instance.mEnchance.Count();
    }

    public string GetEnchancePlusString(bool zero = true)
    {
        return GetEnchancePlusString(m_EnchanceLevel, zero);
    }

    /// <summary>
    /// Shows "MAX" only when level exactly equals MaxEnchanceLevel and "+N" otherwise, prefixed by
    /// the color tag from GetEnchanceColor; for example level 3 gives that tag followed by "+3".
    /// </summary>
    public string GetEnchancePlusString(int level, bool zero = true)
    {
        string str = string.Empty;
        if (level == MaxEnchanceLevel())
        {
            str = "MAX";
        }
        else
        {
            str = '+' + level.ToString();
        }
        return GetEnchanceColor(level) + str;
    }

    /// <summary>
    /// 强化后装备颜色区分
    /// </summary>
    /// <returns></returns>
    public string GetEnchanceColor()
    {
        return GetEnchanceColor(m_EnchanceLevel);
    }

    /// <summary>
    /// At the maximum level it returns the max tag. Below that, it returns the stable tag when the
    /// next level's probability is at least 10000, using the same test as IsEnchanceStable, and a
    /// third tag otherwise.
    /// </summary>
    public string GetEnchanceColor(int level)
    {
        if (level == MaxEnchanceLevel())
        {
            return "[FFAE00]";
        }
        if (CommonData.Instance.mEnchance.GetValue<int>(level + 1, "probability", 0) >= 10000)
        {
            return "[00FF02]";
        }
        return "[FF00ED]";
    }

    /// <summary>
    /// 获得装备对应的阶段
    /// </summary>
    /// <returns></returns>
    public int GetEquipStage()
    {
        int stage = 1;
        foreach (int id in CommonData.Instance.mEquipAttrTable.GetIDList())
        {
            if (id <= UseLevel && id >= stage)
                stage = id;
        }
        return stage;
    }

    // level : 强化等级
    private void GetEquipAttr(ref Dictionary<ItemAttribute, int> dict, int level)
    {
        if (ID.Length < 18)
        {
            dict = _getmin();
            return;
        }
        EquipAttr(1, 14, 4, ref dict, level);
        EquipAttr(2, 10, 4, ref dict, level);

    }

    /// <summary>
    /// enchanceAtrr:addAttr:一级属性 = 强化等级：属性变化值：阶段系数乘以（强化等级）  加 阶段系数乘以装备基础值（num1）
    /// </summary>
    /// <param name="index"></param>
    /// <param name="startIndex"></param>
    /// <param name="length"></param>
    /// <param name="dict"></param>
    /// <param name="level"></param>
    private void EquipAttr(int index, int startIndex, int length, ref Dictionary<ItemAttribute, int> dict, int level)
    {
        int keyAttr = CommonData.Instance.mEquipTypeTable.GetValue<int>(iNewEquipType, "Attr" + index.ToString(), 0);
        ItemAttribute keyItc = (ItemAttribute)keyAttr;
        int num1 = System.Convert.ToInt32(ID.Substring(startIndex, length));
        int num2 = GetEquipStage();

        if (keyAttr != 0)
        {
            double values = num1 * CommonData.Instance.mEquipAttrTable.GetValue<int>(num2, keyAttr.ToString(), 0);
            if (values != 0)
            {
                int enchanceAttr = CommonData.Instance.mEnchance.GetValue<int>(level, "attr", 0);
                // The cast to int truncates any fractional part.
                int addValue = (int)(values * (100 + 1.0f * enchanceAttr) / 100);
                if (dict.ContainsKey(keyItc))
                {
                    dict[keyItc] = dict[keyItc] + addValue;
                }
                else
                {
                    dict.Add(keyItc, addValue);
                }
            }
        }
    }

    /// <summary>
    /// 获取属性,level:为强化等级
    /// </summary>
    /// <param name="level">强化等级</param>
    public Dictionary<ItemAttribute, int> GetAttr()
    {
        return GetAttr(m_EnchanceLevel);
    }

    /// <summary>
    /// Starts from CommonData's table attributes for the level and, for new equipment, merges in or
    /// replaces them with the ID-encoded attributes. An empty result returns null unless
    /// returnEmpty is true, so callers that iterate or subtract pass true.
    /// </summary>
    public Dictionary<ItemAttribute, int> GetAttr(int level, bool returnEmpty = false)
    {
        var dict = CommonData.Instance.GetItemAttr(tableID, level);

        if (iNewEquipType > 0)
        {
            GetEquipAttr(ref dict, level);
        }

        if (dict.Count > 0 || returnEmpty)
        {
            return dict;
        }
        return null;
    }

    /// <summary>
    /// Gives each attribute's gain over level 0, for example now 210 minus base 150 gives 60. Level
    /// 0 or below returns an empty dictionary, and attributes present only at level 0 are left out.
    /// </summary>
    Dictionary<ItemAttribute, int> GetEnchanceAttr(int level)
    {
        Dictionary<ItemAttribute, int> addAttr = new Dictionary<ItemAttribute, int>();
        if (level > 0)
        {
            Dictionary<ItemAttribute, int> oneAttr = GetAttr(0, true);
            Dictionary<ItemAttribute, int> nowAttr = GetAttr(level, true);
            foreach (KeyValuePair<ItemAttribute, int> pair in nowAttr)
            {
                addAttr.Add(pair.Key, pair.Value - (oneAttr.ContainsKey(pair.Key) ? oneAttr[pair.Key] : 0));
            }
        }
        return addAttr;
    }

    /// <summary>
    /// Splits the stage's Min1 value, or Max5 when revert is true, between the type's two attribute
    /// slots, then multiplies each share by that attribute's stage coefficient. With one slot the
    /// first gets everything; with two, 7 splits into 3 and 4. Products of 0 are left out, and if
    /// both slots name the same attribute their values are summed.
    /// </summary>
    Dictionary<ItemAttribute, int> _getmin(bool revert = false)
    {
        Dictionary<ItemAttribute, int> dict = new Dictionary<ItemAttribute, int>();
        int keyAttr = CommonData.Instance.mEquipTypeTable.GetValue<int>(iNewEquipType, "Attr1", 0);
        int keyAttr2 = CommonData.Instance.mEquipTypeTable.GetValue<int>(iNewEquipType, "Attr2", 0);
        ItemAttribute keyItc = (ItemAttribute)keyAttr;
        ItemAttribute keyItc2 = (ItemAttribute)keyAttr2;
        int equipStage = GetEquipStage();
        int changeValue = CommonData.Instance.mEquipAttrTable.GetValue<int>(equipStage, "Min1", 0);
        if (revert)
        {
            changeValue = CommonData.Instance.mEquipAttrTable.GetValue<int>(equipStage, "Max5", 0);
        }
        int change1 = 0;
        int change2 = 0;
        if (keyAttr2 == 0)//有可能只有一个属性
        {
            change1 = changeValue;
            change2 = 0;
        }
        else
        {
            change1 = changeValue / 2;
            change2 = changeValue - change1;//除不尽时，第二个属性整数部分的值大一点
        }
        if (keyAttr != 0)
        {
            int values = CommonData.Instance.mEquipAttrTable.GetValue<int>(equipStage, keyAttr.ToString(), 0);
            if(change1*values!=0)
            {
            if (dict.ContainsKey(keyItc))
            {
                dict[keyItc] += change1 * values;
            }
            else
            {
                dict.Add(keyItc, change1 * values);
            }
            }
        }
        if (keyAttr2 != 0)
        {
            int values2 = CommonData.Instance.mEquipAttrTable.GetValue<int>(equipStage, keyAttr2.ToString(), 0);
            if(change2*values2!=0)
            {
            if (dict.ContainsKey(keyItc2))
            {
                dict[keyItc2] += change2 * values2;
            }
            else
            {
                dict.Add(keyItc2, change2 * values2);
            }
            }
        }
        return dict;
    }


    /// <summary>
    /// Returns a cached dictionary for the level unless it is missing or empty, in which case it is
    /// rebuilt. A level above 0 whose table "attr" is 0 returns null and is not cached.
    /// </summary>
    public Dictionary<ItemAttribute, int> GetAttrMinorMax(int enchance = 0, bool ismin = true)
    {

        if (ismin)
        {
            if (MinAttr.ContainsKey(enchance))
            {
                if (MinAttr[enchance].Count != 0)
                    return MinAttr[enchance];
            }
        }
        else
        {
            if (MaxAttr.ContainsKey(enchance))
            {
                if (MaxAttr[enchance].Count != 0)
                    return MaxAttr[enchance];
            }
        }


        int enchanceAtrr = 0;
        int enchanceRank = EquipRank;

        if (enchance > 0)
        {
            enchanceAtrr = CommonData.Instance.mEnchance.GetValue<int>(enchance, "attr", 0);//当前的增幅
            if (enchanceAtrr == 0)
            {
                return null;
            }
        }


        Dictionary<ItemAttribute, int> addAttr = new Dictionary<ItemAttribute, int>();
        Dictionary<ItemAttribute, int> oneAttr = new Dictionary<ItemAttribute, int>();
        if (ismin)
        {
            oneAttr = _getmin();
        }
        else
        {
            oneAttr = _getmin(true);

        }

        foreach (KeyValuePair<ItemAttribute, int> pair in oneAttr)
        {
            // Scales each base value by the level's percentage and rounds with Math.Round's
            // default to-even rule; for example, base 300 with attr 15 gives 345.
            addAttr.Add(pair.Key, System.Convert.ToInt32(System.Math.Round(pair.Value * (1 + 0.01 * enchanceAtrr))));
        }
        if (ismin)
        {
            MinAttr[enchance] = addAttr;
            return MinAttr[enchance];
        }
        else
        {
            MaxAttr[enchance] = addAttr;
            return MaxAttr[enchance];
        }
    }

    /// <summary>
    /// Turns primary stats into derived stats. It first writes zero entries for Str, Int, Dex and
    /// Vit into the caller's dictionary, so the input is changed. MainTypeVal adds an extra bonus
    /// for the chosen main stat, and any other MainType leaves it at 0. The result always holds HP,
    /// AD, AP, AR, MR, both penetrations, Crit and CR, and it copies the four extra stats only when
    /// they are present. Primary stats are not copied.
    /// </summary>
    static Dictionary<ItemAttribute, int> ChangeAttribute(Dictionary<ItemAttribute, int> dict, ItemAttribute MainType)
    {

        Dictionary<ItemAttribute, int> retDict = new Dictionary<ItemAttribute, int>();

        float MainTypeVal = 0;

        if (!dict.ContainsKey(ItemAttribute.Str))
        {
            dict[ItemAttribute.Str] = 0;
        }
        if (!dict.ContainsKey(ItemAttribute.Int))
        {
            dict[ItemAttribute.Int] = 0;
        }
        if (!dict.ContainsKey(ItemAttribute.Dex))
        {
            dict[ItemAttribute.Dex] = 0;
        }
        if (!dict.ContainsKey(ItemAttribute.Vit))
        {
            dict[ItemAttribute.Vit] = 0;
        }

        switch (MainType)
        {
            case ItemAttribute.Str:
                if (dict.ContainsKey(ItemAttribute.Str))
                {
                    MainTypeVal = (float)dict[ItemAttribute.Str];
                }
                break;
            case ItemAttribute.Dex:
                if (dict.ContainsKey(ItemAttribute.Dex))
                {
                    MainTypeVal = (float)dict[ItemAttribute.Dex];
                }
                break;
            case ItemAttribute.Int:
                if (dict.ContainsKey(ItemAttribute.Int))
                {
                    MainTypeVal = (float)dict[ItemAttribute.Int];
                }
                break;
            case ItemAttribute.Vit:
                if (dict.ContainsKey(ItemAttribute.Vit))
                {
                    MainTypeVal = (float)dict[ItemAttribute.Vit];
                }
                break;
        }


        if (dict.ContainsKey(ItemAttribute.HP))
        {
            // Formula: base HP + 2 × main + 4 × Str + 2 × Dex + 8 × Vit. For example, Str 10 with
            // main type Str and no base HP gives 20 + 40 = 60.
            retDict.Add(ItemAttribute.HP, (int)(dict[ItemAttribute.HP]
                + MainTypeVal * 2
                + (float)dict[ItemAttribute.Str] * 4
                + (float)dict[ItemAttribute.Dex] * 2
                + (float)dict[ItemAttribute.Vit] * 8));
        }
        else
        {
            retDict.Add(ItemAttribute.HP, (int)(MainTypeVal * 2
                + (float)dict[ItemAttribute.Str] * 4
                + (float)dict[ItemAttribute.Dex] * 2
                + (float)dict[ItemAttribute.Vit] * 8));
        }

        if (dict.ContainsKey(ItemAttribute.AD))
        {
            // For example, Str 10 with main type Str gives 2.5 + 5 = 7.5, which the int cast
            // truncates to 7.
            retDict.Add(ItemAttribute.AD, (int)(dict[ItemAttribute.AD]
                + 0.25 * MainTypeVal
                + 0.5 * (double)dict[ItemAttribute.Str]
                + 0.125 * dict[ItemAttribute.Dex])
            );
        }
        else
        {
            retDict.Add(ItemAttribute.AD, (int)(0.25 * MainTypeVal
                + 0.5 * (double)dict[ItemAttribute.Str]
                + 0.125 * dict[ItemAttribute.Dex])
            );
        }
        if (dict.ContainsKey(ItemAttribute.AP))
        {
            retDict.Add(ItemAttribute.AP, (int)(dict[ItemAttribute.AP]
                + 0.25 * MainTypeVal
                + 0.125 * dict[ItemAttribute.Dex]
                + 1 * dict[ItemAttribute.Int])
            );
        }
        else
        {
            retDict.Add(ItemAttribute.AP, (int)(0.25 * MainTypeVal
                + 0.125 * dict[ItemAttribute.Dex]
                + 1 * dict[ItemAttribute.Int])
            );
        }

        if (dict.ContainsKey(ItemAttribute.AR))
        {
            retDict.Add(ItemAttribute.AR, (int)(dict[ItemAttribute.AR] + 0.5 * dict[ItemAttribute.Str] + 0.25 * dict[ItemAttribute.Dex] + 0.25 * dict[ItemAttribute.Vit]));
        }
        else
        {
            retDict.Add(ItemAttribute.AR, (int)(0.5 * dict[ItemAttribute.Str] + 0.25 * dict[ItemAttribute.Dex] + 0.25 * dict[ItemAttribute.Vit]));
        }

        if (dict.ContainsKey(ItemAttribute.MR))
        {
            retDict.Add(ItemAttribute.MR, (int)(dict[ItemAttribute.MR] + 0.25 * dict[ItemAttribute.Str] + 0.25 * dict[ItemAttribute.Dex] + 0.5 * dict[ItemAttribute.Int]));
        }
        else
        {
            retDict.Add(ItemAttribute.MR, (int)(0.25 * dict[ItemAttribute.Str] + 0.25 * dict[ItemAttribute.Dex] + 0.5 * dict[ItemAttribute.Int]));
        }
        if (dict.ContainsKey(ItemAttribute.AD_Penetrate))
        {
            retDict.Add(ItemAttribute.AD_Penetrate, (int)(dict[ItemAttribute.AD_Penetrate] + 0.125 * dict[ItemAttribute.Str] + 0.125 * dict[ItemAttribute.Dex] + 0.375 * dict[ItemAttribute.Vit]));
        }
        else
        {
            retDict.Add(ItemAttribute.AD_Penetrate, (int)(0.125 * dict[ItemAttribute.Str] + 0.125 * dict[ItemAttribute.Dex] + 0.375 * dict[ItemAttribute.Vit]));
        }
        if (dict.ContainsKey(ItemAttribute.AP_Penetrate))
        {
            retDict.Add(ItemAttribute.AP_Penetrate, (int)(dict[ItemAttribute.AP_Penetrate] + 0.125 * dict[ItemAttribute.Dex] + 0.125 * dict[ItemAttribute.Int] + 0.375 * dict[ItemAttribute.Vit]));
        }
        else
        {
            retDict.Add(ItemAttribute.AP_Penetrate, (int)(0.125 * dict[ItemAttribute.Dex] + 0.125 * dict[ItemAttribute.Int] + 0.375 * dict[ItemAttribute.Vit]));
        }
        if (dict.ContainsKey(ItemAttribute.Crit))
        {
            retDict.Add(ItemAttribute.Crit, (int)(dict[ItemAttribute.Crit] + 0.25 * dict[ItemAttribute.Dex]));
        }
        else
        {
            retDict.Add(ItemAttribute.Crit, (int)(0.25 * dict[ItemAttribute.Dex]));
        }
        if (dict.ContainsKey(ItemAttribute.CR))
        {
            retDict.Add(ItemAttribute.CR, (int)(dict[ItemAttribute.CR] + 0.125 * dict[ItemAttribute.Dex] + 0.125 * dict[ItemAttribute.Int] + 0.25 * dict[ItemAttribute.Vit]));
        }
        else
        {
            retDict.Add(ItemAttribute.CR, (int)(0.125 * dict[ItemAttribute.Dex] + 0.125 * dict[ItemAttribute.Int] + 0.25 * dict[ItemAttribute.Vit]));
        }
        //baijing
        if (dict.ContainsKey(ItemAttribute.AD_Crit_Damage))
        {
            retDict.Add(ItemAttribute.AD_Crit_Damage, dict[ItemAttribute.AD_Crit_Damage]);
        }
        //baijing
        if (dict.ContainsKey(ItemAttribute.AP_Crit_Damage))
        {
            retDict.Add(ItemAttribute.AP_Crit_Damage, dict[ItemAttribute.AP_Crit_Damage]);
        }
        //baijing
        if (dict.ContainsKey(ItemAttribute.HP_Restore))
        {
            retDict.Add(ItemAttribute.HP_Restore, dict[ItemAttribute.HP_Restore]);
        }
        //baijing
        if (dict.ContainsKey(ItemAttribute.MP_Restore))
        {
            retDict.Add(ItemAttribute.MP_Restore, dict[ItemAttribute.MP_Restore]);
        }
        return retDict;
    }

    /// <summary>
    /// Sums one power table lookup per derived stat, passing the stat's column name; key picks the
    /// ATK, DEF or HEAL scoring. The caller's dictionary gains zero primary-stat entries through
    /// ChangeAttribute.
    /// </summary>
    public static float CalculatePowerByKey(Dictionary<ItemAttribute, int> dict, ItemAttribute MainType, string key)
    {

        Dictionary<ItemAttribute, int> retDict = new Dictionary<ItemAttribute, int>();
        float retRowPower = 0;
        retDict = ChangeAttribute(dict, MainType);
        if (retDict.ContainsKey(ItemAttribute.HP))
        {
            retRowPower += CommonData.Instance.GetPowerValue(ItemAttribute.HP,
                retDict[ItemAttribute.HP], MainType, key, "HP");
        }
        if (retDict.ContainsKey(ItemAttribute.AD))
        {
            retRowPower += CommonData.Instance.GetPowerValue(ItemAttribute.AD,
                retDict[ItemAttribute.AD], MainType, key, "AD");
        }
        if (retDict.ContainsKey(ItemAttribute.AP))
        {
            retRowPower += CommonData.Instance.GetPowerValue(ItemAttribute.AP,
                retDict[ItemAttribute.AP], MainType, key, "AP");
        }
        if (retDict.ContainsKey(ItemAttribute.AR))
        {
            retRowPower += CommonData.Instance.GetPowerValue(ItemAttribute.AR,
                retDict[ItemAttribute.AR], MainType, key, "AR");
        }
        if (retDict.ContainsKey(ItemAttribute.MR))
        {
            retRowPower += CommonData.Instance.GetPowerValue(ItemAttribute.MR,
                retDict[ItemAttribute.MR], MainType, key, "MR");
        }
        if (retDict.ContainsKey(ItemAttribute.AD_Penetrate))
        {
            retRowPower += CommonData.Instance.GetPowerValue(ItemAttribute.AD_Penetrate,
                retDict[ItemAttribute.AD_Penetrate], MainType, key, "ArP");
        }
        if (retDict.ContainsKey(ItemAttribute.AP_Penetrate))
        {
            retRowPower += CommonData.Instance.GetPowerValue(ItemAttribute.AP_Penetrate,
                retDict[ItemAttribute.AP_Penetrate], MainType, key, "MP");
        }
        if (retDict.ContainsKey(ItemAttribute.Crit))
        {
            retRowPower += CommonData.Instance.GetPowerValue(ItemAttribute.Crit,
                retDict[ItemAttribute.Crit], MainType, key, "Cri");
        }
        if (retDict.ContainsKey(ItemAttribute.CR))
        {
            retRowPower += CommonData.Instance.GetPowerValue(ItemAttribute.CR,
                retDict[ItemAttribute.CR], MainType, key, "CR");
        }
        if (retDict.ContainsKey(ItemAttribute.AD_Crit_Damage))
        {
            retRowPower += CommonData.Instance.GetPowerValue(ItemAttribute.AD_Crit_Damage,
                retDict[ItemAttribute.AD_Crit_Damage], MainType, key, "ADCri");
        }
        if (retDict.ContainsKey(ItemAttribute.AP_Crit_Damage))
        {
            retRowPower += CommonData.Instance.GetPowerValue(ItemAttribute.AP_Crit_Damage,
                retDict[ItemAttribute.AP_Crit_Damage], MainType, key, "APCri");
        }
        if (retDict.ContainsKey(ItemAttribute.HP_Restore))
        {
            retRowPower += CommonData.Instance.GetPowerValue(ItemAttribute.HP_Restore,
                retDict[ItemAttribute.HP_Restore], MainType, key, "HPR");
        }
        if (retDict.ContainsKey(ItemAttribute.MP_Restore))
        {
            retRowPower += CommonData.Instance.GetPowerValue(ItemAttribute.MP_Restore,
                retDict[ItemAttribute.MP_Restore], MainType, key, "MPR");
        }
        return retRowPower;
    }

    public int GetATKValue(ItemAttribute MainType)
    {
        return GetATKValue(MainType, m_EnchanceLevel);
    }

    /// <summary>
    /// Uses GetAttr with returnEmpty so an item with no attributes scores 0 instead of failing on
    /// null.
    /// </summary>
    public int GetATKValue(ItemAttribute MainType, int level)
    {
        Dictionary<ItemAttribute, int> dict = GetAttr(level, true);
        return (int)CalculatePowerByKey(dict, MainType, "ATK");
    }

    public int GetDEFValue(ItemAttribute MainType)
    {
        return GetDEFValue(MainType, m_EnchanceLevel);
    }

    public int GetDEFValue(ItemAttribute MainType, int level)
    {
        Dictionary<ItemAttribute, int> dict = GetAttr(level, true);
        return (int)CalculatePowerByKey(dict, MainType, "DEF");
    }

    public int GetHEALValue(ItemAttribute MainType)
    {
        return GetHEALValue(MainType, m_EnchanceLevel);
    }

    public int GetHEALValue(ItemAttribute MainType, int level)
    {
        Dictionary<ItemAttribute, int> dict = GetAttr(level, true);
        return (int)CalculatePowerByKey(dict, MainType, "HEAL");
    }

    public int GetPowerValue(ItemAttribute MainType)
    {
        return GetPowerValue(MainType, m_EnchanceLevel);
    }

    /// <summary>
    /// Total power is the sum of the three separately truncated ATK, DEF and HEAL scores.
    /// </summary>
    public int GetPowerValue(ItemAttribute MainType, int level)
    {
        return GetATKValue(MainType, level) + GetDEFValue(MainType, level) + GetHEALValue(MainType, level);
    }

    /// <summary>
    /// Scores only the gain from enhancement, by putting the level-versus-level-0 differences
    /// through the same conversion and summing the three truncated keys.
    /// </summary>
    public int GetEnchancePower(ItemAttribute MainType, int level)
    {
        Dictionary<ItemAttribute, int> dict = GetEnchanceAttr(level);

        int enchancePower = 0;
        enchancePower += (int)CalculatePowerByKey(dict, MainType, "ATK");
        enchancePower += (int)CalculatePowerByKey(dict, MainType, "DEF");
        enchancePower += (int)CalculatePowerByKey(dict, MainType, "HEAL");
        return enchancePower;
    }

    /// <summary>
    /// Uses only level 0 of both caches and writes one line per minimum attribute as "name + min ~
    /// max", dividing values by 100, so 1250 shows as 12.5. The name key is "UI2" plus the
    /// attribute number padded to three digits, for example "UI2007". Every key of the minimum must
    /// also be in the maximum, or the lookup throws KeyNotFoundException.
    /// </summary>
    public static string ParseMinMAxAttrString(Dictionary<int, Dictionary<ItemAttribute, int>> MinAttrDict, Dictionary<int, Dictionary<ItemAttribute, int>> MaxAttrDict
        , string titleColor, string valueColor, string addValueColor, bool addValueChangeLine = false)
    {
        string str = string.Empty;
        bool first = true;

        foreach (KeyValuePair<ItemAttribute, int> pair in MinAttrDict[0])
        {
            if (first)
            {
                first = false;
            }
            else
            {
                str += '\n';
            }
            int old = MinAttrDict[0].ContainsKey(pair.Key) ? MinAttrDict[0][pair.Key] : 0;
            str += titleColor;
            str += Localization.Get("UI2" + ((int)pair.Key).ToString("000"));
            str += valueColor;
            str += " + ";
            str += (old / 100.0f).ToString();
            str += " ~ ";
            str += (MaxAttrDict[0][pair.Key] / 100.0f).ToString();
        }
        return str;
    }
    /// <summary>
    /// Compares the level-0 attributes with those at the current enhancement level.
    /// </summary>
    public string AttrString(string titleColor = "", string valueColor = "", string addValueColor = "", bool addValueChangeLine = false)
    {
        return _AttrString(GetAttr(0, true), GetAttr(m_EnchanceLevel, true), m_EnchanceLevel, titleColor, valueColor, addValueColor, addValueChangeLine);
    }

    /// <summary>
    /// Writes one line per attribute at the current level: its title, localized name and "+base".
    /// When level is above 0 it adds "(+gain)", either on the same line or on the next one. Values
    /// are divided by 100, so base 150 and now 210 give "+1.5 (+0.6)".
    /// </summary>
    string _AttrString(Dictionary<ItemAttribute, int> oneAttr, Dictionary<ItemAttribute, int> nowAttr, int level, string titleColor, string valueColor, string addValueColor, bool addValueChangeLine = false)
    {
        string str = string.Empty;
        bool first = true;

        foreach (KeyValuePair<ItemAttribute, int> pair in nowAttr)
        {
            if (first)
            {
                first = false;
            }
            else
            {
                str += '\n';
            }
            int old = oneAttr.ContainsKey(pair.Key) ? oneAttr[pair.Key] : 0;
            int add = pair.Value - old;
            str += titleColor;
            str += Localization.Get("UI2" + ((int)pair.Key).ToString("000"));
            str += valueColor;
            str += '+';
            str += (old / 100.0f).ToString();
            if (level > 0)
            {
                if (addValueChangeLine)
                {
                    str += '\n';
                }
                else
                {
                    str += ' ';
                }
                str += addValueColor;
                str += "(+";
                str += (add / 100.0f).ToString();
                str += ')';
            }
        }
        return str;
    }

    /// <summary>
    /// Previews the next level by also passing the attributes for m_EnchanceLevel + 1.
    /// </summary>
    public string PlusAttrString(string titleColor, string valueColor, string addValueColor, bool addValueChangeLine = false)
    {
        return _PlusAttrString(GetAttr(0, true), GetAttr(m_EnchanceLevel, true), GetAttr(m_EnchanceLevel + 1, true), m_EnchanceLevel, titleColor, valueColor, addValueColor, addValueChangeLine);
    }

    /// <summary>
    /// Always appends both the current gain and the next level's gain over base, even at level 0.
    /// For example, base 100, now 150 and next 180 give "+1 (+0.5)→(+0.8)". An attribute missing at
    /// the next level shows a negative next gain.
    /// </summary>
    string _PlusAttrString(Dictionary<ItemAttribute, int> oneAttr, Dictionary<ItemAttribute, int> nowAttr, Dictionary<ItemAttribute, int> plusAttr, int level, string titleColor, string valueColor, string addValueColor, bool addValueChangeLine = false)
    {
        string str = string.Empty;
        bool first = true;

        foreach (KeyValuePair<ItemAttribute, int> pair in nowAttr)
        {
            if (first)
            {
                first = false;
            }
            else
            {
                str += '\n';
            }
            int old = oneAttr.ContainsKey(pair.Key) ? oneAttr[pair.Key] : 0;
            int add = pair.Value - old;

            int plusAdd = (plusAttr.ContainsKey(pair.Key) ? plusAttr[pair.Key] : 0) - old;

            str += titleColor;
            str += Localization.Get("UI2" + ((int)pair.Key).ToString("000"));
            str += valueColor;
            str += '+';
            str += (old / 100.0f).ToString();
            if (addValueChangeLine)
            {
                str += '\n';
            }
            else
            {
                str += ' ';
            }
            str += addValueColor;
            str += "(+";
            str += (add / 100.0f).ToString();
            str += ')';
            str += "→";
            str += "(+";
            str += (plusAdd / 100.0f).ToString();
            str += ')';
        }
        return str;
    }

    string RankColorString
    {
        get
        {
            return GetRankColorString(iRank);
        }
    }

    /// <summary>
    /// Maps the rank to a color name, then turns that into the color tag placed before names.
    /// </summary>
    string GetRankColorString(int rank)
    {
        return CommonData.Instance.GetColorString(CommonData.Instance.GetItemRankColorString(rank));
    }

    /// <summary>
    /// A null label is ignored. Otherwise the label shows "Lv" plus UseLevel, in red with an
    /// outline when UseLevel exceeds maxLevel and in green without an outline when it does not.
    /// </summary>
    public void SetUseLevelString(UILabel ui, int maxLevel)
    {
        if (ui == null)
        {
            return;
        }
        ui.text = "Lv" + UseLevel.ToString();
        if (UseLevel > maxLevel)
        {
            ui.effectStyle = UILabel.Effect.Outline;
            ui.color = new UnityEngine.Color(1, 0f, 0f);
        }
        else
        {
            ui.effectStyle = UILabel.Effect.None;
            ui.color = new UnityEngine.Color(0f, 240.0f / 255.0f, 40.0f / 255.0f);
        }
    }

}
