// The prefabs: Unity loads them from the project's assets, which are not here. Each is a blank GameObject
// built when the code first loads its path, carrying the component the loading code asks for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Prefabs
{
    // Any class of the game names its assembly.
    private static readonly Assembly s_game = typeof(AreaInfo).Assembly;

    // Window prefabs by the path their GetPath() gives.
    private static readonly Dictionary<string, Type> s_windows = new Dictionary<string, Type>();

    // Prefabs not named after the component that the loading code asks of them.
    private static readonly Dictionary<string, Type> s_components = new Dictionary<string, Type>
    {
        { "Font/NormalFont", typeof(UIFont) },
        { "UILocal/Prefabs/fight_start_en", typeof(Animation) },
        { "UILocal/Prefabs/HUD_Bottom", typeof(HUDMissionInfo) },
        { "UILocal/Prefabs/FinalDialog", typeof(HUDRecheckQuitGame) },
        { "UILocal/Prefabs/UILoading", typeof(UILoadingBox) },
        { "Table/BscJsonContainer", typeof(TextAssetCollector) },
        { "UILocal/Common/HeroIcon", typeof(UIHeroIcon) },
        { "UILocal/Prefabs/HUD_EasyJoystick", typeof(EasyJoystickAdapter) },
        { "UILocal/Prefabs/HUD_GamePadButton", typeof(HUDGamepadButton) },
        { "UILocal/Prefabs/HUD_PlayerStats", typeof(HUDCharacterState) },
        { "UILocal/Prefabs/HUD_EnemyPlayerStats", typeof(HUDCharacterState) },
        { "UILocal/Prefabs/HUD_LevelInfo", typeof(HUDLevelInfo) },
        { "UILocal/Prefabs/HUD_Rewards", typeof(HUDPlayerRewards) },
        { "UILocal/Prefabs/HUD_LevelOption", typeof(HUDLevelOption) },
        { "UILocal/Prefabs/HUD_ARAM_PauseDialog", typeof(HUDARAMDialog) },
        { "UILocal/Prefabs/HUD_Rune_PauseDialog", typeof(HUDRunePauseDialog) },
        { "UILocal/Prefabs/HUD_ComboTip", typeof(HUDCombo) },
        { "PvpSyncObj", typeof(NetworkRemoteCharacter) },
        // The arena's rules, which UIPVP opens at this path.
        { "UILocal/Prefabs/PVP/PVPExplain", typeof(UIPVPExplain) },
        { "UILocal/Prefabs/UIMineTeamSingle", typeof(UITeam) },
        { "UILocal/Prefabs/UIMineWorldTeam", typeof(UITeam) },
        { "UILocal/HUD/HUD_HPBar", typeof(HUDHPBarSprite) },
        { "UILocal/HUD/HUD_BossHPBar", typeof(HUDBossHPBarSprite) },
        { "UILocal/HUD/HUD_TargetRadarSprite", typeof(UISprite) },
        { "UILocal/HUD/HUD_ChestRadarSprite", typeof(UISprite) },
        { "UILocal/Prefabs/WindowDialog2", typeof(WindowDialog) },
        // The level gifts' windows at the paths that their openers name (UILimitGift, PlayerLevelGift).
        { "UILocal/Prefabs/UILevelGiftNew", typeof(UILevelGift) },
        { "UILocal/Prefabs/UILevelGiftNew2", typeof(UILevelGift) },
        { "UILocal/Prefabs/UILimitGiftNew", typeof(UILimitGift) },
        { "UILocal/SFX/sfx_diamondReward", typeof(UIPanel) },
        { "UILocal/SFX/sfx_copperrReward", typeof(UIPanel) },
        { "UILocal/Prefabs/Gacha/summon_sliver", typeof(Animation) },
        { "UILocal/Prefabs/Gacha/summon_gold", typeof(Animation) },
        { "UILocal/Prefabs/Gacha/summon_Soul", typeof(Animation) },
        { "UILocal/Prefabs/LobbyUILoading01", typeof(UIPanel) },
        { "UILocal/Prefabs/LobbyUILoading02", typeof(UIPanel) },
        { "UILocal/Prefabs/LobbyUILoading03", typeof(UIPanel) },
        { "UILocal/Prefabs/Battle/Stage_1001", typeof(UIBattleStageInfo) },
        { "UILocal/Prefabs/Battle/Stage_2001", typeof(UIBattleStageInfo) },
        { "UILocal/HUD/HUD_QTE_2S", typeof(HUDQTE) },
        { "UILocal/HUD/HUD_QTE_combo", typeof(HUDQTE) },
        { "UILocal/HUD/HUD_QTE_Slash", typeof(HUDQTE) },
        { "UILocal/Prefabs/TreasureInfo", typeof(HUDTreasureInfo) },
        { "Model/Dobject/ARAM_Tower", typeof(TrapController) },
        { "Model/Dobject/ARAM_Nexus", typeof(DObjectController) },
        { "Model/Dobject/Rune", typeof(RuneSetting) },
        { "UILocal/Prefabs/HUD_ARAM", typeof(HUDARAMInfo) },
        { "UILocal/Prefabs/HUD_Mine", typeof(HUDARAMInfo) },
        // The rune wars' reward window, which both open at this path.
        { "UILocal/Prefabs/Runes/UIRunesWorldWarReward_2", typeof(UIRunesWorldWarReward) },
        // The rune help, which UIRelicOnRune opens at the path UIRelicRule gives for its rune type.
        { "UILocal/Prefabs/Relic/UIRuneRule", typeof(UIRelicRule) },
        // The cave's window carries the special instances' window that its slots look for.
        { "UILocal/Prefabs/Battle/UICaveInstance", typeof(UISpeciaInstance) },
    };

    // Prefabs carrying more components than the one their path names, which the code asks of them.
    private static readonly Dictionary<string, Type[]> s_more = new Dictionary<string, Type[]>
    {
        { "UILocal/Prefabs/HUD_BasePagePanel", new[] { typeof(HUDGameUI), typeof(UIPanel) } },
        { "UILocal/Prefabs/Battle/UILoading", new[] { typeof(UILoading), typeof(UIPanel) } },
        { "UILocal/Prefabs/PVP/UIAram_loading", new[] { typeof(UIAram_loading), typeof(UIPanel) } },
        { "UILocal/Prefabs/HUD_Signpost", new[] { typeof(WorldToScreenTrans), typeof(LeaderArrow2) } },
        { "UILocal/Prefabs/Shop/UIBlock_Shop", new[] { typeof(UIBlock_Shop), typeof(UIButton) } },
        { "UILocal/Prefabs/Battle/UIBattleGuildSlot", new[] { typeof(UIBattleGuildSlot), typeof(UIGuildInstanceList) } },
        { "UILocal/Common/HeroIcon", new[] { typeof(UIHeroIcon), typeof(BoxCollider) } },
        { "UILocal/Prefabs/UIHeroStarUp", new[] { typeof(UIHeroStarUp), typeof(UIButton) } },
        // The level-up and unlock windows close on a tap anywhere on them.
        { "UILocal/Prefabs/UILevelUp0714", new[] { typeof(UILevelUp), typeof(UIButton) } },
        { "UILocal/Prefabs/UISystemOpen", new[] { typeof(UISystemOpen), typeof(UIButton) } },
        { "UILocal/Prefabs/NewStaminaInfo", new[] { typeof(StaminaInfo), typeof(UIPanel) } },
        { "UILocal/Prefabs/Boss/UIBossStamina", new[] { typeof(UIBossStamina), typeof(UIPanel) } },
        // The free stamina's window is a panel of its own (the activity quests embed it, setting its depth).
        { "UILocal/Prefabs/UIFreeStamina", new[] { typeof(UIFreeStamina), typeof(UIPanel) } },
        { "UILocal/SFX/sfx_diamondReward", new[] { typeof(Animation) } },
        { "UILocal/SFX/sfx_copperrReward", new[] { typeof(Animation) } },
        { "UILocal/Prefabs/UIQuestData", new[] { typeof(UIQuestData), typeof(UISprite) } },
        { "UILocal/Prefabs/Relic/UIRelicLvR", new[] { typeof(Animation) } },
        { "UILocal/Prefabs/Relic/UIRelicStarR", new[] { typeof(Animation) } },
        { "UILocal/Prefabs/Relic/UIRelicRankUPR", new[] { typeof(Animation) } },
        { "UILocal/Prefabs/ItemSlot", new[] { typeof(ItemSlot), typeof(BoxCollider), typeof(UIDragScrollView) } },
        { "UILocal/Prefabs/Battle/Trophy", new[] { typeof(RaidsRewardCtrl), typeof(UIWidget), typeof(BoxCollider) } },
        { "UILocal/Prefabs/Battle/RaidsSuccess", new[] { typeof(UIWidget), typeof(BoxCollider) } },
        { "UILocal/Prefabs/Battle/RaidsAdditionalReward", new[] { typeof(RaidsExAdd), typeof(UIWidget), typeof(BoxCollider) } },
        { "Model/Dobject/ARAM_Tower", new[] { typeof(BoxCollider) } },
        { "Model/Dobject/ARAM_Nexus", new[] { typeof(BoxCollider) } },
        { "Model/Dobject/Rune", new[] { typeof(BoxCollider) } },
        { "UILocal/Prefabs/UIARAMResult", new[] { typeof(UIARAMResult), typeof(Animation) } },
        // The rune wars' guide carries its two pages on the log's class, which its openers ask for them.
        { "UILocal/Prefabs/Runes/UIRunesWorldWarExplan", new[] { typeof(UIRunesWorldWarLog) } },
    };

    // Prefabs whose children the inspector sets up further: buttons that carry a UIButton, and
    // dialogs and overlays that wait hidden until the code shows them.
    private static readonly Dictionary<string, Action<GameObject>> s_setup = new Dictionary<string, Action<GameObject>>
    {
        { "UILocal/Prefabs/Battle/Stage_1001", go => StagePrefabs.StageMap(go, 3) },
        { "UILocal/Prefabs/Battle/Stage_2001", go => StagePrefabs.StageMap(go, 1) },
        // The story box's text is as wide as the box, so its typed lines wrap at that width, not at each word.
        { "UILocal/Prefabs/UIAVG", go => go.GetComponent<UIAVG>()._main_Text2.width = 800 },
        // The enhance window's and the melting choice's lists scroll down (their wraps stand in the scroll views).
        { "UILocal/Prefabs/UIEnchance", go => WrapRows(go.GetComponent<UIEnchance>().m_Scroll, go.GetComponent<UIEnchance>().m_Wrap) },
        { "UILocal/Prefabs/UIMeltingSelect", go => WrapRows(go.GetComponent<UIMeltingSelect>().m_Scroll, go.GetComponent<UIMeltingSelect>().m_Wrap) },
        // The hero card's part buttons, one a part of HeroParts (Head ... Accessories), each handing its key to its window's ShowPartList.
        { "UILocal/Prefabs/UIHeroData", go =>
            {
                string[] parts = { "Head", "Body", "Shoes", "RightHand", "LeftHand", "Accessories" };
                for (int i = 0; i < parts.Length; i++)
                {
                    int part = i;
                    Build(go.GetComponent<UIHeroData>().HeroCardUI.gameObject, parts[i], typeof(UIButton)).GetComponent<UIButton>().onClick
                        .Add(new EventDelegate(() => UIButton.current.GetComponentInParent<UIHeroData>().ShowPartList(part)));
                }
            }
        },
        // The swap's worn side shows plain values: its arrows, which the code leaves alone, wait hidden.
        { "UILocal/Prefabs/UIHeroItemConfirm", go => { UIHeroItemConfirm c = go.GetComponent<UIHeroItemConfirm>(); Hide(c.NowATKArrow, c.NowDEFArrow, c.NowHEALArrow); } },
        // The dialog's coin icons (one a currency, WindowDialog.ShowCoinIcon) wait hidden until a spend shows its coin.
        { "UILocal/Prefabs/WindowDialog", go => Hide(go.GetComponent<WindowDialog>().CoinIcon.ToArray()) },
        { "UILocal/Prefabs/WindowDialog2", go => Hide(go.GetComponent<WindowDialog>().CoinIcon.ToArray()) },
        // The gacha's card templates wait hidden: a reveal shows each card's copy in its turn (UIGacha.CardAction).
        { "UILocal/Prefabs/Gacha/UIGacha", go => { UIGacha g = go.GetComponent<UIGacha>(); Hide(g.card_White, g.card_Green, g.card_Blue, g.card_Purple, g.card_Gold); } },
        { "Model/drop/drop_money", WorldPrefabs.DropModel },
        { "Model/drop/drop_equip_white", WorldPrefabs.DropModel },
        { "Model/drop/drop_money_loop", WorldPrefabs.DropModel },
        // The ARAM buildings drop nothing (Unity serializes their list of drop vessels empty).
        // The tower's reach (its trigger box, serialized in Unity), which the ARAM AI takes as the range around it.
        { "Model/Dobject/ARAM_Tower", go => { go.GetComponent<DObjectController>().VesselIndexs = new List<int>(); go.GetComponent<TrapController>().triggerBox = new Bounds(Vector3.zero, new Vector3(6f, 2f, 6f)); } },
        { "Model/Dobject/ARAM_Nexus", go => go.GetComponent<DObjectController>().VesselIndexs = new List<int>() },
        // The mine battle's rune: its monster's numbers, and how far a hit moves the occupation.
        { "Model/Dobject/Rune", go => { go.GetComponent<RuneSetting>().monsterID = 1000001; go.GetComponent<RuneSetting>().conversionRate = 100; } },
        // The rune help's prefab is of the rune type.
        { "UILocal/Prefabs/Relic/UIRuneRule", go => go.GetComponent<UIRelicRule>().m_eRuleType = RuleEnum.Rune },
        { "UILocal/Prefabs/Battle/UIBattle", StagePrefabs.StarReward },
        { "UILocal/Prefabs/Battle/UILevelInfo", StagePrefabs.LevelInfo },
        { "UILocal/Prefabs/Mail/UIMailBox", StagePrefabs.MailBox },
        { "UILocal/Prefabs/Mail/UIMail", StagePrefabs.Mail },
        { "UILocal/Prefabs/UIQuest", StagePrefabs.Quest },
        { "UILocal/Prefabs/Relic/UIRelicEquipR", go =>
            {
                // The bag's relics: a vertical wrap (indices 0 down) in the scroll view p, rows of four item slot buttons, three rows.
                UIRelicEquipR equip = go.GetComponent<UIRelicEquipR>();
                UIScrollView view = equip.p.gameObject.AddComponent<UIScrollView>();
                view.movement = UIScrollView.Movement.Vertical;
                equip.r_Wrap.transform.parent = equip.p.transform;
                for (int i = 0; i < 3; i++)
                {
                    GameObject row = Build(equip.r_Wrap.gameObject, i.ToString(), typeof(RelicWrapSlot));
                    row.transform.localPosition = new Vector3(0f, -i * 100f, 0f);
                    RelicWrapSlot slots = row.GetComponent<RelicWrapSlot>();
                    slots.Relics.Add(Build(row, "Relics3", typeof(ItemSlot)).GetComponent<ItemSlot>());
                    slots.Relics.ForEach(slot => Fill(slot.gameObject, slot.gameObject.AddComponent<UIButton>()));
                }
                Clip(view, equip.r_Wrap, 3);
            }
        },
        { "UILocal/Prefabs/Relic/UIRelicOnRune", go =>
            {
                // The four relic places, then the five relics of the bottom row, cells of its wrap named 0-4.
                UIRelicOnRune rune = go.GetComponent<UIRelicOnRune>();
                for (int i = 0; i < 5; i++)
                {
                    Transform cell = rune._RelicSlot[i + 4].transform;
                    cell.parent = rune.WrapContentdown.transform;
                    cell.name = i.ToString();
                    cell.localPosition = new Vector3(i * 100f, 0f, 0f);
                }
                // The rune list is a vertical wrap (indices 0 down) of rows of three item slot buttons, three rows.
                for (int i = 0; i < 3; i++)
                {
                    GameObject row = Build(rune.RightScroll.r_Wrap.gameObject, i.ToString(), typeof(RelicWrapSlot));
                    row.transform.localPosition = new Vector3(0f, -i * 94f, 0f);
                    row.GetComponent<RelicWrapSlot>().Relics.ForEach(slot => Fill(slot.gameObject, slot.gameObject.AddComponent<UIButton>()));
                }
            }
        },
        { "UILocal/Prefabs/Relic/UIRuneOnRune", go =>
            {
                // Each rune block's rune (its slot, name, attribute rows and button) stands in its board, which an empty block hides.
                UIRuneOnRune rune = go.GetComponent<UIRuneOnRune>();
                foreach (UIBlock_Rune block in new[] { rune.m_LeftTop, rune.m_LeftDown })
                {
                    foreach (Component part in new Component[] { block.m_MainItem, block.m_LbItemName, block.m_Btn }.Concat(block.m_LbItemAttr))
                    {
                        part.transform.parent = block.broad.transform;
                    }
                }
                // The slot's rune list: rows of four item slot buttons, two rows.
                for (int i = 0; i < 2; i++)
                {
                    GameObject row = Build(rune.RightScroll.r_Wrap.gameObject, i.ToString(), typeof(RelicWrapSlot));
                    List<ItemSlot> cells = row.GetComponent<RelicWrapSlot>().Relics;
                    while (cells.Count < 4)
                    {
                        cells.Add(Build(row, "Relics" + cells.Count, typeof(ItemSlot)).GetComponent<ItemSlot>());
                    }
                    cells.ForEach(slot => Fill(slot.gameObject, slot.gameObject.AddComponent<UIButton>()));
                }
            }
        },
        { "UILocal/Prefabs/Runes/UIRunesWorldWar", go =>
            {
                // Each world mine's four state panels (the second with its time label), its take, and its
                // team's three hero icons.
                UIRunesWorldWar war = go.GetComponent<UIRunesWorldWar>();
                for (int i = 0; i < 3; i++)
                {
                    for (int state = 1; state <= 4; state++)
                    {
                        GameObject panel = Build(war.worldMineObject[i], "State" + state);
                        if (state == 2)
                        {
                            Build(panel, "Label", typeof(UILabel));
                        }
                    }
                    war.worldMineObject[i].AddComponent<Animation>();
                    // A mine's label stands on its button, which hides on the player's own mine.
                    war.mineButtonLabel[i].transform.parent = war.mineButton[i].transform;
                    for (int icon = 0; icon < 3; icon++)
                    {
                        Build(war.teamGrid[i], "HeroIcon" + icon, typeof(UIHeroIcon));
                    }
                }
            }
        },
        // The log's rows run down its scroll view (the wrap's indices 0 down), four cells tall.
        { "UILocal/Prefabs/Runes/UIRunesWorldWarLog", go =>
            {
                UIScrollView view = Build(go, "scrollview", typeof(UIScrollView)).GetComponent<UIScrollView>();
                view.movement = UIScrollView.Movement.Vertical;
                Clip(view, Build(view.gameObject, "Grid", typeof(UIGrid), typeof(UIWrapContent)).GetComponent<UIWrapContent>(), 4);
            }
        },
        { "UILocal/Prefabs/Runes/UIRunesWorldWarReward_2", go =>
            {
                // Each mode's parts stand in its page, and each world mine's in its reward slot, which the window hides.
                UIRunesWorldWarReward reward = go.GetComponent<UIRunesWorldWarReward>();
                Under(reward.singleObject, reward.singleCoinLabel, reward.singleWinObject.transform, reward.singleStillObject.transform, reward.singleGrid, reward.singleBackGroundSprite);
                for (int i = 0; i < 3; i++)
                {
                    Under(reward.rewardSlot[i], reward.worldCoinLabel[i], reward.isShowObject[i].transform, reward.isRobObject[i].transform, reward.mineStateLabel[i],
                        reward.backGroundSprite[i], reward.itemGrid[i]);
                    reward.rewardSlot[i].transform.parent = reward.worldObject.transform;
                }
            }
        },
        { "UILocal/Prefabs/Activity/UIChargePlus", go =>
            {
                // The tabs and the quest rows are cells of vertical wraps (indices 0 down), two each; a tab is a
                // sprite button holding its label and hint, which the code hides past the groups; a row's parts stand
                // in its showgo, which the code hides past the group's tasks; its reward slots are copies of the item
                // slot prefab.
                UIChargePlus plus = go.GetComponent<UIChargePlus>();
                foreach ((UIWrapContent wrap, Type cell) in new[] { (plus.SubWrap, typeof(UIChargePlusSubBtn)), (plus.QuestWrap, typeof(ChargePlusSlot)) })
                {
                    wrap.gameObject.AddComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
                    for (int i = 0; i < 2; i++)
                    {
                        GameObject row = Build(wrap.gameObject, "Cell" + i, cell);
                        row.transform.localPosition = new Vector3(0f, -i * wrap.itemSize, 0f);
                        if (cell == typeof(ChargePlusSlot))
                        {
                            ChargePlusSlot slot = row.GetComponent<ChargePlusSlot>();
                            slot.itemPrefab = Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject;
                            // The row's button holds its sprite and label, which hide with it on a done row.
                            Under(slot.m_btn.gameObject, slot.m_btnSprite, slot.m_btnLabel);
                            Under(slot.showgo, slot.m_grid, slot.m_content, slot.m_value, slot.m_max, slot.m_btn, slot.notBtnLabel);
                        }
                        else
                        {
                            UIChargePlusSubBtn tab = row.GetComponent<UIChargePlusSubBtn>();
                            UnityEngine.Object.DestroyImmediate(tab.m_btn.gameObject);
                            tab.m_btn = tab.m_sprite.gameObject.AddComponent<UIButton>();
                            Fill(tab.m_sprite.gameObject, tab.m_btn);
                            Under(tab.m_sprite.gameObject, tab.m_label, tab.Notify.transform);
                        }
                    }
                }
            }
        },
        { "UILocal/Prefabs/Battle/UIEndlessInstance", go =>
            {
                // The endless levels are a vertical wrap (indices 0 down) in the scroll view, six rows: the list's two
                // end rows and its four levels.
                UIEndlessInstance endless = go.GetComponent<UIEndlessInstance>();
                endless._scrollview.movement = UIScrollView.Movement.Vertical;
                endless._scrollview.gameObject.AddComponent<UIPanel>();
                endless._grid.transform.parent = endless._scrollview.transform;
                for (int i = 0; i < 6; i++)
                {
                    GameObject cell = Build(endless._grid.gameObject, "Cell" + i, typeof(EndlessInstanceSlot));
                    cell.transform.localPosition = new Vector3(0f, -i * endless._grid.itemSize, 0f);
                    // A level's parts stand under _data_UI, which the list's end rows hide to show _set_UI instead.
                    EndlessInstanceSlot slot = cell.GetComponent<EndlessInstanceSlot>();
                    foreach (Transform part in cell.transform.Cast<Transform>().ToArray())
                    {
                        if (part.gameObject != slot._data_UI && part.gameObject != slot._set_UI)
                        {
                            part.parent = slot._data_UI.transform;
                        }
                    }
                }
                Clip(endless._scrollview, endless._grid, 6);
                // The chests' panel holds its chests, their prices and texts.
                Under(endless.reward_UI, endless._reward1_Btn, endless._reward2_Btn, endless._reward3_Btn, endless._reward_confirm_Btn,
                    endless._normal_Text, endless._sliver_Text, endless._gold_Text, endless._reward_rule_Text, endless._reward_score);
                Under(endless.reward_UI, endless._normalreward_up.transform, endless._normalreward_open.transform, endless._sliverreward_up.transform,
                    endless._sliverreward_open.transform, endless._goldreward_up.transform, endless._goldreward_open.transform);
            }
        },
        { "UILocal/Prefabs/Battle/UIEndlessReward", go =>
            {
                // Each of the top three's places holds its guild's name, points, icon and frame.
                UIEndlessReward rank = go.GetComponent<UIEndlessReward>();
                Under(rank._rankui1, rank._rank_Name1, rank._rank_Point1, rank._guild_Icon1, rank._guild_Frame1);
                Under(rank._rankui2, rank._rank_Name2, rank._rank_Point2, rank._guild_Icon2, rank._guild_Frame2);
                Under(rank._rankui3, rank._rank_Name3, rank._rank_Point3, rank._guild_Icon3, rank._guild_Frame3);
            }
        },
        { "UILocal/Prefabs/Guild/UIGuildFree", go =>
            {
                // The guild list is a vertical wrap (indices 0 down) in the scroll view, four rows.
                UIGuildFree free = go.GetComponent<UIGuildFree>();
                UIScrollView view = free._scrollview.AddComponent<UIScrollView>();
                view.movement = UIScrollView.Movement.Vertical;
                free._grid.transform.parent = free._scrollview.transform;
                for (int i = 0; i < 4; i++)
                {
                    Build(free._grid.gameObject, "Cell" + i, typeof(UIGuildList)).transform.localPosition = new Vector3(0f, -i * free._grid.itemSize, 0f);
                }
                Clip(view, free._grid, 4);
                // Each tab's page holds its parts.
                Under(free._choice_UI, free._scrollview.transform, free._guild1.transform, free._guild2.transform, free._guild3.transform, free._guild4.transform, free._gridView);
                Under(free._create_UI, free._create_CreateGuild_Btn, free._create_GuildIcon_Btn, free._create_GuildIcon, free._create_Guild, free._create_Input, free._create_Icon,
                    free._create_Cost_Text, free._create_Cost, free._create_ButtonCrate, free._create_ButtonIcon, free.create_guild_Icon, free.create_guild_Rank);
                Under(free._search_UI, free._search_Search_Btn, free._search_GuildID, free._search_Input, free._search_Result.transform);
            }
        },
        { "UILocal/Prefabs/UILimitGift", LimitGifts },
        { "UILocal/Prefabs/UILimitGiftNew", LimitGifts },
        { "UILocal/Prefabs/Shop/UIGift", go =>
            {
                // The gift list is a vertical wrap in the scroll view (indices 0 down) whose ten cells are the
                // pack slots, each a sprite button with its name and icon; each layout holds its own button and labels.
                VIPGift gift = go.GetComponent<VIPGift>();
                gift.scrollView.movement = UIScrollView.Movement.Vertical;
                gift.scrollView.gameObject.AddComponent<UIPanel>();
                gift._wrap.transform.parent = gift.scrollView.transform;
                for (int i = 0; i < gift.packGridSlot.Length; i++)
                {
                    gift.packGridSlot[i] = Build(gift._wrap.gameObject, "Cell" + i, typeof(UISprite), typeof(UIButton));
                    gift.packGridSlot[i].transform.localPosition = new Vector3(0f, -i * gift._wrap.itemSize, 0f);
                    Build(gift.packGridSlot[i], "Lb_ItemName", typeof(UILabel));
                    Build(gift.packGridSlot[i], "Texture", typeof(UITexture));
                }
                gift.btn_BuyLocal.transform.parent = gift.AmountLabelLocal.transform.parent = gift.localPack.transform;
                gift.btn_BuyServer.transform.parent = gift.AmountLabelServer.transform.parent = gift.TimeLabelServer.transform.parent = gift.serverPack.transform;
                // btn_Buy is no button of its own: it points at the server layout's, the guide gift's (ChangeServerLocal swaps it).
                UnityEngine.Object.DestroyImmediate(gift.btn_Buy.gameObject);
                gift.btn_Buy = gift.btn_BuyServer;
                // The wrap culls nothing: CheckCount hides the slots past the packs.
                gift._wrap.cullContent = false;
            }
        },
        // The sell button's caption stands on it, carrying its key as its text (UIShopOnSell translates it).
        { "UILocal/Prefabs/Shop/UIShopOnSell", go =>
            {
                UIShopOnSell sell = go.GetComponent<UIShopOnSell>();
                Under(sell.Btn_Sell.gameObject, sell.Label_Sell);
                sell.Label_Sell.text = "UI60033";
            }
        },
        { "UILocal/Prefabs/Shop/UIActivityShop", go =>
            {
                // The item list is a vertical wrap (indices 0 down) in the scroll view, six rows (a screen of
                // them: the list scrolls past six), each cell holding an item row.
                UIActivityShop shop = go.GetComponent<UIActivityShop>();
                shop.m_Scroll.movement = UIScrollView.Movement.Vertical;
                shop.m_Wrap.transform.parent = shop.m_Scroll.transform;
                for (int i = 0; i < 6; i++)
                {
                    GameObject cell = Build(shop.m_Wrap.gameObject, "Cell" + i);
                    cell.transform.localPosition = new Vector3(0f, -i * shop.m_Wrap.itemSize, 0f);
                    Build(cell, "Item", typeof(UIActivityShopItem));
                }
                Clip(shop.m_Scroll, shop.m_Wrap, 6);
            }
        },
        { "UILocal/Prefabs/Boss/UIBossMain", StagePrefabs.BossMain },
        { "UILocal/Prefabs/Battle/UICaveInstance", SpecialPrefabs.CaveInstance },
        { "UILocal/Prefabs/ActivityQuest/UIActivityQuest", SpecialPrefabs.ActivityQuest },
        { "UILocal/Prefabs/Expedition/Expedition_00", SpecialPrefabs.ExpeditionMap },
        { "UILocal/Prefabs/Expedition/Expedition_01", SpecialPrefabs.ExpeditionMap },
        { "UILocal/Prefabs/Expedition/Expedition_02", SpecialPrefabs.ExpeditionMap },
        { "UILocal/Prefabs/Expedition/Expedition_03", SpecialPrefabs.ExpeditionMap },
        { "UILocal/Prefabs/Expedition/UIExpedition", go => SpecialPrefabs.DoorEffect(go.GetComponent<UIExpedition>().LevelStartSfx) },
        { "UILocal/Prefabs/Expedition/sfx_Loop_Level", SpecialPrefabs.DoorEffect },
        { "UILocal/Prefabs/UITraceBack", SpecialPrefabs.TraceBack },
        // The chess bonus line is a prefab of its own, which the window copies into its grid.
        { "UILocal/Prefabs/ChessBoard/UIChessBoardAdd", go =>
            {
                GameObject line = go.GetComponent<UIChessBoardAdd>().chessAddObject;
                Fill(line, line.AddComponent<ChessAttrObject>());
                line.transform.parent = null;
            }
        },
        { "UILocal/Prefabs/Battle/UISelectDifficult", SpecialPrefabs.SelectDifficult },
        // The language button is a prefab of its own (not in the window), which the window copies into its grid.
        { "UILocal/Prefabs/UILanguageSelector", go =>
            {
                GameObject button = go.GetComponent<UILanguageSelector>().languageBtnPrefab;
                Build(button, "Label", typeof(UILabel));
                button.transform.parent = null;
            }
        },
        { "UILocal/Prefabs/Battle/Raids", go => go.GetComponent<UIRaids>().scroll.gameObject.AddComponent<UIPanel>() },
        // A head's boss mark waits hidden: UILevelInfo shows it on the boss's head alone.
        { "UILocal/Prefabs/HeadIcon", go => Hide(go.GetComponent<HeadIcon>().BossSprite) },
        { "UILocal/Prefabs/Battle/RaidsAdditionalReward", StagePrefabs.RaidsExAdd },
        { "UILocal/Prefabs/HUD_LevelOption", go =>
            {
                HUDLevelOption option = go.GetComponent<HUDLevelOption>();
                option.AutoBtn.gameObject.AddComponent<UIButton>();
                option.PauseBtn.gameObject.AddComponent<UIButton>();
                // The auto mark's label stands on the mark, which shows with auto-battle on.
                Under(option.AutoAttackObject, option.AutoAttackLabel);
                Hide(option.ARAMDialog, option.PauseDialog, option.DeadDialog, option.GiveUpDialog, option.uiOption, option.DialogBackground, option.AutoAttackObject);
                // The pause dialog's continue button.
                Message(option.PauseDialog, "ContinueBtn", "OnContinueClick");
            }
        },
        // The ARAM pause: its buttons, labels and the four heroes' places (each a struct of parts) stand in its Dialog.
        { "UILocal/Prefabs/HUD_ARAM_PauseDialog", go =>
            {
                HUDARAMDialog dialog = go.GetComponent<HUDARAMDialog>();
                GameObject panel = (GameObject)typeof(HUDARAMDialog).GetField("Dialog", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                foreach (Transform part in go.transform.Cast<Transform>().ToArray())
                {
                    if (part != panel.transform && part != dialog.recheckQuit.transform)
                    {
                        part.parent = panel.transform;
                    }
                }
                foreach (string place in new[] { "LT", "LB", "RT", "RB" })
                {
                    FieldInfo field = typeof(HUDARAMDialog).GetField(place, BindingFlags.Instance | BindingFlags.NonPublic);
                    object state = field.GetValue(dialog);
                    GameObject hero = Build(panel, place);
                    foreach (FieldInfo part in field.FieldType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (part.FieldType == typeof(GameObject))
                        {
                            part.SetValue(state, hero);
                        }
                        else if (typeof(Component).IsAssignableFrom(part.FieldType))
                        {
                            part.SetValue(state, Build(hero, part.Name, part.FieldType).GetComponent(part.FieldType));
                        }
                    }
                    field.SetValue(dialog, state);
                }
                foreach (string button in new[] { "OptionBtn", "SurrenderBtn", "ContinueBtn" })
                {
                    panel.transform.Find(button).gameObject.AddComponent<UIButton>();
                }
                // The surrender's question with its buttons; its Cancel shows the dialog's page again.
                dialog.recheckQuit.PauseDialog = panel;
                Fill(dialog.recheckQuit.gameObject, dialog.recheckQuit);
                Hide(dialog.recheckQuit);
            }
        },
        { "UILocal/Prefabs/HUD_PlayerStats", go =>
            {
                // The portraits of the main PC and the members are HUDCharacters, prefabs of their own (not in the HUD's tree);
                // a member's is a button (HUDButton.Init takes the object's own), the main PC's none.
                foreach (string field in new[] { "prefabs_mainPlayer", "prefabs_member" })
                {
                    GameObject portrait = (GameObject)typeof(HUDCharacterState).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(go.GetComponent<HUDCharacterState>());
                    if (field == "prefabs_member")
                    {
                        Fill(portrait, portrait.AddComponent<UIButton>());
                    }
                    Fill(portrait, portrait.AddComponent<HUDCharacter>());
                    portrait.transform.parent = null;
                }
            }
        },
        // The draft's lineup portraits are buttons themselves, and each slot of the player's side has its arrow.
        { "UILocal/Prefabs/PVP/UIFormationPvPHeroSelect", go =>
            {
                UIFormationPvPHeroSelect select = go.GetComponent<UIFormationPvPHeroSelect>();
                foreach (HeadIcon icon in select.mHeroIcon)
                {
                    UnityEngine.Object.DestroyImmediate(icon.button.gameObject);
                    icon.button = icon.gameObject.AddComponent<UIButton>();
                    icon.gameObject.AddComponent<BoxCollider>();
                }
                for (int i = 0; i < 3; i++)
                {
                    select.mSelectspArrow.Add(Build(go, "mSelectspArrow" + i));
                }
            }
        },
        // Formation PVP's loading page: the three lineups of each side, each on its panel.
        { "UILocal/Prefabs/PVP/UIFormationLoading", go =>
            {
                UIFormationLoading loading = go.GetComponent<UIFormationLoading>();
                for (int i = 0; i < 3; i++)
                {
                    loading.players[i] = Build(go, "players" + i, typeof(UIFormationPVPHero)).GetComponent<UIFormationPVPHero>();
                    loading.enemys[i] = Build(go, "enemys" + i, typeof(UIFormationPVPHero)).GetComponent<UIFormationPVPHero>();
                    loading.playerPanels[i] = loading.players[i].gameObject.AddComponent<UIPanel>();
                    loading.enemyPanels[i] = loading.enemys[i].gameObject.AddComponent<UIPanel>();
                }
            }
        },
        // The opponent's portraits in PVP are made as the player's are.
        { "UILocal/Prefabs/HUD_EnemyPlayerStats", go => s_setup["UILocal/Prefabs/HUD_PlayerStats"](go) },
        // The leader's arrow places itself by the signpost's own projection.
        { "UILocal/Prefabs/HUD_Signpost", go => go.GetComponent<LeaderArrow2>().worldToScreenTrans = go.GetComponent<WorldToScreenTrans>() },
        // The ARAM league badges wait hidden: SettingUI shows the group's own. Each ranking place's parts, the opponent's
        // and the search's stand in the part that shows them, as in the guild mode.
        { "UILocal/Prefabs/PVP/UIAramRank", go =>
            {
                UIAramRank rank = go.GetComponent<UIAramRank>();
                Hide(rank._rankCopper, rank._rankSilver, rank._rankGold, rank._rankDiamond);
                Under(rank._get_Ranking1, rank._rank_Name1, rank._rank_Level1, rank._rank_Point1, rank._player_Icon1);
                Under(rank._get_Ranking2, rank._rank_Name2, rank._rank_Level2, rank._rank_Point2, rank._player_Icon2);
                Under(rank._get_Ranking3, rank._rank_Name3, rank._rank_Level3, rank._rank_Point3, rank._player_Icon3);
                Under(rank._enemy_UI, rank._enemy_Level_Text, rank._enemy_Icon);
                Under(rank._onSearchUI, rank._CanCel_Fight_Btn);
            }
        },
        // The guild mode's cheer countdown, each ranking place's parts, the opponent's and the search's stand in the part
        // that shows them.
        { "UILocal/Prefabs/PVP/UIAramGuild", go =>
            {
                UIAramGuild guild = go.GetComponent<UIAramGuild>();
                Under(guild._cheer_Time_UI, guild._cheer_Time);
                Under(guild._get_Ranking1, guild._rank_Name1, guild._rank_Point1, guild._guild_Icon1, guild._player_Icon1);
                Under(guild._get_Ranking2, guild._rank_Name2, guild._rank_Point2, guild._guild_Icon2, guild._player_Icon2);
                Under(guild._get_Ranking3, guild._rank_Name3, guild._rank_Point3, guild._guild_Icon3, guild._player_Icon3);
                Under(guild._enemy_UI, guild._enemy_Level_Text, guild._enemy_Icon);
                Under(guild._onSearchUI, guild._CanCel_Fight_Btn);
            }
        },
        // The story's level cell: SettingsUI shows the part of the level's state, SetNormal (an open level) only _Normal_UI.
        { "UILocal/Prefabs/PVP/UIAramStoryMode", go =>
            {
                UIBattleAramSlot cell = Build(go.GetComponent<UIAramStoryMode>()._grid.gameObject, "Cell0", typeof(UIBattleAramSlot)).GetComponent<UIBattleAramSlot>();
                Hide(cell._Clear_UI, cell._Limit_UI);
            }
        },
        // A row's arrows wait hidden: only the player's own row (SetSelf) shows one, by the change since yesterday.
        // The rows are buttons, the cells of a vertical wrap (indices 0 down) in the scroll view.
        { "UILocal/Prefabs/Ranking/UIRanking", go =>
            {
                UIRanking ranking = go.GetComponent<UIRanking>();
                ranking.Blocks.Append(ranking.selfblock).ToList().ForEach(block => Hide(block.S_Up, block.S_Down));
                ranking.scrollview.movement = UIScrollView.Movement.Vertical;
                ranking.WrapContent.transform.parent = ranking.scrollview.transform;
                ranking.Blocks.ForEach(block => Fill(block.gameObject, block.gameObject.AddComponent<UIButton>()));
                Clip(ranking.scrollview, ranking.WrapContent, ranking.Blocks.Count);
            }
        },
        // A ranked player's hero places wait hidden: SetHero shows those the player has.
        { "UILocal/Prefabs/Ranking/UIRankingOnDetail", go => Hide(go.GetComponent<UIRankingOnDetail>()._HeroList.ToArray()) },
        // The rules' reward item, which the window copies into its grids, waits hidden.
        { "UILocal/Prefabs/PVP/UIAramRule", go => Hide(go.GetComponent<UIAramRule>()._reward_Prefab) },
        // The combine's badges, each with its message, wait hidden until a combine shows one.
        { "UILocal/Prefabs/BackPack/UIItemOnCombine", go =>
            {
                UIItemOnCombine combine = go.GetComponent<UIItemOnCombine>();
                Under(combine.Combine_Success.gameObject, combine.Msg_Success);
                Under(combine.Combine_Error.gameObject, combine.Msg_Error);
                Hide(combine.Combine_Success, combine.Combine_Error);
            }
        },
        // The backpack lists chips under its Scroll tab and has no Chip tab of its own.
        { "UILocal/Prefabs/BackPack/UIBackpack", go => Hide(go.GetComponent<UIBackpackSetting>().Btn_Chip, go.GetComponent<UIBackpackSetting>().Lb_Chip) },
        // The equip window's material cell, which SetCombineMaterial copies into the grid, waits hidden.
        { "UILocal/Prefabs/UIHeroEquip", go => Hide(go.GetComponent<UIHeroEquip>().ItemMaterial) },
        { "Table/BscJsonContainer", go =>
            {
                // The container lists the BSC texts of the poses, Table/Bsc/*.
                List<TextAsset> texts = new List<TextAsset>();
                foreach (string file in System.IO.Directory.GetFiles(System.IO.Path.Combine(Engine.ResourcesFolder, "Table", "Bsc")))
                {
                    texts.Add(Resources.Load("Table/Bsc/" + System.IO.Path.GetFileNameWithoutExtension(file)) as TextAsset);
                }
                go.GetComponent<TextAssetCollector>().textCollects = texts.ToArray();
            }
        },
        { "UILocal/HUD/HUD_HPBar", go => BuffIcons(go.GetComponent<HUDHPBarSprite>()) },
        { "UILocal/HUD/HUD_BossHPBar", go => BuffIcons(go.GetComponent<HUDHPBarSprite>()) },
        { "UILocal/Prefabs/HUD_GamePadButton", go =>
            {
                HUDGamepadButton pad = go.GetComponent<HUDGamepadButton>();
                // The cutscene button waits hidden until ToggleCutsceneButton shows it; it carries its HUDFightingButton
                // (Init takes it from the button) and the positioner that moves it to the point the toggle gives.
                UnityEngine.Object.DestroyImmediate(pad.CutsceneBtn.gameObject);
                UnityEngine.Object.DestroyImmediate(pad.cutsceneBtnPosCtrl.gameObject);
                pad.CutsceneBtn = pad.cutSceneBtn.gameObject.AddComponent<HUDFightingButton>();
                pad.cutsceneBtnPosCtrl = pad.cutSceneBtn.gameObject.AddComponent<WorldToScreenPoint>();
                Hide(pad.cutSceneBtn);
                // The attack, skill and dodge buttons are rapid-fire buttons, each with its cooldown's slider,
                // mask and seconds label.
                foreach (string field in new[] { "_pMusoBtn", "_pSkillBtn", "_pSkill2Btn", "_pSkill3Btn", "_pDodgeBtn" })
                {
                    UIButton button = (UIButton)typeof(HUDGamepadButton).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pad);
                    HUDPadRapidFire rapid = button.gameObject.AddComponent<HUDPadRapidFire>();
                    rapid.uiButton = button;
                    button.gameObject.AddComponent<UISlider>();
                    rapid.maskSprite = Build(button.gameObject, "maskSprite", typeof(UISprite)).GetComponent<UISprite>();
                    rapid.pCDLabel = Build(button.gameObject, "pCDLabel", typeof(UILabel)).GetComponent<UILabel>();
                }
            }
        },
        // The QTE prompts' prefabs, one a kind (HUDQTEEvent.PrefabNames).
        { "UILocal/HUD/HUD_QTE_combo", go => go.GetComponent<HUDQTE>().Type = HUDQTE.QTE_Type.MutiPress },
        { "UILocal/HUD/HUD_QTE_Slash", go => go.GetComponent<HUDQTE>().Type = HUDQTE.QTE_Type.Slash },
        { "UILocal/Prefabs/LoginScreen", go =>
            {
                // Its buttons send their message to the window; its inputs show on a label of the dynamic font.
                Message(go, "ConfirmBtn", "OnConfirmed");
                Message(go, "CancelBtn", "OnCanceled");
                foreach (UIInput input in go.GetComponentsInChildren<UIInput>())
                {
                    input.label = Build(input.gameObject, "Label", typeof(UILabel)).GetComponent<UILabel>();
                    input.label.trueTypeFont = new Font();
                }
            } },
        { "UILocal/Prefabs/HUD_BasePagePanel", go =>
            {
                HUDGameUI ui = go.GetComponent<HUDGameUI>();
                // The stages' QTE prompts: the fight's loading makes their HUDQTEEvent (the field stays empty).
                ui.NeedQTEEvent = true;
                Hide(ui.DeadMessageCountdown, ui.HUDQuickResume, ui.HUDSelectBtn, ui.pMovieScreen, ui.pHUDGuildCopies, ui.pUILive2D,
                    ui.HUD_ResistBreak, ui.pVictory, ui.pLose, ui.pFinish, ui.RedScreen);
            }
        },
        // The mercenary window's slot, which the window copies once a slot (the prefab's own stays hidden): a
        // sent hero's icon and recall under _have_Set, the send button under _not_Set; the about page's text on its page.
        { "UILocal/Prefabs/Guild/UIGuildMercenary", go =>
            {
                UIGuildMercenary window = go.GetComponent<UIGuildMercenary>();
                Under(window._explainMerceny_UI, window._merceny_Explain);
                UIGuildMercenymy slot = window._merceny_Prefab.GetComponent<UIGuildMercenymy>();
                foreach (Component part in new Component[] { slot._comeBack_Btn, slot._comeBack_Btn_Text, slot._hero_father.transform, slot._time_text, slot._coin, slot._gain_text, slot._back_Hint })
                {
                    part.transform.parent = slot._have_Set.transform;
                }
                foreach (Component part in new Component[] { slot._disPatch_Btn, slot._main_Text, slot._icon_Text, slot._disPatch_Hint })
                {
                    part.transform.parent = slot._not_Set.transform;
                }
                slot.gameObject.SetActive(false);
            }
        },
        // A boss or ARAM reward row's parts stand in its part named GameObject, which the row shows while it holds a rank.
        { "UILocal/Prefabs/Boss/UIBossReward", go => PartsInGameObject(go.GetComponent<UIBossReward>().wrapPlayer.transform) },
        { "UILocal/Prefabs/PVP/UIAramReward", go => PartsInGameObject(go.GetComponent<UIAramReward>().wrap.transform) },
        // The begging window's rule waits hidden, holding its close button.
        { "UILocal/Prefabs/Guild/UIGuildBegging", go =>
            {
                UIGuildBegging begging = go.GetComponent<UIGuildBegging>();
                Under(begging._rule_UI, begging._close_Btn);
                Hide(begging._rule_UI);
            }
        },
        // The icon shops' buy popups hold their buttons and texts; the gift list's slot and line templates stay hidden.
        { "UILocal/Prefabs/Guild/UIGuildIconList", go =>
            {
                UIGuildIconList list = go.GetComponent<UIGuildIconList>();
                Under(list._buy_UI, list._buy_Btn, list._canel_Btn, list._buy_Main_Text, list._buy_Btn_Text, list._canel_Btn_Text, list._cost_text, list._buy_Icon, list._buy_Rank);
            }
        },
        { "UILocal/Prefabs/Guild/UIGuildRankIcon", go =>
            {
                UIGuildRankIcon rank = go.GetComponent<UIGuildRankIcon>();
                Under(rank._buy_UI, rank._buy_Buy_Btn, rank._buy_Cancel_Btn, rank._buy_Main_Text, rank._buy_Cost, rank._buy_Buy_Btn_Text, rank._buy_Cancel_Btn_Text, rank._buy_Icon);
                // Each row's buttons and texts stand under the state that shows them.
                foreach (UIGuildRankIconChip chip in go.GetComponentsInChildren<UIGuildRankIconChip>())
                {
                    Under(chip._canBuy, chip._canBuy_Btn, chip._canBuy_Text, chip._buy_Text, chip._buy_Cost);
                    Under(chip._canNotBuy, chip._canNotBuy_Text, chip._explain_Text);
                    Under(chip._use, chip._use_Btn, chip._use_Text, chip._haveBuy);
                }
            }
        },
        // The manager's notice and member pages hold their parts (the list with its member's panel), which the
        // first page hides.
        { "UILocal/Prefabs/Guild/UIGuildManager", go =>
            {
                UIGuildManager m = go.GetComponent<UIGuildManager>();
                Under(m._post_UI, m._post_Change_Btn, m._post_Close_Btn, m._post_Title_Label, m._post_Button_Label, m._post_Input, m._post_Input_Main);
                Under(m._manager_Manager_UI, m._manager_Normal_Icon, m._manager_Creater_Btn, m._manager_Cancel_Btn, m._manager_Cadre_Btn, m._manager_Kick_Btn,
                    m._manager_Manager_Close_Btn, m._manager_Name_Text, m._manager_Level_Text);
                // Each of the member's buttons carries its caption, which its button hides with it.
                Under(m._manager_Creater_Btn.gameObject, m._manager_CreaterBtn_Text);
                Under(m._manager_Cancel_Btn.gameObject, m._manager_CancelBtn_Text);
                Under(m._manager_Cadre_Btn.gameObject, m._manager_CadreBtn_Text);
                Under(m._manager_Kick_Btn.gameObject, m._manager_KickBtn_Text);
                Under(m._managerlist_UI, m._manager_Close_Btn, m._manager_Sort_Time_Btn, m._manager_Sort_Active_Btn, m._manager_Sort_Battle_Btn,
                    m._manager_Title_Text, m._manager_Member_Text, m._manager_SortTimeBtn_Text, m._manager_SortActiveBtn_Text,
                    m._manager_SortBattleBtn_Text, m._manager_Manager_UI.transform, m._manager_scrollview);
                // The member list culls nothing, as the home's: its filling hides the rows past the list.
                m._manager_grid.cullContent = false;
                // The running cheer's countdown and its button to extend it stand in the part shown in the buy button's place.
                Under(m._cheer_Time_UI, m._keep_Cheer_Btn, m._cheer_Time_Text);
            }
        },
        // The gift list's, the members' and the hero cards' wraps cull nothing: their filling hides the cells past the list.
        { "UILocal/Prefabs/Guild/UIGuildGiftAssign", go => go.GetComponent<UIGuildGiftAssign>()._grid.cullContent = false },
        { "UILocal/Prefabs/Guild/UIGuild", go =>
            {
                UIGuild guild = go.GetComponent<UIGuild>();
                guild._grid.cullContent = false;
                // The two respect popups hold their buttons and texts.
                Under(guild._respect_Use, guild._respect_Free_Btn, guild._respect_Normal_Btn, guild._respect_Gem_Btn, guild._respect_Close_Btn, guild._respect_Free_text,
                    guild._respect_Normal_text, guild._respect_Gem_text, guild._respect_Normal_Cost_text, guild._respect_Gem_Cost_text, guild._respect_Free_Title,
                    guild._respect_Normal_Title, guild._respect_Gem_Title2);
                Under(guild._respect_Gain, guild._respect_Gain_Close_Btn, guild._respect_Gain_Btn, guild._respect_Gain_Explain, guild._respect_Gain_Gain);
            }
        },
        // The settings' main page and its three popups hold their parts.
        { "UILocal/Prefabs/Guild/UIGuildSetting", go =>
            {
                UIGuildSetting s = go.GetComponent<UIGuildSetting>();
                Under(s._main_UI, s._icon_Btn, s._icon_Button_Text, s._icon_Title, s._icon_Icon, s._rank_Btn, s._rank_Button_Text, s._rank_Icon, s._type_Btn, s._type_Title,
                    s._type_Text, s._level_Btn, s._level_Title, s._level_Text2, s._gift_Btn, s._gift_Title, s._gift_Text4, s._confirm_Btn, s._confirm_Button_Text);
                Under(s._setting_UI, s._setting_All_Btn, s._setting_Line_Btn, s._setting_Not_Btn, s._setting_Close_Btn, s._setting_All_Btn_Text, s._setting_Line_Btn_Text,
                    s._setting_Not_Btn_Text, s._type_TopInfor_Text);
                Under(s._level_UI, s._level_Close_Btn, s._level_Confirm_Btn, s._level_Text, s._level_Confirm_Button_Text, s._level_Input);
                Under(s._gift_UI, s._gift_UI_Btn, s._gift_UI_Close_Btn, s._gift_UI_Button_Text, s._gift_UI_Title, s._gift_UI_Text1, s._gift_UI_Text3, s._gift_UI_Text4,
                    s._gift_UI_Text5, s._gift_Input2);
            }
        },
        { "UILocal/Prefabs/UIHeroView", go => go.GetComponent<UIHeroView>().m_Wrap.cullContent = false },
        // The fetter stages' wrap culls nothing either: its filling hides the cards past the filtered list.
        { "UILocal/Prefabs/UIFetterView", go => go.GetComponent<UIFetterView>().m_Wrap.cullContent = false },
        // The log is a vertical wrap (indices 0 down) in its scroll view, around its two slots.
        { "UILocal/Prefabs/PVP/UIPVPLog", go =>
            {
                UIWrapContent wrap = go.GetComponent<UIPVPLog>().wrap;
                UIScrollView view = wrap.gameObject.AddComponent<UIScrollView>();
                view.movement = UIScrollView.Movement.Vertical;
                Clip(view, wrap, 2);
            }
        },
        // An event's slot in the events window is its own button (its click reads the slot on the button).
        { "UILocal/Prefabs/Activity/UIActivitySlot", go =>
            {
                UIActivitySlot slot = go.GetComponent<UIActivitySlot>();
                UnityEngine.Object.DestroyImmediate(slot.SlotBtn.gameObject);
                slot.SlotBtn = go.AddComponent<UIButton>();
            }
        },
        // A stamp's upgrade label stands on its button, which it hides at the last level; its turn button
        // stands on its icon, and the stamp carries the turn's animation (in and out).
        { "UILocal/Prefabs/GrowingStamp/UIGrowingStamp", go => go.GetComponent<UIGrowingStamp>().StampSlot.ForEach(stamp =>
            {
                Under(stamp.Btn.gameObject, stamp.BtnLb);
                Under(stamp.Icon.gameObject, stamp.tweenBtn);
                AnimationClip clip = new AnimationClip();
                clip.SetCurve(string.Empty, typeof(Transform), "localScale.x", AnimationCurve.Linear(0f, 1f, 0.5f, 1f));
                Animation turn = stamp.gameObject.AddComponent<Animation>();
                turn.AddClip(clip, "UI_growing_in");
                turn.AddClip(clip, "UI_growing_out");
            })
        },
        { "UILocal/Prefabs/Guild/UIGuildGiftAssignList", go =>
            {
                GameObject slot = go.GetComponent<UIGuildGiftAssignList>()._object_prefab;
                Hide(slot, slot.GetComponent<UIGuildGiftAssignListSlot>()._line_Perfab);
            }
        },
    };

    // A character model: its animation, its body's collider, and the bones that the fight code finds
    // by name (Reference/APControl carries the hit collider; T_GP and T_CA hold what it carries,
    // TopPos is over its head).
    private static void BuildModel(GameObject model)
    {
        model.AddComponent<Animation>();
        model.AddComponent<CharacterController>();
        GameObject reference = Build(model, "Reference");
        Build(reference, "APControl", typeof(CapsuleCollider));
        Build(reference, "T_GP");
        Build(reference, "T_CA");
        Build(reference, "Hips");
        Build(reference, "Spine");
        Build(model, "TopPos").transform.localPosition = new Vector3(0f, 2f, 0f);
    }

    // An HP bar's row of buff icons.
    private static void BuffIcons(HUDHPBarSprite bar)
    {
        bar.HUDBuff.buffs = new[] { Build(bar.HUDBuff.gameObject, "Buff", typeof(UISprite)).GetComponent<UISprite>() };
    }

    private static void Under(GameObject parent, params Component[] parts)
    {
        foreach (Component part in parts)
        {
            part.transform.parent = parent.transform;
        }
    }

    // Each row of a reward list moves its parts into its child named GameObject, which the window hides for rows past its list.
    private static void PartsInGameObject(Transform list)
    {
        foreach (Transform row in list)
        {
            Transform shown = Build(row.gameObject, "GameObject").transform;
            foreach (Transform part in row.Cast<Transform>().Where(part => part != shown).ToArray())
            {
                part.parent = shown;
            }
        }
    }

    private static void Hide(params UnityEngine.Object[] objects)
    {
        foreach (UnityEngine.Object o in objects)
        {
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            if (go != null)
            {
                go.SetActive(false);
            }
        }
    }

    // Children that the loading code finds by name (transform.Find), with the component it asks of them.
    private static readonly Dictionary<string, (string, Type)[]> s_children = new Dictionary<string, (string, Type)[]>
    {
        // The activity shop's tab template stands in its grid.
        { "UILocal/Prefabs/Shop/UIActivityShop", new[] { ("m_Grid/m_ShopButton", typeof(UIButton)), ("m_Grid/m_ShopButton/Label", typeof(UILabel)),
            ("m_Grid/m_ShopButton/Notify", typeof(CUIHint)) } },
        // The ARAM result's two sides, each with its two heroes' scores, and the share button's label.
        { "UILocal/Prefabs/UIARAMResult", new[] { ("m_LeftResult", typeof(UIARAMPlayerResult)), ("m_RightResult", typeof(UIARAMPlayerResult)),
            ("m_LeftResult/m_CharScore1", typeof(UIARAMCharScore)), ("m_LeftResult/m_CharScore2", typeof(UIARAMCharScore)),
            ("m_RightResult/m_CharScore1", typeof(UIARAMCharScore)), ("m_RightResult/m_CharScore2", typeof(UIARAMCharScore)),
            ("m_ShareButton/Label", typeof(UILabel)) } },
        // UIGifts hides its page dots' parent.
        { "UILocal/Prefabs/UIGifts", new[] { ("points/point", (Type)null) } },
        { "UILocal/Prefabs/Gacha/summon_sliver", new[] { ("sfx_Flash", (Type)null), ("sfx_Flash/sfx_loop", null) } },
        { "UILocal/Prefabs/Gacha/summon_gold", new[] { ("sfx_Flash", (Type)null), ("sfx_Flash/sfx_loop", null) } },
        { "UILocal/Prefabs/Gacha/summon_Soul", new[] { ("sfx_Flash", (Type)null), ("sfx_Flash/sfx_loop", null) } },
        { "UILocal/Prefabs/Gacha/UIGacha", new[] { ("_break_Black", typeof(UISprite)), ("_break_Black/_break_Btn", typeof(UIButton)), ("card_White/ItemSlot", typeof(ItemSlot)),
            ("card_Green/ItemSlot", typeof(ItemSlot)), ("card_Blue/ItemSlot", typeof(ItemSlot)), ("card_Purple/ItemSlot01", typeof(ItemSlot)),
            ("card_Purple/ItemSlot02", typeof(ItemSlot)), ("card_Gold/ItemSlot01", typeof(ItemSlot)), ("card_Gold/ItemSlot02", typeof(ItemSlot)),
            ("card_White", typeof(TweenPosition)), ("card_Green", typeof(TweenPosition)), ("card_Blue", typeof(TweenPosition)),
            ("card_Purple", typeof(TweenPosition)), ("card_Gold", typeof(TweenPosition)),
            ("card_White/flash_02_2", null), ("card_Green/flash_02_2", null), ("card_Blue/flash_02_2", null),
            ("card_Purple/ItemSlot01/flash_02_2", null), ("card_Gold/ItemSlot01/flash_02_2", null) } },
        { "UILocal/Prefabs/Battle/RaidsSuccess", new[] { ("ClearSprite", typeof(BoxCollider)), ("ClearSprite/Success", typeof(UILabel)),
            ("ClearSprite/TargetItem", null), ("ClearSprite/TargetItem/item", null),
            ("ClearSprite/TargetItem/Label", typeof(UILabel)) } },
        { "UILocal/Prefabs/UIQuestData", new[] { ("RewardItemAmount", typeof(UILabel)) } },
        // The reward dialog's small grid holds four item rows (more items go to its wrap content).
        { "UILocal/Prefabs/ItemRewardDialog", new[] { ("WrapContent_S/0", typeof(RewardItem)), ("WrapContent_S/1", typeof(RewardItem)),
            ("WrapContent_S/2", typeof(RewardItem)), ("WrapContent_S/3", typeof(RewardItem)) } },
        // A fetter row hides its name's parent for a hero not owned.
        { "UILocal/Prefabs/Hero/UIHeroFetterItem", new[] { ("FetterName/mfetterName", typeof(UILabel)) } },
        { "UILocal/Prefabs/UILoading", new[] { ("Label", typeof(UILabel)) } },
        { "UILocal/Prefabs/UIAlertMessage", new[] { ("Label", typeof(UILabel)), ("Sprite", typeof(UISprite)), ("DialogMask", typeof(UISprite)) } },
        { "UILocal/Prefabs/UIBuyStaminaDialog", new[] { ("StaminaItems0", typeof(UIButton)) } },
        { "UILocal/Prefabs/UIAVG", new[] { ("_confirm_Btn", typeof(BoxCollider)) } },
        { "UILocal/Prefabs/UIVIPPost", new[] { ("content/Label", typeof(UILabel)) } },
        { "UILocal/Prefabs/PlayerInfoSetting", new[] { ("BindBtn/Label", typeof(UILabel)) } },
        // Each grid stands in its page.
        { "UILocal/Prefabs/UISelectServer", new[] { ("m_goServer/ServerGrid", (Type)null), ("m_goServer/ServerGrid/0", null), ("m_goServer/ServerGrid/0/Button", typeof(UIButton)),
            ("m_goServer/ServerGrid/0/Button/Server", typeof(UILabel)), ("m_goServer/ServerGrid/0/Button/Status", typeof(UILabel)), ("m_goServer/ServerGrid/1", null),
            ("m_goServer/ServerGrid/1/Button", typeof(UIButton)), ("m_goServer/ServerGrid/1/Button/Server", typeof(UILabel)), ("m_goServer/ServerGrid/1/Button/Status", typeof(UILabel)),
            ("m_goArea/AreaGrid", null), ("m_goArea/AreaGrid/0", typeof(UIButton)), ("m_goArea/AreaGrid/0/Server", typeof(UILabel)), ("m_goArea/AreaGrid/1", typeof(UIButton)),
            ("m_goArea/AreaGrid/1/Server", typeof(UILabel)) } },
        { "UILocal/Prefabs/SelectIcon", new[] { ("scrollviewpanel", typeof(UIScrollView)), ("WrapContent/Row0", typeof(IconGridCtrl)),
            ("WrapContent/Row0/Icon1", typeof(HeadIcon)), ("WrapContent/Row0/Icon2", typeof(HeadIcon)), ("WrapContent/Row0/Icon3", typeof(HeadIcon)), ("WrapContent/Row0/Icon4", typeof(HeadIcon)) } },
        { "UILocal/Prefabs/UIHeroView", HeroViewChildren() },
        { "UILocal/Prefabs/BackPack/UIBlock_Level", new[] { ("Stage/LevelBtn", typeof(BoxCollider)) } },
        { "UILocal/Prefabs/UIHeroData", new[] { ("", typeof(Animation)), ("GemUI/LoadEquipments0/Equipment", typeof(UIEquipment)),
            ("GemUI/LoadEquipments1/Equipment", typeof(UIEquipment)), ("GemUI/LoadEquipments2/Equipment", typeof(UIEquipment)),
            ("GemUI/LoadEquipments3/Equipment", typeof(UIEquipment)), ("GemUI/LoadEquipments4/Equipment", typeof(UIEquipment)),
            ("GemUI/LoadEquipments5/Equipment", typeof(UIEquipment)), ("GemUI/RankUpButton", typeof(TweenScale)) } },
        { "UILocal/Prefabs/UIHeroEquip", HeroEquipChildren() },
        { "UILocal/Prefabs/UIEnchance", EnchanceChildren() },
        { "UILocal/Prefabs/UIMeltingSelect", MeltingSelectChildren() },
        { "UILocal/Prefabs/UIHeroPartList", new[] { ("ItemIconParent/Equipment", typeof(UIEquipment)), ("m_Wrap/Cell0/Item", typeof(UIHeroItem)),
            ("m_Wrap/Cell1/Item", typeof(UIHeroItem)), ("m_Wrap/Cell2/Item", typeof(UIHeroItem)), ("m_Wrap/Cell0/Item", typeof(UIButton)),
            ("m_Wrap/Cell1/Item", typeof(UIButton)), ("m_Wrap/Cell2/Item", typeof(UIButton)) } },
        { "UILocal/Prefabs/PVP/UIAramStoryMode", new[] { ("scrollview", typeof(UIPanel)) } },
        // The fight's four finish banners (the first, shown when a mode is lost, and three more).
        { "UILocal/Prefabs/FinishText", new[] { ("Finish0", (Type)null), ("Finish1", (Type)null), ("Finish2", (Type)null), ("Finish3", (Type)null) } },
        // The activities' lists scroll.
        { "UILocal/Prefabs/Activity/UIActivity", new[] { ("Lscroll", typeof(UIScrollView)), ("Rscroll", typeof(UIScrollView)) } },
        { "UILocal/Prefabs/UIFetterView", new[] { ("m_Scroll", typeof(UIPanel)), ("m_Wrap/Cell0", typeof(UIButton)), ("m_Wrap/Cell0/Stage", typeof(UIFetterStage)),
            ("m_Wrap/Cell1", typeof(UIButton)), ("m_Wrap/Cell1/Stage", typeof(UIFetterStage)), ("m_Wrap/Cell2", typeof(UIButton)),
            ("m_Wrap/Cell2/Stage", typeof(UIFetterStage)), ("m_Classification0", typeof(UIButton)), ("m_Classification1", typeof(UIButton)),
            ("m_Classification2", typeof(UIButton)), ("m_Classification3", typeof(UIButton)), ("m_Classification4", typeof(UIButton)) } },
        { "UILocal/Prefabs/UIMelting", new[] { ("", typeof(Animation)), ("m_IconParents0/ItemSlot", typeof(ItemSlot)), ("m_IconParents0/ItemSlot", typeof(UIButton)),
            ("m_IconParents1/ItemSlot", typeof(ItemSlot)), ("m_IconParents1/ItemSlot", typeof(UIButton)), ("m_IconParents2/ItemSlot", typeof(ItemSlot)),
            ("m_IconParents2/ItemSlot", typeof(UIButton)), ("m_IconParents3/ItemSlot", typeof(ItemSlot)), ("m_IconParents3/ItemSlot", typeof(UIButton)),
            ("m_TargetParent/ItemSlot", typeof(ItemSlot)) } },
        { "UILocal/Prefabs/UIHeroIntro", new[] { ("SkillTips0/Sprite", typeof(UISprite)), ("SkillTips1/Sprite", typeof(UISprite)),
            ("SkillTips2/Sprite", typeof(UISprite)), ("SkillTips3/Sprite", typeof(UISprite)) } },
        { "UILocal/Prefabs/ChessBoard/UIChessBoardChoice", new[] { ("_grid/Row0", typeof(ChssBoardChoiceGrid)) } },
        // The relic panels' effects, and each cost in a row of its own, which the top level and star hide (the level and star
        // costs' rows stand in the normal view, the break cost's in the break view, which a break without a currency keeps).
        { "UILocal/Prefabs/Relic/UIRelicLvR", new[] { ("LvUP/sfx_LV_success", (Type)null), ("LvUP/sfx_LV_fail", null), ("LvGo/Cost/LevelCost", typeof(UILabel)),
            ("BreakGo/Cost/BreakCost", typeof(UILabel)) } },
        { "UILocal/Prefabs/Relic/UIRelicStarR", new[] { ("StarUP/sfx_StarUP_success", (Type)null), ("StarUP/sfx_StarUP_faill", null), ("StarGo/Cost/StarCost", typeof(UILabel)),
            ("BreakGo/Cost/BreakCost", typeof(UILabel)) } },
        { "UILocal/Prefabs/Relic/UIRelicOnRune", new[] { ("scrollviewer", typeof(UIPanel)), ("RightScroll/p", typeof(SpringPanel)) } },
        { "UILocal/Prefabs/Relic/UIRelicEquipR", new[] { ("p", typeof(SpringPanel)) } },
        { "UILocal/Prefabs/Relic/UIRelicRankUPR", new[] { ("RankUpO/Cost/upCost", typeof(UILabel)) } },
        // The rune war's log: its list's four cells in the scroll view's grid.
        { "UILocal/Prefabs/Runes/UIRunesWorldWarLog", new[] { ("scrollview", typeof(UIScrollView)), ("scrollview/Grid", typeof(UIGrid)), ("scrollview/Grid", typeof(UIWrapContent)),
            ("scrollview/Grid/UIRunesWorldLogSlot0", typeof(UIRunesWorldLogSlot)), ("scrollview/Grid/UIRunesWorldLogSlot1", typeof(UIRunesWorldLogSlot)),
            ("scrollview/Grid/UIRunesWorldLogSlot2", typeof(UIRunesWorldLogSlot)), ("scrollview/Grid/UIRunesWorldLogSlot3", typeof(UIRunesWorldLogSlot)) } },
        { "UILocal/Prefabs/PVP/UIPVPLog", new[] { ("wrap/Slot0", typeof(PVPLogSlot)), ("wrap/Slot1", typeof(PVPLogSlot)) } },
        { "UILocal/Prefabs/PVP/UIPVP", new[] { ("Center/Top/Team", typeof(UIGrid)), ("Cost/Costlb", typeof(UILabel)), ("ResetBtn", typeof(BoxCollider)) } },
        { "UILocal/Prefabs/LobbyUILoading01", new[] { ("Tip", typeof(UILabel)) } },
        { "UILocal/Prefabs/LobbyUILoading02", new[] { ("Tip", typeof(UILabel)) } },
        { "UILocal/Prefabs/LobbyUILoading03", new[] { ("Tip", typeof(UILabel)) } },
        // The revive countdown shows on its label.
        { "UILocal/Prefabs/HUD_BasePagePanel", new[] { ("DeadMessageCountdown/Label", typeof(UILabel)) } },
        { "UILocal/Prefabs/UIauto_finish", new[] { ("Label", typeof(UILabel)) } },
        // The reward board's gold and item counts; a dropped treasure's name, with a label a quality giving its colours.
        { "UILocal/Prefabs/HUD_Rewards", new[] { ("qualityLevel0/Label", typeof(UILabel)), ("qualityLevel1/Label", typeof(UILabel)) } },
        { "UILocal/Prefabs/TreasureInfo", new[] { ("Quality1", typeof(UILabel)), ("Quality2", typeof(UILabel)), ("Quality3", typeof(UILabel)),
            ("Quality4", typeof(UILabel)), ("Quality5", typeof(UILabel)), ("Quality6", typeof(UILabel)) } },
        // The mercenary window's tabs, each holding its list.
        { "UILocal/Prefabs/Guild/UIGuildMercenary", new (string, Type)[] { ("_myMerceny_UI/_mymerceny_ScrollView", null), ("_myMerceny_UI/_mymerceny_ScrollView/_mymerceny_Grid", null), ("_guildMerceny_UI/_guildmerceny_ScrollView", null) } },
        // The tip and its icon are panels (the icon's drawn above); the price stands in its group with the coin.
        { "UILocal/Prefabs/Battle/UITip", new[] { ("", typeof(UIPanel)), ("icon", typeof(UIPanel)), ("Money/MoneyNumber", typeof(UILabel)) } },
    };

    // The hero list's classification buttons and cells: each cell a button holding a hero card with its
    // icon and six equipment slots (Icon, BK, Plus).
    private static (string, Type)[] HeroViewChildren()
    {
        List<(string, Type)> children = new List<(string, Type)> { ("m_Scroll", typeof(UIPanel)) };
        for (int i = 0; i < 5; i++)
        {
            children.Add(("m_Classification" + i, typeof(UIButton)));
        }
        for (int i = 0; i < 6; i++)
        {
            string card = "m_Wrap/Cell" + i + "/Card";
            children.AddRange(new[] { ("m_Wrap/Cell" + i, typeof(UIButton)), (card, typeof(UIHeroCard)), (card, typeof(UIPanel)) });
            for (int j = 0; j < 6; j++)
            {
                foreach (string part in new[] { "Icon", "BK", "Plus" })
                {
                    children.Add((card + "/m_Equipments" + j + "/" + part, typeof(UISprite)));
                }
            }
        }
        return children.ToArray();
    }

    // The equip window: its panels slide (TweenPosition), the item's slot, the icons of the combine path
    // and the material cell (Icon, Frame, IsChip, Amount) that it copies, the combine's Animation (its clips in s_clips).
    private static (string, Type)[] HeroEquipChildren()
    {
        List<(string, Type)> children = new List<(string, Type)> { ("MainPanel", typeof(TweenPosition)), ("SubPanel", typeof(TweenPosition)),
("m_MainButton", typeof(UIButtonScale)), ("ItemMaterial", typeof(UIButton)), ("CombineObj", typeof(Animation)),
            ("ItemMaterial", typeof(UIButtonSoundPlayer)) };
        foreach (string cell in new[] { "ItemMaterial", "SubItemIcons0", "SubItemIcons1", "SubItemIcons2", "SubItemIcons3" })
        {
            if (cell != "ItemMaterial")
            {
                children.Add((cell, typeof(UIButton)));
            }
            children.AddRange(new[] { (cell + "/Icon", typeof(UITexture)), (cell + "/Frame", typeof(UISprite)), (cell + "/IsChip", typeof(UISprite)),
                (cell + "/Amount", typeof(UILabel)) });
        }
        // The sub window's parts stand in its panel, which shows them while it is out.
        foreach (string part in new[] { "SubItemIcons0", "SubItemIcons1", "SubItemIcons2", "SubItemIcons3", "SubArrow0", "SubArrow1", "SubArrow2", "SubItemName",
            "SubCombineButton", "SubCombineButton/SubCombineLabel", "SubBackButton", "ApproachObj", "CombineObj", "ItemMaterial" })
        {
            children.Add(("SubPanel/" + part, null));
        }
        // The where-to-get rows stand in ApproachObj and the combine's parts in CombineObj, which the window switches.
        children.Add(("SubPanel/ApproachObj/UIApproach", null));
        foreach (string part in new[] { "Grid", "MainIcon", "MainFrame", "MainChip", "Line", "CombineCost" })
        {
            children.Add(("SubPanel/CombineObj/" + part, null));
        }
        return children.ToArray();
    }

    // The enhance window: its talk bubble fades in, the hero grid's rows ("0", "-1", ...; in its scroll view) hold two cells ("0", "1")
    // each with a hero icon, and each equipment place an icon.
    private static (string, Type)[] EnchanceChildren()
    {
        List<(string, Type)> children = new List<(string, Type)> { ("m_TalkSprite", typeof(TweenAlpha)), ("m_TalkContent", typeof(TweenAlpha)),
            ("m_Scroll/m_Wrap", null) };
        for (int row = 0; row < 3; row++)
        {
            for (int cell = 0; cell < 2; cell++)
            {
                children.Add(("m_Scroll/m_Wrap/" + (-row) + "/" + cell + "/HeroIcon", typeof(UIHeroIcon)));
            }
        }
        for (int i = 0; i < 6; i++)
        {
            children.Add(("EquipmentParent" + i + "/Equipment", typeof(UIEquipment)));
        }
        return children.ToArray();
    }

    // A vertical list's three rows, one below the other in the wrap's order ("0", "-1", "-2").
    private static void WrapRows(UIScrollView view, UIWrapContent wrap)
    {
        view.movement = UIScrollView.Movement.Vertical;
        for (int row = 0; row < 3; row++)
        {
            Build(wrap.gameObject, (-row).ToString()).transform.localPosition = new Vector3(0f, -row * wrap.itemSize, 0f);
        }
    }

    // The melting choice: the four chosen parts, and the list's rows of six cells, each a part with its count.
    private static (string, Type)[] MeltingSelectChildren()
    {
        List<(string, Type)> children = new List<(string, Type)> { ("m_Scroll/m_Wrap", null) };
        for (int i = 0; i < 4; i++)
        {
            children.Add(("m_IconParents" + i + "/Equipment", typeof(UIEquipment)));
        }
        for (int row = 0; row < 3; row++)
        {
            for (int cell = 0; cell < 6; cell++)
            {
                children.Add(("m_Scroll/m_Wrap/" + (-row) + "/" + cell + "/Equipment", typeof(UIEquipment)));
                children.Add(("m_Scroll/m_Wrap/" + (-row) + "/" + cell + "/Amount/Label", typeof(UILabel)));
            }
        }
        return children.ToArray();
    }

    // A child button that sends the message to the object on a click (NGUI's UIButtonMessage).
    private static void Message(GameObject go, string button, string message)
    {
        UIButtonMessage sender = Build(go, button, typeof(UIButtonMessage)).GetComponent<UIButtonMessage>();
        sender.target = go;
        sender.functionName = message;
    }

    // Inspector-set arrays and lists ("Class.field") with the number of elements the prefab holds (others are empty).
    private static readonly Dictionary<string, int> s_arrays = new Dictionary<string, int>
    {
        { "BuyStaminaDialog.StaminaItems", 1 },
        { "WindowDialog.CoinIcon", 7 },
        { "CUITabWindow.m_Buttons", 3 },
        { "UIShopOnBuyItem.ItemAttr", 12 },
        { "UIHeroView.m_Classification", 5 }, { "UIHeroSort.m_SortButtons", 8 }, { "UIHero.m_Equipments", 6 },
        { "UIItemOnExp.HeroExpGridCtrls", 3 }, { "UIEnchance.EquipmentParent", 6 }, { "UIMelting.m_IconParents", 4 }, { "UIMeltingSelect.m_IconParents", 4 }, { "UIFetterView.m_Classification", 5 }, { "UIEnchance.EquipmentHints", 6 }, { "UIBackpackSetting.MenuList", 5 }, { "UIBackpackSetting.ItemGridCtrls", 4 }, { "UIBackpackSetting.ItemAttr", 12 },
        { "UIHeroDataGem.LoadEquipments", 6 }, { "UIHeroDataGem.EquipRankUpSFXParent", 6 }, { "UIHeroDataGem.EquipBackgroundCircle", 6 },
        { "UIHeroEquip.SubItemIcons", 4 }, { "UIHeroEquip.SubArrow", 3 }, { "UIHeroIntro.AttrStars", 4 }, { "UIHeroIntro.SkillButtons", 4 }, { "UIHeroIntro.SkillIcons", 4 }, { "UIHeroIntro.SkillTips", 4 },
        { "UIPVP.OpponentList", 3 }, { "PVPOpponent.IconList", 3 }, { "PVPOpponentInfo.TeamIcons", 3 },
        { "UIRanking.OutButton", 8 }, { "UIRanking.InButton", 10 }, { "UIRanking.Blocks", 4 }, { "UIRankingOnDetail._HeroList", 3 },
        { "UIChessBoard.objectlist", 2 },
        { "HUDPlayerRewards.qualityLevel", 2 },
        { "UIRelic.relicList", 8 }, { "UIRelic.HintList", 8 },
        { "UIRelicOnRune._RelicSlot", 9 }, { "RelicWrapSlot.Relics", 3 }, { "UIRelicOnRune.Sp_slotlock", 4 }, { "UIRelicOnRune.Lb_slotlock", 4 }, { "UIRelicOnRune.Btn_Menu", 4 }, { "UIRelicOnRune.Lb_RelicAttr", 6 },
        { "UIBlock_Rune.m_LbItemAttr", 4 },
        { "UIRunesWorldWar.worldMineObject", 3 }, { "UIRunesWorldWar.mineButton", 3 },
        { "UIRunesWorldWar.mineButtonLabel", 3 }, { "UIRunesWorldWar.mineButtonSprite", 3 },
        { "UIRunesWorldWar.mineStoneTexture", 3 }, { "UIRunesWorldWar.teamGrid", 3 },
        { "UIRunesWorldWar.timeLabel", 3 }, { "UIRunesWorldWar.enemyName", 3 }, { "UIRunesWorldWar.playerTeam", 3 },
        { "UIRunesWorldWar.enemyIcon", 3 }, { "UIRunesWorldWar.enemyLVLabel", 3 }, { "UIRunesWorldWar.mineNum", 3 },
        { "UIRunesWorldWar.state2TopLabel", 3 }, { "UIRunesWorldWar.state2RobLabel", 3 },
        { "UIRunesWorldWar.guildNameLabel", 3 },
        { "UIFormationPVP.Teams", 3 }, { "UIFormationPVP.Gifts", 4 }, { "UIFormationTeam.Places", 3 }, { "UIFormationTeam.TypeBtns", 3 },
        { "UIFormationPvPHeroSelect.mSelectHero", 3 }, { "UIFormationPvPHeroSelect.mHeroIcon", 3 }, { "UIFormationPvPHeroSelect.mFType", 3 },
        { "UIFormationPvPHeroSelect.mSelectlb", 3 }, { "UIFormationPvPHeroSelect.mSelectsp", 3 }, { "UIFormationPvPHeroSelect.eSelectHero", 3 },
        { "UIFormationPvPHeroSelect.eHeroIcon", 3 }, { "UIFormationPvPHeroSelect.eFType", 3 }, { "UIFormationPvPHeroSelect.eSelectlb", 3 },
        { "UIFormationPvPHeroSelect.eSelectsp", 3 }, { "UIFormationPvPHeroSelect.eSelectspArrow", 3 },
        { "UIAram_loading.listhero", 4 },
        { "UIActivityQuest.TabBtnList", 3 }, { "UITraceBack.m_RewardItemParent", 3 }, { "UIGrowingStamp.StampSlot", 4 }, { "UIStamp.slotList", 2 }, { "UIBossRewardSlot.itemSlot", 3 }, { "UIAramRewardSlot.itemSlot", 3 },
        { "UIRunesWorldWarReward.worldCoinLabel", 3 }, { "UIRunesWorldWarReward.isShowObject", 3 }, { "UIRunesWorldWarReward.isRobObject", 3 }, { "UIRunesWorldWarReward.rewardSlot", 3 },
        { "UIRunesWorldWarReward.mineStateLabel", 3 }, { "UIRunesWorldWarReward.backGroundSprite", 3 }, { "UIRunesWorldWarReward.itemGrid", 3 },
        { "UIRelicAttrAll.m_title", 11 }, { "UIRelicAttrAll.m_str", 11 }, { "UIRelicAttrAll.m_dex", 11 }, { "UIRelicAttrAll.m_int", 11 }, { "UIRelicAttrAll.m_vit", 11 },
    };

    // Panels of a window whose own inspector-set fields are filled as the window's are.
    private static readonly HashSet<Type> s_panels = new HashSet<Type>
    {
        typeof(UIHeroTeamPower), typeof(UIInfiniteScrollBar), typeof(UIHeroDataCard), typeof(UIHeroDataDetail), typeof(UIHeroDataGem),
        typeof(UIHeroDataFetter), typeof(UIHeroApproach), typeof(UILevel), typeof(ItemSlot), typeof(HeadIcon), typeof(UIBlock_Store), typeof(UIBlock_Ranking), typeof(ChainUISpriteLabel), typeof(UIAramChoiceHero),
        typeof(ChessBoardChoiceSlot), typeof(ChessAttrObject), typeof(UIHeroIcon), typeof(HeroExpGridCtrl), typeof(UIBlock_HeroExp), typeof(UIEquipment), typeof(UIGuildTalkSlot), typeof(RelicSlot), typeof(UIRelicSlot), typeof(UIRelicEquipR),
        // The rune window's two rune blocks.
        typeof(UIBlock_Rune),
        // The fight HUD's dialogue box (HUDGameUI.pUILive2D), which the tutorial's talks fill.
        typeof(UIAVG),
        // The guild dungeon's round banner in the fight HUD.
        typeof(HUDGuildCopies),
    };

    // Windows and rows whose buttons are sprites with colliders on the prefab.
    private static readonly HashSet<Type> s_spriteButtons = new HashSet<Type> { typeof(UIGuildList), typeof(UIGuildManager), typeof(UIEnchance) };

    // Windows that no button of src opens: a button named as the window's class on the prefab of the window it
    // belongs with, opening it by its path.
    private static readonly Dictionary<string, (string, Action<GameObject>)[]> s_opens = new Dictionary<string, (string, Action<GameObject>)[]>
    {
        { "UILocal/Prefabs/Shop/UIShop", new (string, Action<GameObject>)[] { ("UIShopOnSell", button => Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Shop/UIShopOnSell")) } },
        { "UILocal/Prefabs/BackPack/UIBackpack", new (string, Action<GameObject>)[] { ("UIMelting", button => Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIMelting")) } },
        { "UILocal/Prefabs/Store/UIStore", new (string, Action<GameObject>)[] { ("VIPGift", button => Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Shop/UIGift")) } },
        { "UILocal/Prefabs/Battle/UICaveInstance", new (string, Action<GameObject>)[] { ("CaveTip", button => Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Battle/CaveTip")) } },
    };

    // Inspector-set lists whose elements the prefab holds under another of its children (a wrap content's rows).
    private static readonly Dictionary<string, string> s_listParents = new Dictionary<string, string>
    {
        { "UIItemOnExp.HeroExpGridCtrls", "WrapContent" },
        // A stamp's material row, which it hides at the last level.
        { "UIStamp.slotList", "Materials" },
        // The ranking's rows, the cells of its wrap.
        { "UIRanking.Blocks", "WrapContent" },
    };

    // Inspector-set fields the prefab leaves empty (the code builds them when empty).
    private static readonly HashSet<string> s_unset = new HashSet<string> { "UIBlock_HeroExp.HeroIcon", "UIGuildGiftAssignItemChip._item_Clone", "HUDGameUI.m_GamePad", "HUDGameUI.QTEEvent", "LeaderArrow2.worldToScreenTrans", "HUDButton.uiButton",
        // The pause's dialogs and options page, which the level option makes as a fight first pauses.
        "HUDLevelOption.ARAMDialog", "HUDLevelOption.uiOption", "HUDARAMDialog.uiOption",
        // A chat line's item slot, made under its item's object when the line first shows a part request.
        "UIGuildTalkSlot._main_Item",
        // A building of the fight is synchronised only in a networked fight, which makes its copy.
        "IController.networking",
        // The relic window hands its panels and the windows they open itself (and its equip panel).
        "UIRelicEquipR.m_UIRelic", "UIRelicLvR.m_UIRelic", "UIRelicStarR.m_UIRelic", "UIRelicRankUPR.m_UIRelic", "UIRelicEquip.m_UIRelic", "UIRelicEquip.equipR",
        "UIRelicBreak.m_UIRelic", "UIRelicBreak.equipR" };

    // Inspector-set GameObject fields whose object carries a component the code asks of it, by window and field.
    private static readonly Dictionary<(Type, string), Type> s_fieldComponents = new Dictionary<(Type, string), Type>
    {
        { (typeof(UIGacha), "card_Set"), typeof(UIGachaCardset) },
        { (typeof(UIFormationPvPHeroSelect), "mMask"), typeof(UIPanel) },
        { (typeof(UIFormationPvPHeroSelect), "eMask"), typeof(UIPanel) },
        { (typeof(UIGacha), "vip_card_Set"), typeof(UIGachaCardset) },
        { (typeof(UIItemOnDetail), "ScrollBroad"), typeof(UIPanel) },
        { (typeof(UIGuildFree), "_guild4"), typeof(UIGuildList) },
        { (typeof(UIGuildFree), "_search_Result"), typeof(UIGuildList) },
        { (typeof(UIGuildFree), "_scrollview"), typeof(UIPanel) },
        { (typeof(UIGuild), "_respect_Use"), typeof(UIPanel) },
        { (typeof(UIGuild), "_respect_Gain"), typeof(UIPanel) },
        { (typeof(UIGuildManager), "_manager_Manager_UI"), typeof(UIPanel) },
        { (typeof(UIGuildJoin), "_nopeople_UI"), typeof(UIPanel) },
        { (typeof(UIGuildIconList), "_buy_UI"), typeof(UIPanel) },
        { (typeof(UIGuildGiftAssignList), "_object_prefab"), typeof(UIGuildGiftAssignListSlot) },
        { (typeof(UIGuildGiftAssignListSlot), "_line_Perfab"), typeof(UIGuildGiftAssignListItem) },
        { (typeof(UIGuildRankIcon), "_buy_UI"), typeof(UIPanel) },
        { (typeof(HUDLevelOption), "PauseDialog"), typeof(HUDOptionDialog) },
        { (typeof(UIGuildMercenary), "_merceny_Prefab"), typeof(UIGuildMercenymy) },
        { (typeof(UIGuildInstanceRank), "_no_People"), typeof(UIPanel) },
        { (typeof(UIAramRule), "_reward_Prefab"), typeof(RewardItemPrefab) },
    };

    // Wrap contents holding cells on the prefab, by window and field: the vertical scroll view field they lie
    // in, the cells' component, their number, and how many parts of a cell carry it (none: the cell does).
    private static readonly Dictionary<(Type, string), (string, Type, int, int)> s_cells = new Dictionary<(Type, string), (string, Type, int, int)>
    {
        { (typeof(UIGuild), "_grid"), ("_scrollView", typeof(UIGuildMember), 3, 0) },
        { (typeof(UIGuildManager), "_manager_grid"), ("_manager_scrollview", typeof(UIGuildMangerList), 3, 0) },
        { (typeof(UIGuildJoin), "_grid"), ("_scrollView", typeof(UIGuildJoinMember), 3, 0) },
        { (typeof(UIGuildIconList), "_grid"), ("_scrollview", typeof(UIGuildIcon), 2, 5) },
        { (typeof(UIGuildRankIcon), "_wrapcontent"), ("_scrollview", typeof(UIGuildRankIconChip), 3, 0) },
        { (typeof(UIGuildBattleMarket), "_beg_Grid"), ("_begView", typeof(UIGuildBeggingList), 3, 0) },
        { (typeof(UIGuildBegging), "_wrapcontent"), ("_scorllview", typeof(UIGuildChipSlot), 2, 4) },
        { (typeof(UIGuildTalk), "_grid"), ("_scrollview", typeof(TalkPrefab), 3, 0) },
        { (typeof(UIGuildGiftAssign), "_grid"), ("_scrollview", typeof(UIGuildGiftAssignItemChip), 2, 0) },
        { (typeof(UIGuildGiftRequest), "_wrapcontent"), ("_scrollview", typeof(UIGuildGiftRequestChip), 2, 0) },
        { (typeof(UIGuildMercenary), "_guildmerceny_Grid"), ("_guildmerceny_ScrollView", typeof(UIGuildAllMercenary), 2, 3) },
        { (typeof(UIGuildMercenaryList), "_grid"), ("_scrollview", typeof(UIGuildMercenaryHero), 2, 6) },
        { (typeof(UIBossReward), "wrapPlayer"), ("scrollview", typeof(UIBossRewardSlot), 3, 0) },
        { (typeof(UIAramReward), "wrap"), ("rule_Scroll", typeof(UIAramRewardSlot), 4, 0) },
        { (typeof(UIGuildGiftDetail), "_wrapcontent"), ("_scrollview", typeof(UIGuildGiftAssignListItem), 3, 0) },
        { (typeof(UIGuildItemLog), "_wrapcontent"), ("_scrollView", typeof(UIGuildInstanceItemList), 3, 0) },
        { (typeof(UIGuildInstanceRank), "_wrapcontent"), ("_scrollview", typeof(UIGuildRankSlot), 4, 0) },
    };

    // Components whose parts stand under one of their own objects, by component: that object's field.
    private static readonly Dictionary<Type, string> s_contents = new Dictionary<Type, string>
    {
        { typeof(PVPLogSlot), "go" },
        { typeof(UIGuildJoinMember), "_child" },
        { typeof(UIHeroItem), "ItemContent" },
    };

    // Parts of a component that stand under another of its objects, which the code shows and hides, by
    // component: that object's field with its parts' fields (a button's label stands on its button).
    private static readonly Dictionary<Type, (string, string[])[]> s_holders = new Dictionary<Type, (string, string[])[]>
    {
        // A chat line's part request: the request's buttons, its tip and the item stand in the chip's part; a talk line's text and time in the talk's.
        { typeof(UIGuildTalkSlot), new[] { ("_talk_UI", new[] { "_text", "_time" }), ("_request_UI", new[] { "_tip_Btn", "_beg_Btn", "_amount_Text" }), ("_tip_UI", new[] { "_tipclose_Btn", "_chip_Count" }),
            ("_chip_UI", new[] { "_chipname", "_chiptime", "_item_Text", "_item_Object", "_givechip_Name", "_request_UI", "_tip_UI" }) } },
        // The chat's world and guild tabs: each tab's input, send button and texts stand in its top, which the other tab hides;
        // the contribution tip's parts in the tip, the notice's in the notice, each hidden until it shows.
        { typeof(UIGuildTalk), new[] { ("_WorldTop", new[] { "_Talk_Btn", "_input", "_TalkText" }),
            ("_GuildTop", new[] { "_Guild_Talk_Btn", "_guildinput", "_request_Btn", "_request_Time", "_chip_Count_Mid", "_ChipHint" }),
            ("_Tip_UI", new[] { "_tip_Up", "_chip_Count", "_tip_Close_Btn" }), ("_top_Post", new[] { "_Top_BackGround", "_Top_Name", "_Top_Talk" }) } },
        { typeof(UIGuildMercenaryHero), new[] { ("_have_Use", new[] { "_use_Text" }) } },
        // The double kill's label, which the HUD fills at its start, stands in its hidden holder; each dig state's parts in its state.
        { typeof(HUDARAMInfo), new[] { ("thirdKillLabelObject", new[] { "thirdKillLabel" }) } },
        { typeof(UIRunesWar), new[] { ("SingleState1", new[] { "SingleState1Grid", "SingleState1ItemSlot" }), ("SingleState2", new[] { "CoinTextState2" }), ("SingleState3", new[] { "CoinTextState3" }) } },
        { typeof(UIGuildInstanceList), new[] { ("_goTo_Btn", new[] { "_goTo_Button_Text" }), ("_choice_Btn", new[] { "_choice_Button_Text" }),
            ("_limit_Btn", new[] { "_limit_Btn_Text" }), ("_open_Btn", new[] { "_open_Btn_Text" }),
            ("_bottom_gameobject1", new[] { "_bottom_Title2" }), ("_bottom_gameobject2", new[] { "_bottom_Title1_1", "_bottom_Title1_2" }) } },
        { typeof(UIGuildGiftRequestChip), new[] { ("_detail_Btn", new[] { "_detail_Button_Text" }), ("_haveRequest_Btn", new[] { "_haveRequest_Button_Text" }),
            ("_notRequest_Btn", new[] { "_notRequest_Button_Text" }) } },
        { typeof(UIGuildGiftDetail), new[] { ("_haveRequest_Btn", new[] { "_haveRequest_Button_Text" }), ("_notRequest_Btn", new[] { "_notRequest_Button_Text" }) } },
        { typeof(UIGuildMember), new[] { ("_god_Btn", new[] { "God_Btn_Label" }) } },
        // The relic panels' break parts stand in the break view, which each panel hides in its normal view, and the normal
        // view's parts in that view, which the break view hides.
        { typeof(UIRelicLvR), new[] { ("BreakGo", new[] { "Breakslot", "BreakName", "NowBreak", "NewBreak", "BreakEffect", "BreakBtn", "oldbreakattr", "newbreakattr", "MatGrid", "newMaxBreak" }),
            ("LvGo", new[] { "Lvslot", "LvName", "NowLv", "Newlv", "LvEffetc", "Rate", "oneCost", "oneUPBtn", "tenUPBtn", "oldLvattr", "newLvattr" }) } },
        { typeof(UIRelicStarR), new[] { ("BreakGo", new[] { "Breakslot", "BreakName", "NowBreak", "NewBreak", "BreakEffect", "BreakBtn", "oldbreakattr", "newbreakattr", "MatGrid" }),
            ("StarGo", new[] { "Starslot", "StarName", "NowStarRank", "NowStar", "StarEffetc", "Rate", "oneCost", "oneUPBtn", "tenUPBtn", "oldattr", "newattr" }) } },
        // The rank-up panel's parts stand in its rank-up view and its top-rank view, which it shows in turn.
        { typeof(UIRelicRankUPR), new[] { ("RankUpO", new[] { "Nowslot", "Newslot", "upName", "upEffect", "upBtn", "MatGrid", "nowattr", "newattr" }),
            ("MaxO", new[] { "maxName", "maxSlot", "maxEffect", "maxAttr" }) } },
        { typeof(UIHeroItem), new[] { ("EquipButton", new[] { "ButtonText" }) } },
        // The enhance window's chosen part (its name, plus, rate and attributes) stands in its information, which choosing another hero hides.
        { typeof(UIEnchance), new[] { ("ItemInformation", new[] { "EquipmentName", "EquipmentPlus", "EquipmentRate", "EquipmentAttr" }) } },
        // An arena opponent's gem count stands on its reward marker, which a card without gems hides.
        { typeof(PVPOpponent), new[] { ("reward", new[] { "rewaedlb" }) } },
        // A formation chest's rank, price and time stand in the states that show them; the chest window's buttons in their panels.
        { typeof(FormationGiftSlot), new[] { ("Unlock_UI", new[] { "Rank_Text" }), ("Open_UI", new[] { "Cost_Text" }), ("Bot_UI", new[] { "Bot_Text" }) } },
        { typeof(UIFormationPVPGiftDetail), new[] { ("Start_UI", new[] { "StartMain_Btn", "StartMainBtn_Text" }), ("Open_UI", new[] { "OpenMain_Btn", "OpenTime_Text", "OpenCost_Text" }),
            ("Lock_UI", new[] { "LockMain_Btn", "LockCost_Text" }) } },
        // The login panel's server choice and enter buttons stand in enterGameObj, the licence parts in LicenseObj, which it
        // hides under LoginScreen and the loading; the talk's bubble text in its bubble, its speaker and lines in its text box.
        { typeof(LoginPanel), new[] { ("enterGameObj", new[] { "SelectButton", "ServerName", "Status", "EnterGame", "ISGameLogin", "AccountID" }),
            ("LicenseObj", new[] { "LicenseButton", "PrivateButton", "AgreeButton", "AgreeSpriteObj", "AgreeLabel" }) } },
        { typeof(UIAVG), new[] { ("_message_UI", new[] { "_message_Text" }), ("_text_UI", new[] { "_main_Name", "_main_Text1", "_main_Text2" }) } },
    };

    // Labels that are an input field's label on the prefab (typing shows there), by window and label field, with
    // the field holding that input, or null where the code reads the label alone.
    private static readonly Dictionary<(Type, string), string> s_inputLabels = new Dictionary<(Type, string), string>
    {
        { (typeof(UIGuildFree), "_create_Input"), "_create_Input_Value" },
        { (typeof(UIGuildFree), "_search_Input"), null },
    };

    // Registers every concrete subclass of windowBase in the game under the path getPath gives for it. Where
    // several give one path, the one named like the path's last part has it, else the first.
    public static void AddWindows(Type windowBase, Func<Type, string> getPath)
    {
        foreach (Type type in s_game.GetTypes())
        {
            if (windowBase.IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters)
            {
                string path = getPath(type);
                if (!s_windows.ContainsKey(path) || path.EndsWith("/" + type.Name))
                {
                    s_windows[path] = type;
                }
            }
        }
    }

    // Engine.PrefabResolver: a window's prefab, or a blank GameObject carrying the component the path names
    // (its last part, as "UILocal/Prefabs/ItemSlot" carries ItemSlot) or the table above gives. Tables and
    // dungeon data are text files under src/Resources, never prefabs (but for the table's container of
    // BSC texts, whose list is blank here).
    public static UnityEngine.Object Resolve(string path)
    {
        if ((path.StartsWith("Table/") || path.StartsWith("ScenePageData/")) && !s_components.ContainsKey(path))
        {
            return null;
        }
        string name = path.Substring(path.LastIndexOf('/') + 1);
        if (name.Length == 0)
        {
            // A folder's path names no asset.
            return null;
        }
        if (path.StartsWith("Model/animation/"))
        {
            // A character's motion: a blank clip of one second.
            AnimationClip clip = new AnimationClip();
            clip.name = name;
            clip.SetCurve(string.Empty, typeof(Transform), "blank", AnimationCurve.Linear(0f, 0f, 1f, 0f));
            return clip;
        }
        if (path.StartsWith("Sound/"))
        {
            // A sound is a blank clip: the audio stand-in keeps what plays, nothing is heard.
            return new AudioClip { name = name };
        }
        if (path.StartsWith("Texture/"))
        {
            // Missing art: a blank texture named as its file, or none where the path names no file.
            return name == string.Empty ? null : new Texture2D(1, 1) { name = name };
        }
        Type component;
        if (!s_windows.TryGetValue(path, out component) && !s_components.TryGetValue(path, out component))
        {
            component = name.Length > 0 ? s_game.GetType(name) : null;
            if (component != null && (!typeof(Component).IsAssignableFrom(component) || component.IsAbstract))
            {
                component = null;
            }
        }
        Type[] more;
        GameObject go = Build(null, name, s_more.TryGetValue(path, out more) ? more.Prepend(component).Distinct().ToArray() : new[] { component });
        if (path.StartsWith("Model/"))
        {
            BuildModel(go);
        }
        Action<GameObject> setup;
        if (s_setup.TryGetValue(path, out setup))
        {
            setup(go);
        }
        (string, Type)[] children;
        if (s_children.TryGetValue(path, out children))
        {
            foreach ((string child, Type type) in children)
            {
                // A child of a child is named by its path, the prefab itself by ""; a child that is there gets the
                // component (added if missing) with its own inspector-set fields.
                Transform there = child.Length == 0 ? go.transform : go.transform.Find(child);
                int slash = child.LastIndexOf('/');
                if (there != null)
                {
                    if (type != null)
                    {
                        Fill(there.gameObject, there.GetComponent(type) ?? there.gameObject.AddComponent(type));
                    }
                }
                else
                {
                    // Parents missing on the path are built blank.
                    GameObject parent = go;
                    foreach (string part in (slash < 0 ? string.Empty : child.Substring(0, slash)).Split('/', StringSplitOptions.RemoveEmptyEntries))
                    {
                        parent = parent.transform.Find(part) != null ? parent.transform.Find(part).gameObject : Build(parent, part);
                    }
                    // A field's object of that name is moved there, so that the field holds the child.
                    Transform field = slash < 0 ? null : go.transform.Find(child.Substring(slash + 1));
                    if (field == null)
                    {
                        Build(parent, child.Substring(slash + 1), type);
                    }
                    else
                    {
                        field.parent = parent.transform;
                        if (type != null)
                        {
                            Fill(field.gameObject, field.GetComponent(type) ?? field.gameObject.AddComponent(type));
                        }
                    }
                }
            }
        }
        string[] clips;
        if (s_clips.TryGetValue(path, out clips))
        {
            foreach (string clip in clips)
            {
                go.GetComponentInChildren<Animation>(true).AddClip(new AnimationClip(), clip);
            }
        }
        (string, Action<GameObject>)[] opens;
        if (s_opens.TryGetValue(path, out opens))
        {
            foreach ((string opener, Action<GameObject> open) in opens)
            {
                GameObject button = Build(go, opener, typeof(UISprite), typeof(BoxCollider), typeof(UIButton));
                button.GetComponent<UIButton>().onClick.Add(new EventDelegate(() => open(button)));
            }
        }
        return go;
    }

    // The limit gifts' list: a horizontal wrap in the scroll view of three cells (a screen of them), each holding
    // the gift block that the window finds by name.
    private static void LimitGifts(GameObject go)
    {
        UILimitGift gifts = go.GetComponent<UILimitGift>();
        gifts.WrapContent.transform.parent = gifts.scrollview.transform;
        for (int i = 0; i < 3; i++)
        {
            GameObject cell = Build(gifts.WrapContent.gameObject, "Cell" + i);
            cell.transform.localPosition = new Vector3(i * gifts.WrapContent.itemSize, 0f, 0f);
            // The locked gift's text waits hidden.
            Build(cell, "UIBlock_Gift", typeof(UIBlock_Gift)).GetComponent<UIBlock_Gift>().m_Label_Limit.gameObject.SetActive(false);
        }
    }

    // The clips a prefab's Animation (its own, else its child's) plays by name (blank: they end at once).
    private static readonly Dictionary<string, string[]> s_clips = new Dictionary<string, string[]>
    {
        { "UILocal/Prefabs/UIHeroData", new[] { "UI_hero_rankup" } },
        { "UILocal/Prefabs/UIMelting", new[] { "UIMelting_motion" } },
        { "UILocal/Prefabs/UIARAMResult", new[] { "UIARAMResult_lift", "UIARAMResult_right" } },
        // The gem window's combine, by its number of materials (the item table's four).
        { "UILocal/Prefabs/UIHeroEquip", new[] { "icon_combine_big01", "icon_combine_big02", "icon_combine_big03", "icon_combine_big04" } },
        { "UILocal/Prefabs/Relic/UIRelicLvR", new[] { "UIRelicLV_success_motion", "UIRelicLV_fail_motion", "UIRelicLvBreak_motion" } },
        { "UILocal/Prefabs/Relic/UIRelicStarR", new[] { "UIRelicStarup_success_motion", "UIRelicStarup_fail_motion", "UIRelicStarBreak_motion" } },
        { "UILocal/Prefabs/Relic/UIRelicRankUPR", new[] { "UIRelicRankUPR_motion", "UIRelicRankUPRMAX_motion" } },
    };

    // A GameObject carrying the components, whose inspector-set fields of a GameObject or Component type
    // hold blank child objects of that type, named after the field.
    public static GameObject Build(GameObject parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        foreach (Type component in components)
        {
            if (component != null)
            {
                Fill(go, go.AddComponent(component));
            }
        }
        return go;
    }

    public static void Fill(GameObject go, Component c)
    {
        // An NGUI button is tapped through its collider.
        if (c is UIButton && go.GetComponent<Collider>() == null)
        {
            go.AddComponent<BoxCollider>();
        }
        for (Type t = c.GetType(); t != null && t.Assembly == s_game; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                Type component;
                if (IsInspectorSet(f) && f.GetValue(c) == null && !s_inputLabels.ContainsValue(f.Name))
                {
                    (string, Type, int, int) cells;
                    if (s_cells.TryGetValue((t, f.Name), out cells))
                    {
                        UIScrollView view = (UIScrollView)t.GetField(cells.Item1).GetValue(c);
                        if (view == null)
                        {
                            view = Build(go, cells.Item1).AddComponent<UIScrollView>();
                            t.GetField(cells.Item1).SetValue(c, view);
                        }
                        view.movement = UIScrollView.Movement.Vertical;
                        GameObject grid = Build(view.gameObject, f.Name);
                        for (int i = 0; i < cells.Item3; i++)
                        {
                            GameObject cell = Build(grid, i.ToString(), cells.Item4 == 0 ? cells.Item2 : null);
                            for (int j = 0; j < cells.Item4; j++)
                            {
                                Build(cell, j.ToString(), cells.Item2);
                            }
                        }
                        f.SetValue(c, grid.AddComponent(f.FieldType));
                        Clip(view, (UIWrapContent)f.GetValue(c), cells.Item3);
                    }
                    else if (f.FieldType == typeof(GameObject) && s_fieldComponents.TryGetValue((t, f.Name), out component))
                    {
                        f.SetValue(c, Build(go, f.Name, component));
                    }
                    else if (f.FieldType == typeof(GameObject))
                    {
                        // A child built under the field's name (s_children) is the one it holds.
                        Transform named = FindDeep(go.transform, f.Name);
                        f.SetValue(c, named != null ? named.gameObject : Build(go, f.Name));
                    }
                    else if (f.FieldType == typeof(Transform))
                    {
                        f.SetValue(c, Build(go, f.Name).transform);
                    }
                    else if (f.FieldType.IsGenericType && s_arrays.TryGetValue(t.Name + "." + f.Name, out int listCount))
                    {
                        // An inspector-set list of components, as many as the table gives.
                        System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(f.FieldType);
                        string under;
                        GameObject parent = s_listParents.TryGetValue(t.Name + "." + f.Name, out under) ? go.transform.Find(under).gameObject : go;
                        for (int i = 0; i < listCount; i++)
                        {
                            list.Add(Build(parent, f.Name + i, f.FieldType.GetGenericArguments()[0]).GetComponent(f.FieldType.GetGenericArguments()[0]));
                        }
                        f.SetValue(c, list);
                    }
                    else if (f.FieldType == typeof(UIButton) && s_spriteButtons.Contains(t))
                    {
                        // These windows' buttons are sprites with colliders, which their code turns off and repaints.
                        f.SetValue(c, Build(go, f.Name, typeof(UISprite), typeof(BoxCollider)).AddComponent(f.FieldType));
                    }
                    else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
                    {
                        // A panel of the table below is filled in turn; its field pointing back at an
                        // object above it stays empty.
                        if (s_panels.Contains(c.GetType()) && IsAbove(go, f.FieldType))
                        {
                            continue;
                        }
                        // A child built under the field's name (s_children) is the one it holds; a field of s_own
                        // holds the object's own.
                        Transform named = FindDeep(go.transform, f.Name);
                        GameObject child = s_own.Contains(t.Name + "." + f.Name) ? go : named != null ? named.gameObject : Build(go, f.Name);
                        Component part = child.GetComponent(f.FieldType) ?? child.AddComponent(f.FieldType);
                        f.SetValue(c, part);
                        if (part is UINumberAnimation && child.GetComponent<UILabel>() == null)
                        {
                            // A number animation counts on its object's label.
                            child.AddComponent<UILabel>();
                        }
                        string load;
                        if (part is UILoadCommon && s_loads.TryGetValue(t.Name + "." + f.Name, out load))
                        {
                            ((UILoadCommon)part).m_sPath = load;
                        }
                        if (s_panels.Contains(f.FieldType) || part is UIButton)
                        {
                            Fill(child, part);
                        }
                    }
                    else if (f.FieldType.IsArray && (f.FieldType.GetElementType() == typeof(GameObject)
                        || (typeof(Component).IsAssignableFrom(f.FieldType.GetElementType()) && !f.FieldType.GetElementType().IsAbstract)))
                    {
                        // An inspector-set array: as many blank children as the table gives (else none), named
                        // after the field and their index.
                        Type element = f.FieldType.GetElementType();
                        s_arrays.TryGetValue(t.Name + "." + f.Name, out int count);
                        Array array = Array.CreateInstance(element, count);
                        for (int i = 0; i < count; i++)
                        {
                            GameObject child = Build(go, f.Name + i, element == typeof(GameObject) ? null : element);
                            array.SetValue(element == typeof(GameObject) ? (object)child : child.GetComponent(element), i);
                        }
                        f.SetValue(c, array);
                    }
                }
                else if (IsInspectorSet(f) && f.GetValue(c) is System.Collections.IList list && list.Count == 0 && f.FieldType.IsGenericType
                    && typeof(Component).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]) && s_arrays.TryGetValue(t.Name + "." + f.Name, out int count))
                {
                    // An inspector-set list, as an array above.
                    Type element = f.FieldType.GetGenericArguments()[0];
                    string under;
                    GameObject parent = s_listParents.TryGetValue(t.Name + "." + f.Name, out under) ? Build(go, under) : go;
                    for (int i = 0; i < count; i++)
                    {
                        list.Add(Build(parent, f.Name + i, element).GetComponent(element));
                    }
                }
            }
            string content;
            if (s_contents.TryGetValue(t, out content))
            {
                // The parts stand under the object that the code shows and hides.
                Transform holder = ((GameObject)t.GetField(content).GetValue(c)).transform;
                foreach (Transform part in go.transform.Cast<Transform>().ToArray())
                {
                    if (part != holder)
                    {
                        part.parent = holder;
                    }
                }
            }
            (string, string[])[] holders;
            if (s_holders.TryGetValue(t, out holders))
            {
                foreach ((string holder, string[] parts) in holders)
                {
                    foreach (string part in parts)
                    {
                        Part(t, c, part).parent = Part(t, c, holder);
                    }
                }
            }
            foreach (KeyValuePair<(Type, string), string> input in s_inputLabels)
            {
                if (input.Key.Item1 == t)
                {
                    UILabel label = (UILabel)t.GetField(input.Key.Item2).GetValue(c);
                    UIInput field = label.gameObject.AddComponent<UIInput>();
                    field.label = label;
                    if (input.Value != null)
                    {
                        t.GetField(input.Value).SetValue(c, field);
                    }
                }
            }
        }
    }

    // The object that a component's field of a GameObject or Component type holds.
    private static Transform Part(Type t, Component c, string field)
    {
        object part = t.GetField(field).GetValue(c);
        return part is GameObject go ? go.transform : ((Component)part).transform;
    }

    private static Transform FindDeep(Transform t, string name)
    {
        for (int i = 0; i < t.childCount; i++)
        {
            Transform found = t.GetChild(i).name == name ? t.GetChild(i) : FindDeep(t.GetChild(i), name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    // A scroll view's clip region around the cells of its vertical wrap (indices 0 down), so that laying its
    // content out moves none of them out of view.
    public static void Clip(UIScrollView view, UIWrapContent wrap, int cells)
    {
        view.panel.baseClipRegion = new Vector4(0f, -(cells - 1) * wrap.itemSize * 0.5f, wrap.itemSize, cells * wrap.itemSize);
    }

    private static bool IsAbove(GameObject go, Type type)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            if (t.GetComponent(type) != null)
            {
                return true;
            }
        }
        return false;
    }

    // The shared prefab each UILoadCommon field ("Class.field") places under itself.
    private static readonly Dictionary<string, string> s_loads = new Dictionary<string, string>
    {
        { "UIHero.m_uiLoadIcon", "UILocal/Common/HeroIcon" }, { "UIHeroEquip.m_ItemLoader", "UILocal/Prefabs/ItemSlot" },
        { "UIHeroItem.ItemIconParent", "UILocal/Common/UIEquipment" }, { "UIHeroStarUp.OldHeroLoad", "UILocal/Common/HeroIcon" }, { "UIHeroStarUp.NewHeroLoad", "UILocal/Common/HeroIcon" },
        { "UIHeroItemConfirm.NowIconParent", "UILocal/Common/UIEquipment" }, { "UIHeroItemConfirm.NewIconParent", "UILocal/Common/UIEquipment" },
        { "UIGuildAllMercenary._load", "UILocal/Common/HeroIcon" },
    };

    // Fields holding a component on the object itself: a relic slot is its own button.
    private static readonly HashSet<string> s_own = new HashSet<string> { "RelicSlot.Btn" };

    // Fields hidden in the inspector whose value the prefab still holds.
    private static readonly HashSet<string> s_hidden = new HashSet<string> { "UIHeroDataGem.RankUpButton", "UIGifts.lBtn", "UIGifts.rBtn" };

    private static bool IsInspectorSet(FieldInfo f)
    {
        return !f.IsInitOnly && !s_unset.Contains(f.DeclaringType.Name + "." + f.Name) && (!f.IsDefined(typeof(HideInInspector), false) || s_hidden.Contains(f.DeclaringType.Name + "." + f.Name)) && !f.IsDefined(typeof(NonSerializedAttribute), false)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
    }
}
