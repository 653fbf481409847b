using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The normal stage as the host wires it, entered as the team choice enters it; then the rules the
// fight rests on.
[Collection("Engine")]
public class BattleTests
{
    [Fact]
    public void Entering_a_normal_stage_loads_the_fighting_scene_with_its_dungeon_rounds_and_drops()
    {
        using (HostRun run = HostRun.InLobby())
        {
            BattleInfo battle = Singleton<BattleInfo>.Instance;
            battle.teamGroupID = 1;
            battle.EnterInstance(100101, () => battle.ToFightingScene(true), false);
            HostRun.RunUntil(() => TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.isLoadingCompleted);

            TELRIRELMainController main = TELRIRELMainController.Instance;
            Assert.Equal("FightingScene", Application.loadedLevelName);
            Assert.IsType<FightingBehavior.Default>(main.manager);
            // Both rounds of the level are fought in the start room, the second with its own group.
            Assert.Equal(0, main.Dungeon.GetRountStartIndex("1001011"));
            Assert.Equal(2, main.Dungeon.GetRoundsCount("1001011"));
            Assert.Equal(1010001, main.Dungeon.roundInfos[1].enemyInfos[0].m_MonsterID);
            // The level's gold and item, from the enter reply, are the stage's drops.
            Assert.Equal(100, main.DropDataManager.moneyCount);
            Assert.Equal(1, main.DropDataManager.itemCount);
        }
    }

    [Fact]
    public void The_level_drops_are_shared_over_the_rooms_and_what_is_picked_up_is_counted()
    {
        DropManager drops = new DropManager();
        Dictionary<string, object> dropInfo = new Dictionary<string, object>
        {
            { "money", 101 },
            { "levelDrop", new List<object> { new Dictionary<string, object> { { "itemid", 30001 }, { "count", 2 } } } },
            { "stageDrop", new List<object> { new Dictionary<string, object> { { "itemid", 60001 } }, new Dictionary<string, object> { { "itemid", 60002 } } } },
        };
        drops.Init(dropInfo, 2);
        // The remainder goes to the last room.
        Assert.Equal(new[] { 50, 51 }, drops.moneyLeft);
        Assert.Equal(new[] { 1, 2 }, drops.itemLeft);

        drops.AddItemToCurrentCollection(DropManager.GoldID, 30);
        drops.AddItemToCurrentCollection(DropManager.GoldID, 20);
        drops.AddItemToCurrentCollection("30001", 0);
        drops.AddItemToCurrentCollection("30001", 0);
        Assert.Equal(50, drops.collectedItems[DropManager.GoldID]);
        Assert.Equal(2, drops.collectedItems["30001"]);
    }

    [Fact]
    public void A_monster_id_finds_its_row_without_its_difficulty()
    {
        // Issue 1, difficulty 3, number 12.
        Assert.Equal(1000012, Game.MonsterInfo.GetNewMonsterTableKey(1030012));
        Assert.Equal(1010001, Singleton<BattleInfo>.Instance.CalcDifficulty(1000001, 1));
    }
}
