/*
 * Drives the lobby's shop screens through HostRun: each test taps a menu entry, waits with
 * RunUntil or a fixed number of Frames for a window or a reply, and checks the player's
 * currencies, item counts and the text dump from run.Screen(). Tests needing a different server
 * answer copy the server folder with ServerCopy, overwrite one reply file and delete the copy in
 * finally. The Engine collection keeps these tests from running in parallel with other tests in
 * that collection, which share the engine and its singletons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The shops, store, gifts, top-up and gacha as the lobby's menu opens them, against the stand-in.
[Collection("Engine")]
public class ShopTests
{
    /// <summary>
    /// Treats the dump's second line as space-separated names of the open windows, padded with
    /// spaces so a name matches only whole: "UIShop" does not match inside "UIShopOnBuy".
    /// </summary>
    private static bool IsOpen(HostRun run, string window)
    {
        return (" " + run.Screen().Split('\n')[1] + " ").Contains(" " + window + " ");
    }

    [Fact]
    public void A_currency_shop_sells_a_tile_for_its_price_and_refuses_one_beyond_the_players_coins()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            // The balances are read before the shop opens, so the checks below compare against
            // them: 10 coins spent and one more of item 50001.
            uint coin = player.Coin;
            int potions = player.GetItemAmountByID("50001");
            run.Tap("MenuPanel/Shop_Normal");
            HostRun.RunUntil(() => GameObject.Find("m_Grid/ShopGridCtrl/UIBlock_Shop") != null);
            // The shop's talk is its settings row's ShopTalk, in words.
            Assert.NotEqual("SHOPTALK1", Localization.Get("SHOPTALK1"));
            Assert.Equal(Localization.Get("SHOPTALK1"), UnityEngine.Object.FindObjectOfType<UIShop>().NPC_Talk.text);
            run.Tap("m_Grid/ShopGridCtrl/UIBlock_Shop");
            run.Tap("Btn_Buy");
            // The buy window closing marks the purchase as handled, after which coins and potions
            // are compared.
            HostRun.RunUntil(() => !IsOpen(run, "UIShopOnBuy"));
            Assert.Equal(coin - 10, player.Coin);
            Assert.Equal(potions + 1, player.GetItemAmountByID("50001"));
            // OnUndo closes the shop so that the PVP shop can be opened from the menu next.
            UnityEngine.Object.FindObjectOfType<UIShop>().OnUndo();
            HostRun.RunUntil(() => !IsOpen(run, "UIShop"));

            uint arena = player.ArenaCoin;
            run.Tap("MenuPanel/Shop_PVP");
            HostRun.RunUntil(() => GameObject.Find("self/UIBlock_Shop") != null);
            run.Tap("self/UIBlock_Shop");
            run.Tap("Btn_Buy");
            // A fixed five frames instead of RunUntil: the refusal dialog with UI3004's text must
            // be up by then.
            HostRun.Frames(5);
            Assert.True(IsOpen(run, "WindowDialog"));
            Assert.Contains(Localization.Get("UI3004"), run.Screen());
            // Arena coins stay at the value read before the tap, so the refused purchase spent
            // nothing.
            Assert.Equal(arena, player.ArenaCoin);
        }
    }

    [Fact]
    public void Each_shop_takes_its_own_currency_refreshes_at_its_marks_in_order_and_VIP_levels_follow_the_charge()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // Shop ids 4 and 7 are priced in PVP coins and gacha coins.
            Assert.Equal(CurrencyType.PVPCoin, new Shop(4).CoinType);
            Assert.Equal(CurrencyType.GachaCoin, new Shop(7).CoinType);

            List<int> marks = new Shop(4).refresh_time;
            Assert.Equal(new List<int> { 9 * 60, 21 * 60 }, marks);
            // Refresh marks are minutes of the day, 540 and 1260. At noon (720) the next mark is
            // 1260; at 22:00 (1320) both have passed, so it wraps to 540; an empty list gives -1.
            Assert.Equal(21 * 60, UIShop.NextRefreshTime(marks, new DateTime(2026, 1, 1, 12, 0, 0)));
            Assert.Equal(9 * 60, UIShop.NextRefreshTime(marks, new DateTime(2026, 1, 1, 22, 0, 0)));
            Assert.Equal(-1, UIShop.NextRefreshTime(new List<int>(), DateTime.Now));

            // Charge thresholds: 99 stays below VIP 1's 100, 999 reaches only VIP 2, and 150000
            // gives 15.
            Assert.Equal(0, UIStore.VIPLevelByCharge(99));
            Assert.Equal(1, UIStore.VIPLevelByCharge(100));
            Assert.Equal(2, UIStore.VIPLevelByCharge(999));
            Assert.Equal(15, UIStore.VIPLevelByCharge(150000));
        }
    }

    [Fact]
    public void The_black_market_spins_a_free_prize_then_a_paid_one_for_the_next_cost()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            int potions = player.GetItemAmountByID("50001");
            uint black = player.BlackCoin;
            run.Tap("MenuPanel/Shop_Black");
            HostRun.RunUntil(() => GameObject.Find("m_ItemBroad/UIShopLowPowerItem") != null);
            // The first spin is free: it adds two of item 50001 and leaves black coins unchanged.
            run.Tap("m_btnStart");
            HostRun.RunUntil(() => IsOpen(run, "ItemRewardDialog"));
            Assert.Equal(potions + 2, player.GetItemAmountByID("50001"));
            Assert.Equal(black, player.BlackCoin);

            run.Tap("OKBtn");
            HostRun.RunUntil(() => !IsOpen(run, "ItemRewardDialog"));
            // The second spin costs 20 black coins, taken from the count read before the first
            // spin.
            run.Tap("m_btnStart");
            HostRun.RunUntil(() => IsOpen(run, "ItemRewardDialog"));
            Assert.Equal(black - 20, player.BlackCoin);

            // VIP 1 buys black coins once a day (vip's CoinRecoveryTime9), at buy_money's row.
            run.Tap("OKBtn");
            HostRun.RunUntil(() => !IsOpen(run, "ItemRewardDialog"));
            run.Tap("Btn_BuyMoney");
            HostRun.RunUntil(() => IsOpen(run, "WindowDialog"));
            // The black coins' name (item 9) turns into their icon: the text splits around it.
            Assert.Contains("Text \" for \"", run.Screen());
            uint gem = player.Gem;
            run.Tap("WindowDialog/OKBtn");
            // Confirming exchanges 20 gems for 80 black coins; the wait ends once the coins have
            // arrived.
            HostRun.RunUntil(() => player.BlackCoin == black + 80);
            Assert.Equal(gem - 20, player.Gem);

            // The spins reached BlackShopReward's Require: Btn_Reward gives its item. The first refresh is free, its
            // dialog showing the shop's own coin.
            potions = player.GetItemAmountByID("50001");
            // Tapping Btn_Reward adds one of item 50001 to the count taken just before.
            run.Tap("Btn_Reward");
            HostRun.RunUntil(() => IsOpen(run, "ItemRewardDialog"));
            Assert.Equal(potions + 1, player.GetItemAmountByID("50001"));
            run.Tap("ItemRewardDialog/OKBtn");
            HostRun.RunUntil(() => !IsOpen(run, "ItemRewardDialog"));
            HostRun.Frames(30);
            // The refresh confirmation must show CoinIcon1, and confirming it leaves gems at their
            // value after the exchange.
            run.Tap("Btn_Refrash");
            HostRun.RunUntil(() => IsOpen(run, "WindowDialog"));
            Assert.NotNull(GameObject.Find("WindowDialog/CoinIcon1"));
            run.Tap("WindowDialog/OKBtn");
            HostRun.RunUntil(() => !IsOpen(run, "WindowDialog"));
            // Gems are still 20 below the start, so the free refresh charged nothing more.
            Assert.Equal(gem - 20, player.Gem);
        }
    }

    [Fact]
    public void A_black_market_prize_that_the_server_refuses_spins_nothing_and_gives_the_buttons_back()
    {
        // Edits go to a private copy of the server folder, so other tests keep the original
        // replies, and finally deletes the copy even when an assertion fails.
        string folder = HostRun.ServerCopy();
        // Every prize check now answers bResult false.
        File.WriteAllText(Path.Combine(folder, "replies", "game", "blackshop", "checkitem.json"), "{\"bResult\": false}");
        try
        {
            using (HostRun run = HostRun.InLobby(serverFolder: folder))
            {
                int potions = Singleton<MainPlayer>.Instance.GetItemAmountByID("50001");
                run.Tap("MenuPanel/Shop_Black");
                HostRun.RunUntil(() => GameObject.Find("m_ItemBroad/UIShopLowPowerItem") != null);
                UIShopLowPower shop = UnityEngine.Object.FindObjectOfType<UIShopLowPower>();
                run.Tap("m_btnStart");
                // The start button becoming enabled again marks the refused spin as handled; no
                // reward dialog follows and the potion count is unchanged.
                HostRun.RunUntil(() => shop.m_btnStart.isEnabled);
                Assert.False(IsOpen(run, "ItemRewardDialog"));
                Assert.Equal(potions, Singleton<MainPlayer>.Instance.GetItemAmountByID("50001"));
            }
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void A_shop_refresh_asks_its_gems_beside_the_gem_icon_and_OK_takes_them()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            uint gem = player.Gem;
            run.Tap("MenuPanel/Shop_Normal");
            HostRun.RunUntil(() => GameObject.Find("m_Grid/ShopGridCtrl/UIBlock_Shop") != null);
            run.Tap("Btn_Refresh");
            HostRun.RunUntil(() => IsOpen(run, "WindowDialog"));
            // Only the gem icon may be active: icons are named CoinIcon plus an index, the gem's
            // being RssType.GEM minus one.
            Assert.Equal(new[] { "CoinIcon" + ((int)RssType.GEM - 1) },
                UnityEngine.Object.FindObjectOfType<WindowDialog>().CoinIcon.Where(icon => icon.gameObject.activeSelf).Select(icon => icon.name));
            run.Tap("WindowDialog/OKBtn");
            // OK takes 10 gems for the first refresh; the wait ends when they are gone.
            HostRun.RunUntil(() => player.Gem == gem - 10);
            // The refresh's goods (blackshop/RefreshBlackShop with doupdate 1), and its count prices the next one.
            HostRun.RunUntil(() => run.Screen().Contains("Iron Gear 1"));
            run.Tap("Btn_Refresh");
            HostRun.RunUntil(() => IsOpen(run, "WindowDialog"));
            // With one refresh done, the next one is quoted at 20 gems through UI60031's %amount.
            Assert.Contains(Localization.Get("UI60031").Replace("%amount", "20"), run.Screen());
        }
    }

    [Fact]
    public void The_gacha_skip_answers_on_its_overlay_during_the_reveal_and_the_draws_left_to_a_hero_fall()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Gacha");
            HostRun.RunUntil(() => IsOpen(run, "UIGacha"));
            run.Tap("gem_CheckDown_Btn");
            // Money_OneDraw's first step: a hero within 10 single gem draws, then 9.
            Assert.Contains(Localization.Get("UI90034").Replace("%count", "10"), run.Screen());
            run.Tap("_newone_Btn");
            HostRun.RunUntil(() => GameObject.Find("_break_Black/_break_Btn") != null);
            // The skip on the black overlay jumps to the hero window, after which no _break_Btn
            // remains.
            run.Tap("_break_Btn");
            HostRun.RunUntil(() => IsOpen(run, "UIGachaHero"));
            Assert.Null(GameObject.Find("_break_Btn"));
            // One gem draw is used up, so the count shown falls from 10 to 9.
            Assert.Contains(Localization.Get("UI90034").Replace("%count", "9"), run.Screen());
        }
    }

    [Fact]
    public void A_ten_draw_and_a_coin_draws_item_card_reveal_their_cards_in_turn_end_on_the_end_page_and_end_Btn_leaves_it()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Gacha");
            HostRun.RunUntil(() => IsOpen(run, "UIGacha"));
            run.Tap("gem_CheckDown_Btn");
            run.Tap("_newten_Btn");
            HostRun.RunUntil(() => IsOpen(run, "UIGachaHero"));
            run.Tap("_confirm_Btn");
            // The cards after the hero's come one after another, and the last one ends the reveal.
            HostRun.RunUntil(() => GameObject.Find("card_Set/card2/card_White") != null);
            // While card 2 is showing, card 10 is not yet, so the cards come in turn rather than
            // all at once.
            Assert.Null(GameObject.Find("card_Set/card10/card_White"));
            HostRun.RunUntil(() => GameObject.Find("UIGacha/card_end_UI") != null);
            Assert.NotNull(GameObject.Find("card_Set/card10/card_White"));
            // On the end page the tenth card is shown and the skip overlay is gone.
            Assert.Null(GameObject.Find("_break_Black"));
            run.Tap("end_Btn");
            HostRun.Frames(5);
            // end_Btn returns to the main gacha window and clears the revealed cards.
            Assert.NotNull(GameObject.Find("UIGacha/window"));
            Assert.Null(GameObject.Find("card_Set/card1/card_White"));

            // A coin draw's one card, an item, flies in alone and ends its reveal too.
            run.Tap("normal_CheckDown_Btn");
            run.Tap("_newone_Btn");
            HostRun.RunUntil(() => GameObject.Find("UIGacha/card_end_UI") != null);
            // The coin draw reveals a single card, reaches the end page without the skip overlay,
            // and so needs no hero confirmation.
            Assert.NotNull(GameObject.Find("card_Set/card1/card_White"));
            Assert.Null(GameObject.Find("_break_Black"));
        }
    }

    [Fact]
    public void The_on_sale_items_sell_all_for_their_price_in_coins()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            uint coin = player.Coin;
            run.Tap("MenuPanel/Shop_Normal");
            HostRun.RunUntil(() => GameObject.Find("UIShop/UIShopOnSell") != null);
            run.Tap("UIShop/UIShopOnSell");
            // The on-sale view shows its total, 150, after a colour tag; selling all adds exactly
            // 150 coins and leaves none of item 71001.
            Assert.Contains("x [FCE630]150", run.Screen());
            Assert.Equal("Sell all", GameObject.Find("Btn_Sell/Label_Sell").GetComponent<UILabel>().text);
            run.Tap("Btn_Sell");
            HostRun.RunUntil(() => !IsOpen(run, "UIShopOnSell"));
            Assert.Equal(coin + 150, player.Coin);
            Assert.Equal(0, player.GetItemAmountByID("71001"));
        }
    }

    [Fact]
    public void The_store_lists_the_gem_packs_and_a_purchase_answers_unpaid_granting_nothing()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            uint gem = player.Gem;
            run.Tap("MenuPanel/Store");
            HostRun.Frames(5);
            Assert.Contains("\"60 Gems\"", run.Screen());
            // The first pack's purchase is answered unpaid: UI60010's dialog shows, gems are
            // unchanged and Storecontent stays empty.
            run.Tap("StoreGridCtrl/button0");
            HostRun.Frames(5);
            Assert.Contains(Localization.Get("UI60010"), run.Screen());
            Assert.Equal(gem, player.Gem);
            Assert.Empty(player.Storecontent);

            run.Tap("MenuPanel/VIPGift");
            HostRun.Frames(5);
            // The VIP gift page names the level one above the player's.
            Assert.Contains("VIP " + (player.VIP + 1), run.Screen());

            // The IAP window's tabs: it opens on the gift packs', its third button shows the store's.
            run.Tap("MenuPanel/UIIAP");
            HostRun.Frames(5);
            Assert.NotNull(GameObject.Find("UIIAP/UIGifts"));
            run.Tap("UIIAP/m_Buttons2");
            HostRun.Frames(5);
            Assert.NotNull(GameObject.Find("UIIAP/UIStore/m_Grid/StoreGridCtrl"));
        }
    }

    [Fact]
    public void The_first_charge_offer_lists_the_first_purchase_bonuses_and_leads_to_the_store()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // Setting ChargeMoney to 0 makes the player one who has never charged, before the
            // offer is opened.
            Singleton<MainPlayer>.Instance.ChargeMoney = 0;
            run.Tap("MenuPanel/FirstCharge");
            HostRun.Frames(5);
            Assert.Contains("60 Gems First buy: +60 gems", run.Screen());
            run.Tap("Btn_Charge");
            HostRun.Frames(5);
            Assert.True(IsOpen(run, "UIStore"));
        }
    }

    [Fact]
    public void A_gem_draw_shows_the_hero_the_reply_gives_and_a_draw_beyond_the_gems_is_refused()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            // Item 60001 is counted before the draws: a single gem draw adds one, and the later
            // ten draw brings the total to 11.
            int chips = player.GetItemAmountByID(60001);
            run.Tap("MenuPanel/Gacha");
            HostRun.RunUntil(() => IsOpen(run, "UIGacha"));
            run.Tap("gem_CheckDown_Btn");
            run.Tap("_newone_Btn");
            HostRun.RunUntil(() => IsOpen(run, "UIGachaHero"));
            // The reply's first card is hero 10201's card: its model stands in the hero window.
            Assert.Contains("A10201", run.Screen());

            run.Tap("_confirm_Btn");
            HostRun.RunUntil(() => !IsOpen(run, "UIGachaHero"));
            // gacha/checkdailyhero names the gem draw's bonus item, and the draw puts it in the bag.
            Assert.Contains(Localization.Get("UI90027").Replace("%item", Localization.Get("ITEM60001")).Replace("%amount", "1"), run.Screen());
            Assert.Equal(chips + 1, player.GetItemAmountByID(60001));
            // The ten draw's bonus is ten of them.
            run.Tap("gem_CheckDown_Btn");
            run.Tap("_newten_Btn");
            HostRun.RunUntil(() => IsOpen(run, "UIGachaHero"));
            Assert.Equal(chips + 11, player.GetItemAmountByID(60001));

            // Gems set to 100 fall short of a ten draw: a dialog opens and the 100 gems stay.
            player.Gem = 100;
            run.Tap("_confirm_Btn");
            HostRun.RunUntil(() => !IsOpen(run, "UIGachaHero"));
            run.Tap("gem_CheckDown_Btn");
            run.Tap("_newten_Btn");
            HostRun.Frames(5);
            Assert.True(IsOpen(run, "WindowDialog"));
            Assert.Equal(100u, player.Gem);
        }
    }

    [Fact]
    public void An_item_draw_takes_one_ticket_and_draws_once_a_tap_after_its_page_was_opened_twice()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            int tickets = player.GetItemAmountByID(60001);
            run.Tap("MenuPanel/Gacha");
            HostRun.RunUntil(() => IsOpen(run, "UIGacha"));
            // The VIP page is opened, closed with Escape and opened again before the draw, so a
            // handler left from the first opening would show up as a second draw.
            run.Tap("vip_CheckDown_Btn");
            run.Commands.Execute("key Escape");
            HostRun.Frames(5);
            run.Tap("vip_CheckDown_Btn");
            run.Tap("_new_Vip_Btn");
            HostRun.RunUntil(() => player.GetItemAmountByID(60001) < tickets);
            // Thirty more frames give a doubled draw time to land before the count is checked for
            // exactly one ticket taken.
            HostRun.Frames(30);
            Assert.Equal(tickets - 1, player.GetItemAmountByID(60001));

            // The gem page's item draw plays one summon, not one for each opening.
            run.Tap("gem_CheckDown_Btn");
            run.Commands.Execute("key Escape");
            HostRun.Frames(5);
            run.Tap("gem_CheckDown_Btn");
            run.Tap("_new_Gem_Btn");
            HostRun.RunUntil(() => IsOpen(run, "UIGachaHero"));
            // Exactly one summon_gold line in the dump means a single summon effect was played.
            Assert.Single(run.Screen().Split('\n'), line => line.Trim() == "summon_gold");
        }
    }

    [Fact]
    public void A_free_coin_draw_the_server_refuses_for_its_time_leaves_the_next_coin_draw_paid()
    {
        string folder = HostRun.ServerCopy();
        string one = Path.Combine(folder, "replies", "game", "gacha", "usenormalgacha", "1.json");
        // The original reply is kept so that it can be written back halfway through.
        string reply = File.ReadAllText(one);
        // The first free coin draw is answered with a time error and a 600 timer.
        File.WriteAllText(one, "[{\"State\": \"FreeNormal TimeError\", \"Timer\": 600}]");
        try
        {
            using (HostRun run = HostRun.InLobby(serverFolder: folder))
            {
                MainPlayer player = Singleton<MainPlayer>.Instance;
                uint coin = player.Coin;
                run.Tap("MenuPanel/Gacha");
                HostRun.RunUntil(() => IsOpen(run, "UIGacha"));
                run.Tap("normal_CheckDown_Btn");
                run.Tap("_newone_Btn");
                // The refusal starts the normal gacha countdown, which is what makes the next draw
                // paid.
                HostRun.RunUntil(() => player.NormalGachaCountDown() > 0);
                // The refusal ends the free draw: the next coin draw is paid.
                File.WriteAllText(one, reply);
                run.Tap("_newone_Btn");
                HostRun.RunUntil(() => GameObject.Find("UIGacha/card_end_UI") != null);
                // The second draw, on the restored reply, costs 1000 coins and reaches the end
                // page.
                Assert.Equal(coin - 1000, player.Coin);
            }
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void Free_gems_offer_a_video_that_the_ad_stand_in_never_shows_so_nothing_is_given()
    {
        using (HostRun run = HostRun.InLobby())
        {
            uint gem = Singleton<MainPlayer>.Instance.Gem;
            run.Tap("MenuPanel/FreeGem");
            HostRun.RunUntil(() => IsOpen(run, "WindowDialog"));
            // The dialog counts today's views out of 5; OK gives nothing because no video ever
            // completes.
            Assert.Contains("Videos watched today: 0 / 5", run.Screen());
            run.Tap("OKBtn");
            HostRun.Frames(5);
            Assert.Equal(gem, Singleton<MainPlayer>.Instance.Gem);
        }
    }

    [Fact]
    public void A_gift_pack_loaded_at_login_sells_for_its_gems_once()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            uint gem = player.Gem;
            // Two gift packs are loaded at login.
            Assert.Equal(2, player.giftManager.GiftCount);
            run.Tap("MenuPanel/Gift");
            HostRun.Frames(5);
            // Each pack's banner is the picture its reply names (the stand-in's area/gift1.png, then gift0.png).
            UIGifts gifts = UnityEngine.Object.FindObjectOfType<UIGifts>();
            // The banner texture is enabled once the picture named by the pack's reply has loaded.
            HostRun.RunUntil(() => gifts.m_Texture.enabled);
            run.Tap("UIGifts/Btn");
            // The buy confirmation quotes UI160007 with a cost of 100, which OK then takes.
            Assert.Contains(Localization.Get("UI160007").Replace("%cost", "100"), run.Screen());
            run.Tap("OKBtn");
            HostRun.RunUntil(() => IsOpen(run, "ItemRewardDialog"));
            Assert.Equal(gem - 100, player.Gem);
            // The bought pack's FakeAmount drops to 0, so it cannot be bought again.
            Assert.Equal(0, player.giftManager.GiftList[0].FakeAmount);
            // rBtn moves to the other pack, whose banner has to load in turn.
            run.Tap("UIGifts/rBtn");
            HostRun.RunUntil(() => gifts.m_Texture.enabled);
        }
    }

    [Fact]
    public void A_level_gift_reached_is_listed_at_its_table_price_opens_its_window_and_its_buy_answers_unpaid()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            uint gem = player.Gem;
            // Gift 1 was bought before; gift 2, reached at login, is listed at level_gift's price (no store answers here).
            Assert.True(player.PlayerLevelGiftData.LevelGiftRecord[2].IsCanBuy);
            run.Tap("MenuPanel/LevelGift");
            HostRun.RunUntil(() => IsOpen(run, "UILimitGift"));
            Assert.Contains("m_Lb_Name \"Level 30 Pack\"", run.Screen());
            // Only the reached, unbought Level 30 pack is listed; the Level 10 one is not.
            Assert.DoesNotContain("Level 10 Pack", run.Screen());
            run.Tap("Cell0/UIBlock_Gift/m_Button");
            HostRun.RunUntil(() => IsOpen(run, "UILevelGiftNew"));
            UILevelGift window = UnityEngine.Object.FindObjectOfType<UILevelGift>();
            Assert.Equal("$9.99", window.price.text);
            Assert.Equal("Level 30 Pack", window.titleText.text);
            // The store answers unpaid: nothing is granted and the gift stays on sale.
            run.Tap("btn_buy");
            HostRun.Frames(10);
            Assert.Equal(gem, player.Gem);
            // isLimit staying false keeps the gift on sale after the unpaid answer.
            Assert.False(player.PlayerLevelGiftData.LevelGiftRecord[2].isLimit);
            Assert.False(IsOpen(run, "ItemRewardDialog"));
        }
    }

    [Fact]
    public void A_vip_draw_shows_the_hero_the_reply_gives_and_a_vip_level_without_the_legend_draw_service_is_refused_and_a_server_error_shows_its_text()
    {
        // A private server copy, so that the VIP draw's reply can be replaced for the last case.
        string folder = HostRun.ServerCopy();
        using (HostRun run = HostRun.InLobby(serverFolder: folder))
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            uint gem = player.Gem;
            run.Tap("MenuPanel/Gacha");
            HostRun.RunUntil(() => IsOpen(run, "UIGacha"));
            run.Tap("vip_CheckDown_Btn");
            // The VIP page shows the legend draw's cost, 500, which the draw then takes from the
            // gems.
            Assert.Contains("_newvip_cost \"500\"", run.Screen());
            // VIP 1 has the legend draw (vip's LegendGacha): six cards, the first hero 10201's.
            run.Tap("_newvipone_Btn");
            HostRun.RunUntil(() => IsOpen(run, "UIGachaHero"));
            Assert.Contains("A10201", run.Screen());
            Assert.Equal(gem - 500, player.Gem);
            run.Tap("_confirm_Btn");
            HostRun.RunUntil(() => GameObject.Find("UIGacha/card_end_UI") != null);
            Assert.NotNull(GameObject.Find("vip_card_Set/card6/card_White"));
            Assert.Null(GameObject.Find("_break_Black"));
            run.Tap("end_Btn");
            // end_Btn clears the six VIP cards; the wait ends when the sixth is gone.
            HostRun.RunUntil(() => GameObject.Find("vip_card_Set/card6/card_White") == null);

            // VIP 0 lacks it: the VIP dialog names the level that has it, and nothing is drawn.
            player.VIP = 0;
            // Gems stay at their value after the first draw, so the refused draw charged nothing.
            run.Tap("vip_CheckDown_Btn");
            run.Tap("_newvipone_Btn");
            Assert.Contains("VIP 1 unlocks the legend draw.", run.Screen());
            Assert.Equal(gem - 500, player.Gem);

            // The server's "A Big Error" alerts the text of UI20658, not its key, and nothing is drawn.
            System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "replies", "game", "gacha", "usevipgacha.json"), "[{\"State\": \"A Big Error\"}]");
            // VIP is set back to 1 so that the draw reaches the server, which now answers the
            // error.
            player.VIP = 1;
            run.Tap("_newvipone_Btn");
            HostRun.RunUntil(() => GameObject.Find("UIAlertMessage") != null);
            Assert.Contains("Label \"Your VIP level is too low. Top up to raise it?\"", run.Screen());
            // The error alert draws nothing, so gems are still 500 below the start.
            Assert.Equal(gem - 500, player.Gem);
        }
    }

    [Fact]
    public void A_level_gift_whose_quest_the_player_reached_since_is_recorded_and_timed_but_not_offered_without_a_price()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // Gift 2 (player level 30) stood at 0 on the server: the login's refresh reaches it, tells the
            // server (quest/addLevelGiftRecord) and starts its time; with no store price it pops up nothing.
            LevelGift gift = Singleton<MainPlayer>.Instance.PlayerLevelGiftData.LevelGiftRecord[2];
            // Gift 2's value is the player level it stands for, 30.
            Assert.Equal(30, gift.Value);
            Assert.True(gift.IsCanBuy);
            // The offer lasts about a day from server time: between 86000 and 86400 seconds.
            Assert.InRange((gift.EndTime - Singleton<Main>.Instance.ServerTime).TotalSeconds, 86000, 86400);
            Assert.False(gift.isNeedShow);
        }
    }

    [Fact]
    public void The_activity_shop_of_a_running_activity_sells_its_row_for_its_price()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            uint gem = player.Gem;
            int potions = player.GetItemAmountByID("50001");
            run.Tap("MenuPanel/ActivityShop");
            HostRun.RunUntil(() => IsOpen(run, "UIActivityShop"));
            Assert.Contains("m_Title \"Festival Shop\"", run.Screen());
            // The time left is the shop's own (activityall's EndTime), not an int's limit.
            Activity shop = player.m_ActivityShop.m_ActivityShopList[0];
            // Days left are the whole days between the shop's end time and server time plus
            // ServerNowDiff; the expected text is UI3016 with that count and an empty %time.
            int days = (int)(shop.m_tEndTime - Singleton<Main>.Instance.ServerTime.Add(Singleton<Main>.Instance.ServerNowDiff())).TotalDays;
            Assert.Contains(Localization.Get("UI3016").Replace("%day", days.ToString()).Replace("%time", string.Empty), run.Screen());
            run.Tap("m_Wrap/Cell0/Item/Button");
            HostRun.RunUntil(() => IsOpen(run, "ItemRewardDialog"));
            Assert.Contains("Small_Name \"[000000]Stamina Potion[-]\"", run.Screen());
            Assert.Equal(potions + 2, player.GetItemAmountByID("50001"));
            Assert.Equal(gem - 50, player.Gem);
            // The first row gives two potions for 50 gems and is then recorded as bought.
            Assert.True(player.m_ActivityShop.IsBuyed(1, 1));
            // Each of the reply's three rows has its cell: the second's button buys it, the third shows.
            run.Tap("ItemRewardDialog/OKBtn");
            HostRun.Frames(10);
            run.Tap("m_Wrap/Cell1/Item/Button");
            HostRun.RunUntil(() => IsOpen(run, "ItemRewardDialog"));
            Assert.Contains("Small_Name \"[FFFFFF]EXP Potion[-]\"", run.Screen());
            // The second row takes the total spent to 70, so it costs 20.
            Assert.Equal(gem - 70, player.Gem);
            Assert.Contains("ItemName \"[000000]Iron Chip[-]\"", run.Screen());
        }
    }

    [Fact]
    public void The_top_up_window_lists_the_charge_groups_tasks_unfinished_first_and_a_task_leads_to_the_store()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/UIChargePlus");
            HostRun.Frames(5);
            string screen = run.Screen();
            Assert.Contains("m_label \"Top-up Bonus\"", screen);
            // The unfinished 300-gem task comes before the finished 60-gem one, and its progress
            // reads 100/300.
            Assert.True(screen.IndexOf("\"Charge 300 gems\"") < screen.IndexOf("\"Charge 60 gems\""));
            Assert.Contains("m_value \"100/300\"", screen);
            // One group, one tab: the second tab's label and button are hidden with its sprite.
            UIChargePlusSubBtn tab = GameObject.Find("SubWrap/Cell1").GetComponent<UIChargePlusSubBtn>();
            Assert.False(tab.m_label.gameObject.activeInHierarchy || tab.m_btn.gameObject.activeInHierarchy);
            // The done task shows "Done" alone: its button's sprite and label hide with the button.
            ChargePlusSlot done = GameObject.Find("QuestWrap/Cell1").GetComponent<ChargePlusSlot>();
            Assert.False(done.m_btnSprite.gameObject.activeInHierarchy || done.m_btnLabel.gameObject.activeInHierarchy);
            // The first task's button leads to the store.
            run.Tap("QuestWrap/Cell0/showgo/m_btn");
            HostRun.Frames(5);
            Assert.True(IsOpen(run, "UIStore"));
        }
    }

    [Fact]
    public void The_VIP_gift_window_buys_a_local_pack_through_its_own_action_for_its_gems()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            uint gem = player.Gem;
            run.Tap("MenuPanel/Store");
            HostRun.Frames(5);
            run.Tap("UIStore/VIPGift");
            HostRun.Frames(5);
            Assert.Contains("Lb_ItemName \"Daily Pack\"", run.Screen());
            // The buy button is the layout's own: no stray btn_Buy.
            Assert.DoesNotContain("btn_Buy [", run.Screen());
            // The time left keeps a space between the days and the clock.
            Assert.Matches("TimeLabelServer \"[^\"]*\\d" + Localization.Get("UI160008") + "\\d\\d:", run.Screen());
            run.Tap("_wrap/Cell1");
            run.Tap("btn_BuyLocal");
            // The local pack is confirmed at 50 gems through UI160007.
            Assert.Contains(Localization.Get("UI160007").Replace("%cost", "50"), run.Screen());
            run.Tap("OKBtn");
            HostRun.RunUntil(() => IsOpen(run, "ItemRewardDialog"));
            Assert.Equal(gem - 50, player.Gem);
            // One purchase counts once: the pack of two stays with one left.
            run.Tap("ItemRewardDialog/OKBtn");
            // Gift_record[0] counts one purchase, and GiftCount stays 2 because the two-stock pack
            // still has one.
            Assert.Equal(1, player.giftManager.Gift_record[0]);
            Assert.Equal(2, player.giftManager.GiftCount);
            // The starter pack (one in stock) leaves the list once bought: the Daily Pack is listed once.
            HostRun.RunUntil(() => !IsOpen(run, "ItemRewardDialog"));
            run.Tap("_wrap/Cell0");
            run.Tap("btn_BuyServer");
            run.Tap("OKBtn");
            HostRun.RunUntil(() => IsOpen(run, "ItemRewardDialog"));
            run.Tap("ItemRewardDialog/OKBtn");
            HostRun.Frames(10);
            // After the starter pack is bought through btn_BuyServer, a single item name is left
            // on the list.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(run.Screen(), "Lb_ItemName "));
        }
    }
}
