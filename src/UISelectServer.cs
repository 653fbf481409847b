/*
 * Runs a two-mode picker. One mode pages through the servers of the selected area, and the other
 * pages through all areas. The shared Left and Right buttons page whichever mode is active. Init
 * copies the area keys, then loads the current area through SetArea. That call's continuation
 * fills the server key list and page indices before the first page is drawn. Choosing an area
 * reloads it and returns to server mode, while choosing a server passes its key to OnFinished and
 * closes the window. Page size in each mode equals the child count of its grid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UISelectServer : CUIWindow
{
    /// <summary>
    /// Starts at SelectServer, the enum's first value, so the first SetState(m_State) in Init draws
    /// a server page.
    /// </summary>
    private State m_State;
    private AreaInfo m_SelectArea;
    public GameObject m_goServer;
    public GameObject m_goArea;
    /// <summary>
    /// Receives SetArea's continuation plus a localized text; when this is set, SetArea's work
    /// waits until the callback invokes the continuation.
    /// </summary>
    private Action<Action, string> OnRequestArea;
    private Action<string> OnFinished;
    /// <summary>
    /// 目前伺服器按鈕上方
    /// </summary>
    public GameObject Top;
    public UILabel RecentServerName;
    public UIButton AreaButton;
    public UILabel AreaName;

    private string ServerID = string.Empty;

    private int ServerPageIndex;
    public UIGrid ServerGrid;

    /// <summary>
    /// Area keys in the order Main.Instance.AreaList enumerates them; page and slot positions index
    /// into this list.
    /// </summary>
    private List<string> m_AreaList = new List<string>();
    private int AreaPageIndex;
    public UIGrid AreaGrid;

    public UIButton LeftButton;
    public UIButton RightButton;
    public UIButton BackButton;

    /// <summary>
    /// Server keys of m_SelectArea, rebuilt by each SetArea; a clicked slot maps back to a key
    /// through this list.
    /// </summary>
    private List<string> m_ServerList = new List<string>();

    private int ServerButtonCount
    {
        get
        {
            return ServerGrid.transform.childCount;
        }
    }

    private int AreaButtonCount
    {
        get
        {
            return AreaGrid.transform.childCount;
        }
    }

    public void Init(string serverID, Action<Action, string> onRequestArea, Action<string> onFinished)
    {
        ServerID = serverID;
        OnRequestArea = onRequestArea;
        OnFinished = onFinished;

        foreach (var area in Main.Instance.AreaList.Keys)
        {
            m_AreaList.Add(area);
        }

        // The label is filled inside the continuation because m_SelectArea is only set once
        // SetArea's work has run.
        SetArea(Main.Instance.SelectArea, () =>
        {
            SetState(m_State);
            RecentServerName.text = m_SelectArea.m_Name + " - " + m_SelectArea.GetDefaultServerInfo().m_sName;
        });

        // Toggles modes: from server mode it opens the area list, and from area mode OnUndo
        // returns to server mode.
        AreaButton.onClick.Add(new EventDelegate(() =>
        {
            if (m_State == State.SelectServer)
            {
                SetState(State.SelectArea);
            }
            else if (m_State == State.SelectArea)
            {
                OnUndo();
            }
        }));

        LeftButton.onClick.Add(new EventDelegate(() =>
        {
            if (m_State == State.SelectServer)
            {
                if(ServerPageIndex - 1 >= 0)
                {
                    ShowServerPage(ServerPageIndex - 1);
                }
            }
            else if(m_State == State.SelectArea)
            {
                if (AreaPageIndex - 1 >= 0)
                {
                    ShowAreaPage(AreaPageIndex - 1);
                }
            }
        }));
        RightButton.onClick.Add(new EventDelegate(() =>
        {
            if (m_State == State.SelectServer)
            {
                // The last page index is (count - 1) / slots; with 13 servers and 6 slots it is 12
                // / 6 = 2, so paging right stops at page 2.
                if (ServerPageIndex + 1 <= (m_SelectArea.ServerList.Count - 1) / ServerButtonCount)
                {
                    ShowServerPage(ServerPageIndex + 1);
                }
            }
            else if (m_State == State.SelectArea)
            {
                if (AreaPageIndex + 1 <= (m_AreaList.Count - 1) / AreaButtonCount)
                {
                    ShowAreaPage(AreaPageIndex + 1);
                }
            }
        }));
    }

    private void SetState(State st)
    {
        m_State = st;
        m_goServer.SetActiveSafe(m_State == State.SelectServer);
        m_goArea.SetActiveSafe(m_State == State.SelectArea);

        if (m_State == State.SelectServer)
        {
            ShowServerPage(ServerPageIndex);
        }
        else if (m_State == State.SelectArea)
        {
            ShowAreaPage(AreaPageIndex);
        }
    }

    private void SetArea(string select, Action onFinished)
    {
        // The global selection and portal URL change before OnRequestArea is called, so they
        // already name the new area when that callback runs.
        Main.Instance.SelectArea = select;
        WebService.CWebService.m_sPortalURL = Main.Instance.SelectAreaInfo.m_url;

        Action act = () => 
        {
            m_SelectArea = Main.Instance.AreaList[select];
            m_ServerList.Clear();
            foreach (var server in m_SelectArea.ServerList.Keys)
            {
                m_ServerList.Add(server);
            }

            // Opens on the page holding the selected item; for example, a default server at index
            // 7 with 6 slots lands on page 1. IndexOf gives -1 when absent, and -1 / 6 truncates
            // to page 0.
            AreaPageIndex = m_AreaList.IndexOf(select) / AreaButtonCount;
            ServerPageIndex = m_ServerList.IndexOf(m_SelectArea.m_DefaultServer) / ServerButtonCount;
            AreaName.text = m_SelectArea.m_Name;

            if (onFinished != null)
            {
                onFinished();
            }
        };

        if (OnRequestArea != null)
        {
            OnRequestArea(act, Localization.Get("LS34"));
        }
        else
        {
            act();
        }
    }

    private void ShowServerPage(int page)
    {
        ServerPageIndex = page;
        // Slots past the end of the list are hidden, so a last page holding one server shows slot
        // 0 only.
        for (int i = 0; i < ServerButtonCount; i++)
        {
            int index = ServerPageIndex * ServerButtonCount + i;
            if (index < m_ServerList.Count)
            {
                SetServerButton(i, m_SelectArea.ServerList[m_ServerList[index]]);
            }
            else
            {
                SetServerButton(i, null);
            }
        }
        // Arrow visibility uses the same bounds as the click handlers, so an arrow is shown only
        // when paging that way would move.
        LeftButton.gameObject.SetActiveSafe(ServerPageIndex - 1 >= 0);
        RightButton.gameObject.SetActiveSafe(ServerPageIndex + 1 <= (m_ServerList.Count - 1) / ServerButtonCount);
    }

    private void SetServerButton(int index, ServerInfo info)
    {
        if (info == null)
        {
            // Slots are found by child name, so grid children must be named 0, 1, 2 and so on up
            // to the slot count minus one.
            ServerGrid.transform.Find(index.ToString()).gameObject.SetActiveSafe(false);
        }
        else
        {
            ServerGrid.transform.Find(index.ToString()).gameObject.SetActiveSafe(true);
            ServerGrid.transform.Find(index.ToString() + "/Button/Server").GetComponent<UILabel>().text = info.m_sName;
            ServerGrid.transform.Find(index.ToString() + "/Button/Status").GetComponent<UILabel>().text = info.m_sStatus;
            UIButton btn = ServerGrid.transform.Find(index.ToString() + "/Button").GetComponent<UIButton>();
            // Highlights the server whose ID, as a string, equals the serverID given to Init.
            btn.normalSprite = info.m_sID.ToString() == ServerID ? "ID_button_p07a_1" : "ID_button_p07a";
            // Clearing first keeps one handler per slot, since every page redraw rebinds the same
            // buttons.
            btn.onClick.Clear();
            btn.onClick.Add(new EventDelegate(() =>
            {
                if (OnFinished != null)
                {
                    // The key is recomputed from the current page at click time; it matches the
                    // shown server because each page change rebinds the slot.
                    OnFinished(m_ServerList[ServerPageIndex * ServerButtonCount + index]);
                }

                OnClose();
            }));
        }
    }

    private void ShowAreaPage(int page)
    {
        AreaPageIndex = page;
        for (int i = 0; i < AreaButtonCount; i++)
        {
            int index = AreaPageIndex * AreaButtonCount + i;
            if (index < m_AreaList.Count)
            {
                SetAreaButton(i, Main.Instance.AreaList[m_AreaList[index]]);
            }
            else
            {
                SetAreaButton(i, null);
            }
        }
        LeftButton.gameObject.SetActiveSafe(AreaPageIndex - 1 >= 0);
        RightButton.gameObject.SetActiveSafe(AreaPageIndex + 1 <= (m_AreaList.Count - 1) / AreaButtonCount);
    }

    private void SetAreaButton(int index, AreaInfo info)
    {
        if (info == null)
        {
            AreaGrid.transform.Find(index.ToString()).gameObject.SetActiveSafe(false);
        }
        else
        {
            Transform tr = AreaGrid.transform.Find(index.ToString());
            tr.gameObject.SetActiveSafe(true);
            tr.Find("Server").GetComponent<UILabel>().text = info.m_Name;
            UIButton btn = tr.GetComponent<UIButton>();
            // Highlights the area that is currently loaded.
            btn.normalSprite = info.m_Key == m_SelectArea.m_Key ? "ID_button_p08a_1" : "ID_button_p08a";
            btn.onClick.Clear();
            btn.onClick.Add(new EventDelegate(() =>
            {
                // Reloading the area resets ServerPageIndex to its default server's page, and only
                // then does the view switch to server mode.
                SetArea(info.m_Key, () =>
                {
                    SetState(State.SelectServer);
                });
            }));
        }
    }

    public override void Initialize()
    {
        BackButton.onClick.Add(new EventDelegate(() =>
        {
            OnUndo();
        }));
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/UISelectServer";
    }

    /// <summary>
    /// Back steps out one level, from area mode to server mode or from server mode to closing; the
    /// true return is unconditional.
    /// </summary>
    public override bool OnUndo()
    {
        if (m_State == State.SelectArea)
        {
            SetState(State.SelectServer);
        }
        else if (m_State == State.SelectServer)
        {
            OnClose();
        }

        return true;
    }

    private enum State
    {
        SelectServer,
        SelectArea,
    }
}
