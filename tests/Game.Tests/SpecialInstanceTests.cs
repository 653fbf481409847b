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

    // Taps a level, checks its window's title and drops and sends the team in: the stamina is paid, the battle loads.
    private static void SendTeamToLevel(HostRun run, string level, string title, params string[] drops)
    {
        uint stamina = Singleton<MainPlayer>.Instance.Stamina;
        run.Tap(level);
        HostRun.Frames(2);
        Assert.Equal(title, Label("UILevelInfo/LevelTitle"));
        Assert.Equal(drops, StageTests.Items("UILevelInfo/Itemslot"));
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

            SendTeamToLevel(run, "Level_1", "Cave 1 The Mouth", "30002", "60001");
            FightToReward(run, 900101, "9001011", "110");

            // Cave 2 is fought as itself in the caves' dungeon, to its own reward.
            run.Tap("UIBattleReward/OKBtn");
            HostRun.RunUntil(() => Application.loadedLevelName == "LobbyScene3D" && UILobby.Instance != null);
            run.Tap("MenuPanel/Cave");
            HostRun.Frames(3);
            run.Tap("Stage9001");
            HostRun.Frames(3);
            SendTeamToLevel(run, "Level_2", "Cave 2 The Depths", "30002", "60001");
            FightToReward(run, 900102, "9001011", "120");
        }
    }

    [Fact]
    public void A_three_star_cave_level_is_raided_for_gems_each_raid_of_the_day_dearer()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            player.UpdateRank(900101, 3);
            run.Tap("MenuPanel/Cave");
            HostRun.Frames(3);
            run.Tap("Stage9001");
            HostRun.Frames(3);
            run.Tap("Level_1");
            HostRun.Frames(10);
            // CaveRaidsCost prices the day's raids 10, 20, 30; the reply holds the gems left.
            for (int raids = 1; raids <= 2; raids++)
            {
                run.Tap("RaidsBtn");
                HostRun.RunUntil(() => GameObject.Find("WindowDialog") != null);
                Assert.Contains("Text \"Raid the cave x1 for " + raids * 10 + " gems?\"", run.Screen());
                run.Tap("WindowDialog/OKBtn");
                HostRun.RunUntil(() => player.GetStageRecordData(900101, "DailyRaids") == raids);
                Assert.Equal(2990u, player.Gem);
            }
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
            SendTeamToLevel(run, "Level_1", "Holy Night 1 The Square", "30003", "50001");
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
    public void The_events_window_names_each_running_event_and_its_go_opens_the_events_window()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // activityInfo names the festival, the stage event and the gacha event, with their texts.
            foreach ((string title, string content, string window) in new[] {
                ("Harvest Festival", "The Harvest Festival is on: gather the harvest in its stages for festival drops.", "UISelectDifficult"),
                ("Stage Bonus", "Normal stages give 50% more gold.", "UIBattle"),
                ("Gold Draw Event", "Gold draws give heroes of purple quality or better.", "UIGacha") })
            {
                run.Tap("MenuPanel/Activity");
                HostRun.RunUntil(() => GameObject.Find("UIActivity") != null);
                System.Array.Find(Object.FindObjectsOfType<UIActivitySlot>(), s => s.Title.text == title).SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                Assert.Equal(title, Label("UIActivity/Title"));
                Assert.Equal(content, Label("UIActivity/ActivityContent"));
                run.Tap("GoBtn");
                HostRun.RunUntil(() => GameObject.Find(window) != null);
            }
        }
    }

    [Fact]
    public void An_event_s_rewards_show_when_it_is_picked_after_an_event_with_none()
    {
        // A copy of the stand-in whose stage event gives a reward.
        string folder = HostRun.ServerCopy();
        string all = System.IO.Path.Combine(folder, "replies", "game", "activity", "activityall.json");
        System.IO.File.WriteAllText(all, System.IO.File.ReadAllText(all).Replace("\"Param2\": 3, \"Value\": 50}", "\"Param2\": 3, \"Value\": 50, \"Reward\": [{\"AttachmentID\": \"50001\", \"Amount\": 5}]}"));
        try
        {
            using (HostRun run = HostRun.InLobby(serverFolder: folder))
            {
                run.Tap("MenuPanel/Activity");
                HostRun.RunUntil(() => GameObject.Find("UIActivity") != null);
                // The festival, shown as the window opens, gives none, so its reward block is hidden.
                UIActivity window = Object.FindObjectOfType<UIActivity>();
                Assert.False(window.ActivityReward.activeSelf);
                System.Array.Find(Object.FindObjectsOfType<UIActivitySlot>(), s => s.Title.text == "Stage Bonus").SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                Assert.True(window.ActivityReward.activeInHierarchy);
                Assert.Single(window.RewardGrid.GetComponentsInChildren<ItemSlot>());
            }
        }
        finally
        {
            System.IO.Directory.Delete(folder, true);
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
            // The static activities' subs (StaticAcivitySub) come before the server's.
            Assert.Equal(new[] { "Online Gifts", "Growth Fund", "Free Stamina", "Grow Strong" }, SubButtons());
            run.Tap("SubWrap/Cell3/m_btn");
            HostRun.Frames(2);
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
            run.Tap("SubWrap/Cell3/m_btn");
            HostRun.Frames(2);
            Assert.Equal("40/40", Label("QuestWrap/Cell1/m_value"));
            Assert.NotNull(GameObject.Find("QuestWrap/Cell1/showgo/m_btn"));

            run.Tap("QuestWrap/Cell0/showgo/m_btn");
            HostRun.RunUntil(() => GameObject.Find("ItemRewardDialog") != null);
            run.Tap("ItemRewardDialog/OKBtn");
            HostRun.Frames(3);
            Assert.Equal(gem + 50, Singleton<MainPlayer>.Instance.Gem);
            Assert.Equal(Localization.Get("UI220003"), Label("QuestWrap/Cell1/notBtnLabel"));
            // Each sub still shows once, with no blank button beside them.
            Assert.Equal(new[] { "Online Gifts", "Growth Fund", "Free Stamina", "Grow Strong" }, SubButtons());

            // The event's full rewards: the record (4) has reached phase 3, not 6.
            run.Tap("FullBtn");
            HostRun.Frames(2);
            Assert.NotNull(GameObject.Find("Phase3/Reached"));
            Assert.Null(GameObject.Find("Phase6/Reached"));
        }
    }

    [Fact]
    public void The_online_gift_is_taken_after_its_time_online()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            uint gem = player.Gem;
            player.staticactivituquest.comparetime = System.DateTime.Now;
            run.Tap("MenuPanel/ActivityQuest");
            HostRun.Frames(3);
            Assert.Equal("Online for 30 seconds", Label("QuestWrap/Cell0/m_content"));
            Assert.Equal(Localization.Get("UI220002"), Label("QuestWrap/Cell0/notBtnLabel"));

            // After 30 seconds online (counted from the static activities' load) the gift is taken (activity/setonlinetime).
            run.Tap("UIActivityQuest/CloseBtn");
            HostRun.RunUntil(() => GameObject.Find("UIActivityQuest") == null);
            player.staticactivituquest.comparetime = System.DateTime.Now.AddSeconds(-30);
            run.Tap("MenuPanel/ActivityQuest");
            HostRun.Frames(3);
            // The claimable gift, with no VIP bonus, shows no VIP frame.
            Assert.Null(GameObject.Find("QuestWrap/Cell0/showgo/VipFrame"));
            run.Tap("QuestWrap/Cell0/showgo/m_btn");
            HostRun.RunUntil(() => GameObject.Find("ItemRewardDialog") != null);
            Assert.Equal(gem + 20, player.Gem);
            // Taken, it moves last; the next gift (10 minutes) is not reached.
            Assert.Equal("Online for 30 seconds", Label("QuestWrap/Cell2/m_content"));
            Assert.Equal(Localization.Get("UI220003"), Label("QuestWrap/Cell2/notBtnLabel"));
            Assert.Equal(Localization.Get("UI220002"), Label("QuestWrap/Cell0/notBtnLabel"));
        }
    }

    [Fact]
    public void The_growth_fund_offers_its_unpaid_buy_and_once_bought_gives_its_level_gifts()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            uint gem = player.Gem;
            run.Tap("MenuPanel/ActivityQuest");
            HostRun.Frames(3);
            run.Tap("SubWrap/Cell1/m_btn");
            HostRun.Frames(2);
            Assert.Equal("Buy the fund", Label("Buy_UI/BuyText"));
            Assert.Null(GameObject.Find("QuestWrap"));
            // Its buy leads to the store's fund (a product of version 10041), which the platform's store leaves unpaid.
            run.Tap("BuyBtn");
            HostRun.RunUntil(() => GameObject.Find("UIStore") != null);
            StoreGridCtrl row = System.Array.Find(Object.FindObjectsOfType<StoreGridCtrl>(), r => r.Item0.Lb_Name.text == "Growth Fund");
            row.button0.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            HostRun.Frames(5);
            Assert.Contains(Localization.Get("UI60010"), run.Screen());
            Assert.Empty(player.Storecontent);

            // Bought (as a verified purchase records it), the fund lists its level gifts: level 10's is taken (activity/setgrowmoney).
            player.Storecontent.Add("growth_fund");
            run.Tap("WindowDialog/OKBtn");
            run.Tap("BackButton");
            HostRun.Frames(5);
            run.Tap("SubWrap/Cell0/m_btn");
            run.Tap("SubWrap/Cell1/m_btn");
            HostRun.Frames(2);
            Assert.Equal("Reach level 10", Label("QuestWrap/Cell0/m_content"));
            run.Tap("QuestWrap/Cell0/showgo/m_btn");
            HostRun.RunUntil(() => GameObject.Find("ItemRewardDialog") != null);
            Assert.Equal(gem + 100, player.Gem);
        }
    }

    [Fact]
    public void The_free_stamina_tab_holds_the_meals_window()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/ActivityQuest");
            HostRun.Frames(3);
            run.Tap("SubWrap/Cell2/m_btn");
            HostRun.Frames(2);
            // The meals' window in the quest panel, without its own frame.
            Assert.NotNull(GameObject.Find("QuestPanel/UIFreeStamina/Meal"));
            Assert.Null(GameObject.Find("QuestPanel/UIFreeStamina/CloseBtn"));
            Assert.Null(GameObject.Find("QuestWrap"));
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
            // The enemies' heads by their expedition icons (MonsterIcon_expedition).
            Assert.Equal(2, GameObject.Find("UILevelInfo/Headslot").GetComponentsInChildren<HeadIcon>().Length);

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
            SendTeamToLevel(run, "Expedition_00/Level_1", "The Frozen Pass", "40001", "60001");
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
    public void The_trace_back_s_login_and_top_up_rewards_are_claimed_once_and_a_player_back_below_level_20_gets_the_first_gift_rows()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // A player back below level 20 gets the first rows of TraceBackGift and TraceBackBuy.
            Singleton<MainPlayer>.Instance.traceBackLevel = 10;
            run.Tap("TraceBackButton");
            HostRun.Frames(3);
            Assert.Equal("x15", Label("m_RewardItemParent0/ItemSlot/ItemAmount"));
            Assert.Equal(Localization.Get("TRACEBACKTIP1"), Label("UITraceBack/m_Tip"));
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
            run.Tap("Tab0");
            run.Tap("m_RewardReceiveButton");
            HostRun.RunUntil(() => GameObject.Find("ItemRewardDialog") != null);
            run.Tap("ItemRewardDialog/OKBtn");
            Assert.Equal("1000", Label("m_RewardBuyPrice"));
            Assert.Equal("x30", Label("m_RewardItemParent0/ItemSlot/ItemAmount"));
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
    public void A_growing_stamps_turn_button_plays_its_animation_in_and_out()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/UIGrowingStamp");
            HostRun.Frames(3);
            // The button's grandparent, the stamp, turns in; another stamp's tap turns the first out.
            Animation first = GameObject.Find("StampSlot0").GetComponent<Animation>();
            run.Tap("StampSlot0/Icon/tweenBtn");
            Assert.True(first.IsPlaying("UI_growing_in"));
            run.Tap("StampSlot1/Icon/tweenBtn");
            Assert.True(first.IsPlaying("UI_growing_out"));
            Assert.True(GameObject.Find("StampSlot1").GetComponent<Animation>().IsPlaying("UI_growing_in"));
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
            Assert.Equal("10" + Localization.Get("UI321018"), Label("wrapPlayer/2/GameObject/rankLabel"));
            Assert.Equal("x1", Label("wrapPlayer/0/GameObject/itemSlot1/ItemAmount"));

            // The guild ranks' tab (GuildRankReward), then the final blow's (DamageBossReward's row 0): each shows its
            // own rows alone.
            run.Tap("Btn_GuildReward");
            HostRun.RunUntil(() => Label("wrapPlayer/1/GameObject/rankLabel") == "Rank 2");
            Assert.Equal("x5000", Label("wrapPlayer/0/GameObject/itemSlot1/ItemAmount"));
            run.Tap("Btn_FinalAttackReward");
            HostRun.RunUntil(() => Label("wrapPlayer/0/GameObject/rankLabel") == Localization.Get("UI321016"));
            Assert.Equal("x3", Label("wrapPlayer/0/GameObject/itemSlot0/ItemAmount"));
            Assert.Null(GameObject.Find("wrapPlayer/1/GameObject"));
            Assert.Null(GameObject.Find("wrapPlayer/2/GameObject"));
        }
    }

    [Fact]
    public void The_boss_hubs_leaderboard_loads_the_rankings_it_shows()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/WorldBoss");
            HostRun.RunUntil(() => GameObject.Find("UIBossMain") != null);
            run.Tap("leaderBoardBtn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRanking>() != null);
            Assert.Contains("L_PlayerName \"Rook\"", run.Screen());
        }
    }
}
