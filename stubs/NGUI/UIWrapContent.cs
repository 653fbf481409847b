// Stand-in for NGUI's UIWrapContent: a few cells, itemSize apart, reused endlessly as a scroll view moves;
// a cell moved to the far end is handed to onInitializeItem with its new index (position / itemSize).
using System.Collections.Generic;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

    public int itemSize = 100;
    // Hides the cells whose index lies outside minIndex..maxIndex.
    public bool cullContent = true;
    // The range of indices cells may take; equal values mean no limit.
    public int minIndex = 0;
    public int maxIndex = 0;
    // The scale of a cell one itemSize or more away from the centre (the centre cell keeps 1);
    // with onlyMiddleScale, the centre cell takes this scale and the others keep 1.
    public float scaleRate = 1f;
    public bool onlyMiddleScale = false;
    public OnInitializeItem onInitializeItem;

    private List<Transform> mChildren = new List<Transform>();

    // Lays the cells out and fills them; as NGUI's first wrap does, the cells in range show again after their filling.
    protected void Start()
    {
        Init();
    }

    protected void Update()
    {
        WrapContent();
    }

    // The scroll view above, found as NGUI finds it, whether active or not (a list laid out while its page is hidden).
    private bool horizontal
    {
        get
        {
            UIScrollView[] sv = GetComponentsInParent<UIScrollView>(true);
            return sv.Length == 0 || sv[0].movement != UIScrollView.Movement.Vertical;
        }
    }

    private UIPanel panel
    {
        get { return UIPanel.Find(transform); }
    }

    // The centre of the panel's clip region in this object's local space.
    private Vector3 LocalCentre()
    {
        UIPanel p = panel;
        if (p == null)
        {
            return Vector3.zero;
        }
        Vector4 cr = p.baseClipRegion;
        Vector2 co = p.clipOffset;
        Vector3 world = p.transform.TransformPoint(new Vector3(cr.x + co.x, cr.y + co.y, 0f));
        return transform.InverseTransformPoint(world);
    }

    private float Along(Vector3 v)
    {
        return horizontal ? v.x : v.y;
    }

    private int IndexOf(Transform child)
    {
        return Mathf.RoundToInt(Along(child.localPosition) / itemSize);
    }

    private bool InRange(int realIndex)
    {
        return minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex);
    }

    // Lays the cells out afresh and fills every one of them; as NGUI's wrap does, the cells in range show
    // again after their filling.
    public void Init()
    {
        SortBasedOnScrollMovement();
        FillAll(true);
    }

    // Fills every cell again where it stands.
    public void Reset()
    {
        if (mChildren.Count == 0)
        {
            SortBasedOnScrollMovement();
        }
        FillAll(false);
    }

    private void FillAll(bool show)
    {
        for (int i = 0; i < mChildren.Count; ++i)
        {
            UpdateItem(mChildren[i], i, show);
        }
        UpdateScale();
    }

    // Scrolls back to the start, lays the cells out afresh and fills them.
    public void ResetAll()
    {
        UIScrollView sv = GetComponentInParent<UIScrollView>();
        if (sv != null)
        {
            sv.ResetPosition();
        }
        Init();
    }

    // Takes the children in their order along the scroll direction and puts them one itemSize apart from 0.
    public void SortBasedOnScrollMovement()
    {
        mChildren.Clear();
        for (int i = 0; i < transform.childCount; ++i)
        {
            mChildren.Add(transform.GetChild(i));
        }
        bool h = horizontal;
        mChildren.Sort((a, b) => h ? a.localPosition.x.CompareTo(b.localPosition.x) : b.localPosition.y.CompareTo(a.localPosition.y));
        for (int i = 0; i < mChildren.Count; ++i)
        {
            Vector3 pos = mChildren[i].localPosition;
            mChildren[i].localPosition = h ? new Vector3(i * itemSize, pos.y, pos.z) : new Vector3(pos.x, -i * itemSize, pos.z);
        }
    }

    // Moves each cell that has drifted more than half the row's length from the centre to the other end, and fills it.
    public void WrapContent()
    {
        if (mChildren.Count == 0)
        {
            return;
        }
        float extents = itemSize * mChildren.Count * 0.5f;
        float centre = Along(LocalCentre());
        bool h = horizontal;
        for (int i = 0; i < mChildren.Count; ++i)
        {
            Transform t = mChildren[i];
            if (t == null)
            {
                continue;
            }
            float distance = Along(t.localPosition) - centre;
            float shift = 0f;
            if (distance < -extents)
            {
                shift = extents * 2f;
            }
            else if (distance > extents)
            {
                shift = -extents * 2f;
            }
            if (shift == 0f)
            {
                continue;
            }
            Vector3 pos = t.localPosition;
            if (h)
            {
                pos.x += shift;
            }
            else
            {
                pos.y += shift;
            }
            if (!InRange(Mathf.RoundToInt(Along(pos) / itemSize)))
            {
                continue;
            }
            t.localPosition = pos;
            UpdateItem(t, i, true);
        }
        UpdateScale();
    }

    // With show, a cell in range shows after onInitializeItem even where that hid it, as NGUI's culling
    // shows the cells in view after each wrap. Culling nothing, a cell out of range is filled where it lies,
    // as NGUI fills each cell it lays out.
    private void UpdateItem(Transform item, int wrapIndex, bool show)
    {
        int realIndex = IndexOf(item);
        if (!InRange(realIndex))
        {
            if (cullContent)
            {
                item.gameObject.SetActive(false);
                return;
            }
        }
        else
        {
            item.gameObject.SetActive(true);
        }
        if (onInitializeItem != null)
        {
            onInitializeItem(item.gameObject, wrapIndex, realIndex);
        }
        if (show && cullContent)
        {
            item.gameObject.SetActive(true);
        }
    }

    private void UpdateScale()
    {
        if (scaleRate == 1f)
        {
            return;
        }
        float centre = Along(LocalCentre());
        for (int i = 0; i < mChildren.Count; ++i)
        {
            Transform t = mChildren[i];
            float away = Mathf.Clamp01(Mathf.Abs(Along(t.localPosition) - centre) / itemSize);
            float s = onlyMiddleScale ? Mathf.Lerp(scaleRate, 1f, away) : Mathf.Lerp(1f, scaleRate, away);
            t.localScale = new Vector3(s, s, 1f);
        }
    }

    // The cell nearest the centre.
    private Transform Nearest()
    {
        float centre = Along(LocalCentre());
        Transform best = null;
        float bestDist = float.MaxValue;
        for (int i = 0; i < mChildren.Count; ++i)
        {
            float d = Mathf.Abs(Along(mChildren[i].localPosition) - centre);
            if (d < bestDist)
            {
                bestDist = d;
                best = mChildren[i];
            }
        }
        return best;
    }

    // The index of the cell nearest the centre.
    public int CenterIndex
    {
        get
        {
            Transform t = Nearest();
            return t != null ? IndexOf(t) : 0;
        }
    }

    // How far the scroll view must move to bring the cell nearest the centre onto it.
    public Vector3 CenterDiffPos
    {
        get
        {
            Transform t = Nearest();
            if (t == null)
            {
                return Vector3.zero;
            }
            float diff = Along(LocalCentre()) - Along(t.localPosition);
            return horizontal ? new Vector3(diff, 0f, 0f) : new Vector3(0f, diff, 0f);
        }
    }
}
