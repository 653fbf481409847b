using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The shops, store, gifts, top-up and gacha as the lobby's menu opens them, against the stand-in.
[Collection("Engine")]
public class ShopTests
{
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
            uint coin = player.Coin;
            int potions = player.GetItemAmountByID("50001");
            run.Tap("MenuPanel/Shop_Normal");
            HostRun.RunUntil(() => GameObject.Find("m_Grid/ShopGridCtrl/UIBlock_Shop") != null);
            run.Tap("m_Grid/ShopGridCtrl/UIBlock_Shop");
            run.Tap("Btn_Buy");
            HostRun.RunUntil(() => !IsOpen(run, "UIShopOnBuy"));
            Assert.Equal(coin - 10, player.Coin);
            Assert.Equal(potions + 1, player.GetItemAmountByID("50001"));
            UnityEngine.Object.FindObjectOfType<UIShop>().OnUndo();
            HostRun.RunUntil(() => !IsOpen(run, "UIShop"));

            uint arena = player.ArenaCoin;
            run.Tap("MenuPanel/Shop_PVP");
            HostRun.RunUntil(() => GameObject.Find("self/UIBlock_Shop") != null);
            run.Tap("self/UIBlock_Shop");
            run.Tap("Btn_Buy");
            HostRun.Frames(5);
            Assert.True(IsOpen(run, "WindowDialog"));
            Assert.Contains(Localization.Get("UI3004"), run.Screen());
            Assert.Equal(arena, player.ArenaCoin);
        }
    }

    [Fact]
    public void Each_shop_takes_its_own_currency_and_refreshes_at_its_marks_in_order()
    {
        using (HostRun run = HostRun.InLobby())
        {
            Assert.Equal(CurrencyType.PVPCoin, new Shop(4).CoinType);
            Assert.Equal(CurrencyType.GachaCoin, new Shop(7).CoinType);

            List<int> marks = new Shop(4).refresh_time;
            Assert.Equal(new List<int> { 9 * 60, 21 * 60 }, marks);
            Assert.Equal(21 * 60, UIShop.NextRefreshTime(marks, new DateTime(2026, 1, 1, 12, 0, 0)));
            Assert.Equal(9 * 60, UIShop.NextRefreshTime(marks, new DateTime(2026, 1, 1, 22, 0, 0)));
            Assert.Equal(-1, UIShop.NextRefreshTime(new List<int>(), DateTime.Now));
        }
    }
}
