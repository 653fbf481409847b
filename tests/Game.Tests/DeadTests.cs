using System;
using System.IO;
using UnityEngine;
using Xunit;

// Losing a stage as the host wires it: the dead dialog, its revive and giving up; the pause dialog's
// continue; quitting mid-stage and resuming on the next start; then the rules of the save and its restore.
// Stage 1-2 (100102)'s second round holds an Ogre that the starting team beats (BattleTests); without its
// Hero10101, whose blows go through the Ogre's armour, the team's two casters are beaten by it.
[Collection("Engine")]
public class DeadTests
{
    const int Ogre = 1200102;

    internal static TELRIRELMainController EnterStage(int levelID = 100101)
    {
        BattleInfo battle = Singleton<BattleInfo>.Instance;
        battle.teamGroupID = 1;
        battle.EnterInstance(levelID, () => battle.ToFightingScene(true), false);
        HostRun.RunUntil(() => TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.isLoadingCompleted);
        return TELRIRELMainController.Instance;
    }

    // The team that the Ogre beats: the starting team (group 1) without Hero10101, as the team window takes him out.
    internal static void TakeOutHero10101()
    {
        Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList[1].m_Group.Remove(0);
    }

    // Once the fight's controls are up, auto-battle on: the heroes fight on their own.
    internal static void FightOnAuto(HostRun run)
    {
        HostRun.RunUntil(() => GameObject.Find("AutoBtn") != null);
        run.Tap("AutoBtn");
    }

    // The next start with the saved battle, against a copy of the stand-in whose checkrestart reply names
    // it as open; its dialog's OK takes the player back in.
    static void Resume(string prefs, int levelID, Action<HostRun, TELRIRELMainController> check)
    {
        string folder = HostRun.ServerCopy();
        try
        {
            File.WriteAllText(Path.Combine(folder, "replies", "game", "fighting", "checkrestart.json"),
                "{\"errorcode\": 0, \"levelID\": " + levelID + ", \"dungeonID\": " + levelID + ", \"instance\": \"{\\\"levelID\\\": " + levelID + ", \\\"money\\\": 100}\"}");
            using (HostRun run = new HostRun(folder, prefs))
            {
                run.Tap("EnterGame");
                HostRun.RunUntil(() => run.Screen().Contains("Text \"Go back into the battle you left?\""));
                run.Tap("WindowDialog/OKBtn");
                HostRun.RunUntil(() => TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.isLoadingCompleted);
                check(run, TELRIRELMainController.Instance);
            }
        }
        finally
        {
            File.Delete(prefs);
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void A_team_that_the_ogre_beats_is_offered_a_revive_for_gems_then_gives_up_back_to_the_lobby()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // Stage 1-2 from the stage map, as a player enters it, with Hero10101 out of the team.
            StageTests.OpenTeamChoice(run);
            run.Tap("TeamGrid/Hero10101/m_Button");
            run.Tap("FightButton");
            HostRun.RunUntil(() => TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.isLoadingCompleted);
            TELRIRELMainController main = TELRIRELMainController.Instance;
            Assert.Equal(100102, main.LevelID);
            FightOnAuto(run);
            // The Ogre's blow (its pose's QTE frame) brings up a prompt that slows the fight; the host has
            // no touch screen, so it ends unmet and the time scale comes back.
            float scale = Time.timeScale;
            HostRun.RunUntil(() => main.GameUI.QTEEvent != null && main.GameUI.QTEEvent.currentQTE != null && main.GameUI.QTEEvent.currentQTE.gameObject.activeSelf);
            HUDQTE qte = main.GameUI.QTEEvent.currentQTE;
            Assert.Equal(HUDQTE.QTE_Type.MutiPress, qte.Type);
            // Its touch area is its 100 UI units in screen pixels, counted once though the pooled prompt
            // was set up before (UIScale UI units a pixel).
            Assert.Equal(50f / UIAutoResize.UIScale, qte.checkWidth, 3);
            Assert.Equal(0.5f, Time.timeScale);
            HostRun.RunUntil(() => Time.timeScale == scale);
            Assert.False(qte.Succeed);
            Assert.False(qte.gameObject.activeSelf);
            // The Ogre of the second round fells the team, one hero after another: the dead dialog offers the first revive.
            HostRun.RunUntil(() => main.IsAllPlayersDead && GameObject.Find("WindowDialog") != null);
            Assert.Equal(10010202, main.Round);
            Assert.True(main.IsAllPlayersDead);
            Assert.Contains("Text \"Gem cost x50\"", run.Screen());
            Assert.Contains("RedScreen", run.Screen());

            // With too few gems the revive is refused, and the dialog comes back.
            MainPlayer.Instance.Gem = 10;
            run.Tap("WindowDialog/OKBtn");
            HostRun.RunUntil(() => run.Screen().Contains("Text \"Not enough gems\"") && !run.Screen().Contains("Gem cost"));
            run.Tap("WindowDialog/OKBtn");
            HostRun.RunUntil(() => run.Screen().Contains("Text \"Gem cost x50\"") && !run.Screen().Contains("Not enough gems"));
            Assert.Equal(0, MainPlayer.Instance.ReviveCount);

            // With the gems the server takes the price (fighting/revive) and the team stands up.
            MainPlayer.Instance.Gem = 3000;
            run.Tap("WindowDialog/OKBtn");
            HostRun.RunUntil(() => MainPlayer.Instance.ReviveCount == 1);
            Assert.Equal(2950u, MainPlayer.Instance.Gem);
            Assert.False(main.IsAllPlayersDead);

            // Fallen again to the Ogre, the next revive costs more; giving up leaves the stage.
            HostRun.RunUntil(() => main.IsAllPlayersDead && GameObject.Find("WindowDialog") != null);
            Assert.Contains("Text \"Gem cost x100\"", run.Screen());
            run.Tap("WindowDialog/CancelBtn");
            HostRun.RunUntil(() => Application.loadedLevelName == "LobbyScene3D" && UILobby.Instance != null);

            // The next fight counts its own revives: beaten again (the team kept without Hero10101), its first asks 50.
            StageTests.OpenTeamChoice(run);
            run.Tap("FightButton");
            HostRun.RunUntil(() => TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.isLoadingCompleted);
            main = TELRIRELMainController.Instance;
            FightOnAuto(run);
            HostRun.RunUntil(() => main.IsAllPlayersDead && GameObject.Find("WindowDialog") != null);
            Assert.Contains("Text \"Gem cost x50\"", run.Screen());
        }
    }

    [Fact]
    public void The_pause_dialogs_continue_button_closes_it_and_lets_the_fight_go_on()
    {
        using (HostRun run = HostRun.InLobby())
        {
            TELRIRELMainController main = EnterStage();
            run.Tap("PauseBtn");
            Assert.Contains("ContinueBtn", run.Screen());
            run.Tap("ContinueBtn");
            Assert.False(PauseController.Instance.UIPause);
            Assert.False(main.GameUI.m_ctrl.HUD_LevelOption.PauseDialog.activeSelf);
            Assert.True(main.GameUI.m_GamePad.gameObject.activeInHierarchy);
        }
    }

    [Fact]
    public void A_stage_quit_midway_is_saved_and_the_next_start_goes_back_into_its_round_when_the_server_says_it_is_open()
    {
        string prefs = Path.GetTempFileName();
        int hp = 0;
        using (HostRun run = HostRun.InLobby(false, prefs))
        {
            TELRIRELMainController main = EnterStage(100102);
            FightOnAuto(run);
            // The first round's slimes fall; the quit comes as the Ogre's round begins.
            HostRun.RunUntil(() => main.Round == 10010202 && main.MonstersStillAlive.Exists(m => m.CharAttr.MonsterID == Ogre));
            hp = main.MainPC.CharAttr.HP;
            run.Commands.Execute("quit");
        }
        Resume(prefs, 100102, (run, main) =>
        {
            // The saved room, round and heroes as they were: the Ogre comes again, no slime.
            Assert.Equal("1001021", main.Dungeon.CurrentRoom.RoomID);
            Assert.Equal(hp, main.MainPC.CharAttr.HP);
            HostRun.RunUntil(() => main.MonstersStillAlive.Exists(m => m.CharAttr.MonsterID == Ogre));
            Assert.Equal(10010202, main.Round);
            Assert.DoesNotContain(main.MonstersStillAlive, m => m.CharAttr.MonsterID != Ogre);
        });
    }

    [Fact]
    public void A_stage_quit_as_its_first_room_is_won_resumes_with_the_room_cleared_and_is_fought_on_to_its_reward()
    {
        string prefs = Path.GetTempFileName();
        using (HostRun run = HostRun.InLobby(false, prefs))
        {
            TELRIRELMainController main = EnterStage();
            FightOnAuto(run);
            // The quit comes as the first room's round is won, before the next round is explained.
            HostRun.RunUntil(() => main.Round == 10010102 && !main.Dungeon.CurrentRoom.IsWaveDone);
            run.Commands.Execute("quit");
        }
        Resume(prefs, 100101, (run, main) =>
        {
            // The room stays won: none of its slimes comes back.
            HostRun.Frames(150);
            Assert.True(main.Dungeon.CurrentRoom.IsWaveDone);
            Assert.Empty(main.MonstersStillAlive);
            // On into the next room, whose round is fought with the level's drops, and to the reward.
            FightOnAuto(run);
            HostRun.RunUntil(() => main.Dungeon.CurrentRoom.RoomID == "1001012" && main.MonstersStillAlive.Count > 0);
            HostRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIBattleReward>() != null);
        });
    }

    [Fact]
    public void A_stage_quit_in_a_room_resumes_with_the_drops_its_monsters_had_still_to_give()
    {
        string prefs = Path.GetTempFileName();
        int second;
        using (HostRun run = HostRun.InLobby(false, prefs))
        {
            TELRIRELMainController main = EnterStage();
            FightOnAuto(run);
            // The second room's monsters come, with the first room's gold picked up.
            HostRun.RunUntil(() => main.Dungeon.CurrentRoom.RoomID == "1001012" && main.MonstersStillAlive.Count > 0);
            // The quit comes as the first of them falls, a second into the room's fight: it saves the timer
            // where it is, not where the room was entered, and the monster's gold and item, taken out of the
            // room's share, wait in the room's treasure queue.
            HostRun.RunUntil(() => main.DropDataManager.itemLeft[1] == 0);
            second = main.GameUI.m_ctrl.HUD_LevelInfo.Second;
            run.Commands.Execute("quit");
        }
        Resume(prefs, 100101, (run, main) =>
        {
            Assert.InRange(main.GameUI.m_ctrl.HUD_LevelInfo.Second, second - 1, second);
            // The reward board starts from the first room's gold and the queued drop, kept by the quit.
            Assert.Equal("75", main.GameUI.m_ctrl.HUD_Rewards.qualityLevel[0].GetComponentInChildren<UILabel>(true).text);
            Assert.Equal("1", main.GameUI.m_ctrl.HUD_Rewards.qualityLevel[1].GetComponentInChildren<UILabel>(true).text);
            // Fought again, the room's monsters drop its share: the stage's gold and item are all collected.
            DropManager drops = main.DropDataManager;
            FightOnAuto(run);
            HostRun.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIBattleReward>() != null);
            Assert.Equal(100, drops.collectedItems[DropManager.GoldID]);
            Assert.Equal(1, drops.collectedItems["30001"]);
        });
    }

    [Fact]
    public void A_resumed_battle_keeps_its_cleared_rooms_cleared_with_the_drops_on_their_ground_and_takes_its_round_only_in_its_room()
    {
        // A save as the quit writes it, in stage 1-1's first room after its round was fought: the room in
        // the room caches as cleared, the round the next room's.
        string prefs = Path.GetTempFileName();
        using (HostRun.InLobby(false, prefs))
        {
            PlayerPrefs.SetString(PlayerPrefsKey.LastAccountID, Singleton<Main>.Instance.PlayerUniqueLabel);
            PlayerPrefs.SetString(PlayerPrefsKey.DungeonID, "100101");
            PlayerPrefs.SetString(PlayerPrefsKey.DungeonRoom, "1001011");
            PlayerPrefs.SetString(PlayerPrefsKey.EntryExitName, "door1");
            PlayerPrefs.SetString(PlayerPrefsKey.RoundID, "10010102");
            PlayerPrefs.SetInt(PlayerPrefsKey.RoomCachesName, 2);
            PlayerPrefs.SetString(PlayerPrefsKey.RoomCachesWaveStateName + "0" + PlayerPrefsKey.DictKeyName, "1001011");
            PlayerPrefs.SetInt(PlayerPrefsKey.RoomCachesWaveStateName + PlayerPrefsKey.IndexName + "1001011", 1);
            // The next room too, as a room walked back into.
            PlayerPrefs.SetString(PlayerPrefsKey.RoomCachesWaveStateName + "1" + PlayerPrefsKey.DictKeyName, "1001012");
            PlayerPrefs.SetInt(PlayerPrefsKey.RoomCachesWaveStateName + PlayerPrefsKey.IndexName + "1001012", 1);
            // And 40 gold that lay on its ground.
            DungeonRoomObjectData gold = new DungeonRoomObjectData("1001011", "100", new GameObject().transform, false) { goldAmount = 40 };
            PlayerPrefs.SetInt(PlayerPrefsKey.RoomObjectDataTreasureName, 1);
            PlayerPrefs.SetString(PlayerPrefsKey.RoomObjectDataTreasureName + PlayerPrefsKey.ListCountName + 0, MiniJSON.Json.Serialize(gold.ToData()));
            PlayerPrefs.Save();
        }
        Resume(prefs, 100101, (run, main) =>
        {
            // The gold lies there again, in a treasure manager of the room.
            Assert.Contains(main.TreasureManagerCollecter.GetComponentsInChildren<TreasureObject>(), t => t.name == "Gold(40)");
            Assert.True(main.Dungeon.CurrentRoom.IsWaveDone);
            Assert.True(main.Dungeon.RoomsCaches["1001011"].K3_Wave_Done);
            Assert.Equal("door2", main.nextExitID);
            // The round of another room is not taken: none of this room's is fought again.
            HostRun.Frames(150);
            Assert.NotEqual(10010101, main.Round);
            Assert.Empty(main.MonstersStillAlive);

            // Going through the exit into a room cleared before, it stays cleared: no round comes again.
            main.ChangeRoom("1001012", "door1");
            HostRun.RunUntil(() => main.Dungeon.CurrentRoom.RoomID == "1001012" && main.Dungeon.State == Dungeon.RoomState.Waiting);
            HostRun.Frames(150);
            Assert.True(main.Dungeon.CurrentRoom.IsWaveDone);
            Assert.Empty(main.MonstersStillAlive);
        });
    }

    [Fact]
    public void A_save_is_resumed_only_with_its_dungeon_room_and_entry_which_the_battle_then_takes()
    {
        using (new HostRun())
        {
            BattleInfo battle = Singleton<BattleInfo>.Instance;
            PlayerPrefs.SetString(PlayerPrefsKey.DungeonID, "100101");
            PlayerPrefs.SetString(PlayerPrefsKey.DungeonRoom, "1001012");
            Assert.False(battle.LoadSaveData());

            PlayerPrefs.SetString(PlayerPrefsKey.EntryExitName, "door2");
            Assert.True(battle.LoadSaveData());
            Assert.Equal(100101, battle.dungeonID);
            Assert.Equal("1001012", battle.roomID);
            Assert.Equal("door2", battle.exitID);

            // Settled or given up, the save is gone.
            PlayerPrefController.ClearAllData();
            Assert.False(PlayerPrefs.HasKey(PlayerPrefsKey.DungeonID));
            Assert.False(battle.SaveController.Loaded);
        }
    }
}
