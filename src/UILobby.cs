using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The lobby's 2D layer: menu, mission guide, joystick lock and the pooled name labels of the
/// lobby characters. LobbyMain binds itself through InitLobbyMain.
/// </summary>
public class UILobby : MonoBehaviour
{
    private static UILobby m_Instance = null;

    public static UILobby Instance
    {
        get { return m_Instance; }
    }

    public LobbyMain lobbyMain = null;

    /// <summary>
    /// Whether the lobby shows a joystick; without one LobbyMain disables it.
    /// </summary>
    public bool joystick = true;

    /// <summary>
    /// True while the second menu page is open; hint refreshes of the bottom menu wait until it
    /// closes.
    /// </summary>
    public bool ShowMenu2 = false;

    public UILabel Gem;

    /// <summary>
    /// The arrow pointing the player to the next mission.
    /// </summary>
    public GameObject MissionArrow;

    public UIButton BackButton;
    public UIPanel BackButtonPanel;
    public UIPanel MenuPanel;

    public UIPanel LobbyHUDNamePanel;
    public GameObject LobbyHUDNamePrefab;

    /// <summary>
    /// Off while the 3D lobby is hidden behind a window; the name labels stop following then.
    /// </summary>
    public bool EnableSet3DTo2D = true;

    private Stack<LobbyHUDName> m_HUDNamePool = new Stack<LobbyHUDName>();

    void Awake()
    {
        m_Instance = this;
    }

    void OnDestroy()
    {
        if (m_Instance == this)
        {
            m_Instance = null;
        }
        MRelease.ClearAllObjectPoint(this);
    }

    public void InitLobbyMain(LobbyMain main)
    {
        lobbyMain = main;
    }

    /// <summary>
    /// Hands CUIManager the lobby's back button and menu, which each window shows or hides as it
    /// opens and closes: shown ones are raised over the window, hidden ones lowered under it. The
    /// back button goes back one window and is hidden again when the last window has closed.
    /// </summary>
    public void Initialize()
    {
        CUIManager uiMgr = Singleton<CUIManager>.Instance;

        uiMgr.m_fnShowBackButton = (show, depth) =>
        {
            if (this != null)
            {
                BackButtonPanel.gameObject.SetActiveSafe(show);
                CUIManager.SetPanelDepth(BackButtonPanel, show, depth);
            }
        };

        uiMgr.m_fnShowMenu = (show, depth) =>
        {
            if (this != null)
            {
                CUIManager.SetPanelDepth(MenuPanel, show, depth);
            }
        };

        uiMgr.m_fnLastWindow = () =>
        {
            if (this != null)
            {
                BackButtonPanel.gameObject.SetActiveSafe(false);
            }
        };

        BackButton.onClick.Add(new EventDelegate(() =>
        {
            Singleton<CUIManager>.Instance.UndoLastWindow();
        }));
        BackButtonPanel.gameObject.SetActiveSafe(false);
    }

    /// <summary>
    /// Once the lobby has loaded: the gem counter shows the player's gems and follows each change
    /// (MainPlayer.fnUpdateUI), and the mission arrow follows the missions.
    /// </summary>
    public void SettingUI()
    {
        Singleton<MainPlayer>.Instance.fnUpdateUI = RefreshMoney;
        RefreshMoney();
        MissionDirect();
    }

    private void RefreshMoney()
    {
        if (this != null)
        {
            Gem.text = Singleton<MainPlayer>.Instance.Gem.ToString();
        }
    }

    public void LockJoyStick()
    {
        if (lobbyMain != null)
        {
            lobbyMain.EnableJoystick(false);
        }
    }

    public void UnLockJoyStick()
    {
        if (lobbyMain != null && joystick)
        {
            lobbyMain.EnableJoystick(true);
        }
    }

    /// <summary>
    /// Stops the main character's walk to a tapped point or NPC.
    /// </summary>
    public void CancelPathFind()
    {
        if (lobbyMain != null)
        {
            lobbyMain.CancelMainCharacterAI();
        }
    }

    /// <summary>
    /// Shows or hides the arrow that points the player to the next mission; without an argument it
    /// follows the current mission state.
    /// </summary>
    public void MissionDirect(bool show)
    {
        MissionArrow.SetActiveSafe(show);
    }

    /// <summary>
    /// The arrow shows while a finished mission waits to be closed.
    /// </summary>
    public void MissionDirect()
    {
        MissionDirect(Singleton<MainPlayer>.Instance.IsQuestHint());
    }

    public void RefreshLobbyButton()
    {
        throw new System.NotImplementedException();
    }

    public void SetIActivityRedNotifyNotify()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// A remote player left: its character is no longer shown.
    /// </summary>
    public void PeopleDestory(int accountID)
    {
        throw new System.NotImplementedException();
    }

    public void PeopleHide()
    {
        throw new System.NotImplementedException();
    }

    public LobbyHUDName CreateHUDName()
    {
        GameObject go = NGUITools.AddChild(LobbyHUDNamePanel.gameObject, LobbyHUDNamePrefab);
        return go == null ? null : go.GetComponent<LobbyHUDName>();
    }

    /// <summary>
    /// A label from the pool, or null when the pool is empty.
    /// </summary>
    public LobbyHUDName GetLobbyHUDName()
    {
        while (m_HUDNamePool.Count > 0)
        {
            LobbyHUDName hudName = m_HUDNamePool.Pop();
            if (hudName != null)
            {
                hudName.gameObject.SetActiveSafe(true);
                return hudName;
            }
        }
        return null;
    }

    public void AddLobbyHUDNameToPool(LobbyHUDName hudName)
    {
        hudName.SetTarget(null, false);
        hudName.gameObject.SetActiveSafe(false);
        m_HUDNamePool.Push(hudName);
    }

    /// <summary>
    /// A world position in the local units of the 2D layer, measured from the screen centre.
    /// </summary>
    public Vector3 Get2DLocalPosition(Vector3 worldPos)
    {
        Vector3 screen = lobbyMain.Camera3D.WorldToScreenPoint(worldPos);
        float scale = UIAutoResize.UIScale;
        return new Vector3((screen.x - Screen.width * 0.5f) * scale, (screen.y - Screen.height * 0.5f) * scale, 0f);
    }

    /// <summary>
    /// Whether a 2D-layer position lies within the screen grown by half its size on each side, so
    /// characters just off screen keep their labels.
    /// </summary>
    public bool InLargeScreen(Vector3 localPos)
    {
        Vector2 center = UIAutoResize.ScreenCenter;
        return Mathf.Abs(localPos.x) <= center.x * 2f && Mathf.Abs(localPos.y) <= center.y * 2f;
    }
}
