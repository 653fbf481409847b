/*
 * Drives the game's developer tools and side panels through HostRun, the test host that runs the
 * engine. Each test opens a HostRun, either plain or in the lobby, and acts by tapping named
 * controls, typing into fields and sending key commands. It then advances frames and checks the
 * screen text, a captured log or static state. Several tests change process-wide statics such as
 * the web service base URL or HTTP implementation, so they restore them in finally. The xUnit
 * "Engine" collection keeps these tests from running in parallel with others that share the
 * engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The makers' tools (OnGUI panels driven through the host), the peer play's test panel and the push
// notifications scheduled at quit.
[Collection("Engine")]
public class ToolsTests
{
    /// <summary>
    /// Registers a log callback that appends each message's condition text to a new list and
    /// returns that list. The list fills as later log calls happen, so callers capture it before
    /// acting and read it afterwards.
    /// </summary>
    private static List<string> CaptureLog()
    {
        List<string> log = new List<string>();
        Application.RegisterLogCallback((condition, stackTrace, type) => log.Add(condition));
        return log;
    }

    [Fact]
    public void The_licence_and_privacy_pages_open_in_the_browser_off_a_phone_and_no_web_view_shows()
    {
        using (HostRun run = new HostRun())
        {
            List<string> log = CaptureLog();
            // Off a phone, both pages go through Application.OpenURL, which the host writes to the
            // log. The last assertion checks that no web view object logged anything.
            run.Tap("LicenseButton");
            run.Tap("PrivateButton");
            Assert.Contains("OpenURL: https://portal.publisher.example/privacy/license/sdk.html?locale=en", log);
            Assert.Contains("OpenURL: https://portal.publisher.example/privacy/index/sdk.html?locale=en", log);
            Assert.DoesNotContain(log, line => line.StartsWith("WebViewObject"));
        }
    }

    // The console as a player opens it: its daemon made, then F12.
    private static void OpenConsole(HostRun run)
    {
            // The daemon gets two frames to start before F12 reaches it, and the console gets ten
            // frames to appear.
            run.Commands.Execute("daemon CommandLineUI");
            HostRun.Frames(2);
            run.Commands.Execute("key F12");
            HostRun.Frames(10);
    }

    [Fact]
    public void The_command_line_runs_its_own_commands_and_the_web_service_ones_and_names_an_unknown_one()
    {
        using (HostRun run = HostRun.InLobby())
        {
            OpenConsole(run);
            // Each command is typed and run with three frames in between, so its output reaches
            // CommandLine.log before the next command.
            foreach (string command in new[] { "webinfo", "setweburl", "fps", "nosuch" })
            {
                run.Type("CommandField", command);
                run.Tap("Execute");
                HostRun.Frames(3);
            }
            // webinfo prints the service URL. setweburl with no argument prints its usage. fps
            // turns DrawFPS on. nosuch is named as unknown.
            Assert.Contains("Web Service URL: http://127.0.0.1:44000/game/", CommandLine.log);
            Assert.Contains("Usage: SetWebURL [URL]", CommandLine.log);
            Assert.Contains("Unknown command \"nosuch\".", CommandLine.log);
            Assert.True(CommandLineUI.DrawFPS);

            // A singleton's Instance, inherited from Singleton<T>, is reached by its class name.
            run.Type("CommandField", "call -w MainPlayer.Instance.Level");
            run.Tap("Execute");
            HostRun.Frames(3);
            // The result appears on screen as the quoted expression followed by its value.
            Assert.Contains("\"MainPlayer.Instance.Level = 30\"", run.Screen());
        }
    }

    [Fact]
    public void A_tapped_suggestion_of_the_command_line_fills_it_as_tab_does()
    {
        using (HostRun run = HostRun.InLobby())
        {
            OpenConsole(run);
            // Typing a prefix lists the matching members as buttons. Tapping the one labelled
            // "MainPlayer.Gem__" leaves "call MainPlayer.Gem" in the field.
            run.Type("CommandField", "call MainPlayer.G");
            HostRun.Frames(3);
            run.Tap("MainPlayer.Gem__");
            HostRun.Frames(2);
            Assert.Contains("[field CommandField: call MainPlayer.Gem]", run.Screen());
        }
    }

    [Fact]
    public void The_command_line_keys_pick_a_suggestion_take_it_run_the_line_and_f12_closes_it()
    {
        using (HostRun run = HostRun.InLobby())
        {
            OpenConsole(run);
            run.Type("CommandField", "call MainPlayer.G");
            HostRun.Frames(3);
            // DownArrow moves the pick off the first suggestion and Tab takes it, which here lands
            // on gachaFree.
            run.Commands.Execute("key DownArrow");
            HostRun.Frames(2);
            run.Commands.Execute("key Tab");
            HostRun.Frames(2);
            Assert.Contains("[field CommandField: call MainPlayer.gachaFree]", run.Screen());
            // Return runs the line, and the log echoes it with a "> " prefix.
            run.Commands.Execute("key Return");
            HostRun.Frames(3);
            Assert.Contains("> call MainPlayer.gachaFree", CommandLine.log);
            // F12 toggles the console shut, and RunUntil waits until the field is gone.
            run.Commands.Execute("key F12");
            HostRun.RunUntil(() => !run.Screen().Contains("CommandField"));
        }
    }

    [Fact]
    public void Enter_in_the_web_service_test_s_api_field_posts_the_action()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Commands.Execute("load WebServiceTest");
            // The test scene logs in on load, so waiting for the account line makes sure the login
            // finished before the API path is typed.
            HostRun.RunUntil(() => run.Screen().Contains("\"Account: [ 1, \"test\" ]\""));
            run.Type("input", "masterserver/requesthostlist");
            HostRun.Frames(2);
            run.Commands.Execute("key Return");
            HostRun.RunUntil(() => run.Screen().Contains("\"gameName\": \"player1\""));
        }
    }

    [Fact]
    public void The_web_service_test_logs_in_then_posts_an_action_through_the_picked_implementation()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // Tapping the HttpWebRequest button changes this static for the whole process, so it
            // is saved here and put back in finally.
            Type old = WebService.CWebService.httpImpType;
            try
            {
                run.Commands.Execute("load WebServiceTest");
                HostRun.RunUntil(() => run.Screen().Contains("\"Account: [ 1, \"test\" ]\""));
                run.Tap("HttpWebRequest");
                run.Type("input", "masterserver/requesthostlist");
                run.Tap("Submit");
                HostRun.RunUntil(() => run.Screen().Contains("\"gameName\": \"player1\""));
                Assert.Equal(typeof(WebProtocol.CHttpImp_HttpWebRequest), WebService.CWebService.httpImpType);
            }
            finally
            {
                WebService.CWebService.httpImpType = old;
            }
        }
    }

    [Fact]
    public void Joining_a_listed_game_whose_peer_is_not_there_tries_the_facilitator_then_gives_up()
    {
        using (HostRun run = HostRun.InLobby())
        {
            List<string> log = CaptureLog();
            run.Tap("createNetworking");
            HostRun.Frames(2);
            run.Tap("RefreshHost");
            // The Join button appears only after the host list has come back.
            HostRun.RunUntil(() => run.Screen().Contains("[button] Join\n"));
            run.Tap("Join");
            HostRun.Frames(5);
            // The direct attempt and then the facilitator attempt each fail, which gives exactly
            // two ConnectionFailed lines. Afterwards the panel no longer shows a connecting state.
            Assert.Contains("Connecting via GUID (facilitator)...", log);
            Assert.Equal(2, log.Count(line => line == "NetworkConnectionError: ConnectionFailed"));
            Assert.DoesNotContain("Connecting", run.Screen());
        }
    }

    [Fact]
    public void The_network_prompt_answers_return_as_ok_and_escape_as_cancel()
    {
        using (HostRun run = HostRun.InLobby())
        {
            List<string> log = CaptureLog();
            run.Tap("createNetworking");
            HostRun.Frames(2);
            run.Tap("Create a Game");
            HostRun.Frames(2);
            // Return on the create prompt acts as OK: a server start on port 25000 is tried,
            // refused by the host and logged.
            run.Commands.Execute("key Return");
            HostRun.Frames(3);
            Assert.Contains("Network: no server can be started here (port 25000).", log);
            run.Tap("Join a Game");
            HostRun.Frames(2);
            // Escape on the join prompt cancels it, so the prompt closes and no connection is
            // attempted.
            run.Commands.Execute("key Escape");
            HostRun.Frames(3);
            Assert.DoesNotContain("Enter IP address or GUID", run.Screen());
            Assert.DoesNotContain("NetworkConnectionError: ConnectionFailed", log);
        }
    }

    [Fact]
    public void At_quit_the_reminders_still_ahead_are_scheduled_and_the_badge_at_eight_tomorrow_utc()
    {
        using (HostRun run = HostRun.InLobby())
        {
            List<string> log = CaptureLog();
            Application.Quit();
            // This is the number of seconds until 08:00 UTC tomorrow; for example, at 20:00 UTC it
            // is 12 hours, or 43200 s. Word 6 of "Badge 10 set to 1 in N" is N. The ±5 s margin
            // covers the time between the quit and this computation.
            double expected = (DateTime.UtcNow.Date.AddDays(1).AddHours(8) - DateTime.UtcNow).TotalSeconds;
            string badge = log.Single(line => line.StartsWith("Badge 10 set to 1 in "));
            Assert.InRange(double.Parse(badge.Split(' ')[6]), expected - 5, expected + 5);
            Assert.NotEmpty(log.Where(line => line.StartsWith("Notification ")));
            // Every Notification line must carry a positive number at word index 3.
            Assert.All(log.Where(line => line.StartsWith("Notification ")), line => Assert.True(long.Parse(line.Split(' ')[3]) > 0));
        }
    }

    [Fact]
    public void The_effect_test_binds_a_copy_of_the_effect_each_replay_for_the_length_of_the_pose()
    {
        using (HostRun run = new HostRun())
        {
            run.Commands.Execute("load SFXTest");
            // The effect is created as a child of Character.
            HostRun.RunUntil(() => GameObject.Find("Character/SFX(Clone)") != null);
            GameObject first = GameObject.Find("Character/SFX(Clone)");
            HostRun.Frames(40);
            // After 40 frames the copy is destroyed along with the pose. A destroyed Unity object
            // compares equal to null through Unity's overloaded ==, so the test uses == rather
            // than Assert.Null.
            Assert.True(first == null);
            // The pose plays again, and its effect with it.
            HostRun.RunUntil(() => GameObject.Find("Character/SFX(Clone)") != null);
        }
    }

    [Fact]
    public void The_model_test_character_stands_beside_the_main_pc_and_walks_where_the_joystick_pushes()
    {
        using (HostRun run = HostRun.InLobby())
        {
            BattleInfo battle = Singleton<BattleInfo>.Instance;
            // The battle is entered and fully loaded before the art test loads, because the art
            // test places its character relative to MainPC.
            battle.teamGroupID = 1;
            battle.EnterInstance(100101, () => battle.ToFightingScene(true), false);
            HostRun.RunUntil(() => TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.isLoadingCompleted);
            run.Commands.Execute("load ArtTestController");
            HostRun.RunUntil(() => GameObject.Find("ArtTestController") != null);
            ArtTestController art = GameObject.Find("ArtTestController").GetComponent<ArtTestController>();
            HostRun.Frames(2);
            Vector3 start = art.Position;
            // The character starts 0.1 above the ground and one unit to the right of MainPC.
            Assert.Equal(0.1f, start.y);
            Assert.Equal(TELRIRELMainController.Instance.MainPC.Position.x + 1f, start.x);

            EasyJoystick joystick = TELRIRELMainController.Instance.GameUI.Joystick.JoystickControl;
            // The joystick is pushed its full radius along y. After 30 frames the character has
            // moved more than 0.5, kept its height and is playing MOVE.
            joystick.JoystickTouch = new Vector2(0f, joystick.ZoneRadius);
            HostRun.Frames(30);
            Assert.True((art.Position - start).magnitude > 0.5f);
            Assert.Equal(0.1f, art.Position.y);
            Assert.Equal(AnimationHandler.AnimationID.MOVE, art.CharAnimation.PlayingAnimationID);
        }
    }

    [Fact]
    public void The_log_overlay_shows_warnings_and_shows_logs_once_they_are_switched_on()
    {
        using (HostRun run = new HostRun())
        {
            run.Commands.Execute("load DebugMain");
            // Its corner label counts the frames against real time, not the 1/30 s the host hands each
            // frame: a frame each 100 ms reads 10 at most.
            for (int i = 0; i < 25; i++)
            {
                HostRun.Frames(1);
                System.Threading.Thread.Sleep(100);
            }
            // The label is quoted on screen, and the pattern accepts 1 to 10.
            Assert.Matches("\"([1-9]|10)\"", run.Screen());
            // Warnings show at once. Plain logs stay hidden until "Show logs" is tapped.
            Debug.LogWarning("overlay warning");
            Debug.Log("overlay log");
            HostRun.Frames(1);
            Assert.Contains("\"overlay warning\"", run.Screen());
            Assert.DoesNotContain("\"overlay log\"", run.Screen());
            run.Tap("Show logs");
            HostRun.Frames(2);
            Assert.Contains("\"overlay log\"", run.Screen());
        }
    }

    [Fact]
    public void A_game_master_flag_in_the_login_reply_opens_a_feature_above_the_players_level()
    {
        using (HostRun run = HostRun.InLobby())
        {
            Assert.False(Singleton<MainPlayer>.Instance.IsGM());
            Assert.False(CommonData.Instance.IsSystemOpen(10, "Expedition"));
            // Parsing login data that holds only the GM flag is enough to turn the same
            // IsSystemOpen query from false to true.
            Singleton<MainPlayer>.Instance.ParseLoginData(new Dictionary<string, object> { { "GM", 1 } });
            Assert.True(CommonData.Instance.IsSystemOpen(10, "Expedition"));
        }
    }

    [Fact]
    public void A_request_carries_the_version_token_and_device_and_a_replied_token_is_sent_from_then_on()
    {
        using (HostRun run = new HostRun())
        using (System.Net.HttpListener server = new System.Net.HttpListener())
        {
            // A random port between 45000 and 55000 is used. A background task answers exactly two
            // requests, records their headers and replies "{}" with TOKEN T0 and then T1.
            string prefix = "http://127.0.0.1:" + new System.Random().Next(45000, 55000) + "/";
            server.Prefixes.Add(prefix);
            server.Start();
            List<System.Collections.Specialized.NameValueCollection> requests = new List<System.Collections.Specialized.NameValueCollection>();
            System.Threading.Tasks.Task.Run(() =>
            {
                for (int i = 0; i < 2; i++)
                {
                    System.Net.HttpListenerContext context = server.GetContext();
                    requests.Add(context.Request.Headers);
                    context.Response.AddHeader("TOKEN", "T" + i);
                    byte[] body = System.Text.Encoding.UTF8.GetBytes("{}");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            // The base URL is a static, so requests go to the listener only until finally restores
            // it.
            string oldURL = WebService.CWebService.m_sBaseURL;
            WebService.CWebService.m_sBaseURL = prefix;
            try
            {
                // Each request waits for its reply before the next one is sent, so the second
                // request already carries the token from the first reply.
                for (int i = 0; i < 2; i++)
                {
                    WebService.CWebServiceResult got = null;
                    WebService.CWebService.Request("login/test", "{}", null, r => got = r);
                    HostRun.RunUntil(() => got != null);
                }
            }
            finally
            {
                WebService.CWebService.m_sBaseURL = oldURL;
            }
            // The first request sends the machine ID as DEVICE_UID and some GAME_VERSION. The
            // second sends T0 back as GAME_TOKEN.
            Assert.Equal(Singleton<Main>.Instance.GetMachineID(), requests[0]["DEVICE_UID"]);
            Assert.NotNull(requests[0]["GAME_VERSION"]);
            Assert.Equal("T0", requests[1]["GAME_TOKEN"]);
        }
    }
}
