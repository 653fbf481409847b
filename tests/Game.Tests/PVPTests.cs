using UnityEngine;
using Xunit;

// Arena PVP and its modes as the host wires them: each entered as its window enters it and fought by
// frames to its result, its reward and the lobby; then the rules the modes rest on.
[Collection("Engine")]
public class PVPTests
{
    // The arena's challenge of the first opponent with the Knight, up to the fight's start.
    static TELRIRELMainController ChallengeTheFirstOpponent(HostRun run)
    {
        run.Tap("MenuPanel/PVP");
        HostRun.RunUntil(() => Object.FindObjectOfType<UIPVP>() != null);
        run.Tap("OpponentList0/StartBtn");
        run.Tap("HeroGrid/Hero10101/m_Button");
        run.Tap("FightButton");
        HostRun.RunUntil(() => TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.isLoadingCompleted);
        return TELRIRELMainController.Instance;
    }

    static UIBattleReward RunUntilTheReward()
    {
        HostRun.RunUntil(() => Object.FindObjectOfType<UIBattleReward>() != null && Object.FindObjectOfType<UIBattleReward>().OKBtn.gameObject.activeSelf);
        return Object.FindObjectOfType<UIBattleReward>();
    }

    [Fact]
    public void An_arena_challenge_is_fought_by_the_ai_to_its_result_and_the_rank_it_gives()
    {
        using (HostRun run = HostRun.InLobby())
        {
            TELRIRELMainController main = ChallengeTheFirstOpponent(run);
            Assert.IsType<FightingBehavior.PVP>(main.manager);
            // Both teams enter and fight on their own, the Knight against Rook's Mage.
            PCController enemy = (PCController)main.iCtrlManager.EnemyTeam[0];
            Assert.Equal(10201, enemy.CharAttr.HeroID);
            HostRun.RunUntil(() => main.MainPC.AI.enabled && main.MainPC.AI.Target == (IController)enemy);
            Assert.Equal(main.MainPC, ((PCController)enemy).AI.Target);
            // The opponent's portrait shows beside the player's, with his HP.
            HUDCharacter portrait = main.GameUI.m_ctrl.HUD_EnemyPlayerStats.character[0];
            Assert.True(portrait.gameObject.activeInHierarchy);
            Assert.EndsWith("/" + enemy.CharAttr.MaxHP, portrait.hpLabel.text);
            HostRun.RunUntil(() => enemy.IsDead);

            // The won fight is cleared (arena/clearpvp): the rank before and after it and its daily reward.
            UIBattleReward reward = RunUntilTheReward();
            Assert.Equal(BattleInfo.PVPtype.win, Singleton<BattleInfo>.Instance.pvptype);
            Assert.Equal("150 > 120", reward.RankLabel.text);
            Assert.Equal("Iron Chip x1, Stamina Potion x1", reward.ItemLabel.text);
            run.Tap(reward.name + "/OKBtn");
            HostRun.RunUntil(() => Application.loadedLevelName == "LobbyScene3D" && UILobby.Instance != null);
        }
    }

    [Fact]
    public void The_arena_s_time_running_out_ends_the_fight_as_lost()
    {
        using (HostRun run = HostRun.InLobby())
        {
            TELRIRELMainController main = ChallengeTheFirstOpponent(run);
            // The arena's fight has its level's time (LimitTime, 3 minutes), counting down once it starts.
            HostRun.RunUntil(() => main.GameUI.m_ctrl.HUD_LevelInfo.labTimeValue.text == "02 : 58");
            CharacterAttribute enemy = main.iCtrlManager.EnemyTeam[0].CharAttr;
            // The time's end (the timer's PVPEnd) with the opponent standing is a lost fight.
            main.PVPEnd();
            RunUntilTheReward();
            Assert.True(enemy.HP > 0);
            Assert.Equal(BattleInfo.PVPtype.lose, Singleton<BattleInfo>.Instance.pvptype);
        }
    }

    [Fact]
    public void Formation_pvp_drafts_the_lineups_against_the_match_and_fights_them_in_relay()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // The three lineups, each with its main hero and type.
            run.Tap("MenuPanel/FormationPVP");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIFormationPVP>() != null);
            // The draft shows each lineup's main hero: with the lineups not set, the match is refused.
            run.Tap("UIFormationPVP/MatchBtn");
            Assert.Contains("Label \"" + Localization.Get("UI20012") + "\"", run.Screen());
            HostRun.Frames(30);
            Assert.Null(Object.FindObjectOfType<UIFormationPvPHeroSelect>());
            string[] mains = { "Hero_10101", "Hero_10201", "Hero_10301" };
            for (int i = 0; i < 3; i++)
            {
                run.Tap("Teams" + i + "/_Choice_Btn");
                if (i == 0)
                {
                    // A lineup with no hero is refused, as the other team windows refuse an empty team.
                    run.Tap("OKBtn");
                    Assert.Contains("Label \"" + Localization.Get("UI20012") + "\"", run.Screen());
                    Assert.Null(Singleton<MainPlayer>.Instance.FormationPVPInfor.GetHeroGroup(1));
                }
                run.Tap("HeroGrid/" + mains[i] + "/m_Button");
                run.Tap("TypeBtns" + i);
                run.Tap("OKBtn");
                HostRun.Frames(30);
            }
            // The draft against the match's opponent (arena/matchformationpvp): each turn ended at once (L).
            run.Tap("UIFormationPVP/MatchBtn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIFormationPvPHeroSelect>() != null);
            Assert.Equal("Rook", Object.FindObjectOfType<UIFormationPvPHeroSelect>().eName.text);
            Assert.Equal("Owls", Object.FindObjectOfType<UIFormationPvPHeroSelect>().eGuild.text);
            for (int i = 0; i < 4; i++)
            {
                run.Commands.Execute("key L");
                HostRun.Frames(5);
            }
            // The loading page: the opponent's name and guild on the right, where the player's stand on the left.
            HostRun.RunUntil(() => run.Screen().Contains("rightTeam"));
            Assert.Contains("rightTeam \"Rook\"", run.Screen());
            Assert.Contains("rightName \"Owls\"", run.Screen());
            HostRun.RunUntil(() => TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.State == TELRIRELMainController.GameState.FIGHTING);
            TELRIRELMainController main = TELRIRELMainController.Instance;
            Assert.IsType<FightingBehavior.PVP3>(main.manager);
            Assert.Equal(3, main.iCtrlManager.PlayerTeam.Count);
            Assert.Equal(3, main.iCtrlManager.EnemyTeam.Count);
            // The Knight's lineup is of the HP type (formationattribute row 1): his HP with its bonus (95044 without).
            Assert.Equal(115261, main.iCtrlManager.PlayerTeam[0].CharAttr.MaxHP);

            // The relay: the first of each side fights alone, the second of each comes in together 5 seconds on,
            // and only heroes already in may take the focus.
            Assert.False(main.iCtrlManager.PlayerTeam[1].gameObject.activeSelf);
            Assert.False(main.iCtrlManager.EnemyTeam[1].gameObject.activeSelf);
            Assert.False(main.ChangePC(1));
            HostRun.RunUntil(() => main.iCtrlManager.PlayerTeam[1].gameObject.activeSelf);
            Assert.True(main.iCtrlManager.EnemyTeam[1].gameObject.activeSelf);
            Assert.False(main.iCtrlManager.PlayerTeam[2].gameObject.activeSelf);

            // The fight's end is cleared (arena/clearformationpvp): the score with its change.
            UIBattleReward reward = RunUntilTheReward();
            Assert.Equal("1025 (+1025)", reward.RankLabel.text);
            Assert.Equal(1025, Singleton<MainPlayer>.Instance.FormationPVPInfor.Score);
            run.Tap(reward.name + "/OKBtn");
            HostRun.RunUntil(() => Application.loadedLevelName == "LobbyScene3D" && UILobby.Instance != null);
        }
    }

    // A PVP level that no window of the lobby enters, entered as the arena enters its level: the Knight
    // against level-1 Mages, up to the fight's start.
    static TELRIRELMainController EnterThePVPLevel(int levelID, Game.BattleType type, int enemies)
    {
        BattleInfo battle = Singleton<BattleInfo>.Instance;
        HeroGroup team = new HeroGroup();
        team.m_Group[0] = new GroupInfo(10101);
        Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList[2] = team;
        battle.IsPVP = true;
        battle.teamGroupID = 2;
        battle.levelID = battle.dungeonID = levelID;
        battle.BattleType = type;
        battle.PVPOpponentTeam.Clear();
        for (int i = 0; i < enemies; i++)
        {
            battle.PVPOpponentTeam.Add(new Hero(10201, 1, 1, 1));
        }
        battle.ToFightingScene();
        HostRun.RunUntil(() => TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.State == TELRIRELMainController.GameState.FIGHTING);
        return TELRIRELMainController.Instance;
    }

    // A blow of the hero's that fells the opponent, as its last hit does.
    static void Fell(IController enemy)
    {
        InterActiveInfo blow = new InterActiveInfo();
        blow.m_Type = InterActType.HIT;
        blow.m_Activer = TELRIRELMainController.Instance.MainPC;
        blow.m_iDamage = enemy.CharAttr.HP;
        blow.m_vForward = Vector3.forward;
        enemy.InterAct(blow);
    }

    [Fact]
    public void The_best_of_three_makes_both_teams_again_after_a_round_and_ends_at_two_won()
    {
        using (HostRun run = HostRun.InLobby())
        {
            TELRIRELMainController main = EnterThePVPLevel(90031, Game.BattleType.PVP2, 1);
            FightingBehavior.PVP2 mode = Assert.IsType<FightingBehavior.PVP2>(main.manager);
            // The first round won: a round, not the match.
            IController first = main.iCtrlManager.EnemyTeam[0];
            PCController hero = main.MainPC;
            Fell(first);
            HostRun.RunUntil(() => main.iCtrlManager.EnemyTeam.Count == 1 && main.iCtrlManager.EnemyTeam[0] != first && main.State == TELRIRELMainController.GameState.FIGHTING);
            Assert.Equal(FightingBehavior.Manager.EResult.None, mode.eResult);
            // Both teams are new and whole, and fight again.
            Assert.NotEqual(hero, main.MainPC);
            IController second = main.iCtrlManager.EnemyTeam[0];
            Assert.Equal(second.CharAttr.MaxHP, second.CharAttr.HP);
            HostRun.RunUntil(() => main.MainPC.AI != null && main.MainPC.AI.Target == second);
            // The second round won is the match.
            Fell(second);
            HostRun.RunUntil(() => mode.eResult == FightingBehavior.Manager.EResult.Win);
            RunUntilTheReward();
            Assert.Equal(BattleInfo.PVPtype.win, Singleton<BattleInfo>.Instance.pvptype);
        }
    }

    [Fact]
    public void The_sequence_brings_in_the_next_enemy_as_one_falls_and_ends_with_the_last()
    {
        using (HostRun run = HostRun.InLobby())
        {
            TELRIRELMainController main = EnterThePVPLevel(90040, Game.BattleType.PVP4, 2);
            Assert.IsType<FightingBehavior.PVP4>(main.manager);
            // Only the first enemy comes in; the second comes in once it has fallen.
            IController first = main.iCtrlManager.EnemyTeam[0];
            IController second = main.iCtrlManager.EnemyTeam[1];
            Assert.True(first.gameObject.activeSelf);
            Assert.False(second.gameObject.activeSelf);
            Fell(first);
            HostRun.RunUntil(() => first.IsDead);
            Assert.False(second.gameObject.activeSelf);
            HostRun.RunUntil(() => second.gameObject.activeSelf);
            // The last enemy fallen ends the fight, won, with the arena's reward, though the mode runs
            // no timer whose time its end could read.
            Fell(second);
            RunUntilTheReward();
            Assert.Equal(BattleInfo.PVPtype.win, Singleton<BattleInfo>.Instance.pvptype);
        }
    }
}
