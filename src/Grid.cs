using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One cell of a room's grid: its bounds, height, zone, the shapes and treasures standing on it,
/// its four neighbours, and the A* bookkeeping of the path finder.
/// </summary>
public class Grid : Rectangle, System.IComparable
{
    public enum BlockedType
    {
        NoBlocked,
        Blocked
    }

    public enum EdgeBlock
    {
        EdgeNull,
        EdgeBlocked
    }

    public int Index;
    public Bounds Bound;
    public float GridHeight;
    public bool CanCaculateHeight;
    public int zone;
    public int zoneBaseOnDoor;
    public bool IsCurrentZone;
    public EdgeBlock anyEdgeBlocked = EdgeBlock.EdgeNull;

    /// <summary>
    /// Top, bottom, left and right neighbours and their indices (-1 for none).
    /// </summary>
    public Grid[] Neighbours;
    public int[] NeighboursIndex;

    public List<CollisionShape> m_Shapes = new List<CollisionShape>();
    public List<TreasureObject> m_TreasureObjects = new List<TreasureObject>();
    public List<Grid> m_areaGrids;
    public bool hasAreaSearch;
    public bool m_check;
    public bool m_check2;

    public Grid m_pParent;
    public float gValue;
    public float hValue;
    public Pathfind.State state;

    GridDataCollector m_DataCollector;

    public Grid(int index, Vector3 center, Vector3 size, GridDataCollector gridDataCollector)
        : base(new Bounds(center, size))
    {
        m_DataCollector = gridDataCollector;
        InitBase(index, center, size);
    }

    public void InitBase(int index, Vector3 center, Vector3 size)
    {
        Index = index;
        Bound = new Bounds(center, size);
        UpdateValue(Bound);
        m_Shapes.Clear();
        m_TreasureObjects.Clear();
    }

    /// <summary>
    /// Takes the height of the highest hit as the cell's height. Without a hit the height can't be
    /// worked out.
    /// </summary>
    public void InitHeight(RaycastHit[] hits)
    {
        CanCaculateHeight = hits != null && hits.Length > 0;
        if (!CanCaculateHeight)
            return;
        float height = hits[0].point.y;
        for (int i = 1; i < hits.Length; ++i)
        {
            if (hits[i].point.y > height)
                height = hits[i].point.y;
        }
        GridHeight = height;
        Vector3 center = Bound.center;
        center.y = height;
        Bound.center = center;
    }

    public bool AllEdgeClear
    {
        get { return anyEdgeBlocked == EdgeBlock.EdgeNull; }
    }

    /// <summary>
    /// A cell no colliding shape stands on (an open door lets walkers through).
    /// </summary>
    public bool IsEmpty
    {
        get { return !m_Shapes.Exists(shape => CollisionShape.HaveCollision(shape.gameObjectType)); }
    }

    public bool ContainsAnyDobject
    {
        get
        {
            for (int i = 0; i < m_Shapes.Count; ++i)
            {
                if (m_Shapes[i].m_Ctrl is DObjectController)
                    return true;
            }
            return false;
        }
    }

    public Vector3 PathFindPos
    {
        get { return Bound.center; }
    }

    public void UpdateContains(CollisionShape shape)
    {
        if (!m_Shapes.Contains(shape))
        {
            m_Shapes.Add(shape);
        }
    }

    public void RemoveFromContains(CollisionShape shape)
    {
        m_Shapes.Remove(shape);
    }

    public void ClearContains()
    {
        m_Shapes.Clear();
    }

    /// <summary>
    /// A step into a neighbour is allowed when no shape stands on it, as GridSystem.IsObstacle
    /// counts cells.
    /// </summary>
    public bool CanPass(Grid to)
    {
        return to != null && to.IsEmpty;
    }

    /// <summary>
    /// Whether the strip rect crosses this cell while a colliding shape stands on it. With
    /// exculdingDObject, destructible objects don't count.
    /// </summary>
    public bool HaveObstacle(Rectangle rect, bool exculdingDObject, int haveObstacleID)
    {
        for (int i = 0; i < m_Shapes.Count; ++i)
        {
            CollisionShape shape = m_Shapes[i];
            if (!CollisionShape.HaveCollision(shape.gameObjectType))
                continue;
            if (exculdingDObject && shape.m_Ctrl is DObjectController)
                continue;
            return Rectangle.RectangleToRectangle(rect, this);
        }
        return false;
    }

    /// <summary>
    /// The point of this cell a path coming from from goes through. The cell keeps no list of its
    /// edges, so that is its own path point.
    /// </summary>
    public Vector3 FindPathFindPos(Vector3 from)
    {
        return PathFindPos;
    }

    /// <summary>
    /// The cell is edge-blocked while any grid edge along it is blocked.
    /// </summary>
    public void RecalcEdgeBlock()
    {
        anyEdgeBlocked = EdgeBlock.EdgeNull;
        if (m_DataCollector == null)
            return;
        for (int i = 0; i < m_DataCollector.edges.Count; ++i)
        {
            GridEdge edge = m_DataCollector.edges[i];
            if (edge.blockedType == BlockedType.Blocked && edge.m_grids.Contains(this))
            {
                anyEdgeBlocked = EdgeBlock.EdgeBlocked;
                return;
            }
        }
    }

    /// <summary>
    /// The grid vertices at this cell's corners, as the room's collector keeps them.
    /// </summary>
    public void CollectVertices(List<GridVertex> output)
    {
        if (m_DataCollector == null)
            return;
        for (int i = 0; i < m_DataCollector.vertices.Count; ++i)
        {
            GridVertex vertex = m_DataCollector.vertices[i];
            if (System.Array.IndexOf(vertex.m_grids, this) >= 0 && !output.Contains(vertex))
                output.Add(vertex);
        }
    }

    /// <summary>
    /// Orders cells for the path finder by their estimated path cost, g plus h.
    /// </summary>
    public int CompareTo(object obj)
    {
        Grid other = (Grid)obj;
        return (gValue + hValue).CompareTo(other.gValue + other.hValue);
    }

    /// <summary>
    /// One more shape folded into a vertex's or an edge's block: a shape that collides blocks, and
    /// what is blocked stays blocked.
    /// </summary>
    public static BlockedType GetBlockType(CollisionShape shape, bool haveCollision, BlockedType current)
    {
        return haveCollision ? BlockedType.Blocked : current;
    }
}
