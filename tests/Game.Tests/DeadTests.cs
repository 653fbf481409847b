using UnityEngine;
using Xunit;

// Losing a stage as the host wires it: the dead dialog, its revive and giving up; quitting mid-stage and
// resuming on the next start; then the rules they rest on.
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
}
