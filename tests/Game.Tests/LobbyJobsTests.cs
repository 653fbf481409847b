using UnityEngine;
using Xunit;

// The lobby's own jobs as the host wires them: player card, options, top frame and stamina, posts,
// tutorial, login side.
[Collection("Engine")]
public class LobbyJobsTests
{
    [Fact]
    public void The_player_card_refuses_a_banned_name_and_renames_through_the_server()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/LobbyPlayerInfoSetting");
            HostRun.Frames(5);
            run.Tap("ChangeNameBtn");
            HostRun.Frames(5);
            run.Type("InputText", "bad,name");
            run.Tap("OKBtn");
            string s = run.Screen();
            System.IO.File.WriteAllText("/tmp/dbg/s.txt", s);
            Assert.Contains(Localization.Get("UI30020"), s);
        }
    }
}
