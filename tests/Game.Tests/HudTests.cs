using UnityEngine;
using Xunit;

// The fight's controls as the host wires them, in a normal stage entered as the team choice enters
// it, without auto-battle; the portraits and gauges as a fight on auto moves them; then the rules of
// the HUD pieces they rest on.
[Collection("Engine")]
public class HudTests
{
    static TELRIRELMainController EnterStage()
    {
        TELRIRELMainController main = DeadTests.EnterStage();
        HostRun.RunUntil(() => main.MonstersStillAlive.Count == 3);
        return main;
    }

    [Fact]
    public void A_skill_button_uses_the_heros_skill_while_its_cooldown_and_MP_allow()
    {
        using (HostRun run = HostRun.InLobby())
        {
            TELRIRELMainController main = EnterStage();
            PCController hero = main.MainPC;
            FightSkill skill = hero.Influence.m_Skills[0];
            int mp = hero.CharAttr.MP;

            run.Tap("_pSkillBtn");
            Assert.True(hero.CharAnimation.IsPlayingSkill);
            Assert.True(skill.IsCoolDowning);
            Assert.Equal(mp - skill.MPCost, hero.CharAttr.MP);
            HostRun.Frames(2);
            Assert.Equal("5", GameObject.Find("_pSkillBtn/pCDLabel").GetComponent<UILabel>().text);

            // Tapped again within its cooldown, nothing is spent (its hits may have given MP back).
            HostRun.RunUntil(() => !hero.CharAnimation.IsPlayingSkill);
            mp = hero.CharAttr.MP;
            run.Tap("_pSkillBtn");
            Assert.Equal(mp, hero.CharAttr.MP);
            Assert.False(hero.CharAnimation.IsPlayingSkill);

            // Cooled down, but with too little MP, it is refused.
            skill.CutLastCoolDownTime(-skill.CoolDown);
            hero.CharAttr.MP = skill.MPCost - 1;
            run.Tap("_pSkillBtn");
            Assert.False(skill.IsCoolDowning);
            Assert.False(hero.CharAnimation.IsPlayingSkill);
        }
    }

    [Fact]
    public void After_a_leader_change_each_portrait_shows_its_own_heros_HP_and_UC()
    {
        using (HostRun run = HostRun.InLobby())
        {
            // Stage 1-2's Ogre fells the leader of a team that it beats on auto, and the next hero comes in.
            DeadTests.TakeOutHero10101();
            TELRIRELMainController main = DeadTests.EnterStage(100102);
            PCController leader = main.MainPC;
            HostRun.RunUntil(() => GameObject.Find("AutoBtn") != null);
            run.Tap("AutoBtn");
            HostRun.RunUntil(() => main.MainPC != leader);
            System.Collections.Generic.List<HUDCharacter> portraits = main.GameUI.m_ctrl.HUD_PlayerStats.character;
            Assert.Equal("0/" + leader.CharAttr.MaxHP, portraits[leader.TeamIndex].hpLabel.text);
            for (int i = 0; i < portraits.Count; i++)
            {
                CharacterAttribute attr = main.iCtrlManager.PlayerTeam[i].CharAttr;
                Assert.Equal(attr.HP + "/" + attr.MaxHP, portraits[i].hpLabel.text);
                Assert.Equal(attr.UC + "/" + attr.MaxUC, portraits[i].ucLabel.text);
            }
        }
    }

    [Fact]
    public void A_tap_on_a_members_portrait_brings_him_on_as_leader_unless_he_has_fallen()
    {
        using (HostRun run = HostRun.InLobby())
        {
            TELRIRELMainController main = EnterStage();
            PCController leader = main.MainPC;
            IController member = main.iCtrlManager.PlayerTeam[1];
            run.Tap("HUD_PlayerStats/prefabs_member");
            Assert.Same(member, main.MainPC);
            // The first leader, now on that portrait, is refused once he has fallen.
            HostRun.RunUntil(() => main.GameUI.CanChangePC(1) && !main.IsChangingPC(1));
            leader.CharAttr.HP = 0;
            run.Tap("HUD_PlayerStats/prefabs_member");
            Assert.Same(member, main.MainPC);
        }
    }

    [Fact]
    public void UC_and_MP_stop_at_their_maximum_and_a_full_UC_gauge_plays_the_UC_skill()
    {
        using (HostRun run = HostRun.InLobby())
        {
            TELRIRELMainController main = EnterStage();
            PCController hero = main.MainPC;
            HUDCharacter portrait = main.GameUI.m_ctrl.HUD_PlayerStats.character[0];
            // On auto the first room is cleared: its round charges UC by twice the gauge (QC_Charging
            // 2) and the room's clear MP by a whole bar (QC_Charging_MP 1); both stop full.
            run.Tap("AutoBtn");
            HostRun.RunUntil(() => main.Dungeon.CurrentRoom.RoomID == "1001012" && main.MonstersStillAlive.Count == 2);
            Assert.Equal("100/100", portrait.ucLabel.text);
            Assert.Equal(hero.CharAttr.MaxMP + "/" + hero.CharAttr.MaxMP, portrait.mpLabel.text);

            // With the gauge full, the UC skill's button plays it and empties the gauge.
            HostRun.RunUntil(() => hero.CharAnimation.CanPlaySkill);
            run.Tap("_pSkill3Btn");
            Assert.Equal(AnimationHandler.AnimationID.SKILL_03, hero.CharAnimation.PlayingAnimationID);
            Assert.Equal("0/100", portrait.ucLabel.text);
        }
    }

    [Fact]
    public void The_bars_of_the_monsters_that_fell_wait_in_the_pool_for_the_next_rooms()
    {
        using (HostRun run = HostRun.InLobby())
        {
            TELRIRELMainController main = EnterStage();
            System.Collections.Generic.List<HUDPoolObject> bars = main.MonstersStillAlive.ConvertAll(m => m.HUDObject);
            run.Tap("AutoBtn");
            HostRun.RunUntil(() => main.Dungeon.CurrentRoom.RoomID == "1001012" && main.MonstersStillAlive.Count == 2);
            Assert.All(main.MonstersStillAlive, m => Assert.Contains(m.HUDObject, bars));
            Assert.All(main.MonstersStillAlive, m => Assert.Same(main.GameUI.m_base.HUD_Screen.transform, m.HUDObject.transform.parent));
        }
    }

    [Fact]
    public void The_pause_button_stops_the_fight_under_its_dialog()
    {
        using (HostRun run = HostRun.InLobby())
        {
            TELRIRELMainController main = EnterStage();
            run.Tap("PauseBtn");
            Assert.True(PauseController.Instance.UIPause);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(main.GameUI.m_ctrl.HUD_LevelOption.PauseDialog.activeInHierarchy);
            Assert.False(main.GameUI.m_GamePad.gameObject.activeInHierarchy);

            // Nothing moves while paused: no blow lands, the level's clock stands.
            int hp = main.MainPC.CharAttr.HP;
            string time = main.GameUI.m_ctrl.HUD_LevelInfo.labTimeValue.text;
            HostRun.Frames(90);
            Assert.Equal(hp, main.MainPC.CharAttr.HP);
            Assert.Equal(time, main.GameUI.m_ctrl.HUD_LevelInfo.labTimeValue.text);

            // Continuing brings the controls back as they were (the enemy team's portraits stay hidden).
            run.Tap("ContinueBtn");
            Assert.True(main.GameUI.m_GamePad.gameObject.activeInHierarchy);
            Assert.False(main.GameUI.m_ctrl.HUD_EnemyPlayerStats.gameObject.activeSelf);
            Assert.Equal(1f, Time.timeScale);
        }
    }

    [Fact]
    public void The_auto_button_steps_the_speed_up_to_the_VIP_levels_limit()
    {
        using (HostRun run = HostRun.InLobby())
        {
            TELRIRELMainController main = EnterStage();
            // VIP 1 fights at up to speed 2 (vip's AutoSpeed).
            Assert.Equal(2, Singleton<BattleInfo>.Instance.MaxAutoSpeed);
            run.Tap("AutoBtn");
            Assert.True(Singleton<Option>.Instance.autoFightingEnabled);
            run.Tap("AutoBtn");
            Assert.Equal(2, Singleton<Option>.Instance.autoFightingSpeed);
            Assert.Equal(1.5f, main.VIPspeedReal);
            // The fight runs at that speed: ten frames of 1/30 s move its clock by 1.5 times 1/3 s.
            Assert.Equal(1.5f, Time.timeScale);
            float start = Time.time;
            HostRun.Frames(10);
            Assert.Equal(0.5f, Time.time - start, 3);

            // Speed 3 needs VIP 2: the notice, back to speed 1, and auto-battle off.
            run.Tap("AutoBtn");
            Assert.Equal("VIP 2 unlocks this speed.", GameObject.Find("UIauto_finish/Label").GetComponent<UILabel>().text);
            Assert.Equal(1, Singleton<Option>.Instance.autoFightingSpeed);
            Assert.Equal(1f, main.VIPspeedReal);
            Assert.False(Singleton<Option>.Instance.autoFightingEnabled);
            Assert.Equal(1f, Time.timeScale);

            // At VIP 2 (its AutoSpeed 3, set as a fight is entered) speed 3 is the top: no VIP level offers
            // a fourth, so the next tap goes back to speed 1 with no notice.
            HostRun.Frames(40);
            Singleton<MainPlayer>.Instance.VIP = 2;
            Singleton<BattleInfo>.Instance.MaxAutoSpeed = Singleton<MainPlayer>.Instance.GetVIPService<int>("AutoSpeed");
            run.Tap("AutoBtn");
            run.Tap("AutoBtn");
            run.Tap("AutoBtn");
            Assert.Equal(3, Singleton<Option>.Instance.autoFightingSpeed);
            run.Tap("AutoBtn");
            Assert.Null(GameObject.Find("UIauto_finish"));
            Assert.Equal(1, Singleton<Option>.Instance.autoFightingSpeed);
            Assert.False(Singleton<Option>.Instance.autoFightingEnabled);
        }
    }

    [Fact]
    public void The_fights_banners_and_bars_come_and_go_as_told()
    {
        using (HostRun run = HostRun.InLobby())
        {
            TELRIRELMainController main = EnterStage();
            HUDGameUI ui = main.GameUI;

            // The mission banner shows after its delay for its duration.
            HUDMissionInfo mission = ui.m_ctrl.HUD_Bottom;
            mission.ShowMission("Defeat them all", 1f, 1f, false);
            Assert.False(mission.m_MissionLabel.gameObject.activeInHierarchy);
            HostRun.Frames(40);
            Assert.Equal("Defeat them all", mission.m_MissionLabel.text);
            Assert.True(mission.m_MissionLabel.gameObject.activeInHierarchy);
            HostRun.Frames(40);
            Assert.False(mission.m_MissionLabel.gameObject.activeInHierarchy);

            // The letterbox slides in and out, then calls back.
            bool shown = false;
            ui.pMovieScreen.Show(() => shown = true);
            HostRun.RunUntil(() => shown);
            Assert.True(ui.pMovieScreen.gameObject.activeSelf);
            bool hidden = false;
            ui.pMovieScreen.Hide(() => hidden = true);
            HostRun.RunUntil(() => hidden);
            Assert.False(ui.pMovieScreen.gameObject.activeSelf);

            // The boss's name while it enters, and the controls at rest on a cutscene object.
            ui.SetBossUI(true, "Goblin King");
            Assert.Equal("Goblin King", ui.BossName.text);
            ui.IsUseCutsceneObject(true);
            Assert.False(ui.EnableCharacterMove);
            Assert.False(ui.m_GamePad._pButtonsRapidFire[1].GetSceneEnabling().Enable);

            // A picked-up item counts on the reward board (the stage drops one); a dropped treasure shows
            // its name.
            ui.ShowGainInfo(GainInfo.EGainInfoType.Item, 2);
            Assert.Equal("1", GameObject.Find("qualityLevel1/Label").GetComponent<UILabel>().text);
            TreasureObject treasure = new GameObject("Iron Gear").AddComponent<TreasureObject>();
            ui.ShowTreasureInfo(treasure, null, "Iron Gear 1");
            Assert.Equal("Iron Gear 1", treasure.TreasureInfo.label.text);

            // An exchange effect (skill type 400) makes the hero it turns its owner into ahead: out of the
            // fight, of the owner's camp, at the effect's level.
            EffectTable exchange = new EffectTable(4000001);
            FightEffect effect = new FightEffect(ref exchange, main.MainPC);
            effect.Init(1, 0);
            PCController other = effect.pPreCreatePCtrl;
            Assert.Equal(10201, other.CharAttr.HeroID);
            Assert.Equal(main.MainPC.Camp, other.Camp);
            Assert.False(other.gameObject.activeSelf);
            Assert.Equal(-1, other.TeamIndex);

            // Each UC level holds more, and the levels past the table keep its last amount.
            UltraCombo uc = main.GetUltraComboData();
            Assert.Equal(150, uc.GetUltraComboMaxAmount(1));
            Assert.Equal(200, uc.GetUltraComboMaxAmount(7));
        }
    }

    [Fact]
    public void A_UI_effect_is_drawn_just_over_the_sprite_it_belongs_to()
    {
        GameObject window = new GameObject("Window");
        UIPanel panel = window.AddComponent<UIPanel>();
        panel.sortingOrder = 5;
        UISprite frame = new GameObject("Frame").AddComponent<UISprite>();
        frame.transform.parent = window.transform;
        frame.depth = 10;
        GameObject effect = new GameObject("Effect");
        GameObject glow = new GameObject("Glow");
        glow.transform.parent = effect.transform;
        glow.AddComponent<ParticleSystem>();
        Renderer renderer = glow.AddComponent<Renderer>();

        // The panel's order, then one over the sprite, then the offset.
        effect.AddComponent<ParticleCollector>().SetParticleSprite(frame, 2);
        Assert.Equal(5 + 11 + 2, renderer.sortingOrder);
        // Without a sprite it sorts at the panel's own depth.
        SetParticleDepth depth = glow.GetComponent<SetParticleDepth>();
        depth.sprite = null;
        depth.panel = panel;
        panel.depth = 3;
        depth.Init();
        Assert.Equal(5 + 3 + 2, renderer.sortingOrder);
        Object.Destroy(window);
        Object.Destroy(effect);
    }
}
