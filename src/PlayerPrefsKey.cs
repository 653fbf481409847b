/*
 * Defines the string keys used to save game state, and a hero record that reads and writes its
 * stats under those keys. CharacterData fills its five int fields from a dictionary, asking
 * PlayerPrefsKey for a key name for each stat at a given index. ToData writes the fields back
 * under the same names. A record saved with ToData(i) is therefore restored by new
 * CharacterData(dict, i) with the same i. The rest of PlayerPrefsKey is fixed key strings and
 * prefixes, grouped under the comments above them.
 */
using UnityEngine;
using System.Collections.Generic;

public struct CharacterData
{
    public int HeroID;
    public int HP;
    public int MP;
    public int UC;
    public int TimeLeft;

    /// <summary>
    /// A missing key yields 0, so an empty dictionary gives an all-zero record. Present values go
    /// through ToString and int.Parse, so boxed ints and numeric strings both work. A non-numeric
    /// value throws FormatException, a value beyond int range throws OverflowException, and a null
    /// value throws NullReferenceException.
    /// </summary>
    public CharacterData(Dictionary<string, object> data, int index)
    {
        // Key names embed the index, so index 0 looks up "Cr0_HID", "Cr0_H", "Cr0_M", "Cr0_U" and
        // "Cr0_TL". Heroes stored at different indexes in one dictionary therefore do not collide.
        if (data.ContainsKey(PlayerPrefsKey.GetHeroIDName(index)))
        {
            HeroID = int.Parse(data[PlayerPrefsKey.GetHeroIDName(index)].ToString());
        }
        else
        {
            HeroID = 0;
        }
        if (data.ContainsKey(PlayerPrefsKey.GetHPName(index)))
        {
            HP = int.Parse(data[PlayerPrefsKey.GetHPName(index)].ToString());
        }
        else
        {
            HP = 0;
        }
        if (data.ContainsKey(PlayerPrefsKey.GetMPName(index)))
        {
            MP = int.Parse(data[PlayerPrefsKey.GetMPName(index)].ToString());
        }
        else
        {
            MP = 0;
        }
        if (data.ContainsKey(PlayerPrefsKey.GetUCName(index)))
        {
            UC = int.Parse(data[PlayerPrefsKey.GetUCName(index)].ToString());
        }
        else
        {
            UC = 0;
        }
        if (data.ContainsKey(PlayerPrefsKey.GetTimeLeftName(index)))
        {
            TimeLeft = int.Parse(data[PlayerPrefsKey.GetTimeLeftName(index)].ToString());
        }
        else
        {
            TimeLeft = 0;
        }
    }

    public CharacterData(int heroID,int hp, int mp, int uc, int arrow, int timeLeft)
    {
        this.HeroID = heroID;
        this.HP = hp;
        this.MP = mp;
        this.UC = uc;
        this.TimeLeft = timeLeft;
    }

    /// <summary>
    /// Boxes the fields as ints under this index's keys. Merging several heroes' dictionaries needs
    /// distinct indexes, because equal indexes produce equal keys and Add would throw on a
    /// duplicate.
    /// </summary>
    public Dictionary<string,object> ToData(int index)
    {
        return new Dictionary<string, object>(){
            {PlayerPrefsKey.GetHeroIDName(index),HeroID},
            {PlayerPrefsKey.GetHPName(index),HP},
            {PlayerPrefsKey.GetMPName(index),MP},
            {PlayerPrefsKey.GetUCName(index),UC},
            {PlayerPrefsKey.GetTimeLeftName(index),TimeLeft}
        };
    }
}

/// <summary>
/// 存储储存PlayerPrefs Key的规则
/// </summary>
public struct PlayerPrefsKey
{
    //掉落报名需要读取的信息
    //单机版中首通完成标识
    public static readonly string FAllreadyWin = "FAllreadyWin";
    //是否选择计时玩法的标志
    public static readonly string FTiming = "FTiming";
    //是否选择陷阱奖励的保存状态
    public static readonly string TrapData = "TrapData";

    public static readonly string Saved = "Saved";
    //存储最近登录的账号key
    public static readonly string LastAccountID = "LastAccountID";
    
    //存字符串常用属性
    public static readonly string IndexName = "Idx";
    /// <summary>
    /// Short marker strings. Wherever they are used as save keys, changing one means data stored
    /// under the old string is no longer found.
    /// </summary>
    public static readonly string ArrayName = "Ar_";
    public static readonly string ArrayCountName = "ArC";
    public static readonly string ListCountName = "LC";
    public static readonly string DictKeyName = "DK";
    public static readonly string DictValueName = "DV";

    //副本id
    public static readonly string DungeonID = "DID";

    //副本战斗数据保存KEY
    public static readonly string DungeonRoom = "DRoom";
    public static readonly string EntryExitName = "ENE";
    public static readonly string RoundID = "RID";

    //阶段缓存
    public static readonly string RoomCachesName = "RCa";
    public static readonly string RoomCachesWaveStateName = "RCaW";


    //场景布置数据
    public static readonly string RoomObjectDataDobjectName = "ROD";
    public static readonly string RoomObjectDataChestName = "ROC";
    public static readonly string RoomObjectDataTreasureName = "ROT";
    public static readonly string RoomObjectDataBelongRoomID = "ROBRID";
    public static readonly string RoomObjectDataPosition = "ROPos";
    public static readonly string RoomObjectDataRotation = "RORot";
    public static readonly string RoomObjectDataScale = "ROSca";
    public static readonly string RoomObjectDataIsInGame = "ROIIG";
    public static readonly string RoomObjectDataIsOpened = "ROIO";

    //哥布林特殊房间是否在游戏里显示、打开过的数据保存
    public static readonly string IntoGoblinShowed = "IGS";

    //队伍名称
    public static readonly string TeamName = "PT";

    //英雄数据保存
    public static readonly string CharacterName = "Cr_";
    public static readonly string EnemyCharacterName = "ECr_";
    
    /// <summary>
    /// Every hero stat key has the form "Cr" + id + suffix, so id 12 gives "Cr12_HID". The letter
    /// suffixes keep ids apart, so "Cr1_H" and "Cr12_H" never collide.
    /// </summary>
    public static string GetHeroIDName(int id)
    {
        return "Cr"+id+"_HID";
    }
    //英雄当前HPname
    public static string GetHPName(int id)
    {
        return "Cr"+id+"_H";
    }
    //英雄当前MPname
    public static string GetMPName(int id)
    {
        return "Cr" + id + "_M";
    }
    //英雄当前UCname
    public static string GetUCName(int id)
    {
        return "Cr" + id + "_U";
    }
    //英雄剩余行动的T时间
    public static string GetTimeLeftName(int id)
    {
        return "Cr" + id + "_TL";
    }
    //是否复活过
    public static string GetRevived(int id)
    {
        // Same pattern with the suffix _R, so id 3 gives "Cr3_R". CharacterData neither reads nor
        // writes this key.
        return "Cr" + id + "_R";
    }
    //道具、宝石保存
    public static readonly string ItemIDName = "IID";
    public static readonly string ItemAmountName = "IAt";
    public static readonly string ItemAmountLeftName = "IAtlt";
    //掉落数据保存
    public static readonly string itemLeftName = "Il_";
    public static readonly string moneyLeftName = "Ml_";
    public static readonly string healPercentName = "heP_";
    public static readonly string stageDropName = "Std_";
    public static readonly string levelDropName = "Lvd_";
    public static readonly string objectDropName = "Od_";
    public static readonly string ChestDropName = "Chd_";
    //一个宝箱里面的道具数据保存
    public static readonly string eachChestDataName = "eChd_";
    //精英房间掉落保存
    public static readonly string eliteDropName = "Eld_";
    //boosRoom掉落保存
    public static readonly string bossDropName = "Bd_";
    public static readonly string intoGoblinDropName = "Igd_";
    public static readonly string specChestDropName = "sChd_";
    public static readonly string eliteTempDropName = "Eltd_";
    public static readonly string guildDropName = "Gd_";

    public static readonly string currentDropDataName = "cDD_";
}
