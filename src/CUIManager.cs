/*
 * Keeps a stack of open NGUI windows (CUIWindow) loaded from Resources prefabs and gives each a
 * panel depth of stack count times mDepthBuffer plus a base that is higher in battle. ShowWindow
 * is the central path: it parents the prefab under the UI camera, sets depth, mask, background and
 * z offset, fires the top-frame, back-button and menu callbacks, and registers onClose and
 * onDestroy handlers that pop the stack and restore the parent's chrome. ShowWindowByType routes a
 * window type through version, level and state gates, sometimes a web request, before calling
 * ShowWindow. The class also runs a reference-counted "connecting" overlay driven by Update
 * timers, refreshes red-dot hints on schedules, and shows alerts and dialogs. It chains level-up,
 * unlock and reward windows through close callbacks, and splits rich label text into separate
 * per-line labels and inline icons.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GLib;
using Object = UnityEngine.Object;
using Time = UnityEngine.Time;
using KeyCode = UnityEngine.KeyCode;
using Screen = UnityEngine.Screen;
using Resources = UnityEngine.Resources;
using MiniJSON;


public class CUIManager : Singleton<CUIManager>
{
    /// <summary>
    /// Base depth that ShowWindow and the overlays add to. With it, the third window opened in the
    /// lobby (two already open) gets 2 * 15 + 120 = 150, and an alert gets 120 + 701 = 821.
    /// </summary>
    public int mDepth
    {
        get
        {
            if (Singleton<BattleInfo>.Instance.inBattle)
                return 600;
            else
                return 120;
        }
    }

    /// <summary>
    /// Depth gap between stacked windows. ShowBackground also uses it to sit one gap below the
    /// first window, and SetPanelDepth uses it to lift a panel above a window.
    /// </summary>
    public const int mDepthBuffer = 15;
    /// <summary>
    /// Local z used to push windows without 3D content, and every overlay (alert, loading box,
    /// force display, marquee), back to z = -1000.
    /// </summary>
    public const int m3DBuffer = 1000;

    /// <summary>
    /// When set, UndoLastWindow calls it and returns instead of undoing the top window. Back/Escape
    /// then closes the menu first.
    /// </summary>
    public System.Action m_fnCloseMenu;

    /// <summary>
    /// Stack of open windows, with the last entry on top. Depth, parent links, LastPath and the
    /// menu-block index are all derived from its order and count, so entries must only be added by
    /// ShowWindow.
    /// </summary>
    List<CUIWindow> m_listWindow = new List<CUIWindow>();
    /// <summary>
    /// Paths that _CheckOpenWindow lets open even when the same path is already on top or still
    /// closing, so dialogs can stack on each other.
    /// </summary>
    List<string> m_listRepeatWindow = new List<string>
    {
        "UILocal/Prefabs/WindowDialog",
    };
    /// <summary>
    /// Gates both the Escape check in Update and UndoLastWindow itself; while false, back input
    /// does nothing except the lobby MissionDirect call.
    /// </summary>
    public bool m_bUndo = true;

    /// <summary>
    /// Per-request-path count of pending connect overlays. UIConnect increments and CloseConnect
    /// decrements, and the overlay stays while any count is above zero.
    /// </summary>
    Dictionary<string, int> m_dictConnect = new Dictionary<string, int>();
    /// <summary>
    /// Time the connect timer must pass before a close deferred by CloseConnect (m_bCloseConnect)
    /// is carried out in Update.
    /// </summary>
    private float m_DisplayConnectTime = 0.5f;

	/// <summary>
	/// The live loading box, or null when none is shown. Update refuses Escape-driven undo while it
	/// exists.
	/// </summary>
	UILoadingBox m_uiConnect;
    /// <summary>
    /// Dimmed lobby background. ShowBackground creates it once, and _HideBackground destroys it
    /// when the window stack becomes empty.
    /// </summary>
    GameObject m_uiBackground;
    /// <summary>
    /// Shared grey mask behind the topmost masked window. It is created lazily and re-depthed and
    /// re-positioned on each open and close.
    /// </summary>
    GameObject m_uiMask;
    /// <summary>
    /// Reconnect dialog reused by UIReconnect while it is not closing, so repeated failures queue
    /// callbacks on one dialog.
    /// </summary>
    public WindowDialog m_uiReconnect;
    UIMarquee m_uiMarquee;

    /// <summary>
    /// Cache for the NGUI root, filled lazily from the "NGUIRoot" tag on first read when empty.
    /// </summary>
    private GameObject mUIRoot;
    public GameObject UIRoot
    {
        get
        {
            // A destroyed root compares equal to null under Unity's overloaded ==, so the tag
            // search runs again after a scene change.
            if (mUIRoot == null)
                mUIRoot = GameObject.FindGameObjectWithTag("NGUIRoot");
            return mUIRoot;
        }
        set { mUIRoot = value; }
    }

    /// <summary>
    /// Depth offsets added to mDepth for overlays and dialogs. The connect overlay (700) sits just
    /// under alerts (701), and the marquee (-5) sits just under the first window.
    /// </summary>
    public enum ZOrder
    {
        eMarquee = -5,
        eAVG = 296,
        eReward = 297,
        eLoading = 298,
        eMessage = 299,
        eDialog = 300,
        eTip = 600,
        eConnect = 700,
        eAlert = 701,
    }
    /// <summary>
    /// Chrome callbacks installed by outside code. ShowWindow and each onClose handler call them
    /// with a visibility flag and the depth of the window they apply to.
    /// </summary>
    public System.Action<bool, int> m_fnShowTopFrame;
    public System.Action<bool, int> m_fnShowBackButton;
    public System.Action<bool, int> m_fnShowMenu;
    /// <summary>
    /// Called from a window's onClose handler once the stack has become empty.
    /// </summary>
    public System.Action m_fnLastWindow;
    /// <summary>
    /// Invoked by ShowLevelUp right after the level-up window opens.
    /// </summary>
    public System.Action setLobbyLock;

	/// <summary>
	/// Set by ShowWindow to the 1-based stack position (count + 1 before adding) when a path
	/// already on the stack is reopened or eBlockMenu is passed, and only if it is still 0. It is
	/// reset to 0 by onClose when it is at least the count.
	/// </summary>
	int m_iBlockMenuIndex = 0;   // 0為無，1為第一個UI>=，以此類推
    /// <summary>
    /// Panels that HideTopZshift and ShowTopZshift move to one below or two above the mask's depth.
    /// </summary>
    public List<UIPanel> m_listpanel=new List<UIPanel>();//屏蔽3D物件層

    /// <summary>
    /// Set when CloseConnect defers a close; Update then calls CloseConnect(string.Empty) once the
    /// timer passes m_DisplayConnectTime.
    /// </summary>
    bool m_bCloseConnect = false;
    /// <summary>
    /// Threshold the running m_fConnectTimer must reach before a delayed ShowConnect. Zero means no
    /// show is pending.
    /// </summary>
    float m_fDelayConnectTime = 0f;
    /// <summary>
    /// Accumulates frame time every Update. It is reset by UIConnect when a new delay starts, and
    /// reduced by the delay when the delayed show fires.
    /// </summary>
    float m_fConnectTimer = 0f;
	#region Hint
	/// <summary>
	/// One hint widget per HintType. AddHint replaces an earlier one of the same type.
	/// </summary>
	Dictionary<HintType, CUIHint> m_dictHint = new Dictionary<HintType, CUIHint>();
    /// <summary>
    /// Flags set by the Set...HintTimeStamp methods and cleared by Update after the single
    /// scheduled refresh.
    /// </summary>
    bool m_bUpdateGacha = false;
    bool m_bUpdatePVP = false;
	bool m_bUpdateBlackShip = false;
	/// <summary>
	/// Lists of hint widgets refreshed together by UpdateOneTypeHint. The lists may hold the same
	/// widget more than once.
	/// </summary>
	Dictionary<UpdateHintType, List<CUIHint>> m_UpdateHint = new Dictionary<UpdateHintType, List<CUIHint>>();
	#endregion 

	/// <summary>
	/// Times after which Update refreshes the matching hint. They are only checked while the
	/// matching flag is set.
	/// </summary>
	DateTime m_GachaHintTimeStamp = new DateTime(0);
	DateTime m_PVPHintTimeStamp = new DateTime(0);
	DateTime m_BlackshipHintTimeStamp = new DateTime(0);

    /// <summary>
    /// Path-to-group table filled in Awake. Paths missing from it are group 0, which never triggers
    /// group closing.
    /// </summary>
    Dictionary<string, int> m_dictUIGroup = new Dictionary<string, int>();

    public string greenlb = "[5DFF00]"; //綠色
    public string redlb = "[FF0000]";//紅色

    /// <summary>
    /// Reusable lists that SetSfx fills with the panel's effect components. They are fields shared
    /// by every SetSfx run.
    /// </summary>
    List<ParticleSystem> particlel = new List<ParticleSystem>();
    List<MeshRenderer> meshrender = new List<MeshRenderer>();
    List<SkinnedMeshRenderer> skinmeshrender = new List<SkinnedMeshRenderer>();

    /// <summary>
    /// Registers four windows in group 1; ShowWindow closes the top window when a new one of the
    /// same nonzero group opens. For example, opening the backpack while the hero view is on top
    /// closes the hero view.
    /// </summary>
    void Awake()
    {
        //group 1隱藏
        m_dictUIGroup.Add("UILocal/Prefabs/UIHeroView", 1);
        m_dictUIGroup.Add("UILocal/Prefabs/BackPack/UIBackpack", 1);
        m_dictUIGroup.Add("UILocal/Prefabs/UIQuest", 1);
        m_dictUIGroup.Add("UILocal/Prefabs/Mail/UIMailBox", 1);
    }

    /// <summary> 同組UI會關閉前一個 </summary>
    public int GetUIGroup(string path)
    {
        if (m_dictUIGroup.ContainsKey(path))
            return m_dictUIGroup[path];
        return 0;
    }

    /// <summary>
    /// Virtual UI width at the virtual height, keeping the screen's aspect ratio with integer math.
    /// For 1920x1080 the height is 640, so the width is 1920 * 640 / 1080 = 1137.
    /// </summary>
    public int GetScreenWidth()
    {
        return Screen.width * GetScreenHeight() / Screen.height;
    }

    /// <summary>
    /// Virtual height: 640 for aspect ratios of 1.5 or wider, 768 for narrower screens. For
    /// 2048x1536 (ratio 1.33) it returns 768.
    /// </summary>
    public int GetScreenHeight()
    {
        float rate = (float)Screen.width / (float)Screen.height;
        if (rate >= 1.5f)   //1.7.ipad4
            return 640;
        else
            return 768;
    }

    /// <summary>
    /// Scale factor that fits content of the given size to the virtual screen. eByWidth and
    /// eByHeight match one axis, eFull covers both (the larger ratio), and eMaximum is a fixed 3.
    /// eFixedFull takes the larger ratio when either axis would shrink, otherwise the smaller one.
    /// Any other type leaves 1.
    /// </summary>
    public float GetFullRate(int width, int height, FullScreenType type)
    {
        float ret = 1;

        if (type == FullScreenType.eByWidth)
        {
            ret = (float)GetScreenWidth() / width;
        }
        else if (type == FullScreenType.eByHeight)
        {
            ret = (float)GetScreenHeight() / height;
        }
        else if (type == FullScreenType.eFull)
        {
            float rx = (float)GetScreenWidth() / width;
            float ry = (float)GetScreenHeight() / height;
            ret = Mathf.Max(rx, ry);
        }
        else if (type == FullScreenType.eMaximum)
        {
            ret = 3;
        }
        else if (type == FullScreenType.eFixedFull)
        {
            float rx = (float)GetScreenWidth() / width;
            float ry = (float)GetScreenHeight() / height;
            // For a 1137x640 screen and 1024x768 content, rx is about 1.11 and ry about 0.83.
            // Since ry < 1, the larger ratio 1.11 is used so the content is not shrunk on either
            // axis.
            if (rx < 1 || ry < 1)
                ret = Mathf.Max(rx, ry);
            else
                ret = Mathf.Min(rx, ry);
        }

        return ret;
    }

    /// <summary>
    /// Scaled size rounded up. For 480x320 content with eByHeight at height 640, the rate is 2 and
    /// the result is 960x640.
    /// </summary>
    public Vector2 GetFullSize(int width, int height, FullScreenType type)
    {
        float ret = GetFullRate(width, height, type);
        return new Vector2(Mathf.CeilToInt(width * ret), Mathf.CeilToInt(height * ret));
    }

    /// <summary>
    /// Runs each frame. It drives the delayed show and deferred close of the connect overlay, the
    /// one-shot timed hint refreshes, and the Escape key undo.
    /// </summary>
    void Update()
    {
        m_fConnectTimer += Time.deltaTime;
        if (m_fDelayConnectTime > 0)
        {
            if (m_fConnectTimer >= m_fDelayConnectTime)
            {
                ShowConnect();
                // Keeps the time overshoot so the timer now counts from when the overlay was
                // shown. A 0.3 s delay met at 0.32 s leaves the timer at 0.02.
                m_fConnectTimer -= m_fDelayConnectTime;
                m_fDelayConnectTime = 0;
            }
        }
        else if (m_bCloseConnect && m_fConnectTimer > m_DisplayConnectTime)
        {
            m_bCloseConnect = false;
            CloseConnect(string.Empty);
        }

        if (m_bUpdateGacha && DateTime.Now > m_GachaHintTimeStamp)
        {
            // The flag is cleared before refreshing, so each SetGachaHintTimeStamp call yields one
            // refresh.
            m_bUpdateGacha = false;
            if (m_dictHint.ContainsKey(HintType.eGacha))
            {
                if (m_dictHint[HintType.eGacha] != null)
                    m_dictHint[HintType.eGacha].Refresh();
            }
        }

		if (m_bUpdateBlackShip && DateTime.Now > m_BlackshipHintTimeStamp)
		{
			m_bUpdateBlackShip = false;
			if (m_dictHint.ContainsKey (HintType.eBlackshop)) 
			{
				if (m_dictHint [HintType.eBlackshop] != null)
					m_dictHint [HintType.eBlackshop].Refresh ();
			}
		}

        // The PvP refresh also refreshes ePvpAndAram. That entry is read by indexer, so it must be
        // registered whenever a non-null ePvP hint is.
        if (m_bUpdatePVP && DateTime.Now > m_PVPHintTimeStamp)
        {
            m_bUpdatePVP = false;
            if (m_dictHint.ContainsKey(HintType.ePvP))
            {
                if (m_dictHint[HintType.ePvP] != null)
                {
                    m_dictHint[HintType.ePvP].Refresh();
                    m_dictHint[HintType.ePvpAndAram].Refresh();
                }
            }
        }

        // Escape undoes the top window only while no connect overlay is showing, undo is enabled,
        // and the new-player guide is not waiting on a "Back" target.
        if (Input.GetKeyDown(KeyCode.Escape) && m_uiConnect == null && m_bUndo && !Singleton<NewGuide>.Instance.IsCurTargetType("Back"))
        {
            UndoLastWindow();
        }
    }

    /// <summary>
    /// Cached test team built on first use by _TestTeam.
    /// </summary>
    Dictionary<int, Hero> m_TestTeam;

    /// <summary>
    /// Builds three heroes with the same id and values in slots 0 to 2 once, then returns the same
    /// dictionary on later calls.
    /// </summary>
    Dictionary<int, Hero> _TestTeam()
    {
        if (m_TestTeam == null)
        {
            m_TestTeam = new Dictionary<int, Hero>();
            
            m_TestTeam.Add(0, new Hero(10101, 1, 1, 1));
            m_TestTeam.Add(1, new Hero(10101, 1, 1, 1));
            m_TestTeam.Add(2, new Hero(10101, 1, 1, 1));
        }
        return m_TestTeam;
    }

    List<Item> m_TestItemList;

    /// <summary>
    /// Builds at most 100 items, one of each id in the order the item table lists them, with amount
    /// 1, and caches the list.
    /// </summary>
    List<Item> _TestItemList()
    {
        if (m_TestItemList == null)
        {
            m_TestItemList = new List<Item>();
            foreach (int id in CommonData.Instance.mItemTable.GetIDList())
            {
                m_TestItemList.Add(new Item(id, 1));
                if (m_TestItemList.Count >= 100)
                    break;
            }
        }
        return m_TestItemList;
    }

    /// <summary> [Debug] </summary>
    public UIBattleReward ShowTestBattleReward()
    {
        GameObject go = ShowWindow(
            "UILocal/Prefabs/UIBattleReward",
            true,
            false,
            false,
            false);
        if (go != null)
        {
            UIBattleReward uiReward = go.GetComponent<UIBattleReward>();

            return uiReward;
        }
        return null;
    }

    /// <summary>
    /// Stores or replaces the hint for the type and refreshes it right away, so the marker shows
    /// current state from registration.
    /// </summary>
    public void AddHint(HintType type, CUIHint ui)
    {
        if (m_dictHint.ContainsKey(type))
        {
            m_dictHint[type] = ui;
        }
        else
        {
            m_dictHint.Add(type, ui);
        }

        ui.Refresh();
    }
	/// <summary>
	/// Creates the list on first use for the type. Registering the same widget twice makes
	/// UpdateOneTypeHint refresh it twice.
	/// </summary>
	public void RegisterUpdateHint(UpdateHintType type, CUIHint ui)
	{
		if (!m_UpdateHint.ContainsKey (type)) 
		{
			m_UpdateHint.Add (type, new List<CUIHint> ());
		}
		m_UpdateHint [type].Add (ui);
	}
	/// <summary>
	/// Remove drops only the first matching entry; unknown types are ignored.
	/// </summary>
	public void UnRegisterUpdateHint(UpdateHintType type, CUIHint ui)
	{
		if (m_UpdateHint.ContainsKey (type)) 
		{
			m_UpdateHint [type].Remove (ui);
		}
	}
	/// <summary>
	/// Arms a single refresh of the gacha hint. The extra second means a value of 30 triggers on
	/// the first frame more than 31 seconds from now.
	/// </summary>
	public void SetGachaHintTimeStamp(int seconds)
	{
		m_bUpdateGacha = true;	
		m_GachaHintTimeStamp = System.DateTime.Now.AddSeconds(seconds + 1);
	}
	public void SetBlackShipHintTimeStamp(int seconds)
	{
		m_bUpdateBlackShip = true;	
		m_BlackshipHintTimeStamp = System.DateTime.Now.AddSeconds(seconds + 1);
	}
    /// <summary>
    /// Same scheme for the PvP hint, which Update refreshes together with ePvpAndAram.
    /// </summary>
    public void SetPVPHintTimeStamp(int seconds)
    {
        m_bUpdatePVP = true;
        m_PVPHintTimeStamp = System.DateTime.Now.AddSeconds(seconds + 1);
    }
	/// <summary>
	/// Refresh order: hero-part updates refresh the enhance hint and, when the lobby is not in its
	/// second menu mode, the sub-bot hint. Every type except eQuest refreshes the hero hint. All
	/// types then refresh quest and menu hints, then the widgets registered for the type.
	/// </summary>
	public void UpdateHint(UpdateHintType type)
	{
		if (type == UpdateHintType.eHeroPart) 
		{
			UpdateHintUI (HintType.eEnchance);
			if (UILobby.Instance != null && !UILobby.Instance.ShowMenu2)
			{
				UpdateHintUI(HintType.eSubBotContronl);
			}
		}

		if(type != UpdateHintType.eQuest)
		{
			UpdateHintUI (HintType.eHero);
			
		}
		UpdateHintUI(HintType.eQeust);
		UpdateHintUI (HintType.eMenu);
		UpdateOneTypeHint(type);
	}
	public void UpdateOneTypeHint(UpdateHintType type)
	{
		if (m_UpdateHint.ContainsKey (type)) 
		{
			// The count is read once before the loop, so the list must not change length during a
			// Refresh.
			for (int i = 0, max = m_UpdateHint [type].Count; i < max; ++i) 
			{
				m_UpdateHint [type] [i].Refresh ();
			}
		}
	}
	/// <summary>
	/// Missing types and null entries are skipped silently, so callers may refresh hints that were
	/// never registered.
	/// </summary>
	public void UpdateHintUI(HintType type)
    {
        if (m_dictHint.ContainsKey(type))
        {
            if (m_dictHint[type] != null)
                m_dictHint[type].Refresh();
        }
    }

    /// <summary>
    /// Unlike UpdateHintUI this calls SetHide on the stored entry without a null test, so the
    /// stored hint must be live.
    /// </summary>
    public void HideHint(HintType type,bool hide)
    {
        if (m_dictHint.ContainsKey(type))
        {
            m_dictHint[type].SetHide(hide);
        }
    }

    public UICamera cameraui;
    /// <summary>
    /// Finds the parent for windows and overlays. It prefers any object tagged "CUICamera",
    /// otherwise the first UICamera under the root. It returns null when there is no root or no
    /// camera. The field is re-filled by a search on every call.
    /// </summary>
    public GameObject GetUICamera()
    {
        if (UIRoot != null)
        {
            if (GameObject.FindGameObjectWithTag("CUICamera") != null)
                cameraui = GameObject.FindGameObjectWithTag("CUICamera").GetComponent<UICamera>();
            else
                cameraui = UIRoot.GetComponentInChildren<UICamera>();
            if (cameraui != null)
                return cameraui.gameObject;
        }
        return null;
    }

    /// <summary>
    /// Routes a window type to its prefab. When windowParam is false, param is first set to
    /// mask|back|topframe and many branches narrow it further; when true, the caller's param is
    /// used as given. Failed gates show an alert or lock message and skip onOpen. Branches that
    /// wait for a web request or loader assign go inside a callback, so they return null and get no
    /// onRefresh.
    /// </summary>
    public GameObject ShowWindowByType(UIWindowType type, System.Action onOpen = null, int guide = 0, bool windowParam = false, ShowWindowParam param = ShowWindowParam.eNone, System.Action onRefresh = null)
    {
        GameObject go = null;
        if (windowParam == false)
            param = ShowWindowParam.eMask | ShowWindowParam.eBack | ShowWindowParam.eTopframe;
        // Branches of this form call onOpen before opening, so the caller can close or hide its
        // own UI first.
        if (type == UIWindowType.Hero)
        {
            if (onOpen != null)
                onOpen();
			if (windowParam == false) 
			{
				param = ShowWindowParam.eMask | ShowWindowParam.eBack;
			}
            go = ShowWindow("UILocal/Prefabs/UIHeroView",
            param);
        }
        else if (type == UIWindowType.Store)
        {
            if (onOpen != null)
                onOpen();
			if (windowParam == false) 
			{
				param = ShowWindowParam.eMask | ShowWindowParam.eBack;
			}
            go = ShowWindow("UILocal/Prefabs/Store/UIStore",
            param);
        }
        else if (type == UIWindowType.Shop_Normal)
        {
            // Shop branches check the version switch first, then the level unlock. The UIShop
            // branches then open the same prefab and differ only in the id passed to Init.
            if (!CommonData.Instance.IsVersionEnable(VersionControl.Shop))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Shop"))
                ShowSystemLock("Shop");
            else
            {
                if (onOpen != null)
                    onOpen();
				if (windowParam == false) 
				{
					param = ShowWindowParam.eMask | ShowWindowParam.eBack;
				}
                go = ShowWindow("UILocal/Prefabs/Shop/UIShop",param);
                if (go != null)
                {
                    UIShop uiShop = go.GetComponent<UIShop>();
                    uiShop.Init(1);
                }
            }
        }
        else if (type == UIWindowType.Shop_PVP)
        {
            if (!CommonData.Instance.IsVersionEnable(VersionControl.Arena))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "PVP"))
                ShowSystemLock("PVP");
            else
            {
                if (onOpen != null)
                    onOpen();
				if (windowParam == false) 
				{
					param = ShowWindowParam.eMask | ShowWindowParam.eBack;
				}
                go = ShowWindow("UILocal/Prefabs/Shop/UIShop",param);
                if (go != null)
                {
                    UIShop uiShop = go.GetComponent<UIShop>();
                    uiShop.Init(4);
                }
            }
        }
        else if (type == UIWindowType.Shop_Guild)
        {
            if (!CommonData.Instance.IsVersionEnable(VersionControl.Guild))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Guild"))
                ShowSystemLock("Guild");
            else
            {
                if (onOpen != null)
                    onOpen();
				if (windowParam == false) 
				{
					param = ShowWindowParam.eMask | ShowWindowParam.eBack;
				}
                go = ShowWindow("UILocal/Prefabs/Shop/UIShop",param);
                if (go != null)
                {
                    UIShop uiShop = go.GetComponent<UIShop>();
                    uiShop.Init(6);
                }
            }
        }
        else if (type == UIWindowType.Shop_Expedition)
        {
            if (!CommonData.Instance.IsVersionEnable(VersionControl.Expedition))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Expedition"))
                ShowSystemLock("Expedition");
            else
            {
                if (onOpen != null)
                    onOpen();
				if (windowParam == false) 
				{
					param = ShowWindowParam.eMask | ShowWindowParam.eBack;
				}
                go = ShowWindow("UILocal/Prefabs/Shop/UIShop",param);
                if (go != null)
                {
                    UIShop uiShop = go.GetComponent<UIShop>();
                    uiShop.Init(5);
                }
            }
        }
        else if (type == UIWindowType.Shop_Black)
        {
            if (!CommonData.Instance.IsVersionEnable(VersionControl.BlackShop))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "BlackShop"))
                ShowSystemLock("BlackShop");
            else
            {
                if (onOpen != null)
                    onOpen();
				if (windowParam == false) 
				{
					param = ShowWindowParam.eMask | ShowWindowParam.eBack;
				}
                // The black shop uses its own prefab and configures it through SetShopID instead
                // of Init.
                go = ShowWindow("UILocal/Prefabs/Shop/UIShopLowPower",param);
                if (go != null)
                {
                    UIShopLowPower uiShop = go.GetComponent<UIShopLowPower>();
                    uiShop.SetShopID(2, 1, 3);
                }
            }
        }
        else if (type == UIWindowType.Shop_Gacha)
        {
            // The gacha shop checks only the version switch, with no level unlock.
            if (!CommonData.Instance.IsVersionEnable(VersionControl.Gacha))
                ShowAlertMessage(Localization.Get("UI1012"));
            else
            {
                if (onOpen != null)
                    onOpen();
				if (windowParam == false) 
				{
					param = ShowWindowParam.eMask | ShowWindowParam.eBack;
				}
                go = ShowWindow("UILocal/Prefabs/Shop/UIShop",param);
                if (go != null)
                {
                    UIShop uiShop = go.GetComponent<UIShop>();
                    uiShop.Init(7);
                }
            }
        }
        else if (type == UIWindowType.Shop_ARAM)
        {
            if (!CommonData.Instance.IsVersionEnable(VersionControl.ARAM))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "ARAM"))
                ShowSystemLock("ARAM");
            else
            {
                if (onOpen != null)
                    onOpen();
				if (windowParam == false) 
				{
					param = ShowWindowParam.eMask | ShowWindowParam.eBack;
				}
                go = ShowWindow("UILocal/Prefabs/Shop/UIShop",param);
                if (go != null)
                {
                    UIShop uiShop = go.GetComponent<UIShop>();
                    uiShop.Init(3);
                }
            }
        }
        else if (type == UIWindowType.Gacha)
        {
            // Asks the server for daily hero data with the client language, then opens the gacha
            // window with its result. The default flags add eHas3DObject, so ShowWindow leaves the
            // window at z 0.
            if (!CommonData.Instance.IsVersionEnable(VersionControl.Gacha))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else
            {
                Dictionary<string, object> dicInfo = new Dictionary<string, object>();
                dicInfo.Add("Language", Localization.language);
                CUIWebService.RequestWithConnectUI("gacha/checkdailyhero", Json.Serialize(dicInfo), true, true,
                    (WebService.CWebServiceResult result) =>
                    {
                        if (onOpen != null)
                            onOpen();
                        if (windowParam == false)
                            param = ShowWindowParam.eMask | ShowWindowParam.eBack | ShowWindowParam.eTopframe | ShowWindowParam.eHas3DObject;
                        go = ShowWindow(
                           "UILocal/Prefabs/Gacha/UIGacha", param);
                        if (go != null)
                        {
                            UIGacha ui = go.GetComponent<UIGacha>();
                            ui.setUI(result.jsonValue.GetList());
                        }
                    });

            }
        }
        else if (type == UIWindowType.GoldHand)
        {
            if (onOpen != null)
                onOpen();
            if (windowParam == false)
            {
                param = ShowWindowParam.eMask | ShowWindowParam.eBack;
            }
            go = ShowWindow("UILocal/Prefabs/UIGoldHands", param);
        }
        else if (type == UIWindowType.PVP)
        {
            // ShowPVP is called with its default sync = true, so it returns before its request
            // completes and go stays null here.
            if (!CommonData.Instance.IsVersionEnable(VersionControl.Arena))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "PVP"))
                ShowSystemLock("PVP");
            else
                go = ShowPVP(onOpen);
        }
        else if (type == UIWindowType.Cave)
        {
            if (!CommonData.Instance.IsVersionEnable(VersionControl.Cave))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Cave"))
                ShowSystemLock("Cave");
            else
            {
                if (onOpen != null)
                    onOpen();
                go = ShowWindow("UILocal/Prefabs/Battle/UICaveInstance", param);
            }
        }
        else if (type == UIWindowType.Battle)
        {
            // guide carries a level id here. A nonzero id must already be open for the player, and
            // the battle window then opens at that level instead of the normal list.
            if (guide != 0 && !Singleton<MainPlayer>.Instance.IsLevelOpen(guide))
                ShowAlertMessage(Localization.Get("UI80026")); //關卡未通關
            else
            {
                if (onOpen != null)
                    onOpen();
                go = ShowWindow("UILocal/Prefabs/Battle/UIBattle",
                  param);
                if (go != null)
                {
                    UIBattleSetting uiBattle = go.GetComponent<UIBattleSetting>();
                    if (guide != 0)
                    {
                        uiBattle.setBattleUI(guide, true, false, false);
                    }
                    else
                        uiBattle.OpenNormalBattleUI();
                    // After the open scale tween ends, the battle window's effects are clipped to
                    // its panel. IsCuiwindow false makes SetSoftClipSfx start the coroutine at
                    // once.
                    TweenScale ts2 = uiBattle.GetComponent<TweenScale>();
                    if (ts2 != null)
                        ts2.AddOnFinished(new EventDelegate(delegate ()
                        {
                            SetSoftClipSfx(uiBattle.Window.GetComponent<UIPanel>(), null, false, null);
                        }));
                }
            }
        }
        else if (type == UIWindowType.Battle_Elite)
        {
            // Elite checks the level unlock before the guide level, and has no version switch
            // check.
            if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Elite"))
                ShowSystemLock("Elite");
            else if (guide != 0 && !Singleton<MainPlayer>.Instance.IsLevelOpen(guide))
                ShowAlertMessage(Localization.Get("UI80026")); //關卡未通關
            else
            {
                if (onOpen != null)
                    onOpen();
                go = ShowWindow("UILocal/Prefabs/Battle/UIBattle",
                  param);
                if (go != null)
                {
                    UIBattleSetting uiBattle = go.GetComponent<UIBattleSetting>();
                    if (guide != 0)
                    {
                        uiBattle.setBattleUI(guide, true, false, false);
                    }
                    else
                        uiBattle.OpenEliteBattleUI();
                }
            }
        }
        else if (type == UIWindowType.Expedition)
        {
            if (!CommonData.Instance.IsVersionEnable(VersionControl.Expedition))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Expedition"))
                ShowSystemLock("Expedition");
            else
            {
                if (onOpen != null)
                    onOpen();
                if (windowParam == false)
                    param = ShowWindowParam.eMask | ShowWindowParam.eBack | ShowWindowParam.eHas3DObject;
                go = ShowWindow(
                    "UILocal/Prefabs/Expedition/UIExpedition",param);
            }
        }
        else if (type == UIWindowType.Guild)
        {
            if (!CommonData.Instance.IsVersionEnable(VersionControl.Guild))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Guild"))
                ShowSystemLock("Guild");
            else
                ShowGuildWindow(onOpen);
        }
        else if (type == UIWindowType.GuildInstance)
        {
            if (!CommonData.Instance.IsVersionEnable(VersionControl.Guild))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Guild"))
                ShowSystemLock("Guild");
            else if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildid == 0)
                ShowAlertMessage(Localization.Get("UI20722")); //公會未加入
            else
                ShowGuildWindow(onOpen);
        }
        else if (type == UIWindowType.Quest)
        {
            if (onOpen != null)
                onOpen();
            // Hides the top window unless it is the quest window itself. ShowWindow then refuses
            // to stack a second quest window directly on top.
            HideLastWindow("UILocal/Prefabs/UIQuest");
           
            go = ShowWindow(
            "UILocal/Prefabs/UIQuest",
            param);
        }
        else if (type == UIWindowType.Enchance)
        {
            if (!CommonData.Instance.IsVersionEnable(VersionControl.Enchance))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Enchance"))
                ShowSystemLock("Enchance");
            else
            {
                if (onOpen != null)
                    onOpen();
                if (windowParam == false)
                    param = ShowWindowParam.eMask | ShowWindowParam.eBack;
                go = ShowWindow(
                "UILocal/Prefabs/UIEnchance", param);
            }
        }
        else if (type == UIWindowType.AramChoice)
        {
            // The ARAM choice window opens with the /allAramInit result when the rank mode is
            // unlocked, and with null data otherwise. onOpen is not called in this branch.
            if (!CommonData.Instance.IsVersionEnable(VersionControl.ARAM))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else
            {
                //啟動所有模式功能
                System.Action<Dictionary<string, object>> showAramChoice = (dict) =>
                {
                    go = Singleton<CUIManager>.Instance.ShowWindow(
                        "UILocal/Prefabs/PVP/UIAramChoice",
                       param);
                    if (go != null)
                    {
                        UIAramChoice ui = go.GetComponent<UIAramChoice>();
                        ui.SettingUI(dict);
                    }
                };
                //啟動成功
                if ((CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "AramRank") || CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "AramRank")))
                {
                    CUIWebService.RequestWithConnectUI("arena/allAramInit", "{}", true, true, (WebService.CWebServiceResult result) =>
                    {
                        Dictionary<string, object> dict = result.jsonValue.GetMap();
                        showAramChoice(dict);
                    });
                }
                //啟動失敗
                else
                {
                    showAramChoice(null);
                }
            }
        }

        else if (type == UIWindowType.Aram)
        {
            if (!CommonData.Instance.IsVersionEnable(VersionControl.ARAM))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "ARAM"))
                ShowSystemLock("ARAM");
            else
            {
                if (onOpen != null)
                    onOpen();
                go = ShowWindow("UILocal/Prefabs/PVP/UIAramStoryMode", param);
            }

        }
        else if (type == UIWindowType.AramRank)
        {
            if (!CommonData.Instance.IsVersionEnable(VersionControl.ARAM))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "AramRank"))
                ShowSystemLock("AramRank");
            else
            {
                // Rank and guild ARAM share the /allAramInit request. OnAramBack picks the
                // matching sub-map and decides whether a window opens.
                CUIWebService.RequestWithConnectUI("arena/allAramInit", "{}", true, true, (WebService.CWebServiceResult result) =>
                {
                    Dictionary<string, object> dict = result.jsonValue.GetMap();
                    OnAramBack(dict, false, onOpen);
                });
            }
        }
        else if (type == UIWindowType.AramGuild)
        {
            if (!CommonData.Instance.IsVersionEnable(VersionControl.ARAM))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "AramGuild"))
                ShowSystemLock("AramGuild");
            else if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildid == 0)
                ShowAlertMessage(Localization.Get("UI20722")); //公會未加入
            else
            {
                CUIWebService.RequestWithConnectUI("arena/allAramInit", "{}", true, true, (WebService.CWebServiceResult result) =>
                {
                    Dictionary<string, object> dict = result.jsonValue.GetMap();
                    OnAramBack(dict, true, onOpen);
                });
            }
        }
        else if (type == UIWindowType.FormationPVP)
        {
            if (!CommonData.Instance.IsVersionEnable(VersionControl.FormationPVP))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "FormationPVP"))
                ShowSystemLock("FormationPVP");
            else
            {
                // The formation PvP window receives only the "log" list from the response map.
                CUIWebService.RequestWithConnectUI("arena/initformationpvp", "{}", true, true, (WebService.CWebServiceResult result) =>
                {
                    if (onOpen != null)
                        onOpen();
                    Dictionary<string, object> dict = result.jsonValue.GetMap();
                    go = ShowWindow("UILocal/Prefabs/PVP/UIFormationPVP", param);
                    if (go != null)
                    {
                        UIFormationPVP ui = go.GetComponent<UIFormationPVP>();
                        ui.SettingUI((dict["log"] as List<object>));
                    }
                });
            }
        }
        else if (type == UIWindowType.RuneGather)
        {
            if (!CommonData.Instance.IsVersionEnable(VersionControl.Mine))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "RuneGather"))
                ShowSystemLock("RuneGather");
            else
            {
                if (onOpen != null)
                    onOpen();
                if (windowParam == false)
                    param = ShowWindowParam.eMask | ShowWindowParam.eBack;
                go = ShowWindow("UILocal/Prefabs/Runes/UIRunesWar", param);
            }
        }
        else if (type == UIWindowType.RuneFight)
        {
            if (!CommonData.Instance.IsVersionEnable(VersionControl.WorldMine))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "RuneRival"))
                ShowSystemLock("RuneRival");
            else
            {
                // Waits for the mine world refresh before calling onOpen and opening the window.
                Singleton<MainPlayer>.Instance.mineManager.RefreshMineWorld(() =>
                {
                    if (onOpen != null)
                        onOpen();
                    go = ShowWindow("UILocal/Prefabs/Runes/UIRunesWorldWar", param);
                }, false);
            }
        }
        else if (type == UIWindowType.Relic)
        {
            if (!CommonData.Instance.IsVersionEnable(VersionControl.Relic))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Relic"))
                ShowSystemLock("Relic");
            else
            {
                if (onOpen != null)
                    onOpen();
                go = ShowWindow("UILocal/Prefabs/Relic/UIRelic", param);
            }
        }
        else if (type == UIWindowType.Rune)
        {
            if (!CommonData.Instance.IsVersionEnable(VersionControl.Rune))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Rune"))
                ShowSystemLock("Rune");
            else
            {
                // The rune window needs at least one relic record; otherwise a message dialog is
                // shown instead.
                int onrunecount = Singleton<MainPlayer>.Instance.relicRecord.record.Count;
                if (onrunecount > 0)
                {
                    if (onOpen != null)
                        onOpen();
                    go = ShowWindow("UILocal/Prefabs/Relic/UIRelicOnRune", param);
                }
                else
                    ShowMessage(string.Empty, string.Empty, Localization.Get("UI300008"), null);
            }
        }
        else if (type == UIWindowType.Chessbaord)
        {
            if (!CommonData.Instance.IsVersionEnable(VersionControl.ChessBoard))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "ChessBoard"))
                ShowSystemLock("ChessBoard");
            else
            {
                if (onOpen != null)
                    onOpen();
                go = ShowWindow("UILocal/Prefabs/ChessBoard/UIChessBoard", param);
            }
        }
        else if (type == UIWindowType.Gift)
        {
            // Gifts need the system unlock and a gift count above zero.
            if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Gifts"))
                ShowSystemLock("Gifts");
            else if (Singleton<MainPlayer>.Instance.giftManager.GiftCount<=0)
                ShowAlertMessage(Localization.Get("UI230024"));//沒有禮物可領取
            else
            {
                if (onOpen != null)
                    onOpen();
                if (windowParam == false)
                    param = ShowWindowParam.eMask | ShowWindowParam.eBack;
                go = ShowWindow("UILocal/Prefabs/UIGifts", param);
            }
        }
        else if (type == UIWindowType.Endless)
        {
            if (!CommonData.Instance.IsVersionEnable(VersionControl.Dungeon))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Dungeon"))
                ShowSystemLock("Dungeon");
            else
                CUIWebService.RequestWithConnectUI("fighting/endlessinstanceinit", "{}", true, true, (WebService.CWebServiceResult result) =>
                {
                    // The server "State" selects the outcome: "OK" opens the dungeon window at
                    // entry 0, and "Error" or anything else shows a plain alert.
                    Dictionary<string, object> dict = result.jsonValue.GetMap();
                    string state = Convert.ToString(dict["State"]);
                    if (state == "OK")
                    {
                        if (onOpen != null)
                            onOpen();
                        go = ShowWindow("UILocal/Prefabs/Battle/UIEndlessInstance", param);
                        if (go != null)
                        {
                            UIEndlessInstance ui = go.GetComponent<UIEndlessInstance>();
                            ui.settingUI(0);
                        }
                    }
                    else if (state == "Error")
                    {
                        ShowAlertMessage("Ranking Error");
                    }
                    else
                    {
                        ShowAlertMessage("Error");
                    }
                   
                });
        }
        else if (type == UIWindowType.First7Login)
        {
            // Shown only while the player has claimed fewer guide gifts than the table has rows.
            // The window appears only after the guide picture has loaded.
            if (Singleton<MainPlayer>.Instance.GuideGiftCount < CommonData.Instance.mnewguidegiftTable.Count())
            {
                if (onOpen != null)
                    onOpen();
                if (windowParam == false)
                    param = ShowWindowParam.eMask | ShowWindowParam.eBack;
                getnewguidepic((pic) =>
                {
                    go = ShowWindow(
                        "UILocal/Prefabs/UINewGuideGift", param);
                    if (go != null)
                        go.GetComponent<UINewGuideGift>().SetingUI(0, pic);
                });
            }
        }
        else if (type == UIWindowType.Combine)
        {
            // guide carries an item id here. With 0 nothing opens and null is returned.
            if (guide != 0)
            {
                if (onOpen != null)
                    onOpen();
                go = ShowWindow("UILocal/Prefabs/UIHeroEquip", param);

                if (go != null)
                {
                    UIHeroEquip hero = go.GetComponent<UIHeroEquip>();
                    if (hero != null)
                        hero.Init(0, 2, 0, new Item(guide, 1), null);
                }
            }
        }
        else if (type == UIWindowType.FirstCharge)
        {
            // Opened only while ChargeMoney is 0; otherwise nothing happens and null is returned.
            if (Singleton<MainPlayer>.Instance.ChargeMoney == 0)
            {
                if (onOpen != null)
                    onOpen();
                go = ShowWindow("UILocal/Prefabs/UIFirstCharge", param);
                if (go != null)
                {
                    UIFirstCharge controller = go.GetComponent<UIFirstCharge>();
                    controller.Init(true);
                }
            }
        }
        else if (type == UIWindowType.VIPGift)
        {
            if (onOpen != null)
                onOpen();
            // Recursive call with default arguments opens the store, then switches it to its VIP
            // page.
            go = ShowWindowByType(UIWindowType.Store);
            if (go != null)
            {
                UIStore uiStore = go.GetComponent<UIStore>();
                uiStore.ShowVIP();
            }
        }
        else if (type == UIWindowType.BuyStamina)
        {
            if (onOpen != null)
                onOpen();
            go = ShowBuyStamina(null);
        }
        else if (type == UIWindowType.ActivityQuest)
        {
            if (onOpen != null)
                onOpen();
            go = showActivityQuestUI(0);
        }
        else if (type == UIWindowType.Item)
        {
            if (onOpen != null)
                onOpen();
            go = ShowWindow("UILocal/Prefabs/BackPack/UIBackpack", param);
        }
        else if (type == UIWindowType.Mail)
        {
            if (onOpen != null)
                onOpen();
            if (windowParam == false)
                param = ShowWindowParam.eMask | ShowWindowParam.eBack;
            go = ShowWindow("UILocal/Prefabs/Mail/UIMailBox", param);
        }
        else if (type == UIWindowType.Activity)
        {
            // With no active activities an alert replaces the window. The default flags narrow to
            // mask only.
            if (Singleton<Main>.Instance.ActivityManager.m_ActivityInfoList.Count == 0)
            {
                ShowAlertMessage(Localization.Get("UI148063"));
            }
            else
            {
                if (onOpen != null)
                    onOpen();
                if (windowParam == false)
                    param = ShowWindowParam.eMask;
                go = ShowWindow("UILocal/Prefabs/Activity/UIActivity", param);
            }
        }
        else if (type == UIWindowType.ActivityShop)
        {
            // CheckShopID runs before the list count is read, so the emptiness test sees the
            // updated list.
            Singleton<MainPlayer>.Instance.m_ActivityShop.CheckShopID();
            if (Singleton<MainPlayer>.Instance.m_ActivityShop.m_ActivityShopList.Count == 0)
            {
                ShowAlertMessage(Localization.Get("UI148063"));
            }
            else
            {
                Singleton<MainPlayer>.Instance.m_ActivityShop.GetActivityShop(() =>
                {
                    if (onOpen != null)
                        onOpen();
                    go = ShowWindow("UILocal/Prefabs/Shop/UIActivityShop", param);
                });
            }
        }
        else if (type == UIWindowType.LevelGift)
        {
            if (!CommonData.Instance.IsVersionEnable(VersionControl.SpecialGift))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!Singleton<MainPlayer>.Instance.PlayerLevelGiftData.IsShowSpecialGiftBtn())
            {
                ShowAlertMessage(Localization.Get("UI230024"));//沒有禮物可領取
            }
            else
            {
                if (onOpen != null)
                    onOpen();
                go = ShowWindow("UILocal/Prefabs/UILimitGift", param);
            }
        }
        else if (type == UIWindowType.Ranking)
        {
            // The window opens from the ranking loader's callback, so the branch returns null.
            Singleton<MainPlayer>.Instance.GetRanking(1, true, true, () =>
                {
                    if (onOpen != null)
                        onOpen();
                    if (windowParam == false)
                        param = ShowWindowParam.eMask | ShowWindowParam.eBack;
                    go = ShowWindow("UILocal/Prefabs/Ranking/UIRanking", param);
                }, string.Empty);

        }
        else if (type == UIWindowType.FreeGem)
        {
            CUIWebService.RequestWithConnectUI("adcolony/checktime", string.Empty, true, true,
                (result) =>
                {
                    // Compares today's ad view count with the AdcolonyTimes setting, parsed with
                    // Int32.Parse, so that setting must be an integer string. Both outcomes show a
                    // dialog whose OK starts an ad view.
                    int times = result.jsonValue.Get<int>("times");
                    if (times < Int32.Parse(CommonData.Instance.GetSetting("AdcolonyTimes")))
                    {
                        string title = Localization.Get("UI180001").Replace("%gem", CommonData.Instance.GetSetting("AdcolonyGet"));
                        string content = Localization.Get("UI180002").Replace("%now", times.ToString()).Replace("^%total", CommonData.Instance.GetSetting("AdcolonyTimes"));
                        go = ShowDialog(string.Empty, string.Empty, title, content,
                            new EventDelegate(delegate ()
                           {
                               CDaemon<AdColonyMediator>.Instance.ShowV4VC();
                           }), null);
                    }
                    else
                    {
                        go = ShowDialog(string.Empty, string.Empty, string.Empty, Localization.Get("UI180004"),
                            new EventDelegate(delegate ()
                            {
                                CDaemon<AdColonyMediator>.Instance.ShowV4VC();
                            }), null);
                    }
                });

        }
        else if (type == UIWindowType.Option)
        {
            if (onOpen != null)
                onOpen();
			if (windowParam == false) 
			{
				param = ShowWindowParam.eMask;
			}
            go = ShowWindow("UILocal/Prefabs/UIOption", param);
        }
        else if (type == UIWindowType.PromoCode)
        {
            if (onOpen != null)
                onOpen();
            if (windowParam == false)
            {
                param = ShowWindowParam.eMask;
            }
            // Promo code reuses the option window and switches it to page 4 after opening.
            go = ShowWindow("UILocal/Prefabs/UIOption", param);
            if (go != null)
            {
                UIOption ui = go.GetComponent<UIOption>();
                ui.SetWindow(4);
            }
        }
        else if (type == UIWindowType.LoginGift)
        {
            // The login gift window is skipped entirely when the daily gift load reported an
            // error.
            if (Singleton<MainPlayer>.Instance.DailyGiftError == false)
            {
                if (onOpen != null)
                    onOpen();
                if (windowParam == false)
                    param = ShowWindowParam.eMask | ShowWindowParam.eBack;
                go = ShowWindow("UILocal/Prefabs/UILoginGift", param);
                
            }
        }
        else if (type == UIWindowType.HolyNight)
        {
            // Uses the first matching activity's value to set up the difficulty selection window.
            // An empty result shows an alert.
            List<Activity> mlist = Singleton<Main>.Instance.ActivityManager.GetActivityList(16, 0, 9002);
            if (mlist.Count > 0)
            {
                if (onOpen != null)
                    onOpen();
                go = ShowWindow("UILocal/Prefabs/Battle/UISelectDifficult", param);
                if (go != null)
                {
                    UISelectDifficult uiselect = go.GetComponent<UISelectDifficult>();
                    if (uiselect != null)
                        uiselect.Init(9002, mlist[0].m_iValue);
                }
            }
            else
                ShowAlertMessage(Localization.Get("UI1013"));
        }
        else if (type == UIWindowType.WorldBoss)
        {
            if (!CommonData.Instance.IsVersionEnable(VersionControl.WorldBoss))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "WorldBoss"))
                ShowSystemLock("WorldBoss");
            else
                Singleton<MainPlayer>.Instance.worldBossManager.GetWorldBoss(() =>
                {
                    if (onOpen != null)
                        onOpen();
                    if (windowParam == false)
                        param = ShowWindowParam.eMask | ShowWindowParam.eBack;
                    go = ShowWindow("UILocal/Prefabs/Boss/UIBossMain", param);
                });
        }
        else if (type == UIWindowType.FetterStage)
        {
            if (!CommonData.Instance.IsVersionEnable(VersionControl.Fetter))
                ShowAlertMessage(Localization.Get("UI1012")); //不開放
            else if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Fetter"))
                ShowSystemLock("Fetter");
            else
            {
                if (onOpen != null)
                    onOpen();
                if (windowParam == false)
                    param = ShowWindowParam.eMask | ShowWindowParam.eBack;
                // The window created here is not stored in go, so this branch returns null and
                // onRefresh is not attached.
                Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIFetterView", param);
            }
        }
        
        
        // onRefresh is attached only to windows created synchronously above; it runs when that
        // window's onClose callbacks run.
        if (onRefresh != null && go != null)
            go.GetComponent<CUIWindow>().onClose.Add(onRefresh);
        return go;
    }

    /// <summary>
    /// Loads the player's guide picture through CommonData.LoadWebTexture with a time three days
    /// ahead, then hands the texture to the callback. With an empty address the callback is never
    /// called.
    /// </summary>
    private void getnewguidepic(Action<Texture> a)
    {
        DateTime endtime = System.DateTime.Now;
        endtime = endtime.AddDays(3);
        string webaddr = Singleton<MainPlayer>.Instance.newguidepic1;
        if (webaddr != string.Empty)
            CommonData.Instance.LoadWebTexture(webaddr, endtime, (pic2) =>
            {
                a(pic2);
            });
    }

    #region ARAM
    /// <summary>
    /// Builds the ARAM rank or guild window from /allAramInit. A null map returns without alert or
    /// onOpen. The guild path rejects an empty sub-map or state 1 with the unlock-level alert, and
    /// state 2 with its own alert. Missing keys leave 0 or an empty log. A time of 0 or less shows
    /// UI20256 and opens nothing.
    /// </summary>
    void OnAramBack(Dictionary<string, object> dict, bool guild, System.Action onOpen)
    {
        int state = 0;
        Dictionary<string, object> data = null;
        List<object> ranking = null;
        if (dict == null)
            return;
        if (guild)
        {
            // Both sub-maps are read by indexer, so the response must contain the key for the
            // chosen mode.
            data = dict["Guild"] as Dictionary<string, object>;
            ranking = Singleton<MainPlayer>.Instance.aramManger.aramGuildRanking;
            if (data.ContainsKey("State"))
                state = Convert.ToInt32(data["State"]);
            if (data.Count == 0 || state == 1)
            {
                ShowAlertMessage(Localization.Get("UI20274").Replace("%level", Convert.ToString(CommonData.Instance.mSystemOpenLevelTable.GetValue<int>("AramGuild", "Level"))));
                return;
            }
            else if (state == 2)
            {
                ShowAlertMessage(Localization.Get("UI20338")); //上周未達排名
                return;
            }
        }
        else
        {
            data = dict["Aram"] as Dictionary<string, object>;
            ranking = Singleton<MainPlayer>.Instance.aramManger.aramNormalRanking;
        }
        int rank = 0;
        int group = 0;
        int score = 0;
        int time = 0;
        int CheerTime = 0;
        List<object> log = new List<object>();
        if (data.ContainsKey("Rank"))
            rank = Convert.ToInt32(data["Rank"]);
        if (data.ContainsKey("Group"))
        {
            group = Convert.ToInt32(data["Group"]);
            // For the normal mode, the group is also reported to quest type 24 as group + 1.
            if (guild == false)
                Singleton<MainPlayer>.Instance.QuestAddRecord(24, 0, (group + 1));
        }
        if (data.ContainsKey("Score"))
            score = Convert.ToInt32(data["Score"]);
        if (data.ContainsKey("Time"))
            time = Convert.ToInt32(data["Time"]);
        if (data.ContainsKey("Log"))
            log = (data["Log"] as List<object>);
        // The shared ranking list in aramManger is refilled to exactly three entries, padded with
        // null. A two-entry server list becomes [first, second, null].
        if (data.ContainsKey("Ranking"))
        {
            List<object> list = (data["Ranking"] as List<object>);
            ranking.Clear();
            if (list.Count > 0)
                ranking.Add(list[0]);
            else
                ranking.Add(null);
            if (list.Count > 1)
                ranking.Add(list[1]);
            else
                ranking.Add(null);
            if (list.Count > 2)
                ranking.Add(list[2]);
            else
                ranking.Add(null);
        }
        if (data.ContainsKey("CheerTime"))
            CheerTime = Convert.ToInt32(data["CheerTime"]);
        if (time <= 0)
        {
            ShowAlertMessage(Localization.Get("UI20256"));
            return;
        }
        if (onOpen != null)
            onOpen();
        if (guild)
        {
            // Both windows use fixed flags mask|back|topframe and ignore any param from
            // ShowWindowByType.
            GameObject go = ShowWindow("UILocal/Prefabs/PVP/UIAramGuild", ShowWindowParam.eMask | ShowWindowParam.eBack | ShowWindowParam.eTopframe);
            if (go != null)
            {
                UIAramGuild ui = go.GetComponent<UIAramGuild>();
                ui.SettingUI(rank, score, time, CheerTime, log);
            }
        }
        else
        {
            GameObject go = ShowWindow("UILocal/Prefabs/PVP/UIAramRank", ShowWindowParam.eMask | ShowWindowParam.eBack | ShowWindowParam.eTopframe);
            if (go != null)
            {
                UIAramRank ui = go.GetComponent<UIAramRank>();
                ui.SettingUI(rank, score, time, log, group);
            }
        }

    }
    #endregion

    /// <summary> 顯示一般視窗 </summary>
    public GameObject ShowWindow(string path, bool mask = true, bool backBtn = true, bool topFrame = true, bool has3DObject = false)
    {
        ShowWindowParam param = ShowWindowParam.eNone;
        if (mask)
            param |= ShowWindowParam.eMask;
        if (backBtn)
            param |= ShowWindowParam.eBack;
        if (topFrame)
        {
            param |= ShowWindowParam.eTopframe;
            param |= ShowWindowParam.eMenu;
        }
        if (has3DObject)
            param |= ShowWindowParam.eHas3DObject;
        return ShowWindow(path, param);
    }

    /// <summary>
    /// Paths in the repeat list pass. Other paths are refused if they are the current top path or
    /// are still closing. Opening the quest window twice in a row therefore returns null the second
    /// time.
    /// </summary>
    bool _CheckOpenWindow(string path)
    {
        if (m_listRepeatWindow.Contains(path))
            return true;
        if (path != LastPath() && !m_ClosingWindow.Contains(path))
            return true;
        return false;
    }

    //關閉中的視窗
    List<string> m_ClosingWindow = new List<string>();
    /// <summary>
    /// Central open routine; returns the new window, or null when the path is refused, the prefab
    /// or parent is missing, or the prefab has no CUIWindow.
    /// </summary>
    public GameObject ShowWindow(string path, ShowWindowParam param, GameObject parent = null)
    {
        if (_CheckOpenWindow(path))
        {
            // Cancels lobby pathfinding and locks the joystick before any window opens, even if
            // the open then fails.
            if (Singleton<MainPlayer>.Instance._newLobbyTempControl)
            {
                // 防止打開菜單時人物移動
                if (UILobby.Instance != null)
                {
                    UILobby.Instance.CancelPathFind();
                    UILobby.Instance.LockJoyStick();
                }
            }
            if (parent == null)
            {
                parent = GetUICamera();
            }
            GameObject load = (GameObject)Resources.Load(path);
            if (parent != null && load != null)
            {
                // 比對UIGroup，把同一個Group之前的UI關掉
                if (GetUIGroup(path) != 0 && GetUIGroup(path) == GetUIGroup(LastPath()))
                {
                    CloseLastWindow();
                }

                GameObject go = NGUITools.AddChild(parent, load);
                UIPanel panel = go.GetComponent<UIPanel>();
                if (panel == null) panel = go.AddComponent<UIPanel>();
                // Depth comes from the count before adding. The first window in the lobby is 120
                // and the second 135.
                panel.depth = m_listWindow.Count * mDepthBuffer + mDepth;

                CUIWindow ui = go.GetComponent<CUIWindow>();
                if (ui != null)
                {
                    ui.Depth = panel.depth;
                    ui.Has3DObject = (param & ShowWindowParam.eHas3DObject) == ShowWindowParam.eHas3DObject;
                    // Windows without 3D content move to z -1000. Windows with it keep the
                    // prefab's position so models render in front of the UI.
                    if (!ui.Has3DObject)
                        go.transform.localPosition = new Vector3(0f, 0f, -m3DBuffer);
                    //____________________________
                    //灰色幻燈片 ,開啟後打開遮罩幻燈片
                    ui.ShowMask = (param & ShowWindowParam.eMask) == ShowWindowParam.eMask;
                    // The mask is created lazily and then placed at the window's mask depth and z.
                    // It tracks the newest masked window, and onClose moves it back to the parent.
                    if (ui.ShowMask)
                    {
                        _ShowMask();
                        _MaskDepth(ui.GetMaskDepth());
                        _MaskZOrder(ui.transform.localPosition.z);
                    }

                    // GetWindow runs before the add, so this catches a path already open lower in
                    // the stack. The index is only set when it is still 0.
                    if (GetWindow(path) != null || (param & ShowWindowParam.eBlockMenu) == ShowWindowParam.eBlockMenu)
                    {
                        if (m_iBlockMenuIndex == 0)
                            m_iBlockMenuIndex = m_listWindow.Count + 1;
                    }

                    //打開新視窗
                    if (m_listWindow.Count > 0)
                    {
                        CUIWindow lastWindow = m_listWindow[m_listWindow.Count - 1];
                        if (lastWindow != null)
                        {
                            // The current top window's onNewWindow callbacks run before the new
                            // one becomes its child.
                            foreach (var i in lastWindow.onNewWindow)
                            {
                                if (i != null)
                                    i();
                            }
                        }
                        // Parent is the window on top at open time. onClose restores this window
                        // even if the stack has since changed.
                        ui.m_Parent = lastWindow;
                    }
                    m_listWindow.Add(ui);

                    if (ui.StopParentBackgroundSound && ui.m_Parent != null)
                        ui.m_Parent.StopBackgroundSound();

                    //______________________
                    //最上方框
                    ui.ShowBackButton = (param & ShowWindowParam.eBack) == ShowWindowParam.eBack;
                    // Chrome callbacks get the new window's flags and panel depth.
                    if (m_fnShowBackButton != null)
                        m_fnShowBackButton(ui.ShowBackButton, panel.depth);

                    ui.ShowTopFrame = (param & ShowWindowParam.eTopframe) == ShowWindowParam.eTopframe;
                    if (m_fnShowTopFrame != null)
                        m_fnShowTopFrame(ui.ShowTopFrame, panel.depth);

                    //選項
                    ui.ShowMenu = (param & ShowWindowParam.eMenu) == ShowWindowParam.eMenu;
                    if (m_fnShowMenu != null)
                    {
                        // The menu flag is passed through only when m_iBlockMenuIndex is nonzero
                        // and greater than the window count after the add. In every other case the
                        // callback gets false.
                        bool block = m_iBlockMenuIndex != 0 && m_iBlockMenuIndex > m_listWindow.Count ? false : true;	//mIndex < m_listWindow.count->block 
                        m_fnShowMenu(ui.ShowMenu && !block, panel.depth);
                    }

                    // Done on every open; ShowBackground itself returns early outside the lobby
                    // scene or when the background already exists.
                    ShowBackground();

                    //init window
                    ui.Initialize();
                    ui.TweenOpen();

                    ui.onClose.Add(() =>
                    {
                        // Checked before the removal: with the index at 3 and three windows open,
                        // closing the top one resets the block.
                        if (m_iBlockMenuIndex >= m_listWindow.Count)
                            m_iBlockMenuIndex = 0;

                        m_listWindow.Remove(ui);

                        // Tweened windows that stay alive after closing are recorded so the same
                        // path cannot reopen until onDestroy.
                        if (ui.TweenAnimation && !ui.RemoveOnClose && !m_ClosingWindow.Contains(path))
                            m_ClosingWindow.Add(path);

                        // Mask and background are destroyed only if this close left the stack
                        // empty.
                        _HideMask(ui);
                        _HideBackground(ui);

                        if (ui.m_Parent != null)
                        {
                            ui.m_Parent.Show();
                            if (m_fnShowTopFrame != null)
                                m_fnShowTopFrame(ui.m_Parent.ShowTopFrame, ui.m_Parent.GetUIDepth());
                            if (m_fnShowBackButton != null)
                                m_fnShowBackButton(ui.m_Parent.ShowBackButton, ui.m_Parent.GetUIDepth());

                            if (m_fnShowMenu != null)
                            {
                                bool block = m_iBlockMenuIndex != 0 && m_iBlockMenuIndex > m_listWindow.Count ? false : true;
                                m_fnShowMenu(ui.m_Parent.ShowMenu && !block, ui.m_Parent.GetUIDepth());
                            }
                            // The mask returns to the parent's mask depth and z, even if the
                            // parent did not show a mask itself.
                            _MaskDepth(ui.m_Parent.GetMaskDepth());
                            _MaskZOrder(ui.m_Parent.transform.localPosition.z);
                        }

                        if (m_listWindow.Count == 0 && m_fnLastWindow != null)
                            m_fnLastWindow();
                    });
                    // Destruction clears the closing block and tells the new top window a
                    // sub-window is gone. The second Remove does nothing if onClose already ran.
                    ui.onDestroy.Add(() =>
                    {
                        m_listWindow.Remove(ui);
                        m_ClosingWindow.Remove(path);
                        if (m_listWindow.Count > 0)
                            m_listWindow[m_listWindow.Count - 1].OnSubWindowDestroy();
                    });

                    // 因應打開UI時有換場景 
                    if (m_fnWindowCreated != null)
                    {
                        // One-shot hook: it receives the first window created after being set,
                        // then is cleared.
                        m_fnWindowCreated(ui);
                        m_fnWindowCreated = null;
                    }
                    // 在戰鬥場景打開的UI，強制排序為7
                    if (Singleton<BattleInfo>.Instance != null && Singleton<BattleInfo>.Instance.inBattle)
                    {
                        // In battle every child panel, inactive ones included, gets sorting order
                        // 7 so the window draws over battle rendering.
                        List<UIPanel> listPanel = new List<UIPanel>();
                        go.GetComponentsInChildren(true, listPanel);
                        for (int i = 0, imax = listPanel.Count; i < imax; ++i)
                            listPanel[i].sortingOrder = 7;
                    }

                    return go;
                }
                // Prefabs without a CUIWindow are destroyed right after creation and the call
                // returns null.
                UnityEngine.Object.Destroy(go);
            }
        }
        return null;
    }
    /// <summary>
    /// Only ever moves a panel further in the requested direction. Show raises it to at least depth
    /// + 17, and hide lowers it to at most depth - 2. With depth 150, a panel at 100 becomes 167 on
    /// show; a panel at 200 stays.
    /// </summary>
    public static void SetPanelDepth(UIPanel panel, bool show, int depth)
    {
        if (show)
        {
            int d = depth + mDepthBuffer + 2;
            if (d > panel.depth)
            {
                panel.depth = d;
            }
        }
        else
        {
            int d = depth - 2;
            if (d < panel.depth)
            {
                panel.depth = d;
            }
        }
    }
    /// <summary>
    /// Set by outside code before opening a window that belongs to a scene switch; ShowWindow
    /// clears it after one use.
    /// </summary>
    public System.Action<CUIWindow> m_fnWindowCreated;
    //_________________灰色幻燈片
    public void ShowBackground()
    {
		if (Application.loadedLevelName != "LobbyScene3D")
			return;
        if (m_uiBackground == null)
        {
            GameObject parent = GetUICamera();
            if (parent != null)
            {
                m_uiBackground = NGUITools.AddChild(parent, (GameObject)Resources.Load("UILocal/HUD/Background", typeof(GameObject)));
                UIPanel panel = m_uiBackground.GetComponent<UIPanel>();
                if (panel != null) panel.depth = mDepth - mDepthBuffer;
            }
        }
    }
    /// <summary>
    /// Destroys the background only when the stack has just become empty; the window argument is
    /// not read.
    /// </summary>
    void _HideBackground(CUIWindow ui)
    {
        // 最後一個UI被關閉 ===> 關掉背景幻燈片
        if (m_listWindow.Count == 0 && m_uiBackground != null)
        {
            UnityEngine.Object.Destroy(m_uiBackground);
            m_uiBackground = null;
        }
    }


    /// <summary>
    /// Creates the mask once under the UI camera; depth and z are set afterwards by _MaskDepth and
    /// _MaskZOrder.
    /// </summary>
    private void _ShowMask()
    {
        if (m_uiMask == null)
        {
            GameObject parent = GetUICamera();
            if (parent != null)
            {
                m_uiMask = NGUITools.AddChild(parent, (GameObject)Resources.Load("UILocal/HUD/Background_Mask", typeof(GameObject)));
            }
        }
    }
    private void _MaskDepth(int depth)
    {
        if (m_uiMask != null)
        {
            UIPanel p = m_uiMask.GetComponent<UIPanel>();
            if (p != null)
            {
                p.depth = depth;
            }
        }
    }

    private void _MaskZOrder(float z)
    {
        if (m_uiMask != null)
        {
            // Keeps x and y and changes only z, so the mask sits at the same depth in 3D as its
            // window.
            m_uiMask.transform.localPosition = new Vector3(m_uiMask.transform.localPosition.x, m_uiMask.transform.localPosition.y, z);
        }
    }
    /// <summary>
    /// Same empty-stack rule as the background. Called with null from alerts, where the window
    /// argument is not needed.
    /// </summary>
    void _HideMask(CUIWindow ui)
    {
        // 最後一個UI被關閉 ===> 關掉遮罩幻燈片
        if (m_listWindow.Count == 0 && m_uiMask != null)
        {
            UnityEngine.Object.Destroy(m_uiMask);
            m_uiMask = null;
        }
    }
    /// <summary> 尋找最後一個出現的該視窗 </summary>
    public CUIWindow GetWindow(string path)
    {
        for (int i = m_listWindow.Count - 1; i >= 0; --i)
        {
            if (m_listWindow[i].GetPath() == path)
                return m_listWindow[i];
        }
        return null;
    }
    /// <summary>
    /// Only drops the window from the stack; no close handlers run and nothing is destroyed.
    /// </summary>
    public void RemoveWindow(CUIWindow ui)
    {
        m_listWindow.Remove(ui);
    }

    /// <summary>
    /// Empties the stack without closing windows or removing the mask and background.
    /// </summary>
    public void Clear()
    {
        m_listWindow.Clear();
    }
    public CUIWindow LastWindow()
    {
        if (m_listWindow.Count > 0)
            return m_listWindow[m_listWindow.Count - 1];
        else
            return null;
    }
    /// <summary>
    /// Returns string.Empty for an empty stack, which GetUIGroup maps to group 0.
    /// </summary>
    public string LastPath()
    {
        CUIWindow wnd = LastWindow();
        if (wnd != null)
            return wnd.GetPath();
        else
            return string.Empty;
    }

    public int getWindowCount()
    {
        return m_listWindow.Count;
    }

    /// <summary>
    /// Reads the panel depth of the top window, or 0 when none is open.
    /// </summary>
    public int lastWindowDepth()
    {
        CUIWindow wnd = LastWindow();
        if (wnd != null)
            return wnd.GetComponent<UIPanel>().depth;
        else
            return 0;
    }
    /// <summary>
    /// Hides the top window unless its path equals the given one. With the default "" any top
    /// window is hidden.
    /// </summary>
    public void HideLastWindow(string path = "")
    {
        CUIWindow wnd = LastWindow();
        if (wnd != null && path != wnd.GetPath())
            wnd.Hide();
    }
    /// <summary>
    /// Removes and destroys the top window without its close tween or onClose handlers; the
    /// onDestroy handler still runs. It needs a non-empty stack because wnd is not null-checked.
    /// </summary>
    public void CloseLastWindow()
    {
        CUIWindow wnd = LastWindow();
        m_listWindow.Remove(wnd);
        UnityEngine.Object.Destroy(wnd.gameObject);
    }

    /// <summary>
    /// Back action. The lobby mission arrow is turned off first, even when undo is disabled. A
    /// close-menu hook takes priority. A top window still tweening ignores the request. With no
    /// window outside the init scene, battle and the guide, an exit dialog that quits the
    /// application is shown.
    /// </summary>
    public void UndoLastWindow()
    {
        if (UILobby.Instance != null)
            UILobby.Instance.MissionDirect(false);
        if (!m_bUndo)
            return;
        if (m_fnCloseMenu != null)
        {
            m_fnCloseMenu();
            return;
        }

        CUIWindow wnd = LastWindow();

        if (wnd != null)
        {
            if (wnd.IsTween)
                return;

            wnd.OnUndo();
        }
        else if (Application.loadedLevelName != "InitScene" && Singleton<BattleInfo>.Instance.inBattle == false &&
            Singleton<NewGuide>.Instance.IsNewGuide() == false)
        {
            string content = string.Empty;
            GameObject go = ShowDialog(string.Empty, string.Empty, content, Localization.Get("LS6"),
                new EventDelegate(delegate ()
            {
                Application.Quit();
            }), null);
            if (go != null)
                go.GetComponent<WindowDialog>().SetExit();
        }
    }

    /// <summary>
    /// Puts every registered panel one below the mask so they are hidden behind it. The mask must
    /// exist, since m_uiMask is dereferenced directly.
    /// </summary>
    public void HideTopZshift()
    {
        UIPanel p = m_uiMask.GetComponent<UIPanel>();
        if (p != null)
        {
            foreach (var i in m_listpanel)
            {
                i.depth = p.depth - 1;
            }
        }
    }

    /// <summary>
    /// Puts registered panels two above the mask so they show in front of it; the mask must exist.
    /// </summary>
    public void ShowTopZshift()
    {
        UIPanel p = m_uiMask.GetComponent<UIPanel>();
        if (p != null)
        {
            foreach (var i in m_listpanel)
            {
                i.depth = p.depth + 2;
            }
        }
    }

    /// <summary>
    /// Expands inline tags. Each pass repeats until no opening marker has a later '&gt;'.
    /// "&lt;$id&gt;" becomes the localized text of id. The other tags are removed and their value
    /// fills a placeholder. "Reach %rank &lt;~5&gt;" becomes "Reach 5 ". The "$" pass runs first,
    /// so localized text may still contain tags for the later passes.
    /// </summary>
    public string ParseUIContentTag(string sText)
    {
        while (true)
        {
            //英雄id
            int beginIndex = sText.IndexOf("<$");
            int endIndex = beginIndex != -1 ? sText.IndexOf(">", beginIndex) : -1;
            if (beginIndex != -1 && endIndex != -1)
            {
                string tempText = sText.Substring(beginIndex, endIndex - beginIndex + 1);
                string id = sText.Substring(beginIndex + 2, endIndex - (beginIndex + 2));
                // String.Replace swaps every copy of the whole tag, so repeated identical tags are
                // handled in one loop turn.
                sText = sText.Replace(tempText, Localization.Get(id));
            }
            else
                break;
        }
        while (true)
        {
            //需求等級
            int beginIndex = sText.IndexOf("<~");
            int endIndex = beginIndex != -1 ? sText.IndexOf(">", beginIndex) : -1;
            if (beginIndex != -1 && endIndex != -1)
            {
                string tempText = sText.Substring(beginIndex, endIndex - beginIndex + 1);
                string rank = sText.Substring(beginIndex + 2, endIndex - (beginIndex + 2));
                sText = sText.Replace(tempText, string.Empty);
                sText = sText.Replace("%rank", rank);
            }
            else
                break;
        }
        while (true)
        {
            //姓名
            int beginIndex = sText.IndexOf("<#");
            int endIndex = beginIndex != -1 ? sText.IndexOf(">", beginIndex) : -1;
            if (beginIndex != -1 && endIndex != -1)
            {
                string tempText = sText.Substring(beginIndex, endIndex - beginIndex + 1);
                string playername = sText.Substring(beginIndex + 2, endIndex - (beginIndex + 2));
                sText = sText.Replace(tempText, string.Empty);
                sText = sText.Replace("%playername", playername);
            }
            else
                break;
        }
        while (true)
        {
            //公會姓名
            int beginIndex = sText.IndexOf("<@");
            int endIndex = beginIndex != -1 ? sText.IndexOf(">", beginIndex) : -1;
            if (beginIndex != -1 && endIndex != -1)
            {
                string tempText = sText.Substring(beginIndex, endIndex - beginIndex + 1);
                string guildname = sText.Substring(beginIndex + 2, endIndex - (beginIndex + 2));
                sText = sText.Replace(tempText, string.Empty);
                sText = sText.Replace("%guildname", guildname);
            }
            else
                break;
        }
        while (true)
        {
            //等級
            int beginIndex = sText.IndexOf("<^");
            int endIndex = beginIndex != -1 ? sText.IndexOf(">", beginIndex) : -1;
            if (beginIndex != -1 && endIndex != -1)
            {
                string tempText = sText.Substring(beginIndex, endIndex - beginIndex + 1);
                string level = sText.Substring(beginIndex + 2, endIndex - (beginIndex + 2));
                // "<^n>" needs a numeric level id; Convert.ToInt32 throws otherwise. The level's
                // name id is localized into "%level".
                string levelname = CommonData.Instance.mLevelTable.GetValue<string>(Convert.ToInt32(level), "LevelNameID");
                sText = sText.Replace(tempText, string.Empty);
                sText = sText.Replace("%level", Localization.Get(levelname));
            }
            else
                break;
        }
        while (true)
        {
            //文字
            int beginIndex = sText.IndexOf("<*");
            int endIndex = beginIndex != -1 ? sText.IndexOf(">", beginIndex) : -1;
            if (beginIndex != -1 && endIndex != -1)
            {
                string tempText = sText.Substring(beginIndex, endIndex - beginIndex + 1);
                string input = sText.Substring(beginIndex + 2, endIndex - (beginIndex + 2));
                sText = sText.Replace(tempText, string.Empty);
                sText = sText.Replace("%string", input);
            }
            else
                break;
        }
        return sText;
    }

    /// <summary>
    /// Clips a window's particle and model effects to a panel. When a tweened CUIWindow is given,
    /// the work waits until its onOpen callbacks run so the panel has its final size; otherwise the
    /// coroutine starts now.
    /// </summary>
    public void SetSoftClipSfx(UIPanel panel, CUIWindow window = null, bool IsCuiwindow = true, UIPanel TargetPanel = null)
    {
        if (IsCuiwindow && window != null && window.TweenAnimation)
            window.onOpen.Add(() =>
            {
                StartCoroutine(SetSfx(panel, TargetPanel));
            });
        else
            StartCoroutine(SetSfx(panel, TargetPanel));
    }

    /// <summary>
    /// depth -1 means the top window's depth, which needs a non-empty stack. Other values are used
    /// as absolute depths.
    /// </summary>
    public void ShowTopFrame(bool showframe, int depth = -1)
    {
        if (depth == -1)
            depth = LastWindow().Depth;
        if (m_fnShowTopFrame != null)
            m_fnShowTopFrame(showframe, depth);
    }
    /// <summary>
    /// Unlike ShowTopFrame, an explicit depth here is relative and has mDepth added; -1 takes the
    /// top window's absolute depth.
    /// </summary>
    public void ShowMenu(bool showmenu, int depth = -1)
    {
        if (depth == -1)
            depth = LastWindow().Depth;
        else
            depth += mDepth;
        if (m_fnShowMenu != null)
            m_fnShowMenu(showmenu, depth);
    }
    /// <summary>
    /// After 0.05 s, computes the clip rectangle of targetPanel, or of Panel when none is given, in
    /// world space. The centre is the clip region offset through the transform, and the extents are
    /// half the view size run through TransformVector. Effects under Panel are then switched to
    /// screen-cutoff shaders whose "_ScreenSize" is (minX, minY, maxX, maxY).
    /// </summary>
    private IEnumerator SetSfx(UIPanel Panel, UIPanel targetPanel = null)
    {
        yield return new WaitForSeconds(0.05f);

        Transform panelTrans = null;
        Vector3 panelViewSize = Vector3.zero;
        Vector3 panelWorldPos = Vector3.zero;

        if (Panel == null)
            yield break;

        if (targetPanel != null)
        {
            if (Panel == null)
                yield break;
            panelTrans = targetPanel.transform;
            panelViewSize = targetPanel.GetViewSize() * 0.5f;
            // A clip centre of (1, 2) with half size (3, 1) yields a "_ScreenSize" of (-2, 1, 4,
            // 3).
            panelWorldPos = panelTrans.TransformPoint(
                    targetPanel.baseClipRegion.x +
                    targetPanel.clipOffset.x,
                    targetPanel.baseClipRegion.y +
                    targetPanel.clipOffset.y, 0);
        }
        else
        {
            if (Panel == null)
                yield break;

            panelTrans = Panel.transform;
            panelViewSize = Panel.GetViewSize() * 0.5f;
            panelWorldPos = panelTrans.TransformPoint(
                    Panel.baseClipRegion.x +
                    Panel.clipOffset.x,
                    Panel.baseClipRegion.y +
                    Panel.clipOffset.y, 0);
        }

        Vector3 panelScael = panelTrans.lossyScale;

        panelViewSize = panelTrans.TransformVector(panelViewSize);

        float panelViewExtX = panelViewSize.x;
        float panelViewExtY = panelViewSize.y;

        // These local offsets stay 0, so the rectangle depends only on the world centre and
        // extents.
        float panelViewLocalPosX = 0f;
        float panelViewLocalPosY = 0f;


        float posx = panelWorldPos.x;
        float posy = panelWorldPos.y;

        Shader particle_add = Shader.Find("Mobile/Particles/ScreenCutoff_Particle");
        Shader particle_alpha = Shader.Find("Particles/ScreenCutoff_AlphaBlendedPremultiply");
        Shader particle_alphaBlended = Shader.Find("Mobile/Particles/ScreenCutoff_AlphaBlended");
        Shader model_cut_out = Shader.Find("Effects/Distortion/Free/CutOutCullOff_ScreenCutoff");
        Shader cutoff = Shader.Find("Toon Shader/ScreenCutoff_Toon");

        // The shared field lists are filled on each run, so two SetSfx coroutines running at once
        // use the same lists.
        Panel.GetComponentsInChildren<ParticleSystem>(true, particlel);
        Panel.GetComponentsInChildren<MeshRenderer>(true, meshrender);
        Panel.GetComponentsInChildren<SkinnedMeshRenderer>(true, skinmeshrender);

        for (int i = 0, max = particlel.Count; i < max; i++)
        {
            ParticleSystem particle = particlel[i];

            // Each recognised particle shader maps to its cutoff version by name; shaders not
            // listed keep their material unchanged. Renderer.material gives the renderer its own
            // material instance, so shared materials are not altered.
            if (particle.renderer.material.shader.name == "Mobile/Particles/Additive")
            {
                particle.renderer.material.shader = particle_add;
                particle.renderer.material.SetVector("_ScreenSize", new Vector4(-panelViewExtX + panelViewLocalPosX + posx, -panelViewExtY + panelViewLocalPosY + posy, panelViewExtX + panelViewLocalPosX + posx, panelViewExtY + panelViewLocalPosY + posy));
            }
            else if (particle.renderer.material.shader.name == "Particles/Additive")
            {
                particle.renderer.material.shader = particle_add;
                particle.renderer.material.SetVector("_ScreenSize", new Vector4(-panelViewExtX + panelViewLocalPosX + posx, -panelViewExtY + panelViewLocalPosY + posy, panelViewExtX + panelViewLocalPosX + posx, panelViewExtY + panelViewLocalPosY + posy));
            }
            else if (particle.renderer.material.shader.name == "Mobile/Particles/Alpha Blended")
            {
                particle.renderer.material.shader = particle_alphaBlended;
                particle.renderer.material.SetVector("_ScreenSize", new Vector4(-panelViewExtX + panelViewLocalPosX + posx, -panelViewExtY + panelViewLocalPosY + posy, panelViewExtX + panelViewLocalPosX + posx, panelViewExtY + panelViewLocalPosY + posy));
            }
            else if (particle.renderer.material.shader.name == "Particles/Alpha Blended")
            {
                particle.renderer.material.shader = particle_alphaBlended;
                particle.renderer.material.SetVector("_ScreenSize", new Vector4(-panelViewExtX + panelViewLocalPosX + posx, -panelViewExtY + panelViewLocalPosY + posy, panelViewExtX + panelViewLocalPosX + posx, panelViewExtY + panelViewLocalPosY + posy));
            }
            else if (particle.renderer.material.shader.name == "Particles/Alpha Blended Premultiply")
            {
                // The premultiplied case copies the material explicitly before swapping the
                // shader.
                particle.renderer.material = new Material(particle.renderer.material);
                particle.renderer.material.shader = particle_alpha;
                particle.renderer.material.SetVector("_ScreenSize", new Vector4(-panelViewExtX + panelViewLocalPosX + posx, -panelViewExtY + panelViewLocalPosY + posy, panelViewExtX + panelViewLocalPosX + posx, panelViewExtY + panelViewLocalPosY + posy));
            }

            SetParticleDepth setD = particle.GetComponent<SetParticleDepth>();
            if (setD != null)
            {
                // Particle depth helpers are pointed at Panel before Init; mesh helpers below only
                // get Init.
                setD.panel = Panel;
                setD.Init();
            }
        }

        for (int i = 0, max = meshrender.Count; i < max; i++)
        {
            MeshRenderer render = meshrender[i];

            if (render.material.shader.name == "Effects/Distortion/Free/CutOutCullOff")
            {
                render.renderer.material = new Material(render.renderer.material);
                render.renderer.material.shader = model_cut_out;
                render.renderer.material.SetVector("_ScreenSize", new Vector4(-panelViewExtX + panelViewLocalPosX + posx, -panelViewExtY + panelViewLocalPosY + posy, panelViewExtX + panelViewLocalPosX + posx, panelViewExtY + panelViewLocalPosY + posy));
                // A UV scroller on the same object gets the renderer's new material array so it
                // animates the replaced material.
                sfx_UV_Scroller uv = render.GetComponent<sfx_UV_Scroller>();
                if (uv != null)
                    uv.materials = render.renderer.materials;
            }

            SetParticleDepth setD = render.GetComponent<SetParticleDepth>();
            if (setD != null)
            {
                setD.Init();
            }
        }
        for (int i = 0, max = skinmeshrender.Count; i < max; i++)
        {
            SkinnedMeshRenderer render = skinmeshrender[i];

            for (int j = 0, jmax = render.renderer.materials.Length; j < jmax; j++)
            {
                // Every skinned material not already on the cutoff toon shader is rebuilt from the
                // renderer's first material with the cutoff shader.
                if (render.materials[j].shader.name != "Toon Shader/ScreenCutoff_Toon")
                {
                    render.renderer.materials[j] = new Material(render.renderer.material);
                    render.renderer.materials[j].shader = cutoff;
                    render.renderer.materials[j].SetVector("_ScreenSize", new Vector4(-panelViewExtX + panelViewLocalPosX + posx, -panelViewExtY + panelViewLocalPosY + posy, panelViewExtX + panelViewLocalPosX + posx, panelViewExtY + panelViewLocalPosY + posy));
                    sfx_UV_Scroller uv = render.GetComponent<sfx_UV_Scroller>();
                    if (uv != null)
                        uv.materials = render.renderer.materials;
                }
            }
            SetParticleDepth setD = render.GetComponent<SetParticleDepth>();
            if (setD != null)
            {
                setD.Init();
            }
        }
    }
    /// <summary> 道具取得/兌換 </summary>
    public void ShowItemDropGuideWindow(int guide, System.Action onOpen = null, String ItemID="0")
    {
        UIWindowType itemType = (UIWindowType)CommonData.Instance.mItemGuideTable.GetValue<int>(guide, "Guide");
        int GuideID = 0;
        if (itemType == UIWindowType.Combine)
        {
            GuideID = int.Parse(ItemID);
        }
        ShowWindowByType(itemType, onOpen, GuideID);
    }

    /// <summary> 設定关卡 </summary>
    public void SetEliteStageColor(UILabel label)
    {
        label.applyGradient = true;
        label.gradientTop = Color.green;
        label.gradientBottom = Color.green;
    }

    #region  content內容填入
    /// <summary>
    /// Rebuilds a label as separate cloned labels and inline icons at marker positions from
    /// CommonData.GetSplitDict. Text between markers wraps to the label width. Line-break markers
    /// start a new line; other markers insert an icon, a clone of the sprite template or a
    /// UITexture from Texture/Icon. Lines are then centred for Top and Center pivots, the original
    /// text is cleared, and the created objects are returned.
    /// </summary>
    public List<GameObject> ParseContent(UILabel label, UISprite sprite = null)
    {
        List<GameObject> go_list = new List<GameObject>();
        string text = label.text;
        //資料檢查 
        Dictionary<int, Dictionary<Transform, int>> line_transform = new Dictionary<int, Dictionary<Transform, int>>(); //每行下的每個物件
        SortedDictionary<int, SplitInfo> dict = new SortedDictionary<int, SplitInfo>();
        CommonData.Instance.GetSplitDict(text, ref dict);
        int mText_IndexStart = 0;
        int line_index = 0;
        Vector2 offset = Vector2.zero;
        // The x origin is the label's left edge for left and centre pivots; other pivots leave it
        // at 0. y starts at the label's position.
        if (label.pivot == UIWidget.Pivot.TopLeft || label.pivot == UIWidget.Pivot.Left)
            offset.x = label.transform.localPosition.x;
        else if (label.pivot == UIWidget.Pivot.Top || label.pivot == UIWidget.Pivot.Center)
            offset.x = label.transform.localPosition.x - (int)(label.width * 0.5f);
        offset.y = label.transform.localPosition.y;
        Vector2 start_pos = Vector2.zero;
        foreach (var kvp in dict)
        {
            int start = kvp.Key;
            int length = kvp.Value.m_iLength;
            // Takes the plain text between the previous marker's end and this marker's start. A
            // marker at the very start gives an empty string, which CalculateString skips.
            string content = text.Substring(mText_IndexStart, start - mText_IndexStart);
            mText_IndexStart = start + length;
            // CalculateString receives offset as its origin and start_pos as its running cursor
            // (its own parameters are named the other way round), and moves the cursor along.
            CalculateString(label, content, offset, ref go_list, ref line_index, ref line_transform, ref start_pos);

            if (kvp.Value.m_bChangeLine)
            {
                ChangeLine(label, ref line_index, ref start_pos);
                mText_IndexStart = start + length;
            }
            else
            {
                GameObject go = null;
                UIWidget widget = null;
                if (sprite != null)
                {
                    go = NGUITools.AddChild(label.transform.parent.gameObject, sprite.gameObject);
                    go.SetActiveSafe(true);
                    go_list.Add(go);
                    UISprite uisprite = go.GetComponent<UISprite>();
                    uisprite.pivot = UIWidget.Pivot.TopLeft;
                    uisprite.spriteName = kvp.Value.m_sSpriteName;
                    // The icon keeps its texture aspect at font height. A 64x32 texture with
                    // fontSize 20 becomes 40 wide and 20 high.
                    uisprite.width = uisprite.mainTexture.width * label.fontSize / uisprite.mainTexture.height;
                    uisprite.height = label.fontSize;

                    widget = uisprite;
                }
                else
                {
                    go = new GameObject("icon");
                    go.transform.parent = label.transform.parent;
                    go_list.Add(go);
                    UITexture uitexture = go.AddComponent<UITexture>();
                    uitexture.pivot = UIWidget.Pivot.TopLeft;
                    uitexture.mainTexture = (Texture)Resources.Load("Texture/Icon/" + kvp.Value.m_sSpriteName, typeof(Texture));
                    uitexture.depth = label.depth;
                    uitexture.width = uitexture.mainTexture.width * label.fontSize / uitexture.mainTexture.height;
                    uitexture.height = label.fontSize;

                    widget = uitexture;
                }

                go.transform.localPosition = new Vector3((int)(offset.x + start_pos.x), (int)(offset.y + start_pos.y), 0);
                // Icons are placed top-left at the cursor. For top pivots they are moved by half
                // the height difference, for left and centre pivots by the full difference.
                if (label.pivot == UIWidget.Pivot.TopLeft || label.pivot == UIWidget.Pivot.Top)
                    go.transform.localPosition += new Vector3(0, (int)((widget.height - label.fontSize) * 0.5f), 0);
                else if (label.pivot == UIWidget.Pivot.Left || label.pivot == UIWidget.Pivot.Center)
                    go.transform.localPosition += new Vector3(0, (widget.height - label.fontSize), 0);
                go.transform.localScale = Vector3.one;

                if (!line_transform.ContainsKey(line_index))
                    line_transform.Add(line_index, new Dictionary<Transform, int>());
                line_transform[line_index].Add(widget.transform, widget.width);

                // If the icon fits in the remaining width the cursor moves past it. Otherwise the
                // cursor moves to a new line and starts at the icon's width.
                if (widget.width <= label.width - start_pos.x)
                {
                    start_pos.x += widget.width;
                }
                else
                {
                    //再換行
                    ChangeLine(label, ref line_index, ref start_pos);
                    start_pos.x = widget.width;
                }
            }
        }
        // Text after the last marker, or the whole text when there are no markers.
        string content_2 = text.Substring(mText_IndexStart, text.Length - mText_IndexStart);
        CalculateString(label, content_2, offset, ref go_list, ref line_index, ref line_transform, ref start_pos);
        if (label.pivot == UIWidget.Pivot.Top || label.pivot == UIWidget.Pivot.Center)
        {
            foreach (var kvp in line_transform)
            {
                int total = 0;
                foreach (var sub in kvp.Value)
                {
                    total += sub.Value;
                }
                int x = (int)((label.width - total) * 0.5f);
                foreach (var sub in kvp.Value)
                {
                    sub.Key.localPosition += new Vector3(x, 0, 0);
                }
            }
        }
        int z = 0;
        if (label.pivot == UIWidget.Pivot.TopLeft || label.pivot == UIWidget.Pivot.Top)
            z = 0;
        else if (label.pivot == UIWidget.Pivot.Left || label.pivot == UIWidget.Pivot.Center)
        {
            // For left and centre pivots everything moves up by half the block height. Three lines
            // at fontSize 20 with spacingY 4 give 68, so the shift is 34.
            int y = (line_transform.Count * label.fontSize) + ((line_transform.Count - 1) * label.spacingY);
            z = (int)(y * 0.5f);
        }
        foreach (var kvp in line_transform)
        {
            foreach (var sub in kvp.Value)
            {
                sub.Key.localPosition += new Vector3(0, z, 0);
            }
        }

        label.text = string.Empty;
        if (sprite != null)
        {
            // The sprite template is destroyed after all clones are made, so it can only be used
            // for one call.
            Object.Destroy(sprite.gameObject);
        }

        return go_list;
    }

    /// <summary>
    /// Opens the activity quest window only when the player's record holds the id, with mask only,
    /// and passes the sub id to Init; otherwise returns null.
    /// </summary>
    public GameObject showActivityQuestUI(int ID, int SubID = 0)
    {
        ActivityQuestMain data = null;
        if (Singleton<MainPlayer>.Instance.activityQuestRecord.ActivityQuestMap.ContainsKey(ID))
        {
            data = Singleton<MainPlayer>.Instance.activityQuestRecord.ActivityQuestMap[ID];
        }
        if (data != null)
        {
            GameObject go = ShowWindow("UILocal/Prefabs/ActivityQuest/UIActivityQuest", true, false, false, false);
            if (go != null)
            {
                UIActivityQuest ui = go.GetComponent<UIActivityQuest>();
                ui.Init(data, SubID);
                return go;
            }
        }
        return null;
    }


    /// <summary>
    /// Moves the cursor to the start of the next line, down by fontSize plus spacingY, and bumps
    /// the line index.
    /// </summary>
    void ChangeLine(UILabel label, ref int line, ref Vector2 offset)
    {
        offset.x = 0;
        offset.y -= label.fontSize + label.spacingY;
        ++line;
    }

    /// <summary>
    /// Places content starting at the cursor, using the longest prefix that fits the remaining
    /// width, where i counts characters dropped from the end. If the width is 100, the cursor 70
    /// and each character 10 wide, "abcd" places "abc" and wraps "d" to the next line. If no prefix
    /// fits, it moves to a new line and tries the whole string again.
    /// </summary>
    void CalculateString(UILabel label, string content, Vector2 start_pos, ref List<GameObject> list, ref int line, ref Dictionary<int, Dictionary<Transform, int>> line_transform, ref Vector2 offset)
    {
        if (string.IsNullOrEmpty(content))
            return;
        for (int i = 0; i < content.Length; ++i)
        {
            // UpdateNGUIText loads the label's font settings into NGUIText so CalculatePrintedSize
            // measures with them.
            label.UpdateNGUIText();
            Vector2 size = NGUIText.CalculatePrintedSize(content.Substring(0, content.Length - i));
            if (size.x <= label.width - offset.x)
            {
                // The new label is positioned at the middle of the measured text, half its width
                // past the origin plus cursor.
                int x = (int)(start_pos.x + offset.x) + (int)(size.x * 0.5f);
                int y = (int)(start_pos.y + offset.y);
                if (label.pivot == UIWidget.Pivot.Left || label.pivot == UIWidget.Pivot.Center)
                    y -= (int)(label.fontSize * 0.5f);
                UILabel l = CreateLabel(label, x, y, content.Substring(0, content.Length - i), ref list);
                if (!line_transform.ContainsKey(line))
                    line_transform.Add(line, new Dictionary<Transform, int>());
                line_transform[line].Add(l.transform, (int)size.x);
                offset.x += size.x;
                // A nonzero i means the text was cut, so the remainder continues on the next line
                // through recursion.
                if (i > 0)
                {
                    ChangeLine(label, ref line, ref offset);
                    CalculateString(label, content.Substring(content.Length - i, i), start_pos, ref list, ref line, ref line_transform, ref offset);
                }
                return;
            }
        }
        ChangeLine(label, ref line, ref offset);
        CalculateString(label, content, start_pos, ref list, ref line, ref line_transform, ref offset);
    }

    /// <summary>
    /// Clones the template label under the same parent, moves it and replaces its text; the clone
    /// is added to the caller's list.
    /// </summary>
    UILabel CreateLabel(UILabel label, int x, int y, string content, ref List<GameObject> list)
    {
        GameObject go = NGUITools.AddChild(label.transform.parent.gameObject, label.gameObject);
        go.transform.localPosition = new Vector3(x, y, 0);
        list.Add(go);

        UILabel _label = go.GetComponent<UILabel>();
        _label.text = content;

        return _label;
    }
    #endregion

    #region 戰力顯示
    /// <summary>
    /// At most one force display exists; ShowForce destroys the previous one first.
    /// </summary>
    GameObject goForce;
    /// <summary>
    /// Recomputes the hero's power before showing the change from old; unknown hero ids do nothing.
    /// </summary>
    public void ShowHeroForce(int old, int heroID)
    {
        Hero hero = Singleton<MainPlayer>.Instance.GetHeroByID(heroID);
        if (hero != null)
        {
            hero.RefreshPower();
            ShowForce(old, hero.Power);
        }
    }
    /// <summary>
    /// Shows the old-to-new power effect at alert depth (mDepth + 701) and z -1000, replacing any
    /// display still shown.
    /// </summary>
    public void ShowForce(int old, int power)
    {
        if (goForce != null)
        {
            Destroy(goForce);
            goForce = null;
        }
        GameObject forceeffect = NGUITools.AddChild(GetUICamera(),
            (GameObject)Resources.Load("UILocal/Prefabs/UIForce", typeof(GameObject)));

        if (forceeffect != null)
        {
            forceeffect.transform.localPosition = new Vector3(0f, 0f, -m3DBuffer);
            UIPanel panel = forceeffect.GetComponent<UIPanel>();

            if (panel == null)
                panel = forceeffect.AddComponent<UIPanel>();
            panel.depth = mDepth + (int)ZOrder.eAlert;

            UIForce uiforce = forceeffect.GetComponent<UIForce>();
            uiforce.Init(old, power);
        }
        goForce = forceeffect;
    }
    #endregion

    /// <summary>
    /// Uses a fixed default color.
    /// </summary>
    public void ShowAlertMessage(string message)
    {
        ShowAlertMessage(message, new Color(255f / 255f, 43f / 255f, 43f / 255f));
    }

    /// <summary>
    /// Adds a self-destroying alert at mDepth + 701, with sorting order 7 in battle. The background
    /// sprite is grown to fit the label plus 50 on each axis, so a 300x40 label gives at least
    /// 350x90. onlyLabel hides the background and dialog mask, disables the collider and replays
    /// the position tween.
    /// </summary>
    public void ShowAlertMessage(string message, Color color, bool onlyLabel = false)
    {
        GameObject go = NGUITools.AddChild(GetUICamera(), (GameObject)Resources.Load("UILocal/Prefabs/UIAlertMessage", typeof(GameObject)));
        if (go != null)
        {
            go.transform.localPosition = new Vector3(0f, 0f, -m3DBuffer);

            UIPanel panel = go.GetComponent<UIPanel>();
            if (panel == null)
                panel = go.AddComponent<UIPanel>();
            panel.depth = mDepth + (int)ZOrder.eAlert;
            if (Singleton<BattleInfo>.Instance != null && Singleton<BattleInfo>.Instance.inBattle)
            {
                panel.sortingOrder = 7;
            }

            UILabel label = go.transform.Find("Label").GetComponent<UILabel>();
            if (label != null)
            {
                label.text = message;
                label.color = color;
            }

            Transform tran = go.transform.Find("Sprite");
            UISprite background = tran.GetComponent<UISprite>();
            if (background.width < label.width + 50)
                background.width = label.width + 50;
            if (background.height < label.height + 50)
                background.height = label.height + 50;

            if (onlyLabel)
            {
                go.transform.Find("Sprite").gameObject.SetActiveSafe(false);
                go.transform.Find("DialogMask").gameObject.SetActiveSafe(false);
                BoxCollider col = go.GetComponent<BoxCollider>();
                col.enabled = false;

                TweenPosition tp = go.GetComponent<TweenPosition>();
                if (tp == null)
                    tp = go.AddComponent<TweenPosition>();
                tp.enabled = true;
                tp.ResetToBeginning();
                tp.PlayForward();
            }

            TweenAlpha al = go.GetComponent<TweenAlpha>();
            if (al == null)
                al = go.AddComponent<TweenAlpha>();
            // The fade restarts from the beginning and its finish handlers are replaced, so only
            // this alert's cleanup runs when it ends.
            al.ResetToBeginning();
            al.onFinished.Clear();
            al.AddOnFinished(new EventDelegate(delegate ()
            {
                CUIWindow ui = LastWindow();
                if (ui != null)
                {
                    _HideMask(null);
                }

                if (go != null)
                {
                    UnityEngine.Object.Destroy(go);
                }
            }));
            al.PlayForward();
        }
    }

    /// <summary>
    /// Counts one more pending request for path and arranges the overlay. With a show already
    /// pending, the threshold becomes the smaller of (pending threshold minus elapsed time) and
    /// delay while the timer keeps running. Otherwise the timer resets and delay becomes the
    /// threshold. A zero threshold shows the overlay now.
    /// </summary>
    public void UIConnect(string path, float delay = 0f, string text = null)
    {
        if (!m_dictConnect.ContainsKey(path))
            m_dictConnect.Add(path, 0);
        m_dictConnect[path]++;

        if (m_fDelayConnectTime > 0)
        {
            float time = m_fDelayConnectTime - m_fConnectTimer;
            m_fDelayConnectTime = time < delay ? time : delay;
        }
        else
        {
            m_fDelayConnectTime = delay;
            m_fConnectTimer = 0;
        }
        if (m_fDelayConnectTime == 0)
            ShowConnect(text);
    }

	/// <summary>
	/// Cancels any deferred close. If no overlay exists, it builds one inside
	/// MovieManager.PauseAction: if one appeared meanwhile only its text is set, and if all counts
	/// dropped to zero nothing is created. The loading box is placed at z -1000, depth mDepth + 700
	/// and sorting order 7, and the lobby joystick is disabled.
	/// </summary>
	private void ShowConnect(string text = null)
	{
		m_bCloseConnect = false;
		if (m_uiConnect == null)
        {
            Singleton<MovieManager>.Instance.PauseAction(() =>
            {
                if (string.IsNullOrEmpty(text))
                {
                    // Empty or null text falls back to the localized connecting message.
                    text = Localization.Get("LS34"); //Connecting..
                }
                if (m_uiConnect != null)
                    m_uiConnect.gameObject.transform.Find("Label").GetComponent<UILabel>().text = text;
                else
                {
                    if (IsAnyConnectCount() == false)
                        return;
                    GameObject parent = GetUICamera();
                    if (parent != null)
                    {
                        GameObject go = NGUITools.AddChild(parent, (GameObject)Resources.Load("UILocal/Prefabs/UILoading", typeof(GameObject)));
                        if (go != null)
                        {
							if(Singleton<MainPlayer>.Instance._newLobbyTempControl && UILobby.Instance != null && UILobby.Instance.lobbyMain != null)
								UILobby.Instance.lobbyMain.EnableJoystick(false);
                            go.transform.localPosition = new Vector3(0f, 0f, -m3DBuffer);
                            m_uiConnect = go.GetComponent<UILoadingBox>();

                            UIPanel panel = go.GetComponent<UIPanel>();
                            if (panel != null)
                            {
                                panel.depth = mDepth + (int)ZOrder.eConnect;
                                panel.sortingOrder = 7;
                            }
                            go.transform.Find("Label").GetComponent<UILabel>().text = text;
                        }
                    }
                }
            });
		}
    }


    /// <summary>
    /// Counts can drop below zero after extra closes; only positive counts keep the overlay.
    /// </summary>
    private bool IsAnyConnectCount()
    {
        foreach (int count in m_dictConnect.Values)
        {
            if (count > 0)
                return true;
        }
        return false;
    }
    /// <summary>
    /// Decrements path's count; unknown paths, such as string.Empty from Update, change nothing.
    /// With counts still positive it returns. If a delayed show was pending it is cancelled, and
    /// when less than 0.5 s has passed the close is deferred to Update. Otherwise the overlay is
    /// destroyed and the joystick re-enabled.
    /// </summary>
    public void CloseConnect(string path)
    {
        if (m_dictConnect.ContainsKey(path))
            m_dictConnect[path]--;

        if (IsAnyConnectCount())
            return;

        if (m_fDelayConnectTime > 0)
        {
            m_fDelayConnectTime = 0;
            if (m_fConnectTimer < m_DisplayConnectTime)
            {
                m_bCloseConnect = true;
                return;
            }
        }

        if (m_uiConnect != null)
        {
            UnityEngine.Object.Destroy(m_uiConnect.gameObject);
            m_uiConnect = null;
        }

		// The joystick is re-enabled only when the lobby has one.
		if (Singleton<MainPlayer>.Instance._newLobbyTempControl && UILobby.Instance != null && UILobby.Instance.joystick &&
			UILobby.Instance.lobbyMain != null)
			UILobby.Instance.lobbyMain.EnableJoystick(true);

    }

    /// <summary>
    /// While a reconnect dialog is open and not closing, extra callbacks are queued on it.
    /// Otherwise, inside PauseAction, the dialog is created if needed and the callback added to its
    /// onClose.
    /// </summary>
    public void UIReconnect(System.Action fn)
    {
        if (m_uiReconnect != null && !m_uiReconnect.Closing)
        {
            m_uiReconnect.onClose.Add(fn);
        }
        else
        {
            Singleton<MovieManager>.Instance.PauseAction(() =>
            {
                if (m_uiReconnect == null || (m_uiReconnect != null && m_uiReconnect.Closing))
                    m_uiReconnect = ShowMessage(string.Empty, string.Empty, Localization.Get("LS12"), null).GetComponent<WindowDialog>(); //Connect Failed! Restart Game.
                m_uiReconnect.onClose.Add(fn);
            });
        }
    }

    /// <summary>
    /// Empty content falls back to a localized text: with a time it uses LS19 with "&lt;$t&gt;"
    /// replaced by the time, without one LS18. On OK the url is opened when not empty, and the
    /// player is logged out unless already in the login scene.
    /// </summary>
    public void ShowMaintain(string content, string time, string url, System.Action onClick = null)
    {
        string text = content;
        if (text == string.Empty)
        {
            if (time != string.Empty)
                text = Localization.Get("LS19").Replace("<$t>", time);
            else
                text = Localization.Get("LS18"); //Under Maintenance..
        }
        Singleton<MovieManager>.Instance.PauseAction(() =>
        {
            ShowMessage(string.Empty, string.Empty, text, new EventDelegate(delegate ()
            {
                if (url != string.Empty)
                    Application.OpenURL(url);
                if (Application.loadedLevelName != "LoginScene")
                    Singleton<Main>.Instance.Logout();
            }));
        });
    }

    /// <summary> 升級表演 </summary>
    public void ShowLevelUp(int oldLevel, int newLevel, System.Action onFinished)
    {
        uint stamina = Singleton<MainPlayer>.Instance.Stamina;
        for (int i = oldLevel; i < newLevel; i++)
        {
            uint recovery = CommonData.Instance.mUserLevelTable.GetValue<uint>(i, "StaminaRecovery");
            if (stamina < recovery)
            {
                stamina = 0;
                break;
            }
            stamina -= recovery;
        }

        ShowLevelUp(oldLevel, newLevel, stamina,
            Singleton<MainPlayer>.Instance.Stamina,
            onFinished);
    }
    /// <summary>
    /// Opens the level-up window with mask only; closing it starts the chain of unlock windows for
    /// the levels gained, which ends with onFinished.
    /// </summary>
    public void ShowLevelUp(int oldLevel, int newLevel, uint oldStamina, uint newStamina, System.Action onFinished)
    {
        GameObject go = ShowWindow("UILocal/Prefabs/UILevelUp0714", true, false, false, false);
        if (go != null)
        {
            UILevelUp ui = go.GetComponent<UILevelUp>();
            // Once it is closed, the features the new level opens are shown one by one.
            ui.Init(oldLevel, newLevel, oldStamina, newStamina, () => ShowLevelSystemOpen(oldLevel, newLevel, onFinished));
			if(setLobbyLock != null)
				setLobbyLock();
        }
    }

    /// <summary>
    /// Unlock-by-level systems get UI1007 with their level. Others get UI10003 formatted with the
    /// required stage's short name and localized level name.
    /// </summary>
    public string GetSystemLockMessage(string key)
    {
        string message = string.Empty;
        if (CommonData.Instance.SystemOpenLevel(key) > 0)
        {
            message = Localization.Get("UI1007").Replace("%level", CommonData.Instance.SystemOpenLevel(key).ToString());
        }
        else
        {
            int stage = CommonData.Instance.mSystemOpenLevelTable.GetValue<int>(key, "Stage");
            int stageTypeID = BattleInfo.getStageID(stage);
            message = string.Format(Localization.Get("UI10003"), CommonData.Instance.getSimpleLevelName(stage, true), Localization.Get(
                CommonData.Instance.mLevelTable.GetValue<string>(stage, "LevelNameID")));
        }
        return message;
    }

    public void ShowSystemLock(string key)
    {
        ShowAlertMessage(GetSystemLockMessage(key));
    }

    /// <summary>
    /// Queues an unlock window for every system in the table whose version switch is on, in table
    /// order.
    /// </summary>
    public void ShowAllSystemOpen()
    {
        List<string> list = new List<string>();
        foreach (string id in CommonData.Instance.mSystemOpenLevelTable.GetIDList())
        {
            string version = CommonData.Instance.mSystemOpenLevelTable.GetValue<string>(id, "Version");
            if (!CommonData.Instance.IsVersionEnable(version))
                continue;
            list.Add(id);
        }
        ShowSystemOpen(0, list, null);
    }
    public void ShowStageSystemOpen(int stageID, System.Action onFinished)
    {
        List<string> list = CommonData.Instance.GetSystemOpen(stageID); //解鎖系統
        ShowSystemOpen(0, list, onFinished);
    }

    public void ShowLevelSystemOpen(int oldLevel, int newLevel, System.Action onFinished)
    {
        List<string> list = CommonData.Instance.GetSystemOpen(oldLevel, newLevel); //解鎖系統
        ShowSystemOpen(0, list, onFinished);
    }

    /// <summary>
    /// Shows list[index] and opens the next one from that window's Init callback, so windows appear
    /// one at a time. After the last, onFinished runs. If a window fails to open, the chain stops
    /// there and onFinished is not called.
    /// </summary>
    void ShowSystemOpen(int index, List<string> list, System.Action onFinished)
    {
        if (index < list.Count)
        {
            GameObject go = ShowWindow("UILocal/Prefabs/UISystemOpen", true, false, false, false);
            if (go != null)
            {
                UISystemOpen ui = go.GetComponent<UISystemOpen>();
                ui.Init(list[index], () =>
                {
                    ShowSystemOpen(index + 1, list, onFinished);
                });
            }
        }
        else
        {
            if (onFinished != null)
                onFinished();
        }
    }

    /// <summary>
    /// Requests bulletins for the client language and platform and opens the bulletin window only
    /// when the list is not empty.
    /// </summary>
    public void ShowBulletin()
    {
        Dictionary<string, string> dicInfo = new Dictionary<string, string>();
        dicInfo.Add("language", Localization.language);
        dicInfo.Add("platform", Singleton<Main>.Instance.Platform());
        CUIWebService.RequestWithConnectUI("bulletin/bulletin", Json.Serialize(dicInfo), true, true,
            (WebService.CWebServiceResult result) =>
            {
                List<object> list = result.jsonValue.GetList();
                if (list.Count > 0)
                {
                    GameObject go = ShowWindow("UILocal/Prefabs/UIBulletin", true, true, true, false);
                    UIBulletin ui = go.GetComponent<UIBulletin>();
                    ui.Init(list);
                }
            });
    }

    /// <summary>
    /// Creates the marquee once. At virtual height 640 it sits at (50, -180) with z -1000. Its
    /// depth is mDepth - 5, below the first window but above the background at mDepth - 15.
    /// </summary>
    public void ShowAllMarquee()
    {
        if (m_uiMarquee == null)
        {
            GameObject parent = GetUICamera();
            if (parent != null)
            {
                GameObject go = NGUITools.AddChild(parent, (GameObject)Resources.Load("UILocal/Prefabs/UIMarquee", typeof(GameObject)));
                if (go != null)
                {
                    go.transform.localPosition = new Vector3(50f, -GetScreenHeight() * 0.5f + 140f, -m3DBuffer);
                    m_uiMarquee = go.GetComponent<UIMarquee>();
                    m_uiMarquee.Init();
                    UIPanel p = go.GetComponent<UIPanel>();
                    if (p != null)
                    {
                        p.depth = mDepth + (int)ZOrder.eMarquee;
                    }
                }
            }
        }
    }

    public void ActiveMarquee(bool active)
    {
        if (m_uiMarquee != null)
            m_uiMarquee.gameObject.SetActiveSafe(active);
    }

    /// <summary>
    /// With sync, requests arena data and builds the window in the response, so the returned object
    /// is null; a positive errorcode shows the server message instead. Without sync, it builds the
    /// window from values cached in BattleInfo and returns it.
    /// </summary>
    public GameObject ShowPVP(System.Action onFinished, bool sync = true)
    {
        GameObject go = null;
        if (sync)
        {
            CUIWebService.RequestWithConnectUI("arena/init", string.Empty, true, true,
              (WebService.CWebServiceResult result) =>
              {
                  if (result.jsonValue.Get<int>("errorcode") > 0)
                      ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"), null);
                  else
                  {
                      int rank = result.jsonValue.Get<int>("rank", 0);
                      // The highest rank is seeded from the current rank only while it is still 0.
                      if (Singleton<MainPlayer>.Instance.PVPHighestRank == 0)
                          Singleton<MainPlayer>.Instance.PVPHighestRank = rank;
                      List<Item> itemslist = new List<Item>();
                      // The first reward row, in GetIDList order, whose id is at least the rank
                      // gives the daily reward. With ids 10, 50, 100 in that order, rank 37 picks
                      // 50.
                      foreach (int id in CommonData.Instance.mArenaDailyReward.GetIDList())
                      {
                          if (rank <= id)
                          {
                              int rewardid = CommonData.Instance.mArenaDailyReward.GetValue<int>(id, "Reward_ID");
                              itemslist = CommonData.Instance.GetRewardList(rewardid);
                              break;
                          }
                      }
                      go = showPVPUI(rank.ToString(), result.jsonValue.Get<int>("timer"), result.jsonValue.GetMap()["log"] as List<object>, result.jsonValue.GetMap()["data"] as List<object>,itemslist);
                      if (onFinished != null)
                          onFinished();
                  }
              });
        }
        else
        {
            go = showPVPUI(Singleton<BattleInfo>.Instance.PVPrank, Singleton<BattleInfo>.Instance.PvPCDtimer, Singleton<BattleInfo>.Instance.PVPLog, Singleton<BattleInfo>.Instance.PVPOpponentData, Singleton<BattleInfo>.Instance.itemlist);
            if (onFinished != null)
                onFinished();
        }
        return go;
    }

    /// <summary>
    /// Fills the PvP window and stores the cooldown end as Unix time in PlayerPrefs, keyed per
    /// player. A timer of 300 stores now + 300 s. The PvP hint is then refreshed.
    /// </summary>
    public GameObject showPVPUI(string PVPrank, int PvPCDtimer, List<object> PVPLog, List<object> PVPOpponentData,List<Item> itemlist)
    {
        GameObject go = ShowWindow("UILocal/Prefabs/PVP/UIPVP", true, true, true, false);
        if (go != null)
        {
            UIPVP uipvp = go.GetComponent<UIPVP>();
            uipvp.Ranklb.text = PVPrank;
            uipvp.setCdTime(PvPCDtimer);
            uipvp.Loglist = PVPLog;
            uipvp.setOpponentData(PVPOpponentData);
            uipvp.getItem = itemlist;
            PlayerPrefs.SetString("PVPCDTime" + Singleton<Main>.Instance.PlayerUniqueLabel,
                Convert.ToString(GLib.GUtTime.DataTimeToUnixTime(DateTime.Now.AddSeconds(PvPCDtimer))));
            PlayerPrefs.Save();

            UpdateHintUI(HintType.ePvP);
        }
        return go;
    } 

    /// <summary>
    /// Opens with no flags, then overrides the depth to mDepth + 300. Empty OK or Cancel text falls
    /// back to LS7 and LS8. go is used without a null check, so ShowWindow must succeed.
    /// </summary>
    public GameObject ShowInputDialog(string OK, string Cancel, string Title, string InputText,
    EventDelegate fn)
    {
        GameObject go = ShowWindow("UILocal/Prefabs/InputDialog", false, false, false, false);
        UIPanel panel = go.GetComponent<UIPanel>();
        InputDialog d = go.GetComponent<InputDialog>();
        panel.depth = mDepth + (int)ZOrder.eDialog;
        d.InputText.value = InputText != string.Empty ? InputText : string.Empty;

        d.Tietle.text = Title;
        d.OKText.text = OK != string.Empty ? OK : Localization.Get("LS7");
        d.CancelText.text = Cancel != string.Empty ? Cancel : Localization.Get("LS8");

        d.OKBtn.onClick.Add(fn);

        return go;
    }

    /// <summary>
    /// go is assigned inside the action given to MovieManager.PauseAction, so the returned object
    /// is non-null only if that action ran before PauseAction returned. The dialog path is in the
    /// repeat list, so messages can stack.
    /// </summary>
    public GameObject ShowMessage(string OK, string Title, string Text, EventDelegate fn = null)
    {
        GameObject go = null;
        Singleton<MovieManager>.Instance.PauseAction(() =>
        {
            go = ShowWindow("UILocal/Prefabs/WindowDialog", false, false, false);
            if (go != null)
            {
                UIPanel panel = go.GetComponent<UIPanel>();
                WindowDialog d = go.GetComponent<WindowDialog>();
                panel.depth = mDepth + (int)ZOrder.eMessage;
                panel.sortingOrder = 7;
                d.InitMessage(OK, Title, Text, fn);
            }
        });
        return go;
    }


    /// <summary>
    /// Same as ShowMessage with the no-title prefab. That path is not in the repeat list, so a
    /// second one directly on top is refused.
    /// </summary>
    public GameObject ShowMessageNoTitle(string OK, string Text, EventDelegate fn)
    {
        GameObject go = null;
        Singleton<MovieManager>.Instance.PauseAction(() =>
        {
            go = ShowWindow("UILocal/Prefabs/WindowDialog2", false, false, false);
            if (go != null)
            {
                UIPanel panel = go.GetComponent<UIPanel>();
				WindowDialog d = go.GetComponent<WindowDialog>();
                panel.depth = mDepth + (int)ZOrder.eMessage;
                panel.sortingOrder = 7;
                d.InitMessage(OK, string.Empty, Text, fn);
            }
        });
        return go;
    }

    /// <summary>
    /// Confirm dialog with no flags at mDepth + 300, optionally under a custom parent. Inside the
    /// action go is used without a null check.
    /// </summary>
    public GameObject ShowDialog(string OK, string Cancel, string Title, string Text, EventDelegate fnOK, EventDelegate fnCancel = null, GameObject parent = null)
    {
        GameObject go = null;
        Singleton<MovieManager>.Instance.PauseAction(() =>
        {
            go = ShowWindow("UILocal/Prefabs/WindowDialog", ShowWindowParam.eNone, parent);
            UIPanel panel = go.GetComponent<UIPanel>();
            WindowDialog d = go.GetComponent<WindowDialog>();
            panel.depth = mDepth + (int)ZOrder.eDialog;
            panel.sortingOrder = 7;
            d.InitDialog(OK, Cancel, Title, Text, fnOK, fnCancel);
        });
        return go;
    }

    public GameObject ShowDialogNoTitle(string OK, string Cancel, string Text, EventDelegate fnOK, EventDelegate fnCancel, WindowDialog.DialogSetting setting = null)
    {
        GameObject go = null;
        Singleton<MovieManager>.Instance.PauseAction(() =>
        {
            go = ShowWindow("UILocal/Prefabs/WindowDialog2", ShowWindowParam.eNone);
            UIPanel panel = go.GetComponent<UIPanel>();
            WindowDialog d = go.GetComponent<WindowDialog>();
            panel.depth = mDepth + (int)ZOrder.eDialog;
            panel.sortingOrder = 7;
            d.InitDialog(OK, Cancel, string.Empty, Text, fnOK, fnCancel, setting);
        });
        return go;
    }

    /// <summary>
    /// Relies on ShowDialog returning the dialog synchronously, since its WindowDialog is read
    /// right away.
    /// </summary>
    public GameObject ShowSpendCoinDialog(string OK, string Cancel, string Title, string Text, EventDelegate fnOK, EventDelegate fnCancel,
        int CoinType, int amount = 0)
    {
        GameObject go = ShowDialog(OK, Cancel, Title, Text, fnOK, fnCancel);
        WindowDialog d = go.GetComponent<WindowDialog>();
        d.ShowCoinIcon(CoinType, amount);
        return go;
    }

    /// <summary>
    /// Money type 0 maps to CurrencyType.None, so this shows the gold hand purchase prompt;
    /// confirming also hides ui.
    /// </summary>
    public GameObject ShowNoCoinDialog(CUIWindow ui = null)
    {
        return ShowNoMoneyDialog(() =>
        {
            if (ui != null)
                ui.Hide();
        }, 0);
    }

    public GameObject ShowNoMoneyDialog(System.Action onConfirm, MainPlayer.EMoney CoinType)
    {
        return ShowNoMoneyDialog(onConfirm, MainPlayer.MoneyTypetoTable(CoinType));
    }

    /// <summary>
    /// Maps table money ids to currencies; ids not listed fall back to None, which gives the gold
    /// hand prompt.
    /// </summary>
    public GameObject ShowNoMoneyDialog(System.Action onConfirm, int MoneyType = 0)
    {
        if (MoneyType == 2)//ge36格魔
            return ShowNoMoneyDialog(onConfirm, CurrencyType.Gem);
        else if (MoneyType == 3)//aram協力幣
            return ShowNoMoneyDialog(onConfirm, CurrencyType.AramCoin);
        else if (MoneyType == 4)//pvp
            return ShowNoMoneyDialog(onConfirm, CurrencyType.PVPCoin);
        else if (MoneyType == 5)//遠征
            return ShowNoMoneyDialog(onConfirm, CurrencyType.ExpeditionCoin);
        else if (MoneyType == 6)//公會
            return ShowNoMoneyDialog(onConfirm, CurrencyType.GuildCoin);
        else if (MoneyType == 8)//aram  //沒有GUILD所以用ARAM代替
            return ShowNoMoneyDialog(onConfirm, CurrencyType.AramCoin);
        else if (MoneyType == 9)//黑幫coin
            return ShowNoMoneyDialog(onConfirm, CurrencyType.BlackCoin);
        else if (MoneyType == 10)//轉蛋coin
            return ShowNoMoneyDialog(onConfirm, CurrencyType.GachaCoin);
        else
            return ShowNoMoneyDialog(onConfirm, CurrencyType.None);

    }

    /// <summary>
    /// Gems go to the gem prompt. Each coin type gets a message with an empty OK callback, and
    /// onConfirm is not called for them. None and any other type get a confirm dialog whose OK
    /// opens the gold hand window and then runs onConfirm.
    /// </summary>
    public GameObject ShowNoMoneyDialog(System.Action onConfirm, CurrencyType _cType = CurrencyType.None)
    {
        if (_cType == CurrencyType.Gem)
        {
            return ShowNoGemDialog(onConfirm);
        }
        if (_cType == CurrencyType.AramCoin)
        {
            return ShowMessage(Localization.Get("UI40021"), string.Empty, Localization.Get("UI3012"), //傳說幣不足
                new EventDelegate(delegate ()
                {

                }));
        }
        if (_cType == CurrencyType.PVPCoin)
        {
            return ShowMessage(Localization.Get("UI40021"), string.Empty, Localization.Get("UI3004"), //競技幣不足
                new EventDelegate(delegate ()
                {

                }));
        }
        if (_cType == CurrencyType.ExpeditionCoin)
        {
            return ShowMessage(Localization.Get("UI40021"), string.Empty, Localization.Get("UI3005"), //遠征幣不足
                new EventDelegate(delegate ()
                {

                }));
        }
        if (_cType == CurrencyType.GuildCoin)
        {
            return ShowMessage(Localization.Get("UI40021"), string.Empty, Localization.Get("UI3006"), //公會幣不足
                new EventDelegate(delegate ()
                {

                }));
        }
        if (_cType == CurrencyType.BlackCoin)
        {
            return ShowMessage(Localization.Get("UI40021"), string.Empty, Localization.Get("UI3011"), //鬥魂幣不足
                new EventDelegate(delegate ()
                {

                }));
        }
        if (_cType == CurrencyType.GachaCoin)
        {
            return ShowMessage(Localization.Get("UI40021"), string.Empty, Localization.Get("UI3013"), //轉蛋幣不足
                new EventDelegate(delegate ()
                {

                }));
        }
        return ShowDialog(string.Empty, string.Empty, string.Empty,
             Localization.Get("UI3001"), //金手幣不足，是否前往購買？
            new EventDelegate(delegate ()
            {
                ShowWindow("UIlocal/Prefabs/UIGoldHands", true, true, false, false);
                if (onConfirm != null)
                    onConfirm();
            }),
            null);
    }


    public GameObject ShowNoGemDialog(CUIWindow ui)
    {
        return ShowNoGemDialog(() =>
        {
            if (ui != null)
                ui.Hide();
        });
    }

    /// <summary>
    /// OK opens the store first and then runs onConfirm, for example hiding the caller's window.
    /// </summary>
    public GameObject ShowNoGemDialog(System.Action onConfirm)
    {
        return ShowDialog(Localization.Get("UI33"), string.Empty, string.Empty,
            Localization.Get("UI3002"), //元素結晶不足，是否前往購買？
            new EventDelegate(delegate ()
            {
                ShowWindowByType(UIWindowType.Store);
                if (onConfirm != null)
                    onConfirm();
            }),
            null);
    }

    public GameObject ShowNoVIPDialog(CUIWindow ui)
    {
        return ShowNoVIPDialog(() =>
        {
            if (ui != null)
                ui.Hide();
        });
    }

    /// <summary>
    /// Same flow as the gem prompt but with the VIP upgrade text.
    /// </summary>
    public GameObject ShowNoVIPDialog(System.Action onConfirm)
    {
        return ShowDialog(Localization.Get("UI33"), string.Empty, string.Empty,
        Localization.Get("UI20658"), //玩家等級不足，是否前往提昇VIP等級？
            new EventDelegate(delegate ()
            {
                ShowWindowByType(UIWindowType.Store);
                if (onConfirm != null)
                    onConfirm();
            }),
            null);
    }

    /// <summary>
    /// Purchase number is times + 1, with times capped at the table's row count. If that row gives
    /// 0 for both cost and stamina, the previous row is used. A failed stamina check returns null.
    /// At or past the VIP limit a VIP dialog replaces the purchase window, and onConfirm is then
    /// never attached.
    /// </summary>
    public GameObject ShowBuyStamina(System.Action onConfirm, string title = "")
    {
        int times = Singleton<MainPlayer>.Instance.stamina_recovery_count;
        int max = CommonData.Instance.mVIPTable.GetValue<int>(Singleton<MainPlayer>.Instance.VIP, "StaminaRecoveryTime");

        if (times > CommonData.Instance.mBuyStaminaTable.Count())
            times = CommonData.Instance.mBuyStaminaTable.Count();
        int buytimes = times + 1;
        int cost = CommonData.Instance.mBuyStaminaTable.GetValue<int>(buytimes, "Cost");
        int stamina = CommonData.Instance.mBuyStaminaTable.GetValue<int>(buytimes, "Stamina");
        if (cost == 0 && stamina == 0)
        {
            cost = CommonData.Instance.mBuyStaminaTable.GetValue<int>(buytimes - 1, "Cost");
            stamina = CommonData.Instance.mBuyStaminaTable.GetValue<int>(buytimes - 1, "Stamina");
        }
        if (Singleton<MainPlayer>.Instance.CheckStamina(stamina, true) == false)
            return null;

        if (times >= max)
        {
            if (string.IsNullOrEmpty(title))
                title = Localization.Get("UI20017"); //次數已用完
            return ShowVIPDialog("StaminaRecoveryTime", title);
        }
        else
        {
			GameObject go = ShowWindow("UILocal/Prefabs/UIBuyStaminaDialog", true, true, true, false);
            if (go != null && onConfirm != null)
            {
                BuyStaminaDialog ui = go.GetComponent<BuyStaminaDialog>();
                if (ui != null)
                    ui.onClose.Add(onConfirm);
            }
            return go;
        }
    }

    /// <summary>
    /// At the highest VIP tier for the service only an information message is shown. Below it, a
    /// service value of 0 shows the per-service hint with the level that unlocks it, otherwise a
    /// buy or use text. OK opens the store.
    /// </summary>
    public GameObject ShowVIPDialog(string service, string title = "", bool buy = true)
    {
        string text = string.Empty;
        if (Singleton<MainPlayer>.Instance.IsMaxVIPService(service))
        {
            if (buy)
                text = "[FF0000]" + Localization.Get("UI10007");
            else
                text = "[FF0000]" + Localization.Get("UI10010");
            return ShowMessage(Localization.Get("LS10"), title, text, null);
        }
        
        else
        {
            if (Singleton<MainPlayer>.Instance.GetVIPService<int>(service) == 0)
            {
                text = Localization.Get("VIP" + service + "Hint").Replace("%level",Singleton<MainPlayer>.Instance.GetVIPServiceLevel(service, 0).ToString());
            }
            else if (buy == true)
            {
                text = Localization.Get("UI10005");
            }
            else
            {
                text = Localization.Get("UI10008");
            }
            return ShowDialog(Localization.Get("UI10006"), Localization.Get("LS11"), title, text,
                new EventDelegate(delegate ()
            {
                ShowWindowByType(UIWindowType.Store);
            }),
                null);
        }
    }

    /// <summary>
    /// Fills UI61018 with cost, target and VIP limit for this currency. On OK the local balance is
    /// checked first: if short, the no-money dialog is shown and callback(false) runs. Otherwise
    /// /BuyMoney is requested, a true result applies the exchange to the local inventory, and
    /// callback gets the server result.
    /// </summary>
    public void ShowBuyCoinDialog(int times, CurrencyType _cType, System.Action<bool> callback = null)
    {
        BuyMoneyData _buydata = CommonData.Instance.GetBuyMoneyData(_cType, times);
        string sOK = Localization.Get("UI61018");
        sOK = sOK.Replace("%costamount", _buydata.CostAmount.ToString());
        ItemName ic = new ItemName(((int)_buydata.CostCoin).ToString());
        sOK = sOK.Replace("%costtype", ic.Name);
        sOK = sOK.Replace("%buyamount", _buydata.TargetAmount.ToString());
        ItemName itmTarget = new ItemName(((int)_buydata.TargetCoin).ToString());
        sOK = sOK.Replace("%buytype", itmTarget.Name);

        string sMaxTime = CommonData.Instance.mVIPTable.GetValue<string>(Singleton<MainPlayer>.Instance.VIP,
            "CoinRecoveryTime" + ((int)_cType).ToString());
        sOK = sOK.Replace("%maxtimes", sMaxTime);
        sOK = sOK.Replace("%times", times.ToString());


        // dialog
        GameObject go = ShowDialog(Localization.Get("UI24"), Localization.Get("UI25"), string.Empty, sOK,
            new EventDelegate(delegate ()
            {
                if (Singleton<MainPlayer>.Instance.GetItemAmountByID((int)_buydata.CostCoin) < _buydata.CostAmount)
                {
                    ShowNoMoneyDialog(null, (int)_buydata.CostCoin);
                    if (callback != null)
                        callback(false);
                    return;
                }
                Dictionary<string, string> dicInfo = new Dictionary<string, string>{
					{"buytype" , ((int)_cType).ToString()}
				};

                CUIWebService.RequestWithConnectUI("player/BuyMoney", Json.Serialize(dicInfo), true, true,
                (WebService.CWebServiceResult result) =>
                {
                    if (result.jsonValue.Get<bool>("result"))
                    {
                        Singleton<MainPlayer>.Instance.AddItem((int)_buydata.TargetCoin, _buydata.TargetAmount, true);
                        Singleton<MainPlayer>.Instance.DeleteItem((int)_buydata.CostCoin, _buydata.CostAmount, true);
                    }

                    if (callback != null)
                        callback(result.jsonValue.Get<bool>("result"));
                });
            }),
            null);
        if (go != null)
        {
            WindowDialog d = go.GetComponent<WindowDialog>();
            d.ParseContent();
        }
    }

    /// <summary>
    /// Sorts rewards by type then rank. With toData, each item is classified by ParseItem. Items
    /// converted to gems become item 2 with their extension value. Items with a getItemID are
    /// removed and may add hero chips or item 2; extra items also go to the showcase list. Removals
    /// and additions wait until after the loop because the list is being enumerated.
    /// </summary>
    public GameObject ShowRewardDialog(string OK, string Title, List<Item> ItemList, bool toData = true, System.Action fn = null)
    {
        List<Item> skinItemList = new List<Item>();
        ItemList.Sort(delegate (Item x, Item y)
        {
            if (x.Type != y.Type)
                return (int)x.Type - (int)y.Type;
            return x.iRank - y.iRank; 
        });
        
        int oldLevel = Singleton<MainPlayer>.Instance.Level;
        uint oldStamina = Singleton<MainPlayer>.Instance.Stamina;
        if (toData)
        {
            List<Item> removeList = new List<Item>();
            List<Item> addlist = new List<Item>();
            foreach (Item item in ItemList)
            {
                int getItemID = 0;
                bool extraItem = false; //額外道具
                bool getHero = false; // 額外獲得的英雄
                bool toGem = false; // 兌換成元素結晶
                bool heroToChip = false; // 重複的英雄轉成碎片

                Singleton<MainPlayer>.Instance.ParseItem(item, ref getItemID, ref extraItem,ref getHero, ref toGem, ref heroToChip);
                if (toGem)
                {
                    addlist.Add(new Item(2, item.ExtentionValue));
                    removeList.Add(item);
                }
                else if(getItemID != 0)
                {
                    //for ui show
                    if (extraItem)
                    {
                        skinItemList.Add(item);
                        // The showcase takes one unit, so a stack of 2 keeps 1 for the chip amount
                        // below. With 10 chips per hero that gives 10 chips, not 20.
                        item.Amount -= 1;
                    }

                    if (getHero)
                    {
                        int heroID = 0; int amount = 0;
                        item.ToChip(ref heroID, ref amount);
                        amount = amount * item.Amount;
                        skinItemList.Add(new Item(heroID, amount));
                        addlist.Add(new Item(heroID, amount));
                    }
                    if (heroToChip)
                        addlist.Add(new Item(2, item.ExtentionValue));
                    removeList.Add(item);
                }
                else if (extraItem)
                {
                    skinItemList.Add(item);
                }
            }
            foreach (Item remove in removeList)
                ItemList.Remove(remove);
            foreach (var add in addlist)
                ItemList.Add(add);
        }
        // Runs after the reward flow. If the level changed since this call started, the level-up
        // chain runs and then fn; otherwise fn runs directly.
        System.Action onConfirm = () =>
        {
            if (Singleton<MainPlayer>.Instance.Level != oldLevel)
            {
                ShowLevelUp(oldLevel, Singleton<MainPlayer>.Instance.Level, oldStamina, Singleton<MainPlayer>.Instance.Stamina, fn);
            }
            else if (fn != null)
                fn();
        };
        // With rewards left, the reward dialog and the hero showcase open together, and the
        // showcase gets no finish callback. Otherwise only the showcase runs, and it calls
        // onConfirm at the end.
        if (ItemList.Count > 0)
        {
            GameObject go = ShowWindow("UILocal/Prefabs/ItemRewardDialog", true, false, false, false);
            ItemRewardDialog ui = go.GetComponent<ItemRewardDialog>();
            ui.Init(OK, Title, ItemList, onConfirm);

            ShowGetHeroList(skinItemList, null);

            return go;
        }
        else
        {
            ShowGetHeroList(skinItemList, onConfirm);
        }
        return null;
    }

    public void ShowGetHeroList(List<Item> itemList, System.Action onFinished)
    {
        _SetShowHero(0, itemList, onFinished);
    }

    /// <summary>
    /// Shows itemList[index] and opens the next from that window's confirm callback. An empty list
    /// calls onFinished at once.
    /// </summary>
    void _SetShowHero(int index, List<Item> itemList, System.Action onFinished)
    {
        if (index < itemList.Count)
        {
            ShowGetHeroByItem(itemList[index], () =>
            {
                _SetShowHero(index + 1, itemList, onFinished);
            });
        }
        else
        if (onFinished != null)
            onFinished();
    }

    /// <summary>
    /// An owned hero for the item's sub type forces togem, which first opens a chip window in gem
    /// mode. A hero card then also opens the hero window. An orb opens a chip window. A skin opens
    /// a chip or hero window and is added to the inventory.
    /// </summary>
    public void ShowGetHeroByItem(Item item, System.Action onConfirm = null, System.Action onFinished = null, 
                                bool closeTopFrame = false, bool togem = false)
    {
        Hero checkHero = Singleton<MainPlayer>.Instance.Heros.GetHero(item.Item_SubType);
        if (checkHero != null)
            togem = true;
        if (togem)
        {
            ShowHeroToChip(item, onConfirm, onFinished, closeTopFrame, true);
        }
        //UI顯示獲得Hero、飾品、時裝
        if (item.Type == ItemType.HeroCard)
        {
            int heroID = 0;
            item.ToHeroID(ref heroID);
            ShowGetHero(heroID, onConfirm, onFinished, closeTopFrame);
        }
        else if (item.Type == ItemType.Orb)
        {
            ShowHeroToChip(item, onConfirm, onFinished, closeTopFrame);
        }
        else if (item.Type == ItemType.Skin)
        {
            if (togem)
            {
                ShowHeroToChip(item, onConfirm, onFinished, closeTopFrame);
            }
            else
            {
                int skinID = item.Item_SubType;
                ShowGetHero(skinID, onConfirm, onFinished, closeTopFrame);
            }
            Singleton<MainPlayer>.Instance.AddItem(item.ID, item.Amount, true);
        }
    }
    /// <summary>
    /// Opens the hero showcase for one unit in mode 0 with no flags.
    /// </summary>
    public void ShowGetHero(int id, System.Action onConfirm = null, System.Action onFinished = null, bool closeTopFrame = false)
    {
        GameObject go = ShowWindow("UILocal/Prefabs/UIGachaHero", false, false, false);
        if (go != null)
        {
            UIGachaHero ui = go.GetComponent<UIGachaHero>();
            ui.SettingUI(id, 1, 0, onConfirm, onFinished, closeTopFrame, false);
        }
    }
    /// <summary>
    /// The id starts as the chip's own id. In gem mode it becomes the sub type, and the amount
    /// comes from the item table's extension value. A hero whose soul item id equals the chip id
    /// then overrides the id. Gem mode uses showcase mode 0, otherwise mode 1.
    /// </summary>
    public void ShowHeroToChip(Item chip, System.Action onConfirm, System.Action onFinished, bool closeTopFrame = false, bool togem = false)
    {
        int id = Convert.ToInt32(chip.ID);
        if (togem)
        {
            id = chip.Item_SubType;
            chip.Amount = CommonData.Instance.mItemTable.GetValue<int>(chip.tableID, "Item_ExtentionValue");
        }
        foreach (int tableID in CommonData.Instance.mHeroTable.GetIDList())
        {
            if (chip.ID == CommonData.Instance.mHeroTable.GetValue<string>(tableID, "HeroDataSoulItemID"))
            {
                id = tableID;
                break;
            }
        }
        GameObject go = ShowWindow("UILocal/Prefabs/UIGachaHero", false, false, false);
        if (go != null)
        {
            UIGachaHero ui = go.GetComponent<UIGachaHero>();
            if (togem)
                ui.SettingUI(id, chip.Amount, 0, onConfirm, onFinished, closeTopFrame, togem);
            else
                ui.SettingUI(id, chip.Amount, 1, onConfirm, onFinished, closeTopFrame, togem);
        }
    }

    /// <summary>
    /// Calls callback before opening the ARAM choice window. With the rank mode unlocked the window
    /// is filled from /allAramInit; otherwise it gets null.
    /// </summary>
    public void ShowAramWindow(System.Action callback)
    {
        //啟動成功
        if ((CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "AramRank") || CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "AramRank"))) //先讓單人事件跟排行榜同時開啟
        {
            CUIWebService.RequestWithConnectUI("arena/allAramInit", "{}", true, true, (WebService.CWebServiceResult result) =>
            {
                callback(); 
                Dictionary<string, object> dict = result.jsonValue.GetMap();
                GameObject go = ShowWindow("UILocal/Prefabs/PVP/UIAramChoice", true, true, true, false);
                if (go != null)
                {
                    UIAramChoice ui = go.GetComponent<UIAramChoice>();
                    ui.SettingUI(dict);
                }
            });
        }
        //啟動失敗
        else
        {
            callback();
            GameObject go = ShowWindow("UILocal/Prefabs/PVP/UIAramChoice", true, true, true, false);
            if (go != null)
            {
                UIAramChoice ui = go.GetComponent<UIAramChoice>();
                ui.SettingUI(null);
            }
        }
    }

    /// <summary>
    /// Adds the chessboard power effect under the UI camera and passes it the top window's depth;
    /// it sets no depth or z itself.
    /// </summary>
    public void ShowChessboardPower(int ori,int aft)
    {
        GameObject go = NGUITools.AddChild(GetUICamera(), (GameObject)Resources.Load("UILocal/Prefabs/ChessBoard/UIChessBoardForce", typeof(GameObject)));
        if (go != null)
        {
            UIChessBoardForce chessboardpower = go.GetComponent<UIChessBoardForce>();
            chessboardpower.SettingUI(ori, aft, lastWindowDepth());
        }
    }
	#region guild
	/// <summary>
	/// Three paths. Without a guild id, the server guild list decides: an empty list opens the free
	/// window, "Have Join" loads the guild, and other states record leave times. When CheckMyState
	/// is true the guild is reloaded before the window opens. Otherwise the window opens now and
	/// refreshes itself through updateInfor.
	/// </summary>
	public void ShowGuildWindow(System.Action onOpen = null)
	{
		//未加入
		if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildid == 0)
		{
			CUIWebService.RequestWithConnectUI("guild/getguildlist", string.Empty, true, true, (result) =>
			{
				List<object> list = result.jsonValue.GetList();
				//是否有記錄
				if (list.Count == 0)
				{
					if (onOpen != null)
						onOpen();
					GameObject go = ShowWindow("UILocal/Prefabs/Guild/UIGuildFree", ShowWindowParam.eMask | ShowWindowParam.eBack | ShowWindowParam.eTopframe);
					if (go != null)
					{
						UIGuildFree ui = go.GetComponent<UIGuildFree>();
						ui.GetGuildList(result.jsonValue.GetList());
					}
				}
				else
				{
					Dictionary<string, object> info = list[0] as Dictionary<string, object>;
					if (Convert.ToString(info["State"]) == "Have Join")
					{
						// After the guild loads, mercenaries load before the guild window opens,
						// while the instance list request separately refreshes the guild-related
						// hints.
						System.Action laod = () =>
						{
							Singleton<MainPlayer>.Instance.Mercenarys.LoadMercenary(string.Empty, () =>
							{
								GameObject go = ShowWindow("UILocal/Prefabs/Guild/UIGuild", true, true, false, false);
								if (go != null)
								{
								}
							});
							Singleton<MainPlayer>.Instance.GuildInformation.GetGuildInstanceList(() =>
							{
								UpdateHintUI(HintType.eGuildInstance);
								UpdateHintUI(HintType.eGuild);
								UpdateHintUI(HintType.eExplore);
								if (UILobby.Instance != null && !UILobby.Instance.ShowMenu2)
								{
									UpdateHintUI(HintType.eSubBotContronl);
								}
							});
						};
						Singleton<MainPlayer>.Instance.GuildInformation.LoadGuild(string.Empty, laod);
					}
					else
					{
						// The last entry holds the leave and join times, which are stored before
						// the free window opens. It is removed from the list only after the window
						// is created.
						Dictionary<string, object> leave = list[list.Count - 1] as Dictionary<string, object>;
						Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor = new Guild(
							Convert.ToInt32(leave["OldJoinTime"]), Convert.ToInt32(leave["JoinTime"]),
							Convert.ToInt32(leave["WeekTime"]), Convert.ToInt32(leave["WeekCount"]));
						GameObject go = ShowWindow("UILocal/Prefabs/Guild/UIGuildFree", ShowWindowParam.eMask | ShowWindowParam.eBack | ShowWindowParam.eTopframe);
						list.RemoveAt(list.Count - 1);
						if (go != null)
						{
							UIGuildFree ui = go.GetComponent<UIGuildFree>();
							ui.GetGuildList(result.jsonValue.GetList());
						}
					}
				}
			});
		}
		else if (Singleton<MainPlayer>.Instance.GuildInformation.CheckMyState())
		{
			Singleton<MainPlayer>.Instance.GuildInformation.LoadGuild(string.Empty, () =>
			{
				if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildid != 0)
				{
					// SetState(false) when the window opens after a reload here, SetState(true) in
					// the direct path below.
					Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.SetState(false);
					GameObject go = ShowWindow("UILocal/Prefabs/Guild/UIGuild", true, true, false, false);
					if (go != null)
					{
						UIGuild ui = go.GetComponent<UIGuild>();
						ui.updateInfor = () =>
						{
						};
					}
				}
				else
				{
					Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
				}
			});
		}
		else
		{
			Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.SetState(true);
			GameObject go = ShowWindow("UILocal/Prefabs/Guild/UIGuild", true, true, false, false);
			if (go != null)
			{
				UIGuild ui = go.GetComponent<UIGuild>();
				ui.updateInfor = () =>
				{
					// The reload runs without the connect overlay flags. The response is a list: a
					// state entry, then on "OK" the guild info and member list, which are copied
					// into the window's NewInfor.
					CUIWebService.RequestWithConnectUI("guild/loadguild", string.Empty, false, false,
							(result) =>
							{
								List<object> gldInfo = result.jsonValue.GetList();
								Dictionary<string, object> State = gldInfo[0] as Dictionary<string, object>;
								if (Convert.ToString(State["State"]) == "OK")
								{
								    // Unity's null check catches a window destroyed before the
								    // response arrived.
								    if (ui == null)
								        return;
									Dictionary<string, object> info = gldInfo[1] as Dictionary<string, object>;
									ui.NewInfor.GuildInfor = new Guild(info);

									// While the window is in begging mode, the begging time
									// already known locally is kept over the fresh server data.
									if (ui.checkbeg)
										ui.NewInfor.GuildInfor.BeggingTime = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.BeggingTime;

									List<object> member = gldInfo[2] as List<object>;
									foreach (Dictionary<string, object> m in member)
									{
										GuildMember M = new GuildMember(m);
										ui.NewInfor.GuildMemberList.Add(M);
									}
								}
								else if (Convert.ToString(State["State"]) == "Not Join")
								{
									Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
								}
								else
								{
									// For any state other than "OK" or "Not Join", the second
									// entry is read as leave data and replaces the player's guild
									// info.
									Dictionary<string, object> leave = gldInfo[1] as Dictionary<string, object>;
									Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor = new Guild(
										Convert.ToInt32(leave["OldJoinTime"]), Convert.ToInt32(leave["JoinTime"]),
										Convert.ToInt32(leave["WeekTime"]), Convert.ToInt32(leave["WeekCount"]));
								}
							});
				};
				// Starts the window's update, which is expected to call updateInfor.
				ui.GoUpdate();
			}
		}
	}
	#endregion
}
