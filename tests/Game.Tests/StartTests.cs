using UnityEngine;
using Xunit;

// The start as the host wires it: the login scene against the game-server stand-in, into the lobby.
[Collection("Engine")]
public class StartTests
{
    [Fact]
    public void Enter_before_the_licence_alerts_and_after_it_a_new_player_reaches_the_lobby()
    {
        using (HostRun run = new HostRun())
        {
            run.Tap("EnterGame");
            Assert.Contains(Localization.Get("LS29"), run.Screen());

            run.Tap("AgreeButton");
            run.Tap("EnterGame");
            HostRun.RunUntil(() => UILobby.Instance != null && UILobby.Instance.Gem.text != string.Empty);
            Assert.Equal("LobbyScene3D", Application.loadedLevelName);
            Assert.Equal("3000", UILobby.Instance.Gem.text);
            Assert.Equal((int)LoginKind.Guest, PlayerPrefs.GetInt("ID_Select_LoginType", -1));
        }
    }

    [Fact]
    public void A_first_start_shows_the_version_in_words_on_the_login_screen()
    {
        // A first start of the program: no Main (an earlier run's teardown may leave one) and no text yet.
        Object.DestroyImmediate(Main.Instance.gameObject);
        Localization.dictionary = null;
        using (HostRun run = new HostRun())
        {
            Assert.Contains("version \"Version 1.0.0\"", run.Screen());
        }
    }
}
