using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// The program as the host wires it, against the game-server stand-in: settings, prefabs, scenes and the
// typed commands, with a PlayerPrefs file of its own. Tests that use it belong to the "Engine" collection.
public sealed class HostRun : IDisposable
{
    public readonly HostSettings Settings;
    public readonly Commands Commands;
    private readonly GameServer m_server;
    private readonly bool m_keepPrefs;

    // A run may have the stand-in serve a folder of its own (a copy with its own replies), and keep its
    // PlayerPrefs file for the next start.
    public HostRun(string serverFolder = null, string playerPrefsFile = null)
    {
        string root = Root;
        Settings = HostSettings.Load(Path.Combine(root, "host", "settings.json"));
        Settings.PlayerPrefsFile = playerPrefsFile ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        m_keepPrefs = playerPrefsFile != null;
        m_server = new GameServer(Settings.ServerPrefix, serverFolder ?? Path.Combine(root, "stubs", "GameServer"));
        m_server.Start();
        Program.Setup(root, Settings);
        Commands = new Commands(Settings, TextWriter.Null);
        Application.LoadLevel("LoginScene");
        StartOrStop(() => RunUntil(() => GameObject.Find("LicenseObj") != null));
    }

    // The repository's folder, the one holding Game.slnx.
    public static string Root
    {
        get
        {
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Game.slnx")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            return root;
        }
    }

    // A copy of the game-server stand-in's folder, whose replies a test may change.
    public static string ServerCopy()
    {
        string from = Path.Combine(Root, "stubs", "GameServer");
        string to = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        return to;
    }

    // A started run that has agreed to the licence and logged in to the lobby as the stand-in's player, and
    // (unless kept) closed the notices that the lobby opens with, as a player does first.
    public static HostRun InLobby(bool keepNotices = false, string playerPrefsFile = null, string serverFolder = null)
    {
        HostRun run = new HostRun(serverFolder, playerPrefsFile);
        run.Tap("AgreeButton");
        run.Tap("EnterGame");
        run.StartOrStop(() => RunUntil(() => UILobby.Instance != null && UILobby.Instance.Gem.text != string.Empty));
        if (!keepNotices)
        {
            run.StartOrStop(() => RunUntil(() => GameObject.Find("UIBulletin") != null));
            run.Tap("UIBulletin/CloseButton");
            run.StartOrStop(() => RunUntil(() => GameObject.Find("UIBulletin") == null));
        }
        return run;
    }

    // A start that fails stops the run, so that the next test finds the port and the engine free.
    private void StartOrStop(Action start)
    {
        try
        {
            start();
        }
        catch
        {
            Dispose();
            throw;
        }
    }

    public void Tap(string nameOrPath)
    {
        Commands.Execute("tap " + nameOrPath);
    }

    public void Type(string nameOrPath, string text)
    {
        Commands.Execute("type " + nameOrPath + " " + text);
    }

    public string Screen()
    {
        return Commands.Screen();
    }

    // Runs n frames, giving the stand-in server time to answer.
    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            Engine.Tick(1f / 30);
            Thread.Sleep(1);
        }
    }

    // Runs frames until done, as the host's loop does, giving the stand-in server time to answer; it
    // gives up after a minute and 3 minutes of game time both, so a loaded machine's slow frames don't fail it.
    public static void RunUntil(Func<bool> done)
    {
        Stopwatch clock = Stopwatch.StartNew();
        for (int frames = 0; !done(); frames++)
        {
            Assert.True(clock.Elapsed < TimeSpan.FromSeconds(60) || frames < 5400, "the run stopped");
            Engine.Tick(1f / 30);
            Thread.Sleep(1);
        }
    }

    public void Dispose()
    {
        Engine.Reset();
        m_server.Dispose();
        if (!m_keepPrefs)
        {
            File.Delete(Settings.PlayerPrefsFile);
        }
    }
}
