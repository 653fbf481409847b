using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// The start as the host wires it: the login scene against the game-server stand-in, into the lobby.
[Collection("Engine")]
public class StartTests
{
    [Fact]
    public void Enter_before_the_licence_alerts_and_after_it_a_new_player_reaches_the_lobby()
    {
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "Game.slnx")))
        {
            root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
        }
        HostSettings settings = HostSettings.Load(Path.Combine(root, "host", "settings.json"));
        settings.PlayerPrefsFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        using (GameServer server = new GameServer(settings.ServerPrefix, Path.Combine(root, "stubs", "GameServer")))
        {
            server.Start();
            Program.Setup(root, settings);
            Commands commands = new Commands(settings, TextWriter.Null);
            try
            {
                Application.LoadLevel("LoginScene");
                RunUntil(() => GameObject.Find("LicenseObj") != null);

                commands.Execute("tap EnterGame");
                Assert.Contains(Localization.Get("LS29"), Commands.Screen());

                commands.Execute("tap AgreeButton");
                commands.Execute("tap EnterGame");
                RunUntil(() => UILobby.Instance != null && UILobby.Instance.Gem.text != string.Empty);
                Assert.Equal("LobbyScene3D", Application.loadedLevelName);
                Assert.Equal("100", UILobby.Instance.Gem.text);
                Assert.Equal((int)LoginKind.Guest, PlayerPrefs.GetInt("ID_Select_LoginType", -1));
            }
            finally
            {
                Engine.Reset();
                File.Delete(settings.PlayerPrefsFile);
            }
        }
    }

    // Runs frames until done, as the host's loop does, giving the stand-in server time to answer.
    private static void RunUntil(Func<bool> done)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.Elapsed < TimeSpan.FromSeconds(60), "the start stopped");
            Engine.Tick(1f / 30);
            Thread.Sleep(1);
        }
    }
}
