// Stand-in for NGUI's UIAnchor: keeps its object at a side of the parent widget's rect, or of the screen.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    public enum Side
    {
        BottomLeft,
        Left,
        TopLeft,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        Center,
    }

    public Side side = Side.Center;
    // Offset as a fraction of the container's size.
    public Vector2 relativeOffset = Vector2.zero;
    public Vector2 pixelOffset = Vector2.zero;
    // Places the object once, then turns the anchor off.
    public bool runOnlyOnce = true;

    protected void Update()
    {
        Transform parent = transform.parent;
        // The container here is always the parent's UIWidget. NGUI's UIAnchor takes it from its
        // container field and anchors to the screen when that field is empty.
        UIWidget container = parent != null ? parent.GetComponent<UIWidget>() : null;
        float w;
        float h;
        Vector2 centre = Vector2.zero;
        if (container != null)
        {
            w = container.width;
            h = container.height;
            Vector2 po = container.pivotOffset;
            centre = new Vector2((0.5f - po.x) * w, (0.5f - po.y) * h);
        }
        else
        {
            UIRoot root = GetComponentInParent<UIRoot>();
            h = root != null ? root.activeHeight : Screen.height;
            w = Screen.height > 0 ? h * Screen.width / (float)Screen.height : Screen.width;
        }
        float x = centre.x;
        float y = centre.y;
        switch (side)
        {
            case Side.BottomLeft: x -= w * 0.5f; y -= h * 0.5f; break;
            case Side.Left: x -= w * 0.5f; break;
            case Side.TopLeft: x -= w * 0.5f; y += h * 0.5f; break;
            case Side.Top: y += h * 0.5f; break;
            case Side.TopRight: x += w * 0.5f; y += h * 0.5f; break;
            case Side.Right: x += w * 0.5f; break;
            case Side.BottomRight: x += w * 0.5f; y -= h * 0.5f; break;
            case Side.Bottom: y -= h * 0.5f; break;
        }
        x += relativeOffset.x * w + pixelOffset.x;
        y += relativeOffset.y * h + pixelOffset.y;
        transform.localPosition = new Vector3(Mathf.Round(x), Mathf.Round(y), transform.localPosition.z);
        if (runOnlyOnce)
        {
            enabled = false;
        }
    }
}
