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
    /// The owner's HP bar and radar in the colour given: made on the owner the first time, set up
    /// again for the owner on a reused one.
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
        if (hudObject == null)
        {
            // Its own object on the HUD layer, which the pool takes back when the owner is done.
            GameObject go = new GameObject(owner.name + "_HUD");
            go.transform.parent = hudScreen.transform;
            hudObject = go.AddComponent<HUDPoolObject>();
            hudObject.sourceName = typeof(HUDPoolObject).Name;
            hudObject.Initialize(go, hudScreen);
        }
        hudObject.Register(hudScreen);
        hudObject.HUDHPBarPosControl.SetBarColor(color);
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
        throw new NotImplementedException();
    }

    public void PrecreateHUDBars()
    {
        // The bars the fight will need wait in the pool on the HUD layer, made ahead of it.
        HUDScreen hudScreen = m_base.HUD_Screen;
        for (int i = 0; i < CurrentHUDNeed; i++)
        {
            GameObject go = new GameObject(typeof(HUDPoolObject).Name);
            go.transform.parent = hudScreen.transform;
            HUDPoolObject hudObject = go.AddComponent<HUDPoolObject>();
            hudObject.sourceName = typeof(HUDPoolObject).Name;
            hudObject.Initialize(go, hudScreen);
            NewObjectPool<HUDPoolObject>.Instance.Add(hudObject);
        }
    }

    public void ActiveHUDControlls()
    {
        m_ctrl.contents.SetActive(true);
        m_ctrl.HUD_PlayerStats.gameObject.SetActive(true);
        m_ctrl.HUD_LevelOption.gameObject.SetActive(true);
        m_GamePad.gameObject.SetActive(true);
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

    public void ShowRedScreen(bool yes)
    {
        throw new NotImplementedException();
    }

    public void TurnOnDeadDialog()
    {
        throw new NotImplementedException();
    }

    public void NeverCanToggle()
    {
        throw new NotImplementedException();
    }

    public void ToggleHUD(bool show, bool canMove = true, bool immediately = true)
    {
        m_ctrl.contents.SetActive(show);
        EnableCharacterMove = canMove;
    }

    public void ToggleHUDByIndex(int index, bool show = true, bool canMove = true, bool immediately = true)
    {
        Transform contents = m_ctrl.contents.transform;
        if (index < contents.childCount)
        {
            contents.GetChild(index).gameObject.SetActive(show);
        }
        EnableCharacterMove = canMove;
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
        throw new NotImplementedException();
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
        throw new NotImplementedException();
    }

    public GameObject CreateSignpost()
    {
        return NGUITools.AddChild(m_base.contents, Resources.Load("UILocal/Prefabs/HUD_Signpost") as GameObject);
    }

    public GameObject CreateBtnArrow()
    {
        throw new NotImplementedException();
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
        throw new NotImplementedException();
    }

    public void ShowTreasureInfo(TreasureObject treasure, Transform dropName, string name)
    {
        throw new NotImplementedException();
    }

    public void HideTreasureInfo(TreasureObject treasure)
    {
        m_base.HUD_Treasure.RemoveTreasureInfo(treasure);
    }

    public void WorldBossAddIcon(CharController owner, string iconName)
    {
        throw new NotImplementedException();
    }

    public void WorldBossCloseIcon(CharController owner, string iconName)
    {
        throw new NotImplementedException();
    }

    public void UpdateDeadMessage(float countTime)
    {
        throw new NotImplementedException();
    }

    public void ARAM_ShowDeadMessage(float reviveTime)
    {
        throw new NotImplementedException();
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
        throw new NotImplementedException();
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
