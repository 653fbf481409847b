using System.Linq;
using UnityEngine;
using Xunit;

// ARAM and the rune war's mine battle as the host wires them, fought from their windows to their
// result; then the rules they rest on.
[Collection("Engine")]
public class AramTests
{
    // The ranked ARAM from the lobby: the choice, the rank window, a team of the Knight and the Mage, and the search.
    private static void EnterRankedAram(HostRun run)
    {
            run.Tap("MenuPanel/AramChoice");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIAramChoice>() != null);
            run.Tap("RankBtn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIAramRank>() != null);
            run.Tap("_choice1/m_ChoiceBtn");
            PutInTeam(run, 4, 10101);
            PutInTeam(run, 4, 10201);
            run.Tap("FightButton");
            run.Tap("_Enter_Fight_Btn");
    }

    [Fact]
    public void A_ranked_aram_fight_is_fought_to_its_score_and_its_result_sent()
    {
        using (HostRun run = HostRun.InLobby())
        {
            EnterRankedAram(run);
            HostRun.RunUntil(() => TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.isLoadingCompleted);
            TELRIRELMainController main = TELRIRELMainController.Instance;
            Assert.IsType<FightingBehavior.ARAM>(main.manager);
            // The bases stand at the lane's ends: a tower each (the first tier, attackable) and a core behind it.
            Assert.Equal(2, main.iCtrlManager.CanBeAttackTrap.Count);
            Assert.True(main.iCtrlManager.CanBeAttackTrap.TrueForAll(t => t.CanInterAct));
            Assert.Equal(2, main.iCtrlManager.DObjects.Count);
            Assert.False(main.iCtrlManager.DObjects[0].CanInterAct);
            Assert.Equal(2, main.iCtrlManager.EnemyTeam.Count);
            Assert.True(main.iCtrlManager.EnemyTeam[0].gameObject.activeSelf);
            // Both teams fight on the ARAM AI (the main hero too, on auto-battle), the lane armies on
            // theirs: a fallen hero, minion or tower scores for the other side.
            run.Tap("AutoBtn");
            Assert.True(main.iCtrlManager.PCTeam.Concat(main.iCtrlManager.EnemyTeam).All(h => ((CharController)h).AI is ARAMCharAI));
            FightingBehavior.ARAM aram = (FightingBehavior.ARAM)main.manager;
            // At the time limit the scores decide (a tie, as when no one fell in time, goes by the damage
            // dealt); the loser's core falls, the result is sent (arena/clearAram: the reward, the new
            // score) and shown.
            HostRun.RunUntil(() => Object.FindObjectOfType<UIARAMResult>() != null && Object.FindObjectOfType<ItemRewardDialog>() != null);
            if (aram.pcScore[0] != aram.enemyScore[0])
                Assert.Equal(aram.pcScore[0] > aram.enemyScore[0] ? BattleInfo.PVPtype.win : BattleInfo.PVPtype.lose, Singleton<BattleInfo>.Instance.pvptype);
            UIARAMResult result = Object.FindObjectOfType<UIARAMResult>();
            Assert.Equal(Singleton<BattleInfo>.Instance.pvptype == BattleInfo.PVPtype.win, result.m_LeftResult.m_Win.activeSelf);
            Assert.Equal(Singleton<BattleInfo>.Instance.pvptype == BattleInfo.PVPtype.win ? "+20" : "-10", result.m_Score.text);
            run.Tap("ItemRewardDialog/OKBtn");
            run.Tap("m_CloseButton");
            HostRun.RunUntil(() => Application.loadedLevelName == "LobbyScene3D" && UILobby.Instance != null);
        }
    }

    [Fact]
    public void A_ranked_aram_opponent_sent_with_no_name_shows_a_name_joined_from_the_system_names()
    {
        // A copy of the stand-in whose opponent comes with an empty name.
        string folder = HostRun.ServerCopy();
        string enter = System.IO.Path.Combine(folder, "replies", "game", "arena", "enterAram.json");
        System.IO.File.WriteAllText(enter, System.IO.File.ReadAllText(enter).Replace("\"Name\": \"Rook\"", "\"Name\": \"\""));
        try
        {
            using (HostRun run = HostRun.InLobby(serverFolder: folder))
            {
                EnterRankedAram(run);
                HostRun.RunUntil(() => Singleton<BattleInfo>.Instance._enemyName != string.Empty);
                // One name of system_name's key 1, then one of key 2.
                Assert.Matches("^(Swift|Brave)(Fox|Bear)$", Singleton<BattleInfo>.Instance._enemyName);
            }
        }
        finally
        {
            System.IO.Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void A_ranked_aram_search_the_server_refuses_shows_its_message_and_the_back_key_closes_the_window()
    {
        string folder = HostRun.ServerCopy();
        System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "replies", "game", "arena", "enterAram.json"), "{\"errorcode\": 1, \"msg\": \"No opponent found.\"}");
        try
        {
            using (HostRun run = HostRun.InLobby(serverFolder: folder))
            {
                EnterRankedAram(run);
                HostRun.RunUntil(() => run.Screen().Contains("Text \"No opponent found.\""));
                run.Tap("WindowDialog/OKBtn");
                HostRun.Frames(30);
                // The search is over: the back key closes the window as before the search.
                run.Commands.Execute("key Escape");
                HostRun.Frames(60);
                Assert.Null(Object.FindObjectOfType<UIAramRank>());
            }
        }
        finally
        {
            System.IO.Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void A_guild_aram_fight_is_entered_in_a_guild_and_its_result_sent()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/AramGuild");
            Assert.Contains("Label \"" + Localization.Get("UI20722") + "\"", run.Screen());
            GuildTests.CreateGuild(run);
            run.Tap("BackButton");
            HostRun.Frames(30);
            run.Tap("MenuPanel/AramGuild");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIAramGuild>() != null);
            Assert.Contains("_my_Point \"Points: 100\"", run.Screen());
            run.Tap("_choice1/m_ChoiceBtn");
            PutInTeam(run, 5, 10101);
            PutInTeam(run, 5, 10201);
            run.Tap("FightButton");
            // The search sends arena/enterGuildAram, the fight is the ranked one's, its end arena/clearGuildAram.
            run.Tap("_Enter_Fight_Btn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIARAMResult>() != null && Object.FindObjectOfType<ItemRewardDialog>() != null);
            Assert.Equal(2, Singleton<BattleInfo>.Instance._aramType);
            Assert.Equal(Singleton<BattleInfo>.Instance.pvptype == BattleInfo.PVPtype.win ? "+20" : "-10", Object.FindObjectOfType<UIARAMResult>().m_Score.text);
            run.Tap("ItemRewardDialog/OKBtn");
            run.Tap("m_CloseButton");
            HostRun.RunUntil(() => Application.loadedLevelName == "LobbyScene3D" && UILobby.Instance != null);
        }
    }

    [Fact]
    public void An_aram_story_level_is_fought_on_the_ai_to_the_score_of_its_fight()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // Entered from the story list (its team group, then fighting/enterinstance), fought on
            // auto-battle: the player's taps and frames alone.
            TELRIRELMainController main = EnterAramStory(run);
            Assert.Equal(Game.BattleType.ARAMStory, main.eBattleType);
            // The level's computer team (ARAMLevelEnemyHero) stands at the enemy's base.
            Assert.Equal(new[] { 10301, 10401 }, main.iCtrlManager.EnemyTeam.ConvertAll(e => e.CharAttr.HeroID));
            // The double kill's label, filled in advance, stays hidden with its holder.
            Assert.DoesNotContain("thirdKillLabel", run.Screen());
            run.Tap("AutoBtn");

            // The heroes fight on the ARAM AI, and the fight's falls move the scores.
            HUDARAMInfo hud = main.GameUI.m_ctrl.HUD_LevelInfo.HUD_ARAM;
            Assert.IsType<ARAMCharAI>(((CharController)main.MainPC).AI);
            HostRun.RunUntil(() => hud.leftScoreLabel.text != "0" || hud.rightScoreLabel.text != "0");

            // At the time limit the higher score wins, and a core destroyed before it (the AI sometimes pushes
            // through) wins for its destroyer; the result (fighting/clearinstance for a win) shows the score the
            // fight ended on, then the lobby.
            // (a hero's fall in the finale after the time limit still scores, so the scores are read at the limit).
            FightingBehavior.ARAM aram = (FightingBehavior.ARAM)main.manager;
            HostRun.RunUntil(() => aram.eResult != FightingBehavior.Manager.EResult.Undefine);
            int pcScore = aram.pcScore[0], enemyScore = aram.enemyScore[0];
            bool won = aram.eResult == FightingBehavior.Manager.EResult.Win;
            HostRun.RunUntil(() => Object.FindObjectOfType<UIARAMResult>() != null);
            UIARAMResult result = Object.FindObjectOfType<UIARAMResult>();
            Assert.Equal(aram.pcScore[0].ToString(), result.m_LeftResult.m_Score.text);
            if (Singleton<BattleInfo>.Instance.aramresult == UIARAMResult.Result.Destroy)
                Assert.Equal(won, result.m_LeftResult.m_Win.activeSelf);
            else if (pcScore != enemyScore)
                Assert.Equal(pcScore > enemyScore, result.m_LeftResult.m_Win.activeSelf);
            run.Tap("m_CloseButton");
            HostRun.RunUntil(() => Application.loadedLevelName == "LobbyScene3D" && UILobby.Instance != null);
        }
    }

    [Fact]
    public void The_aram_pause_shows_the_four_heroes_and_its_continue_brings_the_hud_back()
    {
        using (HostRun run = HostRun.InLobby())
        {
            TELRIRELMainController main = EnterAramStory(run);
            UILabel clock = main.GameUI.m_ctrl.HUD_LevelInfo.labTimeValue2;
            HostRun.RunUntil(() => main.GameUI.m_ctrl.HUD_LevelOption.PauseBtn.gameObject.activeInHierarchy && clock.text.StartsWith("00:5"));
            // The pause's dialog (loaded in place of the plain one) names both sides' heroes over the level's
            // clock, which stands in a story level; the controls and portraits go.
            run.Tap("PauseBtn");
            HUDARAMDialog dialog = main.GameUI.m_ctrl.HUD_LevelOption.ARAMDialog;
            Assert.True(dialog.gameObject.activeInHierarchy);
            string screen = run.Screen();
            Assert.Contains("HeroName \"Mage\"", screen);
            Assert.Contains("HeroName \"Priest\"", screen);
            Assert.False(main.GameUI.m_GamePad.gameObject.activeInHierarchy);
            Assert.False(main.GameUI.m_ctrl.HUD_LevelOption.PauseBtn.gameObject.activeInHierarchy);
            Assert.True(main.GameUI.m_ctrl.HUD_LevelInfo.gameObject.activeInHierarchy);
            string time = clock.text;
            HostRun.Frames(60);
            Assert.Equal(time, clock.text);
            // The options page is the lobby's, filled; its close comes back to the dialog.
            run.Tap("OptionBtn");
            Assert.Contains("ModelLabel \"" + Localization.Get("Option" + Option.Instance.currentModel) + "\"", run.Screen());
            run.Tap("CloseBtn");
            Assert.True(dialog.recheckQuit.PauseDialog.activeSelf);

            // Continue: the dialog goes, the controls and both sides' portraits come back, and the clock runs on.
            run.Tap("ContinueBtn");
            Assert.False(dialog.gameObject.activeSelf);
            Assert.True(main.GameUI.m_ctrl.HUD_LevelOption.PauseBtn.gameObject.activeInHierarchy);
            Assert.True(main.GameUI.m_ctrl.HUD_EnemyPlayerStats.gameObject.activeInHierarchy);
            HostRun.RunUntil(() => clock.text != time);
        }
    }

    [Fact]
    public void The_aram_surrender_asks_first_and_its_ok_ends_the_fight_as_lost()
    {
        using (HostRun run = HostRun.InLobby())
        {
            TELRIRELMainController main = EnterAramStory(run);
            HUDLevelOption option = main.GameUI.m_ctrl.HUD_LevelOption;
            HostRun.RunUntil(() => option.PauseBtn.gameObject.activeInHierarchy);
            run.Tap("PauseBtn");
            HUDRecheckQuitGame recheck = option.ARAMDialog.recheckQuit;
            // The question stands in the pause's page; its cancel brings the page back.
            run.Tap("SurrenderBtn");
            Assert.Contains("Text \"" + Localization.Get("QuitBattle") + "\"", run.Screen());
            Assert.False(recheck.PauseDialog.activeSelf);
            run.Tap("CancelBtn");
            Assert.False(recheck.gameObject.activeSelf);
            Assert.True(recheck.PauseDialog.activeSelf);
            // OK ends the ARAM as lost through its own end: the player's core falls, then the result.
            run.Tap("SurrenderBtn");
            run.Tap("OKBtn");
            Assert.Equal(FightingBehavior.Manager.EResult.Lose, main.manager.eResult);
            HostRun.RunUntil(() => Object.FindObjectOfType<UIARAMResult>() != null);
            Assert.True(Object.FindObjectOfType<UIARAMResult>().m_RightResult.m_Win.activeSelf);
            Assert.False(Object.FindObjectOfType<UIARAMResult>().m_LeftResult.m_Win.activeSelf);
        }
    }

    [Fact]
    public void The_rune_war_s_pause_leaves_the_fight_running_and_each_of_its_buttons_answers()
    {
        using (HostRun run = HostRun.InLobby())
        {
            TELRIRELMainController main = EnterMine(run);
            HUDLevelOption option = main.GameUI.m_ctrl.HUD_LevelOption;
            HostRun.RunUntil(() => option.PauseBtn.gameObject.activeInHierarchy);
            run.Tap("PauseBtn");
            Assert.IsType<HUDRunePauseDialog>(option.iDialog);
            Assert.True(option.PauseDialog.activeInHierarchy);
            Assert.False(option.PauseBtn.gameObject.activeInHierarchy);
            // Back closes it and gives the pause button back; the options page returns to it; quit asks to give up.
            run.Tap("BackBtn");
            Assert.False(option.PauseDialog.activeSelf);
            Assert.True(option.PauseBtn.gameObject.activeInHierarchy);
            run.Tap("PauseBtn");
            run.Tap("OptionBtn");
            Assert.True(option.uiOption.gameObject.activeInHierarchy);
            Assert.False(option.PauseDialog.activeSelf);
            // The page is the lobby's: its toggles answer and are kept.
            Assert.Contains("PowerSavingLabel \"Off\"", run.Screen());
            run.Tap("PowerSavingBtn");
            Assert.Contains("PowerSavingLabel \"On\"", run.Screen());
            Assert.Equal(1, PlayerPrefs.GetInt("Option_savePowerSet"));
            run.Tap("CloseBtn");
            Assert.True(option.PauseDialog.activeSelf);
            run.Tap("QuitBtn");
            Assert.True(option.GiveUpDialog.activeInHierarchy);
            Assert.Equal(1f, Time.timeScale);
        }
    }

    [Fact]
    public void A_mine_battle_is_fought_for_the_rune_until_a_side_scores_100()
    {
        using (HostRun run = HostRun.InLobby())
        {
            TELRIRELMainController main = EnterMine(run);
            Assert.IsType<FightingBehavior.Mine>(main.manager);
            MineController rune = (MineController)main.iCtrlManager.Mines[0];
            HostRun.Frames(100);

            // A blow of the enemy's side turns the occupation its way: the bar's blue share falls.
            UISprite blue = main.GameUI.m_ctrl.HUD_LevelInfo.HUD_ARAM.blueBar;
            Hit(main, rune, main.iCtrlManager.EnemyTeam[0]);
            HostRun.Frames(30);
            Assert.InRange(blue.fillAmount, 0f, 0.49f);

            // The player's blows on the rune turn it blue: while the occupation holds, the player's side
            // scores each second, until it reaches 100 and wins.
            HostRun.RunUntil(() =>
            {
                Hit(main, rune);
                HostRun.Frames(30);
                return main.manager.eResult != FightingBehavior.Manager.EResult.None;
            });
            Assert.Equal(FightingBehavior.Manager.EResult.Win, main.manager.eResult);
            Assert.Equal("100", main.GameUI.m_ctrl.HUD_LevelInfo.HUD_ARAM.leftScoreLabel.text);
            Assert.Equal("0", main.GameUI.m_ctrl.HUD_LevelInfo.HUD_ARAM.rightScoreLabel.text);

            // The battle's reward window (InitMine) shows the win and leaves for the lobby.
            HostRun.RunUntil(() => Object.FindObjectOfType<UIBattleReward>() != null && Object.FindObjectOfType<UIBattleReward>().OKBtn.gameObject.activeSelf);
            Assert.Equal("***", Object.FindObjectOfType<UIBattleReward>().RankLabel.text);
            run.Tap("UIBattleReward/OKBtn");
            HostRun.RunUntil(() => Application.loadedLevelName == "LobbyScene3D" && UILobby.Instance != null);
        }
    }

    [Fact]
    public void The_attack_button_strikes_the_rune_and_rooks_hero_comes_round_it_to_strike_back()
    {
        using (HostRun run = HostRun.InLobby())
        {
            TELRIRELMainController main = EnterMine(run);
            HUDARAMInfo hud = main.GameUI.m_ctrl.HUD_LevelInfo.HUD_ARAM;

            // The teams stand either side of the rune: the main hero's first blow, struck before the
            // other side's hero comes round it, takes the rune in its reach and turns the bar blue.
            HostRun.RunUntil(() =>
            {
                run.Tap("_pMusoBtn");
                HostRun.Frames(3);
                return hud.blueBar.fillAmount > 0.5f;
            });

            // Rook's hero, on the AI, walks round the rune to the main hero and strikes him; his
            // blows take the rune back, and his side scores.
            HostRun.RunUntil(() => hud.rightScoreLabel.text != "0" || main.manager.eResult != FightingBehavior.Manager.EResult.None);
            Assert.NotEqual("0", hud.rightScoreLabel.text);
            Assert.True(main.MainPC.CharAttr.HP < main.MainPC.CharAttr.MaxHP);
        }
    }

    // The first ARAM story level entered from its list with the Mage and the Archer, up to the loaded fight.
    private static TELRIRELMainController EnterAramStory(HostRun run)
    {
        run.Tap("MenuPanel/AramChoice");
        HostRun.RunUntil(() => Object.FindObjectOfType<UIAramChoice>() != null);
        run.Tap("StoryBtn");
        HostRun.Frames(2);
        run.Tap("Cell0/_Main_Btn");
        run.Tap("HeroGrid/Hero10101/m_Button");
        run.Tap("FightButton");
        HostRun.RunUntil(() => TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.isLoadingCompleted);
        return TELRIRELMainController.Instance;
    }

    // The rune war's first mine challenged from its window with the Knight, up to the loaded fight.
    private static TELRIRELMainController EnterMine(HostRun run)
    {
        run.Tap("MenuPanel/RuneFight");
        HostRun.RunUntil(() => Object.FindObjectOfType<UIRunesWorldWar>() != null);
        run.Tap("mineButton0");
        HostRun.Frames(2);
        PutInTeam(run, 8, 10101);
        run.Tap("FightButton");
        HostRun.RunUntil(() => TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.isLoadingCompleted);
        return TELRIRELMainController.Instance;
    }

    // The team window's hero joins the battle's team unless an earlier run left it there.
    private static void PutInTeam(HostRun run, int group, int heroID)
    {
        MainPlayer player = Singleton<MainPlayer>.Instance;
        for (int i = 0; i < player.GetTeamCount(group); i++)
        {
            if (player.GetTeamMember(group, i) != null && player.GetTeamMember(group, i).m_iHeroID == heroID)
                return;
        }
        run.Tap("HeroGrid/Hero" + heroID + "/m_Button");
    }

    // A blow (of the main hero, unless another is named) that takes all the building's HP.
    private static void Hit(TELRIRELMainController main, IController building, IController by = null)
    {
        InterActiveInfo info = InterActiveInfo.Default;
        info.m_Type = InterActType.HIT;
        info.m_Activer = by ?? main.MainPC;
        info.m_iDamage = building.CharAttr.HP;
        building.InterAct(info);
    }
}
