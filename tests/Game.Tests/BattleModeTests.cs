/*
 * Drives the running game from the lobby into each battle mode by tapping UI object paths through
 * HostRun. Each test then turns on auto-battle and checks the reward window, the player's saved
 * records and currency. Entry helpers tap a mode's windows and end in Fight, which waits until the
 * battle controller has finished loading. Reward then waits for the result window's OK button, and
 * BackToLobby taps it and waits for the lobby scene. Many tests set fields on the MainPlayer
 * singleton before tapping, so the windows read that state when they open. The Engine collection
 * keeps these tests from running in parallel with others in that xUnit collection.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The battle modes as the host wires them, each entered as its window enters it (or, where no window of
// this build enters it, as BattleTests enters a stage), fought with auto-battle to its result and reward.
[Collection("Engine")]
public class BattleModeTests
{
    /// <summary>
    /// Starts nothing itself: the caller must already have tapped a fight button. It polls frames
    /// until the controller singleton exists and reports loading done. The null check comes first
    /// so the flag is never read before the battle scene creates the instance.
    /// </summary>
    internal static TELRIRELMainController Fight()
    {
        HostRun.RunUntil(() => TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.isLoadingCompleted);
        return TELRIRELMainController.Instance;
    }

    /// <summary>
    /// Enters a level by ID through DeadTests.EnterStage, with no menu taps. The endless tests use
    /// it after setting the player's endless fields directly.
    /// </summary>
    private static TELRIRELMainController Enter(int levelID)
    {
        return DeadTests.EnterStage(levelID);
    }

    /// <summary>
    /// Waits for the reward window to exist and for its OK button to be active, so its labels are
    /// read only once they show the final result. The first FindObjectOfType guards the second
    /// against null while the window is still missing.
    /// </summary>
    internal static UIBattleReward Reward()
    {
        HostRun.RunUntil(() => Object.FindObjectOfType<UIBattleReward>() != null && Object.FindObjectOfType<UIBattleReward>().OKBtn.gameObject.activeSelf);
        return Object.FindObjectOfType<UIBattleReward>();
    }

    /// <summary>
    /// Taps OK through the window's own object name, then waits for both the lobby scene name and
    /// the UILobby instance. A following MenuPanel tap therefore finds the lobby's buttons in
    /// place.
    /// </summary>
    private static void BackToLobby(HostRun run, UIBattleReward reward)
    {
        run.Tap(reward.name + "/OKBtn");
        HostRun.RunUntil(() => Application.loadedLevelName == "LobbyScene3D" && UILobby.Instance != null);
    }

    // The world boss fight from the boss hub, with hero 10101 put in the team.
    private static TELRIRELMainController EnterWorldBoss(HostRun run)
    {
        run.Tap("MenuPanel/WorldBoss");
        // The hub's buttons do not exist until the window loads, so the next taps would miss
        // without this wait.
        HostRun.RunUntil(() => GameObject.Find("UIBossMain") != null);
        run.Tap("fightButton");
        // Tapping this grid button puts hero 10101 in the team before the final fight button is
        // pressed.
        run.Tap("HeroGrid/Hero10101/m_Button");
        run.Tap("FightButton");
        return Fight();
    }

    // An expedition level from its door on the expedition map, fought by the team as it stands.
    private static TELRIRELMainController EnterExpeditionLevel(HostRun run, string door)
    {
        run.Tap(door);
        // Two frames between taps let the level info window, and then the team window, open before
        // their buttons are looked up.
        HostRun.Frames(2);
        run.Tap("ReadyBtn");
        HostRun.Frames(2);
        run.Tap("FightButton");
        return Fight();
    }

    [Fact]
    public void An_elite_stage_opened_by_its_normal_level_is_fought_from_the_elite_map()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Battle_Elite");
            HostRun.Frames(2);
            run.Tap("Level_1");
            run.Tap("ReadyBtn");
            run.Tap("FightButton");
            TELRIRELMainController main = Fight();
            // Level_1 on the elite map resolves to level 200101, fought under the default
            // behaviour.
            Assert.Equal(200101, main.LevelID);
            Assert.IsType<FightingBehavior.Default>(main.manager);
            // Stamina is read right after loading, so the stage's entry cost has already been
            // taken.
            Assert.Equal(68u, Singleton<MainPlayer>.Instance.Stamina);

            // The auto mark shows only once auto is turned on.
            Assert.Null(GameObject.Find("AutoAttackObject"));
            Assert.Null(GameObject.Find("AutoAttackLabel"));
            run.Tap("AutoBtn");
            // After a single tap the label exists under its parent and shows the auto text.
            Assert.Equal("Auto", GameObject.Find("AutoAttackObject/AutoAttackLabel").GetComponent<UILabel>().text);
            // The drop manager is captured before the reward wait, so its money count can be
            // compared with the reward label afterwards.
            DropManager drops = main.DropDataManager;
            UIBattleReward reward = Reward();
            Assert.Equal("***", reward.RankLabel.text);
            // The reward's gold is the gold the fight picked up (its board's count): the level's 200.
            Assert.Equal(drops.moneyCount.ToString(), reward.GoldLabel.text);
            Assert.Equal("200", reward.GoldLabel.text);
            // The win writes a Clear value of 1 into the stage record for 200101.
            Assert.Equal(1, Singleton<MainPlayer>.Instance.GetStageRecordData(200101, "Clear"));
            BackToLobby(run, reward);

            // The day's tries used up (its LevelTime 300), VIP 2 buys its one reset (vip's EliteStageCount),
            // which counts: used up again, the buy opens the VIP dialog.
            MainPlayer player = Singleton<MainPlayer>.Instance;
            player.VIP = 2;
            // Writing the record field directly makes the level look used up without fighting 300
            // times.
            player.GetStageRecord(200101)["DailyClear"] = 300;
            run.Tap("MenuPanel/Battle_Elite");
            HostRun.Frames(2);
            run.Tap("Level_1");
            HostRun.Frames(2);
            run.Tap("BuyTimesBtn");
            // The prompt shows 0 of 1 resets bought, the single reset allowed at VIP 2.
            Assert.Contains("Text \"Reset for 20 gems: [5DFF00]0/1[-] today\"", run.Screen());
            run.Tap("WindowDialog/OKBtn");
            // The reset lands only when the server reply zeroes DailyClear, so the test waits for
            // that instead of a fixed frame count.
            HostRun.RunUntil(() => player.GetStageRecordData(200101, "DailyClear") == 0);
            // 2980 is the balance left after the 20-gem reset named in the prompt.
            Assert.Equal(2980u, player.Gem);
            Assert.Equal(1, player.GetStageRecordData(200101, "DailyReset"));
            // After the reset the window shows the full 300 of 300 tries again.
            Assert.Contains("DailyTimes \"[5DFF00]300/300[-]\"", run.Screen());
            // The tries are used up a second time. Backing out and reopening Level_1 makes the
            // window read the record again before the next buy.
            player.GetStageRecord(200101)["DailyClear"] = 300;
            HostRun.Frames(10);
            run.Tap("BackButton");
            HostRun.Frames(10);
            run.Tap("Level_1");
            HostRun.Frames(2);
            run.Tap("BuyTimesBtn");
            // With the one reset spent, the buy button gives the top-up prompt instead of another
            // reset offer.
            Assert.Contains("Text \"Raise your VIP level to buy more. Top up now?\"", run.Screen());
        }
    }

    [Fact]
    public void A_festival_difficulty_is_chosen_from_the_running_festival_and_fought()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Activity");
            // Each window is awaited by its component before the next tap, since GoBtn and the
            // level buttons belong to windows that load later.
            HostRun.RunUntil(() => Object.FindObjectOfType<UIActivity>() != null);
            run.Tap("GoBtn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UISelectDifficult>() != null);
            HostRun.Frames(2);
            // The hard difficulty opens once the normal one is cleared.
            run.Tap("Level_2");
            // Tapping the locked difficulty only shows this message; Level_1 is tapped next on the
            // same window.
            Assert.Contains("Label \"Opens at level 5.\"", run.Screen());
            run.Tap("Level_1");
            HostRun.RunUntil(() => GameObject.Find("UILevelInfo/LevelTitle") != null);
            Assert.Equal("Harvest Festival: Normal", GameObject.Find("UILevelInfo/LevelTitle").GetComponent<UILabel>().text);
            // StageTests.Items reads the item IDs shown in the level info's item slots, compared
            // in order.
            Assert.Equal(new[] { "30003", "50001" }, StageTests.Items("UILevelInfo/Itemslot"));
            run.Tap("ReadyBtn");
            run.Tap("FightButton");
            TELRIRELMainController main = Fight();
            Assert.IsType<FightingBehavior.Festival>(main.manager);
            run.Tap("AutoBtn");
            UIBattleReward reward = Reward();
            Assert.Equal("120", reward.GoldLabel.text);
            // Winning the normal difficulty leaves level 900302 open on the player.
            Assert.True(Singleton<MainPlayer>.Instance.IsLevelOpen(900302));
        }
    }

    [Fact]
    public void A_guild_dungeon_records_the_guilds_damage_and_its_time_running_out_ends_it()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // GuildTests.OpenGuildDungeon brings up the guild dungeon window that holds the ready
            // button.
            GuildTests.OpenGuildDungeon(run);
            run.Tap("_ready_Btn");
            run.Tap("FightButton");
            TELRIRELMainController main = Fight();
            Assert.IsType<FightingBehavior.GuildCopies>(main.manager);

            // The first round's three monsters score 10 each (their Enemy rows); then the clock runs out.
            run.Tap("AutoBtn");
            // The HUD score is checked only after exactly three kills: 3 × 10 = 30.
            HostRun.RunUntil(() => main.FightState.KillCount == 3);
            Assert.Equal("30", main.GameUI.m_ctrl.HUD_LevelInfo.labScore.text);
            // Setting the HUD clock to 1 makes the time-out path end the fight as a Lose, instead
            // of waiting out the level's real limit.
            main.GameUI.m_ctrl.HUD_LevelInfo.SetTime(1);
            HostRun.RunUntil(() => main.manager.eResult == FightingBehavior.Manager.EResult.Lose);

            // The damage still goes to the guild (fighting/clearinstance, which answers its points).
            UIBattleReward reward = Reward();
            // Even on a Lose the reward window shows the 30 points scored.
            Assert.Equal("30", reward.ScoreLabel.text);
            // The guild point value after the clear reply is 130.
            Assert.Equal(130, Singleton<MainPlayer>.Instance.GuildInformation.OldGuildPoint);
            BackToLobby(run, reward);
        }
    }

    [Fact]
    public void An_endless_level_is_fought_from_its_list_and_the_next_one_opens()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Endless");
            HostRun.RunUntil(() => GameObject.Find("Cell1/_data_UI/main_Btn") != null);
            // Sixty frames let the list lay out all its cells before the screen text is read.
            HostRun.Frames(60);
            // The list's end row (its cap) shows no level of its own: each level stands once.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(run.Screen(), "level_Text \"Level 1\""));
            // A level past the next one is refused.
            run.Tap("Cell2/_data_UI/main_Btn");
            // The refusal text is compared through its localisation key, so the check follows the
            // text table.
            Assert.Contains("Label \"" + Localization.Get("UI250006") + "\"", run.Screen());

            run.Tap("Cell1/_data_UI/main_Btn");
            run.Tap("FightButton");
            TELRIRELMainController main = Fight();
            Assert.IsType<FightingBehavior.Unlimited>(main.manager);
            run.Tap("AutoBtn");
            UIBattleReward reward = Reward();
            Assert.Equal("1", reward.ScoreLabel.text);
            Assert.Equal("60", reward.GoldLabel.text);
            // Clearing level 1 from the list leaves the best level at 0. The next test checks the
            // case where the best level does change.
            Assert.Equal(0, Singleton<MainPlayer>.Instance.bestendlesslevel);
            BackToLobby(run, reward);

            // Level 2, a reward floor, is next.
            run.Tap("MenuPanel/Endless");
            // The reward marker on Cell2 shows only once the list reflects the cleared level 1.
            HostRun.RunUntil(() => GameObject.Find("Cell2/_data_UI/getReward") != null);
            Assert.Equal("Level 2", GameObject.Find("Cell2/_data_UI/level_Text").GetComponent<UILabel>().text);
        }
    }

    [Fact]
    public void Clearing_an_endless_record_level_sets_the_best_level()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            // With endlessLevel at 2 and best at 0, level 800102 is fought as level 3. The score
            // label reads 3 and the best level rises from 0 to 3.
            player.endlessLevel = 2;
            player.bestendlesslevel = 0;
            Enter(800102);
            run.Tap("AutoBtn");
            UIBattleReward reward = Reward();
            Assert.Equal("3", reward.ScoreLabel.text);
            Assert.Equal(3, player.bestendlesslevel);
        }
    }

    [Fact]
    public void An_endless_run_ends_when_the_team_falls()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            player.endlessLevel = 3;
            player.bestendlesslevel = 3;
            // Level 4's Ogre fells a team that it beats: the run is lost, left (fighting/leaveinstance) without a reward.
            DeadTests.TakeOutHero10101();
            TELRIRELMainController main = Enter(800103);
            run.Tap("AutoBtn");
            HostRun.RunUntil(() => main.manager.eResult == FightingBehavior.Manager.EResult.Lose);
            Assert.True(main.IsAllPlayersDead);
            // No OK tap is made: the run returns to the lobby by itself after the loss.
            HostRun.RunUntil(() => Application.loadedLevelName == "LobbyScene3D" && UILobby.Instance != null);
            // The failed run leaves endlessLevel at 3, the level reached before it.
            Assert.Equal(3, player.endlessLevel);
        }
    }

    [Fact]
    public void A_new_endless_run_goes_to_the_record_level_for_gems()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // As after the record level 3; a reset is bought, then used: back at level 0.
            MainPlayer player = Singleton<MainPlayer>.Instance;
            player.endlessLevel = 3;
            player.bestendlesslevel = 3;
            uint gem = player.Gem;
            run.Tap("MenuPanel/Endless");
            HostRun.RunUntil(() => GameObject.Find("_fast_Btn") != null);
            // Two passes through the reset button: the first buys a reset, the second uses it.
            for (int i = 0; i < 2; i++)
            {
                run.Tap("_reset_Btn");
                HostRun.RunUntil(() => GameObject.Find("WindowDialog") != null);
                // The i == 1 test short-circuits, so the buy prompt's text is checked only on the
                // first pass.
                Assert.True(i == 1 || run.Screen().Contains("Buy a reset for 20 gems? (bought 0 of 2)"));
                run.Tap("WindowDialog/OKBtn");
                // Its reply (the bought reset, fighting/buyendlesscount, then the reset used: back at level 0), the dialog gone.
                HostRun.RunUntil(() => (i == 0 ? player.endlesscount > 0 : player.endlessLevel == 0) && GameObject.Find("WindowDialog") == null);
            }
            // Both resets shown in the prompt are accounted for, and the label reports none left.
            Assert.Contains("_rule_Text \"Resets left today: 0\"", run.Screen());
            // The fast button jumps back toward the record level after a confirm dialog.
            run.Tap("_fast_Btn");
            HostRun.RunUntil(() => GameObject.Find("WindowDialog") != null);
            run.Tap("WindowDialog/OKBtn");
            HostRun.Frames(5);
            // The silver chests of the reward floors up to the record (floor 2) cost their gems with the jump's.
            Assert.Contains("_sliver_Text \"50\"", run.Screen());
            run.Tap("_reward2_Btn");
            HostRun.Frames(5);
            run.Tap("WindowDialog/OKBtn");
            HostRun.RunUntil(() => Object.FindObjectOfType<ItemRewardDialog>() != null);
            run.Tap("ItemRewardDialog/OKBtn");
            HostRun.Frames(2);
            Assert.Equal(3, player.endlessLevel);
            // The expected balance takes off the 20-gem reset and two 50-gem charges, one of them
            // the silver chest's 50 shown above, and adds 40.
            Assert.Equal(gem - 20 + 40 - 50 - 50, player.Gem);
        }
    }

    [Fact]
    public void An_endless_reward_floor_gives_its_chest_and_counts_as_passed()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // As after level 1: level 2 is a reward floor (LevelID 0), its silver chest for gems.
            MainPlayer player = Singleton<MainPlayer>.Instance;
            player.endlessLevel = 1;
            uint gem = player.Gem;
            run.Tap("MenuPanel/Endless");
            // Cell2 carries the reward marker because endlessLevel 1 makes level 2 the next floor.
            HostRun.RunUntil(() => GameObject.Find("Cell2/_data_UI/getReward") != null);
            HostRun.Frames(10);
            run.Tap("Cell2/_data_UI/main_Btn");
            run.Tap("_reward2_Btn");
            HostRun.Frames(5);
            // The confirm text is the localised UI250010 string with its %gem placeholder filled
            // with the chest's 50.
            Assert.Contains("Text \"" + Localization.Get("UI250010").Replace("%gem", "50") + "\"", run.Screen());
            run.Tap("WindowDialog/OKBtn");
            HostRun.RunUntil(() => Object.FindObjectOfType<ItemRewardDialog>() != null);
            run.Tap("ItemRewardDialog/OKBtn");
            // Waiting for Cell3's enter button confirms the list was rebuilt with level 3 now
            // enterable.
            HostRun.RunUntil(() => GameObject.Find("Cell3/_data_UI/enterFight") != null);
            Assert.Equal(2, player.endlessLevel);
            Assert.Equal(gem - 50, player.Gem);
            // Cell2 then shows its cleared text, and the gem balance drops by exactly the chest's
            // 50.
            Assert.NotNull(GameObject.Find("Cell2/_data_UI/clearText"));
        }
    }

    [Fact]
    public void The_endless_ranking_shows_the_top_three_guilds_and_the_players_guild()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Endless");
            HostRun.RunUntil(() => GameObject.Find("Cell1/_data_UI/enterFight") != null);
            HostRun.Frames(10);
            // Outside a guild the ranking is not asked for.
            run.Tap("_reward_Btn");
            // With no guild set, the button shows the UI250031 message instead of opening the
            // ranking.
            Assert.Contains("Label \"" + Localization.Get("UI250031") + "\"", run.Screen());
            // In the stand-in's guild Knights, as creating it (GuildTests) makes the player.
            Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildid = 1001;
            run.Tap("_reward_Btn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIEndlessReward>() != null);
            HostRun.Frames(2);
            string screen = run.Screen();
            Assert.Contains("_rank_Name1 \"Dragons\"", screen);
            Assert.Contains("_rank_Point3 \"Points: 600\"", screen);
            Assert.Contains("_guild_rank \"4\"", screen);
            Assert.Contains("_guild_score \"300\"", screen);
            Assert.Contains("_my_score \"30\"", screen);
            // The expected text has no closing quote, so the check matches any minutes that follow
            // 2d 3h.
            Assert.Contains("_closetime_Text \"Ends in 2d 3h", screen);
            // Its reward list: the guild ranks of EndlessReward.
            run.Tap("UIEndlessReward/_reward_Btn");
            HostRun.Frames(2);
            // The rows are the reward slots under the reward window's wrap, in child order.
            UIAramRewardSlot[] rows = Object.FindObjectOfType<UIAramReward>().wrap.GetComponentsInChildren<UIAramRewardSlot>();
            // The rank labels are compared in that same child order.
            Assert.Equal(new[] { "Rank 1", "Rank 3 and below", "Rank 10 and below" }, System.Array.ConvertAll(rows, row => row.groupRank.text));
            // Only the first row's Endlessgo object is checked, and it must be active.
            Assert.True(rows[0].Endlessgo.activeSelf);
        }
    }

    [Fact]
    public void The_world_boss_fight_sends_the_damage_dealt_and_shows_the_bosss_result()
    {
        using (HostRun run = HostRun.InLobby())
        {
            TELRIRELMainController main = EnterWorldBoss(run);
            Assert.IsType<FightingBehavior.WorldBoss>(main.manager);

            // A world boss buff's icon stands on its owner's HP bar while it lasts.
            HostRun.RunUntil(() => main.MonstersStillAlive.Count == 1);
            CharController boss = main.MonstersStillAlive[0] as CharController;
            main.GameUI.WorldBossAddIcon(boss, "Icon_Rage");
            Assert.NotNull(boss.HUDObject.HUDHPBarPosControl.transform.Find("Icon_Rage"));
            main.GameUI.WorldBossCloseIcon(boss, "Icon_Rage");
            // Unity removes destroyed objects at the end of a frame, so one frame passes before
            // the icon's absence is checked.
            HostRun.Frames(1);
            Assert.Null(boss.HUDObject.HUDHPBarPosControl.transform.Find("Icon_Rage"));

            // The hero's hits on the boss are counted; its fall ends the fight.
            run.Tap("AutoBtn");
            UIBattleReward reward = Reward();
            // The damage the manager counted must be positive, and the reward score must show
            // exactly that number.
            int damage = Singleton<MainPlayer>.Instance.worldBossManager.PlayerDamage;
            Assert.True(damage > 0);
            Assert.Equal(damage.ToString(), reward.ScoreLabel.text);
            UIClearBoss clear = Object.FindObjectOfType<UIClearBoss>();
            Assert.Equal("The Stone Giant", clear.bossNameLabel.text);
            // The clear dialog fills its damage label after it appears, so the test waits for the
            // text instead of reading it at once.
            HostRun.RunUntil(() => clear.damageLabel.text == "1000");
            // The answer's reward is listed in the dialog's grid.
            Assert.Contains("ItemAmount \"x [FFFF00]20[-]\"", run.Screen());
            BackToLobby(run, reward);
        }
    }

    [Fact]
    public void A_world_boss_whose_hp_passes_the_int_range_is_still_entered()
    {
        // Works on its own copy of the server folder, so the rewritten reply touches no other
        // test. The finally block deletes the copy even when an assertion fails.
        string folder = HostRun.ServerCopy();
        File.WriteAllText(Path.Combine(folder, "replies", "game", "fighting", "enterWorldBoss.json"),
            "{\"errorcode\": 0, \"boss_stamina\": 4, \"boss_stamina_time\": 300, \"BossHP\": 3000000000}");
        try
        {
            using (HostRun run = HostRun.InLobby(serverFolder: folder))
            {
                Assert.IsType<FightingBehavior.WorldBoss>(EnterWorldBoss(run).manager);
                // The long literal keeps the comparison in 64 bits, matching the stored BossHP.
                Assert.Equal(3000000000L, Singleton<MainPlayer>.Instance.worldBossManager.BossData.BossHP);
            }
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void Leaving_the_world_boss_fight_clears_it_and_goes_straight_to_the_lobby_without_a_reward()
    {
        using (HostRun run = HostRun.InLobby())
        {
            TELRIRELMainController main = EnterWorldBoss(run);
            WorldBossManager manager = Singleton<MainPlayer>.Instance.worldBossManager;
            // Clearing the stored clear data first means a non-null value later can only come from
            // the answer to this leave.
            manager.ClearData = null;
            main.manager.LeaveInstanceToServer(true, false);
            HostRun.RunUntil(() => Application.loadedLevelName == "LobbyScene3D" && UILobby.Instance != null);
            // fighting/clearWorldBoss was sent (its answer came) and no reward screen was passed.
            HostRun.RunUntil(() => manager.ClearData != null);
            // The reward window is looked for only after the lobby has loaded, and none exists.
            Assert.Null(Object.FindObjectOfType<UIBattleReward>());
        }
    }

    [Fact]
    public void An_expedition_level_entered_from_its_map_starts_and_ends_with_the_heroes_hp_carried()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            player.ExpeditionRecord = 0;
            // The saved expedition heroes are cleared, leaving hero 10101 as the only entry before
            // the fight.
            player.expeditionManager.exHeroDict.Clear();
            player.expeditionManager.exHeroDict[10101] = new ExpeditionHero(10101, 50, 100, 0);
            run.Tap("MenuPanel/Expedition");
            HostRun.Frames(30);
            TELRIRELMainController main = EnterExpeditionLevel(run, "Expedition_00/Level_1");
            Assert.Equal(900501, main.LevelID);
            Assert.IsType<FightingBehavior.Expedition>(main.manager);
            CharacterAttribute knight = main.iCtrlManager.PlayerTeam.Find(pc => pc.CharAttr.HeroID == 10101).CharAttr;
            // The saved entry makes the knight start at half of MaxHP (integer division).
            Assert.Equal(knight.MaxHP / 2, knight.HP);

            run.Tap("AutoBtn");
            UIBattleReward reward = Reward();
            Assert.Equal("1", reward.ScoreLabel.text);
            Assert.Equal(1, player.ExpeditionRecord);
            // The heroes' state at the end, in percent rounded up, is the next level's start.
            Assert.InRange(player.expeditionManager.exHeroDict[10101].Hp, 1, 50);
            // Hero 10201 had no saved entry before the fight, and afterwards one is stored at 100.
            Assert.Equal(100, player.expeditionManager.exHeroDict[10201].Hp);

            // Back on the map the cleared level's rock opens the next door, whose level starts with that HP.
            BackToLobby(run, reward);
            run.Tap("MenuPanel/Expedition");
            HostRun.Frames(60);
            main = EnterExpeditionLevel(run, "Expedition_00/Level_2");
            Assert.Equal(900502, main.LevelID);
            knight = main.iCtrlManager.PlayerTeam.Find(pc => pc.CharAttr.HeroID == 10101).CharAttr;
            // The second level's knight starts at no more than half HP, carried over from the
            // first fight.
            Assert.InRange(knight.HP, 1, knight.MaxHP / 2);
        }
    }

    [Fact]
    public void An_expedition_door_past_the_second_fights_its_own_level_to_its_reward()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            // Record and old record are both set to 2, so the map opens door 3 without fighting
            // the first two levels.
            player.ExpeditionRecord = 2;
            player.expeditionManager.oldRecord = 2;
            run.Tap("MenuPanel/Expedition");
            HostRun.Frames(30);
            TELRIRELMainController main = EnterExpeditionLevel(run, "Expedition_00/Level_3");
            // Its own level in the expedition's dungeon, with no time limit (none saved as it changes room).
            Assert.Equal(900503, main.LevelID);
            // The level's own ID is 900503, but its dungeon ID is the expedition's 900501.
            Assert.Equal("900501", main.Dungeon.DungeonID);
            Assert.False(main.manager.haveTiming);

            run.Tap("AutoBtn");
            UIBattleReward reward = Reward();
            Assert.Equal("3", reward.ScoreLabel.text);
            Assert.Equal("80", reward.GoldLabel.text);

            // Past the second map's last door the third map holds the login's levels 7 to 9.
            BackToLobby(run, reward);
            // Setting both record fields to 6 is what makes the third map's doors appear when the
            // map opens again.
            player.ExpeditionRecord = 6;
            player.expeditionManager.oldRecord = 6;
            run.Tap("MenuPanel/Expedition");
            HostRun.Frames(30);
            List<ExpeditionStage> doors = new List<ExpeditionStage>();
            GameObject.Find("Expedition_02").GetComponentsInChildren<ExpeditionStage>(doors);
            // The doors are read in child order from Expedition_02 and must map to levels 900507
            // to 900509.
            Assert.Equal(new[] { 900507, 900508, 900509 }, doors.ConvertAll(door => door.uiLevel.LevelID));
        }
    }

    [Fact]
    public void Before_any_reset_the_login_force_makes_the_door_enemy_power_and_the_fight()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Expedition");
            HostRun.Frames(30);
            run.Tap("Expedition_00/Level_1");
            HostRun.Frames(2);
            // The enemy's tip computes its power from the login's Force at record 0.
            run.Tap("UILevelInfo/Headslot/HeadIcon/button");
            // The enemy tip shows a power of 156 for record 0.
            Assert.Contains("ContentNumber \"156\"", run.Screen());
            HostRun.Frames(10);
            run.Tap("ReadyBtn");
            HostRun.Frames(2);
            run.Tap("FightButton");
            Fight();
            // After loading, the battle info's exForce is 1.
            Assert.Equal(1, Singleton<BattleInfo>.Instance.exForce);
        }
    }

    [Fact]
    public void A_pyramid_level_entered_from_its_launcher_is_fought_to_its_reward()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // The launcher's second button enters the fight directly, with no ready or fight
            // button in between.
            run.Tap("MenuPanel/UIIGee");
            run.Tap("_btn2");
            TELRIRELMainController main = Fight();
            Assert.IsType<FightingBehavior.Pyramid>(main.manager);
            // The second floor is fought as itself, in the floors' dungeon.
            Assert.Equal(700002, main.LevelID);
            // The second floor runs in room 7000011 of the shared floors' dungeon.
            Assert.Equal("7000011", main.Dungeon.CurrentRoom.RoomID);
            run.Tap("AutoBtn");
            UIBattleReward reward = Reward();
            Assert.Equal("100", reward.GoldLabel.text);
            // The win writes a Clear of 1 to level 700002's stage record.
            Assert.Equal(1, Singleton<MainPlayer>.Instance.GetStageRecordData(700002, "Clear"));
        }
    }

    [Fact]
    public void A_table_cleared_on_leaving_a_battle_reads_its_text_again()
    {
        // The table is filled from text instead of a file. The header row names the key column and
        // a Type column, and each later line is one row.
        GUtTableKey1<int> groups = new GUtTableKey1<int>("LevelGroup", false);
        groups.ParseText("Table,Type\n1001,1\n5001,6\n");
        groups.Clear();
        // After Clear, asking for IDs reads the text again, so both keys come back in their text
        // order.
        Assert.Equal(new List<int> { 1001, 5001 }, groups.GetIDList());
        // Row 5001's Type parses to 6.
        Assert.Equal(6, groups.GetValue<int>(5001, "Type"));

        GUtTableKey1List<int> values = new GUtTableKey1List<int>("EffectValue");
        // Both data lines share key 1, so the list table keeps them as two rows under that key.
        values.ParseText("Table,CoolDown\n1,2\n1,3\n");
        values.Clear();
        // Index 1 under key 1 selects the second row, whose CoolDown is 3, after the Clear forced
        // a re-read.
        Assert.Equal(3, values.GetValue<int>(1, 1, "CoolDown"));
    }
}
