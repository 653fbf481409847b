/*
 * Drives the in-battle pause and auto-fight buttons and the dialogs behind them. Initialize must
 * run first: it stores the Scene3D controller and seeds the auto-fight speed from the saved option
 * for the current battle mode, and every later handler reads both. The pause button opens one
 * dialog kept in PauseDialog, which is swapped for a rune or ARAM prefab the first time it is
 * needed. The auto button turns auto-fight on, steps the speed while it is on, and writes the
 * on/off state back to the per-mode Option flags. The options window is built once and then hidden
 * or shown in place of the pause or dead dialog.
 */
using UnityEngine;
using System;
using Game;
using FightingBehavior;

public class HUDLevelOption : MonoBehaviour
{
    public GameObject GiveUpDialog = null;	//非符文界面投降对话框

    /// <summary>
    /// Stays null until RuneDialog is first read; once set, iDialog returns it ahead of any other
    /// dialog.
    /// </summary>
    private HUDRunePauseDialog _RuneDialog;
    private Scene3D _MainCtrl;
    [System.NonSerializedAttribute]
    public bool buttonAutoEnable_auto;                  //自动战斗按钮开关
    public bool buttonAutoEnable_pause = true;          //暂停界面自动战斗按钮开关
    public HUDFightingButton PauseBtn;
    public HUDFightingButton AutoBtn;
    public GameObject AutoAttackObject;
    public UILabel AutoAttackLabel;
    [SerializeField]
    private UISprite speedSprite;

    private string autoBtn_On = "id_hud_015_1";
    private string autoBtn_Off = "id_hud_015";
    /// <summary>
    /// Indexed by speed minus one, so only speeds 1 to 3 have a sprite.
    /// </summary>
    private string[] speedSpriteName = new string[3] { "ID_UI_p228", "ID_UI_p229", "ID_UI_p230" };
    public UIPanel Panel;
    public GameObject PauseDialog = null;
    public GameObject DeadDialog = null;
    /// <summary>
    /// Chooses whether the options window hides and restores DeadDialog (true) or PauseDialog
    /// (false).
    /// </summary>
    public bool isDeadDialog;
    public HUDARAMDialog ARAMDialog = null;
    public UIOption uiOption = null;
    public GameObject DialogBackground;

    public static string RuneDialogPath = "UILocal/Prefabs/HUD_Rune_PauseDialog";

    private void OnQuitBtnClick()
    {
        // Swaps the pause dialog for the give-up confirmation instead of stacking the two.
        GiveUpDialog.SetActive(true);
        PauseDialog.SetActive(false);
    }

    public void OnBackBtnClick()
    {
        PauseDialog.SetActive(false);
        //符文返回按钮回调
        _MainCtrl.GameUI.ToggleHUDByIndex(5);
    }

    private HUDRunePauseDialog RuneDialog
    {
        get
        {
            // On first read, the current PauseDialog is destroyed and replaced by the rune prefab,
            // so any reference to the old object is dead afterwards; its option, quit and back
            // buttons are wired to this class.
            if (_RuneDialog == null)
            {
                //老弹出界面销毁，加载新版界面
                Destroy(PauseDialog);
                PauseDialog = NGUITools.AddChild(gameObject, _MainCtrl.loader.GetAsset(RuneDialogPath, false) as GameObject);
                _RuneDialog = PauseDialog.GetComponent<HUDRunePauseDialog>();
                _RuneDialog.SetOptionBtnClick(OnOptionBtn);
                _RuneDialog.SetQuitBtnClick(OnQuitBtnClick);
                _RuneDialog.SetBackBtnClick(OnBackBtnClick);
            }
            return _RuneDialog;
        }
    }

    public IDialog iDialog
    {
        get
        {
            // Order sets priority: the rune dialog, then the ARAM dialog, then the HUDOptionDialog
            // component on whatever PauseDialog currently is.
            if (_RuneDialog != null) return _RuneDialog;
            if (ARAMDialog != null) return ARAMDialog;
            return PauseDialog.GetComponent<HUDOptionDialog>();
        }
    }
    /// <summary>
    /// Created only in Initialize, and only when AutoBtn is set; VipSpeed throws until then.
    /// </summary>
    AntiCheat_IntArray vipSpeed;

    public int VipSpeed
    {
        get { return vipSpeed[0]; }
        set { vipSpeed[0] = value; }
    }

    /// <summary>
    /// Local copy of the auto-fight state; it starts false whatever the saved option says, so
    /// Initialize shows the off sprite.
    /// </summary>
    private bool autoBtnAiEnable = false;

    public void Initialize(Scene3D mainController)
    {
        _MainCtrl = mainController;

        //自动战斗按钮
        if (AutoBtn != null)
        {
            AutoBtn.Initialize(_MainCtrl.GameUI.m_GamePad.GetPanel());
            AutoBtn.AddOnClickAction(OnAutoButtonClick);

            // The first matching mode wins, and every other mode falls back to the general
            // auto-fighting speed; OnSpeedButtonClick and OnAutoButtonClick must keep this
            // mode-to-field pairing.
            if (Scene3D.Scene3DInstance.GameMode(BattleType.ARAM))
                vipSpeed = new AntiCheat_IntArray(Singleton<Option>.Instance.autoAramSpeed);
            else if (Scene3D.Scene3DInstance.GameMode(BattleType.ARAMStory))
                vipSpeed = new AntiCheat_IntArray(Singleton<Option>.Instance.autoAramStorySpeed);
            else if (Scene3D.Scene3DInstance.GameMode(BattleType.Mine))
                vipSpeed = new AntiCheat_IntArray(Singleton<Option>.Instance.autoRuneSpeed);
            else if (Scene3D.Scene3DInstance.GameMode(BattleType.PVP4))
                vipSpeed = new AntiCheat_IntArray(Singleton<Option>.Instance.autoPVP4Speed);
            else if (Scene3D.Scene3DInstance.GameMode(BattleType.WorldBoss))
                vipSpeed = new AntiCheat_IntArray(Singleton<Option>.Instance.autoWorldBossSpeed);
            else
                vipSpeed = new AntiCheat_IntArray(Singleton<Option>.Instance.autoFightingSpeed);

            ChangeAutoSprite();
            SetSpeedBtnSprite(VipSpeed);
            if (AutoAttackLabel != null)
            {
                AutoAttackLabel.text = Localization.Get("UI20344");
            }
        }

        if (PauseBtn != null)
        {
            PauseBtn.Initialize(_MainCtrl.GameUI.m_ctrl.HUD_LevelInfo.GetComponent<UIPanel>());
            PauseBtn.AddOnClickAction(OnPauseButtonClick);
        }
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    public void OnPauseButtonClick()
    {
        // A disabled pause button ignores clicks completely, so no dialog is opened and the pause
        // state is left as it is.
        if (!PauseBtn.Enable) return;

        if (PauseDialog == null)
        {
            // Falls back to the scene child only when no dialog has been assigned or built yet.
            PauseDialog = transform.FindChild("PauseDialog").gameObject;
        }

        if (!Scene3D.Scene3DInstance.GameMode(BattleType.Mine, BattleType.PVP3))
        {//符文需要刷新右上角资源
            if (!Scene3D.Scene3DInstance.GameMode(BattleType.ARAM, BattleType.ARAMStory))
            {
                // Outside the Mine, PVP3 and ARAM modes, a click hides the HUD and flips the UI
                // pause state, so each click alternates pause and resume.
                _MainCtrl.GameUI.ToggleHUD(false);//点击暂停
                PauseController.Instance.UIPause = !PauseController.Instance.UIPause;
            }
            else
            {
                // The first ARAM pause replaces the scene dialog with the ARAM prefab and hands it
                // the current manager cast to ARAM and this panel.
                if (ARAMDialog == null && PauseDialog != null)
                {
                    Destroy(PauseDialog);
                    PauseDialog = NGUITools.AddChild(gameObject, _MainCtrl.loader.GetAsset(HUDARAMDialog.Path, false) as GameObject);
                    ARAMDialog = PauseDialog.gameObject.GetComponent<HUDARAMDialog>();
                    ARAMDialog.Initialize(FightingBehavior.Manager.Instance as ARAM, Panel);
                }

                // A living player also has HUD entries 0 and 1 hidden; when dead, those two are
                // left as they were and only the shared set is toggled.
                if (!_MainCtrl.MainPCCtrl.IsDead)
                {
                    if (HUDARAMDialog.LevelARAM)
                    {
                        _MainCtrl.GameUI.PushBlackPage();
                    }
                    _MainCtrl.GameUI.ToggleHUDByIndex(0, false, false, true);
                    _MainCtrl.GameUI.ToggleHUDByIndex(1, false, false, true);
                    _MainCtrl.GameUI.ToggleHUDByIndex(3, false, false, true);
                    _MainCtrl.GameUI.ToggleHUDByIndex(4, false, false, true);
                    _MainCtrl.GameUI.ToggleHUDByIndex(5, false, true, true);
                    _MainCtrl.GameUI.ToggleHUDByIndex(6, false, false, true);
                    _MainCtrl.GameUI.ToggleHUDByIndex(8, false, false, true);
                }
                else
                {
                    _MainCtrl.GameUI.ToggleHUDByIndex(3, false, false, true);
                    _MainCtrl.GameUI.ToggleHUDByIndex(4, false, false, true);
                    _MainCtrl.GameUI.ToggleHUDByIndex(5, false, true, true);
                    _MainCtrl.GameUI.ToggleHUDByIndex(6, false, false, true);
                    _MainCtrl.GameUI.ToggleHUDByIndex(8, false, false, true);
                }

                // In other ARAM levels the game keeps running behind the dialog, because UIPause
                // is only flipped when LevelARAM is set.
                if (HUDARAMDialog.LevelARAM)
                    PauseController.Instance.UIPause = !PauseController.Instance.UIPause;
                             
            }
        }
        else
        {
            //点击暂停
            var runeDialog = RuneDialog;//初始化
            // Reading RuneDialog above builds and wires the rune dialog the first time, so it
            // exists before PauseDialog is activated below.
            _MainCtrl.GameUI.ToggleHUDByIndex(5, false, true, true);
        }

        PauseDialog.SetActive(true);
    }

    public void OnAutoButtonClick()
    {
        if (TELRIRELMainController.Instance == null) return;

        // Clicks are also dropped when no main controller exists, so neither the auto state nor
        // the saved option changes.
        if (!AutoBtn.Enable) return;

        if (autoBtnAiEnable)
        {
            // While auto is on, a click steps the speed; auto is turned off only when
            // OnSpeedButtonClick reports true, which happens in the fixed-speed modes or when the
            // controller's VIPspeed reads 1 after the step.
            if (OnSpeedButtonClick())
            {
                autoBtnAiEnable = !autoBtnAiEnable;
                TELRIRELMainController.Instance.SetAutoAIEnable(TELRIRELMainController.EAutoAIEnable.AutoBtn, autoBtnAiEnable);
                ChangeAutoSprite();
                // Turning auto off flips the FPS viewer flag, and the kill label is cleared
                // whenever that flag ends up false.
                if (!autoBtnAiEnable)
                {
                    PauseController.Instance.EnableFPSViewer = !PauseController.Instance.EnableFPSViewer;
                }
                if (!PauseController.Instance.EnableFPSViewer)
                {
                    _MainCtrl.GameUI.m_ctrl.HUD_LevelInfo.labKill.text = string.Empty;
                }
            }
        }
        else
        {
            // Turning on restores the saved speed only on the sprite; ARAM always restarts at
            // speed 1 instead.
            autoBtnAiEnable = !autoBtnAiEnable;
            //使用断线重连之前的自动战斗等级自动战斗等级
            if (TELRIRELMainController.Instance.GameMode(BattleType.ARAM))
                ARAMSpeedSetting();
            else
                SetSpeedBtnSprite(VipSpeed);
            TELRIRELMainController.Instance.SetAutoAIEnable(TELRIRELMainController.EAutoAIEnable.AutoBtn, autoBtnAiEnable);
            ChangeAutoSprite();
            if (!autoBtnAiEnable)
            {
                PauseController.Instance.EnableFPSViewer = !PauseController.Instance.EnableFPSViewer;
            }
            if (!PauseController.Instance.EnableFPSViewer)
            {
                _MainCtrl.GameUI.m_ctrl.HUD_LevelInfo.labKill.text = string.Empty;
            }
        }

        // Runs on every click that passes the guards, even when the speed step left auto on, so
        // the indicator always matches autoBtnAiEnable.
        SetAutoAttackObjectEnable(autoBtnAiEnable);

        if (Scene3D.Scene3DInstance.GameMode(BattleType.ARAM))
            Singleton<Option>.Instance.autoAramEnabled = autoBtnAiEnable;
        else if (Scene3D.Scene3DInstance.GameMode(BattleType.ARAMStory))
            Singleton<Option>.Instance.autoAramStoryEnabled = autoBtnAiEnable;
        else if (Scene3D.Scene3DInstance.GameMode(BattleType.Mine))
            Singleton<Option>.Instance.autoRuneEnabled = autoBtnAiEnable;
        else if (Scene3D.Scene3DInstance.GameMode(BattleType.WorldBoss))
            Singleton<Option>.Instance.autoWorldBossEnabled = autoBtnAiEnable;
        else if (Scene3D.Scene3DInstance.GameMode(BattleType.PVP4))
            Singleton<Option>.Instance.autoPVP4Enable = autoBtnAiEnable;
        else
            Singleton<Option>.Instance.autoFightingEnabled = autoBtnAiEnable;
    }

    public void SetAutoAttackObjectEnable(bool yes)
    {
        if (AutoAttackObject != null)
        {
            // SetActive is called only when the state really changes.
            if (AutoAttackObject.activeSelf != yes)
            {
                AutoAttackObject.SetActive(yes);
            }
        }
    }

    private void ChangeAutoSprite()
    {
        if (autoBtnAiEnable)
        {
            AutoBtn.uiButton.normalSprite = autoBtn_On;

            //设置速度图片的父对象
            speedSprite.SetDirectParent(Panel);
            speedSprite.enabled = true;
        }
        else
        {
            AutoBtn.uiButton.normalSprite = autoBtn_Off;
            speedSprite.enabled = false;
        }
    }
    void ARAMSpeedSetting()
    {
        if (TELRIRELMainController.Instance)
        {
            // Forces both controller speeds to 1 and shows the first sprite, but leaves VipSpeed
            // and the saved option untouched.
            TELRIRELMainController.Instance.VIPspeed = 1f;
            TELRIRELMainController.Instance.VIPspeedReal = 1f;
            SetSpeedBtnSprite(1);
        }
    }

    /// <summary>
    /// SpeedButton的回调,改变vipspeed的值
    /// </summary>
    /// <returns>改变成功返回true，失败返回false</returns>
    public bool OnSpeedButtonClick()
    {
        if (TELRIRELMainController.Instance)
        {
            // These three modes always run at speed 1, so a click here never advances the speed
            // and always reports success.
            if (_MainCtrl.GameMode(BattleType.ARAM, BattleType.Mine, BattleType.WorldBoss))
            {
                ARAMSpeedSetting();
                return true;
            }
            // The pre-increment writes the new speed into VipSpeed before VersionCheck validates
            // it and stores the final value.
            VersionCheck(++VipSpeed);
            SetSpeedBtnSprite(VipSpeed);
            if (Scene3D.Scene3DInstance.GameMode(BattleType.ARAM))
                Singleton<Option>.Instance.autoAramSpeed = VipSpeed;
            else if (Scene3D.Scene3DInstance.GameMode(BattleType.ARAMStory))
                Singleton<Option>.Instance.autoAramStorySpeed = VipSpeed;
            else if (Scene3D.Scene3DInstance.GameMode(BattleType.Mine))
                Singleton<Option>.Instance.autoRuneSpeed = VipSpeed;
            else if (Scene3D.Scene3DInstance.GameMode(BattleType.PVP4))
                Singleton<Option>.Instance.autoPVP4Speed = VipSpeed;
            else if (Scene3D.Scene3DInstance.GameMode(BattleType.WorldBoss))
                Singleton<Option>.Instance.autoWorldBossSpeed = VipSpeed;
            else
                Singleton<Option>.Instance.autoFightingSpeed = VipSpeed;
            // The controller turns the step into its real speed; the return value is then read
            // from VIPspeed, not from VipSpeed.
            TELRIRELMainController.Instance.VIPspeedReal = TELRIRELMainController.Instance.SetAutoSpeed(VipSpeed);
            return TELRIRELMainController.Instance.VIPspeed == 1f;
        }
        return true;
    }
    private void VersionCheck(int speed)
    {
        // A step past MaxAutoSpeed wraps to 1. If the player's VIP level is below the level needed
        // for that step, a notice is also shown. For example, with a maximum of 2, stepping from 2
        // gives 3, the requirement for index 2 is checked, and speed becomes 1.
        if (speed > Singleton<BattleInfo>.Instance.MaxAutoSpeed)
        {
            int vipLevel = Singleton<MainPlayer>.Instance.GetVIPServiceLevel("AutoSpeed", speed - 1);
            if (Singleton<MainPlayer>.Instance.VIP < vipLevel)
            {
                String _Text = Localization.Get("UI20341").Replace("%VIPlevel", vipLevel.ToString());
                GameObject show = NGUITools.AddChild(Singleton<CUIManager>.Instance.GetUICamera(), (GameObject)Resources.Load("UILocal/Prefabs/UIauto_finish", typeof(GameObject)));
                if (show != null)
                {
                    UILabel text = show.GetComponentInChildren<UILabel>();
                    text.text = _Text;
                    // The notice destroys itself one second after it appears.
                    Destroy(show, 1);
                }
            }
            speed = 1;
        }
        VipSpeed = speed;
    }

    private void SetSpeedBtnSprite(int inSpeed)
    {
        // Speed 2 gives index 1, the second sprite name; speed 0 or above 3 falls outside the
        // three-entry array.
        int indx = inSpeed - 1;
        speedSprite.spriteName = speedSpriteName[indx];
    }

    public void OnOptionBtn()
    {
        if (uiOption == null)
        {
            GameObject _UIOption = Instantiate(_MainCtrl.loader.GetAsset("UILocal/Prefabs/UIOption", false)) as GameObject;
            // The prefab's scale is saved before reparenting and restored after, because setting
            // the parent keeps world scale and would change localScale.
            var v3 = _UIOption.transform.localScale;
            _UIOption.transform.parent = this.transform;
            _UIOption.transform.localScale = v3;
            _UIOption.transform.localPosition = Vector3.zero;

            uiOption = _UIOption.GetComponent<UIOption>();
            // Filled and wired as the lobby's options window is (its labels and toggles).
            uiOption.Initialize();
            // The prefab's own close handlers are cleared so that closing only calls OnBackBtn,
            // which brings back the dialog this window replaced.
            uiOption.CloseBtn.onClick.Clear();
            uiOption.CloseBtn.onClick.Add(new EventDelegate(() =>
            {
                this.OnBackBtn();
            }));
            UIPanel panel = _UIOption.GetComponent<UIPanel>();
            if (panel == null)
            {
                panel = _UIOption.AddComponent<UIPanel>();
            }
            // A fixed high depth and sorting order make the window draw above the pause and dead
            // dialogs.
            panel.depth = 1000;
            panel.sortingOrder = 1;
        }

        uiOption.gameObject.SetActive(true);

        if (!isDeadDialog)
        {
            PauseDialog.SetActive(false);
        }
        else
        {
            DeadDialog.SetActive(false);
        }
        if (!_MainCtrl.GameMode(BattleType.Mine, BattleType.PVP3))
        {//符文需要刷新右上角资源
            _MainCtrl.GameUI.ToggleHUD(false);
        }
    }
    public void OnBackBtn()
    {
        // Exact reverse of OnOptionBtn, except that both methods pass false to ToggleHUD.
        uiOption.gameObject.SetActive(false);

        if (!isDeadDialog)
        {
            PauseDialog.SetActive(true);
        }
        else
        {
            DeadDialog.SetActive(true);
        }
        if (!_MainCtrl.GameMode(BattleType.Mine, BattleType.PVP3))
        {//符文需要刷新右上角资源
            _MainCtrl.GameUI.ToggleHUD(false);
        }
    }
}
