/*
 * Drives the single-player dig window. It reads the player's personal mine from the main player's
 * mine manager, maps it to one of three states, and shows the matching panel, button text, stone
 * texture and hero icons. Initialize calls Init, which runs Refresh and then wires the dig button
 * and the three top buttons. What the dig button does depends on the current state, and server
 * calls made from it take Refresh as their callback so the view is rebuilt afterwards. Update
 * redraws the countdown every frame while digging and calls Refresh once the time runs out.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 類別 : UIRunesWar
/// 說明 : 符文單人戰，挖寶藏的介面
/// 開啟者 : Button
/// </summary>
public class UIRunesWar : CUIWindow
{
	//宣告--------------------------
	public GameObject SingleState1;	//單人戰狀態1 (Ｘ)
	public GameObject SingleState2;	//單人戰狀態2
    public GameObject SingleState3; //單人戰狀態3 
	
    public UIButton topBtn1; //開啟獎勵獎
    public UIButton topBtn2; //開啟防守紀錄
    public UIButton topBtn3; //開啟指南
    
    public UIButton SingleDoBtn;//挖寶按鈕
    
    public UILabel btnTimeLable;
    public UILabel btnTextLable;
    public UILabel CoinTextState2;
    public UILabel CoinTextState3;
    
    public UIGrid SingleState1Grid;
    public ItemSlot SingleState1ItemSlot;
    
    public List<UIHeroIcon> _HeroList = new List<UIHeroIcon>();
    
    public UITexture stoneTexture;
    
    
	/// <summary>
	/// Set only by _CheckMineState. Refresh, SingleBtn and Update all branch on it, so it must be
	/// re-derived before they act on fresh mine data.
	/// </summary>
	private MineState m_State = MineState.eEmpty; //宣告礦石的狀態
	/// <summary>
	/// Remaining dig time in seconds, as returned by MineTimeCountDown when Refresh last ran.
	/// </summary>
	private int singleDigTime  = 0;
    private int HeroLevelPower = 0;
    
    private BattleInfo battleManager;
    public int LevelID;

	//宣告--------------------------
	/// <summary>
	/// 礦石的狀態
	/// </summary>
	enum MineState
	{
		eEmpty = 1,
		eUsing,
		eEnd
	}

    private void _CheckMineState()
    {
        // Starts from eEmpty, so a mine that is not in use needs no branch of its own.
        m_State = MineState.eEmpty;
        var singleMine = Singleton<MainPlayer>.Instance.mineManager.m_MinePerson;
        if (singleMine.m_bUsing == true)
        {
            // A mine in use whose countdown is at or below zero is treated as finished (eEnd). A
            // positive countdown means digging is still under way (eUsing).
            if (singleMine.MineTimeCountDown() <= 0)
            {
                m_State = MineState.eEnd;
            }
            else
            {
                m_State = MineState.eUsing;
            }
        }
    }
	//初始化單人挖寶的介面
	private void Init()
	{
        // Refresh sets m_State and the visible panel before the handlers are wired. The handlers
        // read m_State only when clicked, so later refreshes change their behaviour without any
        // rewiring.
        Refresh();

        InitSingle();
	}

    private void InitSingle()
    {
        // Clearing before adding keeps a repeated Init from stacking a second handler on the same
        // button.
        SingleDoBtn.onClick.Clear();
        SingleDoBtn.onClick.Add(new EventDelegate(delegate()
        {
            SingleBtn();
        }));

        //設置上方的三個btn
        TopBtn();
    }

    private void Refresh()
    {
        _CheckMineState();

        // Stored raw in seconds. The eUsing branch shows it unformatted, and Update overwrites it
        // with hh : mm : ss on the next frame.
        singleDigTime = Singleton<MainPlayer>.Instance.mineManager.m_MinePerson.MineTimeCountDown(); //挖礦的剩餘時間
        //依照單人是否存在礦石顯示
        SetSingleStateActive();

        if (m_State == MineState.eEmpty)
        {
            btnTimeLable.gameObject.SetActiveSafe(false);
            btnTextLable.text = Localization.Get("UI320007");
            stoneTexture.mainTexture = Resources.Load("UILocal/Texture/ID_UI_p_s063") as Texture;
        }
        else if (m_State == MineState.eUsing)
        {
            btnTimeLable.gameObject.SetActiveSafe(true);
            btnTimeLable.text = singleDigTime.ToString();
            CoinTextState2.text = Localization.Get("UI320008");
            btnTextLable.text = Localization.Get("UI320003");
            stoneTexture.mainTexture = Resources.Load("UILocal/Texture/ID_UI_p_s062") as Texture; 
            // The dig button stays disabled while digging; the eEnd branch enables it again.
            SingleDoBtn.isEnabled = false;
            // Shows one icon per hero ID in the mine's hero list, in order, and hides the rest of
            // the icons. For example, 5 icons and 3 IDs give icons 0–2 filled and icons 3–4
            // hidden.
            for (int i = 0, max = _HeroList.Count; i < max; ++i)
            {
                if (i < Singleton<MainPlayer>.Instance.mineManager.m_MinePerson.m_HeroIDList.Count)
                {
                    _HeroList[i].gameObject.SetActiveSafe(true);
                    SetHeroIcon(i, _HeroList[i], Singleton<MainPlayer>.Instance.GetHeroByID(Singleton<MainPlayer>.Instance.mineManager.m_MinePerson.m_HeroIDList[i]));
                }
                else
                {
                    _HeroList[i].gameObject.SetActiveSafe(false);
                }
            }
        }
        else
        {
            btnTimeLable.gameObject.SetActiveSafe(false);
            SingleDoBtn.isEnabled = true;
            btnTextLable.text = Localization.Get("UI320003");
            CoinTextState3.text = Localization.Get("UI320009");
            stoneTexture.mainTexture = Resources.Load("UILocal/Texture/ID_UI_p_s062") as Texture; 
        }
    }

    private void SetHeroIcon(int index, UIHeroIcon icon, Hero hero)
    {
        // Clicking the icon opens the UIHeroData window for the hero captured here.
        icon.Init(hero, delegate()
        {
            GameObject obj = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIHeroData", true, false, false, true);
            UIHeroData script = obj.GetComponent<UIHeroData>();
            script.Init(hero, null, true, false, true);
        }, UIHeroIcon.Type.eNormal);
    }

    /// <summary>
    /// Afterwards exactly one of the three state panels is active, chosen by m_State.
    /// </summary>
    private void SetSingleStateActive()
    {
        if (m_State == MineState.eEmpty)
        {
            SingleState1.SetActiveSafe(true);
        }
        else
        {
            SingleState1.SetActiveSafe(false);
        }
        if (m_State == MineState.eUsing)
        {
            SingleState2.SetActiveSafe(true);
        }
        else
        {
            SingleState2.SetActiveSafe(false);
        }
        if (m_State == MineState.eEnd)
        {
            SingleState3.SetActiveSafe(true);
        }
        else
        {
            SingleState3.SetActiveSafe(false);
        }
    }
    
    //單人挖寶拉回icon	
	private void SingleBtn()
	{	
        // Acts on the state from the last Refresh. Empty opens team selection, digging shows a
        // dialog, and finished asks the manager to end the mine.
        if(m_State == MineState.eEmpty)
        {
			var window = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIMineTeamSingle", true, true, false, false);
			
			if(window != null)
			{
				var teamData = window.GetComponent<UITeam>();
                Dictionary<Game.LevelLimitType, int> limitData = new Dictionary<Game.LevelLimitType, int>();
                teamData.isShowFightWindow = false;
                // Team group 7 is used for the single dig, and clearTeam resets the same group.
                // Confirming the selection calls UseMine, whose Refresh callback re-reads the mine
                // state.
                teamData.Init(7, HeroLevelPower,
                           delegate()
                           {
                               Singleton<MainPlayer>.Instance.mineManager.m_MinePerson.UseMine(new Action(Refresh));
                           }
				, UITeam.UIType.Runes, limitData);
			}
		}
		else if(m_State == MineState.eUsing)
		{
			Singleton<CUIManager>.Instance.ShowDialog("","","", "Error bSuccess False" , null, null, null); 
		}
		else
		{
            // Refresh, passed as the callback, re-derives the state and panels after the mine is
            // ended.
            Singleton<MainPlayer>.Instance.mineManager.m_MinePerson.EndMine(new Action(Refresh));
		}
	}
    
    /// <summary>
    /// Zeroes the hero ID of every slot in team group 7, the group used by the dig team window.
    /// Nothing happens if that group is absent.
    /// </summary>
    public void clearTeam()
    {
        if(Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList.ContainsKey( 7))
        {
            for (int j = 0; j < Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList[7].m_Group.Count; j++)
            {
                Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList[7].m_Group[j].m_iID = 0;
            }
        }

    }

	private void Update()
	{
		// Counts down only while digging. The null check skips a label that is unassigned or
		// destroyed.
		if(m_State == MineState.eUsing && btnTimeLable != null)
		{
            int time = Singleton<MainPlayer>.Instance.mineManager.m_MinePerson.MineTimeCountDown();

            // Splits the seconds into hours, minutes and seconds. For example, 3725 gives 1 hour,
            // (3725 − 3600) / 60 = 2 minutes and 3725 − 3600 − 120 = 5 seconds, shown as "01 : 02
            // : 05".
            int hour = time / 3600;
            int minute = (time - 3600 * hour) / 60;
            int seconds = (time - 3600 * hour - 60 * minute);

            btnTimeLable.text = hour.ToString("00") + " : " + minute.ToString("00") + " : " + seconds.ToString("00");
            // At zero or below, Refresh re-runs the state check. A non-positive countdown maps to
            // eEnd, or to eEmpty if the mine is no longer in use, so this branch stops running.
            if(time <= 0)
            {
                Refresh();
            }
		}
	}

	//開啟views
	private void TopBtn()
	{
        //Views-----------------------
		topBtn1.onClick.Clear();
		topBtn1.onClick.Add(new EventDelegate(delegate()
		{
            GameObject m_object = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Runes/UIRunesWorldWarReward_2", true, true, false, false);
            if (m_object != null)
            {
                var script = m_object.GetComponent<UIRunesWorldWarReward>();
                script.initSingle();
            }
		}));
        //Views-----------------------
        topBtn2.onClick.Clear();
		topBtn2.onClick.Add(new EventDelegate(delegate()
		{
            Singleton<CUIManager>.Instance.ShowDialog("", "", "", "防守紀錄", null, null, null);	
		}));
        //Views-----------------------
        topBtn3.onClick.Clear();
		topBtn3.onClick.Add(new EventDelegate(delegate()
		{
            // The explanation prefab is read through its UIRunesWorldWarLog component. Activating
            // single and hiding world selects the single-dig section; UIRunesWorldWar.TopBtn3 does
            // the reverse.
            GameObject m_object = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Runes/UIRunesWorldWarExplan", true, true, false, false);
            if (m_object != null)
            {
                var script = m_object.GetComponent<UIRunesWorldWarLog>();
                script.single.SetActiveSafe(true);
                script.world.SetActiveSafe(false);
            }
		}));
	}
	
	public override void Initialize()
    {
        battleManager = Singleton<BattleInfo>.Instance;

        Init();
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/Runes/UIRunesWar";
    }

    public override bool OnUndo()
    {
        this.OnClose();
        return true;
    }

}
