// Stand-in for NGUI's NGUIMath: the bounds of widgets, measured from their rects.
using UnityEngine;

public static class NGUIMath
{
    // The bounds of every active widget at or below 'content', in the local space of 'relativeTo'.
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        if (relativeTo == null || content == null)
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }
        bool found = false;
        Bounds b = new Bounds(Vector3.zero, Vector3.zero);
        foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
        {
            if (!w.enabled)
            {
                continue;
            }
            foreach (Vector3 corner in w.worldCorners)
            {
                Vector3 v = relativeTo.InverseTransformPoint(corner);
                if (!found)
                {
                    b = new Bounds(v, Vector3.zero);
                    found = true;
                }
                else
                {
                    b.Encapsulate(v);
                }
            }
        }
        return b;
    }
}
