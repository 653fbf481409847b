/*
 * Keeps the client-side view of the world boss event and exchanges it with three server endpoints
 * through CUIWebService. GetWorldBoss fills BossData and BossRecord. EnterWorldBoss and
 * ClearWorldBoss also refresh the player's boss stamina from each reply before using the rest of
 * it. ClearWorldBoss sends the battle damage, stores the reply in ClearData, and routes rewards
 * either to the reward dialog or through GetItems. State is changed only inside the response
 * callbacks.
 */
using System;
using System.Collections.Generic;
using WebService;
using UnityEngine;
using MiniJSON;

public class WorldBossManager
{
    /// <summary>
    /// Values are explicit and not contiguous (there is no 13), so a new code must be given its
    /// number rather than relying on position.
    /// </summary>
    public enum EnterState
    {
        /// <summary>
        /// 进入成功
        /// </summary>
        OK = 0,
        /// <summary>
        /// 血量不足
        /// </summary>
        HpError = 10,
        /// <summary>
        /// 时间错误
        /// </summary>
        TimeError = 11,
        /// <summary>
        /// 已经在战斗中
        /// </summary>
        PlayerInBattle = 12,
        /// <summary>
        /// 体力不足
        /// </summary>
        StaminaError = 14,
    }

    /// <summary>
    /// boss数据
    /// </summary>
    public WorldBossData BossData;

    /// <summary>
    /// 战斗记录
    /// </summary>
    public WorldBossRecord BossRecord;

    /// <summary>
    /// bossclear数据
    /// </summary>
    public ClearWorldBossData ClearData;

    /// <summary>
    /// 战斗内累计输出伤害
    /// </summary>
    public int PlayerDamage = 0;

    /// <summary>
    /// Sends an empty JSON body and parses the reply section by section. A reply lacking boss_data
    /// or player_record leaves the previous BossData or BossRecord untouched. onFinished runs at
    /// the end of the response callback, after both sections are handled.
    /// </summary>
    public void GetWorldBoss(Action onFinished)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();

        CUIWebService.RequestWithConnectUI("fighting/getWorldBoss", Json.Serialize(data), true, Localization.Get("LS34"), true, result =>
        {
            Dictionary<string, object> jsonDic = result.jsonValue.GetMap();

            if (jsonDic.ContainsKey("boss_data"))
            {
                Dictionary<string, object> bossdatajsonDic = jsonDic["boss_data"] as Dictionary<string, object>;
                WorldBossData bossdata = new WorldBossData();
                // Each missing key falls back to a default (0, None or an empty string) instead of
                // throwing. Present values go through Convert, so numbers sent as strings also
                // parse.
                bossdata.StageID = bossdatajsonDic.ContainsKey("stage_id") ? Convert.ToInt32(bossdatajsonDic["stage_id"]) : 0;
                bossdata.RoundID = bossdatajsonDic.ContainsKey("round_id") ? Convert.ToInt32(bossdatajsonDic["round_id"]) : 0;
                bossdata.BossID = bossdatajsonDic.ContainsKey("BossID") ? Convert.ToInt32(bossdatajsonDic["BossID"]) : 0;
                bossdata.BossLV = bossdatajsonDic.ContainsKey("Lv") ? Convert.ToInt32(bossdatajsonDic["Lv"]) : 0;
                bossdata.BossHP = bossdatajsonDic.ContainsKey("Hp") ? Convert.ToInt64(bossdatajsonDic["Hp"]) : 0;
                bossdata.DefeatCount = bossdatajsonDic.ContainsKey("DefeatCount") ? Convert.ToInt32(bossdatajsonDic["DefeatCount"]) : 0;
                // The integer maps by declaration order, for example 1 becomes Revive and 5
                // becomes None.
                bossdata.BossStage = bossdatajsonDic.ContainsKey("BossState") ? (WorldBossData.State)Convert.ToInt32(bossdatajsonDic["BossState"]) : WorldBossData.State.None;
                bossdata.Killer = bossdatajsonDic.ContainsKey("Killer") ? Convert.ToString(bossdatajsonDic["Killer"]) : string.Empty;
                // Finds the first config row for this boss whose Time is at or below DefeatCount.
                // Max HP is that row's HP plus HPAdd for every full HPAddPerTime defeats beyond
                // Time. Example: Time 10, DefeatCount 25, HPAddPerTime 5, HP 1000, HPAdd 200 gives
                // 15/5 = 3 steps, so 1000 + 3*200 = 1600. With no matching row, BossAllHP stays 0.
                for (int i = 0; i < CommonData.Instance.mBossWorldBossSetting.GetIDCount(bossdata.BossID); i++)
                {
                    if (CommonData.Instance.mBossWorldBossSetting.GetValue<int>(bossdata.BossID, i, "Time", 0) <= bossdata.DefeatCount)
                    {
                        int add_percent = bossdata.DefeatCount - CommonData.Instance.mBossWorldBossSetting.GetValue<int>(bossdata.BossID, i, "Time", 0);
                        int add_hp_times = add_percent / CommonData.Instance.mBossWorldBossSetting.GetValue<int>(bossdata.BossID, i, "HPAddPerTime", 0);
                        bossdata.BossAllHP = CommonData.Instance.mBossWorldBossSetting.GetValue<int>(bossdata.BossID, i, "HP", 0) + add_hp_times * CommonData.Instance.mBossWorldBossSetting.GetValue<int>(bossdata.BossID, i, "HPAdd", 0);
                        break;
                    }
                }

                // Time is a count of seconds from now, turned into an absolute time by adding it
                // to the server clock. Without the key, BossTime keeps the default DateTime.
                if (bossdatajsonDic.ContainsKey("Time"))
                {
                    long time = Convert.ToInt64(bossdatajsonDic["Time"]);
                    bossdata.BossTime = Singleton<Main>.Instance.ServerTime.AddSeconds(time);
                }

                // stage_end_time is handled the same way as Time, as seconds relative to the
                // current server time.
                if (bossdatajsonDic.ContainsKey("stage_end_time"))
                {
                    long time = Convert.ToInt64(bossdatajsonDic["stage_end_time"]);
                    bossdata.StageEndTime = Singleton<Main>.Instance.ServerTime.AddSeconds(time);
                }

                BossData = bossdata;
            }

            // The record keys are capitalised differently from boss_data, and the guild fields use
            // snake case, so each key must match the server exactly.
            if (jsonDic.ContainsKey("player_record"))
            {
                Dictionary<string, object> recorddatajsonDic = jsonDic["player_record"] as Dictionary<string, object>;
                WorldBossRecord record = new WorldBossRecord();
                record.StageID = recorddatajsonDic.ContainsKey("StageID") ? Convert.ToInt32(recorddatajsonDic["StageID"]) : 0;
                record.RoundID = recorddatajsonDic.ContainsKey("RoundID") ? Convert.ToInt32(recorddatajsonDic["RoundID"]) : 0;
                record.BossID = recorddatajsonDic.ContainsKey("BossID") ? Convert.ToInt32(recorddatajsonDic["BossID"]) : 0;
                record.Damage = recorddatajsonDic.ContainsKey("Damage") ? Convert.ToInt64(recorddatajsonDic["Damage"]) : 0;
                record.BestDamage = recorddatajsonDic.ContainsKey("BestDamage") ? Convert.ToInt64(recorddatajsonDic["BestDamage"]) : 0;
                record.IsBattle = recorddatajsonDic.ContainsKey("IsBattle") ? Convert.ToBoolean(recorddatajsonDic["IsBattle"]) : false;
                record.GuildDamage = recorddatajsonDic.ContainsKey("guild_damage") ? Convert.ToInt64(recorddatajsonDic["guild_damage"]) : 0;
                record.GuildRank = recorddatajsonDic.ContainsKey("guild_rank") ? Convert.ToInt32(recorddatajsonDic["guild_rank"]) : 0;
                BossRecord = record;
            }

            if (onFinished != null)
                onFinished();
        },
        null);
    }

    /// <summary>
    /// Sends the chosen stage ID and, on reply, prepares the battle. The reply supplies the boss HP
    /// for the entered stage.
    /// </summary>
    public void EnterWorldBoss(int StageID, Action onFinished)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("stageID", StageID);

        CUIWebService.RequestWithConnectUI("fighting/enterWorldBoss", Json.Serialize(data), true, Localization.Get("LS2006"), true, result =>
        {
            // Stamina and its timer are taken from the reply before anything else, so they update
            // even when BossHP is absent.
            Singleton<MainPlayer>.Instance.SetBossStamina(result.jsonValue.Get<uint>("boss_stamina"), result.jsonValue.Get<int>("boss_stamina_time"));
            Dictionary<string, object> jsonDic = result.jsonValue.GetMap();

            // Assumes BossData was already loaded by GetWorldBoss; the value goes through
            // Convert.ToInt64, so it must fit in a long.
            BossData.BossHP = jsonDic.ContainsKey("BossHP") ? Convert.ToInt64(jsonDic["BossHP"]) : 0;

            // The running damage counter is cleared on the manager held by MainPlayer, so damage
            // from an earlier fight does not carry into this one.
            Singleton<MainPlayer>.Instance.worldBossManager.PlayerDamage = 0;

            Singleton<BattleInfo>.Instance.teamGroupID = 9;
            Singleton<BattleInfo>.Instance.EnterWorldBoss();
        },
        null);

        if (onFinished != null)
            onFinished();
    }

    /// <summary>
    /// Reports the damage dealt and whether the fight ended, then builds a ClearWorldBossData from
    /// the reply.
    /// </summary>
    public void ClearWorldBoss(long damage, bool finished, Action onFinished)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("dmg", damage);
        data.Add("finished", finished);

        CUIWebService.RequestWithConnectUI("fighting/clearWorldBoss", Json.Serialize(data), true, Localization.Get("LS2006"), true, result =>
        {
            Singleton<MainPlayer>.Instance.SetBossStamina(result.jsonValue.Get<uint>("boss_stamina"), result.jsonValue.Get<int>("boss_stamina_time"));

            ClearWorldBossData cdata = new ClearWorldBossData();
            Dictionary<string, object> jsonDic = result.jsonValue.GetMap();
            cdata.HPNew = jsonDic.ContainsKey("hp_new") ? Convert.ToInt64(jsonDic["hp_new"]) : 0;
            // Negative HP is clamped, for example -500 is stored as 0, so the boss HP never shows
            // below zero.
            if (cdata.HPNew <= 0)
                cdata.HPNew = 0;
            cdata.HPOld = jsonDic.ContainsKey("hp_old") ? Convert.ToInt64(jsonDic["hp_old"]) : 0;
            cdata.DamageTotal = jsonDic.ContainsKey("dmg_total") ? Convert.ToInt64(jsonDic["dmg_total"]) : 0;
            cdata.Damage = jsonDic.ContainsKey("dmg") ? Convert.ToInt64(jsonDic["dmg"]) : 0;
            cdata.BestDamage = jsonDic.ContainsKey("BestDamage") ? Convert.ToInt64(jsonDic["BestDamage"]) : 0;
            cdata.KillerID = jsonDic.ContainsKey("KillerID") ? Convert.ToInt32(jsonDic["KillerID"]) : 0;
            // A missing State defaults to 0, which is OK.
            cdata.ClearState = jsonDic.ContainsKey("State") ? (ClearWorldBossData.State)Convert.ToInt32(jsonDic["State"]) : 0;
            cdata.Finished = jsonDic.ContainsKey("finished") ? Convert.ToBoolean(jsonDic["finished"]) : false;

            // Each reward entry must carry AttachmentID and Amount. The list stays null when the
            // key is absent, which the display checks below rely on.
            if (jsonDic.ContainsKey("battle_reward"))
            {
                cdata.BattleReward = new List<Item>();
                foreach (var battleReward in (jsonDic["battle_reward"] as List<object>))
                {
                    Dictionary<string, object> jsonDic1 = battleReward as Dictionary<string, object>;
                    Item it = new Item(jsonDic1["AttachmentID"].ToString(), Convert.ToInt32(jsonDic1["Amount"]));
                    cdata.BattleReward.Add(it);
                }
            }

            if (jsonDic.ContainsKey("killer_reward"))
            {
                cdata.KillerReward = new List<Item>();
                foreach (var killerReward in (jsonDic["killer_reward"] as List<object>))
                {
                    Dictionary<string, object> jsonDic1 = killerReward as Dictionary<string, object>;
                    Item it = new Item(jsonDic1["AttachmentID"].ToString(), Convert.ToInt32(jsonDic1["Amount"]));
                    cdata.KillerReward.Add(it);
                }
            }

            // ClearData is replaced before any reward handling, so it holds this battle's result
            // from here on.
            ClearData = cdata;

            if (cdata.BattleReward != null && cdata.BattleReward.Count > 0)
            {
                // Only battle rewards are shown in the reward dialog; killer rewards take the
                // GetItems path instead.
                Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty, string.Empty, cdata.BattleReward, true, null);
            }

            if (cdata.KillerReward != null && cdata.KillerReward.Count > 0)
            {
                // GetItems edits the list in place, so ClearData.KillerReward itself is re-sorted
                // and rewritten.
                GetItems(cdata.KillerReward, true);
            }
        },
        null);

        if (onFinished != null)
            onFinished();
    }

    /// <summary>
    /// 获得物品列表
    /// </summary>
    /// <param name="ItemList"></param>
    void GetItems(List<Item> ItemList, bool toData)
    {
        List<Item> needNotification = new List<Item>();

        // Sorts ascending by Type, then by iRank within the same Type, by subtracting the values.
        ItemList.Sort((x, y) =>
        {
            if (x.Type != y.Type)
            {
                return x.Type - y.Type;
            }
            return x.iRank - y.iRank;
        });

        int playerLevel = Singleton<MainPlayer>.Instance.Level;
        uint playerStamina = Singleton<MainPlayer>.Instance.Stamina;
        // With toData false, the method only sorts the list.
        if (toData)
        {
            List<Item> RemoveList = new List<Item>();
            List<Item> AddList = new List<Item>();
            foreach (var item in ItemList)
            {
                int budgetAmount = 0;
                bool piece = false;
                bool canChip = false;
                bool isStamina = false;
                bool isext = false;
                // ParseItem fills the flags that decide what happens to each item; with
                // budgetAmount zero and no stamina flag, an item stays in the list.
                Singleton<MainPlayer>.Instance.ParseItem(item, ref budgetAmount, ref piece, ref canChip, ref isStamina, ref isext);
                if (isStamina)
                {
                    // A stamina item is replaced by a type-2 item carrying its ExtentionValue.
                    AddList.Add(new Item(2, item.ExtentionValue));
                    RemoveList.Add(item);
                }
                else if (budgetAmount != 0)
                {
                    if (piece)
                    {
                        needNotification.Add(item);
                        // One unit is taken off before chip conversion, so a piece item with
                        // Amount 3 converts only 2 units.
                        item.Amount--;
                    }

                    if (canChip)
                    {
                        int ID = 0;
                        int Amount = 0;
                        item.ToChip(ref ID, ref Amount);
                        // ToChip gives the chip ID and the chip count for one unit. The total
                        // scales with the remaining amount, for example 10 per unit times 2 units
                        // gives 20.
                        Amount *= item.Amount;
                        needNotification.Add(new Item(ID, Amount));
                        AddList.Add(new Item(ID, Amount));
                    }

                    if (isext)
                    {
                        AddList.Add(new Item(2, item.ExtentionValue));
                    }

                    // Any item with a nonzero budgetAmount is removed, since its value has been
                    // moved into the added items.
                    RemoveList.Add(item);
                }
                else if (piece)
                {
                    needNotification.Add(item);
                }
            }

            // Removals and additions wait until after the loop, because changing a List during
            // foreach throws. Added items go at the end, outside the earlier sort order.
            foreach (var item in RemoveList)
            {
                ItemList.Remove(item);
            }

            foreach (var item in AddList)
            {
                ItemList.Add(item);
            }
        }
    }

}
