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
}
