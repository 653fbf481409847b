// Stand-in for NGUI's UIWidget: a sized, coloured, depth-sorted element of a panel; nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;

    private UIPanel m_Panel;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public virtual Pivot pivot
    {
        get { return mPivot; }
        set { mPivot = value; }
    }

    public int width
    {
        get { return mWidth; }
        set { mWidth = value < 2 ? 2 : value; }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = value < 2 ? 2 : value; }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public Vector2 localSize
    {
        get { return new Vector2(mWidth, mHeight); }
    }

    // The panel the widget belongs to: the one set directly, else the nearest one above it.
    public UIPanel panel
    {
        get
        {
            if (m_Panel == null)
            {
                m_Panel = UIPanel.Find(transform);
            }
            return m_Panel;
        }
    }

    // Where the pivot lies inside the rect: (0,0) bottom-left to (1,1) top-right.
    internal Vector2 pivotOffset
    {
        get
        {
            int p = (int)mPivot;
            float x = (p % 3) * 0.5f;
            float y = 1f - (p / 3) * 0.5f;
            return new Vector2(x, y);
        }
    }

    public void SetDirectParent(UIPanel parent)
    {
        m_Panel = parent;
    }

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }

    // Anchors the four edges to the target's rect: left/bottom to its left/bottom, right/top to its right/top, plus the offsets.
    public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
    {
        Transform t = go != null ? go.transform : null;
        leftAnchor.Set(t, 0f, left);
        rightAnchor.Set(t, 1f, right);
        bottomAnchor.Set(t, 0f, bottom);
        topAnchor.Set(t, 1f, top);
        ResetAndUpdateAnchors();
    }

    // Fits the attached box collider to the widget's rect.
    public void ResizeCollider()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if (box == null)
        {
            return;
        }
        Vector2 po = pivotOffset;
        box.center = new Vector3((0.5f - po.x) * mWidth, (0.5f - po.y) * mHeight, box.center.z);
        box.size = new Vector3(mWidth, mHeight, box.size.z);
    }

    // Snaps the position to whole pixels.
    public virtual void MakePixelPerfect()
    {
        Vector3 pos = transform.localPosition;
        pos.x = Mathf.Round(pos.x);
        pos.y = Mathf.Round(pos.y);
        pos.z = Mathf.Round(pos.z);
        transform.localPosition = pos;
    }

    protected override Vector4 GetLocalEdges()
    {
        Vector2 po = pivotOffset;
        Vector3 pos = transform.localPosition;
        float left = pos.x - po.x * mWidth;
        float bottom = pos.y - po.y * mHeight;
        return new Vector4(left, bottom, left + mWidth, bottom + mHeight);
    }

    protected override void SetLocalEdges(float left, float bottom, float right, float top)
    {
        width = Mathf.FloorToInt(right - left + 0.5f);
        height = Mathf.FloorToInt(top - bottom + 0.5f);
        Vector2 po = pivotOffset;
        Vector3 pos = transform.localPosition;
        pos.x = left + po.x * mWidth;
        pos.y = bottom + po.y * mHeight;
        transform.localPosition = pos;
    }
}
