/*
 * Keeps the local player's four growth stamps, keyed by build id, and turns their levels into
 * table lookups for bonuses, power, upgrade materials and icons. load replaces the stamps with the
 * server's and empties the bonus cache. upgrade raises one stamp's level once the server accepts
 * and refreshes only that stamp's bonuses. The record getter fills in missing stamps at level 1
 * once the feature is open, and attributeDict builds its per-build bonus cache from that record on
 * demand. Every lookup goes through getLevel, which turns a stamp into a row of mGrowStampMain;
 * getOteherAttr runs the same path on a record the caller supplies, without touching the cache.
 */
using UnityEngine;
using System.Collections.Generic;

public class GrowingStampRecord
{
    /// <summary>
    /// Ids of the stamps. count (4) is the number of stamps the record getter fills in. WildBuild
    /// is a second name for id 0, so it reaches the StrBuild case in every switch below.
    /// </summary>
    public enum BuildID
    {
        StrBuild = 0,
        DexBuild,
        IntBuild,
        VitBuild,
        count,
        WildBuild = StrBuild,
    }

    private Dictionary<int, GrowingStamp> _record = new Dictionary<int, GrowingStamp>();
    /// <summary>
    /// When the Goddess version is on and the player's level opens the system, each id from 0 to 3
    /// that is not yet present gets a level-1 stamp, and ids already present, including those set
    /// by load, are left alone. When the version is off, the record is emptied on every read. When
    /// the version is on but the system is closed, the record comes back unchanged.
    /// </summary>
    public Dictionary<int, GrowingStamp> record
    {
        get {
            if (CommonData.Instance.IsVersionEnable(VersionControl.Goddess))
            {
                if (CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Goddess") && _record.Count != (int)BuildID.count)
                {
                    for(int i = 0, max = (int)BuildID.count; i < max; ++i)
                    {
                        if (!_record.ContainsKey(i))
                            _record.Add(i, new GrowingStamp(i, 1));
                    }
                }
            }
            else
                _record.Clear();
            return _record; 
        }
    }

    private Dictionary<BuildID, Dictionary<ItemAttribute, int>> _buildAttr = new Dictionary<BuildID, Dictionary<ItemAttribute, int>>();
    /// <summary>
    /// Built on the first read that finds the cache empty while the system is open; after that
    /// upgrade refreshes it, and a completed load empties it so the next read rebuilds it.
    /// </summary>
    public Dictionary<BuildID, Dictionary<ItemAttribute, int>> attributeDict
    {
        get {
            // Only an empty cache is rebuilt, so the full rebuild runs once until load empties it
            // again. Reading record here may first add level-1 stamps, and those stamps then get
            // bonuses too.
            if ((CommonData.Instance.IsVersionEnable(VersionControl.Goddess)) && CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Goddess") && _buildAttr.Count == 0)
                getAttribute(ref _buildAttr, record);
            return _buildAttr; 
        }
    }
	
	public void load(System.Action onFinish)
	{
        // Cleared before the request so stale stamps are gone even if the reply is slow. Until the
        // callback runs, the record getter may fill the empty record with level-1 stamps, which
        // the stamps in the reply then overwrite.
        _record.Clear();

		CUIWebService.RequestWithConnectUI("stamp/getStamp", string.Empty, true, Localization.Get("LS2006"), true, (result)=>
        {
            Dictionary<string, object> m = (Dictionary<string, object>)result.jsonValue.GetMap();
            // The reply must hold a record map; if the key is missing, the indexer throws and
            // neither the cache clear nor onFinish runs.
            Dictionary<string, object> record = m["record"] as Dictionary<string, object>;

            // The map keys in the reply are ignored; each stamp is keyed by its own id, so a later
            // entry with the same id replaces an earlier one.
            foreach (KeyValuePair<string, object> keyValue in record) 
            {
                GrowingStamp gs = new GrowingStamp(keyValue.Value as Dictionary<string, object>);
                _record[gs.id] = gs;
            }
            _buildAttr.Clear();

            if (onFinish != null)
                onFinish();
        }, null);
	}

    public int getAllPower()
    {
        int power = 0;
        // This check reads only the player's level and not the Goddess version; with the version
        // off it sums over the record that the getter has just emptied, which gives 0.
        if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Goddess"))
            return power;

        power = StampAllPower(record);
        return power;
    }

    /// <summary>
    /// Sums the DragonPower column of mGrowStampEffect over all stamps in Record, using the row
    /// that getEffectID picks from each stamp's level. A stamp whose effect id is 0 adds nothing,
    /// and a missing DragonPower value counts as 0. The stamp's own id, not the dictionary key,
    /// chooses the column.
    /// </summary>
    public int StampAllPower(Dictionary<int, GrowingStamp> Record)
    {
        int power = 0;
        foreach (KeyValuePair<int, GrowingStamp> keyValue in Record)
        {
            int effectID = getEffectID(keyValue.Value.id, Record);
            if (effectID != 0)
                power += CommonData.Instance.mGrowStampEffect.GetValue<int>(effectID, "DragonPower", 0);
        }

        return power;
    }

    /// <summary>
    /// The material row follows the stamp's current level; when the material id comes back as 0,
    /// which it does for any id outside 0 to 3, the list stays empty.
    /// </summary>
    public List<Item> GetMaterialList(int id)
    {
        List<Item> items = new List<Item>();
        int materialId = getMaterialID(id);
        if(materialId != 0)
            GetMaterial(materialId, ref items);

        return items;
    }

	/// <summary>
	/// Sends the build id to the server. A positive errorcode shows the server's msg and returns
	/// without changing the level or calling onFinish. On success the level is raised locally by
	/// one with no reload, so _record must already hold id, as it does once the record getter or
	/// load has filled it, or the indexer throws.
	/// </summary>
	public void upgrade(int id, System.Action onFinish)
	{
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("BuildID", id);

        CUIWebService.RequestWithConnectUI("stamp/upgradeStamp", MiniJSON.Json.Serialize(param), true, true, (result)=>
        {
            if(result.jsonValue.Get<int>("errorcode") > 0)
            {
                Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"), null);
                return;
            }
            
            Dictionary<string, object> m = (Dictionary<string, object>)result.jsonValue.GetMap();
            _record[id].level ++;
            // Only this build's entry in the cache is recomputed, from the level just raised; the
            // other builds keep their cached bonuses.
            updateAttr(id, ref _buildAttr);
            if (onFinish != null)
                onFinish();
        }, null);
	}

    /// <summary>
    /// Appends one Item per row stored under the material id, taking that row's ItemID and Count
    /// columns. It returns the same list it was given, so a caller may ignore the return value.
    /// </summary>
    private List<Item> GetMaterial(int id, ref List<Item> list)
    {
        for (int i = 0, maxi = CommonData.Instance.mGrowStampMaterial.GetIDCount(id); i < maxi; ++i)
        {
            string itemId = CommonData.Instance.mGrowStampMaterial.GetValue<string>(id, i, "ItemID");
            int count = CommonData.Instance.mGrowStampMaterial.GetValue<int>(id, i, "Count");
            list.Add(new Item(itemId, count));
        }
        return list;
    }

    /// <summary>
    /// Turns a stamp into the mGrowStampMain row that every lookup uses. A stamp whose IsFinish is
    /// true uses its level; otherwise it uses the row below, so a level-3 stamp still in progress
    /// reads row 2. An id absent from the record reads row 1. While the system is closed for the
    /// local player's level the row is 0, even when the caller passes another record.
    /// </summary>
    private int getLevel(int id, Dictionary<int, GrowingStamp> Record = null)
    {
        // A null Record falls back to the property, which may add level-1 stamps before the
        // lookup.
        Dictionary<int, GrowingStamp> record = Record != null ? Record : this.record;

        int level = 0;
        if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Goddess"))
            return level;

        if (record.ContainsKey(id))
        {
            if (record[id].IsFinish())
                level = record[id].level;
            else
                level = record[id].level - 1;
        }
        else
            level = 1;

        return level;
    }

    /// <summary>
    /// Chooses the build's material column in the stamp's row; ids outside 0 to 3 match no case and
    /// return 0.
    /// </summary>
    private int getMaterialID(int id)
    {
        int level = getLevel(id);
        int effectId = 0;

        switch ((BuildID)id)
        {
            case BuildID.StrBuild:
                effectId = CommonData.Instance.mGrowStampMain.GetValue<int>(level, "material_id_A");
                break;
            case BuildID.DexBuild:
                effectId = CommonData.Instance.mGrowStampMain.GetValue<int>(level, "material_id_B");
                break;
            case BuildID.IntBuild:
                effectId = CommonData.Instance.mGrowStampMain.GetValue<int>(level, "material_id_C");
                break;
            case BuildID.VitBuild:
                effectId = CommonData.Instance.mGrowStampMain.GetValue<int>(level, "material_id_D");
                break;
        }

        return effectId;
    }

    /// <summary>
    /// Chooses a row the same way as getMaterialID but reads the effect columns, taking the level
    /// from Record when one is given; 0 means no effect, and both StampAllPower and updateAttr skip
    /// it.
    /// </summary>
    private int getEffectID(int id, Dictionary<int, GrowingStamp> Record)
    {
        int level = getLevel(id, Record);
        int effectId = 0;

        switch ((BuildID)id)
        {
            case BuildID.StrBuild:
                effectId = CommonData.Instance.mGrowStampMain.GetValue<int>(level, "effect_id_A");
                break;
            case BuildID.DexBuild:
                effectId = CommonData.Instance.mGrowStampMain.GetValue<int>(level, "effect_id_B");
                break;
            case BuildID.IntBuild:
                effectId = CommonData.Instance.mGrowStampMain.GetValue<int>(level, "effect_id_C");
                break;
            case BuildID.VitBuild:
                effectId = CommonData.Instance.mGrowStampMain.GetValue<int>(level, "effect_id_D");
                break;
        }

        return effectId;
    }

    /// <summary>
    /// Returns the icon name from the build's column in the stamp's row, or an empty string for ids
    /// outside 0 to 3.
    /// </summary>
    public string getIconName(int id)
    {
        int level = getLevel(id);
        string icon_id = string.Empty;

        switch ((BuildID)id)
        {
            case BuildID.StrBuild:
                icon_id = CommonData.Instance.mGrowStampMain.GetValue<string>(level, "icon_id_A");
                break;
            case BuildID.DexBuild:
                icon_id = CommonData.Instance.mGrowStampMain.GetValue<string>(level, "icon_id_B");
                break;
            case BuildID.IntBuild:
                icon_id = CommonData.Instance.mGrowStampMain.GetValue<string>(level, "icon_id_C");
                break;
            case BuildID.VitBuild:
                icon_id = CommonData.Instance.mGrowStampMain.GetValue<string>(level, "icon_id_D");
                break;
        }

        return icon_id;
    }

    /// <summary>
    /// Rebuilds attr from scratch one build at a time, using the levels in Record; a stamp whose
    /// effect id is 0 gets no entry at all.
    /// </summary>
    private void getAttribute(ref Dictionary<BuildID, Dictionary<ItemAttribute, int>> attr, Dictionary<int, GrowingStamp> Record)
    {
        attr.Clear();

        foreach (KeyValuePair<int, GrowingStamp> keyValue in Record)
        {
            updateAttr(keyValue.Key, ref attr, Record);
        }
    }

    /// <summary>
    /// Replaces the bonuses of one stamp. The level comes from Record, or from this.record when
    /// none is given.
    /// </summary>
    private void updateAttr(int id, ref Dictionary<BuildID, Dictionary<ItemAttribute, int>> attr, Dictionary<int, GrowingStamp> Record = null)
    {
        int effectId = getEffectID(id, Record);

        // Returning here leaves any earlier bonuses for this build in attr as they were.
        if (effectId == 0)
            return;

        BuildID type = (BuildID)id;
        // The old bonuses are cleared, not removed, so setAttr writes into the same inner
        // dictionary and each attribute ends up holding only this effect's value.
        if (attr.ContainsKey(type))
            attr[type].Clear();

        int value = 0;

        // Walks attribute values 1 to 27 and reads a column only for those with a case below. Each
        // matching attribute is stored even when its column value is 0.
        for (int i = 1, max = 28; i < max; ++i)
        {
            switch ((ItemAttribute)i)
            {
                case ItemAttribute.Str:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonSTR");
                    setAttr(type, ItemAttribute.Str, value, ref attr);
                    break;
                case ItemAttribute.Dex:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonDEX");
                    setAttr(type, ItemAttribute.Dex, value, ref attr);
                    break;
                case ItemAttribute.Int:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonINT");
                    setAttr(type, ItemAttribute.Int, value, ref attr);
                    break;
                case ItemAttribute.Vit:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonVIT");
                    setAttr(type, ItemAttribute.Vit, value, ref attr);
                    break;
                case ItemAttribute.HP:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonHP");
                    setAttr(type, ItemAttribute.HP, value, ref attr);
                    break;
                case ItemAttribute.MP:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonMana");
                    setAttr(type, ItemAttribute.MP, value, ref attr);
                    break;
                case ItemAttribute.AD:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonAD");
                    setAttr(type, ItemAttribute.AD, value, ref attr);
                    break;
                case ItemAttribute.AR:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonAR");
                    setAttr(type, ItemAttribute.AR, value, ref attr);
                    break;
                case ItemAttribute.AD_Penetrate:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonArP");
                    setAttr(type, ItemAttribute.AD_Penetrate, value, ref attr);
                    break;
                case ItemAttribute.AD_Crit_Damage:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonADCriD");
                    setAttr(type, ItemAttribute.AD_Crit_Damage, value, ref attr);
                    break;
                case ItemAttribute.AP:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonAP");
                    setAttr(type, ItemAttribute.AP, value, ref attr);
                    break;
                case ItemAttribute.MR:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonMR");
                    setAttr(type, ItemAttribute.MR, value, ref attr);
                    break;
                case ItemAttribute.AP_Penetrate:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonMP");
                    setAttr(type, ItemAttribute.AP_Penetrate, value, ref attr);
                    break;
                case ItemAttribute.AP_Crit_Damage:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonAPCriD");
                    setAttr(type, ItemAttribute.AP_Crit_Damage, value, ref attr);
                    break;
                case ItemAttribute.Crit:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonCri");
                    setAttr(type, ItemAttribute.Crit, value, ref attr);
                    break;
                case ItemAttribute.HP_Restore:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonHPR");
                    setAttr(type, ItemAttribute.HP_Restore, value, ref attr);
                    break;
                case ItemAttribute.MP_Restore:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonManaR");
                    setAttr(type, ItemAttribute.MP_Restore, value, ref attr);
                    break;
                case ItemAttribute.Buff_Heal:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonBH");
                    setAttr(type, ItemAttribute.Buff_Heal, value, ref attr);
                    break;
                case ItemAttribute.AD_Life_Steal:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonADLifeSteal");
                    setAttr(type, ItemAttribute.AD_Life_Steal, value, ref attr);
                    break;
                case ItemAttribute.AP_Life_Steal:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonAPLifeSteal");
                    setAttr(type, ItemAttribute.AP_Life_Steal, value, ref attr);
                    break;
                case ItemAttribute.AS:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonAS");
                    setAttr(type, ItemAttribute.AS, value, ref attr);
                    break;
                case ItemAttribute.RR:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonRR");
                    setAttr(type, ItemAttribute.RR, value, ref attr);
                    break;
                case ItemAttribute.CD_Reduce:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonCDR");
                    setAttr(type, ItemAttribute.CD_Reduce, value, ref attr);
                    break;
                case ItemAttribute.R_HP_Per_Kill:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonKillHPR");
                    setAttr(type, ItemAttribute.R_HP_Per_Kill, value, ref attr);
                    break;
                case ItemAttribute.R_MP_Per_Kill:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonKillManaR");
                    setAttr(type, ItemAttribute.R_MP_Per_Kill, value, ref attr);
                    break;
                case ItemAttribute.Cost_Reduce:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonCostDown");
                    setAttr(type, ItemAttribute.Cost_Reduce, value, ref attr);
                    break;
                case ItemAttribute.CR:
                    value = CommonData.Instance.mGrowStampEffect.GetValue<int>(effectId, "DragonCR");
                    setAttr(type, ItemAttribute.CR, value, ref attr);
                    break;
            }
        }
    }

    /// <summary>
    /// Creates the build's inner dictionary on first use, then adds value to any amount already
    /// held for attr, or inserts it.
    /// </summary>
    private void setAttr(BuildID type, ItemAttribute attr, int value, ref Dictionary<BuildID, Dictionary<ItemAttribute, int>> StampAttr)
    {
        if (!StampAttr.ContainsKey(type))
            StampAttr.Add(type, new Dictionary<ItemAttribute, int>());

        if (StampAttr[type].ContainsKey(attr))
            StampAttr[type][attr] += value;
        else
            StampAttr[type].Add(attr, value);
    }

    /// <summary>
    /// Adds the bonuses of every build in a record the caller supplies into attr, on top of any
    /// values attr already holds, so a total for one record alone needs an empty dictionary. The
    /// work happens in a temporary dictionary and _buildAttr is not touched. The levels still
    /// depend on the local player's system-open check in getLevel.
    /// </summary>
    public void getOteherAttr(Dictionary<int, GrowingStamp> Record, ref Dictionary<ItemAttribute, int> attr)
    {
        Dictionary<BuildID, Dictionary<ItemAttribute, int>> tempAttr = new Dictionary<BuildID, Dictionary<ItemAttribute, int>>();
        getAttribute(ref tempAttr, Record);
        foreach (KeyValuePair<BuildID, Dictionary<ItemAttribute, int>> keyValue in tempAttr)
            foreach (KeyValuePair<ItemAttribute, int> item in keyValue.Value)
            {
                if (attr.ContainsKey(item.Key))
                    attr[item.Key] += item.Value;
                else
                    attr.Add(item.Key, item.Value);
            }
    }
}
