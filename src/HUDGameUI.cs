using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The battle HUD: a page manager over the base page (bars, damage, radars), the control page
/// (joystick, buttons, team portraits, level info), the front, black and loading pages. Most
/// calls hand on to those pages; the team portraits are picked by team type.
/// </summary>
public class HUDGameUI : UIPageManager
{
    /// <summary>
    /// A 2D position no screen reaches, used for things that are out of view.
    /// </summary>
    public static readonly Vector3 OutScreenPos = new Vector3(-10000f, -10000f, 0f);

    /// <summary>
    /// Smallest and largest scale of an HP bar.
    /// </summary>
    public static readonly Vector2 OriginScale = Vector2.one;
    public static readonly Vector2 BigScale = new Vector2(1.5f, 1.5f);

    public HUDBasePage m_base;
    public HUDControllPage m_ctrl;
    public HUDFrontPage m_front;
    public HUDBlackPage m_black;
    public HUDLoadingPage m_loading;
    public HUDGamepadButton m_GamePad;

    public ButtonManager buttonManager = null;
    public EasyJoystickAdapter Joystick;
    public DeadMessageCountdown DeadMessageCountdown;
    public HUDQuickResume HUDQuickResume;
    public HUDSelectBtn HUDSelectBtn;
    public HUDQTEEvent QTEEvent = null;
    public HUDMovieScreen pMovieScreen;
    public HUDGuildCopies pHUDGuildCopies;
    public UIAVG pUILive2D;
    public GameObject HUD_ResistBreak;
    public GameObject pVictory;
    public GameObject pLose;
    public GameObject pFinish;
    public GameObject RedScreen;
    public UILabel BossName;

    /// <summary>
    /// Called when the HUD timer is switched on, so a networked game can start its clock.
    /// </summary>
    public Action OnToggleHUDTimer = null;

    public bool CanCountWorld2ScreenLocal = true;
    public bool EnableCharacterMove = true;
    public bool IsBeforeShowAnimationPlayed = false;
    public bool canCountDownVoice = true;
    public bool NeedQTEEvent = false;

    /// <summary>
    /// HP bars to create ahead of the fight.
    /// </summary>
    public int CurrentHUDNeed = 0;

    public bool IsFading { get; private set; }

    /// <summary>
    /// Set once the fight's end is being shown: the HUD stays as it is from then on.
    /// </summary>
    bool m_bNeverCanToggle = false;

    public bool IsFadingBlackPage
    {
        get { return m_black != null && m_black.IsFading; }
    }

    public bool UILive2DCreated
    {
        get { return pUILive2D != null; }
    }

    #region static
    public static void PushUI(UIPage page)
    {
        Scene3D.Scene3DInstance.GameUI.PushPage(page);
    }

    /// <summary>
    /// The owner's HP bar and radar in the colour given: taken from the pool or made the first time,
    /// set up again for the owner on a reused one.
    /// </summary>
    public static void BindHUD(IController owner, ref HUDPoolObject hudObject, HUDHPBarSprite.BarColor color)
    {
        BindHUD(owner.gameObject, ref hudObject, color);
        hudObject.HUDHPBarPosControl.Init(owner);
        hudObject.HUDHPBarPosControl.UpdateValue(owner.CharAttr.HP, owner.CharAttr.MaxHP);
    }

    public static void BindHUD(GameObject owner, ref HUDPoolObject hudObject, HUDHPBarSprite.BarColor color)
    {
        HUDScreen hudScreen = Scene3D.Scene3DInstance.GameUI.m_base.HUD_Screen;
        if (hudObject == null && NewObjectPool<HUDPoolObject>.Instance.GetPoolCount(typeof(HUDPoolObject).Name) > 0)
        {
            // A bar that waits in the pool (made ahead, or given back by a character that is done) is taken first.
            hudObject = NewObjectPool<HUDPoolObject>.Instance.Get(typeof(HUDPoolObject).Name);
            hudObject.name = owner.name + "_HUD";
            hudObject.transform.parent = hudScreen.transform;
        }
        if (hudObject == null)
        {
            // Its own object on the HUD layer, which the pool takes back when the owner is done.
            hudObject = _NewHUDBar(owner.name + "_HUD", hudScreen);
        }
        hudObject.Register(hudScreen);
        hudObject.HUDHPBarPosControl.SetBarColor(color);
    }

    /// <summary>
    /// A new bar object of the pool's kind on the HUD layer.
    /// </summary>
    static HUDPoolObject _NewHUDBar(string name, HUDScreen hudScreen)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = hudScreen.transform;
        HUDPoolObject hudObject = go.AddComponent<HUDPoolObject>();
        hudObject.sourceName = typeof(HUDPoolObject).Name;
        hudObject.Initialize(go, hudScreen);
        return hudObject;
    }

    /// <summary>
    /// Only the owner's name over it, without a bar.
    /// </summary>
    public static void BindHUDName(IController owner, ref HUDPoolObject hudObject, HUDScreen hudScreen, string name)
    {
        BindHUD(owner.gameObject, ref hudObject, HUDHPBarSprite.BarColor.Blue);
        hudObject.AddSubName(name, hudScreen);
        hudObject.HUDHPBarPosControl.SetNameOnly();
    }
    #endregion

    #region setup
    public void SetupScreen()
    {
        Initialize(null, GetComponent<UIPanel>());
        PushPage(m_base);
    }

    public void SetControll(EasyJoystick joystick)
    {
        PushPage(m_ctrl);
        m_GamePad = m_ctrl.HUD_GamePadButton;
        Joystick = m_ctrl.HUD_Joystick.GetComponent<EasyJoystickAdapter>();
        Joystick.JoystickControl = joystick;
        m_ctrl.joystickAdapter = Joystick;
        m_ctrl.SetupJoystick(Joystick);
    }

    public void SetFront()
    {
        PushPage(m_front);
        m_front.PushUILoading(m_loading);
    }

    public void SetBlack()
    {
        PushPage(m_black);
    }

    public void SetupFightingState()
    {
        m_ctrl.HUD_Bottom.gameObject.SetActive(false);
        m_ctrl.HUD_LevelInfo.gameObject.SetActive(false);
        m_ctrl.HUD_EnemyPlayerStats.gameObject.SetActive(false);
    }

    public void InitButtonManager(TELRIRELMainController mainCtrl)
    {
        buttonManager = new ButtonManager(mainCtrl);
    }

    public void InitPlayerState(List<IController> team, Func<int, bool> changePC)
    {
        m_ctrl.HUD_PlayerStats.Init(team, changePC);
    }

    public void InitQTEEvent()
    {
        // Made once the fight's controller holds this HUD (HUDQTEEvent removes itself before), with
        // its own panel over the HUD's.
        if (QTEEvent == null)
        {
            GameObject go = NGUITools.AddChild(gameObject);
            go.name = "HUD_QTEEvent";
            QTEEvent = go.AddComponent<HUDQTEEvent>();
        }
        QTEEvent.Init(gameObject, GetComponent<UIPanel>().depth + 1);
    }

    public void PrecreateHUDBars()
    {
        // The bars the fight will need wait in the pool on the HUD layer, made ahead of it.
        HUDScreen hudScreen = m_base.HUD_Screen;
        for (int i = 0; i < CurrentHUDNeed; i++)
        {
            NewObjectPool<HUDPoolObject>.Instance.Add(_NewHUDBar(typeof(HUDPoolObject).Name, hudScreen));
        }
    }

    public void ActiveHUDControlls()
    {
        m_ctrl.contents.SetActive(true);
        m_ctrl.HUD_PlayerStats.gameObject.SetActive(true);
        m_ctrl.HUD_LevelOption.gameObject.SetActive(true);
        m_GamePad.gameObject.SetActive(true);
        // The enemy's portraits show in the fights that made them (HUDCharacterState.PVPInit).
        m_ctrl.HUD_EnemyPlayerStats.gameObject.SetActive(m_ctrl.HUD_EnemyPlayerStats.character.Count > 0);
    }

    public void Add_ARAMInfo(string prefabPath)
    {
        m_ctrl.HUD_LevelInfo.PushARAMTempPrefabs(prefabPath);
    }

    public void SetBarFillAmount(int amount)
    {
        m_loading.SetBarFillAmount(amount);
    }
    #endregion

    #region pages
    public void PushBlackPage()
    {
        PushPage(m_black);
    }

    public void PopBlackPage()
    {
        PopPage();
    }

    public void FadeIn(Action onFinished = null)
    {
        m_black.FadeIn(onFinished);
    }

    public void FadeOut(Action onFinished = null)
    {
        m_black.FadeOut(onFinished);
    }

    /// <summary>
    /// Fades the whole HUD back in over the given seconds.
    /// </summary>
    public void FadeHUD(float duration)
    {
        TweenAlpha tween = m_ctrl.contents.AddComponent<TweenAlpha>();
        tween.duration = duration;
        tween.from = 0f;
        tween.to = 1f;
        tween.PlayForward();
    }

    public void ShowFightStart()
    {
        m_base.ShowFightStart();
    }

    public void PopBeforeShow()
    {
        if (m_base.BeforeShow != null)
        {
            m_base.BeforeShow.SetActive(false);
        }
    }

    /// <summary>
    /// The red edge over the screen while the main PC's HP is low.
    /// </summary>
    public void ShowRedScreen(bool yes)
    {
        RedScreen.SetActive(yes);
    }

    /// <summary>
    /// The whole team is down: the fight waits behind the dialog that offers the next revive at
    /// its gem price (ResumeChance, by the revive's number) or giving up; past the table's last
    /// revive only giving up is left.
    /// </summary>
    public void TurnOnDeadDialog()
    {
        ToggleHUD(false, false);
        int count = Singleton<MainPlayer>.Instance.ReviveCount + 1;
        EventDelegate giveUp = new EventDelegate(() => FightingBehavior.Manager.Instance.LeaveInstanceToServer(true, true));
        if (!CommonData.Instance.mResumeChanceTable.HasKey(count))
        {
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI20346"), giveUp);
            return;
        }
        uint price = CommonData.Instance.mResumeChanceTable.GetValue<uint>(count, "Gem", 0);
        Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, Localization.Get("UI20346"), Localization.Get("UI20347") + " x" + price,
            new EventDelegate(() => Revive(price)), giveUp);
    }

    /// <summary>
    /// With too few gems the revive is refused before the server is asked, and the dead dialog
    /// comes back; else the server takes the price (fighting/revive) and the team stands up again.
    /// </summary>
    void Revive(uint price)
    {
        if (Singleton<MainPlayer>.Instance.Gem < price)
        {
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI20348"), new EventDelegate(TurnOnDeadDialog));
            return;
        }
        Singleton<BattleInfo>.Instance.Revive(() =>
        {
            ToggleHUD(true);
            Scene3D.Scene3DInstance.ReviveAll();
        });
    }

    public void NeverCanToggle()
    {
        m_bNeverCanToggle = true;
    }

    /// <summary>
    /// The controls that ToggleHUD hid, to show again as they were.
    /// </summary>
    List<GameObject> m_HiddenControls = new List<GameObject>();

    public void ToggleHUD(bool show, bool canMove = true, bool immediately = true)
    {
        if (m_bNeverCanToggle)
            return;
        // The level option stays for its dialogs (pause, options), which show over the hidden
        // HUD; its buttons go with the other controls.
        if (show)
        {
            for (int i = 0; i < m_HiddenControls.Count; i++)
            {
                m_HiddenControls[i].SetActive(true);
            }
            m_HiddenControls.Clear();
        }
        else
        {
            List<GameObject> controls = new List<GameObject> { m_ctrl.HUD_LevelOption.PauseBtn.gameObject, m_ctrl.HUD_LevelOption.AutoBtn.gameObject };
            foreach (Transform child in m_ctrl.contents.transform)
            {
                if (child != m_ctrl.HUD_LevelOption.transform)
                {
                    controls.Add(child.gameObject);
                }
            }
            for (int i = 0; i < controls.Count; i++)
            {
                if (controls[i].activeSelf)
                {
                    controls[i].SetActive(false);
                    m_HiddenControls.Add(controls[i]);
                }
            }
        }
        EnableCharacterMove = canMove;
    }

    /// <summary>
    /// A part of the HUD by the index its callers name: 0 the gamepad's buttons, 1 the joystick, 2 the level
    /// info (its clock runs on), 3 the team's portraits, 4 the auto button, 5 the pause button, 6 the enemy's
    /// portraits, 7 the mission banner, 8 the rewards board. A part shown lets the main PC move again; a
    /// part hidden stops it unless canMove.
    /// </summary>
    public void ToggleHUDByIndex(int index, bool show = true, bool canMove = true, bool immediately = true)
    {
        if (m_bNeverCanToggle)
            return;
        Component[] parts = { m_GamePad, m_ctrl.HUD_Joystick.transform, m_ctrl.HUD_LevelInfo, m_ctrl.HUD_PlayerStats, m_ctrl.HUD_LevelOption.AutoBtn,
            m_ctrl.HUD_LevelOption.PauseBtn, m_ctrl.HUD_EnemyPlayerStats, m_ctrl.HUD_Bottom, m_ctrl.HUD_Rewards };
        if (index < parts.Length)
        {
            parts[index].gameObject.SetActive(show);
        }
        EnableCharacterMove = show || canMove;
    }

    public void ToggleHUDTimer(bool yes, int countDown, float delayCountDown, Action onTimesUp, HUDLevelInfo.ETimeType eTimeType)
    {
        m_ctrl.HUD_LevelInfo.ToggleHUDTimer(yes, countDown, delayCountDown, onTimesUp, eTimeType);
        if (yes && OnToggleHUDTimer != null)
        {
            OnToggleHUDTimer();
        }
    }

    public void IsChangeRoom(bool changing)
    {
        m_base.contents.SetActive(!changing);
    }

    public void IsUseCutsceneObject(bool use)
    {
        // While the main PC rides a cutscene object (an elevator) the buttons and the joystick rest.
        m_GamePad.ToggleButton(!use);
        EnableCharacterMove = !use;
    }

    public void ToggleKeyDialog(bool show)
    {
        m_GamePad.ToggleKeyDialogButton(show);
    }

    public void ResetGamePadIcon()
    {
        m_GamePad.ResetGamePadIcon();
    }

    public void SetBossUI(bool show, string bossName)
    {
        // The boss's name while it makes its entrance.
        BossName.text = bossName;
        BossName.gameObject.SetActive(show);
    }

    public GameObject CreateSignpost()
    {
        return NGUITools.AddChild(m_base.contents, Resources.Load("UILocal/Prefabs/HUD_Signpost") as GameObject);
    }

    public GameObject CreateBtnArrow()
    {
        // The arrow pointing at a button waits out of view until ButtonManager places it.
        GameObject arrow = NGUITools.AddChild(m_ctrl.contents, Resources.Load("UILocal/Prefabs/HUD_BtnArrow") as GameObject);
        arrow.transform.localPosition = OutScreenPos;
        return arrow;
    }
    #endregion

    #region screen
    /// <summary>
    /// A world position in the HUD's local 2D units, measured from the screen centre.
    /// </summary>
    public Vector3 CountWorld2ScreenLocal(Vector3 worldPos)
    {
        Vector3 screen = Scene3D.Scene3DInstance.Camera3D.WorldToScreenPoint(worldPos);
        if (screen.z < 0f)
        {
            return OutScreenPos;
        }
        float scale = UIAutoResize.UIScale;
        return new Vector3((screen.x - Screen.width * 0.5f) * scale, (screen.y - Screen.height * 0.5f) * scale, 0f);
    }

    /// <summary>
    /// Whether a box of the given size around a local 2D position is fully on screen.
    /// </summary>
    public bool InScreen(Vector3 localPos, int width, int height)
    {
        Vector2 center = UIAutoResize.ScreenCenter;
        return Mathf.Abs(localPos.x) + width * 0.5f <= center.x && Mathf.Abs(localPos.y) + height * 0.5f <= center.y;
    }

    /// <summary>
    /// Whether a local 2D position lies within the screen grown by half its size on each side.
    /// </summary>
    public bool InLargeScreen(Vector3 localPos)
    {
        Vector2 center = UIAutoResize.ScreenCenter;
        return Mathf.Abs(localPos.x) <= center.x * 2f && Mathf.Abs(localPos.y) <= center.y * 2f;
    }

    public Color GetLabelTopColor(int index)
    {
        return m_base.HUD_Treasure.Top[index];
    }

    public Color GetLabelBottomColor(int index)
    {
        return m_base.HUD_Treasure.Bottom[index];
    }
    #endregion

    #region bars and popups
    public void AddDamageBar(bool resist, int damage, Transform target, bool isPlayer, EDamageType damageType, bool critical, bool isMainPC)
    {
        m_base.HUD_Damage.AddDamageBar(resist, damage, target, isPlayer, damageType, critical, isMainPC);
    }

    public void AddHealBar(int value, Transform target, HUDDamage.Type type)
    {
        m_base.HUD_Damage.AddHealBar(value, target, type);
    }

    public void AddScore(int score, Transform target)
    {
        m_base.HUD_Damage.AddScore(score, target);
    }

    public void AddQTE(HUDQTE.QTE_Type type, float posX, float posY, int neededToSucc, float delay, float duration, float dirX, float dirY, float timeScale)
    {
        QTEEvent.AddQTE(type, posX, posY, neededToSucc, delay, duration, dirX, dirY, timeScale);
    }

    public void InitScore(int score)
    {
        m_ctrl.HUD_LevelInfo.InitScore(score);
    }

    public void SetScore(int score)
    {
        m_ctrl.HUD_LevelInfo.SetScore(score);
    }

    public void ShowPickGold(TreasureObject treasure)
    {
        m_ctrl.HUD_Rewards.ShowPickSFX(treasure, CountWorld2ScreenLocal);
    }

    public void ShowGainInfo(GainInfo.EGainInfoType type, int quality)
    {
        // The reward board counts what was picked up: the gold up to the gold collected, or one item more.
        m_ctrl.HUD_Rewards.GetReward(type == GainInfo.EGainInfoType.Gold);
    }

    public void ShowTreasureInfo(TreasureObject treasure, Transform dropName, string name)
    {
        m_base.HUD_Treasure.AddTreasureInfo(treasure, dropName, name);
    }

    public void HideTreasureInfo(TreasureObject treasure)
    {
        m_base.HUD_Treasure.RemoveTreasureInfo(treasure);
    }

    /// <summary>
    /// A world boss buff (Buff EffectType 2) shows its icon, the sprite named by the buff, on the
    /// owner's HP bar while it lasts; WorldBossCloseIcon takes it off.
    /// </summary>
    public void WorldBossAddIcon(CharController owner, string iconName)
    {
        if (owner.HUDObject == null || owner.HUDObject.HUDHPBarPosControl == null)
            return;
        GameObject bar = owner.HUDObject.HUDHPBarPosControl.gameObject;
        if (bar.transform.Find(iconName) == null)
        {
            GameObject icon = NGUITools.AddChild(bar);
            icon.name = iconName;
            icon.AddComponent<UISprite>().spriteName = iconName;
        }
    }

    public void WorldBossCloseIcon(CharController owner, string iconName)
    {
        if (owner.HUDObject == null || owner.HUDObject.HUDHPBarPosControl == null)
            return;
        Transform icon = owner.HUDObject.HUDHPBarPosControl.transform.Find(iconName);
        if (icon != null)
            Destroy(icon.gameObject);
    }

    /// <summary>
    /// The seconds left before the main PC revives, shown while they count down; 0 hides them.
    /// </summary>
    public void UpdateDeadMessage(float countTime)
    {
        DeadMessageCountdown.gameObject.SetActive(countTime > 0f);
        if (countTime > 0f)
        {
            DeadMessageCountdown.GetComponentInChildren<UILabel>().text = countTime.ToString();
        }
    }

    /// <summary>
    /// The main PC has fallen in ARAM: the seconds until it revives count down on the dead message.
    /// </summary>
    public void ARAM_ShowDeadMessage(float reviveTime)
    {
        DeadMessageCountdown.Init(this, PauseController.Instance);
        DeadMessageCountdown.Play(reviveTime);
    }
    #endregion

    #region team portraits
    HUDCharacterState _Stats(PCController.TeamType teamType)
    {
        return teamType == PCController.TeamType.Enemy ? m_ctrl.HUD_EnemyPlayerStats : m_ctrl.HUD_PlayerStats;
    }

    public bool CanChangePC(int index)
    {
        return m_ctrl.HUD_PlayerStats.CanChangePC(index);
    }

    public void ChangePC(int index)
    {
        m_ctrl.HUD_PlayerStats.ChangePC(index);
    }

    public void ChangePCAtInit(int index1, int index2)
    {
        m_ctrl.HUD_PlayerStats.ChangePCAtInit(index1, index2);
    }

    public void SetDead(int index, bool dead, PCController.TeamType teamType)
    {
        _Stats(teamType).SetDead(index, dead);
    }

    public void EnterDisplay(int index, bool value, PCController.TeamType teamType)
    {
        _Stats(teamType).EnterDisplay(index, value);
    }

    public void ResetDeadTime(int index, PCController.TeamType teamType)
    {
        _Stats(teamType).ResetDeadTime(index);
    }

    public void SetHPBar(int index, int amount, int maxAmount, PCController.TeamType teamType)
    {
        HUDCharacterState stats = _Stats(teamType);
        stats.SetHPBar(index, maxAmount > 0 ? (float)amount / maxAmount : 0f);
        stats.SetHPBarLabel(index, amount, maxAmount);
    }

    public void SetMPBar(int index, int amount, int maxAmount, PCController.TeamType teamType)
    {
        HUDCharacterState stats = _Stats(teamType);
        stats.SetMPBar(index, maxAmount > 0 ? (float)amount / maxAmount : 0f);
        stats.SetMPBarLabel(index, amount, maxAmount);
    }

    public void SetUCBar(int index, int amount, int maxAmount, PCController.TeamType teamType)
    {
        HUDCharacterState stats = _Stats(teamType);
        stats.SetUCBar(index, maxAmount > 0 ? (float)amount / maxAmount : 0f);
        stats.SetUCBarLabel(index, amount, maxAmount);
    }

    public void ToggleFullEffect(int index, bool yes)
    {
        m_ctrl.HUD_PlayerStats.ToggleFullEffect(index, yes);
    }

    public void TogglePlusEffect(int index, bool yes, bool friend)
    {
        // The mercenaries' portraits follow the players' on the same stack (HUDCharacterState.FriendInit).
        m_ctrl.HUD_PlayerStats.TogglePlusEffect(friend ? Scene3D.Scene3DInstance.iCtrlManager.PlayerTeam.Count + index : index, yes);
    }

    public void SetMercenaryOut(int index, bool stillCanReset)
    {
        m_ctrl.HUD_PlayerStats.MercenaryOut(index, stillCanReset);
    }

    public void SetPlayerIcon(int index, Texture texture)
    {
        m_ctrl.HUD_PlayerStats.character[index].SetTexture(texture, -1, -1);
    }

    public void SetFriendIcon(int index, Texture texture)
    {
        // The mercenaries' portraits follow the players' on the same stack (HUDCharacterState.FriendInit).
        m_ctrl.HUD_PlayerStats.character[Scene3D.Scene3DInstance.iCtrlManager.PlayerTeam.Count + index].SetTexture(texture, -1, -1);
    }

    public void SetEnemyIcon(int index, Texture texture)
    {
        m_ctrl.HUD_EnemyPlayerStats.character[index].SetTexture(texture, -1, -1);
    }
    #endregion

    #region ARAM
    public void ARAM_SetBar(float displayRate)
    {
        m_ctrl.HUD_LevelInfo.ARAM_SetBar(displayRate);
    }

    public void ARAM_ShowBlueFullSFX()
    {
        m_ctrl.HUD_LevelInfo.ARAM_ShowBlueFullSFX();
    }

    public void ARAM_ShowRedFullSFX()
    {
        m_ctrl.HUD_LevelInfo.ARAM_ShowRedFullSFX();
    }

    public void ARAM_BlueScoreAddSFXActive(bool value)
    {
        m_ctrl.HUD_LevelInfo.ARAM_BlueScoreAddSFXActive(value);
    }

    public void ARAM_RedScoreAddSFXActive(bool value)
    {
        m_ctrl.HUD_LevelInfo.ARAM_RedScoreAddSFXActive(value);
    }

    public void ARAM_SetScoreLeft(int score)
    {
        m_ctrl.HUD_LevelInfo.ARAM_SetScoreLeft(score);
    }

    public void ARAM_SetScoreRight(int score)
    {
        m_ctrl.HUD_LevelInfo.ARAM_SetScoreRight(score);
    }

    public void ARAM_SetKillInfo(PCController murderer, string murdererName, CampType murdererCamp, PCController injured, string injuredName)
    {
        m_ctrl.HUD_LevelInfo.ARAM_SetKillInfo(murderer.CharAttr.HeadTexture, murdererName, murdererCamp, injured.CharAttr.HeadTexture, injuredName);
    }

    public void ARAM_SetKillInfo(PCController player, HUDARAMInfo.ARAMInfos infos)
    {
        m_ctrl.HUD_LevelInfo.ARAM_SetKillInfo(infos, player.CharAttr.HeadTexture);
    }

    public void ARAM_SetDoubleKillInfo(PCController player)
    {
        m_ctrl.HUD_LevelInfo.ARAM_SetDoubleKillInfo(player.CharAttr.HeadTexture);
    }

    public void ARAM_SetTripleKillInfo(PCController player)
    {
        m_ctrl.HUD_LevelInfo.ARAM_SetTripleKillInfo(player.CharAttr.HeadTexture);
    }

    public void ARAM_SetDestroyTowerInfo(PCController player, string playerName, CampType playerCamp)
    {
        m_ctrl.HUD_LevelInfo.ARAM_SetDestroyTowerInfo(player.CharAttr.HeadTexture, playerName, playerCamp);
    }

    public void ARAM_SetAllOurPlayerDeaded(CampType playerCamp)
    {
        m_ctrl.HUD_LevelInfo.ARAM_SetAllOurPlayerDeaded(playerCamp);
    }

    public void ARAM_ShowRuneFullInfo(CampType camp)
    {
        m_ctrl.HUD_LevelInfo.ARAM_SetRuneFullInfo(camp);
    }
    #endregion
}
