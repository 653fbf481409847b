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

    /// <summary>
    /// The enter control: shown while the main character stands by a service character, it opens
    /// that character's feature.
    /// </summary>
    public UIButton EnterButton;

    /// <summary>
    /// The red dot on the activity button, shown until the player has opened the activities
    /// (UIActivity clears the "UIActivityRedNotify" flag).
    /// </summary>
    public GameObject ActivityRedNotify;

    /// <summary>
    /// The trace-back event's button, shown while the event is open; it opens the event's window.
    /// </summary>
    public UIButton TraceBackButton;

    /// <summary>
    /// Opens the player card, which runs SettingUI again as it closes.
    /// </summary>
    public UIButton PlayerInfoButton;

    /// <summary>
    /// Opens the chat on the world talk.
    /// </summary>
    public UIButton TalkButton;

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
        // The enter control follows the service character the main character stands by.
        main.WhenGetNPC = () =>
        {
            if (this != null)
            {
                EnterButton.gameObject.SetActiveSafe(true);
            }
        };
        main.WhenNPCisNull = () =>
        {
            if (this != null)
            {
                EnterButton.gameObject.SetActiveSafe(false);
            }
        };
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

        EnterButton.onClick.Add(new EventDelegate(() =>
        {
            if (lobbyMain != null && lobbyMain.currentSelectedNPC != null)
            {
                EnterNPC(lobbyMain.currentSelectedNPC);
            }
        }));
        EnterButton.gameObject.SetActiveSafe(false);

        TraceBackButton.onClick.Add(new EventDelegate(() =>
        {
            Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UITraceBack");
        }));

        PlayerInfoButton.onClick.Add(new EventDelegate(() =>
        {
            GameObject go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/PlayerInfoSetting");
            if (go != null)
            {
                go.GetComponent<LobbyPlayerInfoSetting>().RefreshPlayer = SettingUI;
            }
        }));

        TalkButton.onClick.Add(new EventDelegate(() =>
        {
            Singleton<MainPlayer>.Instance.TalkInformation.GetTalk(TalkButton.gameObject, true, false);
        }));
    }

    /// <summary>
    /// Opens the feature of a service character, through CUIManager and its locks. A type with no
    /// window, or whose feature the server turned off, opens nothing.
    /// </summary>
    public void EnterNPC(LobbyCharacter npc)
    {
        UIWindowType type = LobbyCharacter.ToWindowType(npc.lobbyType);
        if (type != UIWindowType.None && LobbyCharacter.VersionEnable(npc.lobbyType))
        {
            Singleton<CUIManager>.Instance.ShowWindowByType(type);
        }
    }

    /// <summary>
    /// Once the lobby has loaded, and again as the player card closes: the gem counter shows the
    /// player's gems and follows each change (MainPlayer.fnUpdateUI, joined once), and the mission
    /// arrow follows the missions.
    /// </summary>
    public void SettingUI()
    {
        Singleton<MainPlayer>.Instance.fnUpdateUI -= RefreshMoney;
        Singleton<MainPlayer>.Instance.fnUpdateUI += RefreshMoney;
        RefreshMoney();
        MissionDirect();
        RefreshLobbyButton();
        SetIActivityRedNotifyNotify();
        // The marquee runs in the lobby and scrolls the world talk, which the talk hints' check loads;
        // the notices show once a login, as the lobby first opens.
        Singleton<CUIManager>.Instance.ShowAllMarquee();
        Singleton<MainPlayer>.Instance.TalkInformation.CheckTalkHint(null);
        if (!Singleton<MainPlayer>.Instance.m_bBulletinShown)
        {
            Singleton<MainPlayer>.Instance.m_bBulletinShown = true;
            Singleton<CUIManager>.Instance.ShowBulletin();
        }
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

    /// <summary>
    /// The event buttons follow the player's events: the trace-back button shows while the event
    /// is open.
    /// </summary>
    public void RefreshLobbyButton()
    {
        TraceBackButton.gameObject.SetActiveSafe(Singleton<MainPlayer>.Instance.traceBackOpen);
    }

    /// <summary>
    /// The activity red dot shows while the player's flag is pending (1, or never set).
    /// </summary>
    public void SetIActivityRedNotifyNotify()
    {
        ActivityRedNotify.SetActiveSafe(PlayerPrefs.GetInt("UIActivityRedNotify" + Singleton<Main>.Instance.PlayerUniqueLabel, 1) == 1);
    }

    /// <summary>
    /// A remote player left: its character is no longer shown.
    /// </summary>
    public void PeopleDestory(int accountID)
    {
        if (lobbyMain == null)
        {
            return;
        }
        for (int i = lobbyMain.RemoteCharacters.Count - 1; i >= 0; i--)
        {
            LobbyCharacter people = lobbyMain.RemoteCharacters[i] as LobbyCharacter;
            if (people != null && people.accountID == accountID)
            {
                lobbyMain.RemoteCharacters.RemoveAt(i);
                Destroy(people.gameObject);
            }
        }
    }

    /// <summary>
    /// The remote players are hidden, with their name labels.
    /// </summary>
    public void PeopleHide()
    {
        if (lobbyMain == null)
        {
            return;
        }
        for (int i = 0; i < lobbyMain.RemoteCharacters.Count; i++)
        {
            lobbyMain.RemoteCharacters[i].gameObject.SetActiveSafe(false);
        }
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
