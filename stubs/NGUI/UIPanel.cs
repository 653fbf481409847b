// Stand-in for NGUI's UIPanel: groups widgets, keeps alpha, depth, sorting order and the clip region; nothing is drawn.
using UnityEngine;

public class UIPanel : UIRect
{
    [SerializeField] protected float mAlpha = 1f;
    [SerializeField] protected int mDepth = 0;
    [SerializeField] protected int mSortingOrder = 0;
    // Clip region: centre x, centre y, width, height, in the panel's local space; a zero size means no clipping.
    [SerializeField] protected Vector4 mClipRange = Vector4.zero;
    [SerializeField] protected Vector2 mClipOffset = Vector2.zero;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public int sortingOrder
    {
        get { return mSortingOrder; }
        set { mSortingOrder = value; }
    }

    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set { mClipOffset = value; }
    }

    private bool hasClipping
    {
        get { return mClipRange.z > 0f && mClipRange.w > 0f; }
    }

    public float height
    {
        get { return GetViewSize().y; }
    }

    // The clip size of a clipping panel, else the screen size.
    public Vector2 GetViewSize()
    {
        if (hasClipping)
        {
            return new Vector2(mClipRange.z, mClipRange.w);
        }
        return new Vector2(Screen.width, Screen.height);
    }

    // Sets the clip region from its bottom-left corner and size.
    public void SetRect(float x, float y, float width, float height)
    {
        mClipRange = new Vector4(x + width * 0.5f, y + height * 0.5f, width, height);
    }

    // Hands every widget below that has no nearer panel back to this panel.
    public void Refresh()
    {
        foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
        {
            if (Find(w.transform) == this)
            {
                w.SetDirectParent(this);
            }
        }
    }

    // The nearest panel at or above the transform.
    public static UIPanel Find(Transform trans)
    {
        return Find(trans, false, -1);
    }

    // As Find(trans); when none is found and createIfMissing is set, a panel on the given layer is added to the topmost object.
    public static UIPanel Find(Transform trans, bool createIfMissing, int layer)
    {
        if (trans == null)
        {
            return null;
        }
        UIPanel panel = trans.GetComponentInParent<UIPanel>();
        if (panel == null && createIfMissing)
        {
            GameObject top = trans.root.gameObject;
            if (layer >= 0)
            {
                top.layer = layer;
            }
            panel = top.AddComponent<UIPanel>();
        }
        return panel;
    }

    protected override Vector4 GetLocalEdges()
    {
        Vector3 pos = transform.localPosition;
        Vector2 size = GetViewSize();
        float cx = pos.x + mClipRange.x + mClipOffset.x;
        float cy = pos.y + mClipRange.y + mClipOffset.y;
        return new Vector4(cx - size.x * 0.5f, cy - size.y * 0.5f, cx + size.x * 0.5f, cy + size.y * 0.5f);
    }

    protected override void SetLocalEdges(float left, float bottom, float right, float top)
    {
        Vector3 pos = transform.localPosition;
        mClipRange = new Vector4((left + right) * 0.5f - pos.x - mClipOffset.x, (bottom + top) * 0.5f - pos.y - mClipOffset.y, right - left, top - bottom);
    }
}
