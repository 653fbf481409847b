using UnityEngine;
using Xunit;

// The lobby's own jobs as the host wires them (player card, options and sound, top frame and stamina, posts
// and popups, tutorial, login side), and the rules they rest on.
[Collection("Engine")]
public class LobbyJobsTests
{
    [Fact]
    public void The_player_card_refuses_a_banned_name_renames_for_free_once_and_changes_the_icon()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("PlayerInfoButton");
            HostRun.Frames(5);
            run.Tap("ChangeNameBtn");
            run.Type("InputText", "bad,name");
            run.Tap("OKBtn");
            Assert.Contains(Localization.Get("UI30020"), run.Screen());

            run.Type("InputText", "Hero2");
            run.Tap("OKBtn");
            Assert.Contains(Localization.Get("UI30016"), run.Screen());
            run.Tap("WindowDialog/OKBtn");
            HostRun.RunUntil(() => MainPlayer.Instance.Username == "Hero2");
            Assert.Contains("PlayerName \"Hero2\"", run.Screen());
            Assert.Equal(1, MainPlayer.Instance.ReNameCount);

            run.Tap("ChangeIconBtn");
            HostRun.Frames(5);
            run.Tap("Row0/Icon2/button");
            Assert.Equal("10201", MainPlayer.Instance.IconHero);

            // Binding the account needs a Google sign-in, which the stand-in never gives.
            run.Tap("BindBtn");
            run.Tap("GoogleBtn");
            Assert.Contains(Localization.Get("LS138"), run.Screen());
            Assert.DoesNotContain("BindBtn", run.Screen());
        }
    }

    [Fact]
    public void The_player_card_leaves_the_guild_the_player_is_in()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer.Instance.GuildInformation.GuildInfor.guildid = 1001;
            run.Tap("PlayerInfoButton");
            HostRun.Frames(5);
            Assert.Contains("GuildBtnLabel \"" + Localization.Get("UI30009") + "\"", run.Screen());
            run.Tap("LeaveGuideBtn");
            run.Tap("WindowDialog/OKBtn");
            HostRun.RunUntil(() => MainPlayer.Instance.NowGuildID() == 0);
            Assert.Contains("GuildBtnLabel \"" + Localization.Get("UI20615") + "\"", run.Screen());
            // The card's close runs the lobby's SettingUI again, which follows the gems only once.
            run.Tap("PlayerInfoSetting/CloseBtn");
            HostRun.RunUntil(() => GameObject.Find("PlayerInfoSetting") == null);
            Assert.Single(MainPlayer.Instance.fnUpdateUI.GetInvocationList(), d => d.Target == UILobby.Instance);
        }
    }

    [Fact]
    public void Options_follow_the_window_reach_the_sound_and_are_read_back_on_the_next_start()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Option");
            HostRun.Frames(5);
            Option.Model model = Option.Instance.currentModel;
            // A battle's auto speed, kept per player with the options.
            Option.Instance.autoFightingSpeed = 2;
            run.Tap("ModelBtn");
            // The model's label is its text, not the enum's name.
            string modelKey = "Option" + Option.Instance.currentModel;
            Assert.NotEqual(modelKey, Localization.Get(modelKey));
            Assert.Contains("ModelLabel \"" + Localization.Get(modelKey) + "\"", run.Screen());
            run.Tap("StaminaFullBtn");
            run.Type("BGMSlider", "0.2");
            Assert.True(AudioController.IsPlaying("Sound/bgm/bgm_Lobby"));
            Assert.Equal(0.2f, AudioController.GetCategory("Music").Volume, 3);
            Assert.Contains("StaminaFullLabel \"Off\"", run.Screen());
            // The three meals' reminders, as a start before noon schedules them; Off removes each.
            for (int id = 1; id <= 3; id++)
                PushNotification.Instance.AddPushNotification(id, Localization.Get("UI" + (131001 + id)), 3600);
            run.Tap("StaminaGainedBtn");
            Assert.DoesNotContain(PushNotification.Instance.PushInfoList.Keys, id => id >= 1 && id <= 3);

            run.Tap("PromoCodeTab");
            run.Tap("PromoCodeBtn");
            Assert.Contains(Localization.Get("PromoCodeEmpty"), run.Screen());
            run.Type("PromoCodeInput", "CODE1");
            run.Tap("PromoCodeBtn");
            HostRun.RunUntil(() => run.Screen().Contains(Localization.Get("PromoCodeOK")));

            Object.DestroyImmediate(Option.Instance.gameObject);
            Assert.NotEqual(model, Option.Instance.currentModel);
            Assert.False(Option.Instance.notifyStaminaFull);
            Assert.Equal(0.2f, Option.Instance.bgmVolume, 3);
            Option.Instance.LoadAccountSetting();
            Assert.Equal(2, Option.Instance.autoFightingSpeed);
        }
    }

    [Fact]
    public void Stamina_is_bought_at_the_price_of_the_day_s_count_and_too_few_gems_open_the_gem_dialog()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/BuyStamina");
            HostRun.Frames(5);
            Assert.Contains("for 50 gems", run.Screen());
            // A point whose time has passed comes below the level's MaxStamina (90), and the next one
            // StaminaRecoveryTime (360 s) later; the top frame shows it by itself.
            MainPlayer.Instance.SetStamina(88, -1);
            HostRun.Frames(40);
            Assert.Contains("Stamina \"[FF8200]89/90[-]\"", run.Screen());
            Assert.InRange(MainPlayer.Instance.StaminaCountDown(), 350, 359);
            MainPlayer.Instance.SetStamina(89, -400);
            HostRun.Frames(40);
            Assert.Contains("Stamina \"[5DFF00]90[-]/[FF8200]90[-]\"", run.Screen());
            // At full stamina no point is on its way, however near the next one was.
            MainPlayer.Instance.SetStamina(89, -1);
            Assert.Equal(0, MainPlayer.Instance.StaminaCountDown());
            run.Tap("UIBuyStaminaDialog/OKBtn");
            HostRun.RunUntil(() => MainPlayer.Instance.Stamina == 140);
            Assert.Equal(2950u, MainPlayer.Instance.Gem);
            HostRun.Frames(40);
            Assert.Contains("Stamina \"[5DFF00]140[-]/[FF8200]90[-]\"", run.Screen());
            // The second purchase costs the second row; past the table the last row's price stays.
            Assert.Contains("for 100 gems", run.Screen());
            run.Tap("UITopFrame/ShowStaminaInfoBtn");
            Assert.Contains("buyCount \"9 / 10\"", run.Screen());
            run.Tap("UIBuyStaminaDialog/CancelBtn");
            HostRun.Frames(30);
            // VIP 1's ten buys used up: the VIP dialog instead, as higher levels buy more.
            MainPlayer.Instance.stamina_recovery_count = 10;
            run.Tap("MenuPanel/BuyStamina");
            HostRun.Frames(5);
            Assert.Contains(Localization.Get("UI10005"), run.Screen());
            Assert.DoesNotContain("UIBuyStaminaDialog", run.Screen());
            run.Tap("WindowDialog/CancelBtn");
            HostRun.Frames(30);
            // buy_stamina has a row for each of the top VIP level's buys.
            MainPlayer.Instance.stamina_recovery_count = 4;
            run.Tap("MenuPanel/BuyStamina");
            HostRun.Frames(5);
            Assert.Contains("for 200 gems? Bought today: [5DFF00]4 / 10[-]", run.Screen());

            MainPlayer.Instance.Gem = 10;
            run.Tap("UIBuyStaminaDialog/OKBtn");
            Assert.Contains(Localization.Get("UI3002"), run.Screen());
        }
    }

    [Fact]
    public void In_a_half_hour_zone_the_free_meal_s_tip_names_the_hours_of_the_table()
    {
        string tz = System.Environment.GetEnvironmentVariable("TZ");
        System.Environment.SetEnvironmentVariable("TZ", "Asia/Kolkata");
        System.TimeZoneInfo.ClearCachedData();
        try
        {
            using (HostRun run = HostRun.InLobby())
            {
                run.Tap("MenuPanel/UIFreeStamina");
                HostRun.Frames(5);
                Assert.Matches("Tip \"From (0|12|18):00 to (12|18|0):00", run.Screen());
            }
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("TZ", tz);
            System.TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public void A_stamina_potion_a_free_meal_and_the_gold_hand_reach_the_player()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/BuyStamina");
            HostRun.Frames(5);
            Assert.Contains("ItemAmount \"x10\"", run.Screen());
            run.Tap("StaminaItems0");
            HostRun.RunUntil(() => MainPlayer.Instance.Stamina == 110);
            Assert.Equal(9, MainPlayer.Instance.GetItemAmountByID(50001));
            run.Tap("UIBuyStaminaDialog/CancelBtn");

            MainPlayer.Instance.Stamina = 80;
            MainPlayer.Instance.FreeStaminaRecord.Clear();
            run.Tap("MenuPanel/UIFreeStamina");
            HostRun.Frames(5);
            run.Tap("GetBtn");
            HostRun.RunUntil(() => MainPlayer.Instance.Stamina == 110);
            HostRun.Frames(5);
            Assert.DoesNotContain("GetBtn", run.Screen());
            run.Tap("UIFreeStamina/CloseBtn");

            run.Tap("MenuPanel/GoldHand");
            HostRun.RunUntil(() => run.Screen().Contains("TimesLabel \"0 / 5\""));
            run.Tap("BuyBtn");
            HostRun.RunUntil(() => run.Screen().Contains("WindowDialog"));
            HostRun.Frames(10);
            run.Tap("WindowDialog/OKBtn");
            HostRun.RunUntil(() => MainPlayer.Instance.Coin == 501000);
            Assert.Equal(2990u, MainPlayer.Instance.Gem);
            // The day's second buy (the server's count 1) takes buy_money's second row.
            Singleton<CUIManager>.Instance.ShowBuyCoinDialog(1, CurrencyType.Coin);
            HostRun.Frames(10);
            run.Tap("WindowDialog/OKBtn");
            HostRun.RunUntil(() => MainPlayer.Instance.Coin == 502000);
            Assert.Equal(2970u, MainPlayer.Instance.Gem);

            // VIP 0 buys no gold: the VIP dialog says which level does.
            MainPlayer.Instance.VIP = 0;
            run.Tap("BuyBtn");
            HostRun.RunUntil(() => run.Screen().Contains("VIP 1 buys more gold a day."));
        }
    }

    [Fact]
    public void A_new_player_s_world_line_is_sent_and_shows_and_past_the_free_ones_a_line_asks_for_its_gem()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // A new player has never opened the guild chat, whose read time the send reads too. Four of
            // the day's five free lines (DailyFreeTalk) are used: this send is the last free one.
            Singleton<MainPlayer>.Instance.usedFreeTalk = 4;
            run.Tap("TalkButton");
            HostRun.RunUntil(() => run.Screen().Contains("_text \"Count me in\""));
            run.Type("_input", "Hi all");
            run.Tap("_Talk_Btn");
            run.Tap("WindowDialog/OKBtn");
            HostRun.RunUntil(() => run.Screen().Contains("_text \"Hi all\""));

            // The next line, after the 10 s between lines, costs WorldTalkCostGem's 1 gem.
            Assert.Equal("Gem cost per message: 1", GameObject.Find("_input").GetComponent<UIInput>().defaultText);
            HostRun.Frames(310);
            run.Type("_input", "Again");
            run.Tap("_Talk_Btn");
            Assert.Contains("Text \"Send to the world? Gem cost: 1\"", run.Screen());
            // A paid line is no free one: none are left, not fewer than none.
            uint gem = Singleton<MainPlayer>.Instance.Gem;
            run.Tap("WindowDialog/OKBtn");
            HostRun.RunUntil(() => Singleton<MainPlayer>.Instance.Gem == gem - 1);
            Assert.Contains("_TalkText \"Free messages left today: 0\"", run.Screen());
        }
    }

    [Fact]
    public void A_promo_code_whose_request_fails_offers_to_send_it_again()
    {
        string folder = HostRun.ServerCopy();
        System.IO.File.Delete(System.IO.Path.Combine(folder, "replies", "game", "player", "promocode.json"));
        using (HostRun run = HostRun.InLobby(serverFolder: folder))
        {
            run.Tap("MenuPanel/PromoCode");
            run.Type("PromoCodeInput", "CODE1");
            run.Tap("PromoCodeBtn");
            // The reconnect dialog of any failed request, which the server list's failure shows too.
            HostRun.RunUntil(() => run.Screen().Contains("Text \"" + Localization.Get("LS12") + "\""));
            Assert.DoesNotContain("server list", Localization.Get("LS12"));
        }
    }

    [Fact]
    public void The_VIP_post_lists_each_service_of_the_next_level_in_words()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/UIVIPPost");
            HostRun.Frames(10);
            string screen = run.Screen();
            Assert.Contains("VIPlb \"VIP 2\"", screen);
            // vip's EndlessLevelCount: 3 at VIP 2, 1 at VIP 0.
            Assert.Contains("Label \"" + Localization.Get("VIPEndlessLevelCount_post").Replace("%value", "3") + "\"", screen);
        }
    }

    [Fact]
    public void The_stamina_limit_refuses_what_would_go_over_it_and_a_taken_meal_leaves_the_next()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer.Instance.Stamina = 990;
            Assert.True(MainPlayer.Instance.CheckStamina(9));
            Assert.False(MainPlayer.Instance.CheckStamina(10, true));
            Assert.Contains(Localization.Get("UI1010"), run.Screen());

            MainPlayer.Instance.FreeStaminaRecord.Clear();
            int id = 0, next = 0;
            Main.Instance.GetFreeStamina(ref id, ref next);
            Assert.NotEqual(0, id);
            Assert.True(MainPlayer.Instance.IsFreeStamina());
            MainPlayer.Instance.FreeStaminaRecord.Add(id);
            Main.Instance.GetFreeStamina(ref id, ref next);
            Assert.Equal(0, id);
            Assert.NotEqual(0, next);
            Assert.False(MainPlayer.Instance.IsFreeStamina());
        }
    }

    [Fact]
    public void A_post_opens_the_window_it_names_and_a_level_up_shows_then_the_features_it_opens()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("PlayerInfoButton");
            HostRun.Frames(5);
            run.Tap("PostBtn");
            HostRun.Frames(5);
            run.Tap("WebView_Btn");
            HostRun.RunUntil(() => run.Screen().Contains("TimesLabel"));

            CUIManager.Instance.ShowLevelUp(29, 30, 80, 140, null);
            Assert.Contains("m_NewLevel \"30\"", run.Screen());
            run.Tap("UILevelUp0714");
            HostRun.Frames(30);
            Assert.Contains("UISystemOpen", run.Screen().Split('\n')[1]);
            for (int i = 0; i < 4; i++)
            {
                run.Tap("UISystemOpen");
                HostRun.Frames(30);
            }
            Assert.DoesNotContain("UISystemOpen", run.Screen().Split('\n')[1]);

            CUIManager.Instance.ShowForce(100, 150);
            Assert.Contains("m_Change \"50\"", run.Screen());
        }
    }

    [Fact]
    public void A_new_player_s_first_steps_run_from_the_lobby_story_then_the_heroes_button_then_the_gift()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // The stand-in's player has finished the tutorial (newguidecheckpoint); a new one has not.
            typeof(NewGuide).GetField("FinishedList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(NewGuide.Instance, new System.Collections.Generic.List<int>());
            NewGuide.Instance.CheckType();
            Assert.Equal(1, NewGuide.Instance.GetCurTypeID());
            HostRun.Frames(60);
            Assert.Contains("_main_Text2 \"Welcome to the town.\"", run.Screen());
            run.Tap("_confirm_Btn");
            HostRun.Frames(60);
            // The typed line wraps at the box's width, not at each word.
            Assert.Contains("Your heroes wait for you", run.Screen());
            for (int i = 0; i < 4 && !NewGuide.Instance.IsCurTargetType("Lobby"); i++)
            {
                run.Tap("_confirm_Btn");
                HostRun.Frames(60);
            }
            Assert.True(NewGuide.Instance.IsCurTargetType("Lobby"));
            run.Tap("MenuPanel/Hero");
            HostRun.RunUntil(() => MainPlayer.Instance.GuideGiftCount == 1 && run.Screen().Contains("UINewGuideGift"));
            Assert.Contains("Count \"1 / 1\"", run.Screen());
            Assert.Equal(0, NewGuide.Instance.GetCurTypeID());
            Assert.True(NewGuide.Instance.IsInFinishList(1));

            // A second lock before the unlock (a combine's while a rank-up's holds) leaves the buttons
            // working once the unlock comes.
            Collider heroes = GameObject.Find("MenuPanel/Hero").GetComponent<Collider>();
            NewGuide.Instance.LockAll();
            NewGuide.Instance.LockAll();
            Assert.False(heroes.enabled);
            NewGuide.Instance.UnlockAll();
            Assert.True(heroes.enabled);
        }
    }

    [Fact]
    public void The_login_screen_switches_the_language_chooses_the_server_and_logs_in_with_a_typed_account()
    {
        using (HostRun run = new HostRun())
        {
            run.Tap("languageBtn");
            // The window lists the copies of its button template, not the template itself.
            Assert.Null(GameObject.Find("languageBtnPrefab"));
            run.Tap("languageGrid/zh-TW");
            Assert.Equal("zh-TW", Localization.language);
            Assert.Contains("logo_cht", run.Screen());
            run.Tap("languageBtn");
            run.Tap("languageGrid/en-US");

            run.Tap("SelectButton");
            Assert.Contains("RecentServerName \"Local - Local\"", run.Screen());
            // The server page lists the servers alone, not the area grid's buttons.
            Assert.DoesNotContain("Server \"\"", run.Screen());
            run.Tap("ServerGrid/0/Button");
            Assert.Contains("ServerName \"Local\"", run.Screen());

            run.Tap("AgreeButton");
            run.Tap("ISGameLogin");
            run.Type("inputUsername", "player1");
            run.Type("inputPassword", "pass1");
            run.Tap("ConfirmBtn");
            run.Tap("EnterGame");
            HostRun.RunUntil(() => run.Screen().Contains("Bind your account"));
            run.Tap("WindowDialog2/OKBtn");
            HostRun.RunUntil(() => UILobby.Instance != null && UILobby.Instance.Gem.text != string.Empty);
            Assert.Equal((int)LoginKind.Account, PlayerPrefs.GetInt("ID_Select_LoginType"));
            Assert.Equal("pass1", PlayerPrefs.GetString("ID_Select_Password"));
        }
    }
}
