/*
 * Represents the link between two grid vertices, placed at their midpoint, and works out whether
 * obstacle shapes attached to those vertices block passage along it and where a path should cross
 * it. The constructor registers the edge with both vertices and the collector and takes the next
 * id from a static counter that Clear resets. UpdateBlock reads the vertices' shape lists and
 * sorts collidable shapes into those on v1 only, on v2 only, or on both. It then settles a blocked
 * type and a pathfinding point and asks each adjoining grid to recalculate. GetNonSerialized and
 * GetVertices turn references into indices, and RestoreVertices puts vertex references back.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 格点之間的邊類
/// </summary>
[System.Serializable]
public class GridEdge
{
    /// <summary>
    /// Squared 0.5, so squared distances can be compared against it without a square root; a gap
    /// under 0.5 units counts as closed.
    /// </summary>
    const float sqrHalfEdgeLength = 0.5f * 0.5f;

    /// <summary>
    /// Shared by all edges: each new edge takes the current value as its index, so indices follow
    /// construction order until Clear resets it.
    /// </summary>
    static int idCount = 0;

    /// <summary>
    /// 遊戲座標
    /// </summary>
    [SerializeField]
    private Vector3 position;

    /// <summary>
    /// 搜尋路徑點
    /// </summary>
    [SerializeField]
    private Vector3 pathfindPos;
    /// <summary>
    /// 遊戲座標
    /// </summary>
    public Vector3 Position { get { return position; } }

    /// <summary>
    /// 搜尋路徑點
    /// </summary>
    public Vector3 PathfindPos { get { return pathfindPos; } }

    /// <summary>
    /// 本身的格數
    /// </summary>
    [System.NonSerialized]
    public List<Grid> m_grids = new List<Grid>(4);

    /// <summary>
    /// 組成邊的第一格點
    /// </summary>
    public GridVertex v1;

    /// <summary>
    /// 組成邊的第二格點
    /// </summary>
    public GridVertex v2;

    /// <summary>
    /// 阻擋狀態
    /// </summary>
    [SerializeField]
    Grid.BlockedType _blockedType;

    /// <summary>
    /// 阻擋狀態
    /// </summary>
    public Grid.BlockedType blockedType { get { return _blockedType; } }

    /// <summary>
    /// Method Description:構造函數
    /// </summary>
    /// <param name="_v1">第一格點</param>
    /// <param name="_v2">第二格點</param>
    public GridEdge(GridVertex _v1, GridVertex _v2, GridDataCollector gridDataCollector)
    {
        this.v1 = _v1;
        // Each vertex records this edge so that its UpdateEdgeBlock can refresh it later.
        this.v1.AddEdge(this);

        this.v2 = _v2;
        this.v2.AddEdge(this);

        // Both points start at the midpoint; vertices at (0,0,0) and (1,0,0) give (0.5,0,0), and
        // only UpdateBlock moves pathfindPos away from it.
        this.pathfindPos = this.position = (v1.Position + v2.Position) * 0.5f;
        _blockedType = Grid.BlockedType.NoBlocked;

        gridDataCollector.Add(this);
        _index = idCount++;
    }

    /// <summary>
    /// Scratch lists reused by every call rather than allocated; their contents are only meaningful
    /// during the UpdateBlock call in progress.
    /// </summary>
    static List<CollisionShape> v1intersectedList = new List<CollisionShape>(8);
    static List<CollisionShape> v2intersectedList = new List<CollisionShape>(8);
    static List<CollisionShape> bothShapeList = new List<CollisionShape>(8);

    /// <summary>
    /// 更新阻擋
    /// </summary>
    public void UpdateBlock()
    {
        // Reset first, so blocking from shapes no longer present does not linger. The early
        // returns below also refresh the neighbouring grids before leaving.
        this.pathfindPos = this.position;
        _blockedType = Grid.BlockedType.NoBlocked;

        // With no shapes on either vertex nothing can block, so the reset state stands.
        if (v1.m_shapes == null && v2.m_shapes == null)
        {
            RecalcGrids();
            return;
        }

        // When neither vertex is blocked, the edge stays unblocked even if shapes are listed.
        if (v1.blockedType == Grid.BlockedType.NoBlocked && v2.blockedType == Grid.BlockedType.NoBlocked)
        {
            RecalcGrids();
            return;
        }

        v1intersectedList.Clear();
        v2intersectedList.Clear();
        bothShapeList.Clear();

        Vector3 v1Position = v1.Position;
        Vector3 v2Position = v2.Position;

        if (v1.m_shapes != null)
        {
            for (int i = 0, j = v1.m_shapes.Count; i < j; ++i)
            {
                var shape = v1.m_shapes[i];

                if (v1intersectedList.Contains(shape))
                {
                    continue;
                }

                // Shapes whose type HaveCollision rejects are ignored entirely.
                if (CollisionShape.HaveCollision(shape.gameObjectType, false))
                {
                    v1intersectedList.Add(shape);
                }
            }
        }

        if (v2.m_shapes != null)
        {
            for (int i = 0, j = v2.m_shapes.Count; i < j; ++i)
            {
                var shape = v2.m_shapes[i];

                if (CollisionShape.HaveCollision(shape.gameObjectType, false))
                {
                    // A shared shape also stays in v1intersectedList, but the bothShapeList branch
                    // below takes precedence whenever any shared shape exists.
                    if (v1intersectedList.Contains(shape))
                    {
                        bothShapeList.Add(shape);
                    }
                    else
                    {
                        v2intersectedList.Add(shape);
                    }
                }

            }

        }

        int bothIntersection = bothShapeList.Count;
        int v1Intersection = v1intersectedList.Count;
        int v2Intersection = v2intersectedList.Count;

        // 如果兩個格點之間有共有的障礙物，則邊為阻擋
        if (bothIntersection > 0)
        {
            for (int i = 0; i < bothIntersection; i++)
            {
                // GetBlockType folds each shared shape into the running blocked type.
                this._blockedType = Grid.GetBlockType(bothShapeList[i], true, this._blockedType);
            }
        }
        // 如果障礙物連接兩個格點
        else if (v1Intersection > 0 && v2Intersection > 0)
        {
            v1intersectedPntList.Clear();
            v2intersectedPntList.Clear();
            v1intersectedPntIndexList.Clear();
            v2intersectedPntIndexList.Clear();

            // Both calls test the same v1-to-v2 segment; the index lists record which shape in the
            // source list produced each point, keeping them aligned for the lookups further down.
            GetIntresectedPnt(v1intersectedList, v1intersectedPntList, v1intersectedPntIndexList, v1.Position, v2.Position);
            GetIntresectedPnt(v2intersectedList, v2intersectedPntList, v2intersectedPntIndexList, v1.Position, v2.Position);

            Vector3 resultPoint = this.position;
            float minDis = float.MaxValue;

            for (int i = 0, j = v1intersectedPntList.Count; i < j; ++i)
            {
                Vector3 originV1IntersectionPnt = v1intersectedPntList[i];
                Vector3 v1IntersectionPnt = originV1IntersectionPnt - v1Position;
                // With y zeroed, the gap between a v1-side and a v2-side point is measured in the
                // horizontal plane only.
                v1IntersectionPnt.y = 0;

                for (int k = 0, l = v2intersectedPntList.Count; k < l; ++k)
                {
                    Vector3 v2IntersectionPnt = v2intersectedPntList[k] - v1Position;
                    v2IntersectionPnt.y = 0;
                    var deltaVector = v1IntersectionPnt - v2IntersectionPnt;

                    // 如果兩個障礙物連接兩個格點，則邊為阻擋
                    if (deltaVector.sqrMagnitude < sqrHalfEdgeLength)
                    {
                        // Two hits closer than 0.5 leave no gap: hits at x=0.3 and x=0.6 give 0.09
                        // < 0.25, so both shapes feed the blocked type.
                        _blockedType = Grid.GetBlockType(v1intersectedList[v1intersectedPntIndexList[i]], true, _blockedType);
                        _blockedType = Grid.GetBlockType(v2intersectedList[v2intersectedPntIndexList[k]], true, _blockedType);
                    }
                }
                // Each candidate is the midpoint between an obstacle point and the opposite
                // vertex, and the smallest squared 3D distance wins; with v1 at x=0, v2 at x=1 and
                // a hit at x=0.3, the distance squared is 0.49 and the candidate is x=0.65.
                var deltaV2Vector = (v2Position - originV1IntersectionPnt);
                if (deltaV2Vector.sqrMagnitude < minDis)
                {
                    minDis = deltaV2Vector.sqrMagnitude;
                    resultPoint = (originV1IntersectionPnt + v2Position) * 0.5f;
                }
            }

            // Same search for v2-side points measured against v1; minDis carries over, so the
            // smallest distance across both loops wins.
            for (int i = 0; i < v2intersectedPntList.Count; ++i)
            {
                Vector3 v2IntersectionPnt = v2intersectedPntList[i];
                var deltaV1Vector = v1Position - v2IntersectionPnt;
                if (deltaV1Vector.sqrMagnitude < minDis)
                {
                    minDis = deltaV1Vector.sqrMagnitude;
                    resultPoint = (v2IntersectionPnt + v1Position) * 0.5f;
                }
            }

            // Set even when the edge ended up blocked.
            this.pathfindPos = resultPoint;
        }
        else if (v1Intersection > 0)
        {
            for (int i = 0; i < v1Intersection; i++)
            {
                // The touched vertex goes first and the other vertex second; for v2 below the
                // roles swap.
                SetBlockedType(v1intersectedList[i], v1, v2, ref pathfindPos);
            }
        }
        else if (v2Intersection > 0)
        {
            for (int i = 0; i < v2Intersection; i++)
            {
                SetBlockedType(v2intersectedList[i], v2, v1, ref pathfindPos);
            }
        }

        // 重新計算周邊的Cell的阻擋
        for (int i = 0, j = m_grids.Count; i < j; ++i)
        {
            m_grids[i].RecalcEdgeBlock();
        }
    }

    /// <summary>
    /// Same grid refresh as at the end of UpdateBlock, used by its early returns.
    /// </summary>
    private void RecalcGrids()
    {
        for (int i = 0, j = m_grids.Count; i < j; ++i)
        {
            m_grids[i].RecalcEdgeBlock();
        }
    }

    /// <summary>
    /// Point lists run parallel to the index lists: entry n of each comes from the same hit.
    /// </summary>
    static List<Vector3> v1intersectedPntList = new List<Vector3>(8);
    static List<Vector3> v2intersectedPntList = new List<Vector3>(8);
    static List<int> v1intersectedPntIndexList = new List<int>(8);
    static List<int> v2intersectedPntIndexList = new List<int>(8);

    /// <summary>
    /// Shapes whose intersection reports no hit add nothing, so result and resultIndex always grow
    /// together.
    /// </summary>
    static void GetIntresectedPnt(List<CollisionShape> list, List<Vector3> result, List<int> resultIndex, Vector3 v1Position, Vector3 v2Position)
    {
        Vector3 itsPoint = Vector3.zero;
        for (int i = 0, j = list.Count; i < j; ++i)
        {
            var shape = list[i];
            if (shape.intersection(v1Position, v2Position, ref itsPoint))
            {
                resultIndex.Add(i);
                result.Add(itsPoint);
            }
        }
    }

    /// <summary>
    /// The pathfindPos parameter shadows the field; callers pass the field by ref.
    /// </summary>
    void SetBlockedType(CollisionShape shape, GridVertex V1, GridVertex V2, ref Vector3 pathfindPos)
    {
        Vector3 itsPoint = Vector3.zero;
        if (shape.intersection(V1.Position, V2.Position, ref itsPoint))
        {
            Vector3 spv = itsPoint - V2.Position;
            float sqrLen = spv.sqrMagnitude;

            // A hit within 0.5 of the far vertex means the obstacle nearly reaches it, so the edge
            // is blocked.
            if (sqrLen < sqrHalfEdgeLength)
            {
                _blockedType = Grid.GetBlockType(shape, true, _blockedType);
            }
            else
            {
                // Otherwise the crossing point moves 0.5 past the hit toward V2: V2 at x=1 and a
                // hit at x=0.2 give x=0.7. A later shape's hit overwrites an earlier one's.
                pathfindPos = itsPoint - spv.normalized * 0.5f;
            }
        }
    }

    /// <summary>
    /// Method Description: 清空格子的計數
    /// </summary>
    public static void Clear()
    {
        // Existing edges keep their indices; only new ones restart from zero.
        idCount = 0;
    }

    /// <summary>
    /// 非串行欄位
    /// </summary>
    public int[] GetNonSerialized()
    {
        // Four fixed slots in list order, -1 for empty ones; grids beyond four are dropped.
        int[] result = new int[4];
        for (int i = 0; i < 4; ++i)
        {
            result[i] = (i < m_grids.Count) ? m_grids[i].Index : -1;
        }

        return result;
    }

    /// <summary>
    /// 覆原格點座資料
    /// </summary>
    public void RestoreVertices(GridVertex _v1, GridVertex _v2)
    {
        // Only the references change; the vertices' edge lists are not touched here.
        this.v1 = _v1;
        this.v2 = _v2;
    }

    public void GetVertices(out int v1Index, out int v2Index)
    {
        v1Index = v1.Index;
        v2Index = v2.Index;
    }

    [SerializeField]
    private int _index;

    public int Index { get { return _index; } }
}
