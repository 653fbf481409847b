/*
 * Drives the lobby's guild screens end to end through a HostRun session: each test taps named UI
 * objects, types into inputs, then waits on game state or on the text of run.Screen() before
 * asserting. Three helpers chain: OpenGuildList reaches the guild list, CreateGuild builds on it
 * to found "Knights" and reach the guild home, and OpenGuildDungeon builds on that to buy and
 * enter the first dungeon, so most tests begin from a founded guild. Some tests copy the server's
 * reply folder, rewrite one JSON reply to set up a case, and delete the copy in a finally block.
 * Several tests write player fields such as Gem or guildgiftcount directly to steer which branch
 * the UI takes.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The guild's jobs from the lobby against the stand-in's guild replies (stubs/GameServer/replies/game/guild).
[Collection("Engine")]
public class GuildTests
{
    // The lobby's Guild entry for a player in no guild: the guild list (guild/getguildlist).
    private static void OpenGuildList(HostRun run)
    {
        // The player starts in no guild, so this entry leads to the guild list; the wait holds
        // until a UIGuildFree object exists.
        run.Tap("MenuPanel/Guild");
        HostRun.RunUntil(() => Object.FindObjectOfType<UIGuildFree>() != null);
    }

    // Creates the stand-in's guild and waits for its home (UIGuild).
    internal static void CreateGuild(HostRun run)
    {
        // Founding starts from the guild list's create tab, so the list must be open first.
        OpenGuildList(run);
        run.Tap("_create_Btn");
        run.Type("_create_Input", "Knights");
        run.Tap("_create_CreateGuild_Btn");
        // OKBtn confirms the create prompt; the wait then holds until the guild home (UIGuild) is
        // loaded, which is the signal the create reply was taken.
        run.Tap("OKBtn");
        HostRun.RunUntil(() => Object.FindObjectOfType<UIGuild>() != null);
    }

    // Creates the stand-in's guild, opens its first dungeon for guild stamina and waits for the dungeon's
    // details (UIGuildInstanceInfor).
    internal static void OpenGuildDungeon(HostRun run)
    {
        CreateGuild(run);
        // Founding comes first because the dungeon button sits on the guild home.
        run.Tap("_teamfight_Btn");
        HostRun.RunUntil(() => Object.FindObjectOfType<UIGuildnewInstance>() != null);
        // Two frames pass after the dungeon list appears and before its open button is tapped, so
        // the list's rows are built first.
        HostRun.Frames(2);
        run.Tap("_open_Btn");
        // Guild stamina reading 90 is the sign the open reply was applied: the tests at the
        // dungeon list show an opening takes 10 from 100.
        HostRun.RunUntil(() => Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.stamina == 90);
        HostRun.Frames(2);
        run.Tap("_goTo_Btn");
        HostRun.RunUntil(() => Object.FindObjectOfType<UIGuildInstanceInfor>() != null);
    }

    [Fact]
    public void Creating_a_guild_needs_a_name_and_the_gems_then_opens_its_home()
    {
        // The using block disposes the session at the end of the test, even when an assertion
        // throws.
        using (HostRun run = HostRun.InLobby())
        {
            OpenGuildList(run);
            string list = run.Screen();
            foreach (string name in new[] { "Knights", "Dragons", "Elders", "Wolves" })
            {
                // The default guild list reply holds these four guilds; each shows as a
                // _guild_Name entry in the screen text.
                Assert.Contains("_guild_Name \"" + name + "\"", list);
            }
            // Each tab shows its own page alone.
            Assert.DoesNotMatch("_create_CreateGuild_Btn|_search_Search_Btn", list);
            run.Tap("_create_Btn");
            Assert.DoesNotContain("_guild_Name", run.Screen());
            // With no name typed, creating is refused with the UI20648 label, checked before the
            // gem case.
            run.Tap("_create_CreateGuild_Btn");
            run.Tap("OKBtn");
            Assert.Contains("Label \"" + Localization.Get("UI20648") + "\"", run.Screen());

            uint gem = Singleton<MainPlayer>.Instance.Gem;
            // 499 is one gem below the 500 the create costs (the final check expects gem - 500),
            // so the create is refused with the UI3002 text.
            Singleton<MainPlayer>.Instance.Gem = 499;
            run.Type("_create_Input", "Knights");
            run.Tap("_create_CreateGuild_Btn");
            run.Tap("OKBtn");
            Assert.Contains("Text \"" + Localization.Get("UI3002") + "\"", run.Screen());
            run.Tap("CancelBtn");

            // The saved gem total is put back; the typed name is still in the input, so only the
            // create and confirm taps are repeated.
            Singleton<MainPlayer>.Instance.Gem = gem;
            run.Tap("_create_CreateGuild_Btn");
            run.Tap("OKBtn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIGuild>() != null);
            Assert.Contains("_guild_Name \"Knights\"", run.Screen());
            // Example: with a saved total of 2500 the player would hold 2000 afterwards; the check
            // is relative so it holds for any start value.
            Assert.Equal(gem - 500, Singleton<MainPlayer>.Instance.Gem);
            // 1001 is the guild id that the default create reply gives.
            Assert.Equal(1001, Singleton<MainPlayer>.Instance.NowGuildID());
        }
    }

    [Fact]
    public void The_create_pages_icon_picker_lists_the_free_icons_and_shows_the_one_picked()
    {
        using (HostRun run = HostRun.InLobby())
        {
            OpenGuildList(run);
            run.Tap("_create_Btn");
            List<string> exceptions = new List<string>();
            // The callback gathers only Exception-type log messages, so the icon picker's drawing
            // can be checked for thrown errors that do not stop the test.
            Application.RegisterLogCallback((condition, stackTrace, type) => { if (type == LogType.Exception) exceptions.Add(condition); });
            run.Tap("_create_GuildIcon");
            // Five frames pass so the picker fills its grid before icons are counted.
            HostRun.Frames(5);
            // The five free icons (guildicon's Condition1 0); the row after them, filled again hidden, throws nothing.
            Assert.Equal(5, Object.FindObjectsOfType<UIGuildIcon>().Length);
            Assert.Empty(exceptions);
            // The path picks row 0, column 2 of the grid; the zero-based column 2 is the third
            // icon, which is why the picked texture is expected to be guild_icon_03.
            run.Tap("_grid/0/2/_main_Btn");
            // The picker closes itself on a pick; the wait holds until no UIGuildIconList remains.
            HostRun.RunUntil(() => Object.FindObjectOfType<UIGuildIconList>() == null);
            Assert.Equal("guild_icon_03", Object.FindObjectOfType<UIGuildFree>().create_guild_Icon.mainTexture.name);
        }
    }

    [Fact]
    public void A_guild_founded_alone_lists_its_founder_and_no_blank_rows()
    {
        // A copy of the stand-in whose new guild holds the player alone.
        string folder = HostRun.ServerCopy();
        string create = Path.Combine(folder, "replies", "game", "guild", "createguild.json");
        // The regex removes a comma, optional whitespace and the JSON object that starts with
        // AccountID 2 up to its first closing brace, so the create reply lists the founder alone.
        File.WriteAllText(create, Regex.Replace(File.ReadAllText(create), ",\\s*\\{\"AccountID\": 2[^}]*\\}", string.Empty));
        try
        {
            // serverFolder points the session at the rewritten copy instead of the default
            // replies.
            using (HostRun run = HostRun.InLobby(serverFolder: folder))
            {
                CreateGuild(run);
                HostRun.Frames(5);
                // Assert.Single checks the member list holds exactly one entry, the founder.
                Assert.Single(Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList);
                string screen = run.Screen();
                Assert.Contains("Name \"player1\"", screen);
                // With no other member, no row offers the respect button.
                Assert.DoesNotContain("_god_Btn", screen);
                // The manager's member list too shows the one row, no blank ones with their buttons.
                run.Tap("UIGuild/_manager_Btn");
                run.Tap("UIGuildManager/_manager_Btn");
                HostRun.Frames(5);
                // In the screen text a shown button carries a bracketed marker after its name, as
                // in "_goTo_Btn [button]"; matching "_main_Btn [" therefore counts shown
                // member-row buttons, and exactly one is expected.
                Assert.Single(Regex.Matches(run.Screen(), "_main_Btn \\["));
            }
        }
        finally
        {
            // The finally block deletes the copied folder even when an assertion above fails.
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void A_guild_found_by_its_number_is_joined_with_its_mercenaries()
    {
        using (HostRun run = HostRun.InLobby())
        {
            OpenGuildList(run);
            run.Tap("_search_Btn");
            // The search is by guild number; 1004 is the one the default search reply answers.
            run.Type("_search_Input", "1004");
            run.Tap("_search_Search_Btn");
            // The result part appears only once the search reply arrives, so the wait reads the
            // screen text.
            HostRun.RunUntil(() => run.Screen().Contains("_search_Result"));
            run.Tap("_search_Result/_join_Btn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIGuild>() != null);
            // The joined guild's member list holds two entries, the player and one member.
            Assert.Equal(2, Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count);
            // Joining loads the guild's mercenaries (guild/loadmercenary) before the home opens.
            MercenaryManager mercenaries = Singleton<MainPlayer>.Instance.Mercenarys;
            // hasDownload set to true shows the mercenary load ran before the home opened.
            Assert.True(mercenaries.hasDownload);
            // The first guild mercenary belongs to account 2 and its hero is at level 25, as the
            // default mercenary reply gives.
            Assert.Equal(2, mercenaries.GuildMercenaryList[0].m_iAccountID);
            Assert.Equal(25, mercenaries.GuildMercenaryList[0].m_Hero.m_iLevel);
        }
    }

    [Fact]
    public void At_home_respect_is_gained_once_and_paid_to_a_member_within_the_vip_count()
    {
        using (HostRun run = HostRun.InLobby())
        {
            CreateGuild(run);
            MainPlayer player = Singleton<MainPlayer>.Instance;
            // The founded guild lists member2, whose row carries the respect button tapped below.
            Assert.Contains("Name \"member2\"", run.Screen());
            // The respect popups' parts wait with them, hidden.
            Assert.DoesNotContain("_respect_Free_Btn", run.Screen());
            Assert.DoesNotContain("_respect_Gain_Btn", run.Screen());
            uint coin = player.Coin;
            run.Tap("_getgod_Btn");
            // The gain popup shows 150 as the respect reward; the wait holds until that text is on
            // screen.
            HostRun.RunUntil(() => run.Screen().Contains("_respect_Gain_Gain \"150\""));
            run.Tap("_respect_Gain_Btn");
            // Gaining pays the 150 in coin; the wait holds until the coin total has risen by
            // exactly that.
            HostRun.RunUntil(() => player.Coin == coin + 150);
            // A second gain on the same day is refused with the UI20724 label, so respect is
            // gained once.
            run.Tap("_respect_Gain_Btn");
            Assert.Contains("Label \"" + Localization.Get("UI20724") + "\"", run.Screen());

            // "1/_god_Btn" is the respect button in member row 1, the row of member2.
            run.Tap("1/_god_Btn");
            // A text filled by Replace: the free respect's points (RespectFree) in UI20656.
            Assert.Contains("_respect_Free_Title \"Pay respect (+2)\"", run.Screen());
            run.Tap("_respect_Free_Btn");
            // Paying respect raises the player's Respect count to 1 and leaves Stamina at 78.
            HostRun.RunUntil(() => player.Respect == 1);
            Assert.Equal(78u, player.Stamina);

            // Setting Respect to the VIP service's WorkShipCount uses up the day's respect, so
            // tapping the member's button again shows no _respect_Use part.
            player.Respect = player.GetVIPService<int>("WorkShipCount");
            run.Tap("1/_god_Btn");
            Assert.DoesNotContain("_respect_Use", run.Screen());
        }
    }

    [Fact]
    public void The_leader_changes_the_notice_promotes_kicks_accepts_and_buys_an_icon()
    {
        using (HostRun run = HostRun.InLobby())
        {
            CreateGuild(run);
            // The guild data is kept in a local so later waits can read it after each reply.
            GuildManager guild = Singleton<MainPlayer>.Instance.GuildInformation;
            run.Tap("UIGuild/_manager_Btn");
            // The first page shows neither the member rows nor the member's panel.
            Assert.DoesNotContain("_main_Btn", run.Screen());
            Assert.DoesNotContain("_manager_Kick_Btn", run.Screen());
            run.Tap("_post_Btn");
            run.Type("_post_Input_Main", "Hello");
            run.Tap("_post_Change_Btn");
            // The wait holds until the guild data's post field reads the typed text, which means
            // the change reply was applied.
            HostRun.RunUntil(() => guild.GuildInfor.post == "Hello");

            run.Tap("UIGuildManager/_manager_Btn");
            // Each member row tells when the member was last seen: since the game was made, not 1970.
            foreach (Match seen in Regex.Matches(run.Screen(), "_last_Online \"(\\d+)d ago\""))
            {
                Assert.True(int.Parse(seen.Groups[1].Value) < (System.DateTime.Now - new System.DateTime(2015, 1, 1)).Days);
            }
            // Row 1 of the manager grid is member2; tapping it opens the member panel with its
            // rank buttons.
            run.Tap("_manager_grid/1/_main_Btn");
            run.Tap("_manager_Cadre_Btn");
            run.Tap("OKBtn");
            // FindmemberState(2) reading 1 after the cadre prompt is the sign the promotion of
            // account 2 was applied.
            HostRun.RunUntil(() => guild.FindmemberState(2) == 1);
            // Thirty frames pass before the next tap on the same row, so the promote popups close
            // first.
            HostRun.Frames(30);
            run.Tap("_manager_grid/1/_main_Btn");
            run.Tap("_manager_Kick_Btn");
            run.Tap("OKBtn");
            // After the kick the member list holds one entry, the player alone.
            HostRun.RunUntil(() => guild.GuildMemberList.Count == 1);
            HostRun.Frames(5);
            // The manager shows player1 as _name and the home behind it shows him as Name; the
            // leading space keeps the second check from matching inside "_name".
            Assert.Contains("_name \"player1\"", run.Screen());
            // The guild's home lists its one member too.
            Assert.Contains(" Name \"player1\"", run.Screen());

            run.Tap("_join_Btn");
            // The join requests page lists newcomer3 from the default requests reply.
            HostRun.RunUntil(() => run.Screen().Contains("_name \"newcomer3\""));
            // The one request's row alone shows its buttons.
            Assert.Single(Regex.Matches(run.Screen(), "_sure_Btn \\["));
            // Accepting the one request adds newcomer3, bringing the member list back to two.
            run.Tap("_grid/0/_child/_sure_Btn");
            HostRun.RunUntil(() => guild.GuildMemberList.Count == 2);
            run.Tap("_join_Close_Btn");

            run.Tap("_setting_Btn");
            // The settings show their main page; each popup's parts show with it alone.
            Assert.Contains("_icon_Btn", run.Screen());
            // The settings popups' buttons stay hidden until their own page is opened.
            Assert.DoesNotContain("_setting_All_Btn", run.Screen());
            Assert.DoesNotContain("_gift_UI_Btn", run.Screen());
            run.Tap("_level_Btn");
            // The level page, once opened, shows its confirm button and is closed again before the
            // icon page.
            Assert.Contains("_level_Confirm_Btn", run.Screen());
            run.Tap("_level_Close_Btn");
            run.Tap("_icon_Btn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIGuildIconList>() != null);
            // Row 1, column 0 of the icon grid is an icon that must be bought.
            run.Tap("_grid/1/0/_main_Btn");
            run.Tap("_buy_Btn");
            // Guild stamina reading 90 is the sign the buy reply was applied.
            HostRun.RunUntil(() => guild.GuildInfor.stamina == 90);
            // The buy popup closes with its question.
            Assert.DoesNotContain("_buy_Main_Text", run.Screen());

            // The rank icons: a row that may be bought offers no use.
            run.Tap("_rank_Btn");
            // The wait holds until row 1 of the rank icons has its _canBuy part, then the row's
            // UIGuildRankIconChip is read.
            HostRun.RunUntil(() => GameObject.Find("UIGuildRankIcon/_scrollview/_wrapcontent/1/_canBuy") != null);
            // activeInHierarchy is false when the button or any parent is inactive, so a row that
            // may be bought shows no use button.
            Assert.False(GameObject.Find("UIGuildRankIcon/_scrollview/_wrapcontent/1").GetComponent<UIGuildRankIconChip>()._use_Btn.gameObject.activeInHierarchy);
        }
    }

    [Fact]
    public void A_declined_request_leaves_the_list_and_the_members_stay()
    {
        using (HostRun run = HostRun.InLobby())
        {
            CreateGuild(run);
            run.Tap("UIGuild/_manager_Btn");
            run.Tap("_join_Btn");
            HostRun.RunUntil(() => run.Screen().Contains("_name \"newcomer3\""));
            // _canel_Btn is the decline button of request row 0.
            run.Tap("_grid/0/_child/_canel_Btn");
            // With no request left, the page shows the UI20625 text in _nopeople_Text.
            HostRun.RunUntil(() => run.Screen().Contains("_nopeople_Text \"" + Localization.Get("UI20625") + "\""));
            Assert.DoesNotContain("newcomer3", run.Screen());
            // The member list still holds two entries, so declining adds nobody.
            Assert.Equal(2, Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count);
        }
    }

    [Fact]
    public void A_gift_line_limit_of_00_is_refused_and_the_old_limit_kept()
    {
        using (HostRun run = HostRun.InLobby())
        {
            CreateGuild(run);
            run.Tap("UIGuild/_manager_Btn");
            run.Tap("_setting_Btn");
            // The path names the gift button under _main_UI, the settings' main page.
            run.Tap("_main_UI/_gift_Btn");
            // "00" is typed as the gift line limit; the tap below must refuse it.
            run.Type("_gift_Input2", "00");
            run.Tap("_gift_UI_Btn");
            string screen = run.Screen();
            // The refusal shows the UI20725 label, the shown limit stays 3, and the gift popup's
            // button is still there, so the popup stays open.
            Assert.Contains("Label \"" + Localization.Get("UI20725") + "\"", screen);
            Assert.Contains("_gift_Text4 \"3\"", screen);
            Assert.Contains("_gift_UI_Btn", screen);
        }
    }

    [Fact]
    public void The_guild_stamina_info_shows_the_days_activity_up_to_its_limit()
    {
        using (HostRun run = HostRun.InLobby())
        {
            CreateGuild(run);
            // Example: 750 activity today against a limit of 600 is shown as 600/600, so the shown
            // value is capped at the limit.
            Singleton<MainPlayer>.Instance.TodayGuildActive = 750;
            run.Tap("UIGuild/_active_Btn");
            Assert.Contains("_text \"600/600\"", run.Screen());
        }
    }

    [Fact]
    public void The_begging_windows_rule_starts_hidden_and_back_hides_it_before_the_window()
    {
        using (HostRun run = HostRun.InLobby())
        {
            CreateGuild(run);
            run.Tap("_begging_chip_Btn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIGuildBegging>() != null);
            // Ten frames pass so the begging window finishes building before its rule part is
            // read.
            HostRun.Frames(10);
            UIGuildBegging begging = Object.FindObjectOfType<UIGuildBegging>();
            Assert.False(begging._rule_UI.activeInHierarchy);
            run.Tap("_rule_Btn");
            Assert.True(begging._rule_UI.activeInHierarchy);
            // BackButton hides the open rule part first; the window itself stays, as the next two
            // checks show.
            run.Tap("BackButton");
            Assert.False(begging._rule_UI.activeInHierarchy);
            Assert.NotNull(Object.FindObjectOfType<UIGuildBegging>());
            run.Tap("_rule_Btn");
            // The rule's own close button hides it as well.
            run.Tap("_close_Btn");
            Assert.False(begging._rule_UI.activeInHierarchy);
        }
    }

    [Fact]
    public void The_leader_hands_the_lead_to_a_member_and_becomes_a_member()
    {
        using (HostRun run = HostRun.InLobby())
        {
            CreateGuild(run);
            GuildManager guild = Singleton<MainPlayer>.Instance.GuildInformation;
            run.Tap("UIGuild/_manager_Btn");
            run.Tap("UIGuildManager/_manager_Btn");
            // Row 1 of the manager grid is member2, to whom the lead is handed.
            run.Tap("_manager_grid/1/_main_Btn");
            run.Tap("_manager_Creater_Btn");
            run.Tap("OKBtn");
            // The manager closes after the hand-over; the wait holds until no UIGuildManager
            // remains.
            HostRun.RunUntil(() => Object.FindObjectOfType<UIGuildManager>() == null);
            // The two state reads check the new ranks: account 2 and the player each read back the
            // asserted value.
            Assert.Equal(0, guild.FindmemberState(2));
            Assert.Equal(2, guild.FindState());
            // The player's own row offers no respect, nor its label.
            HostRun.Frames(2);
            // The player's own row is found among all member rows by matching its _accountid to
            // the player's AccountID.
            UIGuildMember own = System.Array.Find(Object.FindObjectsOfType<UIGuildMember>(), m => m._accountid == Singleton<MainPlayer>.Instance.AccountID);
            // The respect button's label is inactive on the player's own row.
            Assert.False(own.God_Btn_Label.gameObject.activeInHierarchy);
        }
    }

    [Fact]
    public void The_guild_cheer_is_bought_for_gems_then_its_countdown_offers_to_keep_it_going()
    {
        using (HostRun run = HostRun.InLobby())
        {
            CreateGuild(run);
            run.Tap("UIGuild/_manager_Btn");
            // Before any cheer the manager offers no keep-going button.
            Assert.DoesNotContain("_keep_Cheer_Btn", run.Screen());
            run.Tap("_cheer_Btn");
            // The prompt text states the price, 50 gems, and the 10% power rise.
            Assert.Contains("Text \"Cheer the guild for 50 gems? Every member's power rises by 10%.\"", run.Screen());
            run.Tap("OKBtn");
            // The reply, then the countdown's first second.
            HostRun.RunUntil(() => Singleton<MainPlayer>.Instance.Gem == 2450 && Object.FindObjectOfType<WindowDialog>() == null
                && run.Screen().Contains("_cheer_Time_Text \"00:59:"));
            string screen = run.Screen();
            Assert.DoesNotContain("_cheer_Btn", screen);
            // The regex requires the keep button to be followed, after whitespace only, by a
            // countdown reading 00:59:5 plus one digit, so the button shows with the running
            // timer.
            Assert.Matches("_keep_Cheer_Btn \\[button\\]\\s+_cheer_Time_Text \"00:59:5\\d\"", screen);
            // Keeping it going adds its hours to the running cheer; without the gems it offers the gem store.
            run.Tap("_keep_Cheer_Btn");
            run.Tap("OKBtn");
            // Keeping the cheer going adds an hour, so the countdown moves from 00:59 to 01:59.
            HostRun.RunUntil(() => run.Screen().Contains("_cheer_Time_Text \"01:59:5"));
            // 49 is one gem below the 50 price, so the keep prompt is refused with the UI3002
            // text.
            Singleton<MainPlayer>.Instance.Gem = 49;
            run.Tap("_keep_Cheer_Btn");
            run.Tap("OKBtn");
            Assert.Contains("Text \"" + Localization.Get("UI3002") + "\"", run.Screen());
        }
    }

    [Fact]
    public void An_officer_may_not_disband_nor_manage_the_leader()
    {
        using (HostRun run = HostRun.InLobby())
        {
            CreateGuild(run);
            // ChangePower with these arguments alters the ranks held in the guild data;
            // SetMemberList redraws the home so the manager reads the new ranks.
            Singleton<MainPlayer>.Instance.GuildInformation.ChangePower(2, 1, 0);
            Object.FindObjectOfType<UIGuild>().SetMemberList();
            run.Tap("UIGuild/_manager_Btn");
            run.Tap("UIGuildManager/_manager_Btn");
            HostRun.Frames(2);
            UIGuildManager manager = Object.FindObjectOfType<UIGuildManager>();
            // The disband button's collider is off, so it takes no taps.
            Assert.False(manager._danger_Btn.collider.enabled);
            Assert.Contains("_name \"member2\"", run.Screen());
            // Every manager row's main button is disabled, so no member, leader included, can be
            // managed from here.
            foreach (UIGuildMangerList row in manager.GetComponentsInChildren<UIGuildMangerList>())
            {
                Assert.False(row._main_Btn.isEnabled);
            }
            // The dungeons' sort shows each member's dungeons.
            run.Tap("_manager_Sort_Battle_Btn");
            Assert.Contains("_yesterday_Active \"Dungeons yesterday: 1\"", run.Screen());
        }
    }

    [Fact]
    public void A_shard_is_begged_for_the_servers_price_in_gems_and_the_market_lists_it()
    {
        using (HostRun run = HostRun.InLobby())
        {
            CreateGuild(run);
            MainPlayer player = Singleton<MainPlayer>.Instance;
            run.Tap("_battle_market_Btn");
            // The market opens as a UIGuildBegging window, and its rows are UIGuildBeggingList
            // objects.
            HostRun.RunUntil(() => Object.FindObjectOfType<UIGuildBattleMarket>() != null);
            Assert.Contains("_item_Text \"Archer Card\"", run.Screen());
            // Each row shows how long ago it begged: whole minutes below two hours, else whole hours.
            UIGuildBeggingList[] rows = Object.FindObjectsOfType<UIGuildBeggingList>();
            // Every row's time text must be digits, then m or h, then " ago".
            Assert.All(rows, row => Assert.Matches(@"^\d+[mh] ago$", row._time_Text.text));
            // A row is redrawn with a beg time 90 minutes ago: under two hours, so it reads in
            // minutes.
            rows[0].SettingUI(20201, 2, null, System.DateTime.UtcNow.AddMinutes(-90), 0, index => { });
            Assert.Equal("90m ago", rows[0]._time_Text.text);
            // 27 hours is over two hours, so the same row reads in whole hours.
            rows[0].SettingUI(20201, 2, null, System.DateTime.UtcNow.AddHours(-27), 0, index => { });
            Assert.Equal("27h ago", rows[0]._time_Text.text);
            // This tap closes the market list and goes to the card choice.
            run.Tap("UIGuildBattleMarket/_main_Btn");
            HostRun.Frames(2);

            uint gem = player.Gem;
            run.Tap("_wrapcontent/0/0/_main_Btn");
            // The prompt names the card and its price; the server gives the price, so the gem
            // check uses the same 20.
            HostRun.RunUntil(() => run.Screen().Contains("Text \"Give Knight Card for 20 gems?\""));
            run.Tap("OKBtn");
            HostRun.RunUntil(() => player.Gem == gem - 20);
            // After paying, the begging window closes itself; the wait holds until it is gone.
            HostRun.RunUntil(() => Object.FindObjectOfType<UIGuildBegging>() == null);
            Assert.Contains("_item_Text \"Mage Card\"", run.Screen());
            // Each row then shows its own request's time (guild/setchip: member2's Mage Card begged at 2026-12-14
            // 22:55 UTC, the player's Knight Card at 2026-12-15 01:00), not the time of the row shown there before.
            rows = Object.FindObjectsOfType<UIGuildBeggingList>();
            // The market now holds two requests, member2's and the player's.
            Assert.Equal(2, rows.Length);
            foreach (UIGuildBeggingList row in rows)
            {
                // Each row's expected Unix time is picked by its item name, converted through
                // GUtTime and formatted with the same two-hour rule, so a row keeping an earlier
                // row's time fails.
                long begTime = row._item_Text.text == "Mage Card" ? 1797288900 : 1797296400;
                System.TimeSpan ago = System.DateTime.UtcNow - GLib.GUtTime.UnixTimeToDateTime(begTime);
                Assert.Equal(ago.TotalHours >= 2 ? (int)ago.TotalHours + "h ago" : (int)ago.TotalMinutes + "m ago", row._time_Text.text);
            }
        }
    }

    [Fact]
    public void Guild_chat_shows_the_lines_with_banned_words_masked_refuses_an_empty_one_and_sends()
    {
        using (HostRun run = HostRun.InLobby())
        {
            CreateGuild(run);
            TalkManager talk = Singleton<MainPlayer>.Instance.TalkInformation;
            run.Tap("TalkButton");
            // The chat opens on a line whose text the wait looks for, then the guild tab is
            // chosen.
            HostRun.RunUntil(() => run.Screen().Contains("_text \"Count me in\""));
            run.Tap("guildBtn");
            // The guild line's banned word shows masked with asterisks.
            HostRun.RunUntil(() => run.Screen().Contains("_text \"no ******* here\""));
            // A chat line shows none of a part request's parts.
            Assert.DoesNotMatch("_chipname|_chiptime|_tip_Btn|_beg_Btn", run.Screen());
            Assert.True(talk.isNowGuildTalk);
            // Opening the guild chat leaves no unread hint.
            Assert.False(talk.GuildTalkHint);

            // Sending with an empty input is refused with the same UI20648 label the guild create
            // uses for an empty name.
            run.Tap("_Guild_Talk_Btn");
            Assert.Contains("Label \"" + Localization.Get("UI20648") + "\"", run.Screen());
            // Begging for a card from the chat: its price taken, the window closed and the request in the chat.
            uint gem = Singleton<MainPlayer>.Instance.Gem;
            run.Tap("_request_Btn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIGuildBegging>() != null);
            HostRun.Frames(2);
            run.Tap("_wrapcontent/0/0/_main_Btn");
            run.Tap("OKBtn");
            // The wait ends once any gems are taken, whatever the price.
            HostRun.RunUntil(() => Singleton<MainPlayer>.Instance.Gem < gem);
            // Thirty frames pass so the begging window can close and the chat redraw before the
            // checks.
            HostRun.Frames(30);
            Assert.Null(Object.FindObjectOfType<UIGuildBegging>());
            // TempTalkList holds a GiveChip line from the player's own account, the card request
            // just made.
            Assert.Contains(talk.TempTalkList, line => line.Type == TalkType.GiveChip && line.AccountID == Singleton<MainPlayer>.Instance.AccountID);
            // A part request's line shows its own time alone: a talk line's text and time stand in its talk part.
            string screen = run.Screen();
            Assert.Contains("_chipname", screen);
            // The \b keeps "_chiptime " from matching "\b_time ", since the p before the
            // underscore leaves no word boundary; each talk part then has exactly one text and one
            // time.
            Assert.Equal(Regex.Matches(screen, "_talk_UI").Count, Regex.Matches(screen, @"\b_text ").Count);
            Assert.Equal(Regex.Matches(screen, "_talk_UI").Count, Regex.Matches(screen, @"\b_time ").Count);
            // The requests come first, at their own beg times (guild/setchip's Unix times, as the market reads them):
            // member2's Mage Card at 2026-12-14 22:55 UTC, the first cell, showing its age.
            Assert.Equal(1797288900, GLib.GUtTime.DataTimeToUnixTime(talk.TempTalkList[0].TalkTime));
            Assert.Equal(1797296400, GLib.GUtTime.DataTimeToUnixTime(talk.TempTalkList[1].TalkTime));
            System.TimeSpan ago = System.DateTime.Now - talk.TempTalkList[0].TalkTime;
            // The chip age reads whole days when at least a day old, else whole hours: 30 hours
            // gives "1d ago", 5 hours gives "5h ago".
            Assert.Contains("_chiptime \"" + (ago.Days >= 1 ? ago.Days + "d" : ago.Hours + "h") + " ago\"", screen);

            // 330 frames pass before the next send.
            HostRun.Frames(330);
            run.Type("_guildinput", "Hi all");
            run.Tap("_Guild_Talk_Btn");
            // The guild chat list grows to three lines once the sent line is taken.
            HostRun.RunUntil(() => talk.GuildTalkList.Count == 3);
            // The line sent is the newest, last in the chat, below the three cells shown.
            Assert.Equal("Hi all", talk.TempTalkList[talk.TempTalkList.Count - 1].TalkText);
        }
    }

    [Fact]
    public void A_guild_line_of_another_member_after_the_last_reading_is_a_hint()
    {
        using (HostRun run = HostRun.InLobby())
        {
            CreateGuild(run);
            TalkManager talk = Singleton<MainPlayer>.Instance.TalkInformation;
            bool done = false;
            // The stored read time is set to "0", so any guild line from another member counts as
            // unread.
            PlayerPrefs.SetString("IDReadTalkTime" + Singleton<Main>.Instance.PlayerUniqueLabel, "0");
            // CheckTalkHint is given a callback that sets done; the wait holds until it has run.
            talk.CheckTalkHint(() => done = true);
            HostRun.RunUntil(() => done);
            Assert.True(talk.GuildTalkHint);

            // SetGuildRecord marks the guild chat as read, so the same check now finds no hint.
            talk.SetGuildRecord();
            done = false;
            talk.CheckTalkHint(() => done = true);
            HostRun.RunUntil(() => done);
            Assert.False(talk.GuildTalkHint);
        }
    }

    [Fact]
    public void A_guild_dungeon_is_bought_with_guild_stamina_and_opened()
    {
        using (HostRun run = HostRun.InLobby())
        {
            CreateGuild(run);
            GuildManager guild = Singleton<MainPlayer>.Instance.GuildInformation;
            run.Tap("_teamfight_Btn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIGuildnewInstance>() != null);
            HostRun.Frames(2);
            // The first dungeon's title reads "1-1 The Road".
            Assert.Contains("_top_Title \"1-1 The Road\"", run.Screen());

            // Nine is below the 10 an opening costs, so the open is refused with the "Not Have
            // Enough Guild Stamina" label.
            guild.GuildInfor.stamina = 9;
            run.Tap("_open_Btn");
            Assert.Contains("Label \"" + Localization.Get("Not Have Enough Guild Stamina") + "\"", run.Screen());

            // From 100 the opening takes 10, leaving the 90 the wait checks for.
            guild.GuildInfor.stamina = 100;
            run.Tap("_open_Btn");
            HostRun.RunUntil(() => guild.GuildInfor.stamina == 90);
            HostRun.Frames(2);
            // The opened dungeon shows its one button with its label.
            string list = run.Screen();
            Assert.Contains("_goTo_Button_Text \"" + Localization.Get("UI20735") + "\"", list);
            // One regex with alternation checks that none of the other buttons' labels, nor the
            // bottom title, show on the opened dungeon.
            Assert.DoesNotMatch("_open_Btn_Text|_choice_Button_Text|_limit_Btn_Text|_bottom_Title1", list);
            run.Tap("_goTo_Btn");
            // The dungeon details open with grade 0 of 100.
            HostRun.RunUntil(() => run.Screen().Contains("_grade_Rate \"0/100\""));
            // The level's drops (LevelDrop's GoldChestID), each id with its quality.
            Assert.Equal(new[] { "40000104", "40000105" }, StageTests.Items("UIGuildInstanceInfor"));
            run.Tap("_ready_Btn");
            // Ready opens the team screen (UITeam).
            HostRun.RunUntil(() => Object.FindObjectOfType<UITeam>() != null);
        }
    }

    [Fact]
    public void A_guild_dungeons_tries_a_day_are_its_levels_three_and_none_left_refuses_the_fight()
    {
        // A copy of the stand-in whose player has fought the first dungeon three times today.
        string folder = HostRun.ServerCopy();
        // The rewritten reply lists no open dungeons and a count of 3 for the level, which uses up
        // its three tries a day.
        File.WriteAllText(Path.Combine(folder, "replies", "game", "guild", "getguildinstancelist.json"),
            "[{\"State\": \"OK\"}, [], [{\"LevelID\": 500101, \"Count\": 3}]]");
        try
        {
            using (HostRun run = HostRun.InLobby(serverFolder: folder))
            {
                OpenGuildDungeon(run);
                HostRun.Frames(2);
                // The uses left read 0 of 3, prefixed with the red color tag.
                Assert.Contains("_useCount \"[FF0000]0/3\"", run.Screen());
                run.Tap("_ready_Btn");
                // With no tries left, ready is refused with the UI20777 label and no team screen
                // opens.
                Assert.Contains("Label \"" + Localization.Get("UI20777") + "\"", run.Screen());
                Assert.Null(Object.FindObjectOfType<UITeam>());
            }
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void The_dungeons_gift_log_tells_how_each_gift_was_given()
    {
        using (HostRun run = HostRun.InLobby())
        {
            CreateGuild(run);
            run.Tap("_teamfight_Btn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIGuildnewInstance>() != null);
            run.Tap("_assignLog_Btn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIGuildItemLog>() != null);
            string log = run.Screen();
            // One log line uses the UI20744 type text, another names member2 as the giver.
            Assert.Contains("_type_Text \"" + Localization.Get("UI20744") + "\"", log);
            Assert.Contains("_type_Text \"Given by member2\"", log);
            // The assignment's Unix time in the local time, as month/day hour:minute.
            Assert.Contains("_date_Text \"" + System.DateTimeOffset.FromUnixTimeSeconds(1797238800).LocalDateTime.ToString("MM'/'dd HH:mm") + "\"", log);
        }
    }

    [Fact]
    public void A_dungeons_ranking_lists_the_members_by_their_best_score()
    {
        using (HostRun run = HostRun.InLobby())
        {
            OpenGuildDungeon(run);
            run.Tap("_rank_Btn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIGuildInstanceRank>() != null);
            Assert.Contains("_name \"member2\"", run.Screen());
            // Row 0 carries the _first mark, row 1 the player's own _my_UI, and the empty-list
            // part is absent.
            Assert.NotNull(GameObject.Find("UIGuildInstanceRank/_scrollview/_wrapcontent/0/_first"));
            Assert.NotNull(GameObject.Find("UIGuildInstanceRank/_scrollview/_wrapcontent/1/_my_UI"));
            Assert.Null(GameObject.Find("UIGuildInstanceRank/_no_People"));
        }
    }

    [Fact]
    public void The_guild_battle_list_shows_its_dungeons_state_and_redraws_a_bought_one()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // UIBattleGuild as its window holds it, under a panel, given no open dungeon.
            GameObject window = new GameObject("UIBattleGuild");
            window.SetActive(false);
            window.AddComponent<UIPanel>();
            UIBattleGuild list = window.AddComponent<UIBattleGuild>();
            // The grid is assigned before activation, so UIBattleGuild finds it when it starts.
            list.grid = NGUITools.AddChild(window).AddComponent<UIGrid>();
            window.SetActive(true);
            HostRun.Frames(2);
            // With no open dungeon the open button's label is the UI20742 text.
            Assert.Contains("_open_Btn_Text \"" + Localization.Get("UI20742") + "\"", run.Screen());
            Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.stamina = 100;
            run.Tap("_open_Btn");
            // Stamina reading 90 after starting at 100 means the open reply was applied.
            HostRun.RunUntil(() => Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.stamina == 90);
            string screen = run.Screen();
            // After opening, the row is redrawn with grade 0 of 100 and a go-to button in place of
            // the open button.
            Assert.Contains("_scrollbar_Text \"0/100\"", screen);
            Assert.Contains("_goTo_Btn [button]", screen);
            Assert.DoesNotContain("_open_Btn", screen);
        }
    }

    [Fact]
    public void A_cleared_dungeon_is_opened_again_for_guild_stamina()
    {
        // A copy of the stand-in whose guild has cleared its first dungeon (its points at BrokenNeedGrade).
        string folder = HostRun.ServerCopy();
        // The rewritten reply lists the first dungeon with 100 points and no tries used; per the
        // comment above, 100 counts as cleared.
        File.WriteAllText(Path.Combine(folder, "replies", "game", "guild", "getguildinstancelist.json"),
            "[{\"State\": \"OK\"}, [{\"InstanceID\": 500101, \"StartTime\": 1797152400, \"InstancePoint\": 100, \"FirstEndTime\": 1797238800}], [{\"LevelID\": 500101, \"Count\": 0}]]");
        try
        {
            using (HostRun run = HostRun.InLobby(serverFolder: folder))
            {
                CreateGuild(run);
                run.Tap("_teamfight_Btn");
                HostRun.RunUntil(() => Object.FindObjectOfType<UIGuildnewInstance>() != null);
                HostRun.Frames(2);
                // A cleared dungeon shows the UI20738 text in its scrollbar.
                Assert.Contains("_scrollbar_Text \"" + Localization.Get("UI20738") + "\"", run.Screen());
                run.Tap("_choice_Btn");
                // The choice button reopens it for 10 guild stamina, 100 down to 90.
                HostRun.RunUntil(() => Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.stamina == 90);
                HostRun.Frames(2);
                string list = run.Screen();
                // The reopened dungeon shows grade 0 of 100 and a go-to button; the choice button
                // is gone.
                Assert.Contains("_scrollbar_Text \"0/100\"", list);
                Assert.Contains("_goTo_Btn [button]", list);
                Assert.DoesNotContain("_choice_Btn", list);
            }
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void The_leader_assigns_a_dungeon_gift_to_the_queued_member_once_a_day()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // Zero assigns today lets the first assign go through.
            Singleton<MainPlayer>.Instance.guildgiftassgin = 0;
            CreateGuild(run);
            run.Tap("UIGuild/_manager_Btn");
            run.Tap("_gift_Btn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIGuildGiftAssign>() != null);
            // The one drop shows the ITEM400001 name in the gold color tag.
            Assert.Contains("_item_Name \"[FFCC22]" + Localization.Get("ITEM400001") + "[-]\"", run.Screen());
            // One row for the one drop, no blank row under it.
            Assert.Single(Object.FindObjectsOfType<UIGuildGiftAssignItemChip>());
            run.Tap("_grid/0/_assign_Btn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIGuildGiftAssignList>() != null);
            string list = run.Screen();
            // IndexOf compares positions in the screen text: member2 must come before the UI20813
            // title and player1 after it.
            Assert.True(list.IndexOf("_name \"member2\"") < list.IndexOf("_title \"" + Localization.Get("UI20813") + "\""));
            Assert.True(list.IndexOf("_name \"player1\"") > list.IndexOf("_title \"" + Localization.Get("UI20813") + "\""));
            // One line a member: the list's slot and line templates stay hidden.
            Assert.Equal(2, Object.FindObjectsOfType<UIGuildGiftAssignListItem>().Length);

            // The main button on the first line entry assigns the gift to that member.
            run.Tap("_line_Father/_line_Perfab/_main_Btn");
            run.Tap("OKBtn");
            HostRun.RunUntil(() => run.Screen().Contains("Label \"" + Localization.Get("UI20756") + "\""));
            Assert.Null(Object.FindObjectOfType<UIGuildGiftAssign>());
            // After the assign, the assign window is gone and the day's count reads 1, so the next
            // tap shows the UI20815 refusal.
            Assert.Equal(1, Singleton<MainPlayer>.Instance.guildgiftassgin);
            run.Tap("_gift_Btn");
            Assert.Contains("Label \"" + Localization.Get("UI20815") + "\"", run.Screen());
            // The count is set back to 0 after the checks.
            Singleton<MainPlayer>.Instance.guildgiftassgin = 0;
        }
    }

    [Fact]
    public void A_member_queues_for_a_dungeon_gift_within_the_guilds_count_and_cancels()
    {
        using (HostRun run = HostRun.InLobby())
        {
            OpenGuildDungeon(run);
            run.Tap("_gift_Btn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIGuildGiftRequest>() != null);
            string gifts = run.Screen();
            // The gift reads the ITEM400001 name in the gold color tag.
            Assert.Contains("_item_Name \"[FFCC22]" + Localization.Get("ITEM400001") + "[-]\"", gifts);
            // The reply's Count: how many of the item are left.
            Assert.Contains("_item_Count_Zero \"0 left\"", gifts);
            // A row not in the line shows its request's button alone, with its label.
            Assert.DoesNotMatch("_detail_Button_Text|_haveRequest_Button_Text", gifts);

            // A gift count of 3 is refused with the UI20808 label; 0 below lets the request
            // through.
            Singleton<MainPlayer>.Instance.guildgiftcount = 3;
            run.Tap("_wrapcontent/0/_notRequest_Btn");
            Assert.Contains("Label \"" + Localization.Get("UI20808") + "\"", run.Screen());

            Singleton<MainPlayer>.Instance.guildgiftcount = 0;
            run.Tap("_wrapcontent/0/_notRequest_Btn");
            run.Tap("OKBtn");
            // guildgiftitem reading the item id shows the request was applied; the player is then
            // second in line.
            HostRun.RunUntil(() => Singleton<MainPlayer>.Instance.guildgiftitem == "40000104");
            Assert.Contains("_myrank \"Place 2 in line\"", run.Screen());
            // The wait for the dialog to close comes before the cancel tap.
            HostRun.RunUntil(() => Object.FindObjectOfType<WindowDialog>() == null);
            run.Tap("_wrapcontent/0/_haveRequest_Btn");
            run.Tap("OKBtn");
            // Cancelling sets guildgiftitem to "0" and the row shows its request button again.
            HostRun.RunUntil(() => Singleton<MainPlayer>.Instance.guildgiftitem == "0");
            Assert.Contains("_notRequest_Btn [button]", run.Screen());
        }
    }

    [Fact]
    public void A_queued_member_sees_the_line_cuts_in_for_gems_and_moves_to_another_gift()
    {
        using (HostRun run = HostRun.InLobby())
        {
            OpenGuildDungeon(run);
            run.Tap("_gift_Btn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIGuildGiftRequest>() != null);
            // A gift count of 0 lets the player queue before the line is viewed.
            Singleton<MainPlayer>.Instance.guildgiftcount = 0;
            run.Tap("_wrapcontent/0/_notRequest_Btn");
            run.Tap("OKBtn");
            HostRun.RunUntil(() => Singleton<MainPlayer>.Instance.guildgiftitem == "40000104");
            HostRun.RunUntil(() => Object.FindObjectOfType<WindowDialog>() == null);

            // The detail lists the line (member2 first, the player second); cutting in costs 10 gems a place.
            run.Tap("_wrapcontent/0/_detail_Btn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIGuildGiftDetail>() != null);
            // Row 1 of the detail list carries the _second mark, the player's place.
            Assert.NotNull(GameObject.Find("UIGuildGiftDetail/_scrollview/_wrapcontent/1/_second"));
            Assert.Contains("_count \"0 left\"", run.Screen());
            run.Tap("_cutline_Btn");
            run.Tap("OKBtn");
            // The wait holds until the gem total reads 2990 after cutting in.
            HostRun.RunUntil(() => Singleton<MainPlayer>.Instance.Gem == 2990);
            // OnUndo is called on the detail window directly; the wait then holds until no dialog
            // and no detail window remain.
            Object.FindObjectOfType<UIGuildGiftDetail>().OnUndo();
            HostRun.RunUntil(() => Object.FindObjectOfType<WindowDialog>() == null && Object.FindObjectOfType<UIGuildGiftDetail>() == null);

            // Asking for the other gift while in a line offers to move there (guild/cancelandapply).
            run.Tap("_wrapcontent/1/_notRequest_Btn");
            run.Tap("OKBtn");
            // After the move, row 1 shows the queued button and row 0 is back to its request
            // button.
            HostRun.RunUntil(() => GameObject.Find("UIGuildGiftRequest/_scrollview/_wrapcontent/1/_haveRequest_Btn") != null);
            Assert.NotNull(GameObject.Find("UIGuildGiftRequest/_scrollview/_wrapcontent/0/_notRequest_Btn"));
        }
    }

    [Fact]
    public void A_member_recalls_a_mercenary_sent_long_ago_sends_another_and_cannot_recall_it_at_once()
    {
        using (HostRun run = HostRun.InLobby())
        {
            CreateGuild(run);
            MercenaryManager mercenaries = Singleton<MainPlayer>.Instance.Mercenarys;
            run.Tap("_hire_Btn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIGuildMercenary>() != null);
            run.Tap("_guildMerceny_Btn");
            // The guild's mercenary list shows member2's mercenary.
            Assert.Contains("_playername \"member2\"", run.Screen());
            // The about text stands on its own page alone.
            Assert.DoesNotContain("_merceny_Explain", run.Screen());
            run.Tap("_explainMerceny_Btn");
            Assert.Contains("_merceny_Explain \"" + Localization.Get("UI20707") + "\"", run.Screen());

            // Slot 1 was sent a day ago (guild/loadmercenary): recalled for the server's money.
            uint coin = Singleton<MainPlayer>.Instance.Coin;
            run.Tap("_myMerceny_Btn");
            run.Tap("_comeBack_Btn");
            // Recalling removes slot 1 from MercenaryList and pays 500 coin.
            HostRun.RunUntil(() => !mercenaries.MercenaryList.ContainsKey(1));
            Assert.Equal(coin + 500, Singleton<MainPlayer>.Instance.Coin);
            // A reward dialog follows the recall; it is closed before the send.
            HostRun.RunUntil(() => Object.FindObjectOfType<ItemRewardDialog>() != null);
            run.Tap("OKBtn");
            HostRun.RunUntil(() => Object.FindObjectOfType<ItemRewardDialog>() == null);
            // The recalled slot offers a send without its hero.
            Assert.DoesNotContain("_hero_father", run.Screen());

            run.Tap("_disPatch_Btn");
            HostRun.RunUntil(() => Object.FindObjectOfType<UIGuildMercenaryList>() != null);
            // None of the heroes is sent now.
            Assert.DoesNotContain("_use_Text", run.Screen());
            run.Tap("_grid/0/0/_icon_Father/HeroIcon/m_Button");
            // Choosing the first hero asks with the UI20790 text; confirming puts hero 10101 in
            // slot 0.
            Assert.Contains("Text \"" + Localization.Get("UI20790") + "\"", run.Screen());
            run.Tap("OKBtn");
            HostRun.RunUntil(() => mercenaries.MercenaryList.ContainsKey(0));
            Assert.Equal(10101, mercenaries.MercenaryList[0].m_iHeroID);
            HostRun.RunUntil(() => Object.FindObjectOfType<UIGuildMercenaryList>() == null);

            run.Tap("_comeBack_Btn");
            // Recalling the just-sent mercenary is refused with the UI20718 label and slot 0 stays
            // filled.
            Assert.Contains("Label \"" + Localization.Get("UI20718") + "\"", run.Screen());
            Assert.True(mercenaries.MercenaryList.ContainsKey(0));
        }
    }

    [Fact]
    public void A_member_leaves_from_the_player_card_and_the_guild_entry_lists_guilds_again()
    {
        using (HostRun run = HostRun.InLobby())
        {
            CreateGuild(run);
            run.Tap("BackButton");
            // Thirty frames pass after BackButton so the lobby is back before the player card is
            // opened.
            HostRun.Frames(30);
            run.Tap("PlayerInfoButton");
            run.Tap("LeaveGuideBtn");
            run.Tap("OKBtn");
            // Leaving sets the current guild id to 0 while OldGuildID keeps 1001.
            HostRun.RunUntil(() => Singleton<MainPlayer>.Instance.NowGuildID() == 0);
            Assert.Equal(1001, Singleton<MainPlayer>.Instance.OldGuildID);
            // The lobby's guild button then reads the UI20615 text.
            Assert.Contains("GuildBtnLabel \"" + Localization.Get("UI20615") + "\"", run.Screen());
        }
    }
}
