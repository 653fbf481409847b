using System.IO;
using UnityEngine;
using Xunit;

// Losing a stage as the host wires it: the dead dialog, its revive and giving up; the pause dialog's
// continue; quitting mid-stage and resuming on the next start; then the rule of the save.
[Collection("Engine")]
public class DeadTests
{
    static TELRIRELMainController EnterStage()
    {
        BattleInfo battle = Singleton<BattleInfo>.Instance;
        battle.teamGroupID = 1;
        battle.EnterInstance(100101, () => battle.ToFightingScene(true), false);
        HostRun.RunUntil(() => TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.isLoadingCompleted);
        return TELRIRELMainController.Instance;
    }

    [Fact]
    public void A_team_that_dies_is_offered_a_revive_for_gems_then_gives_up_back_to_the_lobby()
    {
        using (HostRun run = HostRun.InLobby())
        {
            TELRIRELMainController main = EnterStage();
            HostRun.RunUntil(() => main.MonstersStillAlive.Count == 3);
            foreach (IController pc in main.iCtrlManager.PlayerTeam)
            {
                pc.CharAttr.SetHP(1);
            }
            // The whole team falls: the dead dialog offers the first revive at its price.
            HostRun.RunUntil(() => run.Screen().Contains("WindowDialog"));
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
            Assert.Equal(main.MainPC.CharAttr.MaxHP, main.MainPC.CharAttr.HP);
            Assert.False(main.IsAllPlayersDead);

            // Fallen again, the next revive costs more; giving up leaves the stage (fighting/leaveinstance).
            foreach (IController pc in main.iCtrlManager.PlayerTeam)
            {
                pc.CharAttr.SetHP(1);
            }
            HostRun.RunUntil(() => run.Screen().Contains("Text \"Gem cost x100\""));
            run.Tap("WindowDialog/CancelBtn");
            HostRun.RunUntil(() => Application.loadedLevelName == "LobbyScene3D" && UILobby.Instance != null);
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
    public void A_stage_quit_midway_is_saved_and_the_next_start_goes_back_into_it_when_the_server_says_it_is_open()
    {
        string prefs = Path.GetTempFileName();
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        try
        {
            int hp;
            using (HostRun run = HostRun.InLobby(false, prefs))
            {
                TELRIRELMainController main = EnterStage();
                HostRun.RunUntil(() => main.MonstersStillAlive.Count == 3);
                main.MainPC.CharAttr.SetHP(hp = main.MainPC.CharAttr.MaxHP / 2);
                run.Commands.Execute("quit");
            }

            // The next start, against a copy of the stand-in whose checkrestart reply names the open battle.
            string stubs = Path.Combine(HostRun.Root, "stubs", "GameServer");
            foreach (string file in Directory.GetFiles(stubs, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(folder, Path.GetRelativePath(stubs, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            File.WriteAllText(Path.Combine(folder, "replies", "game", "fighting", "checkrestart.json"),
                "{\"errorcode\": 0, \"levelID\": 100101, \"dungeonID\": 100101, \"instance\": \"{\\\"levelID\\\": 100101, \\\"money\\\": 100}\"}");
            using (HostRun run = new HostRun(folder, prefs))
            {
                run.Tap("EnterGame");
                HostRun.RunUntil(() => run.Screen().Contains("Text \"Go back into the battle you left?\""));
                run.Tap("WindowDialog/OKBtn");
                HostRun.RunUntil(() => TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.isLoadingCompleted);
                // The saved stage and its heroes as they were.
                Assert.Equal("1001011", TELRIRELMainController.Instance.Dungeon.CurrentRoom.RoomID);
                Assert.Equal(hp, TELRIRELMainController.Instance.MainPC.CharAttr.HP);
                HostRun.RunUntil(() => TELRIRELMainController.Instance.MonstersStillAlive.Count == 3);
            }
        }
        finally
        {
            File.Delete(prefs);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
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
