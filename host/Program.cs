// The start: plays Unity's part for the game's scripts. Starts the game-server stand-in, sets up the engine
// stand-in (folders, scenes, prefabs, addresses), loads the login scene and runs the frame loop with the
// commands typed on standard input.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        string root = FindRoot();
        HostSettings settings = HostSettings.Load(Path.Combine(root, "host", "settings.json"));
        using (GameServer server = new GameServer(settings.ServerPrefix, Path.Combine(root, "stubs", "GameServer")))
        {
            server.Start();
            Setup(root, settings);
            Console.WriteLine(Commands.Help);
            Application.LoadLevel("LoginScene");
            new Commands(settings, Console.Out).Run(Console.In);
        }
    }

    // What Unity's player and the project's assets give the code: the Resources folder, the PlayerPrefs
    // file, the scenes, the prefabs and the addresses of this machine.
    public static void Setup(string root, HostSettings settings)
    {
        Engine.ResourcesFolder = Path.Combine(root, "src", "Resources");
        Engine.PlayerPrefsFile = Path.Combine(root, settings.PlayerPrefsFile);
        Engine.PrefabResolver = Prefabs.Resolve;
        Prefabs.AddWindows(typeof(CUIWindow), t => ((CUIWindow)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t)).GetPath());
        Commands.WindowType = typeof(CUIWindow);
        Scenes.Register();
        settings.ApplyAddresses();
    }

    // The repository's folder: the one above the build output that holds Game.slnx.
    private static string FindRoot()
    {
        DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "Game.slnx")))
        {
            dir = dir.Parent;
        }
        return dir.FullName;
    }
}
