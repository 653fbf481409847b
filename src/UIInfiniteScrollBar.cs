using UnityEngine;

/// <summary>
/// Scroll bar of a list built with UIWrapContent, whose children are reused, so the bar's size
/// can't come from the children. fMoreItemBuffer is how many items the list holds beyond one
/// screen.
/// </summary>
public class UIInfiniteScrollBar : MonoBehaviour
{
    public UIScrollBar m_ScrollBar;

    public float fMoreItemBuffer = 0f;

    /// <summary>
    /// Shows the bar only when the list holds more than one screen, at its start.
    /// </summary>
    public void Reposition()
    {
        m_ScrollBar.gameObject.SetActiveSafe(fMoreItemBuffer > 0f);
        m_ScrollBar.value = 0f;
    }

    public void Reset()
    {
        m_ScrollBar.value = 0f;
    }
}
