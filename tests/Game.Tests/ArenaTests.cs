using System.Linq;
using UnityEngine;
using Xunit;

// Arena, formation PVP, rankings, ARAM, relics, runes, rune war and chess board, as the host wires them
// from the lobby against the game-server stand-in, up to each battle's entry.
[Collection("Engine")]
public class ArenaTests
{
    [Fact]
    public void The_arena_lists_the_opponents_and_a_challenge_enters_the_fighting_scene()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/PVP");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIPVP>() != null);
            Assert.Contains("Namelb \"Rook\"", run.Screen());
            Assert.Equal("150", Object.FindObjectOfType<UIPVP>().Ranklb.text);
            // A card's gems: one per ten ranks above the best rank (150), and the milestones passed (140: 10 gems).
            Assert.Equal("x13", Object.FindObjectOfType<UIPVP>().OpponentList[0].rewaedlb.text);
            Assert.DoesNotContain("rewaedlb \"x0\"", run.Screen());

            // The team window (team 2) with a hero picked enters the fight.
            run.Tap("OpponentList0/StartBtn");
            Assert.Equal(7, Singleton<BattleInfo>.Instance.OpponentID);
            run.Tap("HeroGrid/Hero10101/m_Button");
            run.Tap("FightButton");
            HostRun.RunUntil(() => Application.loadedLevelName == "FightingScene");
            Assert.Equal(Game.BattleType.PVP, Singleton<BattleInfo>.Instance.BattleType);
            Assert.Equal(10201, Singleton<BattleInfo>.Instance.PVPOpponentTeam[0].m_iHeroID);
        }
    }

    [Fact]
    public void A_challenge_that_the_server_refuses_shows_its_message_and_leaves_the_count_as_it_was()
    {
        string folder = HostRun.ServerCopy();
        try
        {
            System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "replies", "game", "arena", "enterpvp.json"),
                "{\"errorcode\": 1, \"msg\": \"Rook is in another fight.\"}");
            using (HostRun run = HostRun.InLobby(serverFolder: folder))
            {
                int count = Singleton<MainPlayer>.Instance.PVPCount;
                run.Tap("MenuPanel/PVP");
                HostRun.RunUntil(() => Object.FindObjectOfType<UIPVP>() != null);
                run.Tap("OpponentList0/StartBtn");
                run.Tap("HeroGrid/Hero10101/m_Button");
                run.Tap("FightButton");
                HostRun.RunUntil(() => run.Screen().Contains("Rook is in another fight."));
                HostRun.Frames(30);
                Assert.Null(GameObject.Find("LobbyUILoading0" + LobbyMain.PVPLoadIng));
                Assert.Equal(count, Singleton<MainPlayer>.Instance.PVPCount);
                Assert.Equal("LobbyScene3D", Application.loadedLevelName);
            }
        }
        finally
        {
            System.IO.Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void A_lost_fight_in_the_log_offers_revenge_and_its_card_the_revenge_fight()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/PVP");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIPVP>() != null);
            run.Tap("LogBtn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIPVPLog>() != null);
            HostRun.Frames(2);
            // Each entry has its row: the lost fight, then a won defence.
            string screen = run.Screen();
            Assert.True(screen.IndexOf("m_name \"Rook\"") < screen.IndexOf("m_name \"Wren\""));
            run.Tap("Slot0/go/revengeBtn");
            HostRun.RunUntil(() => Object.FindObjectOfType<PVPOpponentInfo>() != null);
            PVPOpponentInfo info = Object.FindObjectOfType<PVPOpponentInfo>();
            Assert.Equal("Rook", info.Namelb.text);
            Assert.True(info.RevengeBtn.gameObject.activeSelf);
            Assert.Equal(7, info.oppID);
        }
    }

    [Fact]
    public void The_arena_s_rules_show_the_best_and_current_rank_and_the_rank_s_rewards()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/PVP");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIPVP>() != null);
            run.Tap("RuluBtn");
            UIPVPExplain rules = Object.FindObjectOfType<UIPVPExplain>();
            Assert.Equal("150", rules.historyRanklb.text);
            Assert.Equal("Your rank: 150", rules.nowRanklb.text);
            string screen = run.Screen();
            Assert.True(screen.IndexOf("Name \"Iron Chip\"") < screen.IndexOf("Name \"Stamina Potion\""));
            run.Tap("ColseBtn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIPVPExplain>() == null);
        }
    }

    [Fact]
    public void The_arena_s_rewards_list_each_rank_with_its_items()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/PVP");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIPVP>() != null);
            run.Tap("RewardBtn");
            HostRun.Frames(2);
            UIAramRewardSlot[] rows = Object.FindObjectOfType<UIAramReward>().wrap.GetComponentsInChildren<UIAramRewardSlot>();
            Assert.Equal(new[] { "Rank 1", "Rank 10 and below", "Rank 200 and below" }, System.Array.ConvertAll(rows, row => row.groupRank.text));
            Assert.Equal("x50", rows[0].itemSlot[0].ItemAmount.text);
            Assert.False(rows[1].itemSlot[1].gameObject.activeSelf);
            run.Tap("UIAramReward/Btn_Close");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIAramReward>() == null);
        }
    }

    [Fact]
    public void The_aram_rules_show_the_player_s_reward_and_the_best_reward()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/AramChoice");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIAramChoice>() != null);
            run.Tap("RankBtn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIAramRank>() != null);
            run.Tap("_rule_Btn");
            UIAramRule rule = Object.FindObjectOfType<UIAramRule>();
            // Rank 12 of silver: the row up to rank 50 (reward 1); the best, rank 1's (reward 102).
            System.Func<UIGrid, string[]> amounts = grid => System.Array.ConvertAll(grid.GetComponentsInChildren<RewardItemPrefab>(), item => item._amount_Text.text);
            Assert.Equal(new[] { "x1", "x1" }, amounts(rule.topgrid1));
            Assert.Equal(new[] { "x50", "x5" }, amounts(rule.botgrid1));
            // The guild ARAM's rules (group -1, as UIAramGuild's _rule_Btn opens them) name the guild's rank.
            rule.SettingUI(-1, 100, 3);
            Assert.Equal("Guild ARAM, rank 3", rule._diamond_text.text);
            run.Tap("_close_Btn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIAramRule>() == null);
        }
    }

    [Fact]
    public void A_challenge_with_no_count_left_offers_the_vip_count_instead()
    {
        using (HostRun run = HostRun.InLobby())
        {
            Singleton<MainPlayer>.Instance.PVPCount = int.Parse(CommonData.Instance.GetSetting("PVPCount"));
            run.Tap("MenuPanel/PVP");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIPVP>() != null);
            run.Tap("OpponentList0/StartBtn");
            HostRun.Frames(5);
            Assert.Null(Object.FindObjectOfType<UITeam>());
            Assert.Contains("WindowDialog", run.Screen());
        }
    }

    [Fact]
    public void Fights_bought_twice_in_one_visit_cost_the_second_price_the_second_time()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            player.VIP = 2;
            player.PVPCount = int.Parse(CommonData.Instance.GetSetting("PVPCount"));
            run.Tap("MenuPanel/PVP");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIPVP>() != null);
            HostRun.Frames(2);
            uint gem = player.Gem;
            run.Tap("ResetBtn");
            run.Tap("WindowDialog/OKBtn");
            HostRun.RunUntil(() => player.pvpResetCount == 1);
            Assert.Equal(gem - 10, player.Gem);

            // Spent again: PVPResetCountCost's second price, [10,20,50].
            Object.FindObjectOfType<UIPVP>().FunctionBtn(UIPVP.Btntype.resetTimes);
            Assert.Contains("for 20 gems", run.Screen());
            run.Tap("WindowDialog/OKBtn");
            HostRun.RunUntil(() => player.pvpResetCount == 2);
            Assert.Equal(gem - 30, player.Gem);
        }
    }

    [Fact]
    public void The_rankings_list_each_kind_of_the_menu_and_its_sub_lists()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Ranking");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRanking>() != null);
            Assert.Contains("L_PlayerName \"Rook\"", run.Screen());
            UIRanking ranking = Object.FindObjectOfType<UIRanking>();
            Assert.Equal("150", ranking.selfblock.L_PlayerRank1.text);
            // Another player's row shows no arrow (only the player's own row shows its change).
            Assert.Equal("Rook", ranking.Blocks[0].L_PlayerName.text);
            Assert.False(ranking.Blocks[0].S_Up.gameObject.activeSelf || ranking.Blocks[0].S_Down.gameObject.activeSelf);

            // The kinds' names are the server's (UI140010, UI140020), not the rank format UI140001.
            Assert.DoesNotContain("%rank", run.Screen());
            run.Tap("OutButton1/Btn");
            Assert.Contains("L_PlayerName \"Wren\"", run.Screen());
            run.Tap("OutButton0/Btn");
            run.Tap("InButton1/Btn");
            Assert.Contains("L_PlayerName \"player1\"", run.Screen());
        }
    }

    [Fact]
    public void A_ranking_row_opens_its_player_s_detail()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Ranking");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRanking>() != null);
            run.Tap("WrapContent/Blocks0");
            UIRankingOnDetail detail = Object.FindObjectOfType<UIRankingOnDetail>();
            Assert.Equal("Rook", detail.L_PlayerName.text);
            Assert.Equal("Guild: Owls", detail.L_GuildName.text);
            Assert.Equal(10201, detail._HeroData[0].m_iHeroID);
            Assert.False(detail._HeroList[1].gameObject.activeSelf);
            run.Tap("Btn_Broad");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRankingOnDetail>() == null);
        }
    }

    [Fact]
    public void The_best_hero_row_shows_its_player_s_guild_and_the_hero_s_star_frame()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // The hero list's row of the Knight (UIRanking.MakeButton2) given the herotop1 block of his best player.
            RankBlock rook = new RankBlock(10201, "Rook", 38, 900, "10201");
            rook.GuildName = "Owls";
            rook.AddHero(new Hero(new System.Collections.Generic.Dictionary<string, object> { { "id", 10201 }, { "rk", 1 }, { "level", 30 }, { "star", 2 } }));
            UIBlock_BestHero row = Prefabs.Build(null, "UIBlock_BestHero", typeof(UIBlock_BestHero)).GetComponent<UIBlock_BestHero>();
            row.SetPlayer(10201, rook);
            Assert.Equal("Owls", row.L_GuildName.text);
            Assert.Equal(Hero.GetHeroStarTextureName(2), row.S_Hero_Frame.spriteName);
        }
    }

    [Fact]
    public void Formation_pvp_shows_the_lineups_and_the_team_editor_saves_one()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/FormationPVP");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIFormationPVP>() != null);
            run.Tap("Teams0/_Choice_Btn");
            Assert.NotNull(Object.FindObjectOfType<UIFormationTeam>());
            run.Tap("HeroGrid/Hero_10101/m_Button");
            run.Tap("HeroGrid/Hero_10201/m_Button");
            run.Tap("TypeBtns1");
            run.Tap("OKBtn");
            HostRun.Frames(30);

            FormationPVPHero lineup = Singleton<MainPlayer>.Instance.FormationPVPInfor.GetHeroGroup(1);
            Assert.Equal(new[] { 10101, 10201, 0 }, new[] { lineup.MainHeroID, lineup.SupHeroID1, lineup.SupHeroID2 });
            Assert.Equal(FormationType.ATK, lineup.TeamType);
            Assert.Null(Object.FindObjectOfType<UIFormationTeam>());
            Assert.Contains("Knight", Object.FindObjectOfType<UIFormationPVP>().Teams[0]._Main_Name.text);
        }
    }

    [Fact]
    public void A_formation_chest_won_is_started_and_opened_for_gems_or_when_its_time_is_up()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // A fight's clear (arena/clearformationpvp) gives a chest of the group (2) in the first place.
            FormationPVPManager pvp = Singleton<MainPlayer>.Instance.FormationPVPInfor;
            Singleton<BattleInfo>.Instance.ClearFormationPVP(BattleInfo.PVPtype.win);
            HostRun.RunUntil(() => pvp.GetGiftData(1) != null);
            run.Tap("MenuPanel/FormationPVP");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIFormationPVP>() != null);
            FormationGiftSlot slot = Object.FindObjectOfType<UIFormationPVP>().Gifts[0];
            Assert.Equal("Opens every 3h", slot.Bot_Text.text);
            // The place and its window name the chest's rank (GiftRank 3) alike.
            Assert.Equal("Epic", slot.Rank_Text.text);
            // Its start (arena/unlockformationgift) counts down its 3 hours, which may be paid at 12 gems an hour.
            run.Tap("Gifts0/Main_Btn");
            Assert.Equal("Silver Chest", Object.FindObjectOfType<UIFormationPVPGiftDetail>().Gift_Name.text);
            Assert.Equal("Epic", Object.FindObjectOfType<UIFormationPVPGiftDetail>().Rank_Text.text);
            run.Tap("StartMain_Btn");
            HostRun.RunUntil(() => pvp.CheckGiftIsOpenING() && slot.Cost_Text.text == "36" && Object.FindObjectOfType<UIFormationPVPGiftDetail>() == null);
            // A refresh (as an edited lineup refreshes the window) that finds a closed chest in the place ends its countdown.
            FormationGift started = pvp.GetGiftData(1);
            pvp.AddFormationGift(1, 3, 2);
            slot.SettingUI(0);
            int errors = 0;
            Application.RegisterLogCallback((condition, trace, type) => errors += type == LogType.Exception ? 1 : 0);
            HostRun.Frames(2);
            Application.RegisterLogCallback(null);
            Assert.Equal(0, errors);
            pvp.SetGiftUnlock(1, started.opentime);
            slot.SettingUI(0);
            // The running countdown's window prices what is left of it.
            run.Tap("Gifts0/Main_Btn");
            HostRun.Frames(2);
            Assert.Equal("36", Object.FindObjectOfType<UIFormationPVPGiftDetail>().OpenCost_Text.text);
            run.Tap("OpenMain_Btn");
            HostRun.Frames(10);
            run.Tap("WindowDialog/OKBtn");
            HostRun.RunUntil(() => GameObject.Find("ItemRewardDialog") != null);
            run.Tap("ItemRewardDialog/OKBtn");
            Assert.Null(pvp.GetGiftData(1));
            Assert.Equal(2964u, Singleton<MainPlayer>.Instance.Gem);
            // The emptied place's countdown has stopped: its frames log nothing.
            errors = 0;
            Application.RegisterLogCallback((condition, trace, type) => errors += type == LogType.Exception ? 1 : 0);
            HostRun.Frames(5);
            Application.RegisterLogCallback(null);
            Assert.Equal(0, errors);

            // A chest whose time is up opens with its own button (arena/openformationgift).
            run.Tap("UIFormationPVP/CloseBtn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIFormationPVP>() == null);
            Singleton<BattleInfo>.Instance.ClearFormationPVP(BattleInfo.PVPtype.win);
            HostRun.RunUntil(() => pvp.GetGiftData(1) != null);
            pvp.SetGiftUnlock(1, Singleton<Main>.Instance.ServerTime);
            int chips = Singleton<MainPlayer>.Instance.GetItemAmountByID("60001");
            run.Tap("MenuPanel/FormationPVP");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIFormationPVP>() != null);
            Assert.Equal("Open", Object.FindObjectOfType<UIFormationPVP>().Gifts[0].Bot_Text.text);
            run.Tap("Gifts0/Main_Btn");
            HostRun.RunUntil(() => GameObject.Find("ItemRewardDialog") != null);
            Assert.Equal(chips + 3, Singleton<MainPlayer>.Instance.GetItemAmountByID("60001"));
        }
    }

    [Fact]
    public void The_aram_choice_shows_the_ranked_mode_whose_fight_wants_a_hero_and_enters_the_battle()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/AramChoice");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIAramChoice>() != null);
            UIAramChoice choice = Object.FindObjectOfType<UIAramChoice>();
            Assert.Equal("340", choice.Scorelb.text);
            Assert.Equal("12", choice.Ranklb.text);
            // An unranked player (Rank 0) reads "Unranked", as UIAramRank shows it.
            choice.SettingUI(new System.Collections.Generic.Dictionary<string, object> { { "Aram", new System.Collections.Generic.Dictionary<string, object> { { "Rank", 0 } } }, { "Guild", null } });
            Assert.Equal(Localization.Get("UI20255"), choice.Ranklb.text);

            run.Tap("RankBtn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIAramRank>() != null);
            Assert.True(Singleton<MainPlayer>.Instance.aramManger.aramRankHeroDict.ContainsKey(10101));
            // Only the badge of the player's league (group 1, silver) shows.
            UIAramRank rank = Object.FindObjectOfType<UIAramRank>();
            Assert.Equal(new[] { false, true, false, false }, new[] { rank._rankCopper.activeSelf, rank._rankSilver.activeSelf, rank._rankGold.activeSelf, rank._rankDiamond.activeSelf });
            run.Tap("_Enter_Fight_Btn");
            Assert.Contains(Localization.Get("UI20253"), run.Screen());

            // The picker's team fills both places; the search sends arena/enterAram halfway through its real wait.
            run.Tap("_choice1/m_ChoiceBtn");
            run.Tap("HeroGrid/Hero10101/m_Button");
            run.Tap("HeroGrid/Hero10201/m_Button");
            run.Tap("FightButton");
            Assert.Equal(10201, Object.FindObjectOfType<UIAramRank>()._choice2.getHero());
            run.Tap("_Enter_Fight_Btn");
            HostRun.RunUntil(() => Application.loadedLevelName == "FightingScene");
            Assert.Equal(Game.BattleType.ARAM, Singleton<BattleInfo>.Instance.BattleType);
            Assert.Equal("Rook", Singleton<BattleInfo>.Instance._enemyName);
        }
    }

    [Fact]
    public void The_aram_story_mode_lists_its_levels_and_enters_one()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/AramChoice");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIAramChoice>() != null);
            run.Tap("StoryBtn");
            HostRun.Frames(2);
            UIBattleAramSlot cell = Object.FindObjectOfType<UIBattleAramSlot>();
            Assert.Equal(Localization.Get("LEVEL600101"), cell._Level_Name.text);
            // The open, uncleared level shows its normal part alone.
            Assert.True(cell._Normal_UI.activeSelf);
            Assert.False(cell._Clear_UI.activeSelf || cell._Limit_UI.activeSelf);
            run.Tap("Cell0/_Main_Btn");
            run.Tap("HeroGrid/Hero10101/m_Button");
            run.Tap("FightButton");
            HostRun.RunUntil(() => Application.loadedLevelName == "FightingScene");
        }
    }

    [Fact]
    public void The_chess_board_opens_a_place_for_its_cost_and_sums_the_places_bonuses()
    {
        using (HostRun run = HostRun.InLobby())
        {
            uint coin = Singleton<MainPlayer>.Instance.Coin;
            run.Tap("MenuPanel/Chessbaord");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIChessBoard>() != null);
            Assert.Equal("HP+1", Object.FindObjectOfType<UIChessBoard>().objectlist[0]._name_Text.text);

            run.Tap("objectlist1/_open_Btn");
            run.Tap("WindowDialog/OKBtn");
            HostRun.RunUntil(() => Singleton<MainPlayer>.Instance.ChessBoardList.ChessBoardData.ContainsKey(2));
            Assert.Equal(coin - 2000, Singleton<MainPlayer>.Instance.Coin);
            Assert.Equal("ATK+1", Object.FindObjectOfType<UIChessBoard>().objectlist[1]._name_Text.text);

            // The hero on the first place (HP) gives its 2% of his HP 907.60; the second place holds none (AD).
            run.Tap("_total_Btn");
            string screen = run.Screen();
            Assert.Contains("m_Attr \"ATK\"\n          m_Value \"+0\"", screen);
            Assert.Contains("m_Attr \"HP\"\n          m_Value \"+18.15\"", screen);
            // The line that the window copies shows no blank row of its own.
            Assert.DoesNotContain("m_Attr \"\"", screen);

            // The hero choice lists the heroes; the second takes the first place (chess_board/setherochessboard).
            // With frames between the taps, as a run fed from a file has: the wrap's own start keeps the rows shown.
            run.Tap("objectlist0/_addHero_Btn");
            HostRun.Frames(10);
            run.Tap("slot2/m_Icon/m_Button");
            HostRun.Frames(10);
            run.Tap("confirm_Btn");
            HostRun.RunUntil(() => Singleton<MainPlayer>.Instance.ChessBoardList.GetChessBoardPosHero(1) == 10201);
        }
    }

    [Fact]
    public void The_rune_war_digs_the_own_mine_and_challenges_a_world_mine_s_owner()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MineManager mines = Singleton<MainPlayer>.Instance.mineManager;
            run.Tap("MenuPanel/RuneGather");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRunesWar>() != null);
            // The dig's team window (UIMineTeamSingle): a hero, then its button starts the dig.
            run.Tap("SingleDoBtn");
            HostRun.Frames(2);
            run.Tap("HeroGrid/Hero10101/m_Button");
            run.Tap("FightButton");
            HostRun.RunUntil(() => mines.m_MinePerson.m_bUsing);
            // The dig lasts the team's MineTime (the Knight's power 410: 3600 - 205 seconds), so a fresh dig has dug
            // next to nothing on the rewards' own mine page.
            Assert.Equal(3395, mines.m_MinePerson.MineTime(mines.m_MinePerson.TeamPower()));
            Assert.InRange(mines.m_MinePerson.MineTimeCountDown(), 3386, 3395);
            HostRun.RunUntil(() => Object.FindObjectOfType<UITeam>() == null);
            run.Tap("topBtn1");
            Assert.InRange(int.Parse(Object.FindObjectOfType<UIRunesWorldWarReward>().singleCoinLabel.text), 0, 60);
            HostRun.Frames(10);
            run.Tap("BackButton");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRunesWorldWarReward>() == null);
            // At the dig's end its state's text shows alone, and after the collect neither.
            mines.m_MinePerson.m_EndTime = System.DateTime.UtcNow;
            HostRun.RunUntil(() => run.Screen().Contains("CoinTextState3"));
            Assert.DoesNotContain("CoinTextState2", run.Screen());
            Assert.DoesNotContain("SingleState1ItemSlot", run.Screen());
            run.Tap("SingleDoBtn");
            HostRun.RunUntil(() => !mines.m_MinePerson.m_bUsing);
            Assert.DoesNotContain("CoinTextState", run.Screen());
            // The rewards button opens the reward window on the own mine's page: nothing dug now.
            run.Tap("topBtn1");
            Assert.Equal("0", Object.FindObjectOfType<UIRunesWorldWarReward>().singleCoinLabel.text);

            run.Tap("MenuPanel/RuneFight");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRunesWorldWar>() != null);
            Assert.Equal("Rook", Object.FindObjectOfType<UIRunesWorldWar>().enemyName[0].text);
            Assert.Equal(MineManager.WorldMineType.Rune, mines.GetMineType(1));
            // The challenge's team window (UIMineWorldTeam) has the owner's heroes as the enemy team.
            run.Tap("mineButton0");
            Assert.Equal(10201, Singleton<BattleInfo>.Instance.PVPOpponentTeam[0].m_iHeroID);
            HostRun.Frames(2);
            run.Tap("HeroGrid/Hero10101/m_Button");
            run.Tap("FightButton");
            HostRun.RunUntil(() => Application.loadedLevelName == "FightingScene");
            Assert.Equal(Game.BattleType.Mine, Singleton<BattleInfo>.Instance.BattleType);
            Assert.Equal(38, Singleton<BattleInfo>.Instance._enemyLevel);
        }
    }

    [Fact]
    public void The_rune_war_s_guide_shows_its_own_mine_s_page()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/RuneGather");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRunesWar>() != null);
            run.Tap("topBtn3");
            UIRunesWorldWarLog guide = Object.FindObjectOfType<UIRunesWorldWarExplan>().GetComponent<UIRunesWorldWarLog>();
            Assert.True(guide.single.activeSelf);
            Assert.False(guide.world.activeSelf);
        }
    }

    [Fact]
    public void The_world_rune_war_s_log_lists_the_fights_of_mine_getminelog()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/RuneFight");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRunesWorldWar>() != null);
            run.Tap("topBtn2");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRunesWorldLogSlot>() != null);
            HostRun.Frames(5);
            // The reply's two fights fill the first two cells down the list, the latest first (lost against Rook at
            // mine 1, then won against Wren at mine 2); the other two cells go.
            UIRunesWorldLogSlot[] slots = Object.FindObjectsOfType<UIRunesWorldLogSlot>().OrderBy(slot => slot.name).ToArray();
            Assert.Equal(new[] { "Rook", "Wren" }, slots.Select(slot => slot.enemyName.text));
            Assert.Equal("LV.38", slots[0].enemyLevel.text);
            Assert.True(slots[0].loseObject.activeSelf);
            Assert.True(slots[1].winObject.activeSelf);
        }
    }

    [Fact]
    public void An_empty_world_mine_is_taken_hiding_its_button_and_dug_for_its_team_s_mine_time()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/RuneFight");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRunesWorldWar>() != null);
            Assert.Contains("mineButtonLabel1 \"Occupy\"", run.Screen());
            // The empty mine 2's team window (UIMineTeamSingle): a hero, then its button occupies it (mine/getemptymine).
            run.Tap("mineButton1");
            HostRun.Frames(2);
            run.Tap("HeroGrid/Hero10101/m_Button");
            run.Tap("FightButton");
            // The mine taken (mine/getemptymine) digs for the Knight's MineTime, so nothing much is dug yet.
            MineManager mines = Singleton<MainPlayer>.Instance.mineManager;
            HostRun.RunUntil(() => mines.m_MineWorld[2].m_bUsing);
            MineWorld mine = mines.m_MineWorld[2];
            Assert.Equal(3395, mine.MineTime(mine.TeamPower()));
            Assert.InRange(mine.MineTimeCountDown(), 3386, 3395);
            HostRun.RunUntil(() => Object.FindObjectOfType<UITeam>() == null);
            HostRun.RunUntil(() => !run.Screen().Contains("mineButton1"));
            Assert.DoesNotContain("mineButtonLabel1", run.Screen());
            run.Tap("topBtn1");
            Assert.InRange(int.Parse(Object.FindObjectOfType<UIRunesWorldWarReward>().worldCoinLabel[1].text), 0, 60);
        }
    }

    [Fact]
    public void A_relic_levels_up_for_its_dust_breaks_at_level_2_and_without_dust_shows_where_to_get_it()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            Relic relic = player.relicRecord.record[1];
            Assert.True(player.IsRelicHint());
            run.Tap("MenuPanel/Relic");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRelicLvR>() != null);
            // Each level adds its row of the level table: attack 0.20 and HP 1.00 at +1, 0.22 and 1.10 at +2.
            UIRelicLvR lvR = Object.FindObjectOfType<UIRelicLvR>();
            Assert.False(lvR.BreakBtn.gameObject.activeInHierarchy);
            Assert.Equal("[FFE300]Attack[FFFFFF] 0.20\n[FFE300]HP[FFFFFF] 1.00", lvR.oldLvattr.text);
            Assert.Equal("[FFFFFF] 0.22\n[FFFFFF] 1.10", lvR.newLvattr.text);
            run.Tap("oneUPBtn");
            HostRun.RunUntil(() => relic.level == 2);
            Assert.Equal(700u, player.Dust);
            Assert.False(player.IsRelicHint());

            // Level 2's row names break material 1: the break view shows it (5 Iron Chips and 1000 coins) instead
            // of the level view, and the first break's bonus (Resonance's row under RelicList's LvBreak 101);
            // the break (relic/relicLvBreak) takes them and opens the way to +3, its bonus kept.
            HostRun.RunUntil(() => lvR.BreakBtn.gameObject.activeInHierarchy);
            Assert.False(lvR.oneUPBtn.gameObject.activeInHierarchy);
            Assert.Equal("[FFFFFF] 0.26\n[FFFFFF] 1.30", lvR.newbreakattr.text);
            Assert.Equal("1000", lvR.BreakCost.text);
            run.Tap("BreakBtn");
            HostRun.RunUntil(() => relic.levelBreakLv == 1);
            Assert.Equal(45, player.GetItemAmountByID(60001));
            Assert.Equal(499000u, player.GetMoney(MainPlayer.EMoney.eCoin));
            HostRun.RunUntil(() => lvR.oneUPBtn.gameObject.activeInHierarchy);
            Assert.Equal("[FF0000]5000", lvR.LevelCost.text);
            Assert.Equal("[FFFFFF] 0.28\n[FFFFFF] 1.40", lvR.newLvattr.text);

            // Now the dust is too little (in the window opened again: this one's buttons stay locked).
            run.Tap("BackButton");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRelic>() == null);
            run.Tap("MenuPanel/Relic");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRelicLvR>() != null);
            run.Tap("oneUPBtn");
            Assert.NotNull(Object.FindObjectOfType<UIRelicMatApproach>());
            Assert.Equal(2, relic.level);

            // The star panel likewise adds star 2's row to the +2 relic and its level break; its break view waits.
            run.Tap("StarBtn");
            UIRelicStarR starR = Object.FindObjectOfType<UIRelicStarR>();
            Assert.False(starR.BreakBtn.gameObject.activeInHierarchy);
            Assert.False(starR.BreakCost.gameObject.activeInHierarchy);
            Assert.Equal("[FFE300]Attack[FFFFFF] 0.26\n[FFE300]HP[FFFFFF] 1.30", starR.oldattr.text);
            Assert.Equal("[FFFFFF] 0.36\n[FFFFFF] 1.80", starR.newattr.text);
        }
    }

    [Fact]
    public void A_relic_at_its_top_level_stars_up_and_its_slot_opens_its_level_panel()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // At its top level (+3) the level panel hides its cost row alone.
            Relic relic = Singleton<MainPlayer>.Instance.relicRecord.record[1];
            relic.level = relic.getMaxLevel();
            run.Tap("MenuPanel/Relic");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRelic>() != null);
            UIRelicLvR lvR = Object.FindObjectOfType<UIRelic>().GetComponentInChildren<UIRelicLvR>(true);
            Assert.True(lvR.gameObject.activeInHierarchy);
            Assert.False(lvR.LevelCost.gameObject.activeInHierarchy);

            // The star-up (relic/upgradeRelicStar) reaches the top star, whose row names break material 1: after its
            // clip the break view; the star break (relic/relicStarBreak) raises the star rank and the panel shows the
            // top star. The window takes taps again: from the equip panel the relic's slot opens its level panel.
            run.Tap("StarBtn");
            UIRelicStarR starR = Object.FindObjectOfType<UIRelicStarR>();
            run.Tap("StarGo/oneUPBtn");
            HostRun.RunUntil(() => starR.BreakBtn.gameObject.activeInHierarchy);
            Assert.Equal(2, relic.star);
            Assert.Equal(999u, Singleton<MainPlayer>.Instance.Dust);
            run.Tap("UIRelicStarR/BreakGo/BreakBtn");
            HostRun.RunUntil(() => starR.Rate.text == Localization.Get("UI290013") && starR.Rate.gameObject.activeInHierarchy);
            Assert.Equal(1, relic.starBreakLv);
            // The first star break adds its bonus (Resonance's row under RelicList's StarBreak 201) to +3's 0.34 and 1.70.
            Assert.Equal("[FFE300]Attack[FFFFFF] 0.40\n[FFE300]HP[FFFFFF] 2.00", starR.oldattr.text);
            Assert.Equal(45, Singleton<MainPlayer>.Instance.GetItemAmountByID(60001));
            Assert.True(starR.gameObject.activeInHierarchy);
            run.Tap("EquipBtn");
            run.Tap("relicList0/slot");
            Assert.True(lvR.gameObject.activeInHierarchy);
            // An empty slot shows where its relic is had (RelicApproach's entry for the slot), where the bag holds
            // none for it (it holds one for slot 2).
            run.Tap("relicList2/slot");
            Assert.Equal(new Item(60001, 1).Name, Object.FindObjectOfType<UIRelicApproach>().itemNamelb.text);
        }
    }

    [Fact]
    public void The_relics_equip_all_puts_the_bag_s_relic_in_its_empty_slot()
    {
        using (HostRun run = HostRun.InLobby())
        {
            RelicRecord record = Singleton<MainPlayer>.Instance.relicRecord;
            run.Tap("MenuPanel/Relic");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRelicLvR>() != null);
            run.Tap("EquipBtn");
            Assert.NotNull(GameObject.Find("r_Wrap/0/Relics0"));
            // The bag's Bronze Relic (80002) goes to slot 2, at level 1 and star 1 (relic/equipAllRelic).
            run.Tap("OneClickEquip");
            HostRun.RunUntil(() => record.record.ContainsKey(2));
            Assert.Equal(80002, record.record[2].itemID);
            Assert.Equal(1, record.record[2].star);
            Assert.Equal(0, Singleton<MainPlayer>.Instance.GetItemAmountByID(80002));
            // The resonance counts the relics at its next tier's level (2): none yet.
            Assert.Equal("0/8", Object.FindObjectOfType<UIRelic>().LevelLinkPhase.text);
            Assert.Null(GameObject.Find("r_Wrap/0/Relics0"));
        }
    }

    [Fact]
    public void Breaking_all_relics_of_a_ticked_rank_shows_the_dust_gained()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Relic");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRelicLvR>() != null);
            run.Tap("EquipBtn");
            run.Tap("OneClickBreak");
            run.Tap("blueT");
            run.Tap("oneBreak");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRelicBreakResult>() != null);
            // The reply's dust total (1010) less the player's 1000.
            Assert.Equal("10", Object.FindObjectOfType<UIRelicBreakResult>().coin.text);
            Assert.Equal(0, Singleton<MainPlayer>.Instance.GetItemAmountByID(80002));
            run.Tap("UIRelicBreakResult/closeBtn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRelicBreak>() == null);
            Assert.Equal("1010", Object.FindObjectOfType<UIRelic>().Dustlb.text);
        }
    }

    [Fact]
    public void A_bag_relic_s_window_equips_it_and_breaks_another_that_outranks_nothing()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            player.AddItem(80002, 1);
            run.Tap("MenuPanel/Relic");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRelicLvR>() != null);
            run.Tap("EquipBtn");
            run.Tap("r_Wrap/0/Relics0");
            UIRelicEquip window = Object.FindObjectOfType<UIRelicEquip>();
            Assert.Equal(Localization.Get("ITEM80002"), window.relic_name.text);
            Assert.Equal(Localization.Get("UI290002"), window.equiplb.text);
            // Equip (relic/changeRelic) fills slot 2 and takes one of the two from the bag.
            run.Tap("equipBtn");
            HostRun.RunUntil(() => player.relicRecord.record.ContainsKey(2));
            Assert.Equal(1, player.GetItemAmountByID(80002));

            // The other is of the equipped one's rank: it may not replace it, and its break (relic/breakRelic)
            // shows the dust gained; the bag loses it as that closes.
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRelicEquip>() == null);
            run.Tap("r_Wrap/0/Relics0");
            window = Object.FindObjectOfType<UIRelicEquip>();
            Assert.Equal(Localization.Get("UI290041"), window.equiplb.text);
            Assert.False(window.equipBtn.isEnabled);
            run.Tap("breakBtn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRelicBreakResult>() != null);
            Assert.Equal("10", Object.FindObjectOfType<UIRelicBreakResult>().coin.text);
            run.Tap("UIRelicBreakResult/closeBtn");
            Assert.Equal(0, player.GetItemAmountByID(80002));
        }
    }

    [Fact]
    public void A_relic_ranks_up_for_its_combine_materials_to_the_top_rank()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            run.Tap("MenuPanel/Relic");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRelicLvR>() != null);
            // Item 80001's next rank is 80101 (RelicList's row 2: attack 0.30, HP 1.50), for 10 Iron Chips and 2000 coins.
            run.Tap("RankBtn");
            UIRelicRankUPR rankR = Object.FindObjectOfType<UIRelicRankUPR>();
            Assert.False(rankR.MaxO.activeInHierarchy);
            Assert.Equal("2000", rankR.upCost.text);
            Assert.Equal("[FFFFFF] 0.30\n[FFFFFF] 1.50", rankR.newattr.text);
            run.Tap("RankUpO/upBtn");
            HostRun.RunUntil(() => rankR.MaxO.activeInHierarchy);
            Assert.Equal(80101, player.relicRecord.record[1].itemID);
            Assert.Equal(40, player.GetItemAmountByID(60001));
            Assert.Equal(498000u, player.GetMoney(MainPlayer.EMoney.eCoin));
            Assert.Equal(Localization.Get("ITEM80101"), rankR.maxName.text);
            Assert.False(rankR.upBtn.gameObject.activeInHierarchy);
        }
    }

    [Fact]
    public void The_relic_resonance_names_the_next_tier_and_eight_relics_raised_to_it_reach_it()
    {
        using (HostRun run = HostRun.InLobby())
        {
            RelicRecord record = Singleton<MainPlayer>.Instance.relicRecord;
            run.Tap("MenuPanel/Relic");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRelicLvR>() != null);
            HostRun.Frames(5);
            run.Tap("LevelLinkBtn");
            // Resonance's rows under RelicLvResonance (10): tier 1 at relic level 2, tier 2 at level 3.
            UIRelicLink link = Object.FindObjectOfType<UIRelicLink>();
            Assert.Equal("Resonance level 0", link.NowLevel.text);
            Assert.Equal("Resonance level 1", link.NewLevel.text);
            Assert.Equal("[FFE300]Attack[-][FFFFFF]0.12[-] ", link.NewAttr.text);
            Assert.Equal("Next resonance at relic level 2", link.nextLevel.text);
            run.Tap("UIRelicLink/CloseBtn");

            // With all eight slots filled, the others at level 2, the first relic's level-up reaches tier 1.
            for (int id = 2; id <= 8; id++)
            {
                record.record[id] = new Relic { id = id, itemID = 80001, level = 2, star = 1 };
            }
            run.Tap("oneUPBtn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRelicLvR>().BreakBtn.gameObject.activeInHierarchy);
            Assert.Equal("1", Object.FindObjectOfType<UIRelic>().LevelLinkLevel.text);
            run.Tap("LevelLinkBtn");
            link = Object.FindObjectOfType<UIRelicLink>();
            Assert.Equal("Resonance level 1", link.NowLevel.text);
            Assert.Equal("[FFE300]Attack[-][FFFFFF]0.12[-] ", link.NowAttr.text);
            Assert.Equal("Next resonance at relic level 3", link.nextLevel.text);
        }
    }

    [Fact]
    public void The_rune_help_opens_the_rune_rules_whose_back_closes_them()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Rune");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRelicOnRune>() != null);
            run.Tap("Btn_Help");
            Assert.Equal("UILocal/Prefabs/Relic/UIRuneRule", Object.FindObjectOfType<UIRelicRule>().GetPath());
            run.Tap("backBtn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRelicRule>() == null);
            Assert.NotNull(Object.FindObjectOfType<UIRelicOnRune>());
        }
    }

    [Fact]
    public void The_relics_all_status_lists_each_attribute_with_its_sum()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Relic");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRelicLvR>() != null);
            run.Tap("AllStatusBtn");
            // The relic's attack (20, in hundredths) leads, doubled in the column of its main attribute (Str).
            UIRelicAttrAll all = Object.FindObjectOfType<UIRelicAttrAll>();
            Assert.Equal(CommonData.Instance.ItemAttrToString(ItemAttribute.AD), all.m_title[0].text);
            Assert.Equal("0.40", all.m_str[0].text);
            Assert.Equal("0.20", all.m_vit[0].text);
        }
    }

    [Fact]
    public void Pressing_a_rune_of_the_list_shows_its_tip_and_its_combine_makes_the_next_rune()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Rune");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRelicOnRune>() != null);
            HostRun.Frames(5);
            GameObject.Find("r_Wrap/0/Relics0").SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
            Assert.Equal(new Item("81001", 1).ColorName, Object.FindObjectOfType<UIBattleTip>().Name.text);
            run.Tap("r_Wrap/0/Relics0");
            Assert.NotNull(Object.FindObjectOfType<UIRuneOnClick>());
            // Its Combine (relic/runecombine) turns 3 of the 7 into one of the next level.
            run.Tap("Btn_OnClick");
            HostRun.RunUntil(() => Singleton<MainPlayer>.Instance.GetItemAmountByID(81002) == 1);
            Assert.Equal(4, Singleton<MainPlayer>.Instance.GetItemAmountByID(81001));
        }
    }

    [Fact]
    public void Combining_all_runes_turns_each_full_set_into_the_next_level_and_keeps_the_rest()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            run.Tap("MenuPanel/Rune");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRelicOnRune>() != null);
            Assert.Equal(Localization.Get("ITEM80001"), Object.FindObjectOfType<UIRelicOnRune>().Lb_RelicName.text);

            run.Tap("Btn_CombineAll");
            HostRun.RunUntil(() => player.GetItemAmountByID(81002) > 0);
            Assert.Equal(2, player.GetItemAmountByID(81002));
            Assert.Equal(1, player.GetItemAmountByID(81001));
            // The rune list shows them, and its last cell, the Add cell, holds no item and no amount.
            HostRun.Frames(5);
            Assert.Contains("ItemAmount \"x1\"", run.Screen());
            Assert.DoesNotContain("ItemAmount \"\"", run.Screen());
        }
    }

    [Fact]
    public void Equipping_all_runes_puts_a_rune_of_each_slot_s_type_in_it_with_its_attack_and_power()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            Relic relic = player.relicRecord.record[1];
            int power = player.relicRecord.getPower(relic, HeroData.EMainAttr.None);
            run.Tap("MenuPanel/Rune");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRelicOnRune>() != null);

            // relic/runeequipall: the first slot (RelicList's Rune1 of item 80001, type 101) takes a rune 81001 from
            // the bag; the bag holds no rune of the other slots' types.
            run.Tap("Btn_FullSlot");
            HostRun.RunUntil(() => relic.Slot[0] == 81001);
            Assert.Equal(new[] { 81001, 0, 0, 0 }, relic.Slot);
            Assert.Equal(6, player.GetItemAmountByID(81001));
            UIRelicOnRune window = Object.FindObjectOfType<UIRelicOnRune>();
            Assert.Equal("LV: 1", window.Lb_slotlock[0].text);
            Assert.Equal("[FFE300]Attack[-][FFFFFF]1[-] ", window.Lb_RelicAttr[0].text);
            Assert.Equal(power + 1, player.relicRecord.getPower(relic, HeroData.EMainAttr.None));
        }
    }

    // The rune window, and its equip all (the relic's first slot takes a rune 81001), as the test above.
    private static void EquipAllRunes(HostRun run, Relic relic)
    {
            run.Tap("MenuPanel/Rune");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRelicOnRune>() != null);
            run.Tap("Btn_FullSlot");
            HostRun.RunUntil(() => relic.Slot[0] == 81001);
    }

    [Fact]
    public void A_rune_in_a_slot_shows_in_the_slot_s_window_and_its_unequip_gives_it_back()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            Relic relic = player.relicRecord.record[1];
            EquipAllRunes(run, relic);

            run.Tap("_RelicSlot0");
            UIRuneOnRune window = Object.FindObjectOfType<UIRuneOnRune>();
            Assert.Equal(new Item(81001, 1).Name, window.m_LeftTop.m_LbItemName.text);
            Assert.Equal("[FFE300]Attack[-] +[FFFFFF]1[-] ", window.m_LeftTop.m_LbItemAttr[0].text);
            // relic/runeunequip (the block's button, wired at its start) empties the slot and gives the rune back; the
            // window closes.
            HostRun.Frames(5);
            run.Tap("m_LeftTop/broad/m_Btn");
            HostRun.RunUntil(() => relic.Slot[0] == 0);
            Assert.Equal(7, player.GetItemAmountByID(81001));
            HostRun.RunUntil(() => Object.FindObjectOfType<UIRuneOnRune>() == null);
        }
    }

    [Fact]
    public void A_slot_s_rune_switches_for_the_rune_picked_from_its_list()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            Relic relic = player.relicRecord.record[1];
            EquipAllRunes(run, relic);
            run.Tap("Btn_CombineAll");
            HostRun.RunUntil(() => player.GetItemAmountByID(81002) == 2);

            // Nothing picked: the switch asks for a rune and sends nothing.
            run.Tap("_RelicSlot0");
            run.Tap("UIRuneOnRune/Btn_Switch");
            Assert.Equal(Localization.Get("UI40007"), Object.FindObjectOfType<WindowDialog>().Text.text);
            run.Tap("WindowDialog/OKBtn");
            // The slot's list holds the runes of its type: 81002 first, beside the slot's rune with the difference.
            run.Tap("UIRuneOnRune/RightScroll/r_Wrap/0/Relics0");
            UIRuneOnRune window = Object.FindObjectOfType<UIRuneOnRune>();
            Assert.Equal(new Item(81002, 1).Name, window.m_LeftDown.m_LbItemName.text);
            Assert.Equal(" [00FF00]+2", window.m_LeftDown.m_LbItemAttr[2].text);
            // relic/runeswitch: 81002 goes in, the slot's 81001 back to the bag.
            run.Tap("UIRuneOnRune/Btn_Switch");
            HostRun.RunUntil(() => relic.Slot[0] == 81002);
            Assert.Equal(1, player.GetItemAmountByID(81002));
            Assert.Equal(1, player.GetItemAmountByID(81001));
        }
    }

    [Fact]
    public void An_aram_level_s_scores_go_to_fighters_of_the_two_camps_only()
    {
        using (HostRun run = HostRun.InLobby())
        {
            System.Collections.Generic.List<ArenaScoreTable> tables;
            Assert.True(CommonData.Instance.TryGetArenaScoreTables(90021, out tables));
            Assert.False(CommonData.Instance.TryGetArenaScoreTables(12345, out tables));
            CommonData.Instance.TryGetArenaScoreTables(90021, out tables);
            Assert.Equal(ArenaScoreTable.EType.Building, tables[0].Type);
            Assert.Equal(50, tables[0].Score);

            ArtTestController acter = new GameObject("acter").AddComponent<ArtTestController>();
            acter.Camp = CampType.PcCamp;
            Assert.True(tables[0].CanGetSorce(acter));
            acter.Camp = CampType.EnemyCamp;
            Assert.True(tables[0].CanGetSorce(acter));
            acter.Camp = CampType.None;
            Assert.False(tables[0].CanGetSorce(acter));
            Assert.False(tables[0].CanGetSorce(null));
        }
    }

    [Fact]
    public void A_relic_s_power_adds_its_level_s_and_its_star_s_rows()
    {
        using (HostRun run = HostRun.InLobby())
        {
            RelicRecord record = Singleton<MainPlayer>.Instance.relicRecord;
            Relic relic = record.record[1];
            // Its own 50, level 1's 10 and star 1's 15.
            Assert.Equal(75, record.getPower(relic, HeroData.EMainAttr.Str));
            relic.level = 2;
            Assert.Equal(85, record.getPower(relic, HeroData.EMainAttr.Str));
            relic.star = 2;
            Assert.Equal(100, record.getPower(relic, HeroData.EMainAttr.Str));
            Assert.Equal(3, relic.getMaxLevel());
        }
    }
}
