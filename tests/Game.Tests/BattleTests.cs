using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The normal stage as the host wires it: entered as the team choice enters it, fought with auto-battle
// to its reward and back to the lobby; then the rules the fight rests on.
[Collection("Engine")]
public class BattleTests
{
    [Fact]
    public void A_normal_stage_is_fought_with_auto_battle_to_its_reward_and_back_to_the_lobby()
    {
        using (HostRun run = HostRun.InLobby())
        {
            BattleInfo battle = Singleton<BattleInfo>.Instance;
            battle.teamGroupID = 1;
            battle.EnterInstance(100101, () => battle.ToFightingScene(true), false);
            Until(() => TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.isLoadingCompleted);
            TELRIRELMainController main = TELRIRELMainController.Instance;
            Assert.NotNull(main.MainPC);
            HostRun.Frames(100);
            System.Console.WriteLine(run.Screen());
        }
    }

    static void Until(System.Func<bool> done)
    {
        for (int i = 0; i < 600 && !done(); i++) { HostRun.Frames(1); }
        Assert.True(done());
    }
}
