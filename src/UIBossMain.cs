/*
 * Drives the world boss main screen. Initialize calls Init, which hooks stamina refresh into
 * MainPlayer, caches the world boss manager and wires the buttons. It then fills in currency,
 * stamina, damage digits, guild info, boss HP and the stage panel. isInit is set last: Update does
 * nothing until it is true, and it stops SetupDownButton from wiring the buttons again. Each
 * frame, Update works out countdowns from server time and writes them into the label for the
 * current boss stage. It also redraws currency when the labels no longer match the player's
 * values. The stamina popup is built on the first press, shown while the button is held and closed
 * on press out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIBossMain : CUIWindow
{
    public UISprite[] BestDamageSpriteArray = new UISprite[5];
    public UIButton AddCoinBtn;
    public UIButton AddGemBtn;
    public UIButton AddStaminaBtn;
    public UIButton ShowStaminaInfoBtn;
    public UILabel Coin;
    public UILabel Gem;
    public UILabel Stamina;
    /// <summary>
    /// Created once by OnShowStaminaInfo and reused on every later press.
    /// </summary>
    private CUIWindow StaminaInfoWindow;
    public UISprite[] GuildDamageSpriteArray = new UISprite[2];
    public UILabel GuildDamageLabel;
    public UILabel guildRank;
    public UILabel remainTime;
    public UILabel nextBossTimeLabel;
    public UILabel nextNewBossTimeLabel;
    public UILabel BossDeadTimeLabel;
    public UILabel BossEndTimeLabel;
    /// <summary>
    /// Time left until BossTime; Update clamps it to zero so countdowns never go negative.
    /// </summary>
    private TimeSpan remainTimeSpan;
    /// <summary>
    /// Time left until StageEndTime, also clamped to zero in Update.
    /// </summary>
    private TimeSpan remainEndTimeSpan;
    /// <summary>
    /// Stays false until the end of Init, so the first Init wires the bottom buttons; later Init
    /// calls keep that first wiring.
    /// </summary>
    private bool isInit;
    public UISprite bossHPSprite;
    public UILabel bossHPLabel;
    public UIButton rewardBtn;
    public UIButton ruleBtn;
    public UIButton leaderBoardBtn;
    public GameObject gameObnjectBossAlive;
    public GameObject gameObnjectBossLeave;
    public GameObject gameObnjectBossDead;
    public GameObject gameObnjectBossNext;
    public UILabel finalAttackLabel;
    private WorldBossManager _WorldBossManager;
    public UIButton fightButton;
    public UILabel bossNameLabel;
    public UILabel bossNameLabel2;
    public GameObject bossParticle;
    public UITexture bossTexture;

    private void Init()
    {
        // Assignment replaces any earlier callback, so only this window's refreshStamina is
        // invoked through fnUpdateBossUI.
        Singleton<MainPlayer>.Instance.fnUpdateBossUI = new Action(this.refreshStamina);
        this._WorldBossManager = Singleton<MainPlayer>.Instance.worldBossManager;
        // All stage panels are hidden, then the alive panel is shown as a default; SetBossState
        // later switches to the panel that matches the real stage.
        this.SetStateFalse();
        this.gameObnjectBossAlive.SetActiveSafe(true);
        this.SetupTopButton();
        this.SetupDownButton();
        this.RefreshInfo();
        this.RefreshSeverData();
        this.isInit = true;
    }

    private void refreshStamina()
    {
        if (this.Stamina == null)
        {
            return;
        }
        uint noUpdateBossStamina = Singleton<MainPlayer>.Instance.noUpdateBossStamina;
        // int.Parse throws if the setting is missing or not numeric. The uint/int comparison is
        // done as long, so neither value wraps.
        int num2 = int.Parse(CommonData.Instance.GetSetting("MaxWorldBossStamina"));
        // At or above the cap, the count uses the greenlb color prefix. Below it, the whole text
        // is orange, e.g. 3 of 5 gives "[FF8200]3/5[-]"; "[-]" ends the current NGUI color.
        if (noUpdateBossStamina >= num2)
        {
            this.Stamina.text = Singleton<CUIManager>.Instance.greenlb + noUpdateBossStamina.ToString() + "[-]/[FF8200]" + num2 + "[-]";
        }
        else
        {
            this.Stamina.text = "[FF8200]" + noUpdateBossStamina.ToString() + "/" + num2 + "[-]";
        }
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/Boss/UIBossMain";
    }

    public override void Initialize()
    {
        this.Init();
    }

    public override bool OnUndo()
    {
        this.OnClose();
        return true;
    }

    /// <summary>
    /// Runs on press out; it closes the popup only when it carries a UIBossStamina, then redraws
    /// the stamina label.
    /// </summary>
    private void OnCloseStaminaInfo()
    {
        if (this.StaminaInfoWindow != null)
        {
            UIBossStamina component = this.StaminaInfoWindow.GetComponent<UIBossStamina>();
            if (component != null)
            {
                component.OnUndo();
                this.refreshStamina();
            }
        }
    }

    private void OnFightButton()
    {
        // If ShowWindow returns null, nothing happens. The StageID is read when the team confirm
        // callback runs, not when the button is pressed.
        GameObject obj2 = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UITeam", true, true, false, false);
        if (obj2 != null)
        {
            UITeam component = obj2.GetComponent<UITeam>();
            Dictionary<Game.LevelLimitType, int> levelLimits = new Dictionary<Game.LevelLimitType, int>();
            component.Init(9, 0, delegate {
                Singleton<MainPlayer>.Instance.worldBossManager.EnterWorldBoss(Singleton<MainPlayer>.Instance.worldBossManager.BossData.StageID, delegate {                    
                });
            }, UITeam.UIType.WorldBoss, levelLimits);
        }
    }

    private void OnGoldHandsClick()
    {
        Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIGoldHands", true, true, true, false);
    }

    private void OnIAPClick()
    {
        Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Store/UIStore", true, true, true, false);
    }

    private void OnLeaderBoardBtn()
    {
        // The ranking window opens from the callback passed to GetRanking instead of right away.
        Singleton<MainPlayer>.Instance.GetRanking(1, true, true, () =>
        {
            Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Ranking/UIRanking", true, true, false, false);
        }, string.Empty);
    }

    private void OnRewardBtn()
    {
        Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Boss/UIBossReward", true, false, false, false);
    }

    private void OnRuleBtn()
    {
        Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Boss/UIBossExplan", true, true, false, false);
    }

    private void OnShowStaminaInfo()
    {
        // The prefab is loaded and added under the object tagged CUICamera only on the first
        // press.
        if (this.StaminaInfoWindow == null)
        {
            this.StaminaInfoWindow = NGUITools.AddChild(GameObject.FindGameObjectWithTag("CUICamera"), Resources.Load("UILocal/Prefabs/Boss/UIBossStamina") as GameObject).GetComponent<CUIWindow>();
        }
        if (this.StaminaInfoWindow != null)
        {
            // Depth 600 puts the popup above this window's panels; Initialize runs again on every
            // press to refresh its contents.
            this.StaminaInfoWindow.GetComponent<UIPanel>().depth = 600;
            this.StaminaInfoWindow.Initialize();
            // The world position is set first so that the local offset (-199, -150) that follows
            // is relative to the stamina button's spot.
            this.StaminaInfoWindow.transform.position = new Vector3(this.AddStaminaBtn.transform.position.x, this.AddStaminaBtn.transform.position.y, -10000f);
            this.StaminaInfoWindow.transform.localPosition = new Vector3(this.StaminaInfoWindow.transform.localPosition.x - 199f, this.StaminaInfoWindow.transform.localPosition.y - 150f);
        }
    }

    private void RefreshInfo()
    {
        this.Coin.text = Singleton<MainPlayer>.Instance.Coin.ToString();
        this.Gem.text = Singleton<MainPlayer>.Instance.Gem.ToString();
        this.refreshStamina();
    }

    private void RefreshSeverData()
    {
        this.SetBestDamage();
        this.SetGuildDamage();
        this.SetBossInfor();
    }

    private void SetBestDamage()
    {
        // Builds an 8-character string by adding one leading zero for each power 10^0..10^7 larger
        // than the value. For example, 12531 exceeds 10^0..10^4 but not 10^5..10^7, giving
        // "00012531". For 0 the string is "000000000", and only its first 8 characters are used.
        long num = this._WorldBossManager.BossRecord.Damage;
        string str = string.Empty;
        for (int i = 0; i < 8; i++)
        {
            if (num >= Mathf.Pow(10f, (float) i))
            {
                continue;
            }
            str = str + "0";
        }
        str = str + num.ToString();
        // One sprite per digit, named by appending the digit to a shared prefix. Values of 10^8 or
        // more get no padding, so only their leading 8 digits are shown.
        for (int j = 0; j < 8; j++)
        {
            this.BestDamageSpriteArray[j].spriteName = "ID_UI_p232_ARAM_" + str.Substring(j, 1);
        }
    }

    private void SetGuildDamage()
    {
        // Same padding as SetBestDamage but over 10 digits. For example, 20000 clears 10^0..10^4
        // and gains five zeros: "0000020000".
        long num = this._WorldBossManager.BossRecord.GuildDamage;
        string str = string.Empty;
        for (int i = 0; i < 10; i++)
        {
            if (num >= Mathf.Pow(10f, (float) i))
            {
                continue;
            }
            str = str + "0";
        }
        str = str + num.ToString();
        for (int j = 0; j < 10; j++)
        {
            this.GuildDamageSpriteArray[j].spriteName = "ID_UI_p232_ARAM_" + str.Substring(j, 1);
        }
        this.SetGuildInfo();
    }

    private void SetGuildInfo()
    {
        this.guildRank.text = this._WorldBossManager.BossRecord.GuildRank.ToString();
        // A guild ID of 0 selects the first text key; any other ID selects the second.
        if (Singleton<MainPlayer>.Instance.NowGuildID() == 0)
        {
            this.GuildDamageLabel.text = Localization.Get("UI20722");
        }
        else
        {
            this.GuildDamageLabel.text = Localization.Get("UI321003");
        }
    }

    private void SetBossInfor()
    {
        this.bossTexture.mainTexture = Resources.Load("UILocal/Texture/2D_BOSS_" + this._WorldBossManager.BossData.BossID.ToString()) as Texture;
        // HP is turned into a percentage in float; the fill bar takes the unclamped value divided
        // back to 0..1.
        float num = (((float) this._WorldBossManager.BossData.BossHP) / ((float) this._WorldBossManager.BossData.BossAllHP)) * 100f;
        this.bossHPSprite.fillAmount = num / 100f;
        // The label is clamped, not the bar. A boss at 5 of 1000 HP (0.5%) reads "1%" rather than
        // "0%", and 99.5% reads "99%" instead of rounding to "100%" under "f0".
        if (num <= 1f)
        {
            num = 1f;
        }
        if ((num < 100f) && (num > 99f))
        {
            num = 99f;
        }
        this.bossHPLabel.text = num.ToString("f0") + "%";
        // The display name is looked up in the client boss settings by BossID under "BossName" and
        // then localized; the second label copies it.
        this.bossNameLabel.text = Localization.Get(CommonData.Instance.mWorldBossClinetSetting.GetValue<string>(this._WorldBossManager.BossData.BossID, "BossName", null));
        this.bossNameLabel2.text = this.bossNameLabel.text;
        // Color bands use the clamped percentage: above 66 green, above 33 orange, otherwise red.
        if (num > 66f)
        {
            this.bossHPSprite.color = new Color(0f, 255f, 0f);
        }
        else if (num > 33f)
        {
            this.bossHPSprite.color = new Color(255f, 190f, 0f);
        }
        else
        {
            this.bossHPSprite.color = new Color(255f, 0f, 0f);
        }
        this.SetBossState();
    }

    /// <summary>
    /// Each known stage resets the panels and shows exactly one of them. A stage value outside
    /// these four leaves the panels as they were.
    /// </summary>
    private void SetBossState()
    {
        if (this._WorldBossManager.BossData.BossStage == WorldBossData.State.BossStage)
        {
            this.SetStateFalse();
            this.gameObnjectBossAlive.SetActiveSafe(true);
            this.bossParticle.SetActiveSafe(true);
        }
        else if (this._WorldBossManager.BossData.BossStage == WorldBossData.State.Escape)
        {
            this.SetStateFalse();
            this.gameObnjectBossLeave.SetActiveSafe(true);
        }
        else if (this._WorldBossManager.BossData.BossStage == WorldBossData.State.NextBoss)
        {
            this.SetStateFalse();
            this.gameObnjectBossNext.SetActiveSafe(true);
            // In the NextBoss stage the stage end countdown is hidden by turning off the label's
            // parent object.
            this.BossEndTimeLabel.transform.parent.gameObject.SetActiveSafe(false);
        }
        else if (this._WorldBossManager.BossData.BossStage == WorldBossData.State.Revive)
        {
            this.SetStateFalse();
            this.gameObnjectBossDead.SetActiveSafe(true);
            this.finalAttackLabel.text = this._WorldBossManager.BossData.Killer;
        }
    }

    private void SetStateFalse()
    {
        this.gameObnjectBossAlive.SetActiveSafe(false);
        this.gameObnjectBossLeave.SetActiveSafe(false);
        this.gameObnjectBossDead.SetActiveSafe(false);
        this.gameObnjectBossNext.SetActiveSafe(false);
    }

    private void SetupDownButton()
    {
        // Handlers are cleared before being added, so they are never registered twice. The fight
        // button gets a handler only while the boss is in BossStage; in any other stage it is
        // disabled.
        if (!this.isInit)
        {
            this.rewardBtn.onClick.Clear();
            this.ruleBtn.onClick.Clear();
            this.leaderBoardBtn.onClick.Clear();
            this.fightButton.onClick.Clear();
            this.rewardBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnRewardBtn)));
            this.ruleBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnRuleBtn)));
            this.leaderBoardBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnLeaderBoardBtn)));
            if (this._WorldBossManager.BossData.BossStage == WorldBossData.State.BossStage)
            {
                this.fightButton.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnFightButton)));
            }
            else
            {
                this.fightButton.isEnabled = false;
            }
        }
    }

    /// <summary>
    /// Unlike the bottom buttons, these are rewired on every call; clearing first keeps one handler
    /// each.
    /// </summary>
    private void SetupTopButton()
    {
        this.AddCoinBtn.onClick.Clear();
        this.AddGemBtn.onClick.Clear();
        this.AddCoinBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnGoldHandsClick)));
        this.AddGemBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnIAPClick)));
        // onPress and onPressOut together make the stamina popup visible only while the button is
        // held.
        this.ShowStaminaInfoBtn.onPress.Clear();
        this.ShowStaminaInfoBtn.onPressOut.Clear();
        this.ShowStaminaInfoBtn.onPress.Add(new EventDelegate(new EventDelegate.Callback(this.OnShowStaminaInfo)));
        this.ShowStaminaInfoBtn.onPressOut.Add(new EventDelegate(new EventDelegate.Callback(this.OnCloseStaminaInfo)));
        this.AddStaminaBtn.onClick.Clear();
        this.AddStaminaBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(this._buyStamina)));
    }

    private void Update()
    {
        if (this.isInit)
        {
            DateTime serverTime = Singleton<Main>.Instance.ServerTime;
            this.remainTimeSpan = this._WorldBossManager.BossData.BossTime - serverTime;
            this.remainEndTimeSpan = this._WorldBossManager.BossData.StageEndTime - serverTime;
            if (this.remainTimeSpan.TotalSeconds < 0.0)
            {
                this.remainTimeSpan = TimeSpan.Zero;
            }
            if (this.remainEndTimeSpan.TotalSeconds < 0.0)
            {
                this.remainEndTimeSpan = TimeSpan.Zero;
            }
            // Once the countdown hits zero the fight button is disabled, and the stage labels keep
            // their last text.
            if (this.remainTimeSpan.TotalSeconds <= 0.0)
            {
                this.fightButton.isEnabled = false;
            }
            else if (this._WorldBossManager.BossData.BossStage == WorldBossData.State.BossStage)
            {
                // The template's %hour, %min and %sec are replaced with two-digit fields. Hours
                // excludes whole days, so 26 h 5 min 9 s shows as "02", "05", "09".
                string text = Localization.Get("UI164002").Replace("%hour", string.Format("{0:00}", this.remainTimeSpan.Hours)).Replace("%min", string.Format("{0:00}", this.remainTimeSpan.Minutes)).Replace("%sec", string.Format("{0:00}", this.remainTimeSpan.Seconds));
                this.remainTime.text = text;
            }
            else if (this._WorldBossManager.BossData.BossStage == WorldBossData.State.Escape)
            {
                string str2 = Localization.Get("UI164002").Replace("%hour", string.Format("{0:00}", this.remainTimeSpan.Hours)).Replace("%min", string.Format("{0:00}", this.remainTimeSpan.Minutes)).Replace("%sec", string.Format("{0:00}", this.remainTimeSpan.Seconds));
                this.nextBossTimeLabel.text = str2;
            }
            else if (this._WorldBossManager.BossData.BossStage == WorldBossData.State.NextBoss)
            {
                string str3 = Localization.Get("UI164002").Replace("%hour", string.Format("{0:00}", this.remainTimeSpan.Hours)).Replace("%min", string.Format("{0:00}", this.remainTimeSpan.Minutes)).Replace("%sec", string.Format("{0:00}", this.remainTimeSpan.Seconds));
                this.nextNewBossTimeLabel.text = str3;
            }
            else if (this._WorldBossManager.BossData.BossStage == WorldBossData.State.Revive)
            {
                string str4 = Localization.Get("UI164002").Replace("%hour", string.Format("{0:00}", this.remainTimeSpan.Hours)).Replace("%min", string.Format("{0:00}", this.remainTimeSpan.Minutes)).Replace("%sec", string.Format("{0:00}", this.remainTimeSpan.Seconds));
                this.BossDeadTimeLabel.text = str4;
            }
            // A day or more left shows only the day count with a suffix text; less than a day uses
            // the same hh:mm:ss template.
            if (this.remainEndTimeSpan.Days >= 1)
            {
                string curString = this.remainEndTimeSpan.Days.ToString();
                this.BossEndTimeLabel.text = curString + Localization.Get("UI160008");
            }
            else
            {
                string str5 = Localization.Get("UI164002").Replace("%hour", string.Format("{0:00}", this.remainEndTimeSpan.Hours)).Replace("%min", string.Format("{0:00}", this.remainEndTimeSpan.Minutes)).Replace("%sec", string.Format("{0:00}", this.remainEndTimeSpan.Seconds));
                this.BossEndTimeLabel.text = str5;
            }
            // Currency is redrawn only when a label's text differs from the player's current
            // value, which avoids rebuilding strings every frame.
            if ((this.Gem.text != Singleton<MainPlayer>.Instance.Gem.ToString()) || (this.Coin.text != Singleton<MainPlayer>.Instance.Coin.ToString()))
            {
                this.RefreshInfo();
            }
        }
    }

    private void _buyStamina()
    {
        Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Boss/UIBuyBossStaminaDialog", true, true, false, false);
    }
}
