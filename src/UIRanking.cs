/*
 * Drives a two-level ranking menu and the ranking list beside it. Initialize stacks the panel
 * depths and wires eight category buttons and ten sub-entry buttons to MakeLeftBroad.
 * MakeLeftBroad lays out the menu from MainPlayer.Instance.Rankcontent, where category n uses key
 * n and its sub-entries use keys n*10 to n*10+9. The chosen sub-entry's function name goes to
 * MakeRightBroad, which fills a wrapped scroll view from the list cached in
 * MainPlayer.Instance.RankList, or requests it when absent. "herotop1" goes instead to the
 * per-hero view. _RankList, nowfunctionname and inClickBtnNum hold the current selection used by
 * the row binders and click handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIRanking : CUIWindow
{
	public GameObject self;

	public UILabel Title;

	//一般紀錄的區塊
	public GameObject UI1;
	public UIScrollBar Bar1;
	public GameObject Selfblock;
	public UIPanel MyScorepanel;
	public UIPanel scrollviewpanel;
	public UIWrapContent WrapContent;
	public UIScrollView scrollview;
	public List<UIBlock_Ranking> Blocks;
	public SpringPanel _sp1;
	public UILabel Hint;

	//英雄紀錄的區塊
	public GameObject UI2;
	public UIScrollBar Bar2;
	public UIPanel MyScorepanel2;
	public UIPanel scrollviewpanel2;
	public UIWrapContent WrapContent2;
	public UIScrollView scrollview2;
	public List<UIBlock_BestHero> Blocks2;
	public SpringPanel _sp2;

	//自己的紀錄
	public UILabel MyRank1;
	public UILabel MyRank2;
	public UISprite S_SRank1;
	public UISprite S_SRank2;
	public UISprite S_SRank3;
	public UILabel MyName;
	public UILabel MyLevel;
	public UILabel MyCompare;
	public UIBlock_Ranking selfblock;

	//按鈕
	public UIPanel Leftpanel;
	public List<Rank_Menu> OutButton;
	public List<Rank_Menu> InButton;
	public UIPanel SubMenu;
	/// <summary>
	/// Vertical steps between stacked menu buttons, set in Initialize to 76 units for a category
	/// and 65 for a sub-entry. MakeLeftBroad adds them to a running offset as it stacks visible
	/// buttons downward.
	/// </summary>
	Vector3 OutButtonShift;
	Vector3 InButtonShift;
	public SpringPanel _sp;
	/// <summary>
	/// Key of the selected sub-entry, (category index + 1) * 10 + sub index. It is passed to every
	/// row's SetPlayer and to the detail window, whose SetRank and SetScore use it as a key into
	/// mRankTitleTable.
	/// </summary>
	int inClickBtnNum;
	/// <summary>
	/// Index of the open category. It starts at -1 so the first MakeLeftBroad call never counts as
	/// a repeat click.
	/// </summary>
	int OutClickBtnNum = -1;

	Dictionary<int, RankBlock> _RankList = new Dictionary<int, RankBlock>();
	/// <summary>
	/// Set when a repeat click on the open category has collapsed its sub-entries, so the next
	/// repeat click expands them again.
	/// </summary>
	bool again = false;


	string nowfunctionname = string.Empty;
	/// <summary>
	/// Hero ids read once in Initialize; row i of the hero view shows _fullheroList[i].
	/// </summary>
	List<int> _fullheroList = new List<int>();
	public void SetSelf(int iRank, string sName, int iLevel, int iScore)
	{
		MyName.text = sName;
		MyLevel.text = iLevel.ToString();
		SetScore(iRank, iScore);
	}

	/// <summary>
	/// Ranks 1 to 3 show a medal sprite. Any other rank, including 0, is written as text into both
	/// rank labels.
	/// </summary>
	void SetScore(int iRank, int Score)
	{
		S_SRank1.gameObject.SetActiveSafe(false);
		switch (iRank)
		{
		case 1:
			S_SRank1.gameObject.SetActiveSafe(true);
			break;
		case 2:
			S_SRank2.gameObject.SetActiveSafe(true);
			break;
		case 3:
			S_SRank3.gameObject.SetActiveSafe(true);
			break;
		default:
			MyRank1.gameObject.SetActiveSafe(true);
			MyRank2.gameObject.SetActiveSafe(true);
			MyRank1.text = iRank.ToString();
			MyRank2.text = iRank.ToString();
			break;
		}
	}

	public override void Initialize()
	{
		// Each panel sits one above the previous, so the list, the own-score strip, the menu and
		// the sub-menu draw in that order. The hero list sits five above the sub-menu.
		scrollviewpanel.depth = GetComponent<UIPanel>().depth + 5;
		MyScorepanel.depth = scrollviewpanel.depth + 1;
		Leftpanel.depth = MyScorepanel.depth + 1;
		SubMenu.depth = Leftpanel.depth + 1;
		scrollviewpanel2.depth = SubMenu.depth + 5;

		OutButtonShift = new Vector3(0, -76);
		InButtonShift = new Vector3(0, -65);

		_fullheroList = Main.Instance.GetActiveHeroList();

		// Builds the menu before any handler exists. With OutClickBtnNum still -1, this opens
		// category 0, if present, with its first sub-entry. It returns at once if Rankcontent is
		// empty.
		MakeLeftBroad();
		// Assumes at least eight category buttons and ten sub-entry buttons. Clearing onClick
		// first leaves each button with only the handler added below.
		for(int i=0;i<8;i++)
		{
			OutButton[i].InitButton(i);
			OutButton[i].Btn.onClick.Clear();
		}
		// Each category handler redraws the menu, then requests ranking n, where n is the button's
		// list index plus one, matching its Rankcontent key.
		OutButton[0].Btn.onClick.Add(new EventDelegate(()=>
		{
			MakeLeftBroad(OutButton[0].ButtonNum);
			MainPlayer.Instance.GetRanking(1, isCareCache:true, showBlockScreen:true);
		}));
		OutButton[1].Btn.onClick.Add(new EventDelegate(()=>
		{
			MakeLeftBroad(OutButton[1].ButtonNum);
			MainPlayer.Instance.GetRanking(2, isCareCache:true, showBlockScreen:true);
		}));
		OutButton[2].Btn.onClick.Add(new EventDelegate(()=>
		{
			MakeLeftBroad(OutButton[2].ButtonNum);
			MainPlayer.Instance.GetRanking(3, isCareCache:true, showBlockScreen:true);
		}));
		OutButton[3].Btn.onClick.Add(new EventDelegate(()=>
		{
			MakeLeftBroad(OutButton[3].ButtonNum);
			MainPlayer.Instance.GetRanking(4, isCareCache:true, showBlockScreen:true);
		}));
		OutButton[4].Btn.onClick.Add(new EventDelegate(()=>
		{
			MakeLeftBroad(OutButton[4].ButtonNum);
			MainPlayer.Instance.GetRanking(5, isCareCache:true, showBlockScreen:true);
		}));
		OutButton[5].Btn.onClick.Add(new EventDelegate(()=>
		{
			MakeLeftBroad(OutButton[5].ButtonNum);
			MainPlayer.Instance.GetRanking(6, isCareCache:true, showBlockScreen:true);
		}));
		OutButton[6].Btn.onClick.Add(new EventDelegate(()=>
		{
			MakeLeftBroad(OutButton[6].ButtonNum);
			MainPlayer.Instance.GetRanking(7, isCareCache:true, showBlockScreen:true);
		}));
		OutButton[7].Btn.onClick.Add(new EventDelegate(()=>
		{
			MakeLeftBroad(OutButton[7].ButtonNum);
			MainPlayer.Instance.GetRanking(8, isCareCache: true, showBlockScreen: true);
		}));

		for(int i=0;i<10;i++)
		{
			InButton[i].InitButton(i);
			InButton[i].Btn.onClick.Clear();
		}
		// Sub-entry handlers keep the open category and select sub-entry j. Because an explicit
		// sub index is passed, the click is never treated as a collapse.
		InButton[0].Btn.onClick.Add(new EventDelegate(()=>
		{
			MakeLeftBroad(OutClickBtnNum , InButton[0].ButtonNum);
		}));
		InButton[1].Btn.onClick.Add(new EventDelegate(()=>
		{
			MakeLeftBroad(OutClickBtnNum , InButton[1].ButtonNum);
		}));
		InButton[2].Btn.onClick.Add(new EventDelegate(()=>
		{
			MakeLeftBroad(OutClickBtnNum , InButton[2].ButtonNum);
		}));
		InButton[3].Btn.onClick.Add(new EventDelegate(()=>
		{
			MakeLeftBroad(OutClickBtnNum , InButton[3].ButtonNum);
		}));
		InButton[4].Btn.onClick.Add(new EventDelegate(()=>
		{
			MakeLeftBroad(OutClickBtnNum , InButton[4].ButtonNum);
		}));
		InButton[5].Btn.onClick.Add(new EventDelegate(()=>
		{
			MakeLeftBroad(OutClickBtnNum , InButton[5].ButtonNum);
		}));
		InButton[6].Btn.onClick.Add(new EventDelegate(()=>
		{
			MakeLeftBroad(OutClickBtnNum , InButton[6].ButtonNum);
		}));
		InButton[7].Btn.onClick.Add(new EventDelegate(()=>
		{
			MakeLeftBroad(OutClickBtnNum , InButton[7].ButtonNum);
		}));
		InButton[8].Btn.onClick.Add(new EventDelegate(()=>
		{
			MakeLeftBroad(OutClickBtnNum , InButton[8].ButtonNum);
		}));
		InButton[9].Btn.onClick.Add(new EventDelegate(()=>
		{
			MakeLeftBroad(OutClickBtnNum , InButton[9].ButtonNum);
		}));
		// The rank title table is cleared whenever the window closes.
		onClose.Add(()=>{
			CommonData.Instance.mRankTitleTable.Clear();
		});
		Title.text = Localization.Get("UI230005");

	}
	/// <summary>
	/// Lays out the menu top to bottom from OutButton[0]'s position and opens the sub-entries under
	/// ClickBtnNum. A subclick of -1 marks a category click, and repeat clicks on the open category
	/// toggle its sub-entries closed and open. Returns without change when Rankcontent is empty, or
	/// when sub-entry subclick &gt; 0 has no cached list in RankList yet.
	/// </summary>
	void MakeLeftBroad(int ClickBtnNum = 0 , int subclick = -1)
	{
		if(MainPlayer.Instance.Rankcontent.Count == 0)
			return;
		bool issame = (ClickBtnNum == OutClickBtnNum && subclick == -1);
		if(subclick == -1)
			subclick = 0;
		if(subclick > 0 && MainPlayer.Instance.RankList.ContainsKey(InButton[subclick].mFunctionName) == false)
			return;
		if(!issame)
		{
			again = false;
		}
		OutClickBtnNum = ClickBtnNum;
		// Example: category 2 with sub-entry 3 gives (2 + 1) * 10 + 3 = 33, the same key the loop
		// below reads from Rankcontent and mRankTitleTable.
		inClickBtnNum = ((ClickBtnNum + 1 ) * 10 + subclick);
		Vector3 basevec =  OutButton[0].transform.localPosition;
		Vector3 shiftsum = new Vector3(0 , 0);
		Dictionary<string,string> optContent = new Dictionary<string, string>();
		for(int i=0;i<8;i++)
		{
			// Categories absent from Rankcontent are hidden and take no space, since shiftsum does
			// not grow for them.
			if(MainPlayer.Instance.Rankcontent.TryGetValue(i+1 , out optContent))
			{
				OutButton[i].gameObject.SetActiveSafe(true);
				OutButton[i].SetName(Localization.Get("UI" + optContent["Name"].ToString()));
				OutButton[i].transform.localPosition = basevec + shiftsum;
				OutButton[i].IsClick(false);
				if(i == ClickBtnNum)
				{
					//到的是被點選的這行按鈕
					if(issame == true && again == false)
					{
						//是否上次點過一樣的按鈕
						//這次請求一樣的排名
						//次下一個的按鈕打開
						again = true;
						// Collapse: the offset already includes this category's step, so continue
						// skips the shared step below. Every sub-entry is hidden and parked at
						// that offset.
						shiftsum += OutButtonShift;
						for(int j=0;j<10;j++)
						{
							InButton[j].gameObject.SetActiveSafe(false);
							InButton[j].IsClick(false);
							InButton[j].transform.localPosition = basevec + shiftsum;
						}
						continue;
					}
					else
					{
						// Expand: each present sub-entry takes its label from mRankTitleTable and
						// its function name from the Data field, and adds one InButtonShift.
						// Missing sub-entries are hidden and take no space.
						if(i < OutButton.Count)OutButton[i].IsClick(true);
						int mCount = 0;
						again = false;
						for (int j = 0; j < 10; j++)
						{
							mCount = ((i + 1) * 10 + j);
							if (MainPlayer.Instance.Rankcontent.TryGetValue(mCount, out optContent))
							{
								InButton[j].gameObject.SetActiveSafe(true);
								InButton[j].SetName(Localization.Get(CommonData.Instance.mRankTitleTable.GetValue<string>(mCount, "Menu")));
								InButton[j].mFunctionName = optContent["Data"];
								InButton[j].IsClick(false);
								shiftsum += InButtonShift;
								InButton[j].transform.localPosition = basevec + shiftsum;
							}
							else
							{
								InButton[j].gameObject.SetActiveSafe(false);
								InButton[j].IsClick(false);
								InButton[j].transform.localPosition = basevec + shiftsum;
							}
						}
						// Sub-entry 0 is not checked against RankList; MakeRightBroad requests the
						// list itself when it is missing.
						InButton[subclick].IsClick(true);
						MakeRightBroad(InButton[subclick].mFunctionName);
					}
				}
				shiftsum += OutButtonShift;
			}
			else
			{
				OutButton[i].gameObject.SetActiveSafe(false);
				OutButton[i].transform.localPosition = basevec + shiftsum;
				OutButton[i].IsClick(false);
			}
		}
		// When subclick is 0, the menu scrolls so the open category reaches the top. Example: with
		// two visible categories above it, the target is (0,-76) * 2 negated, which is (0,152).
		if(subclick == 0)
		{
			_sp.target = (OutButtonShift*outnumber(OutClickBtnNum))*-1;
			_sp.enabled = true;
		}
	}
	/// <summary>
	/// Counts visible categories before the given index, which equals the number of button steps
	/// above that category.
	/// </summary>
	public int outnumber(int _OutClickBtnNum)
	{
		int _num = 0;
		for(int i=0;i< _OutClickBtnNum;i++)
		{
			if(OutButton[i].gameObject.activeSelf == true)
			{
				_num ++;
			}
		}
		return _num;
	}
	/// <summary>
	/// Shows the list for one function name. UI1 and UI2 alternate, and the hidden one is also
	/// moved to x = 1000. When RankList has no entry yet, ranking OutClickBtnNum + 1 is requested
	/// and nothing is drawn.
	/// </summary>
	void MakeRightBroad(string functionname = "pvpnow")
	{
		nowfunctionname = functionname;

		if(functionname == "herotop1")
		{
			UI1.gameObject.SetActiveSafe(false);
			UI1.transform.localPosition = new Vector3(1000,0);
			UI2.gameObject.SetActiveSafe(true);
			UI2.transform.localPosition = new Vector3(0,0);
			MakeRightBroad2(functionname);
			return;
		}
		else
		{
			UI1.gameObject.SetActiveSafe(true);
			UI1.transform.localPosition = new Vector3(0,0);
			UI2.gameObject.SetActiveSafe(false);
			UI2.transform.localPosition = new Vector3(1000,0);
		}
		Dictionary<int, RankBlock> cachedList;
		if(MainPlayer.Instance.RankList.TryGetValue(functionname , out cachedList) == false)
		{
			MainPlayer.Instance.GetRanking(OutClickBtnNum + 1, isCareCache:true, showBlockScreen:true);
			return;
		}
		_RankList = cachedList;

		// These six names get no hint text. The same names without "aramday" also show the guild
		// icon and pass true to the blocks.
		if(nowfunctionname.Equals ("aramday") == true
			|| nowfunctionname.Equals ("aramguildday") == true
			|| nowfunctionname.Equals ("guildactive") == true
			|| nowfunctionname.Equals ("guildstar") == true
			|| nowfunctionname.Equals ("endlessinstance") == true
			|| nowfunctionname.Equals ("guildworldboss") == true)
		{
			Hint.text = string.Empty;
		}
		else
		{
			Hint.text = Localization.Get("UI140007");
		}
		int useblock = 0;
		// Entry 0 marked m_isSelf is the player's own row; it fills selfblock and useblock = 1
		// skips it in the list. A "none" row with rank 0 is replaced by a placeholder with the
		// localized UI141002 name and the player's hero icon.
		if(_RankList[0].m_isSelf)//第一筆為自己
		{
			RankBlock _RoleRankBlock = (RankBlock)_RankList[0];
			if(_RoleRankBlock.m_sPlayerName == "none" && _RoleRankBlock.m_iRank == 0)
			{
				_RoleRankBlock = new RankBlock(0,Localization.Get("UI141002"),0,0 , MainPlayer.Instance.IconHero , false ,false);
			}
			if(nowfunctionname.Equals ("aramguildday") == true
				|| nowfunctionname.Equals ("guildactive") == true
				|| nowfunctionname.Equals ("guildstar") == true
				|| nowfunctionname.Equals ("endlessinstance") == true
				|| nowfunctionname.Equals ("guildworldboss") == true)
			{
				_RoleRankBlock.m_IconName = MainPlayer.Instance.GuildInformation.GuildInfor.guildicon;
				selfblock.SetSelf(_RoleRankBlock , 0 , true);
			}
			else
			{
				selfblock.SetSelf(_RoleRankBlock , 0 , false);
			}
			useblock = 1;
		}
		else
		{
			// Without an own row, selfblock shows a placeholder with the player's level, and the
			// list starts at entry 0.
			RankBlock _RoleRankBlock = new RankBlock(0,Localization.Get("UI141002"),MainPlayer.Instance.Level,0 , MainPlayer.Instance.IconHero , false ,false);
			if(nowfunctionname.Equals ("aramguildday") == true
				|| nowfunctionname.Equals ("guildactive") == true
				|| nowfunctionname.Equals ("guildstar") == true
				|| nowfunctionname.Equals ("endlessinstance") == true
				|| nowfunctionname.Equals ("guildworldboss") == true)
			{
				_RoleRankBlock.m_IconName = MainPlayer.Instance.GuildInformation.GuildInfor.guildicon;
				selfblock.SetSelf(_RoleRankBlock , 0 , true);
			}
			else
			{
				selfblock.SetSelf(_RoleRankBlock , 0 , false);
			}
		}

		// The wrap range runs from minIndex up to 0, one index per listed row. Example: 21 entries
		// with an own row give 20 rows, so minIndex = -(20 - 1) = -19. A single row would give 0,
		// which is widened to -1.
		double _useblock = _RankList.Count - useblock;
		double _10TB = _useblock / 1.0;

		//初始化wrapcontent
		WrapContent.Reset();
		WrapContent.minIndex = (Convert.ToInt32(-1.0 * (Math.Ceiling((double)_10TB) - 1)));
		if(WrapContent.minIndex == 0)
		{
			WrapContent.minIndex = -1;
		}
		WrapContent.maxIndex = 0;
		int loadindex = useblock;
		// Pre-fills the pooled blocks in order, starting at the first listed row. Blocks past the
		// end, or on a "none" row with rank 0, get an empty placeholder.
		foreach(var child in Blocks)
		{
			if(_RankList.Count > loadindex)
			{
				if(_RankList[loadindex].m_sPlayerName == "none" && _RankList[loadindex].m_iRank == 0)
				{
					RankBlock _rankblock = new RankBlock(0,Localization.Get("UI141002"),0,0 , string.Empty , false ,false);
					if(nowfunctionname.Equals ("aramguildday") == true
						|| nowfunctionname.Equals ("guildactive") == true
						|| nowfunctionname.Equals ("guildstar") == true
						|| nowfunctionname.Equals ("endlessinstance") == true
						|| nowfunctionname.Equals ("guildworldboss") == true)
					{
						child.SetPlayer(_rankblock , inClickBtnNum , true);
					}
					else
					{
						child.SetPlayer(_rankblock , inClickBtnNum , false);
					}
				}
				else
				{
					if(nowfunctionname.Equals ("aramguildday") == true
						|| nowfunctionname.Equals ("guildactive") == true
						|| nowfunctionname.Equals ("guildstar") == true
						|| nowfunctionname.Equals ("endlessinstance") == true
						|| nowfunctionname.Equals ("guildworldboss") == true)
					{
						child.SetPlayer(_RankList[loadindex] , inClickBtnNum , true);
					}
					else
					{
						child.SetPlayer(_RankList[loadindex] , inClickBtnNum , false);
					}
				}
			}
			else
			{
				RankBlock _rankblock = new RankBlock(0,Localization.Get("UI141002"),0,0 , string.Empty , false ,false);
				if(nowfunctionname.Equals ("aramguildday") == true
					|| nowfunctionname.Equals ("guildactive") == true
					|| nowfunctionname.Equals ("guildstar") == true
					|| nowfunctionname.Equals ("endlessinstance") == true
					|| nowfunctionname.Equals ("guildworldboss") == true)
				{
					child.SetPlayer(_rankblock , inClickBtnNum , true);
				}
				else
				{
					child.SetPlayer(_rankblock , inClickBtnNum , false);
				}
			}
			loadindex++;
		}
		// Wrap indexes are zero or negative, so Mathf.Abs gives the row number. Rows with rank 0
		// or past the end are not rebound and keep what the block last showed.
		WrapContent.onInitializeItem = delegate(GameObject go, int Wrap, int index)
		{
			UIBlock_Ranking child = go.GetComponent<UIBlock_Ranking>();
			UIButton btn = go.GetComponent<UIButton>();
			int ii = Mathf.Abs(index);
			if(ii < (_RankList.Count - useblock) && _RankList[ii + useblock].m_iRank != 0)
			{
				MakeButton(child , btn , ii + useblock);
			}
		};
		// Reset is called again after the delegate is set. The spring panel then moves the list
		// back to its origin.
		WrapContent.Reset();
		_sp1.target = new Vector3(0,0);
		_sp1.enabled = true;
	}
	/// <summary>
	/// Hero view: one row per id in _fullheroList, each matched by MakeButton2 against the cached
	/// "herotop1" list. Returns without drawing when that list is not cached. Icon depths rise by
	/// one per block so later icons draw above earlier ones.
	/// </summary>
	void MakeRightBroad2(string functionname = "herotop1")
	{
		Dictionary<int, RankBlock> cachedList;
		if(MainPlayer.Instance.RankList.TryGetValue(functionname , out cachedList) == false)
			return;
		_RankList = cachedList;
		int loadindex = 0;
		foreach(var child in Blocks2)
		{
			child.O_Icon.depth = scrollviewpanel2.depth + 1 + loadindex;
			UIButton btn = child.gameObject.GetComponent<UIButton>();
			MakeButton2(child , btn , loadindex);
			loadindex++;
		}
		double _fullherolist = _fullheroList.Count;
		
		// Example: 30 heroes give minIndex = -(30 - 1) = -29. Rows past the hero count are hidden
		// in onInitializeItem.
		double _5TB = _fullherolist - 1;
		WrapContent2.minIndex = (Convert.ToInt32(-1.0 * Math.Ceiling((double)_5TB)));
		WrapContent2.maxIndex = 0;
		WrapContent2.onInitializeItem = delegate(GameObject go, int Wrap, int index)
		{
			UIBlock_BestHero child = go.GetComponent<UIBlock_BestHero>();
			UIButton btn = go.GetComponent<UIButton>();
			int ii = Mathf.Abs(index);
			if(ii < _fullheroList.Count)
			{
				MakeButton2(child , btn , ii);
			}
			else
			{
				child.gameObject.SetActiveSafe(false);
			}
		};
		WrapContent.Reset();
		_sp2.target = new Vector3(0,0);
		_sp2.enabled = true;
	}
	/// <summary>
	/// Binds one ranking row and its click. For the six names checked below, the button keeps no
	/// handler. For other names, a click opens UIRankingOnDetail with the row, inClickBtnNum and up
	/// to the row's first three heroes.
	/// </summary>
	public void MakeButton(UIBlock_Ranking _block , UIButton _btn , int _index)
	{
		if(nowfunctionname.Equals ("aramguildday") == true
			|| nowfunctionname.Equals ("guildactive") == true
			|| nowfunctionname.Equals ("guildstar") == true
			|| nowfunctionname.Equals ("herotop1") == true
			|| nowfunctionname.Equals ("endlessinstance") == true
			|| nowfunctionname.Equals ("guildworldboss") == true)
		{
			_block.SetPlayer(_RankList[_index] , inClickBtnNum , true);
		}
		else
		{
			_block.SetPlayer(_RankList[_index] , inClickBtnNum , false);	
		}
		_btn.onClick.Clear();
		if(nowfunctionname.Equals ("aramday") == true
			|| nowfunctionname.Equals ("aramguildday") == true
			|| nowfunctionname.Equals ("guildactive") == true
			|| nowfunctionname.Equals ("guildstar") == true
			|| nowfunctionname.Equals ("endlessinstance") == true
			|| nowfunctionname.Equals ("guildworldboss") == true)
		{
			return;
		}
		else
		{
			_btn.onClick.Add(new EventDelegate(()=>{
				// _RankList is read at click time and may by then hold another ranking, so the
				// index is checked against its current size.
				if(_RankList.Count <= _index)
					return;
				UIRankingOnDetail Window = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Ranking/UIRankingOnDetail", true,false,false,false).GetComponent<UIRankingOnDetail>();
				Window.SetPlayer(_RankList[_index],inClickBtnNum);
				if(_RankList[_index].m_HeroData.Count > 0)
				{
					Hero _hero1 = _RankList[_index].m_HeroData[0];
					Hero _hero2 = null;
					Hero _hero3 = null;
					if(_RankList[_index].m_HeroData.Count > 1)
					{
						_hero2 = _RankList[_index].m_HeroData[1];
						if(_RankList[_index].m_HeroData.Count > 2)
						{
							_hero3 = _RankList[_index].m_HeroData[2];
						}
					}
					Window.SetHero(_hero1 , _hero2 , _hero3);
				}
						
			}
			));
		}
	}
	
	/// <summary>
	/// Picks the entry whose m_iRank equals the hero id at _index. If several match, the last in
	/// enumeration order wins; if none match, the block gets an empty entry.
	/// </summary>
	public void MakeButton2(UIBlock_BestHero _block , UIButton _btn , int _index)
	{
		RankBlock _RoleRankBlock = new RankBlock(0,string.Empty,0,0,string.Empty , false ,false);
		foreach(KeyValuePair<int , RankBlock> kvp in _RankList)
		{
			if(kvp.Value.m_iRank == _fullheroList[_index])
			{
				_RoleRankBlock = kvp.Value;
			}
		}
		_block.SetPlayer(_fullheroList[_index] ,_RoleRankBlock);
	}
	public override string GetPath()
	{
		return "UILocal/Prefabs/Ranking/UIRanking";
	}
	/// <summary>
	/// Closes the window and reports the undo as handled.
	/// </summary>
	public override bool OnUndo()
	{
		OnClose();
		return true;
	}
}
