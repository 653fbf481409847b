/*
 * A grid point that collects obstacle shapes overlapping a 0.5-radius circle around it and derives
 * its own blocked type from them. It then pushes the change to its attached edges. Edges register
 * through AddEdge. AddShape stores an overlapping shape, records this vertex on the shape, and
 * refreshes the vertex's and every edge's blocked state. Indices come from a static counter reset
 * by Clear, and GetNonSerialized turns grid and edge references into index arrays with -1 for
 * empty slots.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 描述格點的類
/// </summary>
[System.Serializable]
public class GridVertex 
{
    /// <summary>
    /// Shared by all vertices; each new vertex takes the current value as its index.
    /// </summary>
    static int idCount = 0;

    [SerializeField]
    private Vector3 position;

    public Vector3 Position { get { return position; } }

    [SerializeField]
    Grid.BlockedType _blockedType;

    /// <summary>
    /// 阻擋狀態
    /// </summary>
    public Grid.BlockedType blockedType { get { return _blockedType; } }

    /// <summary>
    /// Four grid slots; a null slot becomes -1 in GetNonSerialized.
    /// </summary>
    [System.NonSerialized]
    public Grid[] m_grids = new Grid[4];


    /// <summary>
    /// Not serialized; AddEdge and UpdateEdgeBlock recreate it when it is null.
    /// </summary>
    [System.NonSerialized]
    List<GridEdge> m_edges = new List<GridEdge>(4);

    /// <summary>
    /// Method Description:構造函數
    /// </summary>
    /// <param name="pos">格點座標</param>
    public GridVertex(Vector3 pos, GridDataCollector gridDataCollector)
    {
        this.position = pos;

        gridDataCollector.Add(this);

        this._index = idCount++;
    }

    /// <summary>
    /// 障礙物陣列
    /// </summary>
    public List<CollisionShape> m_shapes;

    /// <summary>
    /// Method Description: 清空格子的計數
    /// </summary>
    public static void Clear()
    {
        idCount = 0;
    }

    /// <summary>
    /// Method Description: 增加障礙物
    /// </summary>
    /// <param name="shape">障礙物</param>
    public void AddShape(CollisionShape shape)
    {
        // 格點座標 是否在障礙物內
        bool isCollide = false;

        // Shape types other than Box and Circle leave isCollide false, so such shapes are never
        // added.
        switch (shape.shapeType)
        {
            case ShapeTypes.Box:
                isCollide = Rectangle.CircleToRectangle(position, 0.5f, shape.Rectangle);
                break;
            case ShapeTypes.Circle:
                isCollide = FightingFomula.CircleToCircle(position, 0.5f, shape.Owner.position, shape.Radius);
                break;
        }
        if (isCollide)
        {
            _addShape(shape);

            // UpdateEdgeBlock runs UpdateBlock again before the edges, so each edge reads the
            // refreshed vertex blockedType.
            UpdateBlock();
            UpdateEdgeBlock();
        }
    }

    void _addShape(CollisionShape shape)
    {
        if (m_shapes == null)
        {
            m_shapes = new List<CollisionShape>();
        }

        // 判斷障礙物陣列中是否有某一個障礙物在裡面，如果沒有才加入
        if (!m_shapes.Contains(shape))
        {
            m_shapes.Add(shape);
        }

        // Links the shape back to this vertex, once only.
        if (!shape.touchedGridVertices.Contains(this))
        {
            shape.touchedGridVertices.Add(this);
        }
    }


    /// <summary>
    /// Only drops the shape from this list; blocking is recomputed only when UpdateEdgeBlock runs.
    /// </summary>
    public bool Remove(CollisionShape shape)
    {
        if (m_shapes == null)
        {
            return false;
        }

        return m_shapes.Remove(shape);
    }

    private void UpdateBlock()
    {
        _blockedType = Grid.BlockedType.NoBlocked;
        if (m_shapes == null)
        {
            return;
        }

        for (int i = 0, j = m_shapes.Count; i < j; i++)
        {
            // Every shape is folded in with its HaveCollision result as the flag, whereas edges
            // filter first and pass true.
            _blockedType = Grid.GetBlockType(m_shapes[i], CollisionShape.HaveCollision(m_shapes[i].gameObjectType, false), _blockedType);
        }
    }

    /// <summary>
    /// Method Description:增加邊
    /// </summary>
    /// <param name="edge">計算阻擋的邊</param>
    public void AddEdge(GridEdge edge)
    {
        if (m_edges == null)
        {
            m_edges = new List<GridEdge>(4);
        }

        if (!m_edges.Contains(edge))
        {
            m_edges.Add(edge);
        }
    }

    /// <summary>
    /// Method Description:更新邊的衝突
    /// </summary>
    public void UpdateEdgeBlock()
    {
        // Refreshed before the edges because each edge checks vertex blockedType first.
        UpdateBlock();

        if (m_edges == null)
        {
            m_edges = new List<GridEdge>(4);
        }

        for (int i = 0, j = m_edges.Count; i < j; ++i)
        {
            m_edges[i].UpdateBlock();
        }
    }

    /// <summary>
    /// 獲得非串行的數據
    /// </summary>
    public KeyValuePair<int[], int[]> GetNonSerialized()
    {
        int[] result1 = new int[4];
        int[] result2 = new int[4];

        for (int i = 0; i < 4; ++i)
        {
            // Edge slots past the list's count get -1, and only the first four edges are written.
            result1[i] = m_grids[i] == null ? -1 : m_grids[i].Index;
            result2[i] = (i < m_edges.Count) ? m_edges[i].Index : -1;
        }

        return new KeyValuePair<int[], int[]>(result1, result2);
    }

    /// <summary>
    /// 獲得非串行的數據
    /// </summary>
    public void GetNonSerialized(out int[] output1, out int[] output2)
    {
        // Same encoding as the KeyValuePair overload, returned through out parameters.
        output1 = new int[4];
        output2 = new int[4];

        for (int i = 0; i < 4; ++i)
        {
            output1[i] = m_grids[i] == null ? -1 : m_grids[i].Index;
            output2[i] = (i < m_edges.Count) ? m_edges[i].Index : -1;
        }
    }

    [SerializeField]
    private int _index;

    public int Index { get { return _index; } }
}
