/*
 * Tab container window: each button in m_Buttons opens the sub-window prefab at the same index of
 * m_UIName. The prefab is loaded from Resources as a child, with a panel one depth above this
 * window. Initialize wires the buttons, hides those that CanShowSubWindow rejects and opens the
 * first allowed tab. Only one sub-window is held in m_uiWindow, and switching tabs destroys the
 * previous one. Subclasses fill m_UIName and the sprite names and may override the two virtual
 * hooks.
 */
using UnityEngine;


public class CUITabWindow : CUIWindow
{
	/// <summary>
	/// The currently open sub-window, or null before any tab has opened.
	/// </summary>
	CUIWindow m_uiWindow = null;

	protected string[] m_UIName;
	public UIButton[] m_Buttons;

	protected string m_sEnableSprite = string.Empty;
	protected string m_sDisableSprite = string.Empty;

	public override void Initialize ()
	{
        for (int i = 0, imax = m_Buttons.Length; i < imax; i++)
        {
            InitButton(i);
        }

        RefreshButtonState();

        if (m_UIName != null)
        {
            for (int i = 0, imax = m_UIName.Length; i < imax; i++)
            {
                bool bShow = CanShowSubWindow(i);

                if (bShow)
                {
                    ShowSubWindow(i);
                    break;
                }
            }
        }
	}

	private void InitButton(int index)
	{
		// Clearing first keeps a single click handler when Initialize runs again; the lambda
		// captures this call's index, so each button opens its own tab.
		m_Buttons [index].onClick.Clear ();
		m_Buttons [index].onClick.Add(new EventDelegate(() => 
		                                				{
			ShowSubWindow(index);
		                                				}));
	}

    private void RefreshButtonState()
    {
        for (int i = 0, imax = m_Buttons.Length; i < imax; i++)
        {
            bool bShow = CanShowSubWindow(i);
            m_Buttons[i].gameObject.SetActiveSafe(bShow);
        }
    }

    protected virtual bool CanShowSubWindow(int index)
    {
        return true;
    }

    protected virtual void SubWindowError(int index)
    {

    }

	protected void ShowSubWindow(int index)
	{
        if(CanShowSubWindow(index) == false)
        {
            SubWindowError(index);
            return;
        }

		if(m_UIName == null)
		{
			return;
		}

		if(index < 0 || index >= m_UIName.Length)
		{
			return;
		}

		if(m_uiWindow != null)
		{
			// Clicking the tab already shown does nothing, provided the open sub-window's GetPath
			// returns its resource path.
			if(m_uiWindow.GetPath() == m_UIName[index])
			{
				return;
			}

            UnityEngine.Object.Destroy(m_uiWindow.gameObject);
			m_uiWindow = null;
		}

		for(int i = 0; i < m_Buttons.Length; i++)
		{
			if(i == index)
			{
				// An empty sprite name leaves the button's sprite unchanged.
				if(m_sEnableSprite != string.Empty)
				{
					m_Buttons[i].normalSprite = m_sEnableSprite as string;
				}
			}
			else
			{
				if(m_sDisableSprite != string.Empty)
				{
					m_Buttons[i].normalSprite = m_sDisableSprite;
				}
			}
		}

		GameObject obj = NGUITools.AddChild(this.gameObject, Resources.Load(m_UIName[index], typeof(GameObject)) as GameObject);

		if(obj != null)
		{
			UIPanel panel = obj.GetComponent<UIPanel>();

			if(panel == null)
			{
				panel = obj.AddComponent<UIPanel>();
			}

			panel.depth = Depth + 1;

			m_uiWindow = obj.GetComponent<CUIWindow>();
			m_uiWindow.Depth = panel.depth;
			m_uiWindow.Initialize();
		}
	}

	public override string GetPath ()
	{
		return string.Empty;
	}

	public override bool OnUndo()
	{
		OnClose();
		return true;
	}
}
