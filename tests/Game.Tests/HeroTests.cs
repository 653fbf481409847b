/*
 * Runs the lobby's hero, item, enchance, melting, fetter and team-power screens through HostRun,
 * then checks the dumped screen text, the scene's objects and MainPlayer's counts. A test taps
 * objects by name or path, lets frames pass, and reads the result. It uses HostRun.Frames for a
 * fixed wait and HostRun.RunUntil where it waits on player state that changes only once a reply
 * has been applied. Each test opens its own run in a using block. Two tests point the run at a
 * copied server folder whose reply files they edit, and delete that folder in finally. CardNames
 * and OpenGemCombine are shared steps, and the last tests build Hero objects by hand to check his
 * numbers.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Heroes and items as the host runs them from the lobby against the game-server stand-in, and the
// rules of Hero's numbers they rest on.
[Collection("Engine")]
public class HeroTests
{
    /// <summary>
    /// The player holds enough soul items for hero 10501, so the first cell's bar reads Summon.
    /// Tapping it spends all of them, leaving 0, and brings up UIGachaHero, which the tests read
    /// from the second line of the screen dump as the window on top.
    /// </summary>
    [Fact]
    public void A_hero_with_enough_soul_items_is_summoned_from_the_hero_list()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Hero");
            HostRun.Frames(10);
            Assert.Contains("m_BarValue \"Summon\"", run.Screen());
            run.Tap("Cell0");
            // A condition is used here, not a frame count, because the new hero only exists once
            // the summon's reply has been applied.
            HostRun.RunUntil(() => Singleton<MainPlayer>.Instance.GetHeroByID(10501) != null);
            Assert.Equal(0, Singleton<MainPlayer>.Instance.GetSoulItemAmount(10501));
            Assert.Contains("UIGachaHero", run.Screen().Split('\n')[1]);
            // The hero's title, which the name is added to, reads as words.
            Assert.DoesNotContain("HEROTITLE", run.Screen());
            // The Knight's card moves up to Cell0, which showed the Warrior's (no slots), and shows his six slots.
            run.Tap("_confirm_Btn");
            HostRun.Frames(10);
            // The card is looked up again under the same Cell0 path after the list is rebuilt.
            // Every object in its m_Equipments must be active, which gives the six slots.
            UIHero card = GameObject.Find("m_Wrap/Cell0").GetComponentInChildren<UIHero>();
            Assert.Equal(10101, card.m_HeroID);
            Assert.All(card.m_Equipments, slot => Assert.True(slot.activeSelf));
        }
    }

    [Fact]
    public void A_part_of_the_bag_is_listed_for_the_heroes_of_its_equip_type_and_its_detail_names_them()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Hero");
            HostRun.Frames(10);
            // Cell2 is the Mage's card, as the rank-up and star tests bear out: each taps Cell2
            // and then watches hero 10201.
            run.Tap("Cell2");
            HostRun.Frames(10);
            run.Tap("ShowEquipmentButton");
            HostRun.Frames(10);
            // The Mage wears no head part: the bag's Bronze Part 1 is his head list's row.
            Assert.Contains(Localization.Get("ITEM40001") + "[-]\"", run.Screen());
            // The same part, opened from the item menu, names the Mage in its detail, the hero
            // whose head list showed it as a row.
            run.Tap("MenuPanel/Item");
            HostRun.Frames(10);
            run.Tap("ItemDetailBtn");
            HostRun.Frames(10);
            Assert.Contains("HeroName \"Mage\"", run.Screen());
        }
    }

    [Fact]
    public void A_worn_parts_row_shows_no_equip_button_nor_its_label()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Hero");
            HostRun.Frames(10);
            run.Tap("Cell1");
            HostRun.Frames(10);
            run.Tap("ShowEquipmentButton");
            HostRun.Frames(10);
            // The Knight wears the Bronze Part 1, its power from its rolls (equipattr2's columns 1 and 2): its row, the
            // first, hides EquipButton, with the label that stands on it.
            UIHeroItem worn = Object.FindObjectOfType<UIHeroPartList>().m_Wrap.GetComponentInChildren<UIHeroItem>();
            // Power 27 is also the NowPower that the swap test's confirm shows for this worn part,
            // so the row and the confirm agree on the part's power.
            Assert.Equal("Power 27", worn.ItemPower.text);
            // activeInHierarchy is false whether the object itself or a parent of it is hidden, so
            // the test holds however the row hides the button and its label.
            Assert.False(worn.EquipButton.gameObject.activeInHierarchy);
            Assert.False(worn.ButtonText.gameObject.activeInHierarchy);
        }
    }

    [Fact]
    public void A_worn_part_is_swapped_for_the_bags_other_one_through_the_confirm_whose_cancel_keeps_it()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // The Hero object is taken before any tap and read again after the server's reply. The
            // waits below end only if the reply updates this same object.
            MainPlayer player = Singleton<MainPlayer>.Instance;
            Hero knight = player.GetHeroByID(10101);
            run.Tap("MenuPanel/Hero");
            HostRun.Frames(10);
            run.Tap("Cell1");
            HostRun.Frames(10);
            run.Tap("ShowEquipmentButton");
            HostRun.Frames(10);
            // The bag's other head part: the confirm shows the worn one's numbers beside its own.
            run.Tap("EquipButton");
            HostRun.Frames(10);
            string screen = run.Screen();
            Assert.Contains("NowPower \"27\"", screen);
            Assert.Contains("NewPower \"32\"", screen);
            // Cancel must leave the worn part's ID as it was, with the old part still in slot 0.
            run.Tap("CancelButton");
            HostRun.Frames(10);
            Assert.Equal("040001050000050005", knight.m_listParts[0].ID);
            // Power is read after the cancel, so the rise checked below is measured from the hero
            // before the swap. Swapping the 27 part for the 32 one lifts his power by 6 in this
            // data.
            int power = knight.Power;
            run.Tap("EquipButton");
            HostRun.Frames(10);
            run.Tap("ConfirmButton");
            HostRun.RunUntil(() => knight.m_listParts[0].ID == "040001050000020009");
            Assert.Equal(power + 6, knight.Power);
            // The part taken off goes back to the bag, which now holds 2 of it. The part put on
            // leaves the bag, which holds 0 of it.
            Assert.Equal(2, player.GetItemAmountByID("040001050000050005"));
            Assert.Equal(0, player.GetItemAmountByID("040001050000020009"));
        }
    }

    [Fact]
    public void Each_part_button_of_the_hero_detail_opens_its_parts_list()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Hero");
            HostRun.Frames(10);
            run.Tap("Cell1");
            HostRun.Frames(10);
            // HeroParts' keys 0-5, each listing the bag's parts of its equip type (Bronze Part 1 to 6).
            string[] parts = { "Head", "Body", "Shoes", "RightHand", "LeftHand", "Accessories" };
            // The loop pairs slot i with item 40001 + i, so Head expects ITEM40001 and Accessories
            // (i = 5) expects ITEM40006. The list is closed after each check so that the next tap
            // reaches the card's button.
            for (int i = 0; i < parts.Length; i++)
            {
                run.Tap("HeroCardUI/" + parts[i]);
                HostRun.Frames(10);
                Assert.Contains(Localization.Get("ITEM" + (40001 + i)) + "[-]\"", run.Screen());
                run.Tap("UIHeroPartList/CloseButton");
                HostRun.Frames(10);
            }
        }
    }

    [Fact]
    public void Another_players_hero_opens_no_parts_list()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // Rook's hero from the ranking's detail: read only, as its card's equipment button.
            run.Tap("MenuPanel/Ranking");
            HostRun.Frames(30);
            // Taps the first row of the ranking and then the first hero of that row's team.
            run.Tap("WrapContent/Blocks0");
            HostRun.Frames(10);
            run.Tap("_HeroList0/m_Button");
            HostRun.Frames(10);
            run.Tap("HeroCardUI/Body");
            HostRun.Frames(10);
            // The hero detail is still the window on top after the Body tap, so no parts list
            // opened.
            Assert.EndsWith(" UIHeroData", run.Screen().Split('\n')[1]);
        }
    }

    [Fact]
    public void The_hero_detail_shows_the_card_gems_and_power_of_an_owned_hero()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Hero");
            HostRun.Frames(10);
            run.Tap("Cell1");
            HostRun.Frames(10);
            Hero knight = Singleton<MainPlayer>.Instance.GetHeroByID(10101);
            string screen = run.Screen();
            Assert.Contains("UIHeroData", screen.Split('\n')[1]);
            Assert.Contains("TitleText \"[00FF00]Knight[-]\"", screen);
            // The hero's power is printed in white, followed at once by the green bonus that
            // starts with a plus.
            Assert.Contains("[FFFFFF]" + knight.Power + "[00FF00]+", screen);
            // Shows the soul items held over the count the next star needs.
            Assert.Contains("StarUpLabel \"10/50\"", screen);
            // His HP 907.60 (his part's among it) with the HP place's 2% (18.15), the relic's 2.00 and the Mage's 2.5% bond (22.69).
            run.Tap("DetailButton");
            // 907.60 + 18.15 + 2.00 + 22.69 = 950.44. Both percentages are taken from the 907.60
            // base, not one on top of the other: 2.5% of 925.75 would be 23.14, not 22.69.
            Assert.Contains("[FFFFFF] 950.44\n", run.Screen());
        }
    }

    [Fact]
    public void A_filter_of_the_hero_list_shows_only_its_heroes()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Hero");
            HostRun.Frames(10);
            // Strength: the Knight alone; intelligence: the Mage, the Archer and the Priest.
            run.Tap("m_Classification1");
            HostRun.Frames(10);
            Assert.Equal(new[] { "Knight" }, CardNames(run));
            run.Tap("m_Classification3");
            HostRun.Frames(10);
            // The three names are sorted before comparing because this test checks only who is
            // shown; the sort test checks their order.
            Assert.Equal(new[] { "Archer", "Mage", "Priest" }, CardNames(run).OrderBy(n => n));
        }
    }

    [Fact]
    public void The_sort_window_sorts_the_hero_list_by_the_button_tapped()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Hero");
            HostRun.Frames(10);
            run.Tap("m_SortButton");
            HostRun.Frames(10);
            // Intelligence first: the owned Knight, of strength, after the three (the Warrior to summon leads).
            run.Tap("m_SortButtons" + (int)UIHeroSort.HeroSortType.eINT);
            HostRun.Frames(10);
            // All six cards are compared in order, owned and unowned alike.
            Assert.Equal(new[] { "Warrior", "Mage", "Archer", "Priest", "Knight", "Monk" }, CardNames(run));
        }
    }

    // The names on the hero cards shown.
    private static IEnumerable<string> CardNames(HostRun run)
    {
        // The pattern takes the first word after the bracketed colour code. For m_NameText
        // "[00FF00]Knight it gives Knight. Because \w+ stops at a space, a name of more than one
        // word would give only its first word.
        return Regex.Matches(run.Screen(), "m_NameText \"\\[\\w+\\](\\w+)").Select(m => m.Groups[1].Value);
    }

    [Fact]
    public void A_worn_slot_raises_power_and_quick_equip_then_rank_up_clears_the_slots_for_the_next_rank()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            Hero knight = player.GetHeroByID(10101);
            // With the last gem gone, quick equip combines it from two chips for its price.
            player.DeleteItem(30006, 5);
            run.Tap("MenuPanel/Hero");
            HostRun.Frames(10);
            run.Tap("Cell1");
            HostRun.Frames(10);
            // Power before the first slot is filled, used as the floor for the rise checked below.
            int power = knight.Power;
            run.Tap("LoadEquipments0/Equipment/m_Button");
            HostRun.Frames(5);
            // The item's attribute names, which their values are added to, read as words.
            Assert.DoesNotContain("UI2005", run.Screen());
            run.Tap("m_MainButton");
            // Waits on slot 0's m_bEquip flag, which is set only once the equip has come back.
            HostRun.RunUntil(() => knight.m_listEquipment[0].m_bEquip);
            HostRun.Frames(10);
            // The slot takes one of the five 30001 gems held, leaving 4.
            Assert.Equal(4, player.GetItemAmountByID(30001));
            Assert.True(knight.Power > power);
            // The power change shows UIForce, which closes once its count has run.
            Assert.NotNull(Object.FindObjectOfType<UIForce>());
            // Sixty frames pass so that UIForce's count runs out and the window closes.
            HostRun.Frames(60);
            Assert.Null(Object.FindObjectOfType<UIForce>());

            // With slot 0 filled, the first RankUpButton tap fills the remaining slots. It takes
            // one 30005 (leaving 4), and for the missing 30006 it makes a single combine: 50 − 2 =
            // 48 chips and 500000 − 100 coins.
            run.Tap("RankUpButton");
            HostRun.RunUntil(() => knight.m_listEquipment.TrueForAll(e => e.m_bEquip));
            Assert.Equal(4, player.GetItemAmountByID(30005));
            Assert.Equal(0, player.GetItemAmountByID(30006));
            Assert.Equal(48, player.GetItemAmountByID(60001));
            Assert.Equal(500000u - 100, player.Coin);
            // With every slot filled, the second tap raises the rank itself. The slots then start
            // empty again, and the rank-up window is on top.
            run.Tap("RankUpButton");
            HostRun.RunUntil(() => knight.m_iRank == 3);
            HostRun.Frames(5);
            Assert.False(knight.m_listEquipment.Exists(e => e.m_bEquip));
            Assert.Contains("UIHeroRankUp", run.Screen().Split('\n')[1]);
        }
    }

    // The Knight's first gem slot, its gem window, and the gem's combine in the sub window.
    private static void OpenGemCombine(HostRun run)
    {
            run.Tap("MenuPanel/Hero");
            HostRun.Frames(10);
            run.Tap("Cell1");
            HostRun.Frames(10);
            run.Tap("LoadEquipments0/Equipment/m_Button");
            HostRun.Frames(10);
            run.Tap("m_MainButton");
            HostRun.Frames(30);
    }

    [Fact]
    public void The_gem_window_combines_a_missing_gem_from_chips_and_its_close_button_closes_it()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            player.DeleteItem(30001, 5);
            OpenGemCombine(run);
            // The sub window's one material row is the chips' copy; the cell it copies stays hidden.
            Assert.Equal("[EDCFA0]50[EDCFA0]/2", GameObject.Find("CombineObj/Grid/ItemMaterial/Amount").GetComponent<UILabel>().text);
            Assert.Null(GameObject.Find("SubPanel/ItemMaterial"));
            run.Tap("SubCombineButton");
            // Waits for the single gem the combine makes.
            HostRun.RunUntil(() => player.GetItemAmountByID(30001) == 1);
            HostRun.Frames(30);
            // One combine costs two chips (50 to 48) and 100 coins.
            Assert.Equal(48, player.GetItemAmountByID(60001));
            Assert.Equal(500000u - 100, player.Coin);
            // The sub window, with its count of chips before the combine, has slid away.
            string screen = run.Screen();
            Assert.Contains("m_ItemAmount \"Held: 1\"", screen);
            Assert.DoesNotContain("[EDCFA0]50[EDCFA0]/2", screen);
            run.Tap("UIHeroEquip/CloseButton");
            HostRun.Frames(30);
            Assert.Null(Object.FindObjectOfType<UIHeroEquip>());
        }
    }

    [Fact]
    public void A_gems_material_shows_where_to_get_it_in_place_of_the_combine_and_the_gem_its_combine_again()
    {
        using (HostRun run = HostRun.InLobby())
        {
            Singleton<MainPlayer>.Instance.DeleteItem(30001, 5);
            OpenGemCombine(run);
            // Tapping the material row swaps the combine for the stages where the chip can be
            // found.
            run.Tap("Grid/ItemMaterial");
            HostRun.Frames(10);
            string screen = run.Screen();
            Assert.Contains("StageName \"1-1\"", screen);
            // Each stage row shows its boss's monster icon (the enemy in slot 5).
            Assert.All(System.Array.FindAll(Object.FindObjectsOfType<UIBlock_Level>(), row => row.StageName.text.Contains("1-")), row => Assert.Equal("Monster_1", row.HeroIcon.mainTexture.name));
            // The regex alternation fails if any one of the three combine labels is still shown.
            Assert.DoesNotMatch("CombineCost|ItemMaterial|SubCombineLabel", screen);
            // Tapping the gem's own icon brings its combine back and takes the stage list away.
            run.Tap("SubItemIcons0");
            HostRun.Frames(10);
            screen = run.Screen();
            Assert.Contains("CombineCost \"Combine cost: 100\"", screen);
            Assert.DoesNotContain("StageName \"1-1\"", screen);
        }
    }

    [Fact]
    public void Rank_up_makes_the_hero_stronger_than_he_was_with_the_gear_it_uses_up()
    {
        using (HostRun run = HostRun.InLobby())
        {
            Hero mage = Singleton<MainPlayer>.Instance.GetHeroByID(10201);
            run.Tap("MenuPanel/Hero");
            HostRun.Frames(10);
            run.Tap("Cell2");
            HostRun.Frames(10);
            run.Tap("RankUpButton");
            HostRun.RunUntil(() => mage.m_listEquipment.TrueForAll(e => e.m_bEquip));
            // HP and power are read after the first tap has filled every slot and before the rank
            // rises. The rank-up window must show exactly these numbers as the old values.
            int hp = mage.HP;
            int power = mage.Power;
            run.Tap("RankUpButton");
            HostRun.RunUntil(() => mage.m_iRank == 2);
            HostRun.Frames(5);
            string screen = run.Screen();
            Assert.Contains("HPOldValue \"" + hp + "\"", screen);
            Assert.Contains("PowerOldValue \"" + power + "\"", screen);
            Assert.True(mage.HP > hp);
            Assert.True(mage.Power > power);
        }
    }

    [Fact]
    public void A_star_costs_the_soul_items_of_the_star_and_too_few_are_refused()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            Hero mage = player.GetHeroByID(10201);
            run.Tap("MenuPanel/Hero");
            HostRun.Frames(10);
            run.Tap("Cell2");
            HostRun.Frames(5);
            run.Tap("StarUpButton");
            // The first star spends every soul item of 10201 held, leaving 0.
            HostRun.RunUntil(() => mage.m_iStar == 2);
            HostRun.Frames(5);
            Assert.Equal(0, player.GetSoulItemAmount(10201));
            Assert.Contains("UIHeroStarUp", run.Screen().Split('\n')[1]);

            // The next star costs 50 of them.
            run.Tap("UIHeroStarUp/CloseButton");
            HostRun.Frames(5);
            // The second tap is checked with no wait: the star stays 2 and the refusal label is
            // already on screen.
            run.Tap("StarUpButton");
            Assert.Equal(2, mage.m_iStar);
            Assert.Contains("Label \"Not enough soul stones\"", run.Screen());
        }
    }

    [Fact]
    public void A_worn_part_is_enchanced_with_the_materials_chosen_and_none_chosen_is_refused()
    {
        using (HostRun run = HostRun.InLobby())
        {
            Hero knight = Singleton<MainPlayer>.Instance.GetHeroByID(10101);
            run.Tap("MenuPanel/Enchance");
            HostRun.Frames(10);
            run.Tap("EquipmentParent0/Equipment/m_Button");
            // No material is chosen yet, so the next EnchanceButton tap must be refused.
            run.Tap("SelectMaterial");
            HostRun.Frames(5);
            run.Tap("EnchanceButton");
            Assert.Contains("Label \"Choose the materials first\"", run.Screen());
            // The part's rolled strength and agility rise by enchance's 10% at +1, then 20% at +2.
            Assert.Contains("Strength[ff8328]+6\n[5DFF00](+0)→(+0.5)", run.Screen());
            // Choosing the first material is enough for the enchance to go through and take the
            // worn part to +1.
            run.Tap("Material0");
            run.Tap("EnchanceButton");
            HostRun.RunUntil(() => knight.m_listParts[0].m_iLevel == 1);
            HostRun.Frames(5);
            Assert.Contains("EquipmentPlus \"[FF00ED]+1", run.Screen());
            Assert.Contains("Strength[ff8328]+6\n[5DFF00](+0.5)→(+1)", run.Screen());
            // An item without attributes, a chip, gains no power at +1.
            Assert.Equal(0, new Item(60001).GetEnchancePower(knight.MainItemAttr(), 1));
        }
    }

    [Fact]
    public void Enhance_marks_the_hero_chosen_alone()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Enchance");
            HostRun.Frames(10);
            // GameObject.Find returns only active objects, so finding m_Select shows whether the
            // marker is visible. After the second hero is tapped, the first one's marker must be
            // gone.
            run.Tap("m_Wrap/-1/0/HeroIcon/m_Button");
            HostRun.Frames(5);
            Assert.NotNull(GameObject.Find("m_Wrap/-1/0/HeroIcon/m_Select"));
            run.Tap("m_Wrap/0/0/HeroIcon/m_Button");
            HostRun.Frames(5);
            Assert.Null(GameObject.Find("m_Wrap/-1/0/HeroIcon/m_Select"));
            Assert.NotNull(GameObject.Find("m_Wrap/0/0/HeroIcon/m_Select"));
        }
    }

    [Fact]
    public void A_melting_slot_offers_the_bags_parts_and_the_one_picked_fills_it()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Item");
            HostRun.Frames(10);
            run.Tap("UIMelting");
            HostRun.Frames(5);
            run.Tap("m_IconParents0/ItemSlot");
            HostRun.Frames(5);
            // Every bag item of type NewEquip must appear once as a list icon. Icons are counted
            // only if they have an Amount sibling and an Equipment set, which leaves out the slot
            // icons.
            Assert.Equal(Singleton<MainPlayer>.Instance.GetItemLists().Count(item => item.Type == ItemType.NewEquip),
                Object.FindObjectsOfType<UIEquipment>().Count(icon => icon.transform.parent.Find("Amount") != null && icon.Equipment != null));
            // The first slot's part is taken out, and the sixth of the list goes in.
            run.Tap("m_IconParents0/Equipment/m_Button");
            run.Tap("m_Wrap/0/5/Equipment/m_Button");
            // The picked part's ID is read before the confirm closes the list.
            string picked = GameObject.Find("m_Wrap/0/5/Equipment").GetComponent<UIEquipment>().Equipment.ID;
            run.Tap("UIMeltingSelect/m_ConfirmButton");
            HostRun.Frames(10);
            // After the confirm, the first ItemSlot under UIMelting holds the picked part.
            Assert.Equal(picked, ((UIMelting)Object.FindObjectOfType(typeof(UIMelting))).GetComponentInChildren<ItemSlot>().ItemID);
        }
    }

    [Fact]
    public void Melting_the_four_white_equipment_turns_them_into_melting_money()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            run.Tap("MenuPanel/Item");
            HostRun.Frames(10);
            run.Tap("UIMelting");
            HostRun.Frames(5);
            // The first slot comes already filled with 04000200 when the window opens.
            Assert.Equal("04000200", ((UIMelting)Object.FindObjectOfType(typeof(UIMelting))).GetComponentInChildren<ItemSlot>().ItemID);
            run.Tap("m_ConfirmButton");
            // The four white parts melt into 1040 of melting money, and both IDs leave the bag.
            HostRun.RunUntil(() => player.MeltingMoney == 1040);
            Assert.Equal(0, player.GetItemAmountByID("04000200"));
            Assert.Equal(0, player.GetItemAmountByID("04000500"));
        }
    }

    [Fact]
    public void The_fetter_stages_list_the_owned_heroes_with_a_stage_closed_without_its_activity()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/FetterStage");
            HostRun.Frames(10);
            string screen = run.Screen();
            Assert.Contains("m_LevelName \"Trial of the Knight\"", screen);
            Assert.Contains("m_LevelName \"Trial of the Mage\"", screen);
            // At least one stage is shown as closed because its activity is not running.
            Assert.Contains("m_NoOpen", screen);
            run.Tap("Cell0");
            // Tapping a cell must not bring up the difficulty window.
            Assert.DoesNotContain("UISelectDifficult", run.Screen().Split('\n')[1]);
            // Intelligence leaves the Mage alone: the cells past him stay hidden.
            run.Tap("m_Classification3");
            // After sixty frames only the Mage's trial is still listed, so cells past him are not
            // read as shown.
            HostRun.Frames(60);
            Assert.Equal(new[] { "Trial of the Mage" }, Regex.Matches(run.Screen(), "m_LevelName \"([^\"]*)\"").Select(m => m.Groups[1].Value));
        }
    }

    [Fact]
    public void The_heros_fetters_loaded_at_login_level_up_for_soul_items_and_rank_up_for_materials()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // The Knight's first fetter, taken before the taps. Its Level and Rank are watched on
            // this same object after the replies.
            Fetter fetter = Singleton<MainPlayer>.Instance.fetterManager.FetterRecord[10101][0];
            run.Tap("MenuPanel/Hero");
            HostRun.Frames(10);
            run.Tap("Cell1");
            HostRun.Frames(10);
            run.Tap("FetterButton");
            run.Tap("_grid/UIHeroFetterItem/levelUpBtn");
            run.Tap("OKBtn");
            // The level-up spends soul items 20101 down to 5, and the fetter's attribute then
            // reads 3%.
            HostRun.RunUntil(() => fetter.Level == 2);
            Assert.Equal(5, Singleton<MainPlayer>.Instance.GetItemAmountByID(20101));
            Assert.Contains("mfetterLvAttr \"3%\"", run.Screen());
            run.Tap("_grid/UIHeroFetterItem/rankUpBtn");
            HostRun.Frames(10);
            run.Tap("UPBtn");
            // The rank-up spends materials 20201 down to 15.
            HostRun.RunUntil(() => fetter.Rank == 2);
            Assert.Equal(15, Singleton<MainPlayer>.Instance.GetItemAmountByID(20201));
            // The Warrior's row: not owned, in words.
            Assert.DoesNotContain("UI80133", run.Screen());
            Assert.Contains(Localization.Get("UI80133"), run.Screen());
            // Rank 3 needs the Mage (1 star) at 2 stars: the colour green and its level 2.
            run.Tap("_grid/UIHeroFetterItem/rankUpBtn");
            Assert.Contains("Label \"The hero needs star level [00FF00]Green2 first.\"", run.Screen());

            // Level 3 needs the Mage (rank 1, "+0" on its card) at rank 2, which its card names "+1".
            run.Tap("_grid/UIHeroFetterItem/levelUpBtn");
            Assert.Contains("mheroRank \"+0\"", run.Screen());
            // The refusal must be UI80138 formatted with 1, and that text must contain +1, the way
            // the card names rank 2.
            Assert.Contains("Label \"" + string.Format(Localization.Get("UI80138"), 1) + "\"", run.Screen());
            Assert.Contains("+1", string.Format(Localization.Get("UI80138"), 1));
        }
    }

    [Fact]
    public void A_fetter_past_level_and_rank_2_reads_its_rows_up_to_the_limits()
    {
        // A copy of the stand-in whose bond is at level 3 and rank 3.
        string folder = HostRun.ServerCopy();
        string data = System.IO.Path.Combine(folder, "replies", "game", "player", "getfetterdata.json");
        // The replace changes only text written exactly as "Rank": 1, "Level": 1. If the spacing
        // differs, the copy stays at level and rank 1.
        System.IO.File.WriteAllText(data, System.IO.File.ReadAllText(data).Replace("\"Rank\": 1, \"Level\": 1", "\"Rank\": 3, \"Level\": 3"));
        try
        {
            using (HostRun run = HostRun.InLobby(serverFolder: folder))
            {
                // Level 3's HP 10.5%; with the Mage at rank 3 a level-up costs 15 of the Knight's 10 soul
                // items; the rank-up needs the Mage (1 star) at 3 stars.
                run.Tap("MenuPanel/Hero");
                HostRun.Frames(10);
                run.Tap("Cell1");
                HostRun.Frames(10);
                // The Mage's rank is set straight on the lobby's Hero before the fetter window
                // opens, so the window reads rank 3 without a server round trip.
                Singleton<MainPlayer>.Instance.GetHeroByID(10201).m_iRank = 3;
                run.Tap("FetterButton");
                HostRun.Frames(10);
                Assert.Contains("mfetterLvAttr \"10.5%\"", run.Screen());
                run.Tap("_grid/UIHeroFetterItem/levelUpBtn");
                Assert.Contains("Level up the fetter for 15 of", run.Screen());
                run.Tap("OKBtn");
                // The level-up needs 15 soul items, the Knight holds 10, so it is refused.
                Assert.Contains("Label \"Not enough materials.\"", run.Screen());
                run.Tap("_grid/UIHeroFetterItem/rankUpBtn");
                Assert.Contains("Label \"The hero needs star level [00BBFF]Blue3 first.\"", run.Screen());
            }
        }
        finally
        {
            // The copy is removed recursively in finally, whether or not the run's checks passed.
            System.IO.Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void Fast_sell_sells_the_equipment_of_the_chosen_colours_for_their_price()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            run.Tap("MenuPanel/Item");
            HostRun.Frames(10);
            run.Tap("Btn_FastSell");
            // The first OK keeps the colour choice the window offers, and the second window shows
            // the total for the chosen parts.
            run.Tap("UIItemOnFastSell/Btn_OK");
            HostRun.Frames(5);
            // The one white (rank-digit 01) part: twice its sell price of 5.
            Assert.Contains("Label_Price \"10\"", run.Screen());
            run.Tap("UIItemOnFastSell2/Btn_OK");
            HostRun.RunUntil(() => player.Coin == 500000 + 10);
            // Only the chosen colour is sold: 04000601 is gone, while 04000200 still has its one.
            Assert.Equal(0, player.GetItemAmountByID("04000601"));
            Assert.Equal(1, player.GetItemAmountByID("04000200"));
            // A second fast sell has nothing to sell: the refusal's button reads "Confirm".
            HostRun.Frames(10);
            run.Tap("Btn_FastSell");
            run.Tap("UIItemOnFastSell/Btn_OK");
            HostRun.Frames(5);
            run.Tap("UIItemOnFastSell2/Btn_OK");
            Assert.Contains("OKText \"Confirm\"", run.Screen());
        }
    }

    [Fact]
    public void Chips_in_the_backpack_combine_into_the_item_they_make()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            run.Tap("MenuPanel/Item");
            HostRun.Frames(10);
            // Chips are listed under the Scroll tab; the backpack has no Chip tab.
            Assert.DoesNotContain("Btn_Chip", run.Screen());
            run.Tap("Btn_Scroll");
            HostRun.Frames(5);
            run.Tap("ItemDetailBtn");
            HostRun.Frames(5);
            string screen = run.Screen();
            // 50 chips held over the 2 a combine needs.
            Assert.Contains("Label_Amount \"50/2\"", screen);
            // The price shown is the gear's, which is taken; no badge shows before a combine.
            Assert.Contains("Label_Price \"100\"", screen);
            Assert.DoesNotContain("Combine_Error", screen);
            Assert.DoesNotContain("Combine_Success", screen);
            run.Tap("UIItemOnCombine/Btn_Ok");
            // One combine raises the gems from 5 to 6, at two chips and 100 coins.
            HostRun.RunUntil(() => player.GetItemAmountByID(30001) == 6);
            Assert.Equal(48, player.GetItemAmountByID(60001));
            Assert.Equal(500000u - 100, player.Coin);
        }
    }

    [Fact]
    public void The_last_chips_combined_read_0_and_the_next_tap_shows_the_error()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            // Removing 48 of the 50 chips leaves exactly two, enough for a single combine.
            player.DeleteItem(60001, 48);
            run.Tap("MenuPanel/Item");
            HostRun.Frames(10);
            run.Tap("Btn_Scroll");
            HostRun.Frames(5);
            run.Tap("ItemDetailBtn");
            HostRun.Frames(5);
            run.Tap("UIItemOnCombine/Btn_Ok");
            HostRun.RunUntil(() => player.GetItemAmountByID(30001) == 6);
            HostRun.Frames(60);
            // After that combine the label reads 0/2, and the next tap shows the UI50013 error
            // without adding a gem.
            run.Tap("UIItemOnCombine/Btn_Ok");
            string screen = run.Screen();
            Assert.Contains("Label_Amount \"0/2\"", screen);
            Assert.Contains("Msg_Error \"" + Localization.Get("UI50013") + "\"", screen);
            Assert.DoesNotContain("Combine_Success", screen);
            Assert.Equal(6, player.GetItemAmountByID(30001));
        }
    }

    [Fact]
    public void Combining_takes_each_material_times_the_count_combines_missing_materials_first_and_refuses_without_them()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            // 30001 is two 60001 and 100 coins a piece; 3 of them from 50 chips.
            Dictionary<string, int> need = new Dictionary<string, int>();
            long cost = 0;
            // Three gems need three combines at 100 each, so the cost is 300 and need records 3 of
            // 30001.
            Assert.True(player.IsItemCombineDictCost("30001", 3, false, ref need, ref cost));
            Assert.Equal(3, need["30001"]);
            Assert.Equal(300, cost);
            // With only 5 chips free, two of three are combinable.
            Dictionary<string, int> planned = new Dictionary<string, int> { { "60001", 5 } };
            need.Clear();
            int intCost = 0;
            // The planned chips cap what is free: 3 gems need 6 chips, only 5 are left, so the
            // check fails.
            Assert.False(player.IsItemCombineDictCost("30001", 3, false, ref need, ref intCost, ref planned));
            Assert.False(player.IsItemCombine("60001"));
            // 26 gems would need 52 chips, more than the 50 held.
            Assert.False(player.IsItemCombine("30001", 26));

            bool? combined = null;
            player.CombineItem(30001, ok => combined = ok);
            HostRun.RunUntil(() => combined != null);
            Assert.True(combined);
            Assert.Equal(6, player.GetItemAmountByID(30001));
            Assert.Equal(48, player.GetItemAmountByID(60001));
            Assert.Equal(500000u - 100, player.Coin);

            player.DeleteItem(60001, 47);
            combined = null;
            player.CombineItem(30001, ok => combined = ok);
            // No wait is needed: with 1 chip left, below the 2 a gem needs, the callback has
            // already set false before the next line.
            Assert.False(combined);
            Assert.Equal(6, player.GetItemAmountByID(30001));
        }
    }

    [Fact]
    public void Selling_from_the_backpack_pays_the_price_times_the_amount_chosen()
    {
        string folder = HostRun.ServerCopy();
        string reply = Path.Combine(folder, "replies", "game", "player", "sellitem.json");
        // Error code 1 makes the sale fail. The run reads this file when the sale is sent.
        File.WriteAllText(reply, "{\"errorcode\": 1}");
        try
        {
            using (HostRun run = HostRun.InLobby(serverFolder: folder))
            {
                MainPlayer player = Singleton<MainPlayer>.Instance;
                run.Tap("MenuPanel/Item");
                HostRun.Frames(10);
                run.Tap("Btn_Equip");
                HostRun.Frames(5);
                run.Tap("ItemSellButton");
                HostRun.Frames(5);
                // The first equipment shown is one of five; Add raises the amount to 2, Max to all five.
                run.Tap("Btn_Add");
                // The amount goes from 1 to 2, and two at 10 each is 20.
                Assert.Contains("Label_Earn_Money \"20\"", run.Screen());
                // A sale the server refuses pays nothing and keeps the items.
                run.Tap("Btn_OK");
                // The loading box is shown while the sale is out. Its going away marks the refused
                // reply.
                Assert.NotNull(Object.FindObjectOfType<UILoadingBox>());
                HostRun.RunUntil(() => Object.FindObjectOfType<UILoadingBox>() == null);
                Assert.Equal(500000u, player.Coin);
                Assert.Equal(5, player.GetItemAmountByID(30006));
                // The reply becomes a plain success before the second OK, with the sell window
                // still open at amount 2.
                File.WriteAllText(reply, "{}");
                run.Tap("Btn_OK");
                HostRun.RunUntil(() => player.Coin == 500000 + 20);
                // 5 − 2 = 3 of 30006 are left, and 20 coins are paid.
                Assert.Equal(3, player.GetItemAmountByID(30006));
            }
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void An_exp_item_fed_to_a_hero_in_the_backpack_raises_his_exp_and_is_spent()
    {
        using (HostRun run = HostRun.InLobby())
        {
            MainPlayer player = Singleton<MainPlayer>.Instance;
            Hero knight = player.GetHeroByID(10101);
            run.Tap("MenuPanel/Item");
            HostRun.Frames(10);
            run.Tap("Btn_Consum");
            HostRun.Frames(5);
            run.Tap("0/button1");
            run.Tap("ItemDetailBtn");
            HostRun.Frames(5);
            Assert.Contains("HeroName \"Knight\"", run.Screen());
            // One tap feeds one exp item: the Knight's exp becomes 60, and 50101 goes from 10 to
            // 9.
            run.Tap("HeroExpGridCtrls0/button0");
            HostRun.Frames(5);
            Assert.Equal(60, knight.m_iEXP);
            Assert.Equal(9, player.GetItemAmountByID(50101));
            run.Tap("UIItemOnExp/Btn_Close");
            // Waits until the exp window is no longer on top after its close.
            HostRun.RunUntil(() => !run.Screen().Split('\n')[1].Contains("UIItemOnExp"));
        }
    }

    [Fact]
    public void The_team_power_level_rises_when_the_heroes_power_fills_its_exp()
    {
        using (HostRun run = HostRun.InLobby())
        {
            run.Tap("MenuPanel/Hero");
            HostRun.Frames(10);
            MainPlayer player = Singleton<MainPlayer>.Instance;
            Assert.Equal(1, player.teamPowerLevel);
            run.Tap("m_LevelUpButton");
            HostRun.RunUntil(() => player.teamPowerLevel == 2);
            HostRun.Frames(5);
            string screen = run.Screen();
            Assert.Contains("UITeamPowerLevelUp", screen.Split('\n')[1]);
            Assert.Contains("m_NewVit \"[ffff00]" + Localization.Get("UI2004") + "[00ff00]+500\"", screen);
            // Level 1's 500 is taken off and level 2 takes its own 1000, which the heroes' power doesn't fill.
            run.Tap("UITeamPowerLevelUp/m_Button");
            HostRun.Frames(5);
            // The exp shown is the heroes' total (maxTeamPower plus HeroCountTeamPower) less level
            // 1's 500, over level 2's 1000.
            Assert.Contains("m_Exp \"" + (player.maxTeamPower + player.HeroCountTeamPower - 500) + "/1000\"", run.Screen());
            run.Tap("m_LevelUpButton");
            // Thirty frames after a tap that falls short, the level must still be 2.
            HostRun.Frames(30);
            Assert.Equal(2, player.teamPowerLevel);
        }
    }

    [Fact]
    public void Attributes_grow_with_level_and_equipment_and_power_sums_them_and_the_skills()
    {
        using (HostRun run = HostRun.InLobby())
        {
            Hero hero = new Hero(10101, 1, 3, 1);
            // HeroAttribute's 10.00 plus the star's growth (1.50, 1.20) for two levels.
            Assert.Equal(1300, hero.OriSTR);
            Assert.Equal(1240, hero.OriAGI);
            // HP 500.00, main STR: STR 13 * 2 + STR 13 * 4 + VIT 12.60 * 8 + AGI 12.40 * 2.
            Assert.Equal(70360, hero.HP);
            int power = hero.Power;
            float ad = hero.GetOneTypeHeroAttrbute(ItemAttribute.AD, false);

            // Setting the flag alone, without any server call, is enough for the slot's AD to
            // count.
            hero.m_listEquipment[0].m_bEquip = true;
            // Its AD 10.00 counts one for one in the ATK power.
            Assert.Equal(ad + 10, hero.GetOneTypeHeroAttrbute(ItemAttribute.AD, false));
            Assert.Equal(power + 10, hero.Power);
            hero.m_iSkillLevel[0] += 2;
            // Each skill level added raises power by AddHeroSkillPower, so two levels add twice
            // that.
            Assert.Equal(power + 10 + 2 * CommonData.Instance.AddHeroSkillPower, hero.Power);

            // Team level 2's 5.00 of each attribute count for power as a hero's own do; the first level, 1, gives none.
            Dictionary<ItemAttribute, int> team = Hero.GetTeamPowerAttr(2);
            Assert.Equal(500, team[ItemAttribute.Vit]);
            // The team bonus is run through the same power functions as a hero's own attributes,
            // here with strength as his main attribute.
            Assert.Equal((int)Hero.GetPowerByDict(Hero.GetFixedAttrForPower(HeroData.EMainAttr.Str, team), ItemAttribute.Str),
                hero.GetLevelTeamAddPower(2));
            Assert.True(hero.GetLevelTeamAddPower(2) > 0);
            Assert.Equal(0, hero.GetLevelTeamAddPower(1));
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
            // With the cap at 4, the 1000 exp only reaches level 4, and whatever is over is
            // dropped, leaving 0.
            Assert.True(hero.AddExp(1000, 4));
            Assert.Equal(4, hero.m_iLevel);
            Assert.Equal(0, hero.m_iEXP);
            // At the cap, further exp is refused and his exp stays 0.
            Assert.False(hero.AddExp(10, 4));
            Assert.Equal(0, hero.m_iEXP);
        }
    }

    [Fact]
    public void Stars_map_to_colour_steps_white_to_gold()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // Star 0 and star 1 both map to step 0, and star 3 to step 2.
            Assert.Equal(0, Hero.StarRank(0));
            Assert.Equal(0, Hero.StarRank(1));
            Assert.Equal(2, Hero.StarRank(3));
            Assert.Equal(4, Hero.StarRank(5));
            // Stars 5 and 7 both give step 4, so no star checked goes past it.
            Assert.Equal(4, Hero.StarRank(7));
            Assert.Equal("blue", CommonData.Instance.GetHeroStarColorString(3));
            Assert.Equal("HeroFrame_gold", Hero.GetHeroStarTextureName(5));
            // Rank 3 is the second step of green, rank 7 the first of purple.
            Hero hero = new Hero(10101, 3, 1, 1);
            Assert.Equal("[00FF00]Knight+1[-]", hero.ColorNamePlus());
        }
    }
}
