/*
 * Drives the lobby through HostRun taps and frame waits, then checks UI labels, item slots and
 * MainPlayer state for stages, team choice, mail, quests, notices, boss stamina, sweeps and
 * activity windows. Each test opens its own lobby run and disposes it when done. Label and Items
 * read the UI by GameObject path. OpenTeamChoice walks from the menu to stage 1-2's team choice.
 * WithStageLimit and the quest test reparse the Level or quest table that CommonData.Instance
 * holds for every test, so each edit is undone in a finally block. Tests in the "Engine"
 * collection run one at a time under xUnit, so no two runs share the engine at once.
 */
using UnityEngine;
using Xunit;

// Stages, team choice, mail, quests and activities from the lobby as the host wires them.
[Collection("Engine")]
public class StageTests
{
    private static string Label(string path)
    {
        // GameObject.Find returns null for a path with no active object, so a missing window ends
        // the test with a NullReferenceException rather than a failed assert.
        return GameObject.Find(path).GetComponent<UILabel>().text;
    }

    // The item ids in the slots under a window's part (a level info's drops), in their order.
    internal static string[] Items(string path)
    {
        // GetComponentsInChildren walks the object and its active children in hierarchy order, so
        // the array follows the slots' on-screen order.
        return System.Array.ConvertAll(GameObject.Find(path).GetComponentsInChildren<ItemSlot>(), slot => slot.ItemID);
    }

    // Stage 1-2 (Level_2) from the stage map, as a player opens it, and its team choice.
    internal static void OpenTeamChoice(HostRun run)
    {
        run.Tap("MenuPanel/Battle");
        // Waits for the stage map to be built so that Level_2 can be found by the next tap.
        HostRun.Frames(2);
        run.Tap("Level_2");
        run.Tap("ReadyBtn");
        // Two more frames let the team choice window appear before the caller taps its buttons.
        HostRun.Frames(2);
    }

    // Runs the steps with stage 1-2 (100102) holding an entry condition in the Level table's first limit
    // columns (LevellimitType_01, LevellimitSet_01), which the shipped rows leave at 0; then reads the
    // table's file again.
    private static void WithStageLimit(int type, int set, System.Action steps)
    {
        // The untouched text is kept so the finally block can parse it back.
        string text = System.IO.File.ReadAllText(System.IO.Path.Combine(HostRun.Root, "src", "Resources", "Table", "Level.txt"));
        try
        {
            // With Multiline, ^ matches at each line start. The pattern takes the row whose first
            // field is 100102 plus its next 15 fields, then two 0 fields, and writes type and set
            // in their place. For example, WithStageLimit(4, 10501, …) turns that row's ",0,0,"
            // into ",4,10501,". If those fields are not both 0, nothing matches and the row parses
            // unchanged. [^,\n] keeps the match inside one line.
            CommonData.Instance.mLevelTable.ParseText(System.Text.RegularExpressions.Regex.Replace(text,
                "^(100102(?:,[^,\n]*){15}),0,0,", "${1}," + type + "," + set + ",", System.Text.RegularExpressions.RegexOptions.Multiline));
            steps();
        }
        finally
        {
            // Runs even when steps throws, so a failed assert cannot leave the changed limit in
            // place for later tests.
            CommonData.Instance.mLevelTable.ParseText(text);
        }
    }

    [Fact]
    public void The_stage_map_shows_the_newest_stage_refuses_a_locked_level_and_one_needing_a_hero_not_owned_and_opens_an_open_one()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Battle");
            // Five frames let the map fill in its title, star label and level nodes before they
            // are read.
            HostRun.Frames(5);
            Assert.Equal("Town Outskirts", Label("UIBattle/StageTitle"));
            // The star label pads each count to two digits.
            Assert.Equal("03/09", Label("StarReward/MainButtonLabel"));
            // Each level's target item: the cleared 1-1's DropTarget, the uncleared 1-2's DropTargetFirst.
            Assert.Equal(new[] { "60001" }, Items("Level_1/LevelObj"));
            Assert.Equal(new[] { "30001" }, Items("Level_2/LevelObj"));

            // 1-3 opens after 1-2, which is not cleared: its node takes no tap.
            run.Tap("Level_3");
            HostRun.Frames(2);
            // No level info window means the tap on the locked node opened nothing.
            Assert.Null(GameObject.Find("UILevelInfo"));

            // A level that needs a hero the player does not own (limit type 4, the Warrior) names the hero.
            WithStageLimit(4, 10501, () =>
            {
                run.Tap("Level_2");
                // Screen() returns the UI as text, so the refusal is found as a Label line there.
                // The check runs inside the lambda, while the limit is still parsed.
                Assert.Contains("Label \"You need Warrior to enter this level.\"", run.Screen());
                Assert.Null(GameObject.Find("UILevelInfo"));
            });

            // By now the Level table has been parsed back, so the same node opens its level info.
            run.Tap("Level_2");
            HostRun.Frames(2);
            Assert.Equal("1-2 The Bridge", Label("UILevelInfo/LevelTitle"));
            // Contains rather than Equal, because the label holds more text around the count.
            Assert.Contains("5/5", Label("DailyTimes"));
            // A text followed by its value (UI20031 + the level's power / 3).
            Assert.Equal("Hero power: 33", Label("UILevelInfo/HeroPower"));
            // A plain stage's level info has no expedition button.
            Assert.Null(GameObject.Find("raidsExpeditionBtn"));
            // The raid tickets' label stands in their row, which a cave's level info hides.
            Assert.Equal("Raid tickets:", Label("UILevelInfo/TicketRow/raidsCurrencylb"));
            // The enemies' heads, the slimes' and the Ogre's in the boss's place (slot 5, marked), and the drops.
            HeadIcon[] heads = GameObject.Find("UILevelInfo/Headslot").GetComponentsInChildren<HeadIcon>();
            // Two heads are shown and both use the same texture.
            Assert.Equal(new[] { "Monster_1", "Monster_1" }, System.Array.ConvertAll(heads, head => head.m_Texture.mainTexture.name));
            // Only the second head, the one in the boss's slot, shows its boss mark.
            Assert.Equal(new[] { false, true }, System.Array.ConvertAll(heads, head => head.BossSprite.gameObject.activeSelf));
            Assert.Equal(new[] { "60001", "30001" }, Items("UILevelInfo/Itemslot"));
        }
    }

    [Fact]
    public void A_stage_star_chest_is_claimed_once_its_stars_are_reached()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Battle");
            HostRun.Frames(2);
            run.Tap("StarReward/Box1");
            run.Tap("RewardDialog/Button");
            // The reward dialog appears only after the claim's reply, so the checks below wait for
            // it.
            HostRun.RunUntil(() => GameObject.Find("ItemRewardDialog") != null);
            // The claim is recorded under 1001 and box 1.
            Assert.True(Singleton<MainPlayer>.Instance.IsStageStarRecord(1001, 1));
            Assert.Equal("Claimed", Label("RewardDialog/ButtonLabel"));
            Assert.Equal(60, Singleton<MainPlayer>.Instance.GetItemAmountByID("60001"));

            // Box2 asks for 6 stars, which the stage's one cleared level does not reach: its button sends nothing.
            run.Tap("ItemRewardDialog/OKBtn");
            // Ten frames let the reward dialog close before the chest dialog is closed.
            HostRun.Frames(10);
            run.Tap("RewardDialog/CloseButton");
            run.Tap("StarReward/Box2");
            Assert.Equal("03/06", Label("RewardDialog/StarAmount"));
            Assert.Equal("Not enough stars yet", Label("RewardDialog/ButtonLabel"));
            run.Tap("RewardDialog/Button");
            HostRun.Frames(10);
            // No record for box 2, because the refused button sent no claim.
            Assert.False(Singleton<MainPlayer>.Instance.IsStageStarRecord(1001, 2));
        }
    }

    [Fact]
    public void The_team_choice_refuses_an_empty_team_and_a_hero_over_the_power_limit_and_a_team_enters_the_stage()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // The level's hero power limit (limit type 1) at the Priest's power: the Knight is over it.
            WithStageLimit(1, Singleton<MainPlayer>.Instance.GetHeroByID(10401).Power, () => OpenTeamChoice(run));
            // The saved team (Knight, Mage, Archer) holds the Knight: it does not go.
            run.Tap("FightButton");
            Assert.Contains("Label \"Knight's power is over this level's limit.\"", run.Screen());
            // Tapping each member in the team grid takes it out, which leaves the team empty.
            foreach (string hero in new[] { "Hero10101", "Hero10201", "Hero10301" })
            {
                run.Tap("TeamGrid/" + hero + "/m_Button");
            }
            run.Tap("FightButton");
            Assert.Contains("Put a hero in the team first.", run.Screen());

            run.Tap("HeroGrid/Hero10101/m_Button");
            Assert.Contains("Label \"Knight's power is over this level's limit.\"", run.Screen());
            // The refused Knight was not added, so team 1 still holds no hero.
            Assert.Equal(0, Singleton<MainPlayer>.Instance.GetTeamCount(1));
            run.Tap("HeroGrid/Hero10401/m_Button");
            Assert.Equal(1, Singleton<MainPlayer>.Instance.GetTeamCount(1));
            run.Tap("FightButton");
            // Entering spends stamina. Waiting for it to reach 54 shows the entry went through
            // before the battle info is read.
            HostRun.RunUntil(() => Singleton<MainPlayer>.Instance.Stamina == 54);
            Assert.Equal(100102, Singleton<BattleInfo>.Instance.levelID);
            Assert.NotNull(GameObject.Find("UILoading"));
        }
    }

    [Fact]
    public void The_mail_box_lists_the_mails_and_one_is_read_and_one_taken()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // The lobby starts with three mails loaded.
            Assert.Equal(3, Singleton<MainPlayer>.Instance.MailList.Count);
            run.Tap("MenuPanel/Mail");
            HostRun.Frames(2);
            // Titles carry NGUI colour tags, opening [FFFAAA] and closing [-], around the text.
            Assert.Equal("[FFFAAA]A gift for you[-]", Label("Mail0/title"));

            // The second row, Mail1, holds the mail with MailIndex 2.
            run.Tap("Mail1");
            HostRun.RunUntil(() => GameObject.Find("UIMail") != null);
            Assert.Equal("[333333]Welcome to the town.[-]", Label("UIMail/Text"));
            Assert.True(Singleton<MainPlayer>.Instance.MailList.Exists(m => m.MailIndex == 2 && m.isRead));
            run.Tap("UIMail/closebtn");
            // Waits until the reader has closed and the list is back, so the next tap finds Mail0.
            HostRun.RunUntil(() => GameObject.Find("UIMail") == null && GameObject.Find("Mail0") != null);

            // The gem count is taken before the claim, so the check compares against the gift's
            // 50.
            uint gem = Singleton<MainPlayer>.Instance.Gem;
            run.Tap("Mail0");
            HostRun.RunUntil(() => GameObject.Find("UIMail") != null);
            run.Tap("OKBtn");
            HostRun.RunUntil(() => GameObject.Find("ItemRewardDialog") != null);
            Assert.Equal(gem + 50, Singleton<MainPlayer>.Instance.Gem);
            // The lobby's gem label is refreshed along with the player's count.
            Assert.Equal((gem + 50).ToString(), UILobby.Instance.Gem.text);
            // Taking the attachment removes the mail, so three become two.
            Assert.Equal(2, Singleton<MainPlayer>.Instance.MailList.Count);

            // A mail's tags are each read up to their own '>', whatever tag comes before them.
            Assert.Equal("Rook thanks the Knight.", Singleton<CUIManager>.Instance.ParseUIContentTag("<#Rook>%playername thanks the <$HERO10101>."));
        }
    }

    [Fact]
    public void A_finished_quest_is_taken_and_an_unfinished_one_leads_to_its_guide_instead()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Quest");
            HostRun.Frames(2);
            Assert.Equal("0/1", Label("UIQuestData/Progress"));
            run.Tap("UIQuestData/Button");
            HostRun.Frames(2);
            // The unfinished quest's button opens its guide, the level info of stage 1-2.
            Assert.Equal("1-2 The Bridge", Label("UILevelInfo/LevelTitle"));
            Assert.False(Singleton<MainPlayer>.Instance.questrecord.IsQuestClear(2));
        }
        // A fresh run, so the daily tab starts from a newly loaded state.
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Quest");
            run.Tap("m_DailyButton");
            HostRun.Frames(5);
            Assert.Equal("Done", Label("UIQuestData/Progress"));
            run.Tap("UIQuestData/Button");
            HostRun.RunUntil(() => GameObject.Find("ItemRewardDialog") != null);
            Assert.True(Singleton<MainPlayer>.Instance.questrecord.IsQuestClear(1));

            // The refreshed tab leads with the monthly card, whose gift is now cached: taken once.
            uint gem = Singleton<MainPlayer>.Instance.Gem;
            run.Tap("ItemRewardDialog/OKBtn");
            HostRun.Frames(10);
            // This second tap takes the monthly card's gift at the top of the refreshed list.
            run.Tap("UIQuestData/Button");
            HostRun.RunUntil(() => GameObject.Find("ItemRewardDialog") != null);
            HostRun.Frames(10);
            // 20 gems over the count taken before, so the gift was taken once.
            Assert.Equal(gem + 20, Singleton<MainPlayer>.Instance.Gem);
        }
        // A rank-count target (type 13, here 1 hero of rank 3) counted again by a record (a stamina
        // purchase's) counts ranks as the quest window's refresh does: a 4-star Knight of rank 1 is none.
        using (HostRun run = HostRun.InLobby())
        {
            string text = System.IO.File.ReadAllText(System.IO.Path.Combine(HostRun.Root, "src", "Resources", "Table", "quest.txt"));
            try
            {
                // String.Replace changes every row holding ",8,100102,1,", turning that target
                // into type 13 with 3 and 1 as its values.
                CommonData.Instance.mQuestTable.ParseText(text.Replace(",8,100102,1,", ",13,3,1,"));
                bool loaded = false;
                // Reloads the quest records from the changed table. The callback flags the end of
                // the load, and RunUntil waits for that flag.
                Singleton<MainPlayer>.Instance.questrecord.LoadQuestList(() => loaded = true);
                HostRun.RunUntil(() => loaded);
                // Raises hero 10201's stars to 4 without touching its rank, so only a count by
                // stars would pass the target.
                Singleton<MainPlayer>.Instance.GetHeroByID(10201).m_iStar = 4;
                run.Tap("MenuPanel/Quest");
                HostRun.Frames(5);
                run.Tap("MenuPanel/BuyStamina");
                HostRun.Frames(2);
                run.Tap("UIBuyStaminaDialog/OKBtn");
                // A purchase costs gems, so dropping under 3000 shows the purchase and its
                // progress update were applied.
                HostRun.RunUntil(() => Singleton<MainPlayer>.Instance.Gem < 3000);
                // The target's first progress stays 0: no hero of the needed rank was counted.
                Assert.Equal(0, System.Linq.Enumerable.First(Singleton<MainPlayer>.Instance.questrecord.GetQuestLists(), q => q.m_iID == 2).m_Progress[0]);
            }
            finally
            {
                // Parses the shipped quest table back even when an assert fails.
                CommonData.Instance.mQuestTable.ParseText(text);
            }
        }
    }

    [Fact]
    public void The_lobby_opens_with_the_notices_and_the_marquee_and_a_tab_shows_its_notice()
    {
        // keepNotices: true lets the lobby open its notices window.
        using (HostRun run = HostRun.InLobby(keepNotices: true))
        {
            HostRun.RunUntil(() => GameObject.Find("UIBulletin") != null);
            Assert.Equal("Welcome, heroes", Label("UIBulletin/Title"));
            // A tab tap swaps the content label to that notice's text.
            run.Tap("Notice1");
            Assert.Equal("The server rests at dawn for one hour.", Label("UIBulletin/Content"));
            // The lobby loads the world talk, whose lines of other players are new, and the marquee scrolls them.
            HostRun.RunUntil(() => run.Screen().Contains("Label \"wanderer: Anyone for a raid?\""));
            Assert.True(Singleton<MainPlayer>.Instance.TalkInformation.WorldTalkHint);
        }
    }

    [Fact]
    public void Boss_stamina_fills_one_point_a_recovery_time_up_to_its_maximum()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            player.SetBossStamina(7, 100);
            // InRange allows one second of slack for time passing between the set and the read.
            Assert.InRange(player.AllBossStaminaCountDown(), 2 * 3600 + 99, 2 * 3600 + 100);
            Assert.True(player.CheckBossStamina(3, false));
            Assert.False(player.CheckBossStamina(4, true));
            player.SetBossStamina(10, 0);
            // At 10 points there is nothing left to count down.
            Assert.Equal(0, player.AllBossStaminaCountDown());
        }
    }

    [Fact]
    public void A_sweep_needs_the_stamina_and_then_shows_its_rewards_and_counts_a_try()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Battle");
            HostRun.Frames(2);
            run.Tap("Level_1");
            // Two stamina is too little for a sweep, so the tap below opens the buy stamina dialog
            // instead of sweeping.
            Singleton<MainPlayer>.Instance.SetStamina(2, 0);
            run.Tap("RaidsBtn");
            HostRun.Frames(5);
            Assert.Null(GameObject.Find("Raids"));
            Assert.NotNull(GameObject.Find("UIBuyStaminaDialog"));

            Singleton<MainPlayer>.Instance.SetStamina(60, 0);
            // The full path picks the sweep button in the level info's raids row.
            run.Tap("UILevelInfo/RaidsRow/RaidsBtn");
            HostRun.RunUntil(() => GameObject.Find("RaidsAdditionalReward") != null);
            Assert.Equal(74u, Singleton<MainPlayer>.Instance.Stamina);
            Assert.Equal(9, Singleton<MainPlayer>.Instance.GetItemAmountByID("50001"));
            // The sweep counts as a clear in the level's record, bringing Clear to 2.
            Assert.Equal(2, Singleton<MainPlayer>.Instance.GetStageRecordData(100101, "Clear"));

            // The ten-raid is VIP 1's (vip's RaidsCount); VIP 0 is told the level that has it.
            run.Tap("RaidsAdditionalReward/OKBtn");
            HostRun.Frames(10);
            // At VIP 1 the ten-raid goes through and shows its rewards.
            run.Tap("Raids10Btn");
            HostRun.RunUntil(() => GameObject.Find("RaidsAdditionalReward") != null);
            run.Tap("RaidsAdditionalReward/OKBtn");
            HostRun.Frames(10);
            // With no sweep tickets VIP 1 (vip's GemCost) raids for gems: a count of one reads singular.
            Singleton<MainPlayer>.Instance.SetItem("50001", 0);
            run.Tap("RaidsBtn");
            // With no tickets, the confirm dialog asks for gems and reads "x1" for a single raid.
            Assert.Contains("Text \"Raid x1? Gem cost: 1\"", run.Screen());
            run.Tap("WindowDialog/CancelBtn");
            // Dropping to VIP 0 makes the same ten-raid tap refuse with the unlock level.
            Singleton<MainPlayer>.Instance.VIP = 0;
            run.Tap("Raids10Btn");
            Assert.Contains("VIP 1 unlocks ten raids at once.", run.Screen());
        }
    }

    [Fact]
    public void A_sweep_the_server_refuses_shows_its_message_and_adds_no_guild_activity()
    {
        string folder = HostRun.ServerCopy();
        // Every sweep request now gets error code 5 with this message.
        System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "replies", "game", "fighting", "getraids.json"), "{\"errorcode\": 5, \"msg\": \"No raids left today\"}");
        try
        {
            using (HostRun run = HostRun.InLobby(serverFolder: folder))
            {
                run.Tap("MenuPanel/Battle");
                HostRun.Frames(2);
                run.Tap("Level_1");
                MainPlayer player = Singleton<MainPlayer>.Instance;
                player.SetStamina(60, 0);
                int active = player.TodayGuildActive;
                run.Tap("RaidsBtn");
                HostRun.RunUntil(() => run.Screen().Contains("No raids left today"));
                // Guild activity is unchanged, so a refused sweep adds nothing.
                Assert.Equal(active, player.TodayGuildActive);
            }
        }
        finally
        {
            // Deletes the copy and its contents even when the test fails.
            System.IO.Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void The_full_reward_window_marks_the_phases_the_record_reached_and_counts_down_to_the_end()
    {
        using (HostRun run = HostRun.InLobby())
        {
            ActivityQuestMain main = new ActivityQuestMain { mainID = 5 };
            main.phaseList.AddRange(new[] { 3, 6 });
            main.phaseRewardList[3] = new System.Collections.Generic.List<Item> { new Item("60001", 2) };
            main.phaseRewardList[6] = new System.Collections.Generic.List<Item> { new Item("2", 50) };
            // A record of 4 for activity 5 passes phase 3 but not phase 6.
            Singleton<MainPlayer>.Instance.activityQuestRecord.phaseRecord[5] = 4;
            GameObject go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/ActivityQuest/UIActivityQuestFullGet", ShowWindowParam.eMask, null);
            // Ends two hours from now. The countdown has lost a moment, so the label reads 01:59
            // and some seconds.
            go.GetComponent<UIActivityQuestFullGet>().Init(main, System.DateTime.Now.AddHours(2));
            Assert.NotNull(GameObject.Find("Phase3/Reached"));
            Assert.Null(GameObject.Find("Phase6/Reached"));
            Assert.StartsWith("0d 01:59:", Label("UIActivityQuestFullGet/TimeLabel"));
        }
    }

    [Fact]
    public void The_world_boss_hub_shows_the_boss_and_a_team_enters_its_fight()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/WorldBoss");
            HostRun.RunUntil(() => GameObject.Find("UIBossMain") != null);
            Assert.Equal("The Stone Giant", Label("UIBossMain/bossNameLabel"));
            Assert.Equal("80%", Label("UIBossMain/bossHPLabel"));

            // Opens the team choice for the boss fight.
            run.Tap("fightButton");
            run.Tap("HeroGrid/Hero10101/m_Button");
            run.Tap("FightButton");
            // Waits for the fight scene to load before the stamina and team are read.
            HostRun.RunUntil(() => Application.loadedLevelName == "FightingScene");
            Assert.Equal(4u, Singleton<MainPlayer>.Instance.noUpdateBossStamina);
            Assert.Equal(9, Singleton<BattleInfo>.Instance.teamGroupID);
        }
    }
}
