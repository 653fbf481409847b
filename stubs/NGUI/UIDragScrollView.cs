// Stand-in for NGUI's UIDragScrollView: hands the press and drag messages of its object to a scroll view.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    protected void Start()
    {
        if (scrollView == null)
        {
            scrollView = GetComponentInParent<UIScrollView>();
        }
    }

    protected void OnPress(bool pressed)
    {
        if (enabled && scrollView != null)
        {
            scrollView.Press(pressed);
        }
    }

    protected void OnDrag(Vector2 delta)
    {
        if (enabled && scrollView != null)
        {
            scrollView.Drag(delta);
        }
    }
}
