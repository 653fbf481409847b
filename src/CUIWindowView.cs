/*
 * Window holding a scrolling grid of buttons. Initialize shows the grid children that
 * IsButtonActive accepts and hides the rest. It hooks each shown button to ButtonEvent or
 * ButtonError, then scrolls so that a button targeted by the new-player guide comes into view.
 * Subclasses decide through the virtual hooks which buttons exist, which are open and what a click
 * does.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CUIWindowView : CUIWindow
{
    public UIScrollView m_Scroll = null;
    public SpringPanel m_Spring = null;
    public UIGrid m_Grid = null;

    private Vector3 m_ScrollPos = Vector3.zero;

    protected string NewGuideType = string.Empty;
    protected string NewGuideParam = string.Empty;
    
    /// <summary>
    /// Guide buttons of the shown children, keyed by child index and rebuilt on each Initialize.
    /// </summary>
    protected Dictionary<int, NewGuideButton> m_NewGuideButton = new Dictionary<int, NewGuideButton>();

    private Dictionary<UIButton, EventDelegate> m_ClickDelegates = new Dictionary<UIButton, EventDelegate>();

    public virtual bool IsButtonActive(int index)
    {
        return true;
    }

    public virtual bool IsButtonOpen(int index)
    {
        return true;
    }

    public virtual void ButtonEvent(int index)
    {
        
    }

    public virtual void ButtonError(int index)
    {
        
    }

    public virtual bool IsNewGuideButton(int index)
    {
        return true;
    }
    
    protected bool m_bResetPosition = true;

	public override void Initialize ()
	{
        // Saved before any spring moves the scroll view, as the base that the scroll target is
        // measured from.
        m_ScrollPos = m_Scroll.transform.localPosition;

        m_NewGuideButton.Clear();

        List<string> TypeTargetList = Singleton<NewGuide>.Instance.GetTypeTargetValue(NewGuideType, NewGuideParam);

        int guideIndex = -1;
        int guideCount = 0;

        for (int i = 0; i < m_Grid.transform.childCount; i++)
        {
            Transform child = m_Grid.transform.GetChild(i);

            if (IsButtonActive(i))
            {
                child.gameObject.SetActiveSafe(true);

                SetButton(i, child);

                NewGuideButton guideButton = child.GetComponent<NewGuideButton>();

                if (!IsNewGuideButton(i))
                {
                    guideButton.CancelAutoEvent();
                }

                m_NewGuideButton.Add(i, guideButton);

                // guideIndex counts only shown buttons, matching their order in the repositioned
                // grid; when several match, the last one wins. For example, with child 1 hidden, a
                // match on child 3 gives guideIndex 2.
                if (TypeTargetList.Count > 0 && TypeTargetList.Contains(guideButton.m_sValue))
                {
                    guideIndex = guideCount;
                }

                guideCount++;
            }
            else
            {
                child.gameObject.SetActiveSafe(false);
            }
        }       

        m_Grid.Reposition();

        _SpringWindow(guideIndex);
	}

    protected int _ActiveCount()
    {
        int activeCount = 0;

        for (int i = 0; i < m_Grid.transform.childCount; i++)
        {
            if (IsButtonActive(i))
            {
                activeCount++;
            }
        }

        return activeCount;
    }

    protected void _SpringWindow(int index)
    {
        int maxCount = _ActiveCount();

        // -1 means no guide target matched, and the view is not moved.
        if (index != -1)
        {
            // maxCell is how many whole cells fit in the clip width. With a 600 clip, 150-wide
            // cells and 10 shown buttons, maxCell is 4 and index 8 is lowered to 6, so the view
            // ends on the last button; with 3 shown buttons the limit is -1 and the index becomes
            // 0.
            int maxCell = (int)(m_Scroll.panel.baseClipRegion.z / m_Grid.cellWidth);

            if (index > maxCount - maxCell)
            {
                index = maxCount - maxCell;
            }

            if (index < 0)
            {
                index = 0;
            }

            if (m_Spring != null)
            {
                // The target shifts the scroll view left by index cells from its saved position.
                m_Spring.target = m_ScrollPos - new Vector3(index * m_Grid.cellWidth, 0, 0);
                m_Spring.enabled = true;
            }
        }  
    }
    
    private void SetButton(int index, Transform tf)
    {
        // A child named notopen, when present, is shown while the button is not open.
        Transform tfNotOpen = tf.Find("notopen");

        if (tfNotOpen != null)
        {
            tfNotOpen.gameObject.SetActiveSafe(!IsButtonOpen(index));
        }

        UIButton button = tf.GetComponent<UIButton>();

        // The handler this window added at an earlier Initialize is removed, so each button keeps one.
        EventDelegate oldDelegate;
        if (m_ClickDelegates.TryGetValue(button, out oldDelegate))
        {
            button.onClick.Remove(oldDelegate);
        }

        EventDelegate clickDelegate = new EventDelegate(() => 
        {
            // Openness is checked at click time, not when the handler is built.
            if (IsButtonOpen(index))
            {
                ButtonEvent(index);
            }
            else
            {
                ButtonError(index);
            }
        });

        button.onClick.Add(clickDelegate);
        m_ClickDelegates[button] = clickDelegate;
    }

    public override string GetPath ()
	{
        return string.Empty;
	}

    public override bool OnUndo()
    {
        return true;
    }
}
