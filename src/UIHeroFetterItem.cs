/*
 * Fills one list row for the fetter between a main hero (mainID) and another hero (id), and
 * handles its buttons. Init reads the fetter record, the hero tables and the player's copy of the
 * hero, then shows one of three states: hero not owned, owned with the fetter still at rank 0
 * (locked), or owned and unlocked. The rank-up, level-up, select and no-fetter handlers check
 * limits and conditions, then either open a window or call fetterManager. Their callbacks go to
 * OnRefresh, which reruns Init and then RefreshUIHeroData. Init must run first because the
 * handlers read mfetter, mainID and h, which it sets.
 */
using UnityEngine;

public class UIHeroFetterItem : MonoBehaviour {
	public UITexture mheroIcon;
	public UISprite mheroFrame;
	public UILabel mheroName;
	public UILabel mheroRank;
	public UILabel mfetterName;
	public UILabel mfetterRank;
	public UILabel mfetterAttrName;
	public UILabel mfetterLvAttr;
	public UIButton rankUpBtn;
	public UIButton levelUpBtn;
	public UIButton selectBtn;
	public GameObject mSelectGo;
	public GameObject mDisableGo;
	public UILabel mDiablelb;
	public CUIHint unlockHint;
	public CUIHint rankHint;
	public CUIHint levelHint;
	public UIButton nofetterBtn;
	public System.Action RefreshUIHeroData;


	private int mMaxLevel;
	private int mMaxRank;
	private Fetter mfetter;
	private int mainID;
	private string msfetterRank = "FetterColor{0}";
	private Hero h; 
	private bool first = true;

	private static System.Collections.Generic.Dictionary<string , int> ddt;
	
	private string mFetterName = string.Empty;
	public void Init(int Main,int id , string fetterName , int maxlevel, int maxrank) {
		// Listeners are rebuilt and mFetterName is stored only when Main changes. A repeat call
		// with the same Main, as OnRefresh makes, keeps the listeners and the stored name and
		// ignores the fetterName argument.
		if (Main != mainID) {
			rankUpBtn.onClick.Clear ();
			rankUpBtn.onClick.Add (new EventDelegate (onRankUp));

			levelUpBtn.onClick.Clear ();
			levelUpBtn.onClick.Add (new EventDelegate (onLevelUp));

			selectBtn.onClick.Clear ();
			selectBtn.onClick.Add (new EventDelegate (onSelect));

			nofetterBtn.onClick.Clear ();
			nofetterBtn.onClick.Add (new EventDelegate (OnNoFetterBtn));
			mFetterName = fetterName;
			first = false;
		}

		mainID = Main;
		mMaxLevel = maxlevel;
		mMaxRank = maxrank;
		// This must come before the labels below, since they read mfetter.Rank and mfetter.Level.
		setFetter (mainID ,id);
		// A rank-0 fetter gets no color prefix; any other rank is prefixed with its item-rank
		// color.
		mfetterName.text = (mfetter.Rank != 0 ? CommonData.Instance.GetColorString(CommonData.Instance.GetItemRankColorString(mfetter.Rank)) : string.Empty)  + mFetterName;
		mheroIcon.mainTexture = Resources.Load("Texture/Icon/" + CommonData.Instance.mHeroTable.GetValue<string>(id , "HeroDataCardIconName") , typeof(Texture)) as Texture;

		mheroName.text = Localization.Get(CommonData.Instance.mHeroTable.GetValue<string>(id, "HeroNameID"));

		h = Singleton<MainPlayer>.Instance.GetHeroByID (id);

		mfetterName.transform.parent.gameObject.SetActiveSafe (true);
		levelHint.SetActiveType (false);
		rankHint.SetActiveType (false);

		// Owned with rank 0 means locked: the overlay and unlock hint show. Owned and unlocked
		// shows the rank and level hints from fetterManager. Not owned falls to the last branch.
		if (h != null && mfetter.Rank == 0) {
			mheroFrame.spriteName = Hero.GetHeroStarTextureName(h.m_iStar);
			// The hero's rank is shown minus one, so m_iRank 3 displays "+2".
			mheroRank.text = string.Format ("+{0}" , h.m_iRank - 1);
			mDisableGo.SetActiveSafe (true);
			mDiablelb.text =  Singleton<CUIManager>.Instance.redlb + Localization.Get ("UI80134");
			unlockHint.SetActiveType(true);
		}
		else if(h != null) {
			mheroFrame.spriteName = Hero.GetHeroStarTextureName(h.m_iStar);
			mheroRank.text = string.Format ("+{0}" , h.m_iRank - 1);
			mDisableGo.SetActiveSafe (false);

			rankHint.SetActiveType (Singleton<MainPlayer>.Instance.fetterManager.CanRankUp(mainID ,id, mfetter.Rank , h.m_iStar));
			levelHint.SetActiveType(Singleton<MainPlayer>.Instance.fetterManager.CanLevelUp(mainID ,id , mfetter.Level , h.m_iRank));
		}
		else {
			mheroFrame.spriteName = "iconframe_1_1";
			mheroRank.text = "+0";
			mDisableGo.SetActiveSafe (true);
			mDiablelb.text = "[999999]" + Localization.Get ("UI80133");
			// Hides the whole fetter-name group, not only its label.
			mfetterName.transform.parent.gameObject.SetActiveSafe (false);
			unlockHint.SetActiveType(false);
		}

		mfetterRank.text = string.Format("LV{0}" , mfetter.Rank);

		string FetterType = CommonData.Instance.mFetterEffect.GetValue<string>(mainID ,id , mfetter.Level ,"FetterType");
		mfetterAttrName.text = CommonData.Instance.ChangeAttributetoShortText(FetterType);

		// The column is chosen by rank, so rank 2 reads "FetterColor2", with a default of 0. The
		// value is divided by 100, so 250 shows "2.5%".
		mfetterLvAttr.text = CommonData.Instance.mFetterEffect.GetValue<float>(mainID, id, mfetter.Level , string.Format(msfetterRank , mfetter.Rank) , 0) / 100f + "%";
		
		setSelect ();
	}


	public void setFetter(int Main , int id) {
		// This default Fetter stands in when no record exists for Main. ForEach keeps overwriting
		// it, so if several records match id, the last one wins.
		mfetter = new Fetter(id);
		if (Singleton<MainPlayer>.Instance.fetterManager.FetterRecord.ContainsKey (Main)) {
						Singleton<MainPlayer>.Instance.fetterManager.FetterRecord [Main].ForEach (x => {
								if (x.HeroID == id) {	
										mfetter = x;
								}
						});
				}
	}

	private void setSelect () {
		mSelectGo.SetActiveSafe (mfetter.Equip);
	}


	private void onRankUp() {
		// Equality only, so a rank above mMaxRank would pass this check.
		if (mfetter.Rank == mMaxRank) {
			Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI80136"));
			return;
		}
		// sat is the star count the hero needs for the next rank. When h is null, the check is
		// skipped.
		int sat = Singleton<MainPlayer>.Instance.fetterManager.getRankCondition (mainID , mfetter.HeroID , mfetter.Rank);
		if (h != null && h.m_iStar < sat) {
			string MSG = Localization.Get("UI80139");
			string satcolor = CommonData.Instance.GetColorString(CommonData.Instance.GetHeroStarColorString(sat));
			// For example, sat 7 gives lvnum 2. The message joins the star's color code, its
			// localized color name and this remainder.
			int lvnum = sat % 5;
			Singleton<CUIManager>.Instance.ShowAlertMessage(string.Format(MSG , satcolor + getColorStriing(sat) + lvnum));
			return;
		}
		GameObject go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Hero/UIFetterRankUp" , ShowWindowParam.eMask);
		if (go != null) {
			UIFetterRankUp p = go.GetComponent<UIFetterRankUp>();
			p.fetterRefresh = OnRefresh;
			p.Init(mainID , mfetter.HeroID , mFetterName, mMaxRank);
		}

	}

	private void onLevelUp() {
		if (mfetter.Level == mMaxLevel) {
			Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI80136"));
			return;
		}
		int sat = Singleton<MainPlayer>.Instance.fetterManager.getLevelCondition (mainID, mfetter.HeroID , mfetter.Level);
		// sat is the required hero rank. It is shown as sat - 1 to match the "+N" display.
		if (h != null && h.m_iRank < sat) {
			string MSG = Localization.Get("UI80138");
			Singleton<CUIManager>.Instance.ShowAlertMessage(string.Format(MSG , sat - 1));
			return;
	}

		int cost = Singleton<MainPlayer>.Instance.fetterManager.getLevelCost (mainID, mfetter.HeroID , mfetter.Level);
		// Both the name and the soul item come from the main hero's row, not from the fetter
		// hero's.
		string heroname = Localization.Get(CommonData.Instance.mHeroTable.GetValue<string>(mainID, "HeroNameID"));
		string textmsg = string.Format(Localization.Get("UI80137") , cost , heroname);
		Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty, textmsg , new EventDelegate(()=>{
			// Item count is checked only when the dialog is confirmed, so the cost shown earlier
			// may exceed what the player holds.
			if (Singleton<MainPlayer>.Instance.GetItemAmountByID(CommonData.Instance.mHeroTable.GetValue<int>(mainID, "HeroDataSoulItemID")) < cost) {
				Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI1016"));
				return;
			}
			Singleton<MainPlayer>.Instance.fetterManager.LevelUP(mainID , mfetter.HeroID , cost , () => {
				OnRefresh();
			});
		}) , null , null);
	}

	/// <summary>
	/// Toggles equip. Equipping also needs checkCanEquip(mainID) to pass, while unequipping has no
	/// such check.
	/// </summary>
	private void onSelect() {
		if (mfetter.Equip) {
			Singleton<MainPlayer>.Instance.fetterManager.UnEquip(mainID , mfetter.HeroID , () => {
				OnRefresh();
			});
		}
		else {
			if (Singleton<MainPlayer>.Instance.fetterManager.checkCanEquip(mainID)) {
				Singleton<MainPlayer>.Instance.fetterManager.Equip(mainID , mfetter.HeroID , () => {
					OnRefresh();
				});
			}
			else {
				Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI80140"));
				return;
			}
		}
	}

	private void OnNoFetterBtn() {
		// An unowned hero opens an intro built from a placeholder Hero(id, 1, 1, 1). An owned hero
		// at rank 0 is unlocked through RankUP with an empty item list. An owned hero at any
		// higher rank does nothing.
		if (Singleton<MainPlayer>.Instance.GetHeroByID(mfetter.HeroID) == null) {
			GameObject UIHeroIntro = Singleton<CUIManager>.Instance.ShowWindow( "UILocal/Prefabs/UIHeroIntro", ShowWindowParam.eAll );
			if( UIHeroIntro != null )
			{
				global::UIHeroIntro script = UIHeroIntro.GetComponent<global::UIHeroIntro>();
				script.Init(new Hero(mfetter.HeroID , 1 ,1 , 1));
			}
		}
		else {
			if (mfetter.Rank == 0) {
				Singleton<MainPlayer>.Instance.fetterManager.RankUP(mainID, mfetter.HeroID , new System.Collections.Generic.List<Item>(){} , () =>{
					OnRefresh();
				});
			}
		}
	}

	public void OnRefresh() {
		// mainID is unchanged, so this Init only refreshes the display and keeps the existing
		// listeners.
		Init(mainID , mfetter.HeroID , mFetterName, mMaxLevel, mMaxRank);
		if (RefreshUIHeroData != null) {
			RefreshUIHeroData ();
		}
	}

	private string getColorStriing (int star) {
		string colorkey = string.Empty;
		colorkey = CommonData.Instance.GetHeroStarColorString (star);
		// Maps the star color key to localized text. A key not listed here is returned unchanged.
		switch (colorkey) {
		case "white":
			colorkey = Localization.Get ("UI4001");
			break;
		case "green":
			colorkey = Localization.Get ("UI4002");
			break;
		case "blue":
			colorkey = Localization.Get ("UI4004");
			break;
		case "purple":
			colorkey = Localization.Get ("UI4007");
			break;
		case "gold" :
			colorkey = Localization.Get ("UI4012");
			break;
		}
		return colorkey;
	}
}
