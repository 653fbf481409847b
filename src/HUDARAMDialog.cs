/*
 * Pause dialog for the ARAM battle mode. Initialize localizes its labels, wires the three buttons
 * and fills four hero slots, two per side, from the BattleInfo teams and the controller's head
 * textures. Scores and kill and death counts come in later through SetScore and SetKillDeadCount.
 * Continue, from the button or from a pause-button release seen in Update, restores HUD pieces and
 * hides the dialog; the options and surrender views take turns with the main Dialog object.
 */
using UnityEngine;

public class HUDARAMDialog : MonoBehaviour, IDialog
{
    private FightingBehavior.ARAM m_ARAM;
    public static string Path = "UILocal/Prefabs/HUD_ARAM_PauseDialog";

    [SerializeField]
    private ARAM_HeroState LT;
    [SerializeField]
    private ARAM_HeroState LB;
    [SerializeField]
    private ARAM_HeroState RT;
    [SerializeField]
    private ARAM_HeroState RB;
    [SerializeField]
    private GameObject Dialog;
    [SerializeField]
    private UILabel Title;
    public UILabel LScore;
    public UILabel RScore;
    public UILabel LTowerScore;
    public UILabel RTowerScore;
    public UIOption uiOption;
    public HUDRecheckQuitGame recheckQuit;
    [SerializeField]
    private HUDFightingButton OptionBtn;
    [SerializeField]
    private UILabel OptionLabel;
    [SerializeField]
    private HUDFightingButton SurrenderBtn;
    [SerializeField]
    private UILabel SurrenderLabel;
    [SerializeField]
    private HUDFightingButton ContinueBtn;
    [SerializeField]
    private UILabel ContinueLabel;

    /// <summary>
    /// Static, so the level check from the last Initialize is shared by every instance and read by
    /// OnContinueClick.
    /// </summary>
    public static bool LevelARAM = false;

    private Transform _transform;
    /// <summary>
    /// Slots are filled by index: team entries 0 and 1 go to LT and LB, opponents 0 and 1 go to RT
    /// and RB. PCTeam and EnemyTeam are read at the same indices, so they need at least as many
    /// entries as the BattleInfo lists. A missing entry passes null, which hides that slot.
    /// </summary>
    public void Initialize(FightingBehavior.ARAM ARAM, UIPanel parentPanel)
    {
        this._transform = this.transform;
        this.m_ARAM = ARAM;

        this.Title.text = Localization.Get("UI20328");     //Pause
        this.OptionLabel.text = Localization.Get("UI149001");
        this.SurrenderLabel.text = Localization.Get("UI20329");  //Surrender
        this.ContinueLabel.text = Localization.Get("UI20304");   //Continue

        this.OptionBtn.Initialize(parentPanel);
        this.OptionBtn.AddOnClickAction(() => this.OnOptionBtn());

        this.SurrenderBtn.Initialize(parentPanel);
        this.SurrenderBtn.AddOnClickAction(() => this.OnSurrender());

        this.ContinueBtn.Initialize(parentPanel);
        this.ContinueBtn.AddOnClickAction(() => this.OnContinueClick());

        Hero lt = null, lb = null, rt = null, rb = null;
        Texture ltT = null, lbT = null, rtT = null, rbT = null;

        if (Singleton<BattleInfo>.Instance.team.Count > 0)
        {
            lt = Singleton<BattleInfo>.Instance.team[0];
            ltT = this.m_ARAM.main.iCtrlManager.PCTeam[0].CharAttr.HeadTexture;
        }
        if (Singleton<BattleInfo>.Instance.team.Count > 1)
        {
            lb = Singleton<BattleInfo>.Instance.team[1];
            lbT = this.m_ARAM.main.iCtrlManager.PCTeam[1].CharAttr.HeadTexture;
        }
        if (Singleton<BattleInfo>.Instance.PVPOpponentTeam.Count > 0)
        {
            rt = Singleton<BattleInfo>.Instance.PVPOpponentTeam[0];
            rtT = this.m_ARAM.main.iCtrlManager.EnemyTeam[0].CharAttr.HeadTexture;
        }
        if (Singleton<BattleInfo>.Instance.PVPOpponentTeam.Count > 1)
        {
            rb = Singleton<BattleInfo>.Instance.PVPOpponentTeam[1];
            rbT = this.m_ARAM.main.iCtrlManager.EnemyTeam[1].CharAttr.HeadTexture;
        }

        this.LT.Initialize(lt, ltT);
        this.LB.Initialize(lb, lbT);
        this.RT.Initialize(rt, rtT);
        this.RB.Initialize(rb, rbT);

        // Hands this dialog to the ARAM behaviour once the slots are filled.
        this.m_ARAM.SetDialogData(this);

        LevelARAMCheck();
    }

    /// <summary>
    /// Reduces the level ID to its leading decimal digit, e.g. 6123 → 612 → 61 → 6, and sets
    /// LevelARAM when that digit is 6; a negative ID skips the loop and never matches.
    /// </summary>
    void LevelARAMCheck()
    {
        int a = TELRIRELMainController.Instance.LevelID;
        while (a > 9) {
            a = a / 10;
        }
        LevelARAM = a == 6;
    }

    public bool isEnabling = false;
    private UIAnchor uiAnchor;
    /// <summary>
    /// isEnabling makes the first Update after enabling skip the pause-button check, so a
    /// pause-button release in that frame is not read as Continue.
    /// </summary>
    void OnEnable()
    {
        this.isEnabling = true;
        if (uiAnchor == null)
            uiAnchor = this.gameObject.GetComponent<UIAnchor>();
        if (uiAnchor != null)
        {
            uiAnchor.enabled = true; //Bug#12602 到第一个部落战场次12568，第二次就开始出现UIAnchor脚本的updateAnchors函数的空引用报错
        }
    }

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    void Update()
    {
        // The button is read only while the main Dialog view is shown, not the options or
        // surrender view; the gamepad's own pause button is used when it has a name, otherwise
        // GameInput.Pause.
        if (this.isEnabling == false && this.Dialog.activeSelf)
        {
            if (TELRIRELMainController.Instance.GameUI.m_GamePad.PauseButtonName != null) {
                if (Input.GetButtonUp(TELRIRELMainController.Instance.GameUI.m_GamePad.PauseButtonName)) {
                    OnContinueClick();
                }
            } else if (Input.GetButtonUp(GameInput.Pause)) {
                this.OnContinueClick();
            }
        }
        // Cleared every frame, so only the first frame after OnEnable is skipped.
        this.isEnabling = false;
    }

    public void SetScore(int lScore, int rScore, int lTowerScore, int rTowerScore)
    {
        this.LScore.text = lScore.ToString();
        this.RScore.text = rScore.ToString();
        this.LTowerScore.text = lTowerScore.ToString();
        this.RTowerScore.text = rTowerScore.ToString();
    }

    public void SetKillDeadCount(int LTKill, int LTDead, int LBKill, int LBDead, int RTKill, int RTDead, int RBKill, int RBDead)
    {
        this.LT.SetKillCount(LTKill);
        this.LB.SetKillCount(LBKill);
        this.RT.SetKillCount(RTKill);
        this.RB.SetKillCount(RBKill);

        this.LT.SetDeadCount(LTDead);
        this.LB.SetDeadCount(LBDead);
        this.RT.SetDeadCount(RTDead);
        this.RB.SetDeadCount(RBDead);
    }

    /// <summary>
    /// On flagged levels it first clears the UI pause. With the main character alive it turns HUD
    /// 0, 1, 3, 4, 5, 6 and 8 back on and, on flagged levels, pops the black page; when the
    /// character is dead only 3, 4, 5, 6 and 8 come back. In both cases the dialog object is then
    /// deactivated.
    /// </summary>
    public void OnContinueClick()
    {
        if (LevelARAM)
        {
            PauseController.Instance.UIPause = false;
        }
        if (!TELRIRELMainController.Instance.MainPC.IsDead)
        {
            TELRIRELMainController.Instance.GameUI.ToggleHUDByIndex(0, true, false, true);
        }
        if (!TELRIRELMainController.Instance.MainPC.IsDead)
        {
            TELRIRELMainController.Instance.GameUI.ToggleHUDByIndex(1, true, false, true);
        }
        if (!TELRIRELMainController.Instance.MainPC.IsDead)
        {
            TELRIRELMainController.Instance.GameUI.ToggleHUDByIndex(3, true, false, true);
            TELRIRELMainController.Instance.GameUI.ToggleHUDByIndex(4, true, false, true);
            TELRIRELMainController.Instance.GameUI.ToggleHUDByIndex(5, true, true, true);
        }
        if (!TELRIRELMainController.Instance.MainPC.IsDead)
        {
            TELRIRELMainController.Instance.GameUI.ToggleHUDByIndex(6, true, false, true);
            TELRIRELMainController.Instance.GameUI.ToggleHUDByIndex(8, true, false, true);

            if (LevelARAM) {
                TELRIRELMainController.Instance.GameUI.PopBlackPage();
            }
        }
        else
        {
            TELRIRELMainController.Instance.GameUI.ToggleHUDByIndex(3, true, false, true);
            TELRIRELMainController.Instance.GameUI.ToggleHUDByIndex(4, true, false, true);
            TELRIRELMainController.Instance.GameUI.ToggleHUDByIndex(5, true, true, true);
            TELRIRELMainController.Instance.GameUI.ToggleHUDByIndex(6, true, false, true);
            TELRIRELMainController.Instance.GameUI.ToggleHUDByIndex(8, true, false, true);
        }
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the quit confirmation in place of the dialog body; no surrender happens here.
    /// </summary>
    public void OnSurrender()
    {
        this.recheckQuit.gameObject.SetActive(true);
        this.Dialog.SetActive(false);
    }

    /// <summary>
    /// The options window is instantiated from Resources only the first time, then reused. Its
    /// close-button handlers are replaced with OnBackBtn, so closing hides the window and shows
    /// this dialog again.
    /// </summary>
    public void OnOptionBtn()
    {
        if (this.uiOption == null)
        {
            GameObject newUIOption = UnityEngine.Object.Instantiate(Resources.Load("UILocal/Prefabs/UIOption")) as GameObject;
            Vector3 originalScale = newUIOption.transform.localScale; //保存原始的localScale，因为换父节点会受父节点的scale影响
            newUIOption.transform.parent = this._transform;
            newUIOption.transform.localScale = originalScale;
            newUIOption.transform.localPosition = Vector3.zero;
            this.uiOption = newUIOption.GetComponent<UIOption>();
            // Filled and wired as the lobby's options window is (its labels and toggles).
            this.uiOption.Initialize();
            uiOption.CloseBtn.onClick.Clear();
            uiOption.CloseBtn.onClick.Add(new EventDelegate(() => OnBackBtn()));
            //当前层级关系特殊，确保打开分享功能设置页面时，能正常显示置顶
            UIPanel uiPanel = newUIOption.GetComponent<UIPanel>();
            if (uiPanel == null)
            {
                uiPanel = newUIOption.AddComponent<UIPanel>();
            }
            uiPanel.depth = 1000;
            uiPanel.sortingOrder = 5;
        }

        this.uiOption.gameObject.SetActive(true);
        this.Dialog.SetActive(false);
    }

    public void OnBackBtn()
    {
        this.uiOption.gameObject.SetActive(false);
        this.Dialog.SetActive(true);
    }

    #region structure
    /// <summary>
    /// Serializable struct held in the dialog's fields. Methods called on those fields, such as
    /// this.LT.Initialize, change the stored value, but a copy taken into a local variable would
    /// leave the dialog unchanged.
    /// </summary>
    [System.Serializable]
    public struct ARAM_HeroState
    {
        private Hero heroData;

        [SerializeField]
        private GameObject HeroGameObject;

        public UISprite HeroDefaultIcon;

        public UITexture HeroIcon;
        public UISprite HeroMask;
        public UISprite HeroStars;

        public UILabel HeroName;
        public UILabel LVLabel;

        public UILabel KillCountLabel;
        [HideInInspector]
        public int KillCount;
        public UILabel DeadCountLabel;
        [HideInInspector]
        public int DeadCount;

        /// <summary>
        /// False when no hero object is assigned.
        /// </summary>
        public bool Active
        {
            get
            {
                if (this.HeroGameObject != null)
                {
                    return HeroGameObject.activeSelf;
                }
                return false;
            }
        }

        /// <summary>
        /// A null hero hides the slot and returns. Otherwise it stores the hero, fills the icon,
        /// name, frame, level and stars, and resets both counts to 0.
        /// </summary>
        public void Initialize(Hero hero, Texture heroIcon)
        {
            if (hero == null && this.HeroGameObject != null)
            {
                this.HeroGameObject.SetActive(false);
                return;
            }

            this.heroData = hero;

            this.SetTexture(heroIcon);
            this.GetHeroName();
            this.GetHeroMask();
            this.GetHeroLV();
            this.GetHeroStars();

            this.KillCountLabel.text = "0";
            this.DeadCountLabel.text = "0";
            this.KillCount = 0;
            this.DeadCount = 0;
        }

        /// <summary>
        /// A null texture leaves the default icon showing. Otherwise it switches to the real icon
        /// and, after MakePixelPerfect, forces it to 100 by 100.
        /// </summary>
        public void SetTexture(Texture heroIcon)
        {
            if (heroIcon != null)
            {
                if (this.HeroDefaultIcon.gameObject.activeSelf)
                    this.HeroDefaultIcon.gameObject.SetActive(false);
                if (!this.HeroIcon.gameObject.activeSelf)
                    this.HeroIcon.gameObject.SetActive(true);
                this.HeroIcon.mainTexture = heroIcon;
                this.HeroIcon.MakePixelPerfect();
                this.HeroIcon.width = 100;
                this.HeroIcon.height = 100;
            }
        }

        public void GetHeroName()
        {
            string name = this.heroData.Name;
            // An empty name keeps the label's existing text.
            if (!string.IsNullOrEmpty(name))
            {
                this.HeroName.text = name;
            }
        }

        public void GetHeroStars()
        {
            int star = heroData.Star;
            // 52 units of width per star, so 3 stars give a 156-wide sprite; the sprite name is
            // read from m_iStar.
            int width = 52 * star;

            this.HeroStars.width = width;
            this.HeroStars.spriteName = Hero.GetHeroStarSpriteName(this.heroData.m_iStar);
        }

        public void GetHeroMask()
        {
            this.HeroMask.spriteName = Hero.GetHeroStarTextureName(this.heroData.m_iStar);
        }

        public void GetHeroLV()
        {
            this.LVLabel.text = this.heroData.m_iLevel.ToString();
        }
        /// <summary>
        /// Stores the count and shows it in its label; SetDeadCount does the same for deaths.
        /// </summary>
        public void SetKillCount(int killCount)
        {
            this.KillCount = killCount;
            this.KillCountLabel.text = this.KillCount.ToString();
        }

        public void SetDeadCount(int deadCount)
        {
            this.DeadCount = deadCount;
            this.DeadCountLabel.text = this.DeadCount.ToString();
        }
    }
    #endregion
}
