using UnityEngine;
using Xunit;

// The special instances (cave, festival, the battle launcher) from the lobby as the host wires them.
[Collection("Engine")]
public class SpecialInstanceTests
{
    private static string Label(string path)
    {
        return GameObject.Find(path).GetComponent<UILabel>().text;
    }

    // The labels of the activity quests' sub buttons on screen.
    private static string[] SubButtons()
    {
        return System.Array.ConvertAll(System.Array.FindAll(Object.FindObjectsOfType<ActivityQuestSubBtn>(), s => s.m_btn.gameObject.activeInHierarchy), s => s.m_label.text);
    }

    // Taps a level, checks its window's title and sends the team in: the stamina is paid, the battle loads.
    private static void SendTeamToLevel(HostRun run, string level, string title)
    {
        uint stamina = Singleton<MainPlayer>.Instance.Stamina;
        run.Tap(level);
        HostRun.Frames(2);
        Assert.Equal(title, Label("UILevelInfo/LevelTitle"));
        run.Tap("ReadyBtn");
        HostRun.Frames(2);
        run.Tap("FightButton");
        HostRun.RunUntil(() => Singleton<MainPlayer>.Instance.Stamina < stamina);
        Assert.NotNull(GameObject.Find("UILoading"));
    }

    // The level entered is fought as itself, in its own dungeon's room, to its own reward.
    private static void FightToReward(HostRun run, int levelID, string room, string gold)
    {
        TELRIRELMainController main = BattleModeTests.Fight();
        Assert.Equal(levelID, main.LevelID);
        Assert.Equal(room, main.Dungeon.CurrentRoom.RoomID);
        run.Tap("AutoBtn");
        Assert.Equal(gold, BattleModeTests.Reward().GoldLabel.text);
    }

    [Fact]
    public void The_cave_lists_its_stages_refuses_a_locked_level_and_a_team_enters_an_open_one()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Cave");
            HostRun.Frames(3);
            Assert.Equal("The Deep Cave", Label("Stage9001/m_ActivityName"));
            run.Tap("Stage9002");
            Assert.Null(GameObject.Find("UISelectDifficult"));

            run.Tap("Stage9001");
            HostRun.Frames(3);
            Assert.Equal(Localization.Get("UI20004") + "[5DFF00]3", Label("UISelectDifficult/Timescount"));
            // An activity's stamina row, tries, buy button and part show only for an activity (IsActiveQuest).
            Assert.All(new[] { "StaminaRow2", "BuyTimesBtn2", "Timescount2", "spriteObject2" }, name => Assert.Null(GameObject.Find(name)));
            Assert.Null(GameObject.Find("Level_3"));
            run.Tap("Level_2");
            Assert.Contains("Label \"Opens at level 40.\"", run.Screen());
            Assert.Null(GameObject.Find("UILevelInfo"));
            // Cave 2 needs both Cave 1 cleared and the player at its team level (the window opened again).
            MainPlayer player = Singleton<MainPlayer>.Instance;
            player.UpdateRank(900101, 3);
            for (int level = 30; level <= 40; level += 10)
            {
                player.Level = level;
                HostRun.Frames(40);
                run.Tap("BackButton");
                HostRun.Frames(10);
                run.Tap("Stage9001");
                HostRun.Frames(3);
                run.Tap("Level_2");
                HostRun.Frames(10);
                Assert.Equal(level == 40, GameObject.Find("UILevelInfo") != null);
            }
            Assert.Equal("Cave 2 The Depths", Label("UILevelInfo/LevelTitle"));
            // A cave takes no raid tickets: their row hides with its label.
            Assert.Null(GameObject.Find("raidsCurrencylb"));
            // user has level 40's row: the top frame's stamina reads its MaxStamina.
            Assert.EndsWith("/100[-]", Label("UITopFrame/Stamina"));
            run.Tap("BackButton");
            HostRun.Frames(10);

            SendTeamToLevel(run, "Level_1", "Cave 1 The Mouth");
            FightToReward(run, 900101, "9001011", "110");

            // Cave 2 is fought as itself in the caves' dungeon, to its own reward.
            run.Tap("UIBattleReward/OKBtn");
            HostRun.RunUntil(() => Application.loadedLevelName == "LobbyScene3D" && UILobby.Instance != null);
            run.Tap("MenuPanel/Cave");
            HostRun.Frames(3);
            run.Tap("Stage9001");
            HostRun.Frames(3);
            SendTeamToLevel(run, "Level_2", "Cave 2 The Depths");
            FightToReward(run, 900102, "9001011", "120");
        }
    }

    [Fact]
    public void The_festivals_used_tries_are_bought_back_with_the_gems_and_its_stage_opens()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            run.Tap("MenuPanel/HolyNight");
            HostRun.Frames(3);
            Assert.Equal("Holy Night", Label("UISelectDifficult/Title"));
            Assert.Equal("[FF0000]" + Localization.Get("UI1014"), Label("UISelectDifficult/Timescount"));
            // With too few gems the purchase opens the gem dialog and sends nothing.
            player.Gem = 10;
            run.Tap("BuyTimesBtn");
            run.Tap("WindowDialog/OKBtn");
            Assert.Contains("Text \"Not enough gems\"", run.Screen());
            Assert.Equal(2, player.GetStageRecordData(900201, "DailyClear"));
            player.Gem = 3000;
            run.Tap("BuyTimesBtn");
            run.Tap("WindowDialog/OKBtn");
            HostRun.RunUntil(() => player.Gem == 2950);
            Assert.Equal(Localization.Get("UI20004") + "[5DFF00]2", Label("UISelectDifficult/Timescount"));
            Assert.Equal(0, player.GetStageRecordData(900201, "DailyClear"));
            Assert.Equal(1, player.GetStageRecordData(900201, "DailyReset"));

            // With a try left, its level is fought.
            SendTeamToLevel(run, "Level_1", "Holy Night 1 The Square");
            FightToReward(run, 900201, "9002011", "130");

            // Used up again, the level's window counts the festival's tries, and its Ready opens the VIP dialog
            // instead of the team: the day's one reset (CaveResetTimes) is bought.
            run.Tap("UIBattleReward/OKBtn");
            HostRun.RunUntil(() => Application.loadedLevelName == "LobbyScene3D" && UILobby.Instance != null);
            player.GetStageRecord(900201)["DailyClear"] = 2;
            run.Tap("MenuPanel/HolyNight");
            HostRun.Frames(3);
            run.Tap("Level_1");
            HostRun.Frames(2);
            Assert.Equal("[FF0000]0/2[-]", Label("DailyTimes"));
            run.Tap("ReadyBtn");
            Assert.Null(GameObject.Find("UITeam"));
            Assert.Contains("Text \"VIP 2 gives more cave tries.\"", run.Screen());
        }
    }

    [Fact]
    public void The_battle_launcher_enters_its_instance_with_its_own_team()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/UIIGee");
            run.Tap("UIIGee/_btn10");
            TELRIRELMainController main = BattleModeTests.Fight();
            Assert.Equal(100, Singleton<BattleInfo>.Instance.teamGroupID);
            Assert.Equal(700010, main.LevelID);
            // Quitting the fight keeps it for the next start.
            run.Commands.Execute("quit");
            Assert.True(main.SaveController.Saved);
        }
    }

    [Fact]
    public void The_activity_quests_loaded_at_login_give_a_finished_quests_reward_once()
    {
        using (HostRun run = HostRun.InLobby())
        {
            uint gem = Singleton<MainPlayer>.Instance.Gem;
            run.Tap("MenuPanel/ActivityQuest");
            HostRun.Frames(3);
            Assert.Equal("Festival Trials", Label("UIActivityQuest/MainContent"));
            Assert.Equal(new[] { "Grow Strong" }, SubButtons());
            Assert.Equal("30/40", Label("QuestWrap/Cell1/m_value"));
            Assert.Null(GameObject.Find("QuestWrap/Cell1/showgo/m_btn"));
            // The fund's buy panel stays hidden with its button.
            Assert.Null(GameObject.Find("BuyBtn"));

            // At level 40 the window's QuestRefresh raises the reply's value (30) from the player's level.
            run.Tap("UIActivityQuest/CloseBtn");
            HostRun.RunUntil(() => GameObject.Find("UIActivityQuest") == null);
            Singleton<MainPlayer>.Instance.Level = 40;
            run.Tap("MenuPanel/ActivityQuest");
            HostRun.Frames(3);
            Assert.Equal("40/40", Label("QuestWrap/Cell1/m_value"));
            Assert.NotNull(GameObject.Find("QuestWrap/Cell1/showgo/m_btn"));

            run.Tap("QuestWrap/Cell0/showgo/m_btn");
            HostRun.RunUntil(() => GameObject.Find("ItemRewardDialog") != null);
            run.Tap("ItemRewardDialog/OKBtn");
            HostRun.Frames(3);
            Assert.Equal(gem + 50, Singleton<MainPlayer>.Instance.Gem);
            Assert.Equal(Localization.Get("UI220003"), Label("QuestWrap/Cell1/notBtnLabel"));
            // The one sub still shows once, with no blank button beside it.
            Assert.Equal(new[] { "Grow Strong" }, SubButtons());

            // The event's full rewards: the record (4) has reached phase 3, not 6.
            run.Tap("FullBtn");
            HostRun.Frames(2);
            Assert.NotNull(GameObject.Find("Phase3/Reached"));
            Assert.Null(GameObject.Find("Phase6/Reached"));
        }
    }

    [Fact]
    public void The_expedition_map_opens_only_the_current_door_is_raided_and_reset_and_a_team_enters_its_level()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            run.Tap("MenuPanel/Expedition");
            HostRun.Frames(30);
            run.Tap("RestartBtn");
            HostRun.Frames(2);
            // VIP 1 has no resets (vip's ResetExpeditionCount): the VIP dialog names the level that has.
            Assert.Contains("VIP 2 unlocks expedition resets.", run.Screen());
            run.Tap("WindowDialog/CancelBtn");
            HostRun.Frames(30);

            run.Tap("Expedition_00/Level_2");
            Assert.Null(GameObject.Find("UILevelInfo"));
            // The expedition levels carry no daily tries: neither the tries row nor the ten-raid button shows.
            run.Tap("Expedition_00/Level_1");
            HostRun.Frames(2);
            Assert.Null(GameObject.Find("UILevelInfo/DailyRow"));
            Assert.Null(GameObject.Find("UILevelInfo/RaidsRow/Raids10Btn"));
            // The login's FirstLevelPower, at record 0.
            Assert.Equal("[FFFFFF]Suggested power: 1000", Label("UILevelInfo/Power"));

            // The raid takes RaidsExpeditionCost's first 10 raid tickets once fighting/raidsexpedition's reward
            // is shown, and clears the level; the Knight is over the level's hero power.
            run.Tap("RaidsRow/RaidsBtn");
            HostRun.Frames(2);
            Assert.Contains("Text \"Raid for 10 raid tickets?\"", run.Screen());
            run.Tap("WindowDialog/OKBtn");
            HostRun.Frames(2);
            foreach (string hero in new[] { "Hero10201", "Hero10301", "Hero10401" })
            {
                run.Tap("HeroGrid/" + hero + "/m_Button");
            }
            run.Tap("FightButton");
            HostRun.RunUntil(() => GameObject.Find("ItemRewardDialog") != null);
            Assert.Contains("ItemAmount \"x [FFFF00]80[-]\"", run.Screen());
            run.Tap("ItemRewardDialog/OKBtn");
            HostRun.RunUntil(() => GameObject.Find("Expedition_00/Level_1/ClearSprite") != null);
            Assert.Equal(1, player.ExpeditionRecord);
            Assert.Equal(0, player.GetItemAmountByID(50001));

            // VIP 2 resets once a day: fighting/resetexpeditioncount takes the map back to its first door.
            player.VIP = 2;
            run.Tap("RestartBtn");
            HostRun.Frames(2);
            run.Tap("WindowDialog/OKBtn");
            HostRun.RunUntil(() => player.ResetExpeditionCount == 1);
            Assert.Equal(0, player.ExpeditionRecord);
            Assert.Equal("Resets left today: [FF0000]0", Label("UIExpedition/resetCount"));
            Assert.Null(GameObject.Find("Expedition_00/Level_1/ClearSprite"));
            SendTeamToLevel(run, "Expedition_00/Level_1", "The Frozen Pass");
        }
    }

    [Fact]
    public void An_expedition_level_past_the_second_shows_its_name_and_text_from_the_expedition_content()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // At record 2 (the map already shown there) the third door is open: its info reads ExpeditionContent's row 3.
            Singleton<MainPlayer>.Instance.ExpeditionRecord = 2;
            Singleton<MainPlayer>.Instance.expeditionManager.oldRecord = 2;
            run.Tap("MenuPanel/Expedition");
            HostRun.Frames(30);
            run.Tap("Expedition_00/Level_3");
            HostRun.Frames(2);
            Assert.Equal("The Snow Field", Label("UILevelInfo/LevelTitle"));
            Assert.Equal("Cross the snow field.", Label("UILevelInfo/LevelContent"));
        }
    }

    [Fact]
    public void A_returning_player_takes_the_trace_back_gift_once_and_buys_its_bundle_with_the_gems()
    {
        using (HostRun run = HostRun.InLobby())
        {
            int before = Singleton<MainPlayer>.Instance.GetItemAmountByID("60001");
            run.Tap("TraceBackButton");
            HostRun.Frames(3);
            Assert.StartsWith("Ends in 143:", Label("UITraceBack/m_CountDown"));
            Assert.Equal("x30", Label("m_RewardItemParent0/ItemSlot/ItemAmount"));
            Assert.Null(GameObject.Find("m_QuestWrap/Row0"));

            run.Tap("m_RewardReceiveButton");
            HostRun.RunUntil(() => GameObject.Find("ItemRewardDialog") != null);
            Assert.Equal(before + 30, Singleton<MainPlayer>.Instance.GetItemAmountByID("60001"));
            Assert.True(Singleton<MainPlayer>.Instance.traceBackReceive);
            run.Tap("ItemRewardDialog/OKBtn");
            Assert.Equal("x60", Label("m_RewardItemParent0/ItemSlot/ItemAmount"));
            // Short of the bundle's 2000 gems the buy sends nothing; with them it is bought (player/tracebackbuy).
            Singleton<MainPlayer>.Instance.Gem = 1999;
            run.Tap("m_RewardBuyButton");
            Assert.Contains("Text \"Not enough gems\"", run.Screen());
            Assert.False(Singleton<MainPlayer>.Instance.traceBackBuy);
            HostRun.Frames(10);
            run.Tap("WindowDialog/CancelBtn");
            Singleton<MainPlayer>.Instance.Gem = 3000;
            run.Tap("m_RewardBuyButton");
            HostRun.RunUntil(() => Singleton<MainPlayer>.Instance.traceBackBuy);
            Assert.Equal(1000u, Singleton<MainPlayer>.Instance.Gem);
            Assert.Equal(before + 90, Singleton<MainPlayer>.Instance.GetItemAmountByID("60001"));
            Assert.Equal("Bought", Label("m_RewardBuyButtonLabel"));
        }
    }

    [Fact]
    public void The_trace_back_s_login_and_top_up_rewards_are_claimed_once()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("TraceBackButton");
            HostRun.Frames(3);
            int before = Singleton<MainPlayer>.Instance.GetItemAmountByID("50001");
            // The login tab's reward is claimable (the login's record); the top-up tab's is reached by the 50 topped up since.
            foreach (string tab in new[] { "Tab1", "Tab2" })
            {
                run.Tap(tab);
                Assert.Null(GameObject.Find("m_RewardBuy"));
                run.Tap("m_QuestWrap/Row0/Button");
                HostRun.RunUntil(() => GameObject.Find("ItemRewardDialog") != null);
                Assert.Equal("Claimed", Label("m_QuestWrap/Row0/State"));
                Assert.Null(GameObject.Find("m_QuestWrap/Row0/Button"));
                run.Tap("ItemRewardDialog/OKBtn");
                HostRun.RunUntil(() => GameObject.Find("ItemRewardDialog") == null);
            }
            Assert.Equal("Top up 50", Label("m_QuestWrap/Row0/Name"));
            Assert.Equal("(50/50)", Label("m_QuestWrap/Row0/Progress"));
            Assert.Equal(before + 2, Singleton<MainPlayer>.Instance.GetItemAmountByID("50001"));
        }
    }

    [Fact]
    public void A_growing_stamp_is_upgraded_with_its_materials_and_refused_without_them()
    {
        using (HostRun run = HostRun.InLobby())
        {
            int before = Singleton<MainPlayer>.Instance.GetItemAmountByID("60001");
            run.Tap("MenuPanel/UIGrowingStamp");
            HostRun.Frames(3);
            Assert.Equal("Stamp of Strength LV: 1", Label("StampSlot0/Title"));
            // The bonus's name (IT_STR_Attr) before its value, in words.
            Assert.Equal("[FFE300]Strength[FFFFFF] 2.5\n", Label("StampSlot0/statuslabel"));
            Assert.Equal("Not enough materials", Label("StampSlot1/Btn/BtnLb"));
            run.Tap("StampSlot1/Btn");
            Assert.Null(GameObject.Find("UIGrowingStsmpLevelUp"));

            // Each level's upgrade has its cost (5 items a level) and its bonus (2.5 a level).
            for (int level = 2; level <= 3; level++)
            {
                run.Tap("StampSlot0/Btn");
                HostRun.RunUntil(() => GameObject.Find("UIGrowingStsmpLevelUp") != null);
                Assert.Equal("[FFE300]" + Localization.Get("IT_STR_Attr") + "[FFFFFF]" + (2.5f * level), Label("UIGrowingStsmpLevelUp/newLb"));
                run.Tap("UIGrowingStsmpLevelUp/Btn");
                HostRun.RunUntil(() => GameObject.Find("UIGrowingStsmpLevelUp") == null);
                Assert.Equal("Stamp of Strength LV: " + level, Label("StampSlot0/Title"));
            }
            Assert.Equal(before - 15, Singleton<MainPlayer>.Instance.GetItemAmountByID("60001"));

            // The upgrade to the last level (60) leaves the stamp's title, without its materials and button.
            Singleton<MainPlayer>.Instance.growingStampRecord.record[0].level = 59;
            Singleton<MainPlayer>.Instance.AddItem("60001", 295);
            Object.FindObjectOfType<UIGrowingStamp>().SetUI();
            run.Tap("StampSlot0/Btn");
            HostRun.RunUntil(() => GameObject.Find("UIGrowingStsmpLevelUp") != null);
            run.Tap("UIGrowingStsmpLevelUp/Btn");
            HostRun.RunUntil(() => GameObject.Find("UIGrowingStsmpLevelUp") == null);
            Assert.Equal("Stamp of Strength LV: 60", Label("StampSlot0/Title"));
            Assert.Null(GameObject.Find("StampSlot0/Btn"));
        }
    }

    [Fact]
    public void Boss_stamina_is_bought_from_the_boss_hub_until_it_is_full()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/WorldBoss");
            HostRun.RunUntil(() => GameObject.Find("UIBossMain") != null);
            run.Tap("UIBossMain/AddStaminaBtn");
            run.Tap("UIBuyBossStaminaDialog/OKBtn");
            HostRun.RunUntil(() => Singleton<MainPlayer>.Instance.Gem == 2950);
            Assert.Contains("Got 5 boss stamina.", run.Screen());
            Assert.Contains("Bought today: [5DFF00]1/5[-]", run.Screen());
            Assert.Equal(1, Singleton<MainPlayer>.Instance.boss_stamina_recovery_count);

            Singleton<MainPlayer>.Instance.SetBossStamina(10, 0);
            run.Tap("UIBuyBossStaminaDialog/OKBtn");
            Assert.Contains("Boss stamina is full.", run.Screen());
            Assert.Equal(2950u, Singleton<MainPlayer>.Instance.Gem);
        }
    }

    [Fact]
    public void The_boss_hub_lists_the_damage_ranks_rewards()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/WorldBoss");
            HostRun.RunUntil(() => GameObject.Find("UIBossMain") != null);
            run.Tap("rewardBtn");
            HostRun.Frames(2);
            Assert.Equal("10" + Localization.Get("UI321018"), Label("wrapPlayer/2/rankLabel"));
            Assert.Equal("x1", Label("wrapPlayer/0/itemSlot1/ItemAmount"));
        }
    }
}
