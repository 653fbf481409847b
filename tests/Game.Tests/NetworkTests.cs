/*
 * Three engine-session checks: the master-server host list is filled by a request, polled and
 * emptied by ClearHostList; a captured screenshot is written to a file, reloads at screen width
 * and loads as null once removed; and sharing a photo without a sign-in reports failure at once
 * and changes the share button's ID.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The network games' list, the share picture and the pictures kept on file.
[Collection("Engine")]
public class NetworkTests
{
    [Fact]
    public void The_host_list_comes_from_the_game_server_and_is_kept_until_cleared()
    {
        using (HostRun run = HostRun.InLobby())
        {
            WebService.MasterServer.RequestHostList("ARAM");
            HostRun.RunUntil(() => WebService.MasterServer.PollHostList().Length > 0);
            HostData host = WebService.MasterServer.PollHostList()[0];
            Assert.Equal("player1", host.gameName);
            Assert.Equal(new[] { "127.0.0.1" }, host.ip);
            WebService.MasterServer.ClearHostList();
            Assert.Empty(WebService.MasterServer.PollHostList());
        }
    }

    [Fact]
    public void A_screen_shot_is_saved_as_a_png_that_loads_back_and_a_missing_file_loads_as_null()
    {
        using (HostRun run = new HostRun())
        {
            ScreenShot.Info shot = null;
            Singleton<ScreenShot>.Instance.Capture(info => shot = info, "ShareTest.png", true);
            // The capture completes over later frames, so the test waits for its callback before
            // reading the path.
            HostRun.RunUntil(() => shot != null);
            Assert.True(File.Exists(shot.TexturePath));
            Texture loaded = TextureSave.LoadTextureFromFile("ShareTest.png");
            Assert.Equal(Screen.width, loaded.width);
            // After RemoveClinetFile the same load finds no file and returns null.
            TextureSave.RemoveClinetFile("ShareTest.png");
            Assert.Null(TextureSave.LoadTextureFromFile("ShareTest.png"));
        }
    }

    [Fact]
    public void Sharing_without_a_facebook_sign_in_fails_and_the_button_asks_to_sign_in()
    {
        using (HostRun run = new HostRun())
        {
            bool? shared = null;
            Singleton<Main>.Instance.ShareFBPhoto(new byte[0], ok => shared = ok);
            // No frames ran, so the callback fired before ShareFBPhoto returned; had it not,
            // shared would still be null and fail this check.
            Assert.False(shared);
            Assert.Equal("FBShareLogin", Singleton<Main>.Instance.GetShareButtonID());
        }
    }
}
