/*
 * Runs the base battle HUD page in the UIPageManager system. Show builds, only where missing, a
 * panel under the top page, a contents object, and the combo, damage, screen and treasure managers
 * beneath it. FakeHiding destroys contents, so the next Show rebuilds those children. Other
 * methods play the fight-start animation, fill in the level-intro object from the level tables,
 * gate the combo display by battle type, and pass treasure-info button presses on to HUD_Treasure
 * with a cooldown.
 */
using UnityEngine;
using System.Collections;

public class HUDBasePage : UIPageManager.UIPage {
	
	public GameObject panel;
	public GameObject contents;
	/// <summary>
	/// Stored by Initialize.
	/// </summary>
	private UIPageManager manager;
	
	public GameObject PageButton;

	// Hud的combo提示
	public GameObject HUD_ComboTip;

    // combo的显示管理
    public HUDCombo HUD_Combo;
	// 伤害提示管理
	public HUDDamage HUD_Damage;
	// 屏幕信息管理
	public HUDScreen HUD_Screen;
	// 宝箱信息提示管理
	public HUDTreasureInfoManager HUD_Treasure;
	
	//战斗开始动画
    public GameObject StartFight;
	public Animation StartFightAni;

	// 战斗开始前，显示的关卡
	public GameObject BeforeShow;

    public UILabel _dungeonName;
    public UILabel _stageName;

	public Animation BeforeShowAni;
	public UISprite BeforeShowBackGround;
	
	//所有宝箱信息显示/隐藏
	public bool FadeAllTreasureInfo;
	
	public override string Name {
		get {
			return "HUDBasePage";
		}
	}
	
	/// <summary>
	/// Looks up the UIPanel on each call; panel must already exist, which Show ensures when it gets
	/// a top page.
	/// </summary>
	public override UIPanel PagePanel {
		get {
			return panel.GetComponent<UIPanel>();
		}
	}
	
	/// <summary>
	/// Each part is created only when its field is null, so repeated calls reuse what exists.
	/// Unity's overloaded == treats objects destroyed by FakeHiding as null, so those parts are
	/// rebuilt.
	/// </summary>
	public override void Show(GameObject topPage)
	{
		if (!gameObject.activeSelf) gameObject.SetActive(true);
		
		// Without a panel and without a topPage, the next step gets a null parent.
		if (panel == null && topPage != null)
		{
			panel			= NGUITools.AddChild(topPage);
	        panel.name		= "HUDBasePagePanel";
	        panel.AddComponent<UIPanel>();
		}
		
		if (contents == null)
		{
	        contents		= NGUITools.AddChild(panel);
	        contents.name	= "HUDBasePageContents";
		}
		
		// The combo tip comes from a prefab, and HUD_Combo is its HUDCombo component.
		if(HUD_ComboTip == null)
		{
			HUD_ComboTip	= NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/HUD_ComboTip") as GameObject);
			HUD_Combo		= HUD_ComboTip.GetComponent<HUDCombo>();
		}
		
		if (HUD_Damage == null)
		{
			HUD_Damage		= NGUITools.AddChild(contents).AddComponent<HUDDamage>();
			HUD_Damage.gameObject.name	= "HUD_Damage";
		}
		
		if (HUD_Screen == null)
		{
			HUD_Screen		= NGUITools.AddChild(contents).AddComponent<HUDScreen>();
			HUD_Screen.gameObject.name	= "HUD_Screen";
			HUD_Screen._PrefTargetRadarTexture			= Resources.Load("UILocal/HUD/HUD_TargetRadarSprite") as GameObject;
			HUD_Screen._PrefChestRadarTexture			= Resources.Load("UILocal/HUD/HUD_ChestRadarSprite") as GameObject;
			HUD_Screen._PrefHPBarTexture				= Resources.Load("UILocal/HUD/HUD_HPBar") as GameObject;
			HUD_Screen._PrefBossHPBarTexture			= Resources.Load("UILocal/HUD/HUD_BossHPBar") as GameObject;
		}
		
		if (HUD_Treasure == null)
		{
			HUD_Treasure		= NGUITools.AddChild(contents).AddComponent<HUDTreasureInfoManager>();
			HUD_Treasure.gameObject.name	= "HUD_Treasure";
		}
	}

    public override void Show(UIPageManager.UIPage topPage)
    {
        Show(topPage.gameObject);
    }

    public override void Hide() {
		gameObject.SetActive(false);
	}
	
	public override void Initialize(UIPageManager manager)
	{
		this.manager    = manager;
	}
	
	/// <summary>
	/// Only contents is removed; the page stays active, and its manager fields are rebuilt by the
	/// next Show.
	/// </summary>
	public override void FakeHiding() {
		Destroy(contents);
		contents        = null;
	}
	
	/// <summary>
	/// Needs contents to exist. The prefab is added to contents, and the coroutine destroys it once
	/// its animation stops.
	/// </summary>
	public void ShowFightStart()
	{
		StartFight		= NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/fight_start_en") as GameObject);
		
		StartFightAni	= StartFight.GetComponentInChildren<Animation> ();
		
		StartCoroutine(_SShowFightStart());
	}
	
	public bool				IsSShowFightStart { get; private set; }
	
	/// <summary>
	/// IsSShowFightStart stays true for as long as the animation plays, so callers can wait on it.
	/// </summary>
	IEnumerator _SShowFightStart()
	{
		IsSShowFightStart	= true;
		
		while (StartFightAni.isPlaying)
			yield return null;
		
		StartFight.SetActive(false);
		Destroy(StartFight);
		StartFight			= null;
		StartFightAni		= null;
		
		IsSShowFightStart	= false;
	}
	
	/// <summary>
	/// 显示关卡信息
	/// </summary>
	/// <returns>
	/// 显示关卡信息的对象
	/// </returns>
	public GameObject ShowBeforeShow(ref Animation ani, ref UISprite bef)
    {
        // If the intro object is not assigned, it is found as the child "BeforeShow"; if it is
        // already assigned, it is reactivated. The animation and background are handed back
        // through the ref parameters.
        if (BeforeShow == null)
        {
			BeforeShow = transform.FindChild("BeforeShow").gameObject;
        }
        else
        {
            BeforeShow.SetActive(true);
        }

		//为了还原以前的设置，/通知哪里创建显示了关卡信息的预制，这里改为在编辑器中
		//实在找不到再重新加载那个预制 —— 预制也在编辑器创建
        if (BeforeShow != null)
        {
            // Without assigned labels, the first two UILabels found under the object become the
            // dungeon and stage labels; fewer than two leaves them null.
            if (_dungeonName == null || _stageName == null)
            {
				UILabel[] labels = BeforeShow.GetComponentsInChildren<UILabel>();
                if (labels != null && labels.Length > 1)
                {
                    _dungeonName = labels[0];
                    _stageName = labels[1];
					
					int levelID   = Singleton<BattleInfo>.Instance.levelID;
					// The stage group is the level ID with its last two digits dropped; for
					// example, 10203 gives 102.
					int stageID   = levelID / 100;
					
					// Expedition battles name the dungeon from the expedition table, keyed by
					// ExpeditionRecord + 1, instead of from the level table.
					if (Scene3D.Scene3DInstance.eBattleType == Game.BattleType.Expedition)
					{
						_dungeonName.text = Localization.Get(CommonData.Instance.mExpeditionContent.GetValue<string>(Singleton<MainPlayer>.Instance.ExpeditionRecord + 1, "LevelNameID"));
					}
					else
					{
						_dungeonName.text = Localization.Get(CommonData.Instance.mLevelTable.GetValue<string>(levelID, "LevelNameID"));
					}
					
                    _stageName.text = Localization.Get(CommonData.Instance.mLevelGroupTable.GetValue<string>(stageID, "NameID"));
				}
            }
			if (_dungeonName != null && _stageName != null)
			{
				int levelID   = Singleton<BattleInfo>.Instance.levelID;
				int stageID   = levelID / 100;
				
				if (Scene3D.Scene3DInstance.eBattleType == Game.BattleType.Expedition)
				{
					_dungeonName.text = Localization.Get(CommonData.Instance.mExpeditionContent.GetValue<string>(Singleton<MainPlayer>.Instance.ExpeditionRecord + 1, "LevelNameID"));
				}
				else
				{
					_dungeonName.text = Localization.Get(CommonData.Instance.mLevelTable.GetValue<string>(levelID, "LevelNameID"));
				}
				_stageName.text = Localization.Get(CommonData.Instance.mLevelGroupTable.GetValue<string>(stageID, "NameID"));
			}
        }
		
		if (BeforeShowAni == null)
			BeforeShowAni = BeforeShow.GetComponent<Animation>();
		
		if (BeforeShowBackGround == null)
			BeforeShowBackGround = BeforeShow.GetComponent<UISprite>();
		
		bef = BeforeShowBackGround;
		
		ani = BeforeShowAni;
		
		return BeforeShow;
    }

    public void ShowCombo()
    {
        // The combo counter is not shown in the four PVP battle types.
        if (!Scene3D.Scene3DInstance.GameMode(Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP3, Game.BattleType.PVP4))
        {
            HUD_Combo.ShowCombo();
        }
    }

	/// <summary>
	/// Time.time before which the re-show button is ignored.
	/// </summary>
	float buttonCDTimer = 0;
	/// <summary>
	/// 根据GUI Button触发来的
	/// </summary>
	public void ReShowAllTreasureInfo()
	{
		if (FadeAllTreasureInfo && Time.time > buttonCDTimer && !PauseController.Instance.IsPauseGame)
        {
			// Allows at most one re-show every 3 seconds, only while fading is on and the game is
			// not paused.
			buttonCDTimer = Time.time + 3.0f;
            HUD_Treasure.ShowTreasureInfoAgain();
        }
	}
	
	/// <summary>
	/// 根据GUI Button触发来的
	/// </summary>
	public void ToggleFadeAllTreasureInfo()
	{
		// Turning fading off shows all treasure info again right away.
		FadeAllTreasureInfo = !FadeAllTreasureInfo;
        if (!FadeAllTreasureInfo)
        {
            HUD_Treasure.ShowTreasureInfoAgain();
        }
	}

    public void PlusCombo(int number = 1)
	{
        HUD_Combo.plusCombo(number);
	}

    public int GetComboValue
    {
        get
        {
            return HUD_Combo.GetComboValue;
        }
    }
}
