// Stand-in for NGUI's UIRect: base of widgets and panels, with the four edge anchors.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public enum AnchorUpdate
    {
        OnEnable,
        OnUpdate,
        OnStart,
    }

    // One edge anchor: a point at 'relative' (0 = left/bottom, 1 = right/top) of the target's rect, plus 'absolute' pixels.
    [System.Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative = 0f;
        public int absolute = 0;

        public AnchorPoint()
        {
        }

        public AnchorPoint(float relative)
        {
            this.relative = relative;
        }

        public void Set(Transform target, float relative, float absolute)
        {
            this.target = target;
            this.relative = relative;
            this.absolute = Mathf.FloorToInt(absolute + 0.5f);
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

    public abstract float alpha { get; set; }

    // The nearest rect above this one.
    public UIRect parent
    {
        get
        {
            Transform t = transform.parent;
            return t != null ? t.GetComponentInParent<UIRect>() : null;
        }
    }

    // The rect's edges (left, bottom, right, top) in its parent's space.
    protected abstract Vector4 GetLocalEdges();

    // Moves and resizes the rect so its edges lie at the given parent-space positions.
    protected abstract void SetLocalEdges(float left, float bottom, float right, float top);

    // The rect's corners in world space: bottom-left, top-left, top-right, bottom-right.
    internal Vector3[] worldCorners
    {
        get
        {
            Vector4 e = GetLocalEdges();
            Transform parent = transform.parent;
            Vector3[] corners = new Vector3[]
            {
                new Vector3(e.x, e.y, 0f),
                new Vector3(e.x, e.w, 0f),
                new Vector3(e.z, e.w, 0f),
                new Vector3(e.z, e.y, 0f),
            };
            if (parent != null)
            {
                for (int i = 0; i < 4; ++i)
                {
                    corners[i] = parent.TransformPoint(corners[i]);
                }
            }
            return corners;
        }
    }

    public void ResetAndUpdateAnchors()
    {
        // This stub only recomputes the edges; NGUI's version first resets its cached anchor
        // state, then updates.
        UpdateAnchors();
    }

    protected void UpdateAnchors()
    {
        if (leftAnchor.target == null && rightAnchor.target == null && bottomAnchor.target == null && topAnchor.target == null)
        {
            return;
        }
        Vector4 e = GetLocalEdges();
        float left = e.x;
        float bottom = e.y;
        float right = e.z;
        float top = e.w;
        if (leftAnchor.target != null)
        {
            left = AnchorX(leftAnchor);
        }
        if (rightAnchor.target != null)
        {
            right = AnchorX(rightAnchor);
        }
        if (bottomAnchor.target != null)
        {
            bottom = AnchorY(bottomAnchor);
        }
        if (topAnchor.target != null)
        {
            top = AnchorY(topAnchor);
        }
        SetLocalEdges(left, bottom, right, top);
    }

    private float AnchorX(AnchorPoint ap)
    {
        Vector3[] c = TargetCorners(ap.target);
        return Mathf.Lerp(c[0].x, c[2].x, ap.relative) + ap.absolute;
    }

    private float AnchorY(AnchorPoint ap)
    {
        Vector3[] c = TargetCorners(ap.target);
        return Mathf.Lerp(c[0].y, c[2].y, ap.relative) + ap.absolute;
    }

    // The target's corners in this rect's parent space; a target without a rect is a point.
    private Vector3[] TargetCorners(Transform target)
    {
        // A target with no UIRect counts as a single point in this stub, even when it holds a
        // Camera; NGUI instead anchors to the edges of such a camera's view.
        UIRect rect = target.GetComponent<UIRect>();
        Vector3[] corners = rect != null ? rect.worldCorners : new Vector3[] { target.position, target.position, target.position, target.position };
        Transform parent = transform.parent;
        if (parent != null)
        {
            for (int i = 0; i < 4; ++i)
            {
                corners[i] = parent.InverseTransformPoint(corners[i]);
            }
        }
        return corners;
    }

    protected virtual void OnEnable()
    {
        if (updateAnchors == AnchorUpdate.OnEnable)
        {
            UpdateAnchors();
        }
    }

    protected virtual void Start()
    {
        if (updateAnchors == AnchorUpdate.OnStart)
        {
            UpdateAnchors();
        }
    }

    protected virtual void Update()
    {
        if (updateAnchors == AnchorUpdate.OnUpdate)
        {
            UpdateAnchors();
        }
    }
}
