/*
 * Drives the world dig window, which has three mine slots; slot i shows world mine i+1 from the
 * mine manager. Initialize clears the update flag and calls Init. Init resets shared visibility,
 * then SetMine classifies each mine as robbed, empty, own and finished, own and digging, or
 * someone else's. SetMine stores that result in stateMine and lets State draw the slot. Button
 * handlers are wired once and read stateMine when clicked, and each server call they make passes
 * Initialize as its callback to rebuild the view. Update then refreshes the countdown labels of
 * the player's own digging slots.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// 類別 : UIRunesWorldWar
/// 說明 : 符文世界戰，挖寶藏的介面
/// 開啟者 : Level Press End
/// </summary>
public class UIRunesWorldWar : CUIWindow
{
	//宣告--------------------------
	
    public UIButton refreshBtn;
    
	/// <summary>
	/// Numbering starts at 1, so an entry of stateMine that was never set (0) matches none of these
	/// states.
	/// </summary>
	public enum MineState 
	{
		eOther = 1,
		eEnd,		
		eEmpty,
		eMy,		
		eRobed
	}
    
	/// <summary>
	/// These per-slot arrays are indexed 0–2 by the loops below, so each must hold at least three
	/// entries.
	/// </summary>
	public GameObject[] worldMineObject;	//三個挖礦的GameObject


    public UIButton[] mineButton;
    public UILabel[] mineButtonLabel;
    public UISprite[] mineButtonSprite;
    public UITexture[] mineStoneTexture;

    public GameObject[] teamGrid;
    
    public UILabel[] timeLabel;
    
	public UILabel[] enemyName;     //三個挖礦中玩家的名字

	public GameObject[] playerTeam;	//三個Player

    public UITexture[] enemyIcon;	//三個挖礦中玩家的IconSprite
	public UILabel[] enemyLVLabel;		//三個挖礦中玩家的等級

    public UILabel[] mineNum;      //Reward上面的礦號碼

    public UILabel[] state2TopLabel;      //State2右下的礦號碼
    public GameObject[] state2RobLabel;      //被掠奪的label

    public UILabel[] guildNameLabel;      //礦的公會
    
	//Top Buttons TopScrollView
	public UIButton topBtn1;		//獎勵
	public UIButton topBtn2;		//紀錄
    public UIButton topBtn3;        //說明
    
    private int HeroLevelPower = 0;

    /// <summary>
    /// Turned on by State once a slot has been drawn and turned off by Initialize. Update ticks
    /// countdowns only while it is set.
    /// </summary>
    private bool isStartUpdate = false;

    /// <summary>
    /// Refresh cooldown flag. A refresh click sets it, and timestop clears it after MineRefreshTime
    /// seconds; clicks while it is set show an alert instead.
    /// </summary>
    private bool tooFast = false;

    /// <summary>
    /// Ensures the top-button handlers are wired only once, even though State runs for every slot
    /// on every rebuild.
    /// </summary>
    private bool isInitTopButton = false;

    /// <summary>
    /// Marks slots drawn in the eMy state; CaculateTime updates the countdown label only for these.
    /// </summary>
    private bool[] isMineDigging = new bool[3];
    /// <summary>
    /// Per-slot flag so each mineButton handler is wired only once.
    /// </summary>
    private bool[] isInitButton = new bool[3];

    /// <summary>
    /// Last state computed by SetMine for each slot. SetButtonEvent reads it on click, and TopBtn1
    /// hands it to the reward window.
    /// </summary>
    public MineState[] stateMine = new MineState[3];

	//宣告--------------------------

    IEnumerator timestop()
    {
        // The setting must parse as a float; it is the cooldown length in seconds.
        float MineRefreshTime = float.Parse(CommonData.Instance.GetSetting("MineRefreshTime"));

        // Requests fresh world mine data, and the callback rebuilds the window through Initialize.
        // The cooldown wait begins as soon as this call returns.
        Singleton<MainPlayer>.Instance.mineManager.RefreshMineWorld(new Action(()=>
        {
            Initialize();
        }),true);

        yield return new WaitForSeconds(MineRefreshTime);
        tooFast =false;
    }

    //初始化世界戰挖寶的介面
    public void Init()     
    {
        // ResetObject first restores the defaults that State later changes: buttons shown, teams
        // hidden and robbed labels hidden. This keeps a slot's look from the previous pass from
        // carrying over.
        ResetObject();
        SetMine();
        

        //Button
        if (Singleton<MainPlayer>.Instance.mineManager.IsAllWorldMineOwner())
        {
            refreshBtn.normalSprite = "ID_button_p03a";
            refreshBtn.collider.enabled = false;
        }
        else
        {
            refreshBtn.normalSprite = "ID_button_p01";
            refreshBtn.collider.enabled = true;
        }
    }

    private void ResetObject()
    {
        for(int i = 0; i < 3; ++i)
        {
            mineButton[i].gameObject.SetActiveSafe(true);
            playerTeam[i].SetActiveSafe(false);
            mineNum[i].transform.parent.gameObject.SetActiveSafe(true);
            state2TopLabel[i].gameObject.SetActiveSafe(true);
            state2RobLabel[i].gameObject.SetActiveSafe(false);
        }
    }

	private void SetMine()
	{
        for (int i = 0; i < 3; i++)
        {
            // All four state panels are hidden before State turns on the one that matches this
            // pass.
            worldMineObject[i].transform.FindChild("State1").gameObject.SetActiveSafe(false);
            worldMineObject[i].transform.FindChild("State2").gameObject.SetActiveSafe(false);
            worldMineObject[i].transform.FindChild("State3").gameObject.SetActiveSafe(false);
            worldMineObject[i].transform.FindChild("State4").gameObject.SetActiveSafe(false);
           
            // A slot whose mine entry is null keeps its panels hidden and its stateMine entry
            // unchanged.
            if (Singleton<MainPlayer>.Instance.mineManager.m_MineWorld[i + 1] != null)
            {
                var mineWorld = Singleton<MainPlayer>.Instance.mineManager.m_MineWorld[i + 1];
                mineNum[i].text = mineWorld.m_iID.ToString();

                MineState mState;
                
                // Checks run in priority order: robbed first, then empty, then owned by this
                // account, and otherwise another player's mine. For example, a mine that is not
                // robbed and has m_bUsing false is eEmpty whatever its owner fields hold.
                if(Singleton<MainPlayer>.Instance.mineManager.IsMineRob(i+1))
                {
                    mState = MineState.eRobed;
                    State(mState, mineWorld, i);
                    // A robbed slot also hides the object that holds its mine number.
                    mineNum[i].transform.parent.gameObject.SetActiveSafe(false);
					
                }
                else if (mineWorld.m_sOwnerName == "" || mineWorld.m_iOwnerID == 0 || mineWorld.m_bUsing == false) 
                {
                    mState = MineState.eEmpty;
                    State(mState, mineWorld, i);
                }
                else if (mineWorld.m_iOwnerID == Singleton<MainPlayer>.Instance.AccountID) 
                {

                    //自己有挖  時間到了
                    if (mineWorld.MineTimeCountDown() <= 0)
                    {
                        mState = MineState.eEnd;
                        State(mState, mineWorld, i);
                        this.worldMineObject[i].GetComponent<Animation>().animation.CrossFade("UIRunesWorldWar_01");
                    }
                    else
                    {
                        mState = MineState.eMy;
                        State(mState, mineWorld, i);
                        this.worldMineObject[i].GetComponent<Animation>().animation.CrossFade("UIRunesWorldWar_04");
                    }
                }
                else
                {
                    mState = MineState.eOther;
                    State(mState, mineWorld, i);
                    this.worldMineObject[i].GetComponent<Animation>().animation.CrossFade("UIRunesWorldWar_01");
                }

                // Stored after State has drawn the slot, so SetButtonEvent sees it at click time.
                stateMine[i] = mState;
            }
        }
	}

    /// <summary>
    /// The handler captures only the slot index and reads stateMine at click time, so it stays
    /// correct after later rebuilds without rewiring.
    /// </summary>
    private void InitButton( MineState stateNum, MineWorld _MineWorld, int i)
    {
        mineButton[i].onClick.Clear();
        mineButton[i].onClick.Add(new EventDelegate(delegate()
        {
            SetButtonEvent(i);
        }));
    }

    private void InitTopButton()
    {
        //IRefreshBtn
        refreshBtn.onClick.Clear();
        topBtn1.onClick.Clear();
        topBtn2.onClick.Clear();
        topBtn3.onClick.Clear();

        refreshBtn.onClick.Clear();
        refreshBtn.onClick.Add(new EventDelegate(delegate()
        {
            // The first click starts the cooldown coroutine. Until timestop clears the flag, later
            // clicks only show the alert.
            if (tooFast == false)
            {
                //如果刷太快
                tooFast = true;
                StartCoroutine(timestop());
            }
            else if (tooFast == true)
            {
                Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI320042"));
            }
        }));

        //topBtn1
        topBtn1.onClick.Clear();
        topBtn1.onClick.Add(new EventDelegate(delegate()
        {          
            TopBtn1();
        }));
        //topBtn2
        topBtn2.onClick.Clear();
        topBtn2.onClick.Add(new EventDelegate(delegate()
        {
            TopBtn2();
        }));
        //topBtn3
        topBtn3.onClick.Clear();
        topBtn3.onClick.Add(new EventDelegate(delegate()
        {
            TopBtn3();
        }));
    }

    /// <summary>
    /// Draws one slot for the given state and builds the stone texture number idxTex. The state
    /// sets a base (64 for other, 65 for end, robbed or own, 66 for empty), and the mine type adds
    /// an offset (Rune 0, Exp 3, Money 6). For example, another player's Money mine gives 64 + 6 =
    /// 70 and loads "UILocal/Texture/ID_UI_p_s070".
    /// </summary>
    private void State(MineState stateNum, MineWorld _MineWorld, int i)
    {
        int idxTex = 0;
        if (stateNum == MineState.eOther)
        {
            idxTex += 64;

            string path = "Texture/Icon/";
            string iconName = CommonData.Instance.mHeroTable.GetValue<string>(_MineWorld.m_iOwnerIconHero, "HeroDataCardIconName", null); 
            Texture enemyTexture = Resources.Load(path + iconName) as Texture;

            playerTeam[i].SetActiveSafe(true);
             
            mineButtonLabel[i].text = Localization.Get("UI320022");
            mineButton[i].normalSprite = "ID_button_p02";

            worldMineObject[i].transform.FindChild("State1").gameObject.SetActiveSafe(true);
            
            enemyName[i].text = _MineWorld.m_sOwnerName;
            guildNameLabel[i].text = _MineWorld.m_sGuildName;
            // An empty guild name is replaced by the localized UI20722 text.
            if (guildNameLabel[i].text == "")
                guildNameLabel[i].text = Localization.Get("UI20722");
            enemyIcon[i].mainTexture = enemyTexture;
            enemyLVLabel[i].text = _MineWorld.m_iOwnerLevel.ToString();
            
            // Three icons are found by name under the slot's team grid and hidden, and the loop
            // then shows one per hero. The mine must therefore hold at most three heroes.
            UIHeroIcon[] teamIcons = new UIHeroIcon[3];


            teamIcons[0] = teamGrid[i].transform.FindChild("HeroIcon0").GetComponent<UIHeroIcon>();
            teamIcons[1] = teamGrid[i].transform.FindChild("HeroIcon1").GetComponent<UIHeroIcon>();
            teamIcons[2] = teamGrid[i].transform.FindChild("HeroIcon2").GetComponent<UIHeroIcon>();
            
            teamIcons[0].gameObject.SetActiveSafe(false);
            teamIcons[1].gameObject.SetActiveSafe(false);
            teamIcons[2].gameObject.SetActiveSafe(false);
            
            for(int j = 0; j < _MineWorld.m_Heros.Count; ++j)
            {
                // demo is true for another player's heroes and false in the eMy branch for the
                // player's own.
                SetHeroEvent(j, teamIcons[j], _MineWorld.m_Heros[j],true);
            }
            
        }
        // eEnd and eRobed share panel State2 and the same button look. Robbed additionally swaps
        // the mine-number label for the robbed label.
        if ((stateNum == MineState.eEnd) || (stateNum == MineState.eRobed))
        {
            idxTex += 65;
			mineButtonLabel[i].text = Localization.Get("UI320003");
            mineButton[i].normalSprite = "ID_button_p01";

            worldMineObject[i].transform.FindChild("State2").gameObject.SetActiveSafe(true);

            if (stateNum == MineState.eEnd)
            {
                UILabel timeLabel = worldMineObject[i].transform.FindChild("State2").FindChild("Label").GetComponent<UILabel>();
            }
            else
            {
                state2TopLabel[i].gameObject.SetActiveSafe(false);
                state2RobLabel[i].gameObject.SetActiveSafe(true);
            }

            
        }
        if(stateNum == MineState.eEmpty)
        {
            idxTex += 66;
			mineButtonLabel[i].text = Localization.Get("UI320023");
            mineButton[i].normalSprite  = "ID_button_p03";

            worldMineObject[i].transform.FindChild("State3").gameObject.SetActiveSafe(true);
        }
        // For the player's own digging mine, the action button is hidden and the slot is flagged
        // for countdown updates in CaculateTime.
        if (stateNum == MineState.eMy)
        {
            idxTex += 65;

            mineButton[i].normalSprite = "ID_button_p03";
            playerTeam[i].SetActiveSafe(true);
            mineButton[i].gameObject.SetActiveSafe(false);
            isMineDigging[i] = true;

            worldMineObject[i].transform.FindChild("State4").gameObject.SetActiveSafe(true);

            UIHeroIcon[] teamIcons = new UIHeroIcon[3];

            teamIcons[0] = teamGrid[i].transform.FindChild("HeroIcon0").GetComponent<UIHeroIcon>();
            teamIcons[1] = teamGrid[i].transform.FindChild("HeroIcon1").GetComponent<UIHeroIcon>();
            teamIcons[2] = teamGrid[i].transform.FindChild("HeroIcon2").GetComponent<UIHeroIcon>();

            teamIcons[0].gameObject.SetActiveSafe(false);
            teamIcons[1].gameObject.SetActiveSafe(false);
            teamIcons[2].gameObject.SetActiveSafe(false);


            for (int j = 0; j < _MineWorld.m_Heros.Count; ++j)
            {
                SetHeroEvent(j, teamIcons[j], _MineWorld.m_Heros[j], false);
            }
			
		}
        
		// Wiring happens on the first State call for this slot, and the top buttons are wired when
		// the first slot is drawn.
		if(!isInitButton[i])
		{
			isInitButton[i] = true;
			InitButton(stateNum , _MineWorld , i );
		}
        
        if (!isInitTopButton)
        {
            isInitTopButton = true;
            InitTopButton();
        }
        
        
        //挖礦礦的卡池

        if (Singleton<MainPlayer>.Instance.mineManager.GetMineType(_MineWorld.m_iID) == MineManager.WorldMineType.Rune)
        {          
            idxTex += 0;
        }
        else if(Singleton<MainPlayer>.Instance.mineManager.GetMineType(_MineWorld.m_iID) == MineManager.WorldMineType.Money)
        {           
            idxTex += 6;
        }
        else if(Singleton<MainPlayer>.Instance.mineManager.GetMineType(_MineWorld.m_iID) == MineManager.WorldMineType.Exp)
        {          
            idxTex += 3;
        }
         
		mineStoneTexture[i].mainTexture = Resources.Load("UILocal/Texture/ID_UI_p_s0" + idxTex.ToString()) as Texture;

        // From the first slot drawn onwards, Update ticks the countdowns.
        isStartUpdate = true;
    }

    private void SetHeroEvent(int index, UIHeroIcon icon, Hero hero,bool demo)
    {
        icon.gameObject.SetActiveSafe(true);
        // Clicking opens UIHeroData for this hero, with demo forwarded as its fourth argument.
        icon.Init(hero, delegate()
        {
			GameObject obj = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIHeroData", true, false, false, true);
            UIHeroData script = obj.GetComponent<UIHeroData>();
            script.Init(hero,null,true,demo,true);
           
        }, UIHeroIcon.Type.eNormal);
    }

    //當按下挖礦的按鈕
    private void SetButtonEvent(int i)
    {
        // The mine object is fetched now and captured by the confirm callbacks below, along with
        // the copied index.
        int index = i;
        var mineWorld = Singleton<MainPlayer>.Instance.mineManager.m_MineWorld[i + 1];
        if (stateMine[index] == MineState.eEmpty)
        {
            var window = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIMineTeamSingle", true, true, false, false);

            if (window != null)
            {
                var teamData = window.GetComponent<UITeam>();
                teamData.isShowFightWindow = false;
                Dictionary<Game.LevelLimitType, int> limitData = new Dictionary<Game.LevelLimitType, int>();
                // Team group 8 is the world dig team. Confirming claims the empty mine through
                // GetEmptyMine and then rebuilds the window.
                teamData.Init(8, HeroLevelPower, delegate()
                {
                    mineWorld.GetEmptyMine(new Action(() => { Initialize(); }));
                }
					, UITeam.UIType.RunesWolrd, limitData);
            }
			
        }

        // These are separate ifs, but a slot holds only one state, so at most one branch runs.
        if(stateMine[index] == MineState.eEnd)
        {
            mineWorld.EndMine(new Action(() => { Initialize(); }));
        }

        if (stateMine[index] == MineState.eRobed)
        {
            // The robbed reward is requested by its 1-based mine index.
            Singleton<MainPlayer>.Instance.mineManager.GetRobReward(index+1  , new Action(() => { Initialize(); }));
        }
        if (stateMine[index] == MineState.eOther)
        {
	
            var window = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIMineWorldTeam", true, true, false, false);
            if (window != null)
            {
                var teamData = window.GetComponent<UITeam>();
                Dictionary<Game.LevelLimitType, int> limitData = new Dictionary<Game.LevelLimitType, int>();
                // Unlike the empty-mine path, this enables the fight window and loads the enemy
                // team before Init. ChallengeMine gets a null callback, so this window is not
                // rebuilt from here after the challenge.
                teamData.isShowFightWindow = true;
                teamData.SetWorldMineEnemyTeam(mineWorld);
                teamData.Init(8, HeroLevelPower, delegate()
                {
                    Singleton<MainPlayer>.Instance.mineManager.ChallengeMine(index + 1, null); 
                }, UITeam.UIType.RunesWolrd, limitData);
            }

        }
    }
    
	private void Update()
	{
        if (isStartUpdate)
        {
            CaculateTime();
        }
	}

    private void CaculateTime()
    {
        for(int i = 0; i < 3; ++i)
        {
            if(isMineDigging[i] == true)
            {
                // Uses the same hours, minutes and seconds split as the single window. For
                // example, 59 shows as "00 : 00 : 59".
                int time = Singleton<MainPlayer>.Instance.mineManager.m_MineWorld[i+1].MineTimeCountDown();

                int hour = time / 3600;
                int minute = (time - 3600 * hour) / 60;
                int seconds = (time - 3600 * hour - 60 * minute);

                timeLabel[i].text = hour.ToString("00") + " : " + minute.ToString("00") + " : " + seconds.ToString("00");
            }
        }
    }

   
	//開啟views
	private void TopBtn1()
	{
        var m_object = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Runes/UIRunesWorldWarReward_2", true, true, false, false);
        Debug.Log("BtnShowReward");
        if (m_object != null)
        {
            var script = m_object.GetComponent<UIRunesWorldWarReward>();
            // Passes the per-slot state array to the reward window through initWorld.
            script.initWorld(stateMine);
        }
	}
	
	private void TopBtn2()
	{
        int depth = GetComponent<UIPanel>().depth;

        // The log window is opened inside GetMineLog's callback, so SetLogWarp reads m_MineLogList
        // after the request.
        Singleton<MainPlayer>.Instance.mineManager.GetMineLog(new Action(()=>{
            GameObject m_object = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Runes/UIRunesWorldWarLog", true, true, false, false);
            if (m_object != null)
            {
                var logScrollView = m_object.transform.FindChild("scrollview").gameObject;
                var logGrid = logScrollView.transform.FindChild("Grid").GetComponent<UIGrid>();
                var logWrap = logScrollView.transform.FindChild("Grid").GetComponent<UIWrapContent>();
                SetLogWarp(logWrap);
            }
        }), true);
	}
	
	private void TopBtn3()
	{
	    var m_object = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Runes/UIRunesWorldWarExplan", true, true, false, false);
        if (m_object != null)
        {
            // The explanation prefab is read via UIRunesWorldWarLog. Showing world and hiding
            // single selects the world section, the reverse of UIRunesWar.
            var script = m_object.GetComponent<UIRunesWorldWarLog>();
            script.single.SetActiveSafe(false);
            script.world.SetActiveSafe(true);
        }
	}

    /// <summary>
    /// Binds log entries to a wrap content that recycles four template slots named
    /// UIRunesWorldLogSlot0 to UIRunesWorldLogSlot3. Templates at or beyond the log count are
    /// destroyed, so short lists leave no empty rows.
    /// </summary>
    private void SetLogWarp(UIWrapContent _Wrap)
    {
        List<MineLog> _MineLogList = Singleton<MainPlayer>.Instance.mineManager.m_MineLogList;

        for (int i = 0; i < 4; ++i)
        {
            var slot = _Wrap.transform.FindChild("UIRunesWorldLogSlot" + i.ToString()).GetComponent<UIRunesWorldLogSlot>();
            slot.gameObject.SetActiveSafe(false);
            if (_MineLogList.Count <= i)
                Destroy(slot.gameObject);
        }

        _Wrap.maxIndex = 0;
        // Wrap indices run from 0 down to -(count-1) as the list scrolls. For example, 6 logs give
        // a minIndex of -5.
        _Wrap.minIndex = -1 * (_MineLogList.Count - 1);

        _Wrap.onInitializeItem = (go ,w , index) =>
        {
            // Negative wrap indices are flipped to list positions, so index -3 shows log entry 3.
            if (index < 0) index *= -1;
            var script = go.GetComponent<UIRunesWorldLogSlot>();
            if (index < _MineLogList.Count )
            {
                script.Init(_MineLogList[index].OpponentName, _MineLogList[index].Win, _MineLogList[index].ResultTime,
                                _MineLogList[index].Index, _MineLogList[index].OpponentIcon, _MineLogList[index].OpponentLevel);
            }
        };
    }

    public override void Initialize()
    {
        // Reset here and set again by State only if at least one mine slot is drawn.
        isStartUpdate = false;
        Init();
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/Runes/UIRunesWorldWar";
    }

    public override bool OnUndo()
    {
        this.OnClose();
        return true;
    }
}
