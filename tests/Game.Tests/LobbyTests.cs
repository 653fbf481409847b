using System.Linq;
using UnityEngine;
using Xunit;

// The lobby as the host wires it: its menu, its back button and the town's service characters.
[Collection("Engine")]
public class LobbyTests
{
    [Fact]
    public void A_town_character_tapped_walks_the_main_character_to_it_and_opens_its_window()
    {
        using (HostRun run = HostRun.InLobby())
        {
            LobbyCharacter npc = GameObject.Find("MotionCharacterCollecter/Expedition").GetComponent<LobbyCharacter>();
            Assert.True((LobbyMain.Instance.MainCharacter.Position - npc.Position).magnitude > 5f);

            run.Tap("MotionCharacterCollecter/Expedition");
            HostRun.RunUntil(() => GameObject.Find("UIExpedition") != null);
            Assert.True((LobbyMain.Instance.MainCharacter.Position - npc.Position).magnitude < 3f);
            Assert.Same(npc, LobbyMain.Instance.currentSelectedNPC);
            Assert.Contains("EnterButton", run.Screen());
        }
    }

    [Fact]
    public void The_lobby_s_loading_page_shows_one_of_the_counted_hints_in_words()
    {
        using (HostRun run = new HostRun())
        {
            run.Tap("AgreeButton");
            run.Tap("EnterGame");
            string hint = string.Empty;
            HostRun.RunUntil(() =>
            {
                GameObject tip = GameObject.Find("LobbyUILoadingObject/Tip");
                hint = tip != null ? tip.GetComponent<UILabel>().text : string.Empty;
                return hint != string.Empty;
            });
            // LoadingHint0 holds the count of the hints LoadingHint1, LoadingHint2, ...
            int count = int.Parse(Localization.Get("LoadingHint0"));
            Assert.DoesNotContain("LoadingHint", hint);
            Assert.Contains(hint, Enumerable.Range(1, count).Select(i => Localization.Get("LoadingHint" + i)));
        }
    }

    [Fact]
    public void A_feature_above_the_level_answers_with_its_lock_and_one_the_server_turned_off_stays_shut()
    {
        using (HostRun run = HostRun.InLobby())
        {
            Singleton<MainPlayer>.Instance.Level = 10;
            run.Tap("MenuPanel/Expedition");
            HostRun.Frames(5);
            Assert.Null(GameObject.Find("UIExpedition"));
            Assert.Contains("Label \"Opens at level 15.\"", run.Screen());

            // Pyramid's feature (IGee) is off in the stand-in's versionlist: its character is not in the town.
            Assert.Null(GameObject.Find("MotionCharacterCollecter/Pyramid"));
            Assert.NotNull(GameObject.Find("MotionCharacterCollecter/Cave"));
        }
    }

    [Fact]
    public void The_back_button_closes_the_top_window_and_shows_as_the_one_below_asks()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Option");
            run.Tap("MenuPanel/Expedition");
            // Back waits for the opening tweens.
            HostRun.Frames(30);
            Assert.Contains("windows: UIOption UIExpedition\n", run.Screen());

            run.Tap("BackButton");
            HostRun.Frames(30);
            Assert.Contains("windows: UIOption\n", run.Screen());
            // The options window opens without the back button (no ShowWindowParam.eBack).
            Assert.Null(GameObject.Find("BackButton"));
        }
    }

    [Fact]
    public void The_back_key_with_no_window_open_asks_whether_to_quit_and_its_ok_quits()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // The back key waits while the lobby's requests show the connecting box.
            HostRun.RunUntil(() => Object.FindObjectOfType<UILoadingBox>() == null);
            run.Commands.Execute("key Escape");
            HostRun.Frames(10);
            Assert.Contains("Text \"Quit the game?\"", run.Screen());

            run.Tap("WindowDialog/OKBtn");
            Assert.True(Engine.QuitRequested);
        }
    }
}
