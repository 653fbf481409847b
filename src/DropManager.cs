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

    public bool isUsingServer;
    public bool specChestIn;
    public int moneyCount;
    public int itemCount;
    public int[] itemLeft;
    public int[] moneyLeft;
    public int[] CurrRoomTotalVesselCount;

    public static bool ContainsVesselName(string dobjectType)
    {
        throw new System.NotImplementedException();
    }

    public static void GetVesselNames(string dobjectType, List<int> vesselIndexs)
    {
        throw new System.NotImplementedException();
    }

    public void AddDropByType(DropType type, Dictionary<string, object> itemData, int index = 0)
    {
        throw new System.NotImplementedException();
    }

    public void AddEachChestDrop(Dictionary<string, object> itemData, int index)
    {
        throw new System.NotImplementedException();
    }

    public void SetEliteTempDropLength(int count)
    {
        throw new System.NotImplementedException();
    }

    public void AddEliteTempDrop(Dictionary<string, object> itemData, int index)
    {
        throw new System.NotImplementedException();
    }

    public void AddEmptyChestDrop()
    {
        throw new System.NotImplementedException();
    }

    public void AddEmptyEachChestDrop()
    {
        throw new System.NotImplementedException();
    }

    public void AddEmptyGuildDrop()
    {
        throw new System.NotImplementedException();
    }

    public void AddEmptyIntoGoblinDrop()
    {
        throw new System.NotImplementedException();
    }

    public void InitMonsterTreasuresForEachRoom(Dungeon dungeon, string roomID, bool hasEliteEnemy, bool hasBoss, bool intoGoblin)
    {
        throw new System.NotImplementedException();
    }

    public void GetDropsInfoByObject(DObjectController dobject, bool hasVessel, ref List<KeyValuePair<string, int>> dropInfos)
    {
        throw new System.NotImplementedException();
    }

    public void GetDropsInfoByObject(NPCController monster, ref List<KeyValuePair<string, int>> dropInfos)
    {
        throw new System.NotImplementedException();
    }

    public void GetDropsInfoForIntoGoblin(NPCController goblin, int type, ref List<KeyValuePair<string, int>> dropInfos)
    {
        throw new System.NotImplementedException();
    }

    public void GetItemsFromMonster(ref List<KeyValuePair<string, int>> output, NPCController monster)
    {
        throw new System.NotImplementedException();
    }

    public void GetItemFromGuildDrop(ref List<KeyValuePair<string, int>> output, int roundIndex)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// The heal ball type of the item, or -1 when it is no heal ball.
    /// </summary>
    public int GetHealBallTypeByItemID(string itemID)
    {
        throw new System.NotImplementedException();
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
        throw new System.NotImplementedException();
    }

    public void SaveDropData(PlayerPrefController saver)
    {
        throw new System.NotImplementedException();
    }

    public void SaveDropCollection(PlayerPrefController saver)
    {
        throw new System.NotImplementedException();
    }

    public void LoadCollectionData(PlayerPrefController saver)
    {
        throw new System.NotImplementedException();
    }

    public void SaveFinishedData()
    {
        throw new System.NotImplementedException();
    }
}
