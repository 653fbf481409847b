using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Heroes and items as the host runs them from the lobby against the game-server stand-in, and the
// rules of Hero's numbers they rest on.
[Collection("Engine")]
public class HeroTests
{
    [Fact]
    public void A_hero_with_enough_soul_items_is_summoned_from_the_hero_list()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Hero");
            HostRun.Frames(10);
            Assert.Contains("m_Soul \"10/10\"", run.Screen());
            run.Tap("Cell0");
            HostRun.RunUntil(() => Singleton<MainPlayer>.Instance.GetHeroByID(10501) != null);
            Assert.Equal(0, Singleton<MainPlayer>.Instance.GetSoulItemAmount(10501));
            Assert.Contains("UIGachaHero", run.Screen().Split('\n')[1]);
        }
    }

    [Fact]
    public void Attributes_grow_with_level_and_equipment_and_power_sums_them_and_the_skills()
    {
        using (HostRun run = HostRun.InLobby())
        {
            Hero hero = new Hero(10101, 1, 3, 1);
            // HeroAttribute's 10 plus the star's growth for two levels, truncated.
            Assert.Equal(13, hero.OriSTR);
            Assert.Equal(12, hero.OriAGI);
            // HP 500, main STR: 13 * 2 + 13 * 4 + VIT 12 * 8 + AGI 12 * 2.
            Assert.Equal(698, hero.HP);
            int power = hero.Power;
            float ad = hero.GetOneTypeHeroAttrbute(ItemAttribute.AD, false);

            hero.m_listEquipment[0].m_bEquip = true;
            Assert.Equal(ad + 10, hero.GetOneTypeHeroAttrbute(ItemAttribute.AD, false));
            Assert.Equal(power + 10, hero.Power);
            hero.m_iSkillLevel[0] += 2;
            Assert.Equal(power + 10 + 2 * CommonData.Instance.AddHeroSkillPower, hero.Power);

            // The team level's five of each attribute count for power as a hero's own do.
            Dictionary<ItemAttribute, int> team = Hero.GetTeamPowerAttr(1);
            Assert.Equal(5, team[ItemAttribute.Vit]);
            Assert.Equal((int)Hero.GetPowerByDict(Hero.GetFixedAttrForPower(HeroData.EMainAttr.Str, team), ItemAttribute.Str),
                hero.GetLevelTeamAddPower(1));
            Assert.True(hero.GetLevelTeamAddPower(1) > 0);
            Assert.Equal(0, hero.GetLevelTeamAddPower(0));
        }
    }

    [Fact]
    public void Exp_fills_levels_up_to_the_cap_where_the_rest_is_lost_and_more_is_refused()
    {
        using (HostRun run = HostRun.InLobby())
        {
            Hero hero = new Hero(10101, 1, 1, 1);
            // HeroExp: 50 to leave level 1, 100 to leave level 2.
            Assert.True(hero.AddExp(170, 5));
            Assert.Equal(3, hero.m_iLevel);
            Assert.Equal(20, hero.m_iEXP);
            Assert.True(hero.AddExp(1000, 4));
            Assert.Equal(4, hero.m_iLevel);
            Assert.Equal(0, hero.m_iEXP);
            Assert.False(hero.AddExp(10, 4));
            Assert.Equal(0, hero.m_iEXP);
        }
    }

    [Fact]
    public void Stars_map_to_colour_steps_white_to_gold()
    {
        using (HostRun run = HostRun.InLobby())
        {
            Assert.Equal(0, Hero.StarRank(0));
            Assert.Equal(0, Hero.StarRank(1));
            Assert.Equal(2, Hero.StarRank(3));
            Assert.Equal(4, Hero.StarRank(5));
            Assert.Equal(4, Hero.StarRank(7));
            Assert.Equal("blue", CommonData.Instance.GetHeroStarColorString(3));
            Assert.Equal("HeroFrame_gold", Hero.GetHeroStarTextureName(5));
            // Rank 3 is the second step of green, rank 7 the first of purple.
            Hero hero = new Hero(10101, 3, 1, 1);
            Assert.Equal("[00FF00]Knight+1[-]", hero.ColorNamePlus());
        }
    }
}
