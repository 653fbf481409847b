using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The drops of a fight: what the stage, level, objects, chests, elites, bosses and goblins give,
/// what is left to drop in each room, and what has been collected.
/// </summary>
public class DropManager
{
    public enum DropType
    {
        stageDrop,
        levelDrop,
        objectDrop,
        ChestDrop,
        eliteDrop,
        bossDrop,
        intoGoblinDrop,
        specChestDrop,
        guildDrop
    }

    /// <summary>
    /// One item of a drop list.
    /// </summary>
    public class DropItem
    {
        public Dictionary<string, object> data;

        public DropItem(Dictionary<string, object> data)
        {
            this.data = data;
        }

        public Dictionary<string, object> ToData()
        {
            return data;
        }
    }

    /// <summary>
    /// The item ID a drop of gold carries.
    /// </summary>
    public const string GoldID = "100";

    public bool isUsingServer;
    public List<DropItem> stageDrop = new List<DropItem>();
    public List<DropItem> levelDrop = new List<DropItem>();
    public List<DropItem> objectDrop = new List<DropItem>();
    public List<DropItem> eliteDrop = new List<DropItem>();
    public List<DropItem> bossDrop = new List<DropItem>();
    public List<DropItem> specChestDrop = new List<DropItem>();
    public List<List<DropItem>> chestDrop = new List<List<DropItem>>();
    public List<List<DropItem>> eachChestDrop = new List<List<DropItem>>();
    public List<DropItem>[] eliteTempDrop = new List<DropItem>[0];
    public List<List<DropItem>> guildDrop = new List<List<DropItem>>();
    public List<List<DropItem>> intoGoblinDrop = new List<List<DropItem>>();

    /// <summary>
    /// What the main PC has picked up: each item's count by its ID, and the gold under GoldID.
    /// </summary>
    public Dictionary<string, int> collectedItems = new Dictionary<string, int>();

    /// <summary>
    /// The drops each monster of the current room gives, in the order they die.
    /// </summary>
    readonly Queue<List<KeyValuePair<string, int>>> m_MonsterDrops = new Queue<List<KeyValuePair<string, int>>>();
    int m_RoomIndex;

    /// <summary>
    /// The instance's drops as the server gave them on entry: "levelDrop" and "stageDrop" lists of
    /// {itemid, count} and the level's "money". Money and items are shared out over the rooms, the
    /// remainder to the last.
    /// </summary>
    public void Init(Dictionary<string, object> dropInfo, int roomCount)
    {
        _ReadList(dropInfo, "stageDrop", stageDrop);
        _ReadList(dropInfo, "levelDrop", levelDrop);
        int money = dropInfo.ContainsKey("money") ? System.Convert.ToInt32(dropInfo["money"]) : 0;
        itemCount = stageDrop.Count + levelDrop.Count;
        roomCount = Mathf.Max(1, roomCount);
        itemLeft = new int[roomCount];
        moneyLeft = new int[roomCount];
        for (int i = 0; i < roomCount; i++)
        {
            itemLeft[i] = itemCount / roomCount + (i == roomCount - 1 ? itemCount % roomCount : 0);
            moneyLeft[i] = money / roomCount + (i == roomCount - 1 ? money % roomCount : 0);
        }
        CurrRoomTotalVesselCount = new int[0];
    }

    static void _ReadList(Dictionary<string, object> dropInfo, string key, List<DropItem> list)
    {
        list.Clear();
        List<object> items = dropInfo.ContainsKey(key) ? dropInfo[key] as List<object> : null;
        if (items == null)
            return;
        for (int i = 0; i < items.Count; i++)
        {
            list.Add(new DropItem(items[i] as Dictionary<string, object>));
        }
    }

    static string _ItemID(DropItem item)
    {
        return System.Convert.ToString(item.data["itemid"]);
    }

    static int _Count(DropItem item)
    {
        return item.data.ContainsKey("count") ? System.Convert.ToInt32(item.data["count"]) : 1;
    }
    public bool specChestIn;
    /// <summary>
    /// The gold picked up so far, which the HUD's reward board counts to.
    /// </summary>
    public int moneyCount;
    public int itemCount;
    public int[] itemLeft;
    public int[] moneyLeft;
    public int[] CurrRoomTotalVesselCount;

    public static bool ContainsVesselName(string dobjectType)
    {
        return false;
    }

    public static void GetVesselNames(string dobjectType, List<int> vesselIndexs)
    {
        vesselIndexs.Clear();
    }

    public void AddDropByType(DropType type, Dictionary<string, object> itemData, int index = 0)
    {
        DropItem item = new DropItem(itemData);
        switch (type)
        {
            case DropType.stageDrop: stageDrop.Add(item); break;
            case DropType.levelDrop: levelDrop.Add(item); break;
            case DropType.objectDrop: objectDrop.Add(item); break;
            case DropType.ChestDrop: chestDrop[index].Add(item); break;
            case DropType.eliteDrop: eliteDrop.Add(item); break;
            case DropType.bossDrop: bossDrop.Add(item); break;
            case DropType.intoGoblinDrop: intoGoblinDrop[index].Add(item); break;
            case DropType.specChestDrop: specChestDrop.Add(item); break;
            case DropType.guildDrop: guildDrop[index].Add(item); break;
        }
    }

    public void AddEachChestDrop(Dictionary<string, object> itemData, int index)
    {
        eachChestDrop[index].Add(new DropItem(itemData));
    }

    public void SetEliteTempDropLength(int count)
    {
        eliteTempDrop = new List<DropItem>[count];
        for (int i = 0; i < count; i++)
        {
            eliteTempDrop[i] = new List<DropItem>();
        }
    }

    public void AddEliteTempDrop(Dictionary<string, object> itemData, int index)
    {
        eliteTempDrop[index].Add(new DropItem(itemData));
    }

    public void AddEmptyChestDrop()
    {
        chestDrop.Add(new List<DropItem>());
    }

    public void AddEmptyEachChestDrop()
    {
        eachChestDrop.Add(new List<DropItem>());
    }

    public void AddEmptyGuildDrop()
    {
        guildDrop.Add(new List<DropItem>());
    }

    public void AddEmptyIntoGoblinDrop()
    {
        intoGoblinDrop.Add(new List<DropItem>());
    }

    public void InitMonsterTreasuresForEachRoom(Dungeon dungeon, string roomID, bool hasEliteEnemy, bool hasBoss, bool intoGoblin)
    {
        // The room's share of gold and items goes to its monsters: the gold evenly, the items one
        // each to the first monsters, the remainder of the gold to the last. The share is spent as
        // they drop it (GetItemsFromMonster), so a save keeps what is still to drop.
        m_MonsterDrops.Clear();
        int roomIndex = Mathf.Clamp(new List<string>(_RoomIDs(dungeon)).IndexOf(roomID), 0, itemLeft.Length - 1);
        m_RoomIndex = roomIndex;
        int monsters = 0;
        int start = dungeon.GetRountStartIndex(roomID);
        for (int i = start, end = start + dungeon.GetRoundsCount(roomID); i >= 0 && i < end; i++)
        {
            foreach (Game.EnemyInfo enemy in dungeon.roundInfos[i].enemyInfos)
            {
                monsters += enemy.m_Num;
            }
        }
        if (monsters == 0)
            return;
        List<DropItem> items = new List<DropItem>(stageDrop);
        items.AddRange(levelDrop);
        int itemStart = itemCount - _ItemsLeftFrom(roomIndex);
        int money = moneyLeft[roomIndex];
        for (int m = 0; m < monsters; m++)
        {
            List<KeyValuePair<string, int>> drop = new List<KeyValuePair<string, int>>();
            int gold = money / monsters + (m == monsters - 1 ? money % monsters : 0);
            if (gold > 0)
            {
                drop.Add(new KeyValuePair<string, int>(GoldID, gold));
            }
            if (m < itemLeft[roomIndex] && itemStart + m < items.Count)
            {
                DropItem item = items[itemStart + m];
                drop.Add(new KeyValuePair<string, int>(_ItemID(item), _Count(item)));
            }
            m_MonsterDrops.Enqueue(drop);
            // What the room's monsters drop waits in the treasure pool.
            foreach (KeyValuePair<string, int> item in drop)
            {
                TreasureManager.PrecreateTreasure(item.Key);
            }
        }
    }

    static IEnumerable<string> _RoomIDs(Dungeon dungeon)
    {
        foreach (DungeonRoom room in dungeon.GetComponentsInChildren<DungeonRoom>(true))
        {
            yield return room.RoomID;
        }
    }

    /// <summary>
    /// The items still to drop in this room and the rooms after it.
    /// </summary>
    int _ItemsLeftFrom(int roomIndex)
    {
        int left = 0;
        for (int i = roomIndex; i < itemLeft.Length; i++)
        {
            left += itemLeft[i];
        }
        return left;
    }

    public void GetDropsInfoByObject(DObjectController dobject, bool hasVessel, ref List<KeyValuePair<string, int>> dropInfos)
    {
        for (int i = 0; i < objectDrop.Count; i++)
        {
            dropInfos.Add(new KeyValuePair<string, int>(_ItemID(objectDrop[i]), _Count(objectDrop[i])));
        }
        objectDrop.Clear();
    }

    public void GetDropsInfoByObject(NPCController monster, ref List<KeyValuePair<string, int>> dropInfos)
    {
        FightingBehavior.Manager.Instance.GetDrops(ref dropInfos, monster);
    }

    public void GetDropsInfoForIntoGoblin(NPCController goblin, int type, ref List<KeyValuePair<string, int>> dropInfos)
    {
        if (type < intoGoblinDrop.Count)
        {
            foreach (DropItem item in intoGoblinDrop[type])
            {
                dropInfos.Add(new KeyValuePair<string, int>(_ItemID(item), _Count(item)));
            }
            intoGoblinDrop[type].Clear();
        }
    }

    public void GetItemsFromMonster(ref List<KeyValuePair<string, int>> output, NPCController monster)
    {
        if (m_MonsterDrops.Count > 0)
        {
            List<KeyValuePair<string, int>> drop = m_MonsterDrops.Dequeue();
            foreach (KeyValuePair<string, int> item in drop)
            {
                if (item.Key == GoldID)
                    moneyLeft[m_RoomIndex] -= item.Value;
                else
                    itemLeft[m_RoomIndex]--;
            }
            output.AddRange(drop);
        }
    }

    public void GetItemFromGuildDrop(ref List<KeyValuePair<string, int>> output, int roundIndex)
    {
        if (roundIndex < guildDrop.Count)
        {
            foreach (DropItem item in guildDrop[roundIndex])
            {
                output.Add(new KeyValuePair<string, int>(_ItemID(item), _Count(item)));
            }
            guildDrop[roundIndex].Clear();
        }
    }

    /// <summary>
    /// The heal ball type of the item, or -1 when it is no heal ball.
    /// </summary>
    public int GetHealBallTypeByItemID(string itemID)
    {
        // The heal balls are the BuffItem table's rows; the type is the row's place in it.
        int id;
        if (!int.TryParse(itemID, out id) || !CommonData.Instance.mBuffItemTable.HasKey(id))
            return -1;
        return new List<int>(CommonData.Instance.mBuffItemTable.GetIDList()).IndexOf(id);
    }

    public bool HealBallsContains(string itemID)
    {
        return GetHealBallTypeByItemID(itemID) >= 0;
    }

    public bool HealBallsContains(int itemID)
    {
        return HealBallsContains(itemID.ToString());
    }

    public void AddItemToCurrentCollection(string itemID, int gold)
    {
        bool isGold = itemID == GoldID || itemID == "500";
        int count;
        collectedItems.TryGetValue(isGold ? GoldID : itemID, out count);
        collectedItems[isGold ? GoldID : itemID] = count + (isGold ? gold : 1);
        if (isGold)
            moneyCount += gold;
    }

    public void SaveDropData(PlayerPrefController saver)
    {
        saver.SetDropData(itemLeft, moneyLeft, stageDrop, levelDrop, objectDrop, chestDrop, eachChestDrop, eliteDrop, bossDrop, intoGoblinDrop, specChestDrop, eliteTempDrop, guildDrop);
    }

    public void SaveDropCollection(PlayerPrefController saver)
    {
        saver.SetCurrentCollection(collectedItems);
    }

    public void LoadCollectionData(PlayerPrefController saver)
    {
        collectedItems.Clear();
        saver.LoadCurrentCollection(ref collectedItems);
        collectedItems.TryGetValue(GoldID, out moneyCount);
    }

    public void SaveFinishedData()
    {
        // The stage's result as BattleInfo.ClearInfo reports it to the server: the level, its stars
        // (one for the clear, one for no hero down, one for the time left) and what was picked up.
        TELRIRELMainController main = TELRIRELMainController.Instance;
        int rank = 1;
        if (!main.iCtrlManager.PlayerTeam.Exists(pc => pc.IsDead))
            rank++;
        // A mode without a timer (endless, expedition) starts no clock, so it earns no time star.
        if (main.GameUI.m_ctrl.HUD_LevelInfo.haveTiming && main.GameUI.m_ctrl.HUD_LevelInfo.GetCurrentTime() > 0)
            rank++;
        Dictionary<string, object> finishedData = new Dictionary<string, object>();
        finishedData.Add("levelID", Singleton<BattleInfo>.Instance.levelID);
        finishedData.Add("getRank", rank);
        Dictionary<string, object> items = new Dictionary<string, object>();
        foreach (KeyValuePair<string, int> item in collectedItems)
        {
            items.Add(item.Key, item.Value);
        }
        finishedData.Add("collection", items);
        FightingBehavior.Manager.Instance.OnSaveFinishedData(finishedData);
        Singleton<BattleInfo>.Instance.ClearInfo = finishedData;
    }
}
