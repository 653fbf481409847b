/*
 * Drives one node on a level map, which Type makes a playable level, a CP marker or a connecting
 * line. setUP builds the node's visuals from a child prefab and caches its parts, Awake finds the
 * button for nodes that are not lines, and Start wires the click. A click checks up to two hero
 * requirements, then opens the level info window if the level is open, the player is a GM or the
 * level is an expedition battle. For expeditions it also installs a callback that rebuilds the
 * expedition view.
 */
using System.Collections.Generic;
using UnityEngine;
using Game;

public class UILevel : MonoBehaviour
{
	public int LevelID;
	
	public LevelType Type;
	
	public UIButton LevelBtn;
	
	public int Rank;
	
	public UISprite EliteSprite;
	
	public UISprite CPSprite;
	
	public UITexture IconTexture;
	
	public UISprite LockSprite;
	
	public GameObject SFX;
	
	/// <summary>
	/// The parent window is hidden when level info opens; for expedition levels it must carry a
	/// UIExpedition component, which the callback reads without a null check.
	/// </summary>
	public CUIWindow ui;
	
	public GameObject breakSFX;
	
	public GameObject closeSFX;
	
	public GameObject loopSFX;

	public UILabel Levelcontent;

	public ItemSlot itemslot;

	public List<GameObject> RankStar = new List<GameObject>();
	

	public GameObject CPcloseSprite;

	public GameObject CPopenSprite;

	public GameObject CPBreakSFX;

	public GameObject CPopenSFX;

	public UISprite LineSprite;

	public System.Action action;

    private void Awake()
    {
        // Line nodes never get a button, so clicks on them do nothing; other types use the
        // UIButton on this object and tween it.
        if (LevelBtn == null && Type != LevelType.Line)
        {
			LevelBtn = GetComponent<UIButton>();
			LevelBtn.tweenTarget = this.gameObject;
        }
    }

	// Use this for initialization
	void Start () {
		if(LevelBtn != null)
		{
			LevelBtn.onClick.Add (new EventDelegate (delegate() {
				// A limit type of 4 turns the matching set column into a hero ID the player must
				// own. Without that hero, the alert shows the hero's name in place of %hero and
				// the click stops.
				if (CommonData.Instance.mLevelTable.GetValue<int>(LevelID, "LevellimitType_01") == 4)
				{
					int heroid = CommonData.Instance.mLevelTable.GetValue<int>(LevelID, "LevellimitSet_01");
					Hero hero = Singleton<MainPlayer>.Instance.GetHeroByID(heroid);
					if (hero == null)
					{
						Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20018").Replace("%hero",	 Localization.Get(CommonData.Instance.mHeroTable.GetValue<string>(heroid, "HeroNameID"))));
						return;
					}
				}
				// The second slot is checked the same way, so a missing hero in either slot blocks
				// the click.
				if (CommonData.Instance.mLevelTable.GetValue<int>(LevelID, "LevellimitType_02") == 4)
				{
					int heroid = CommonData.Instance.mLevelTable.GetValue<int>(LevelID, "LevellimitSet_02");
					Hero hero = Singleton<MainPlayer>.Instance.GetHeroByID(heroid);
					if (hero == null)
					{
						Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20018").Replace("%hero",	 Localization.Get(CommonData.Instance.mHeroTable.GetValue<string>(heroid, "HeroNameID"))));
						return;
					}
				}
				if (Singleton<MainPlayer>.Instance.IsLevelOpen(LevelID) || Singleton<MainPlayer>.Instance.IsGM() || BattleInfo.getLevelBattleType(LevelID) == Game.BattleType.Expedition)
				{
					GameObject levelInfoObj = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Battle/UILevelInfo",true, true, true,false);
					// The parent is hidden and the info is filled in only if the window actually
					// opened.
					if (levelInfoObj != null)
					{
						ui.Hide();
						UILevelInfo levelinfo = levelInfoObj.GetComponent<UILevelInfo>();
						if(action!=null)
						{
							levelinfo.CallBack = action;
						}

						if(BattleInfo.getLevelBattleType(LevelID) == Game.BattleType.Expedition)
						{
							levelinfo.RaidsExpeditionCallBack = delegate(){
								UIExpedition uiExpedition = ui.GetComponent<UIExpedition>();

								Destroy(uiExpedition.Stage);
								uiExpedition.Stage = null;

								if(Singleton<MainPlayer>.Instance.ExpeditionRecord > Singleton<MainPlayer>.Instance.expeditionManager.oldRecord)
								{
									Singleton<GameSoundManager>.Instance.PlaySoundVoice("Voice_UIExpedition_NextLevel", 0);

									// Crossing into a new group of three sets the first flag. For
									// example, 5 to 6 gives 1 versus 2, so Init(true, false),
									// unless 6 is ExpeditionMaxLevel; 6 to 7 gives 2 and 2, so
									// Init(false, true).
									if(Singleton<MainPlayer>.Instance.ExpeditionRecord / 3 != Singleton<MainPlayer>.Instance.expeditionManager.oldRecord / 3 && Singleton<MainPlayer>.Instance.ExpeditionRecord != int.Parse(CommonData.Instance.GetSetting ("ExpeditionMaxLevel")))
										uiExpedition.Init(true, false);
									else
										uiExpedition.Init(false, true);
									
									// Storing the record here makes the next comparison start from
									// the new value.
									Singleton<MainPlayer>.Instance.expeditionManager.oldRecord = Singleton<MainPlayer>.Instance.ExpeditionRecord;
								}else{
									Singleton<GameSoundManager>.Instance.PlaySoundVoice("Voice_UIExpedition_Open", 0);
									uiExpedition.Init();
								}
							
							};
						}
						levelinfo.setLevelInfo(LevelID, Type == LevelType.Level);
					}
				}
				else
				{
					Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI80026"));
				}
			
				}));
		}
		
		
	}

	public void setUP(GameObject obj = null)
	{
		if (Type == LevelType.CP)
		{
			GameObject go = NGUITools.AddChild(this.gameObject, obj);
			if (go != null)
			{
				CPcloseSprite = go.transform.FindChild("closeSprite").gameObject;
				CPopenSprite = go.transform.FindChild("openSprite").gameObject;
			}
		}
		else if (Type == LevelType.Line)
		{
			LineSprite = GetComponent<UISprite>();
			LineSprite.alpha = 1;
		}
		else if (Type == LevelType.Level)
		{
			// The list is cleared first, so calling setUP again does not keep stars from an
			// earlier prefab.
			RankStar.Clear();

			GameObject go = NGUITools.AddChild(this.gameObject, obj);
			if (go != null)
			{ 
				loopSFX = go.transform.FindChild("sfx_LoopPoints_Big").gameObject;
				Transform trans = go.transform.FindChild("ItemSlot");
				if(trans !=null)
				{
					itemslot = trans.GetComponent<ItemSlot>();
				}
				Levelcontent = go.transform.FindChild("Level").gameObject.GetComponentInChildren<UILabel>();
				// Inactive star sprites are included, and every star starts hidden.
				UISprite[] sprites = go.transform.FindChild("Star").gameObject.GetComponentsInChildren<UISprite>(true);
				foreach(UISprite sprite in sprites)
				{
					RankStar.Add (sprite.gameObject);
					sprite.gameObject.SetActiveSafe( false);
				}
			}
		}
	}

}
