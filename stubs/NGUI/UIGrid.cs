// Stand-in for NGUI's UIGrid: lays its active children out in cells of cellWidth x cellHeight, maxPerLine to a line.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    // Cells on a line before the next line starts; 0 means one unbroken line.
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    // Lays the children out at the next update.
    public bool repositionNow = false;

    // The active children, in their order under the grid.
    public List<Transform> GetChildList()
    {
        Transform t = transform;
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                list.Add(child);
            }
        }
        return list;
    }

    // Horizontal: left to right, lines going down. Vertical: top to bottom, lines going right.
    public void Reposition()
    {
        repositionNow = false;
        List<Transform> list = GetChildList();
        for (int i = 0; i < list.Count; ++i)
        {
            int along = maxPerLine > 0 ? i % maxPerLine : i;
            int line = maxPerLine > 0 ? i / maxPerLine : 0;
            float z = list[i].localPosition.z;
            list[i].localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(along * cellWidth, -line * cellHeight, z)
                : new Vector3(line * cellWidth, -along * cellHeight, z);
        }
    }

    protected void Start()
    {
        Reposition();
    }

    protected void Update()
    {
        if (repositionNow)
        {
            Reposition();
        }
    }
}
