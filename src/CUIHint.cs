using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A hint badge (red dot). Its owner decides whether it shows through SetActiveType, usually from
/// onRefresh, which runs on Refresh and on every CUIManager.UpdateHint of a registered type.
/// SetHide hides it whatever its active state.
/// </summary>
public class CUIHint : MonoBehaviour
{
    public System.Action onRefresh;

    private bool m_bActive = false;
    private bool m_bHide = false;
    private bool m_bGuideHide = false;
    private List<UpdateHintType> m_listRegister = new List<UpdateHintType>();

    public void Register(UpdateHintType type)
    {
        if (!m_listRegister.Contains(type))
        {
            m_listRegister.Add(type);
            Singleton<CUIManager>.Instance.RegisterUpdateHint(type, this);
        }
    }

    public void Refresh()
    {
        if (onRefresh != null)
        {
            onRefresh();
        }
    }

    public void SetActiveType(bool active)
    {
        m_bActive = active;
        _Apply();
    }

    /// <summary>
    /// Hides the badge; byGuide marks a hide of the new-player guide, which is kept apart from the
    /// manager's, so each lifts only its own.
    /// </summary>
    public void SetHide(bool hide, bool byGuide = false)
    {
        if (byGuide)
        {
            m_bGuideHide = hide;
        }
        else
        {
            m_bHide = hide;
        }
        _Apply();
    }

    void _Apply()
    {
        gameObject.SetActiveSafe(m_bActive && !m_bHide && !m_bGuideHide);
    }

    void OnDestroy()
    {
        for (int i = 0, imax = m_listRegister.Count; i < imax; i++)
        {
            Singleton<CUIManager>.Instance.UnRegisterUpdateHint(m_listRegister[i], this);
        }
        m_listRegister.Clear();
    }
}
