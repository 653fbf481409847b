using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The normal stage as the host wires it, entered as the team choice enters it; then the rules the
// fight rests on.
[Collection("Engine")]
public class BattleTests
{
    [Fact]
    public void A_normal_stage_entered_from_the_lobby_is_won_round_by_round_with_auto_battle()
    {
        using (HostRun run = HostRun.InLobby())
        {
            TELRIRELMainController main = DeadTests.EnterStage();
            Assert.Equal("FightingScene", Application.loadedLevelName);
            Assert.IsType<FightingBehavior.Default>(main.manager);
            // The level's first round is fought in the start room, the second, with its own group, in
            // the room behind its exit.
            Assert.Equal(0, main.Dungeon.GetRountStartIndex("1001011"));
            Assert.Equal(1, main.Dungeon.GetRountStartIndex("1001012"));
            Assert.Equal("1001012", main.Dungeon.CurrentRoom.Exits[1].TargetRoomID);
            Assert.Equal(1010001, main.Dungeon.roundInfos[1].enemyInfos[0].m_MonsterID);
            // The level's gold and item, from the enter reply, are the stage's drops, the gold shared over its rooms.
            Assert.Equal(new[] { 50, 50 }, main.DropDataManager.moneyLeft);
            Assert.Equal(1, main.DropDataManager.itemCount);
            // The fight starts: the first round's three monsters come and hit the main PC.
            HostRun.RunUntil(() => main.MonstersStillAlive.Count == 3);
            int hp = main.MainPC.CharAttr.HP;
            HostRun.RunUntil(() => main.MainPC.CharAttr.HP < hp);
            Assert.Equal(10010101, main.Round);
            // The hit shows on his portrait; the members off the field take none of it.
            Assert.Contains("hpLabel \"" + main.MainPC.CharAttr.HP + "/" + main.MainPC.CharAttr.MaxHP + "\"", run.Screen());
            Assert.All(main.iCtrlManager.PCTeam, pc => Assert.True(pc == main.MainPC || pc.CharAttr.HP == pc.CharAttr.MaxHP));

            // With the auto button the hero fights back; the room cleared, he walks out by its open
            // exit into the next room, and wins its round and the stage with it.
            run.Tap("AutoBtn");
            HostRun.RunUntil(() => main.Dungeon.CurrentRoom.RoomID == "1001012");
            Assert.Equal("door2", main.nextExitID);
            Assert.True((main.Dungeon.NextExit.transform.position - main.MainPC.Position).sqrMagnitude < main.Dungeon.NextExit.SqrExitRadus);
            HostRun.RunUntil(() => main.manager.eResult == FightingBehavior.Manager.EResult.Win);
            Assert.Equal(10010103, main.Round);
            Assert.Equal(5, main.FightState.KillCount);

            // The stage is cleared (fighting/clearinstance) and its reward shown, then the lobby again.
            uint coin = Singleton<MainPlayer>.Instance.Coin;
            HostRun.RunUntil(() => Object.FindObjectOfType<UIBattleReward>() != null && Object.FindObjectOfType<UIBattleReward>().OKBtn.gameObject.activeSelf);
            UIBattleReward reward = Object.FindObjectOfType<UIBattleReward>();
            Assert.Equal("100", reward.GoldLabel.text);
            Assert.Equal("30", reward.ExpLabel.text);
            Assert.False(string.IsNullOrEmpty(reward.RankLabel.text));
            Assert.Equal(coin + 100, Singleton<MainPlayer>.Instance.Coin);
            run.Tap(reward.name + "/OKBtn");
            HostRun.RunUntil(() => Application.loadedLevelName == "LobbyScene3D" && UILobby.Instance != null);
        }
    }

    [Fact]
    public void Stage_1_2_is_won_on_auto_by_the_starting_team_each_monster_playing_either_pop_and_1_3_opens()
    {
        using (HostRun run = HostRun.InLobby())
        {
            List<string> log = new List<string>();
            Application.RegisterLogCallback((condition, stackTrace, type) => log.Add(condition));
            StageTests.OpenTeamChoice(run);
            run.Tap("FightButton");
            HostRun.RunUntil(() => TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.isLoadingCompleted);
            TELRIRELMainController main = TELRIRELMainController.Instance;
            DeadTests.FightOnAuto(run);
            // A monster comes in with either pop that GetRandomPop gives: a slime (pose 1), then the Ogre (pose 2).
            HostRun.RunUntil(() => main.MonstersStillAlive.Count > 0);
            CharAnimation slime = main.MonstersStillAlive[0].CharAnimation;
            slime.PlayMonsterPoP(AnimationHandler.AnimationID.POP_02);
            Assert.True(slime.IsPlaying(AnimationHandler.AnimationID.POP_02));
            HostRun.RunUntil(() => main.Round == 10010202 && main.MonstersStillAlive.Count > 0);
            CharAnimation ogre = main.MonstersStillAlive[0].CharAnimation;
            ogre.PlayMonsterPoP(AnimationHandler.AnimationID.POP_02);
            Assert.True(ogre.IsPlaying(AnimationHandler.AnimationID.POP_02));

            // The Ogre falls to the team, and the stage's clear opens 1-3 on the stage map.
            HostRun.RunUntil(() => main.manager.eResult != FightingBehavior.Manager.EResult.None || main.IsAllPlayersDead);
            Assert.Equal(FightingBehavior.Manager.EResult.Win, main.manager.eResult);
            Assert.DoesNotContain(log, line => line.StartsWith("No POP Animation"));
            UIBattleReward reward = BattleModeTests.Reward();
            run.Tap(reward.name + "/OKBtn");
            HostRun.RunUntil(() => Application.loadedLevelName == "LobbyScene3D" && UILobby.Instance != null);
            run.Tap("MenuPanel/Battle");
            HostRun.Frames(2);
            run.Tap("Level_3");
            HostRun.Frames(2);
            Assert.Equal("1-3 The Gate", GameObject.Find("UILevelInfo/LevelTitle").GetComponent<UILabel>().text);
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
    public void Damage_is_the_attacks_percent_lowered_by_the_defence_and_raised_by_a_critical_hit()
    {
        CharacterAttribute attacker = new GameObject("attacker").AddComponent<CharacterAttribute>();
        CharacterAttribute target = new GameObject("target").AddComponent<CharacterAttribute>();
        attacker.AD = 200;
        attacker.AP = 100;
        target.AR = 100;
        target.MR = 0;
        // 150% of 200 AD against 100 armour: 300 * 100 / 200.
        Assert.Equal(150, FightingFomula.Damage(attacker, target, 150, false, false));
        // Magic goes against magic resistance; a critical hit adds half.
        Assert.Equal(150, FightingFomula.Damage(attacker, target, 100, true, true));
        // Penetration takes off armour, and a hit never does less than 1.
        attacker.m_oriIntAttr.SetValue(Game.CharIntAttr.AttrType.ARP, 100);
        Assert.Equal(200, FightingFomula.Damage(attacker, target, 100, false, false));
        Assert.Equal(1, FightingFomula.Damage(attacker, target, 0, false, false));
        // The crit chance less the target's crit resistance, against the roll.
        attacker.m_oriIntAttr.SetValue(Game.CharIntAttr.AttrType.CRI, 30);
        target.m_oriIntAttr.SetValue(Game.CharIntAttr.AttrType.CR, 10);
        Assert.True(FightingFomula.IsCritical(attacker, target, 19));
        Assert.False(FightingFomula.IsCritical(attacker, target, 20));
    }

    [Fact]
    public void A_hit_box_lies_in_front_of_the_attacker_as_its_frame_data_sizes_it()
    {
        BscFrameData hit = new BscFrameData { FP1 = 2f, FP2 = 4f };
        FightingFomula.HitShape shape = FightingFomula.CreateHitShape(Vector3.zero, Vector3.forward, Vector3.right, 1f, hit, 1f, 1f);
        Assert.True(shape.Contains(new Vector3(0.9f, 0f, 3.9f)));
        Assert.False(shape.Contains(new Vector3(0f, 0f, -0.5f)));
        Assert.False(shape.Contains(new Vector3(1.1f, 0f, 2f)));
    }

    [Fact]
    public void A_monster_id_finds_its_row_without_its_difficulty()
    {
        // Issue 1, difficulty 3, number 12.
        Assert.Equal(1000012, Game.MonsterInfo.GetNewMonsterTableKey(1030012));
        Assert.Equal(1010001, Singleton<BattleInfo>.Instance.CalcDifficulty(1000001, 1));
    }

    [Fact]
    public void An_ai_behaviour_is_chosen_by_its_condition()
    {
        AIBehavior behavior = (AIBehavior)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(AIBehavior));
        behavior.m_eCondition = AIBehavior.ECondition.HPUnder;
        behavior.m_fConditionValue = 30f;
        Assert.True(behavior.CheckCondition(30, 10f, false, 0f));
        Assert.False(behavior.CheckCondition(31, 0f, true, 99f));
        behavior.m_eCondition = AIBehavior.ECondition.InDistance;
        behavior.m_fConditionValue = 2f;
        Assert.False(behavior.CheckCondition(100, 2.5f, false, 0f));

        // Checked every time: the damage taken reaching its share of max HP fires and starts again.
        behavior.m_eCondition = AIBehavior.ECondition.DamageTaken;
        behavior.m_fConditionValue = 10f;
        int damage = 99;
        float timer = 0f;
        bool compared = false;
        Assert.False(behavior.CheckEveryTimeCondition(ref damage, 1000, ref timer, ref compared));
        damage = 100;
        Assert.True(behavior.CheckEveryTimeCondition(ref damage, 1000, ref timer, ref compared));
        Assert.Equal(0, damage);
    }
}
