// Stand-in for NGUI's SpringPanel: springs a scroll view's panel to a target position, then fires onFinished.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    protected void Update()
    {
        // The share of the remaining distance covered this frame; a very large strength arrives at once.
        float step = 1f - Mathf.Exp(-strength * Time.deltaTime);
        if (float.IsNaN(step) || strength >= float.MaxValue)
        {
            step = 1f;
        }
        Vector3 before = transform.localPosition;
        Vector3 after = Vector3.Lerp(before, target, step);
        bool arrived = (after - target).sqrMagnitude < 0.01f;
        if (arrived)
        {
            after = target;
        }
        MovePanel(after - before);
        if (arrived)
        {
            enabled = false;
            if (onFinished != null)
            {
                onFinished();
            }
        }
    }

    // Moves the panel and shifts its clip offset back, so the clip region stays in place while the content moves.
    private void MovePanel(Vector3 delta)
    {
        transform.localPosition += delta;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            Vector2 co = panel.clipOffset;
            co.x -= delta.x;
            co.y -= delta.y;
            panel.clipOffset = co;
        }
    }

    internal static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null)
        {
            sp = go.AddComponent<SpringPanel>();
        }
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}
