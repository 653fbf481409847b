using System.IO;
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
            // Before the licence is agreed, enter shows LS29's text instead of logging in.
            Assert.Contains(Localization.Get("LS29"), run.Screen());

            run.Tap("AgreeButton");
            run.Tap("EnterGame");
            // Waits for the lobby and for its gem label to be filled from the player's data.
            HostRun.RunUntil(() => UILobby.Instance != null && UILobby.Instance.Gem.text != string.Empty);
            Assert.Equal("LobbyScene3D", Application.loadedLevelName);
            Assert.Equal("3000", UILobby.Instance.Gem.text);
            // The login type is saved in PlayerPrefs, with -1 as the value when the key is
            // missing.
            Assert.Equal((int)LoginKind.Guest, PlayerPrefs.GetInt("ID_Select_LoginType", -1));
        }
    }

    [Fact]
    public void A_cancelled_account_login_gives_back_the_login_panel_and_enter_still_asks_for_the_licence()
    {
        using (HostRun run = new HostRun())
        {
            run.Tap("ISGameLogin");
            HostRun.Frames(5);
            // The account login hides the licence panel while it is open.
            Assert.Null(GameObject.Find("LicenseObj"));
            run.Tap("CancelBtn");
            HostRun.Frames(5);
            // Cancelling brings back the licence, enter button and customer service button.
            Assert.NotNull(GameObject.Find("LicenseObj"));
            Assert.NotNull(GameObject.Find("enterGameObj"));
            Assert.NotNull(GameObject.Find("QABtn"));
            run.Tap("EnterGame");
            Assert.Contains(Localization.Get("LS29"), run.Screen());
            // Still refused, so the scene stays at login.
            Assert.Equal("LoginScene", Application.loadedLevelName);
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
            // The version shows as worded text, not as a bare number or a key.
            Assert.Contains("version \"Version 1.0.0\"", run.Screen());
            // The customer service button's caption (LS132).
            Assert.Equal("Customer service", GameObject.Find("QABtn/Label").GetComponent<UILabel>().text);
        }
    }

    [Fact]
    public void The_sign_in_choices_show_on_a_first_start_alone_and_the_lobby_shows_no_blank_name_plate()
    {
        // GetTempFileName creates an empty file. Both runs use it, so the second start sees what
        // the first saved.
        string prefs = Path.GetTempFileName();
        using (HostRun run = new HostRun(null, prefs))
        {
            // The choices stand in GoogleLogin; the guest caption hides with its button; the language button has its caption.
            Assert.NotNull(GameObject.Find("GoogleLogin/btn_googlelogin/lb_googlelogin"));
            Assert.Null(GameObject.Find("lb_fastlogin"));
            Assert.Equal("Language: English", GameObject.Find("languageBtn/Label").GetComponent<UILabel>().text);
            run.Tap("AgreeButton");
            run.Tap("EnterGame");
            HostRun.RunUntil(() => UILobby.Instance != null && UILobby.Instance.Gem.text != string.Empty);
            // No name plate in the lobby has an empty m_Name.
            Assert.DoesNotContain("m_Name \"\"", run.Screen());
        }
        // Same prefs file, so this start finds the saved login.
        using (HostRun run = new HostRun(null, prefs))
        {
            // A start with the saved login offers the server choice and no sign-in choices.
            Assert.NotNull(GameObject.Find("SubUI"));
            Assert.Null(GameObject.Find("GoogleLogin"));
            run.Tap("EnterGame");
            HostRun.RunUntil(() => UILobby.Instance != null && UILobby.Instance.Gem.text != string.Empty);
        }
        // Removes the shared prefs file after both runs.
        File.Delete(prefs);
    }

    [Fact]
    public void The_server_list_shows_its_right_arrow_only_where_a_tap_moves_to_a_next_page()
    {
        // Two servers and two areas fill the 2-slot grids' first pages: no page follows.
        string folder = HostRun.ServerCopy();
        string list = Path.Combine(folder, "replies", "portal", "serverlist.json");
        string text = File.ReadAllText(list);
        // from is the second '{', the start of the first server entry inside the list, and to is
        // the first ']'. The text between them is that entry.
        int from = text.IndexOf('{', 1), to = text.IndexOf(']');
        // Inserts a copy of the entry with server_id 2 before the ']', so the list holds two
        // servers.
        File.WriteAllText(list, text.Insert(to, ", " + text.Substring(from, to - from).Replace("\"server_id\": 1", "\"server_id\": 2")));
        string areas = Path.Combine(folder, "area", "AreaVersionServer.txt");
        // Appends a copy of the file's second line with its area renamed, giving two areas.
        File.AppendAllText(areas, File.ReadAllLines(areas)[1].Replace(",local,", ",second,") + "\r\n");
        using (HostRun run = new HostRun(folder))
        {
            run.Tap("SelectButton");
            Assert.NotNull(GameObject.Find("ServerGrid/1"));
            // With both grids' first pages full and nothing past them, the right arrow stays
            // hidden.
            Assert.Null(GameObject.Find("UISelectServer/RightButton"));
            run.Tap("AreaButton");
            Assert.NotNull(GameObject.Find("AreaGrid/1"));
            Assert.Null(GameObject.Find("UISelectServer/RightButton"));
        }
    }

    [Fact]
    public void The_server_list_whose_area_request_answers_later_names_the_area_and_server_when_it_answers()
    {
        using (HostRun run = new HostRun())
        {
            System.Action answer = null;
            GameObject window = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UISelectServer", true, true, true);
            // Init's callback keeps the action instead of running it, so the area reply is held
            // back until answer() is called below.
            window.GetComponent<UISelectServer>().Init("1", (act, text) => answer = act, null);
            answer();
            // Once answered, the window names the area and the server together in its recent
            // server label.
            Assert.Contains("RecentServerName \"Local - Local\"", run.Screen());
        }
    }
}
