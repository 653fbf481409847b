// Stand-in for NGUI's UIScrollView: moves a clipped panel's content; drags come as Press/Drag calls from UIDragScrollView.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted,
    }

    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;
    // The corner of the content that ResetPosition lines up with the same corner of the clip region.
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
    // Springs the content back inside the clip region when a drag ends.
    public bool restrictWithinPanel = true;
    public UIScrollBar horizontalScrollBar;
    public UIScrollBar verticalScrollBar;

    public OnDragNotification onDragFinished;
    public OnDragNotification onStoppedMoving;

    private bool mPressed = false;
    private bool mWasMoving = false;
    private bool mIgnoreBars = false;

    public UIPanel panel
    {
        get { return GetComponent<UIPanel>(); }
    }

    // Moving while held or while its spring runs.
    public bool isMoving
    {
        get
        {
            if (mPressed)
            {
                return true;
            }
            SpringPanel sp = GetComponent<SpringPanel>();
            return sp != null && sp.enabled;
        }
    }

    // The content's bounds in this object's local space.
    internal Bounds bounds
    {
        get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); }
    }

    protected void Start()
    {
        if (horizontalScrollBar != null)
        {
            EventDelegate.Add(horizontalScrollBar.onChange, OnScrollBar);
        }
        if (verticalScrollBar != null)
        {
            EventDelegate.Add(verticalScrollBar.onChange, OnScrollBar);
        }
    }

    private void OnScrollBar()
    {
        if (!mIgnoreBars)
        {
            SetDragAmount(horizontalScrollBar != null ? horizontalScrollBar.value : 0f, verticalScrollBar != null ? verticalScrollBar.value : 0f, false);
        }
    }

    // Moves the content and shifts the clip offset back, so the clip region stays in place.
    private void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        UIPanel p = panel;
        if (p != null)
        {
            Vector2 co = p.clipOffset;
            co.x -= relative.x;
            co.y -= relative.y;
            p.clipOffset = co;
        }
    }

    // The clip region's centre and size in local space.
    private void ClipRect(out Vector2 centre, out Vector2 size)
    {
        UIPanel p = panel;
        Vector4 cr = p != null ? p.baseClipRegion : Vector4.zero;
        Vector2 co = p != null ? p.clipOffset : Vector2.zero;
        centre = new Vector2(cr.x + co.x, cr.y + co.y);
        size = p != null ? p.GetViewSize() : Vector2.zero;
    }

    // Scrolls so that x = 0 shows the content's left edge and 1 its right edge; y = 0 its top and 1 its bottom. Stops any spring.
    // Content without size (all its widgets hidden) stays where it is, as NGUI's does.
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null)
        {
            sp.enabled = false;
        }
        Bounds b = bounds;
        if (b.min.x == b.max.x || b.min.y == b.max.y)
        {
            return;
        }
        Vector2 centre;
        Vector2 size;
        ClipRect(out centre, out size);
        float left = b.min.x + x * (b.size.x - size.x);
        float top = b.max.y - y * (b.size.y - size.y);
        Vector3 shift = Vector3.zero;
        if (movement != Movement.Vertical)
        {
            shift.x = left + size.x * 0.5f - centre.x;
        }
        if (movement != Movement.Horizontal)
        {
            shift.y = top - size.y * 0.5f - centre.y;
        }
        MoveRelative(-shift);
        if (updateScrollbars)
        {
            mIgnoreBars = true;
            if (horizontalScrollBar != null)
            {
                horizontalScrollBar.value = x;
            }
            if (verticalScrollBar != null)
            {
                verticalScrollBar.value = y;
            }
            mIgnoreBars = false;
        }
    }

    // Lines the content's contentPivot corner up with the clip region's (as NGUI, only while enabled and active).
    public void ResetPosition()
    {
        if (!enabled || !gameObject.activeInHierarchy)
        {
            return;
        }
        int p = (int)contentPivot;
        float px = (p % 3) * 0.5f;
        float py = (p / 3) * 0.5f;
        SetDragAmount(px, py, false);
    }

    // The shift that brings the content back inside the clip region (zero when it already is, or cannot fit).
    private Vector3 ConstrainOffset()
    {
        Bounds b = bounds;
        Vector2 centre;
        Vector2 size;
        ClipRect(out centre, out size);
        Vector3 offset = Vector3.zero;
        float clipLeft = centre.x - size.x * 0.5f;
        float clipTop = centre.y + size.y * 0.5f;
        if (movement != Movement.Vertical)
        {
            if (b.size.x <= size.x || b.min.x > clipLeft)
            {
                offset.x = clipLeft - b.min.x;
            }
            else if (b.max.x < clipLeft + size.x)
            {
                offset.x = clipLeft + size.x - b.max.x;
            }
        }
        if (movement != Movement.Horizontal)
        {
            if (b.size.y <= size.y || b.max.y < clipTop)
            {
                offset.y = clipTop - b.max.y;
            }
            else if (b.min.y > clipTop - size.y)
            {
                offset.y = clipTop - size.y - b.min.y;
            }
        }
        return offset;
    }

    internal void Press(bool pressed)
    {
        if (!enabled)
        {
            return;
        }
        mPressed = pressed;
        if (pressed)
        {
            SpringPanel sp = GetComponent<SpringPanel>();
            if (sp != null)
            {
                sp.enabled = false;
            }
            return;
        }
        if (restrictWithinPanel)
        {
            Vector3 offset = ConstrainOffset();
            if (offset.sqrMagnitude > 0.01f)
            {
                SpringPanel.Begin(gameObject, transform.localPosition + offset, 13f);
            }
        }
        if (onDragFinished != null)
        {
            onDragFinished();
        }
    }

    internal void Drag(Vector2 delta)
    {
        if (!enabled || !mPressed)
        {
            return;
        }
        Vector3 move = new Vector3(movement == Movement.Vertical ? 0f : delta.x, movement == Movement.Horizontal ? 0f : delta.y, 0f);
        MoveRelative(move);
    }

    // Fires onStoppedMoving once the content comes to rest.
    protected void LateUpdate()
    {
        bool moving = isMoving;
        if (mWasMoving && !moving && onStoppedMoving != null)
        {
            onStoppedMoving();
        }
        mWasMoving = moving;
    }
}
