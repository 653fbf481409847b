/*
 * Shows the player's quests as a vertical column of row prefabs inside a scroll view, filtered by
 * a reset type that two tab buttons switch between 1 and 0. Initialize records the scroll's home
 * position, builds the rows once and wires the tabs. Refresh updates the hint markers and springs
 * the scroll back home, and the rows are rebuilt only in the spring's finish callback. Each
 * rebuild destroys the old rows, asks MainPlayer to refresh its quests, and splits the matching
 * quests into finished and unfinished lists. It then lays the rows out 190 units apart: finished
 * quests first, then an optional VIP row for type 1, then the rest.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIQuest : CUIWindow
{

    public UIButton m_DailyButton;
    public CUIHint m_DailyHint;
    public UIButton m_NormalButton;
    public CUIHint m_NormalHint;
    public UIScrollView m_Scroll;
    public SpringPanel m_SpringPanel;

    /// <summary>
    /// Filled by ResetQuestList and read right after by ResetQuestData; both are cleared at the
    /// start of every rebuild.
    /// </summary>
    List<Quest> m_FinishQuestList = new List<Quest>();
    List<Quest> m_QuestList = new List<Quest>();

    /// <summary>
    /// Local position of the scroll content, captured once in Initialize just after ResetPosition;
    /// each Refresh springs back to it before rebuilding.
    /// </summary>
    Vector3 m_vScrollPos = Vector3.zero;

    public override void Show()
    {
        Refresh();
        base.Show();
    }

    void DeleteContentChilds()
    {
        // Unity defers Destroy to the end of the frame, so these rows may still be found by child
        // searches within the same frame.
        UIQuestData[] children = m_Scroll.transform.GetComponentsInChildren<UIQuestData>();
        foreach (UIQuestData child in children)
        {
            if (child != null)
                Destroy(child.gameObject);
        }
    }

    public void Refresh(bool hint)
    {
        if (hint)
        {
            m_DailyHint.SetActiveType(MainPlayer.Instance.IsDailyQuestHint(true));
            m_NormalHint.SetActiveType(MainPlayer.Instance.IsNormalQuestHint(true));
        }

        // A strength of float.MaxValue makes the spring reach the home position almost at once, so
        // the rebuild in onFinished runs with the scroll already at the top. Assigning onFinished
        // replaces any earlier callback rather than adding one.
        m_SpringPanel.target = m_vScrollPos;
        m_SpringPanel.strength = float.MaxValue;
        m_SpringPanel.onFinished = delegate ()
        {
            ResetQuestData(MainPlayer.Instance.m_iQuestResetType);
        };
        m_SpringPanel.enabled = true;        
    }

    public void Refresh()
    {
        Refresh(true);
        // The parameterless form always updates the hints and also tells the lobby to update its
        // mission indicator.
        UILobby.Instance.MissionDirect(true);
    }

    void ResetQuestData(int resetType)
    {
        DeleteContentChilds();
        MainPlayer.Instance.QuestRefresh();
        ResetQuestList(resetType);
        // baseID counts the rows placed so far, so each later group continues the column; for
        // example, 2 finished quests plus the VIP row give baseID 3, and the first unfinished
        // quest sits at y = -570.
        int baseID = 0;
        for (int i = 0; i < m_FinishQuestList.Count; ++i)
        {
            GameObject q = NGUITools.AddChild(m_Scroll.gameObject, (GameObject)Resources.Load("UILocal/Prefabs/UIQuestData", typeof(GameObject)));
            q.transform.localPosition = new Vector3(0, i * (-190.0f));
            q.GetComponent<UIQuestData>().Init(this, m_FinishQuestList[i]);
        }
        baseID += m_FinishQuestList.Count;

        // The VIP gift row exists only on the type 1 tab and only when the monthly card version is
        // enabled.
        if (resetType == 1 && CommonData.Instance.IsVersionEnable(VersionControl.MonthlyCard))
        {
            GameObject q = NGUITools.AddChild(m_Scroll.gameObject, (GameObject)Resources.Load("UILocal/Prefabs/UIQuestData", typeof(GameObject)));
            q.transform.localPosition = new Vector3(0, baseID * (-190.0f));
            q.GetComponent<UIQuestData>().InitVIP(this);
            baseID++;
        }

        for (int i = 0; i < m_QuestList.Count; ++i)
        {
            GameObject q = NGUITools.AddChild(m_Scroll.gameObject, (GameObject)Resources.Load("UILocal/Prefabs/UIQuestData", typeof(GameObject)));            
            q.transform.localPosition = new Vector3(0, (i + baseID) * (-190.0f));
            q.GetComponent<UIQuestData>().Init(this, m_QuestList[i]);
        }
        baseID += m_QuestList.Count;
    }

    public override void Initialize()
    {
        m_Scroll.ResetPosition();
        m_vScrollPos = m_Scroll.transform.localPosition;        
        m_DailyHint.SetActiveType(MainPlayer.Instance.IsDailyQuestHint(true));
        m_NormalHint.SetActiveType(MainPlayer.Instance.IsNormalQuestHint(true));

        ResetQuestData(MainPlayer.Instance.m_iQuestResetType);

        // With the monthly card off, a type 1 tab that has no unfinished quests falls back to type
        // 0 and is rebuilt, so the window opens on the other tab.
        if(CommonData.Instance.IsVersionEnable(VersionControl.MonthlyCard) == false
            && MainPlayer.Instance.m_iQuestResetType == 1 
            && m_QuestList.Count == 0 )
        {
            MainPlayer.Instance.m_iQuestResetType = 0;
            ResetQuestData(MainPlayer.Instance.m_iQuestResetType);
        }

        // The tab matching the active type gets the sprite with the _1 suffix, and the other tab
        // gets the plain sprite; the click handlers below swap them the same way.
        if(MainPlayer.Instance.m_iQuestResetType == 1)
        {
            m_DailyButton.normalSprite = "ID_button_p07a_1";
            m_NormalButton.normalSprite = "ID_button_p07a";
        }
        else
        {
            m_DailyButton.normalSprite = "ID_button_p07a";
            m_NormalButton.normalSprite = "ID_button_p07a_1";
        }

        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            // The scroll panel is drawn one depth above the window's own panel, so the rows render
            // over the window background.
            m_Scroll.GetComponent<UIPanel>().depth = panel.depth + 1;
        }

        // Tab clicks pass false to Refresh, so the hint markers are left as they were. The
        // handlers are added each time Initialize runs.
        m_DailyButton.onClick.Add(new EventDelegate(delegate ()
        {
            m_DailyButton.normalSprite = "ID_button_p07a_1";
            m_NormalButton.normalSprite = "ID_button_p07a";
            MainPlayer.Instance.m_iQuestResetType = 1;
            Refresh(false);
        }));
        m_NormalButton.onClick.Add(new EventDelegate(delegate ()
        {
            m_DailyButton.normalSprite = "ID_button_p07a";
            m_NormalButton.normalSprite = "ID_button_p07a_1";
            MainPlayer.Instance.m_iQuestResetType = 0;
            Refresh(false);
        }));
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIQuest";
    }

    public override bool OnUndo()
    {
        // Undo closes the window and reports the event as handled.
        OnClose();
        return true;
    }

    void ResetQuestList(int resetType)
    {
        m_FinishQuestList.Clear();
        m_QuestList.Clear();
        // A quest is kept only if it is not closed, its version is enabled and its reset type
        // matches; finished and unfinished quests go to separate lists.
        foreach (Quest q in MainPlayer.Instance.questrecord.GetQuestLists())
        {
            if (!q.IsQuestClose() 
                && CommonData.Instance.IsVersionEnable(q.m_QuestData.m_sVersion)
                && q.m_QuestData.m_iResetType == resetType)
            {
                if (q.IsQuestFinish())
                    m_FinishQuestList.Add(q);
                else
                    m_QuestList.Add(q);
            }
        }

        // Quests targeted by the new-player guide move to the front of the finished list in
        // id_list order. Going backwards and inserting at 0 keeps that order: ids "5" then "9"
        // insert 9, then 5, giving [5, 9, …]. Ids that match no finished quest are ignored.
        List<string> id_list = NewGuide.Instance.GetTypeTargetValue("Quest");
        if (id_list.Count > 0)
        {
            List<Quest> _templist = new List<Quest>();
            for (int i = 0, imax = id_list.Count; i < imax; ++i)
            {
                for (int j = 0, jmax = m_FinishQuestList.Count; j < jmax; ++j)
                {
                    if (m_FinishQuestList[j].m_iID.ToString() == id_list[i])
                    {
                        _templist.Add(m_FinishQuestList[j]);
                        break;
                    }
                }
            }
            for (int i = _templist.Count - 1; i >= 0; i--)
            {
                if (m_FinishQuestList.Remove(_templist[i]))
                    m_FinishQuestList.Insert(0, _templist[i]);
            }
        }
    }
}
