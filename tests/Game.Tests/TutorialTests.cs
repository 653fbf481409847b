using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The first start of a new player: the tutorial fight before the lobby.
[Collection("Engine")]
public class TutorialTests
{
    // The stand-in's files for a new player: the login reply's new-guide flag set, and the enter
    // reply giving the opening level (100001).
    static string NewPlayerServer()
    {
        string to = HostRun.ServerCopy();
        string login = Path.Combine(to, "replies", "game", "login", "login.json");
        File.WriteAllText(login, File.ReadAllText(login).Replace("\"NewGuide\": 0", "\"NewGuide\": 1"));
        string enter = Path.Combine(to, "replies", "game", "fighting", "enterinstance.json");
        File.WriteAllText(enter, File.ReadAllText(enter).Replace("100101", "100001"));
        return to;
    }

    [Fact]
    public void A_new_player_fights_the_opening_tutorial_before_the_lobby_unless_it_is_skipped_or_ended_before()
    {
        string server = NewPlayerServer();
        using (HostRun run = new HostRun(server))
        {
            run.Tap("AgreeButton");
            run.Tap("EnterGame");
            // The SkipTutorial dialog; its cancel plays the tutorial.
            HostRun.RunUntil(() => GameObject.Find("WindowDialog") != null);
            run.Tap("WindowDialog/CancelBtn");
            HostRun.RunUntil(() => TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.isLoadingCompleted);
            TELRIRELMainController main = TELRIRELMainController.Instance;
            Assert.True(main.IsOpeningDragon);
            Assert.True(main.IsTutorial);

            // The round's tutorial talks, the fight held until the talk is read.
            HostRun.RunUntil(() => main.GameUI.pUILive2D.gameObject.activeInHierarchy);
            Assert.True(PauseController.Instance.TutorialPause);
            Assert.Contains("_main_Name \"Guide\"", run.Screen());
            for (int i = 0; i < 20 && main.GameUI.pUILive2D.gameObject.activeInHierarchy; i++)
            {
                run.Tap("pUILive2D/_confirm_Btn");
                HostRun.Frames(10);
            }
            Assert.True(main.TutorialState.Done);

            // Each one's nearest foe is the other: the hero's is the dragon, the dragon's the hero.
            HostRun.RunUntil(() => main.Boss != null);
            Assert.Same(main.Boss, Influence.GetNearestTarget(main, 0, main.MainPC));
            Assert.Same(main.MainPC, Influence.GetNearestTarget(main, 0, main.Boss));

            // The hero strikes the dragon; under 80% of its HP the opening ends, and the lobby follows, with no
            // exception from the ending's later starts (each hit under 80% starts it, the last once the dragon is down).
            List<string> exceptions = new List<string>();
            Application.RegisterLogCallback((condition, trace, type) => { if (type == LogType.Exception) exceptions.Add(condition); });
            HostRun.RunUntil(() => main.Boss != null && main.Boss.CharAttr.HP < main.Boss.CharAttr.MaxHP * 0.8f);
            HostRun.RunUntil(() => Application.loadedLevelName == "LobbyScene3D" && UILobby.Instance != null);
            Application.RegisterLogCallback(null);
            Assert.Empty(exceptions);
        }
        // The dialog's OK skips the tutorial: the player is no new one any more (player/newguidetype).
        using (HostRun run = new HostRun(server))
        {
            run.Tap("AgreeButton");
            run.Tap("EnterGame");
            HostRun.RunUntil(() => GameObject.Find("WindowDialog") != null);
            run.Tap("WindowDialog/OKBtn");
            HostRun.RunUntil(() => UILobby.Instance != null);
            Assert.Equal(0, Singleton<MainPlayer>.Instance.IsNewGuide);
        }
        // A later start with NewGuideFightingEnd kept (the end of a tutorial fought before the login
        // sets it) goes straight to the lobby.
        using (HostRun run = new HostRun(server))
        {
            PlayerPrefs.SetInt("NewGuideFightingEnd", 1);
            run.Tap("AgreeButton");
            run.Tap("EnterGame");
            HostRun.RunUntil(() => UILobby.Instance != null || TELRIRELMainController.Instance != null);
            Assert.NotNull(UILobby.Instance);
        }
        Directory.Delete(server, true);
    }
}
