/*
 * Builds a uniform grid of cells on the XZ plane of a room, bounded by four marker objects, and
 * answers spatial queries against it. Init computes the boundary and cell counts, creates or
 * rebinds the Grid cells in a flat row-major array (index = col * XGridSize + row), and links
 * every cell to its four neighbours. UpdateZone floods passable cells into numbered zones;
 * UpdateZoneBaseOnDoor and UpdateCurrentZone then narrow a zone to the piece that holds the main
 * character, cut apart by door cells. Collision, line-of-sight, height and range queries all turn
 * a bounds into an index rectangle and then test each cell in it. Several queries reuse shared
 * buffers (getIncludeIndexs, IncludePositions, queue, testShapes), so a returned list is
 * overwritten by the next call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MExtensions;
using Object = UnityEngine.Object;


/// <summary>
/// Component that owns the cell array and the zone bookkeeping. Init must run before any query, and
/// UpdateZone (through UpdateStaticObjectData) must run before any method that reads zone buckets.
/// </summary>
public class GridSystem : MonoBehaviour
{


    /// <summary>
    /// Squared distance, so two treasures count as overlapping when their centres are within 0.8
    /// units (0.8 * 0.8 = 0.64).
    /// </summary>
    private const float treasureCompareSqrDist = 0.64f;

    // GridSystem
    public GameObject Left;
    /// <summary>
    /// Together with Left, these markers bound the grid: Init takes x from Left and Right, z from
    /// Botton and Top, and y as the average of each pair, all read from local positions.
    /// </summary>
    public GameObject Right;
    public GameObject Top;
    public GameObject Botton;

    /// <summary>
    /// Set once by Init; BoundaryMin and BoundaryMax are cached copies used by every containment
    /// and index calculation.
    /// </summary>
    private Bounds Boundary;
    private Vector3 BoundaryMax;
    private Vector3 BoundaryMin;
    /// <summary>
    /// x is the cell width and z the cell depth (GridWidth and GridHeight); the cells are laid out
    /// on XZ only.
    /// </summary>
    public Vector3 GridSize = Vector3.one;
    /// <summary>
    /// Column count along x, rounded up, so the last column may reach past the boundary. Example: a
    /// width of 10.5 with cells 1 wide gives 11 columns.
    /// </summary>
    public int XGridSize;
    public int YGridSize;

    // static gameObject
    private List<GameObject>[] scanList;

    //视点。
    public Transform SceneMotion;
    public Transform DragonTrans;


    /// <summary>
    /// Objects whose child colliders tagged "LerpHeight" mark cells for interpolated height in
    /// CaculateNeedCaculateHeight.
    /// </summary>
    public List<GameObject> ScanPlane = new List<GameObject>();

    /// <summary>
    /// Serialized flat array, row-major by z: cell (row, col) sits at XGridSize * col + row. Being
    /// serialized lets Init rebind saved cells instead of creating new ones.
    /// </summary>
    [SerializeField]
    private Grid[] m_Grids;
    /// <summary>
    /// One bucket per zone number: bucket 0 holds every blocked cell, bucket k the cells of flood
    /// zone k. Rebuilt by UpdateZone and changed in place by CombineZone.
    /// </summary>
    private List<List<Grid>> m_ZoneGrids;
    /// <summary>
    /// Indexed by zone number; only zones that contain a door cell are filled, and any lower
    /// indexes are padded with empty lists.
    /// </summary>
    private List<List<Grid>> m_ZoneBaseOnDoorGrids;


    /// <summary>
    /// Cells of the piece holding the main character, plus portal and cutscene exit cells; each has
    /// IsCurrentZone set to true while it is in this list.
    /// </summary>
    private List<Grid> m_CurrentZone;

    [SerializeField]
    private GridDataCollector gridDataCollector;

    /// <summary>
    /// False means the cells must be built from scratch. Init clears it when the collector is
    /// missing or has no saved data, and sets it once the cells exist.
    /// </summary>
    public bool Initialized;

    /// <summary>
    /// BoundaryMin, whose y is the averaged marker height minus 0.5, since Init adds one unit of
    /// height to the Bounds.
    /// </summary>
    public Vector3 LeftBottom
    {
        get { return BoundaryMin; }
    }

    public Vector3 Center
    {
        get { return Boundary.center;}
    }

    public Vector3 Size
    {
        get { return Boundary.size; }
    }

    public float GridWidth
    {
        get { return GridSize.x; }
    }

    public float GridHeight
    {
        get { return GridSize.z; }
    }

    /// <summary>
    /// Returns 0 when there is no current zone. Otherwise the zone of the main character's start
    /// cell wins; failing that, the first nonzero zone among the current cells is used, and 0 again
    /// when every one is blocked.
    /// </summary>
    public int CurrentZoneIndex
    {
        get
        {
            if (m_CurrentZone == null || m_CurrentZone.Count == 0)
            {
                return 0;
            }
            // mainPCInitPos is set only by a successful UpdateCurrentZone, so a stale start cell
            // from an earlier call can still decide the result here.
            if (mainPCInitPos != null && mainPCInitPos.zone != 0)
            {
                return mainPCInitPos.zone;
            }
            for (int i = 0, max = m_CurrentZone.Count; i < max; i++)
            {
                if (m_CurrentZone[i].zone != 0)
                {
                    return m_CurrentZone[i].zone;
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// Cell the main character stood on at the last successful UpdateCurrentZone.
    /// </summary>
    private Grid mainPCInitPos;
    /// <summary>
    /// Breadth-first queue shared by UpdateZone, FindNearGrid, FindNearGridInCurrentZone and both
    /// flood-style GetGrids overloads. Each of them drains or clears it before returning, so their
    /// calls must not overlap.
    /// </summary>
    private Queue<Grid> queue = new Queue<Grid>();
    /// <summary>
    /// Scratch index list filled by the _NoGC collectors. Each public query clears it first and
    /// reads it before returning; Init resizes it to half the cell count.
    /// </summary>
    private BetterList<int> getIncludeIndexs = new BetterList<int>(0);
    /// <summary>
    /// Shapes already tested during the current collision query, so a shape that spans several
    /// cells is tested only once.
    /// </summary>
    private BetterList<CollisionShape> testShapes = new BetterList<CollisionShape>(0);
    private Vector3 testPosition = Vector3.zero;

    /// <summary>
    /// Static, so this one scratch rectangle is shared by every GridSystem instance.
    /// IntersectGridDosomething, _HaveObstacle and GetGrids(BoxCollider) overwrite it.
    /// </summary>
    public static Rectangle tmpRect = new Rectangle(new Bounds(Vector3.zero, Vector3.one * 0.5f));
    /// <summary>
    /// Query stamp, incremented once per _HaveObstacle call and handed to Grid.HaveObstacle.
    /// </summary>
    private static int haveObstacleID = 0;


    /// <summary>
    /// Indexes of current-zone cells that InitGridAreaGrids skipped for area search.
    /// </summary>
    private List<int> ignoreList;

    /// <summary>
    /// Highest zone number given out by UpdateZone. Open zones run from 1 to zoneCount, and 0 marks
    /// blocked cells.
    /// </summary>
    public int zoneCount = 0;

    /// <summary>
    /// Drops the large references on destroy and passes this object to
    /// MRelease.ClearAllObjectPoint.
    /// </summary>
    private void OnDestroy()
    {
        scanList = null;
        ScanPlane = null;
        m_Grids = null;
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Order matters: find or add the collector, allocate the scan lists, derive the boundary and
    /// cell counts, build or rebind the cells, and only then bind neighbours, because binding reads
    /// other entries of m_Grids.
    /// </summary>
    public void Init()
    {
        if (gridDataCollector == null)
        {
            gridDataCollector = gameObject.GetComponent <GridDataCollector>();
        }
        // A newly added collector has no saved data, so the cells must be created.
        if (gridDataCollector == null)
        {
            gridDataCollector = gameObject.AddComponent<GridDataCollector>();
            Initialized = false;
        }
        else if (gridDataCollector.DataSaved == false)
        {
            Initialized = false;
        }

        scanList = new List<GameObject>[2];
        for (int i = 0, max = scanList.Length; i < max; i++)
        {
            scanList[i] = new List<GameObject>();
        }

		// Lower-left corner: x from Left, z from Botton, y as the average of the two. RT mirrors
		// this with Right and Top.
		Vector3 LB = new Vector3(Left.transform.localPosition.x, (Left.transform.localPosition.y + Botton.transform.localPosition.y) / 2, Botton.transform.localPosition.z);
		Vector3 RT = new Vector3(Right.transform.localPosition.x, (Right.transform.localPosition.y + Top.transform.localPosition.y) / 2, Top.transform.localPosition.z);
        Vector3 Center = (LB + RT) / 2;
        // One unit of y is added so the Bounds has height even when the markers share a y.
        // Example: Left.x -5 and Right.x 5 give a size.x of 10 and a centre x of 0.
        Vector3 Size = (RT - LB) + new Vector3(0f, 1f, 0f);

        Boundary = new Bounds(Center, Size);
        BoundaryMax = Boundary.max;
        BoundaryMin = Boundary.min;

        float WidthScale = Boundary.size.x / GridSize.x;
        // Example: a size.x of 10 with GridSize.x 0.8 gives 12.5, which rounds up to 13 columns.
        XGridSize = Mathf.CeilToInt(Boundary.size.x / GridSize.x);
        YGridSize = Mathf.CeilToInt(Boundary.size.z / GridSize.z);

        if (Initialized == false)
        {
            // Fresh build. Each cell centre is LeftBottom plus (row + 0.5) cell widths in x and
            // (col + 0.5) cell depths in z, with y 0. Example: LeftBottom.x -5, width 1, row 2
            // gives a centre x of -2.5.
            m_Grids = new Grid[XGridSize * YGridSize];
            for (int Lcol = 0; Lcol < YGridSize; ++Lcol)
            {
                for (int Lrow = 0; Lrow < XGridSize; ++Lrow)
                {
                    int Lindex = XGridSize * Lcol + Lrow;
                    m_Grids[Lindex] = new Grid(Lindex, new Vector3(LeftBottom.x + GridWidth * Lrow + GridWidth / 2, 0, LeftBottom.z + GridHeight * Lcol + GridHeight / 2), GridSize, gridDataCollector);
                }
            }
            Initialized = true;
        }
        else
        {
            // Saved cells are reused. InitBase resets index, position and size, then the collector
            // restores the saved data. This path needs m_Grids to already hold XGridSize *
            // YGridSize entries.
            for (int Lcol = 0; Lcol < YGridSize; ++Lcol)
            {
                for (int Lrow = 0; Lrow < XGridSize; ++Lrow)
                {
                    int Lindex = XGridSize * Lcol + Lrow;
                    m_Grids[Lindex].InitBase(Lindex, new Vector3(LeftBottom.x + GridWidth * Lrow + GridWidth / 2, 0, LeftBottom.z + GridHeight * Lcol + GridHeight / 2), GridSize);
                }
            }
            gridDataCollector.GetDatas(this);
        }

        // Buffer capacities are sized from the cell count so the per-query lists rarely need to
        // grow.
        getIncludeIndexs = new BetterList<int>(m_Grids.Length / 2);
        IncludePositions = new List<Vector3>(m_Grids.Length);

        // Neighbour binding runs after every cell exists, since BindGrid reads the cells around
        // each index.
        for (int i = 0, max = m_Grids.Length; i < max; i++)
        {
            BindGrid(m_Grids[i], i);
        }
    }

    /// <summary>
    /// Drops the cells and clears the GridEdge and GridVertex collections. Init must run again
    /// before any query.
    /// </summary>
    public void Clear()
    {
        m_Grids = null;
        GridEdge.Clear();
        GridVertex.Clear();
    }

    /// <summary>
    /// Fills four neighbour slots: 0 top (index + XGridSize, the next row in z), 1 bottom, 2 left,
    /// 3 right. A missing neighbour is stored as null with index -1. The modulo checks stop
    /// wrapping between rows: with XGridSize 4, index 7 ends row 1 so it gets no right neighbour,
    /// and index 4 gets no left.
    /// </summary>
    private void BindGrid(Grid grid, int index)
    {
        int lenth = m_Grids.Length;
        Grid top = null;
        Grid bottom = null;
        Grid right = null;
        Grid left = null;

        int temp = index + XGridSize;
	    if (temp >= 0 && temp < lenth)
        {
            top = m_Grids[temp];
        }
        temp = index - XGridSize;
	    if (temp >= 0 && temp < lenth)
        {
            bottom = m_Grids[temp];
        }
        temp = index + 1;
	    if (temp >= 0 && temp < lenth && index % XGridSize != XGridSize - 1)
        {
            right = m_Grids[temp];
        }
        temp = index - 1;
	    if (temp >= 0 && temp < lenth && index % XGridSize != 0)
        {
            left = m_Grids[temp];
        }

        // Arrays already present, as on restored cells, are reused rather than reallocated.
        if (grid.Neighbours == null) grid.Neighbours = new Grid[4];
        if (grid.NeighboursIndex == null) grid.NeighboursIndex = new int[4];

        grid.Neighbours[0] = top;
        grid.NeighboursIndex[0] = top != null ? top.Index : -1;

        grid.Neighbours[1] = bottom;
        grid.NeighboursIndex[1] = bottom != null ? bottom.Index : -1;

        grid.Neighbours[2] = left;
        grid.NeighboursIndex[2] = left != null ? left.Index : -1;

        grid.Neighbours[3] = right;
        grid.NeighboursIndex[3] = right != null ? right.Index : -1;
    }

    #region SaveDatas

    /// <summary>
    /// gridData and edgeData each hold four entries, with -1 meaning none. Grid entries index
    /// m_Grids and edge entries index the collector's edges, so the cells must already be rebound.
    /// </summary>
    public void RestoreNonSerializedGridVertex(GridVertex vertex, int[] gridData, int[] edgeData)
    {
        if (vertex.m_grids == null)
        {
            vertex.m_grids = new Grid[4];
        }
        for (int i = 0; i < 4; ++i)
        {
            vertex.m_grids[i] = gridData[i] != -1 ? this.m_Grids[gridData[i]] : null;
            if (edgeData[i] != -1)
            {
                vertex.AddEdge(gridDataCollector.edges[edgeData[i]]);
            }
        }
    }

    /// <summary>
    /// Appends one cell for each non-negative entry, so m_grids can end up with fewer than four
    /// cells.
    /// </summary>
    public void RestoreNonSerializedGridEdge(GridEdge edge, int[] gridData)
    {
        if (edge.m_grids == null)
        {
            edge.m_grids = new List<Grid>(4);
        }
        for (int i = 0; i < 4; ++i)
        {
            if (gridData[i] != -1)
            {
                edge.m_grids.Add(m_Grids[gridData[i]]);
            }
        }
    }
    #endregion

    #region GridData

    /// <summary>
    /// Hands the whole cell array to the collector to be saved.
    /// </summary>
    public void SaveGridData()
    {
        gridDataCollector.saveGridData(m_Grids);
    }

    /// <summary>
    /// Returns silently when the saved data is missing or its count differs from the current cell
    /// count, for example after a marker move has changed the grid size.
    /// </summary>
    public void RestoreNonSerializedGridData()
    {
        if (gridDataCollector.gridNonSerialized == null || gridDataCollector.gridNonSerialized.Length != m_Grids.Length)
            return;

		for(int id=0,Count = m_Grids.Length;id<Count;id++)
		{
			Grid grid = m_Grids[id];
			gridDataCollector.RestoreDataToGrid(id,grid);
		}
    }

    /// <summary>
    /// For every cell, casts a sphere of radius 0.5 downward from 5 units above the cell centre
    /// over 16 units, hitting only the "SceneTerrain" layer, and passes all hits to InitHeight.
    /// </summary>
    public void RayCastAllGridsHeight()
    {

        int layer = 1 << LayerMask.NameToLayer("SceneTerrain");
        int length = m_Grids.Length;
        for (int i = 0; i < length; i++)
        {
            Grid grid = m_Grids[i];
            grid.InitHeight(Physics.SphereCastAll(grid.Bound.center + Vector3.up * 5f, 0.5f, -Vector3.up, 16f, layer));
        }
    }

    #endregion

    #region Zone

    /// <summary>
    /// Recomputes the flood zones first, then, for each distinct nonzero zone that holds a door
    /// cell, tags that zone's cells with zoneBaseOnDoor and copies them into m_ZoneBaseOnDoorGrids
    /// at the zone's index. Cells in zones with no door keep their earlier zoneBaseOnDoor.
    /// </summary>
    public void UpdateZoneBaseOnDoor(List<Grid> DoorsGrid)
    {
        UpdateStaticObjectData();

        // Sized zoneCount + 1 because zone numbers run from 0 to zoneCount inclusive.
        bool[] zoneContains = new bool[zoneCount + 1];

        if (m_ZoneBaseOnDoorGrids == null)
        {
            m_ZoneBaseOnDoorGrids = new List<List<Grid>>();
        }
        else
        {
            m_ZoneBaseOnDoorGrids.Clear();
        }

        for (int i = 0, max = DoorsGrid.Count; i < max; i++)
        {
            // Skips null doors, doors on blocked cells (zone 0), and zones already handled, so two
            // doors in one zone copy it only once.
            if (DoorsGrid[i] == null || DoorsGrid[i].zone == 0 || zoneContains[DoorsGrid[i].zone])
            {
                continue;
            }

            int zone = DoorsGrid[i].zone;
            zoneContains[zone] = true;
            List<Grid> grids = GetGrids(DoorsGrid[i].zone);
            for (int j = 0, max2 = grids.Count; j < max2; j++)
            {
                grids[j].zoneBaseOnDoor = zone;
                // Pads with empty lists until the zone's index exists. Example: if the first door
                // found is in zone 3, lists 0 to 3 are created.
                if (m_ZoneBaseOnDoorGrids.Count <= zone)
                {
                    for (int k = m_ZoneBaseOnDoorGrids.Count; k < zone + 1; k ++)
                    {
                        m_ZoneBaseOnDoorGrids.Add(new List<Grid>());
                    }
                }
                m_ZoneBaseOnDoorGrids[zone].Add(grids[j]);
            }
        }
    }

    /// <summary>
    /// Needs UpdateZoneBaseOnDoor to have run. Finds the door zone that contains the main
    /// character's cell, splits it into connected pieces with all door cells left out, and makes
    /// the piece holding the character the new current zone.
    /// </summary>
    public void UpdateCurrentZone(List<Grid> DoorsGrid, DungeonRoomExit[] exits, Vector3 MainPCPosition, bool CalculateAreaZone)
    {

        List<int> gridIndexBaseOnDoorZone = new List<int>();
        Grid mainPCGrid = GetGrid(MainPCPosition);
        int mainZone = -1;
        for (int i = 0, max = m_ZoneBaseOnDoorGrids.Count; i < max; i ++)
        {
            if (m_ZoneBaseOnDoorGrids[i].Contains(mainPCGrid))
            {
                mainZone = i;
                break;
            }
        }
        // Logs and returns without touching the current zone when the character's cell lies in no
        // door zone.
        if (mainZone == -1)
        {
            DebugFight.LogError("Update current zone error! MainPC Start Pos :" + MainPCPosition.ToString());
            return;
        }
        for (int i = 0, max = m_ZoneBaseOnDoorGrids[mainZone].Count; i < max; i ++)
        {
            gridIndexBaseOnDoorZone.Add(m_ZoneBaseOnDoorGrids[mainZone][i].Index);
        }

        List<List<Grid>> totalGridBaseOnDoorZones = new List<List<Grid>>();

        // Door cells are marked -1 so they never seed a piece; the flood below also excludes them.
        for (int i = 0; i < DoorsGrid.Count; i++)
        {
            if (DoorsGrid[i] != null && MCalculations.Contains(gridIndexBaseOnDoorZone, DoorsGrid[i].Index))
            {
                int index = gridIndexBaseOnDoorZone.IndexOf(DoorsGrid[i].Index);
                gridIndexBaseOnDoorZone[index] = -1;
            }
        }

        // Each unclaimed index seeds a flood, and every cell that flood reaches is marked -1. The
        // seed is always the first cell of its own result, so every entry is -1 after the first
        // pass and the outer loop exits there.
        while (true)
        {
            for (int i = 0, max = gridIndexBaseOnDoorZone.Count; i < max; i++)
            {
                if (gridIndexBaseOnDoorZone[i] < 0)
                {
                    continue;
                }
                List<Grid> zoneGridBaseOnOnGrid = FindAllNearGridsForCurrentZoneChesckExcluding(m_Grids[gridIndexBaseOnDoorZone[i]], DoorsGrid);
                totalGridBaseOnDoorZones.Add(zoneGridBaseOnOnGrid);
                for (int j = 0; j < zoneGridBaseOnOnGrid.Count; j++)
                {
                    if (MCalculations.Contains(gridIndexBaseOnDoorZone, zoneGridBaseOnOnGrid[j].Index))
                    {
                        int index = gridIndexBaseOnDoorZone.IndexOf(zoneGridBaseOnOnGrid[j].Index);
                        gridIndexBaseOnDoorZone[index] = -1;
                    }
                }
            }
            bool IsOver = true;
            for (int i = 0, max = gridIndexBaseOnDoorZone.Count; i < max; i++)
            {
                if (gridIndexBaseOnDoorZone[i] != -1)
                {
                    IsOver = false;
                    break;
                }
            }
            if (IsOver)
            {
                break;
            }
        }
        // Picks the piece that holds the character's cell. If the character stands on a door cell
        // it is in no piece, mainZone stays -1, and nothing changes.
        mainZone = -1;
        for (int i = 0, max = totalGridBaseOnDoorZones.Count; i < max; i++)
        {
            if (totalGridBaseOnDoorZones[i] != null)
            {
                if (MCalculations.Contains(totalGridBaseOnDoorZones[i], mainPCGrid))
                {
                    mainZone = i;
                    break;
                }
            }
        }

        if (mainZone != -1)
        {
            int length = totalGridBaseOnDoorZones[mainZone].Count;
            // Clears the flags on the old current zone before the new list replaces it.
            if (m_CurrentZone != null)
            {
                for (int i = 0; i < m_CurrentZone.Count; i++)
                {
                    if (m_CurrentZone[i] != null)
                        m_CurrentZone[i].IsCurrentZone = false;
                }
            }
            m_CurrentZone = totalGridBaseOnDoorZones[mainZone];
            for (int i = 0; i < length; i++)
            {
                Grid grid = m_CurrentZone[i];
                if (grid != null)
                    grid.IsCurrentZone = true;
            }

            // Exits that are cutscene objects or hold a portal add their shape's non-blocked cells
            // to the current zone, even when those cells lie past a door. These adds change the
            // list now held in m_CurrentZone.
            for (int i = 0, max = exits.Length; i < max; i++)
            {
                DungeonRoomExit exit = exits[i];
                if (exit.isCutsceneObject || exit.containsPortal)
                {
                    for (int j = 0, max1 = exit.Shape.GridsInShape.Count; j < max1; j++)
                    {
                        Grid grid = exit.Shape.GridsInShape[j];
                        if (grid.zone != 0 && !MCalculations.Contains(m_CurrentZone, grid))
                        {
                            m_CurrentZone.Add(grid);
                            grid.IsCurrentZone = true;
                        }
                    }
                }
            }

            // Area lists are built after the exit cells are added, so those cells take part in the
            // search.
            if (CalculateAreaZone)
            {
                InitGridAreaGrids(exits);
            }

            mainPCInitPos = mainPCGrid;
        }
    }

    #region
    /// <summary>
    /// Gives every cell whose flat index is a multiple of 3 a list of nearby open current-zone
    /// cells outside the exit areas, and flags the rest as having no area search. Because the test
    /// uses the flat index, the pattern shifts between rows unless XGridSize is a multiple of 3.
    /// </summary>
    private void InitGridAreaGrids(DungeonRoomExit[] exits)
    {
        if (ignoreList == null)
        {
            ignoreList = new List<int>(m_CurrentZone.Count);
        }
        else
        {
            ignoreList.Clear();
        }
        for (int i = 0, max = m_CurrentZone.Count; i < max; i++)
        {
            Grid grid = m_CurrentZone[i];
            int index = grid.Index;
            if (index % 3 != 0)
            {
                ignoreList.Add(index);
                grid.hasAreaSearch = false;
                continue;
            }
            
            // The bounds has half-width 5, so the circle query keeps cell centres within sqrt(25 +
            // GridSize.x²); with 1-unit cells that is about 5.1 units.
            Bounds bounds = new Bounds(grid.Bound.center, new Vector3(10 ,0, 10));
            if (grid.m_areaGrids == null)
            {
                grid.m_areaGrids = new List<Grid>(32);
            }
            else
            {
                grid.m_areaGrids.Clear();
            }
            GetCircleIncludeGridsInCurrentZone(bounds, grid.m_areaGrids, exits);
            grid.hasAreaSearch = true;
        }
    }
    #endregion

    /// <summary>
    /// 开始寻找对应的格子
    /// </summary>
    /// <param name="grid"></param>
    /// <returns></returns>
    private List<Grid> FindAllNearGridsForCurrentZoneChesckExcluding(Grid grid, List<Grid> excludingList)
    {
        // Breadth-first flood from the seed through neighbours that share the seed's
        // zoneBaseOnDoor and are not in excludingList. orderList is both the queue and the result,
        // and the seed is added even if it is excluded. The Contains checks are linear, so the
        // cost grows with the square of the piece size.
        var orderList = new List<Grid>();
        orderList.Add(grid);
        for (int i = 0; i < orderList.Count; ++i)
        {
            for (int k = 0, max = orderList[i].Neighbours.Length; k < max; ++k)
            {
                if (orderList[i].NeighboursIndex[k] == -1)
                {
                    continue;
                }
                Grid neighbour = orderList[i].Neighbours[k];
                if (neighbour.zoneBaseOnDoor == grid.zoneBaseOnDoor && !MCalculations.Contains(orderList, neighbour) && !MCalculations.Contains(excludingList, neighbour))
                {
                    orderList.Add(neighbour);
                }
            }
        }
        return orderList;
    }


    #endregion

    #region Grid check


    /// <summary>
    /// Static object data is reduced to recomputing the flood zones.
    /// </summary>
    public void UpdateStaticObjectData()
    {
        UpdateZone();
    }

    /// <summary>
    /// Labels connected open areas. Blocked cells start as checked, so they keep zone 0. Each
    /// remaining unchecked cell seeds a flood and takes the next zone number, and the connectivity
    /// is whatever FindNearGrids lets through via CanPass.
    /// </summary>
    public void UpdateZone()
    {
        zoneCount = 0;
        for (int i = 0, max = m_Grids.Length; i < max; i ++)
        {
            // zoneCount is 0 here, so every cell is reset to zone 0 before flooding.
            m_Grids[i].m_check = !m_Grids[i].IsEmpty;
            m_Grids[i].zone = zoneCount;
        }
        Grid curGrid = null;
        while (true)
        {
            curGrid = null;
            // The next seed comes from a fresh linear scan, so the total cost is about zones times
            // cells.
            for (int i = 0, max = m_Grids.Length; i < max; i ++)
            {
                if (!m_Grids[i].m_check)
                {
                    curGrid = m_Grids[i];
                    break;
                }
            }
            if (curGrid != null)
            {
                ++zoneCount;
            }
            else
            {
                break;
            }
            curGrid.m_check = true;
            queue.Enqueue(curGrid);
            while (queue.Count > 0)
            {
                curGrid = queue.Dequeue();
                curGrid.zone = zoneCount;
                Grid[] nears = FindNearGrids(curGrid);
                for (int i = 0, max = nears.Length; i < max; i ++)
                {
                    if (nears[i] == null)
                    {
                        continue;
                    }
                    // Cells are marked when they are queued, so none is queued twice.
                    if (!nears[i].m_check)
                    {
                        nears[i].m_check = true;
                        queue.Enqueue(nears[i]);
                    }
                }
            }
        }
        // Every open cell is reached by some flood, so bucket 0 ends up holding exactly the
        // blocked cells.
        m_ZoneGrids = new List<List<Grid>>();
        for (int i = 0; i < zoneCount + 1; i ++)
        {
            m_ZoneGrids.Add(new List<Grid>());
        }
        for (int i = 0, max = m_Grids.Length; i < max; i ++)
        {
            m_ZoneGrids[m_Grids[i].zone].Add(m_Grids[i]);
        }
    }

    /// <summary>
    /// Returns the cell index to pass back to RemoveTreasure, or -1 when the treasure lies outside
    /// the grid. With sound effects enabled, the new treasure is compared against those already
    /// present before it is added.
    /// </summary>
    public int AddTreasure(TreasureObject treasure)
    {
        Grid grid = GetGrid(treasure.transform.position);
        if (grid != null)
        {
            if (Singleton<Option>.Instance.sfxEnabled)
            {
                MergeSameTreasureParticles(grid, treasure);
            }
            grid.m_TreasureObjects.Add(treasure);
        }

        return grid != null ? grid.Index : -1;
    }

    /// <summary>
    /// Looks through the cell's passable neighbours from FindNearGrids, then the cell itself on the
    /// extra last pass. A match has the same quality, the same itemID when the new one's itemID is
    /// "100", and lies within 0.8 units. The first match turns off the new treasure's particles and
    /// stops. Example: items of equal quality 0.5 apart give 0.25, which is at most 0.64, so they
    /// match.
    /// </summary>
    private void MergeSameTreasureParticles(Grid grid, TreasureObject treasure)
    {
        var aroundGrids = FindNearGrids(grid);
        int maxlimit = aroundGrids.Length;
        for (int i = 0, max = maxlimit + 1; i < max; i++)
        {
            Grid lgrid = null;
            if (i == maxlimit)
            {
                lgrid = grid;
            }
            else
            {
                lgrid = aroundGrids[i];
            }
            if (lgrid == null)
            {
                continue;
            }
            for (int j = 0; j < lgrid.m_TreasureObjects.Count; j++)
            {
                var to = lgrid.m_TreasureObjects[j];
                if (treasure.itemQuality != to.itemQuality)
                {
                    continue;
                }
                if (treasure.itemID == "100" && treasure.itemID != to.itemID)
                {
                    continue;
                }
                if ((treasure.transform.position - to.transform.position).sqrMagnitude > treasureCompareSqrDist)
                {
                    continue;
                }
                TELRIRELMainController.ToggleParticleEffect(treasure.gameObject, TELRIRELMainController.ParticleLevel.OFF, delay:0);
                return;
            }
        }
    }

    /// <summary>
    /// Out-of-range indexes, including the -1 from AddTreasure, are ignored.
    /// </summary>
    public void RemoveTreasure(int index, TreasureObject treasure)
    {
        if (index < 0 || index >= m_Grids.Length)
        {
            return;
        }
        if (m_Grids[index].m_TreasureObjects.Contains(treasure))
        {
            m_Grids[index].m_TreasureObjects.Remove(treasure);
        }
    }

	/// <summary>
	/// Only box colliders are handled. The collider's world AABB picks the candidate cells, and
	/// each candidate is kept only when it overlaps the box's rectangle in tmpRect.
	/// </summary>
	private void IntersectGridDosomething(Collider col, Action<Grid> something)
	{
        if (col is BoxCollider)
        {
            tmpRect.UpdateValue((BoxCollider)col);
        }
        else
        {
            return;
        }

		int[] includes = _GetCubeIncludeIndexs(col);

        int L_index;
		for(int i=0,iMax = includes.Length;i<iMax;i++)
		{
			L_index = includes[i];
            if (Rectangle.RectangleToRectangle(tmpRect, m_Grids[L_index]))
			{
				something(m_Grids[L_index]);
			}	
		}

	}

    /// <summary>
    /// Moves the smaller bucket into the larger one and swaps the refs, so the caller's toZone
    /// names the surviving zone. Example: from with 5 cells and to with 2 are swapped, and the 2
    /// cells take the other zone. The emptied bucket stays in place so other zone numbers keep
    /// their index.
    /// </summary>
    private void _CombineZone(ref int from, ref int to)
    {
        if (m_ZoneGrids[from].Count > m_ZoneGrids[to].Count)
        {
            int tem = to;
            to = from;
            from = tem;
        }
        for (int i = 0; i < m_ZoneGrids[from].Count; i ++)
        {
            Grid grid = m_ZoneGrids[from][i];
            grid.zone = to;
            m_ZoneGrids[to].Add(grid);
        }
        m_ZoneGrids[from].Clear();
    }

    /// <summary>
    /// Re-homes one cell after its contents change. Blocked cells and cells already in
    /// CurrentZoneIndex are left alone. The passable neighbours in a nonzero zone are merged into
    /// one zone and the cell joins it; with no such neighbour it gets a new zone appended at the
    /// end.
    /// </summary>
    private void CombineZone(Grid grid)
    {
        if (!grid.IsEmpty)
        {
            return;
        }
        if (grid.zone == CurrentZoneIndex)
        {
            return;
        }
        Grid[] grids = FindNearGrids(grid, false, true);
        int toZone = -1;
        bool hasAll = true;
        // hasAll stays true only when no neighbour qualifies.
        for (int i = 0; i < grids.Length; i ++)
        {
            if (grids[i] != null)
            {
                hasAll = false;
                break;
            }
        }
        if (hasAll)
        {
            toZone = m_ZoneGrids.Count;
            m_ZoneGrids.Add(new List<Grid>());
        }
        else
        {
            // FindNearGrids packs its results to the front, so grids[0] is non-null whenever any
            // neighbour qualified.
            toZone = grids[0].zone;
            for (int i = 1; i < grids.Length; i ++)
            {
                if (grids[i] == null)
                {
                    continue;
                }
                int fromZone = grids[i].zone;
                
                if (fromZone == toZone)
                {
                    continue;
                }
                // _CombineZone may swap toZone, so later neighbours are compared against the
                // surviving zone. Example: neighbours in zones 4 and 7 end in whichever zone had
                // more cells.
                _CombineZone(ref fromZone, ref toZone);
            }
        }
        // The cell leaves its old bucket, which is bucket 0 when it was blocked before.
        m_ZoneGrids[grid.zone].Remove(grid);
        grid.zone = toZone;
        m_ZoneGrids[toZone].Add(grid);
    }

    /// <summary>
    /// 空格子则释放
    /// </summary>
    /// <param name="shape"></param>
    private void ReleaseGrid(CollisionShape shape)
    {
        // Removes the shape from every cell it covered, resets its edge-block state, and then
        // re-homes each of those cells so freed cells rejoin or join zones.
        if (shape.GridsInShapeCount == 0)
        {
            return;
        }
        var outList = shape.GridsInShape;

		for(int i=0,iMax = outList.Count;i<iMax;i++)
		{
			Grid grid = outList[i];
			grid.RemoveFromContains(shape);

		}

		
        shape.ResetCalcEdgeBlock();
        for (int i = 0; i < outList.Count; ++i)
        {
            Grid grid = outList[i];

            CombineZone(grid);
        }
    }

    /// <summary>
    /// 先生成则更新。
    /// </summary>
    /// <param name="shape"></param>
    private void UpdateGrid(CollisionShape shape)
    {
        // Refreshes the shape's entry in each cell it covers, then re-homes those cells. It
        // returns early when the shape covers no cells.
        if (shape.GridsInShapeCount == 0)
        {
            return;
        }

		List<Grid> scannedList = shape.GridsInShape;

		for(int i=0,iMax = scannedList.Count;i<iMax;i++)
		{
			Grid grid = scannedList[i];
			grid.UpdateContains(shape);

		}

        shape.ResetCalcEdgeBlock();
        // Before UpdateZone has run there are no zone buckets, so only the cell contents are
        // updated.
        if (m_ZoneGrids == null || m_ZoneGrids.Count == 0)
        {
            return;
        }

		List<Grid> L_scannedList = shape.GridsInShape;

		for(int i=0,iMax = L_scannedList.Count;i<iMax;i++)
		{
			Grid grid = L_scannedList[i];
            CombineZone(grid);

		}
    }
    #endregion
 #region >> 判断 IsObstacleBlock

    #region >> 判断相交性 和 计算m_intersectNormals
    /// <summary>
    /// Circle test on XZ; a radius of 0 is treated as 0.5. Candidates come from the square around
    /// the circle. A shape with a controller is tested only when that controller IsDead, and only
    /// blocking types (HaveCollision) are tested. Returns true at the first overlap.
    /// </summary>
    public bool CollisionCheck(Vector3 center, float radius)
    {
        if (radius == 0f)
        {
            radius = 0.5f;
        }

		Bounds L_bound = new Bounds(center, new Vector3(radius * 2.0f, 0.0f, radius * 2.0f));

        getIncludeIndexs.Clear();
		_GetCubeIncludeIndexs_NoGC(L_bound,getIncludeIndexs);

        // Reset on every call, so a shape is skipped only when repeated within the same query.
        testShapes.Clear();

        for (int i = 0, iMax = getIncludeIndexs.size; i < iMax; ++i)
        {
            List<CollisionShape> shapeList = m_Grids[getIncludeIndexs[i]].m_Shapes;
			for (int j = 0, jMax = shapeList.Count; j < jMax; ++j)
			{
				if(shapeList[j].m_Ctrl != null)
				{
					if(!shapeList[j].m_Ctrl.IsDead)
					{
						continue;
					}
				}
				
				if (!CollisionShape.HaveCollision(shapeList[j].gameObjectType))
				{
					continue;
				}
				
				if(MCalculations.Contains(testShapes, shapeList[j]))
				{
					continue;

				}

				testShapes.Add(shapeList[j]);

				Vector3 normal = Vector3.zero;

				// Test circle to circle or circle to rect( of shape)
				if (shapeList[j].shapeType == ShapeTypes.Box)
				{
					if (Rectangle.CircleToRectangle(center, radius, shapeList[j].Rectangle, ref normal))
					{
						
						return true;
					}
				}
				else if (FightingFomula.CircleToCircle(center, radius, shapeList[j].Owner.position, shapeList[j].Radius, out normal))
				{
					return true;
				}
			}
        }
        return false;
    }

    /// <summary>
    /// Collects a normal for every overlapping shape whose controller is not dead, but returns true
    /// only when at least one overlapping shape has a blocking type. Box normals pass through
    /// NormalCheck and are merged per owner; circle normals go through AddCircleTypeBlockNormal.
    /// </summary>
    public bool GetCollisionNormals(Vector3 center, float radius, List<MovableCharacter.CollisionNormal> intersectNormal)
    {
        
        if (radius == 0f)
        {
            radius = 0.5f;
        }

		Bounds L_bound = new Bounds(center, new Vector3(radius * 2.0f, 0.0f, radius * 2.0f));

		getIncludeIndexs.Clear();
		_GetCubeIncludeIndexs_NoGC(L_bound,getIncludeIndexs);
		
		bool bCollision = false;

        testShapes.Clear();
        for (int i = 0, iMax = getIncludeIndexs.size; i < iMax; ++i)
        {
            List<CollisionShape> shapeList = m_Grids[getIncludeIndexs[i]].m_Shapes;
            for (int j = 0, jMax = shapeList.Count; j < jMax; ++j)
            {
				if(shapeList[j].m_Ctrl != null)
				{
					if(shapeList[j].m_Ctrl.IsDead)
					{
						continue;
					}
				}

                if (MCalculations.Contains(testShapes, shapeList[j]))
                {
                    continue;
                }

                testShapes.Add(shapeList[j]);

                Vector3 collisionNormal = Vector3.zero;
                

                // Test circle to circle or circle to rect( of shape)
                if (shapeList[j].shapeType == ShapeTypes.Box)
                {
                    if (Rectangle.CircleToRectangle(center, radius, shapeList[j].Rectangle, ref collisionNormal))
                    {
                        bCollision |= CollisionShape.HaveCollision(shapeList[j].gameObjectType);
                        collisionNormal = shapeList[j].NormalCheck(collisionNormal);
                        MovableCharacter.UpdateContainsOrAddNew(intersectNormal, shapeList[j].Owner, new MovableCharacter.CollisionNormal(collisionNormal, shapeList[j], center));
                    }
                }
                else if (FightingFomula.CircleToCircle(center, radius,
                    shapeList[j].Owner.position, shapeList[j].Radius, out collisionNormal))
                {
                    bCollision |= CollisionShape.HaveCollision(shapeList[j].gameObjectType);
                    MovableCharacter.CollisionNormal blockNormal = new MovableCharacter.CollisionNormal(collisionNormal, shapeList[j], center);
                    MovableCharacter.AddCircleTypeBlockNormal(intersectNormal, blockNormal);
                }
            }
        }
        return bCollision;
    }

    /// <summary>
    /// Rectangle form of the query. Candidates come from a square of side twice the rectangle's
    /// longer edge, centred on the rectangle.
    /// </summary>
    public bool GetCollisionNormals(Rectangle _rect, Vector3 _direction, List<MovableCharacter.CollisionNormal> intersectNormal)
    {

        // Example: a 2 by 3 rectangle gives maxLen 3 and a 6 by 6 search square.
        float maxLen = _rect.Width > _rect.Height ? _rect.Width : _rect.Height;

        Bounds L_bound = new Bounds(_rect.Position, new Vector3(maxLen * 2.0f, 0.0f, maxLen * 2.0f));

		getIncludeIndexs.Clear();
		_GetCubeIncludeIndexs_NoGC(L_bound,getIncludeIndexs);

        bool bCollision = false;

        testShapes.Clear();
        for (int i = 0, iMax = getIncludeIndexs.size; i < iMax; ++i)
        {
            List<CollisionShape> shapeList = m_Grids[getIncludeIndexs[i]].m_Shapes;
            for (int j = 0, jMax = shapeList.Count; j < jMax; ++j)
            {
				if(shapeList[j].m_Ctrl != null)
				{
					if(shapeList[j].m_Ctrl.IsDead)
					{
						continue;
					}
				}
				
                if (MCalculations.Contains(testShapes, shapeList[j]))
                {
                    continue;
                }

                testShapes.Add(shapeList[j]);

                Vector3 intersectNormal_L = Vector3.zero;

                if (shapeList[j].shapeType == ShapeTypes.Box)
                {
                    if (Rectangle.RectangleToRectangle(_rect, shapeList[j].Rectangle, ref intersectNormal_L))
                    {
                        bCollision |= CollisionShape.HaveCollision(shapeList[j].gameObjectType);
                        intersectNormal_L = shapeList[j].NormalCheck(intersectNormal_L);
                        MovableCharacter.UpdateContainsOrAddNew(intersectNormal, shapeList[j].Owner, new MovableCharacter.CollisionNormal(intersectNormal_L, shapeList[j], _rect.Position));
                    }
                }
                else if (Rectangle.RectangleToCircle(_rect,
                    shapeList[j].Owner.position, shapeList[j].Radius))
                {
                    bCollision |= CollisionShape.HaveCollision(shapeList[j].gameObjectType);
                    // For circle shapes the normal points from the circle centre to the rectangle
                    // centre, flattened to XZ.
                    intersectNormal_L = _rect.Position - shapeList[j].Owner.position;
                    intersectNormal_L.y = 0;

                    intersectNormal_L = shapeList[j].NormalCheck(intersectNormal_L);

                    MovableCharacter.CollisionNormal blockNormal = new MovableCharacter.CollisionNormal(intersectNormal_L, shapeList[j], _rect.Position) ;
                    MovableCharacter.AddCircleTypeBlockNormal(intersectNormal, blockNormal);
                }
            }
        }

        return bCollision;
    }

    #endregion

    #endregion
    #region --OBSTACLE--

    #region -- 获取格子

    /// <summary>
    /// Returns null for points outside the half-open boundary.
    /// </summary>
    public Grid GetGrid(Vector3 vPos)
    {
        Grid result = null;
        int num = ConvertPosToIndex(vPos);
        if (num > -1)
        {
            result = m_Grids[num];
        }
        return result;
    }

    /// <summary>
    /// Also returns null when the cell's zone, or its zoneBaseOnDoor when baseOnDoor is set,
    /// differs from the one asked for.
    /// </summary>
    public Grid GetGrid(Vector3 point, int zone, bool baseOnDoor = false)
    {
        Grid grid = GetGrid(point);
        if (grid == null)
        {
            return grid;
        }
        if (baseOnDoor)
        {
            if (grid.zoneBaseOnDoor != zone)
            {
                return null;
            }
        }
        else if (grid.zone != zone)
        {
            return null;
        }
        return grid;
    }

    /// <summary>
    /// Empties the contents of every cell.
    /// </summary>
    private void ReleaseAllGrid()
    {
        foreach (var grid in m_Grids)
        {
            grid.ClearContains();
        }
    }

    /// <summary>
    /// 得到在矩形内的格子
    /// </summary>
    /// <param name="bounds"></param>
    /// <returns></returns>
    private int[] _GetCubeIncludeIndexs(Bounds bounds)
    {
        // Converts the bounds to an inclusive column and row range and returns every index in it,
        // clamped into the array. A too-large index repeats the last cell. Example: BoundaryMin 0,
        // 1-unit cells, and bounds from (2.5, 1.2) to (4.5, 3.8) in XZ give columns 2 to 4 and
        // rows 1 to 3, nine indexes.
        List<int> outList = new List<int>();

        Vector3 Max = bounds.max;
        Vector3 Min = bounds.min;

        // Bounds rejected by the gate give an empty array.
        if (_Contain(bounds.center, Max, Min))
        {
            int MinX = 0;
            if (Min.x > BoundaryMin.x)
            {
                MinX = (int)((Min.x - BoundaryMin.x) / GridWidth);
            }
            int MinZ = 0; // 0 is   m_Grids.Length - 1
            if (Min.z > BoundaryMin.z)
            {
                MinZ = (int)((Min.z - BoundaryMin.z) / GridHeight);
            }

            // When Max lies outside the boundary, the range runs to the last column or row. The
            // upper x index is divided by GridHeight as well as the upper z index.
            int MaxX = XGridSize - 1;
            if (Max.x > BoundaryMin.x && Max.x < BoundaryMax.x)
            {
                MaxX = (int)((Max.x - BoundaryMin.x) / (GridHeight));
            }
            int MaxZ = YGridSize - 1;
            if (Max.z > BoundaryMin.z && Max.z < BoundaryMax.z)
            {
                MaxZ = (int)((Max.z - BoundaryMin.z) / (GridHeight));
            }

            for (int Lcol = MinZ; Lcol <= MaxZ; ++Lcol)
            {
                for (int Lrow = MinX; Lrow <= MaxX; ++Lrow)
                {
                    int Lindex = XGridSize * Lcol + Lrow;
                    outList.Add((Mathf.Clamp(Lindex, 0, m_Grids.Length - 1)));

                }
            }
        }
        return outList.ToArray();
    }

    /// <summary>
    /// Same range as the cube query, then keeps cells whose centre, flattened to the bounds
    /// centre's height, is within the length of the bounds extents. For bounds built with y size 0
    /// and half-width r, that length is r * sqrt(2); for example r 2 keeps centres within about
    /// 2.83.
    /// </summary>
    private int[] _GetCircleIncludeIndexs(Bounds bounds)
    {
        List<int> outList = new List<int>();

        Vector3 Max = bounds.max;
        Vector3 Min = bounds.min;
        Vector3 center = bounds.center;

        if (_Contain(center, Max, Min))
        {
            int MinX = 0;
            if (Min.x > BoundaryMin.x)
            {
                MinX = (int)((Min.x - BoundaryMin.x) / GridWidth);
            }
            int MinZ = 0; // 0 is   m_Grids.Length - 1
            if (Min.z > BoundaryMin.z)
            {
                MinZ = (int)((Min.z - BoundaryMin.z) / GridHeight);
            }

            int MaxX = XGridSize - 1;
            if (Max.x > BoundaryMin.x && Max.x < BoundaryMax.x)
            {
                MaxX = (int)((Max.x - BoundaryMin.x) / (GridHeight));
            }
            int MaxZ = YGridSize - 1;
            if (Max.z > BoundaryMin.z && Max.z < BoundaryMax.z)
            {
                MaxZ = (int)((Max.z - BoundaryMin.z) / (GridHeight));
            }

            Vector3 gridToCenter = Vector3.one;
            float sqrdist = bounds.extents.sqrMagnitude;
            for (int Lcol = MinZ; Lcol <= MaxZ; ++Lcol)
            {
                for (int Lrow = MinX; Lrow <= MaxX; ++Lrow)
                {
                    int Lindex = XGridSize * Lcol + Lrow;
                    gridToCenter = m_Grids[Lindex].Bound.center;
                    gridToCenter.y = center.y;
                    if ((gridToCenter - center).sqrMagnitude > sqrdist)
                    {
                        continue;
                    }
                    outList.Add((Mathf.Clamp(Lindex, 0, m_Grids.Length - 1)));

                }
            }
        }
        return outList.ToArray();
    }

    /// <summary>
    /// Appends to the caller's list without clearing it. Indexes outside the array are skipped here
    /// rather than clamped.
    /// </summary>
    private void _GetCubeIncludeIndexs_NoGC(Bounds bounds, BetterList<int> indexs)
    {

        Vector3 Max = bounds.max;
        Vector3 Min = bounds.min;

        if (_Contain(bounds.center, Max, Min))
        {
            int MinX = 0;
            if (Min.x > BoundaryMin.x)
            {
                MinX = (int)((Min.x - BoundaryMin.x) / GridWidth);
            }
            int MinZ = 0; // 0 is   m_Grids.Length - 1
            if (Min.z > BoundaryMin.z)
            {
                MinZ = (int)((Min.z - BoundaryMin.z) / GridHeight);
            }

            int MaxX = XGridSize - 1;
            if (Max.x > BoundaryMin.x && Max.x < BoundaryMax.x)
            {
                MaxX = (int)((Max.x - BoundaryMin.x) / (GridHeight));
            }
            int MaxZ = YGridSize - 1;
            if (Max.z > BoundaryMin.z && Max.z < BoundaryMax.z)
            {
                MaxZ = (int)((Max.z - BoundaryMin.z) / (GridHeight));
            }

            int lindex;
            int lenth = m_Grids.Length;
            for (int Lcol = MinZ; Lcol <= MaxZ; ++Lcol)
            {
                for (int Lrow = MinX; Lrow <= MaxX; ++Lrow)
                {
                    lindex = XGridSize * Lcol + Lrow;
                    if (lindex >= 0 && lindex < lenth)
                    {
                        indexs.Add(lindex);
                    }

                }
            }
        }
    }

    /// <summary>
    /// As above, but drops cells whose centre lies inside excludeBound2D in x and z, edges
    /// included.
    /// </summary>
    private void _GetCubeIncludeIndexs_NoGC(Bounds bounds, Bounds excludeBound2D, BetterList<int> indexs)
    {
        Vector3 Max = bounds.max;
        Vector3 Min = bounds.min;

        if (_Contain(bounds.center, Max, Min))
        {
            int MinX = 0;
            if (Min.x > BoundaryMin.x)
            {
                MinX = (int)((Min.x - BoundaryMin.x) / GridWidth);
            }
            int MinZ = 0; // 0 is   m_Grids.Length - 1
            if (Min.z > BoundaryMin.z)
            {
                MinZ = (int)((Min.z - BoundaryMin.z) / GridHeight);
            }

            int MaxX = XGridSize - 1;
            if (Max.x > BoundaryMin.x && Max.x < BoundaryMax.x)
            {
                MaxX = (int)((Max.x - BoundaryMin.x) / (GridHeight));
            }
            int MaxZ = YGridSize - 1;
            if (Max.z > BoundaryMin.z && Max.z < BoundaryMax.z)
            {
                MaxZ = (int)((Max.z - BoundaryMin.z) / (GridHeight));
            }
            Vector3 excludeMin = excludeBound2D.min;
            Vector3 excludeMax = excludeBound2D.max;
            int lindex = 0;
            int lenth = m_Grids.Length;
            for (int Lcol = MinZ; Lcol <= MaxZ; ++Lcol)
            {
                for (int Lrow = MinX; Lrow <= MaxX; ++Lrow)
                {
                    lindex = XGridSize * Lcol + Lrow;
                    if (lindex >= 0 && lindex < lenth)
                    {
                        if (m_Grids[lindex].Bound.center.x <= excludeMax.x && m_Grids[lindex].Bound.center.z <= excludeMax.z && m_Grids[lindex].Bound.center.x >= excludeMin.x && m_Grids[lindex].Bound.center.z >= excludeMin.z)
                        {
                            continue;
                        }
                        indexs.Add(lindex);
                    }

                }
            }
        }
    }

    /// <summary>
    /// Circle filter as in _GetCircleIncludeIndexs, appending in-range indexes to the caller's
    /// list.
    /// </summary>
    private void _GetCircleIncludeIndexs_NoGC(Bounds bounds, BetterList<int> indexs)
    {
        Vector3 Max = bounds.max;
        Vector3 Min = bounds.min;
        Vector3 center = bounds.center;

        if (_Contain(center, Max, Min))
        {
            int MinX = 0;
            if (Min.x > BoundaryMin.x)
            {
                MinX = (int)((Min.x - BoundaryMin.x) / GridWidth);
            }
            int MinZ = 0; // 0 is   m_Grids.Length - 1
            if (Min.z > BoundaryMin.z)
            {
                MinZ = (int)((Min.z - BoundaryMin.z) / GridHeight);
            }

            int MaxX = XGridSize - 1;
            if (Max.x > BoundaryMin.x && Max.x < BoundaryMax.x)
            {
                MaxX = (int)((Max.x - BoundaryMin.x) / (GridHeight));
            }
            int MaxZ = YGridSize - 1;
            if (Max.z > BoundaryMin.z && Max.z < BoundaryMax.z)
            {
                MaxZ = (int)((Max.z - BoundaryMin.z) / (GridHeight));
            }

            float sqrdist = bounds.extents.sqrMagnitude;
            int lindex = 0;
            int lenth = m_Grids.Length;
            Vector3 gridToCenter = Vector3.one;
            for (int Lcol = MinZ; Lcol <= MaxZ; ++Lcol)
            {
                for (int Lrow = MinX; Lrow <= MaxX; ++Lrow)
                {
                    lindex = XGridSize * Lcol + Lrow;
                    if (lindex >= 0 && lindex < lenth)
                    {
                        gridToCenter = m_Grids[lindex].Bound.center;
                        gridToCenter.y = center.y;
                        if ((gridToCenter - center).sqrMagnitude > sqrdist)
                        {
                            continue;
                        }
                        indexs.Add(lindex);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Keeps only open current-zone cells. The radius test is squared distance up to extents.x² +
    /// GridSize.x²; for example extents.x 5 with 1-unit cells allows sqrt(26), about 5.1.
    /// </summary>
    private void _GetCircleIncludeIndexs_InCurrentZone_NoGC(Bounds bounds, BetterList<int> indexs)
    {

        Vector3 Max = bounds.max;
        Vector3 Min = bounds.min;
        Vector3 center = bounds.center;

        if (_Contain(center, Max, Min))
        {
            int MinX = 0;
            if (Min.x > BoundaryMin.x)
            {
                MinX = (int)((Min.x - BoundaryMin.x) / GridWidth);
            }
            int MinZ = 0; // 0 is   m_Grids.Length - 1
            if (Min.z > BoundaryMin.z)
            {
                MinZ = (int)((Min.z - BoundaryMin.z) / GridHeight);
            }

            int MaxX = XGridSize - 1;
            if (Max.x > BoundaryMin.x && Max.x < BoundaryMax.x)
            {
                MaxX = (int)((Max.x - BoundaryMin.x) / (GridHeight));
            }
            int MaxZ = YGridSize - 1;
            if (Max.z > BoundaryMin.z && Max.z < BoundaryMax.z)
            {
                MaxZ = (int)((Max.z - BoundaryMin.z) / (GridHeight));
            }

            float sqrdist = bounds.extents.x * bounds.extents.x + GridSize.x * GridSize.x;
            Grid grid = null;
            Vector3 gridToCenter = Vector3.one;
            int lindex = 0;
            int lenth = m_Grids.Length;
            for (int Lcol = MinZ; Lcol <= MaxZ; ++Lcol)
            {
                for (int Lrow = MinX; Lrow <= MaxX; ++Lrow)
                {
                    lindex = XGridSize * Lcol + Lrow;
                    if (lindex >= 0 && lindex < lenth)
                    {
                        grid = m_Grids[lindex];
                        gridToCenter = grid.Bound.center;
                        gridToCenter.y = center.y;
                        if (grid == null || !grid.IsEmpty || !grid.IsCurrentZone || (gridToCenter - center).sqrMagnitude > sqrdist)
                        {
                            continue;
                        }
                        indexs.Add(lindex);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same as the overload without exits, but also drops cells near an exit. A box-shaped exit
    /// shape uses a point-in-rectangle test; otherwise the test is squared distance to the exit's
    /// transform below SqrExitRadus. A null exits array excludes nothing.
    /// </summary>
    private void _GetCircleIncludeIndexs_InCurrentZone_NoGC(Bounds bounds, BetterList<int> indexs, DungeonRoomExit[] exits)
    {

        Vector3 Max = bounds.max;
        Vector3 Min = bounds.min;
        Vector3 center = bounds.center;

        if (_Contain(center, Max, Min))
        {
            int MinX = 0;
            if (Min.x > BoundaryMin.x)
            {
                MinX = (int)((Min.x - BoundaryMin.x) / GridWidth);
            }
            int MinZ = 0; // 0 is   m_Grids.Length - 1
            if (Min.z > BoundaryMin.z)
            {
                MinZ = (int)((Min.z - BoundaryMin.z) / GridHeight);
            }

            int MaxX = XGridSize - 1;
            if (Max.x > BoundaryMin.x && Max.x < BoundaryMax.x)
            {
                MaxX = (int)((Max.x - BoundaryMin.x) / (GridHeight));
            }
            int MaxZ = YGridSize - 1;
            if (Max.z > BoundaryMin.z && Max.z < BoundaryMax.z)
            {
                MaxZ = (int)((Max.z - BoundaryMin.z) / (GridHeight));
            }

            float sqrdist = bounds.extents.x * bounds.extents.x + GridSize.x * GridSize.x;
            Grid grid = null;
            Vector3 gridToCenter = Vector3.one;
            int lindex = 0;
            int lenth = m_Grids.Length;
            int exitCount = 0;
            if (exits != null)
            {
                exitCount = exits.Length;
            }
            for (int Lcol = MinZ; Lcol <= MaxZ; ++Lcol)
            {
                for (int Lrow = MinX; Lrow <= MaxX; ++Lrow)
                {
                    lindex = XGridSize * Lcol + Lrow;
                    if (lindex >= 0 && lindex < lenth)
                    {
                        grid = m_Grids[lindex];
                        gridToCenter = grid.Bound.center;
                        gridToCenter.y = center.y;
                        if (grid == null || !grid.IsEmpty || !grid.IsCurrentZone || (gridToCenter - center).sqrMagnitude > sqrdist)
                        {
                            continue;
                        }
                        if (exits != null)
                        {
                            bool jump = false;
                            for (int i = 0; i < exitCount; i ++)
                            {
                                CollisionShape shape = exits[i].Shape;
                                if (shape != null)
                                {
                                    if (shape.shapeType == ShapeTypes.Box)
                                    {
                                        if (Rectangle.PointToRectangle(gridToCenter, exits[i].Shape.Rectangle))
                                        {
                                            jump = true;
                                            break;
                                        }
                                    }
                                    else if ((exits[i].transform.position - gridToCenter).sqrMagnitude < (exits[i].SqrExitRadus))
                                    {
                                        jump = true;
                                        break;
                                    }
                                }
                                else if ((exits[i].transform.position - gridToCenter).sqrMagnitude < (exits[i].SqrExitRadus))
                                {
                                    jump = true;
                                    break;
                                }
                            }
                            if (jump)
                            {
                                continue;
                            }
                        }
                        indexs.Add(lindex);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 得到矩形boounds内除去excludeBound2D矩形的格子。
    /// </summary>
    /// <param name="bounds"></param>
    /// <param name="excludeBound2D"></param>
    /// <param name="indexs"></param>
    private void _GetCubeIncludeIndexs_InCurrentZone_NoGC(Bounds bounds, Bounds excludeBound2D, BetterList<int> indexs)
    {

        // Keeps open current-zone cells that hold no treasure and whose centre lies outside
        // excludeBound2D in x and z.
        Vector3 Max = bounds.max;
        Vector3 Min = bounds.min;


        if (_Contain(bounds.center, Max, Min))
        {
            int MinX = 0;
            if (Min.x > BoundaryMin.x)
            {
                MinX = (int)((Min.x - BoundaryMin.x) / GridWidth);
            }
            int MinZ = 0; // 0 is   m_Grids.Length - 1
            if (Min.z > BoundaryMin.z)
            {
                MinZ = (int)((Min.z - BoundaryMin.z) / GridHeight);
            }

            int MaxX = XGridSize - 1;
            if (Max.x > BoundaryMin.x && Max.x < BoundaryMax.x)
            {
                MaxX = (int)((Max.x - BoundaryMin.x) / (GridHeight));
            }
            int MaxZ = YGridSize - 1;
            if (Max.z > BoundaryMin.z && Max.z < BoundaryMax.z)
            {
                MaxZ = (int)((Max.z - BoundaryMin.z) / (GridHeight));
            }
            Vector3 excludeMin = excludeBound2D.min;
            Vector3 excludeMax = excludeBound2D.max;
            Grid grid = null;
            Vector3 center = Vector3.one;
            int lindex = 0;
            int lenth = m_Grids.Length;
            for (int Lcol = MinZ; Lcol <= MaxZ; ++Lcol)
            {
                for (int Lrow = MinX; Lrow <= MaxX; ++Lrow)
                {
                    lindex = XGridSize * Lcol + Lrow;
                    if (lindex >= 0 && lindex < lenth)
                    {
                        grid = m_Grids[lindex];
                        center = grid.Bound.center;
                        if (grid == null || !grid.IsEmpty || !grid.IsCurrentZone || grid.m_TreasureObjects.Count > 0 || (center.x <= excludeMax.x && center.z <= excludeMax.z && center.x >= excludeMin.x && center.z >= excludeMin.z))
                        {
                            continue;
                        }
                        indexs.Add(lindex);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Keeps every open cell in the current zone within the index rectangle.
    /// </summary>
    private void _GetCubeIncludeIndexs_InCurrentZone_NoGC(Bounds bounds, BetterList<int> indexs)
    {

        Vector3 Max = bounds.max;
        Vector3 Min = bounds.min;

        if (_Contain(bounds.center, Max, Min))
        {
            int MinX = 0;
            if (Min.x > BoundaryMin.x)
            {
                MinX = (int)((Min.x - BoundaryMin.x) / GridWidth);
            }
            int MinZ = 0; // 0 is   m_Grids.Length - 1
            if (Min.z > BoundaryMin.z)
            {
                MinZ = (int)((Min.z - BoundaryMin.z) / GridHeight);
            }

            int MaxX = XGridSize - 1;
            if (Max.x > BoundaryMin.x && Max.x < BoundaryMax.x)
            {
                MaxX = (int)((Max.x - BoundaryMin.x) / (GridHeight));
            }
            int MaxZ = YGridSize - 1;
            if (Max.z > BoundaryMin.z && Max.z < BoundaryMax.z)
            {
                MaxZ = (int)((Max.z - BoundaryMin.z) / (GridHeight));
            }
            Grid grid = null;
            int lindex = 0;
            int lenth = m_Grids.Length;
            for (int Lcol = MinZ; Lcol <= MaxZ; ++Lcol)
            {
                for (int Lrow = MinX; Lrow <= MaxX; ++Lrow)
                {
                    lindex = XGridSize * Lcol + Lrow;

                    if (lindex >= 0 && lindex < lenth)
                    {
                        grid = m_Grids[lindex];
                        if (grid == null || !grid.IsEmpty || !grid.IsCurrentZone)
                        {
                            continue;
                        }
                        indexs.Add(lindex);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns false at the first cell in range that is blocked or outside the current zone.
    /// Returns true when all pass, and also when the gate rejects the bounds, since then nothing is
    /// checked.
    /// </summary>
    private bool _CheckCubeIncludeIndexs_InCurrentZone_NoGC(Bounds bounds)
    {
        Vector3 Max = bounds.max;
        Vector3 Min = bounds.min;

        if (_Contain(bounds.center, Max, Min))
        {
            int MinX = 0;
            if (Min.x > BoundaryMin.x)
            {
                MinX = (int)((Min.x - BoundaryMin.x) / GridWidth);
            }
            int MinZ = 0; // 0 is   m_Grids.Length - 1
            if (Min.z > BoundaryMin.z)
            {
                MinZ = (int)((Min.z - BoundaryMin.z) / GridHeight);
            }

            int MaxX = XGridSize - 1;
            if (Max.x > BoundaryMin.x && Max.x < BoundaryMax.x)
            {
                MaxX = (int)((Max.x - BoundaryMin.x) / (GridHeight));
            }
            int MaxZ = YGridSize - 1;
            if (Max.z > BoundaryMin.z && Max.z < BoundaryMax.z)
            {
                MaxZ = (int)((Max.z - BoundaryMin.z) / (GridHeight));
            }
            Grid grid = null;
            int lindex = 0;
            int lenth = m_Grids.Length;
            for (int Lcol = MinZ; Lcol <= MaxZ; ++Lcol)
            {
                for (int Lrow = MinX; Lrow <= MaxX; ++Lrow)
                {
                    lindex = XGridSize * Lcol + Lrow;

                    if (lindex >= 0 && lindex < lenth)
                    {
                        grid = m_Grids[lindex];
                        if (grid == null || !grid.IsEmpty || !grid.IsCurrentZone)
                        {
                            return false;
                        }
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// 得到碰撞器包括的格子
    /// </summary>
    /// <param name="col"></param>
    /// <returns></returns>
    private int[] _GetCubeIncludeIndexs(Collider col)
    {
        // Uses the collider's world-space axis-aligned bounds.
        return _GetCubeIncludeIndexs(col.bounds);
    }

    /// <summary>
    /// Shared result list for the position queries, allocated in Init. Callers must copy it before
    /// the next query, which clears it.
    /// </summary>
    private List<Vector3> IncludePositions;
    /// <summary>
    /// Returns the PathFindPos of each open current-zone cell in the circle, leaving out exit
    /// areas.
    /// </summary>
    public List<Vector3> GetCircleIncludePositionsInCurrentZone(Bounds bounds, DungeonRoomExit[] exits)
    {
        IncludePositions.Clear();
        getIncludeIndexs.Clear();
        _GetCircleIncludeIndexs_InCurrentZone_NoGC(bounds, getIncludeIndexs, exits);
        Grid grid = null;
        Vector3 temp;
        for (int i = 0, max = getIncludeIndexs.size; i < max; ++i)
        {
            grid = m_Grids[getIncludeIndexs[i]];
            temp = grid.PathFindPos;
            IncludePositions.Add(temp);
        }

        return IncludePositions;
    }

    /// <summary>
    /// 得到矩形中包括的格子的位置
    /// </summary>
    /// <param name="bounds"></param>
    /// <param name="zone"> 当-1时返回全部</param>
    /// <returns></returns>
    public List<Vector3> GetCubeIncludePositionsInCurrentZone(Bounds bounds, int zone)
    {

        // A zone of -1 accepts cells from any zone.
        IncludePositions.Clear();
        getIncludeIndexs.Clear();
        _GetCubeIncludeIndexs_InCurrentZone_NoGC(bounds, getIncludeIndexs);
        Grid grid = null;
        Vector3 temp;
        for (int i = 0, max = getIncludeIndexs.size; i < max; ++i)
        {
            grid = m_Grids[getIncludeIndexs[i]];
            if (zone != -1 && grid.zone != zone)
            {
                continue;
            }
            temp = grid.PathFindPos;
            IncludePositions.Add(temp);
        }

        return IncludePositions;
    }

    /// <summary>
    /// 得到圆形中包括的格子
    /// </summary>
    /// <param name="bounds"></param>
    /// <param name="list"></param>
    /// <param name="exits"></param>
    public void GetCircleIncludeGridsInCurrentZone(Bounds bounds, List<Grid> list, DungeonRoomExit[] exits)
    {
        // Appends to the caller's list without clearing it; InitGridAreaGrids clears each list
        // beforehand.
        getIncludeIndexs.Clear();
        _GetCircleIncludeIndexs_InCurrentZone_NoGC(bounds, getIncludeIndexs, exits);
        for (int i = 0, max = getIncludeIndexs.size; i < max; ++i)
        {
            list.Add(m_Grids[getIncludeIndexs.buffer[i]]);
        }

    }


    /// <summary>
    ///枚举Bounds包围的区域在excludeBound2D不包围的区域 内的安全格子
    /// </summary>
    /// <param name="bounds"></param>
    /// <param name="excludeBound2D"></param>
    /// <returns></returns>
    public List<Vector3> GetCubeIncludePositionsInCurrentSaveZone(Bounds bounds, Bounds excludeBound2D)
    {

        // Unlike the other position queries, this one returns cell centres (Bound.center) rather
        // than PathFindPos.
        IncludePositions.Clear();
        getIncludeIndexs.Clear();
        _GetCubeIncludeIndexs_InCurrentZone_NoGC(bounds, excludeBound2D, getIncludeIndexs);
        Grid grid = null;
        Vector3 temp;
        for (int i = 0, max = getIncludeIndexs.size; i < max; ++i)
        {
            grid = m_Grids[getIncludeIndexs.buffer[i]];
            temp = grid.Bound.center;
            IncludePositions.Add(temp);
        }
        return IncludePositions;
    }

    /// <summary>
    /// 得到矩形中包括的所有常规格子的位置
    /// </summary>
    /// <param name="bounds"></param>
    /// <param name="excludeBound2D"></param>
    /// <param name="zone"></param>
    /// <returns></returns>
    public List<Vector3> GetCubeIncludePositionsInCurrentZone(Bounds bounds, Bounds excludeBound2D, int zone)
    {
        // Zone 0 is the blocked bucket, so it returns an empty list at once. Otherwise cells must
        // also be in the current zone, match the zone, and have AllEdgeClear set.
        IncludePositions.Clear();
        if (zone == 0)
        {
            return IncludePositions;
        }
        getIncludeIndexs.Clear();
        _GetCubeIncludeIndexs_NoGC(bounds, excludeBound2D, getIncludeIndexs);
        Grid grid = null;
        Vector3 temp;
        for (int i = 0, max = getIncludeIndexs.size; i < max; ++i)
        {
            grid = m_Grids[getIncludeIndexs.buffer[i]];
            if (grid == null)
            {
                continue;
            }
            if (!grid.IsCurrentZone)
            {
                continue;
            }
            if (grid.zone != zone)
            {
                continue;
            }
            if (!grid.AllEdgeClear)
            {
                continue;
            }
            temp = grid.PathFindPos;
            IncludePositions.Add(temp);
        }

        return IncludePositions;
    }

    #endregion

    #region --私有算法--

    /// <summary>
    /// Truncated distance from the left edge in cell widths, clamped to a valid column. Example:
    /// LeftBottom.x -5, width 1 and x -2.3 give 2.7, so column 2. Through Abs, points left of the
    /// boundary also give a positive value before clamping.
    /// </summary>
    private int ConvertPosToRow(float x)
    {
        int num = (int)(Mathf.Abs(x - LeftBottom.x) / GridWidth);
        return Mathf.Clamp(num, 0, XGridSize - 1);
    }

    private int ConvertPosToCol(float z)
    {
        int num = (int)(Mathf.Abs(z - LeftBottom.z) / GridHeight);
        return Mathf.Clamp(num, 0, YGridSize - 1);
    }

    /// <summary>
    /// No range check: row and col must already be valid.
    /// </summary>
    private Grid ConvertRowColToGrid(int row, int col)
    {
        return m_Grids[row + col * (XGridSize)];
    }

    /// <summary>
    /// Builds a rectangle 1 unit wide along the flattened segment, then scans every cell in the
    /// inclusive row and column range, stopping at the first cell that reports an obstacle.
    /// Example: from (0, 0) to (3, 4) in XZ gives a 5-long rectangle centred at (1.5, 2), turned by
    /// GetAngle of the direction.
    /// </summary>
    private bool _HaveObstacle(int stRow, int stCol, int edRow, int edCol, Vector3 lineOrigin, Vector3 lineEndPnt, bool exculdingDObject = false)
    {
        // A new stamp for each query is passed on to every cell test.
        ++haveObstacleID;
        int startX = Mathf.Min(stRow, edRow);
        int endX = Mathf.Max(stRow, edRow);
        int startY = Mathf.Min(stCol, edCol);
        int endY = Mathf.Max(stCol, edCol);

        bool intersect = false;

        lineOrigin.y = 0;
        lineEndPnt.y = 0;

        Vector3 normal = lineEndPnt - lineOrigin;

        tmpRect.UpdateValue((lineOrigin + lineEndPnt) * 0.5f, 1f, normal.magnitude, FightingFomula.GetAngle(normal));

		Grid L_grid = null;
		
		for(int i=startY; i <= endY;i++)
		{
			for(int j=startX;j<=endX;j++)
			{
				L_grid = ConvertRowColToGrid(j,i);
				
				if(L_grid.HaveObstacle(tmpRect, exculdingDObject,haveObstacleID))
				{
					intersect = true;
					break;
				}
			}
			if(intersect)
			{
				break;
			}
		}

        return intersect;
    }
    #endregion

    #region --工具函数--

    /// <summary>
    /// 第一次写的代码。行列转换的不是很合理
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <param name="exculdingDObject"></param>
    /// <returns></returns>
    public bool HaveObstacle(Grid from, Grid to, bool exculdingDObject = false)
    {
        //确认这两个位置都包含
        if (from == null || to == null)
        {
            // A missing end counts as blocked.
            return true;
        }

        //转换为全局行号
        int xRowFrom = from.Index % XGridSize;
        // Flat index to column and row. Example: with XGridSize 10, index 37 gives column 7 and
        // row 3.
        int yColFrom = from.Index / XGridSize;

        int xRowTo = to.Index % XGridSize;
        int yColTo = to.Index / XGridSize;

        // Where the ends differ on an axis, the range grows by one cell on each side, within the
        // room. Example: columns 2 to 5 scan 1 to 6, while equal columns are not widened.
        if (xRowFrom > xRowTo)
        {
            xRowFrom = Mathf.Min(xRowFrom + 1, XGridSize - 1);
            xRowTo = Mathf.Max(xRowTo - 1, 0);
        }
        else if (xRowTo > xRowFrom)
        {
            xRowTo = Mathf.Min(xRowTo + 1, XGridSize - 1);
            xRowFrom = Mathf.Max(xRowFrom - 1, 0);
        }
        if (yColFrom > yColTo)
        {
            yColFrom = Mathf.Min(yColFrom + 1, YGridSize - 1);
            yColTo = Mathf.Max(yColTo - 1, 0);
        }
        else if (yColTo > yColFrom)
        {
            yColTo = Mathf.Min(yColTo + 1, YGridSize - 1);
            yColFrom = Mathf.Max(yColFrom - 1, 0);
        }



        // The segment runs between the two cell centres.
        return _HaveObstacle(xRowFrom, yColFrom, xRowTo, yColTo, from.Bound.center, to.Bound.center, exculdingDObject);
    }

    /// <summary>
    /// Unlike the Grid overload, an end outside the grid logs a warning and counts as not blocked.
    /// </summary>
    public bool HaveObstacle(Vector3 stPos, Vector3 edPos, bool exculdingDObject = false)
    {
        if (!_Contain(stPos) || !_Contain(edPos))
        {
            DebugFight.LogWarning("not Contain position.");
            return false;
        }

        // Each end is pushed 0.6 outward along the direction of travel on each axis before
        // conversion. Example: with 1-unit cells from 0, x 2.3 to 5.0 scans columns 1 (from 1.7)
        // to 5 (from 5.6).
        float posFix = 0.6f;
        float xFrom = -posFix;
        float yFrom = -posFix;
        float xEnd = posFix;
        float yEnd = posFix;
        if (stPos.x > edPos.x)
        {
            xFrom = posFix;
            xEnd = -posFix;
        }
        if (stPos.z > edPos.z)
        {
            yFrom = posFix;
            yEnd = -posFix;
        }


        int xRowFrom = ConvertPosToRow(stPos.x + xFrom);
        int yColFrom = ConvertPosToCol(stPos.z + yFrom);
        int xRowTo = ConvertPosToRow(edPos.x + xEnd);
        int yColTo = ConvertPosToCol(edPos.z + yEnd);

        return _HaveObstacle(xRowFrom, yColFrom, xRowTo, yColTo, stPos, edPos, exculdingDObject);
    }

    /// <summary>
    /// Points outside the grid count as obstacles.
    /// </summary>
    public bool IsObstacle(Vector3 pos)
    {
        if (!_Contain(pos))
        {
            return true;
        }
        int index = ConvertPosToIndex(pos);
        return !m_Grids[index].IsEmpty;
    }

    /// <summary>
    /// Example: LeftBottom (0, 0), 1-unit cells, XGridSize 10 and point (3.5, 2.2) give column 3
    /// and row 2, so index 23.
    /// </summary>
    public int ConvertPosToIndex(Vector3 vPos)
    {
        if (_Contain(vPos))
        {
            int row = this.ConvertPosToRow(vPos.x);
			int col = this.ConvertPosToCol(vPos.z);
            return (row + col * this.XGridSize);
        }

        return -1;
    }
    #endregion
    #endregion

    #region --Near Grids Algorithm--

    /// <summary>
    /// FindNearGrids returns findNearGirdsOutput itself, so each call overwrites the array returned
    /// by the one before.
    /// </summary>
    private Grid[] findNearGridsTemp = new Grid[4];
    private bool[] findNearGridsLegals = new bool[4];
    private Grid[] findNearGirdsOutput = new Grid[4];
    /// <summary>
    /// Visits neighbour slots 2, 3, 0, 1, which BindGrid fills as left, right, top, bottom. Keeps
    /// passable cells, or all cells when obstacle is true, and leaves out zone 0 when
    /// ignoreZeroZone is set. Results are packed to the front with nulls after: if only slots 3 and
    /// 0 qualify, the output is [slot 3, slot 0, null, null].
    /// </summary>
    public Grid[] FindNearGrids(Grid CurGrid, bool obstacle = false, bool ignoreZeroZone = false)
    {

        Grid up = CurGrid.Neighbours[2];
        Grid right = CurGrid.Neighbours[3];
        Grid down = CurGrid.Neighbours[0];
        Grid left = CurGrid.Neighbours[1];
        findNearGridsTemp[0] = up;
        findNearGridsTemp[1] = right;
        findNearGridsTemp[2] = down; 
        findNearGridsTemp[3] = left;
        for (int i = 0, max = findNearGridsLegals.Length; i < max; i ++)
        {
            findNearGridsLegals[i] = false;
        }
        for (int i = 0, max = findNearGridsTemp.Length; i < max; i ++)
        {
            Grid grid = findNearGridsTemp[i];
            findNearGridsLegals[i] = grid != null && (obstacle || CurGrid.CanPass(grid)) && (!ignoreZeroZone || grid.zone != 0);
        }
        int num = 0;
        for (int i = 0, max = findNearGridsTemp.Length; i < max; i ++)
        {
            if (!findNearGridsLegals[i])
            {
                continue;
            }
            findNearGirdsOutput[num] = findNearGridsTemp[i];
            ++num;
        }

        for (int i = num, max = findNearGirdsOutput.Length; i < max; i ++)
        {
            findNearGirdsOutput[i] = null;
        }
        return findNearGirdsOutput;
    }

    /// <summary>
    /// True when the centre is inside, or when any of four probe points is. Each probe sets the
    /// other axis to 0. Example: for a boundary of x -5 to 5 and z 10 to 20, every probe has an
    /// out-of-range coordinate, so only the centre decides.
    /// </summary>
    private bool _Contain(Vector3 center, Vector3 max, Vector3 min)
    {
        return _Contain(center) || _Contain(new Vector3(max.x, 0, 0)) || _Contain(new Vector3(min.x, 0, 0)) || _Contain(new Vector3(0, 0, max.z)) || _Contain(new Vector3(0, 0, min.z));

    }

    /// <summary>
    /// Half-open in x and z: a point exactly on the max edge is outside.
    /// </summary>
    private bool _Contain(Vector3 vPos)
    {
        if (vPos.x >= BoundaryMin.x && vPos.x < BoundaryMax.x &&
            vPos.z >= BoundaryMin.z && vPos.z < BoundaryMax.z)
        {
            return true;
        }
        return false;
    }

    #endregion

    /// <summary>
    /// Callers push the cells their pathfinding touched; ResetPathFindState sets each one back to
    /// Open and empties the list.
    /// </summary>
    public BetterList<Grid> resetPathfindState = new BetterList<Grid>(64);
    public void ResetPathFindState()
    {
        Grid[] resetList = resetPathfindState.buffer;
        for (int i = 0, max = resetPathfindState.size; i < max; i ++)
        {
            resetList[i].state = Pathfind.State.Open;
        }
        resetPathfindState.Clear();
    }

    #region Get Nearest Grid

    /// <summary>
    /// Linear scan of the zone's bucket by flattened XZ distance to center, which defaults to
    /// point. Ties go to the later cell. Cells closer than minDist are skipped, and -1 disables
    /// that. Returns null when the bucket is empty or every cell is too close. Example: minDist 2
    /// skips a cell 1.5 away, since 2.25 &lt; 4.
    /// </summary>
    public Grid _GetClosestGridInZone(Vector3 point, int zone, Vector3? center = null, float minDist = -1f)
    {
        center = center ?? point;

        List<Grid> grids = GetGrids(zone);
        float dist = Mathf.Infinity;
        Grid returnGrid = null;
        float minDistSqr = minDist * minDist;

        for (int i = 0, max = grids.Count; i < max; i ++)
        {
            var curVector = grids[i].Bound.center - center.Value;
            curVector.y = 0;
            float curDist = curVector.sqrMagnitude;
            if (curDist > dist)
            {
                continue;
            }
            if (minDist != -1f && curDist < minDistSqr)
            {
                continue;
            }
            dist = curDist;
            returnGrid = grids[i];
        }
        return returnGrid;
    }

    /// <summary>
    /// Scans the current zone, skipping cells that report ContainsAnyDobject; a non-positive
    /// minDist disables the minimum distance. Returns null before any current zone exists.
    /// </summary>
    public Grid _GetClosestGridInCurrentZone(Vector3 point, float minDist)
    { 
        List<Grid> grids = m_CurrentZone;
        if (grids == null)
        {
            return null;
        }
        float dist = Mathf.Infinity;
        Grid returnGrid = null;
        float minDistSqr = minDist * minDist;

        for (int i = 0, max = grids.Count; i < max; i ++)
        {
            if (grids[i].ContainsAnyDobject)
            {
                continue;
            }
            var curVector = grids[i].Bound.center - point;
            curVector.y = 0;
            float curDist = curVector.sqrMagnitude;
            if (curDist > dist)
            {
                continue;
            }
            if (minDist > 0 && curDist < minDistSqr)
            {
                continue;
            }
            dist = curDist;
            returnGrid = grids[i];
        }
        return returnGrid;
    }

    /// <summary>
    /// With a non-positive minDist, the cell under the point is returned when it lies in the zone;
    /// otherwise the full scan runs.
    /// </summary>
    public Grid GetClosestGridInZone(Vector3 point, int zone, Vector3? center = null, float minDist = -1f)
    {
        if (minDist <= 0)
        {
            var grid = GetGrid(point, zone);
            if (grid != null)
            {
                return grid;
            }
        }

        return _GetClosestGridInZone(point, zone, center, minDist);
    }

    #endregion

    #region Find near grids by zone

    /// <summary>
    /// Breadth-first search over all neighbours, passable or not, returning the first neighbour
    /// found in the zone. The start cell itself is never tested. queue and allreadyCheck are
    /// cleared on every exit.
    /// </summary>
    public Grid FindNearGrid(Grid grid, int zone)
    {
        allreadyCheck.Add(grid.Index);
        queue.Enqueue(grid);
        while (queue.Count != 0)
        {
            grid = queue.Dequeue();
            for (int i = 0, max = grid.NeighboursIndex.Length; i < max; i ++)
            {
                var index = grid.NeighboursIndex[i];
                if (index == -1)
                {
                    continue;
                }
                if (m_Grids[index].zone == zone)
                {
                    queue.Clear();
                    allreadyCheck.Clear();
                    return m_Grids[index];
                }
                if (!allreadyCheck.Contains(m_Grids[index].Index))
                {
                    allreadyCheck.Add(m_Grids[index].Index);
                    queue.Enqueue(m_Grids[index]);
                }
            }
        }
        queue.Clear();
        allreadyCheck.Clear();
        return null;
    }

    /// <summary>
    /// Same search, but the match must also be in the current zone.
    /// </summary>
    public Grid FindNearGridInCurrentZone(Grid grid, int zone)
    {
        allreadyCheck.Add(grid.Index);
        queue.Enqueue(grid);
        while (queue.Count != 0)
        {
            grid = queue.Dequeue();
            for (int i = 0, max = grid.NeighboursIndex.Length; i < max; i ++)
            {
                var index = grid.NeighboursIndex[i];
                if (index == -1)
                {
                    continue;
                }
                if (m_Grids[index].IsCurrentZone && m_Grids[index].zone == zone)
                {
                    queue.Clear();
                    allreadyCheck.Clear();
                    return m_Grids[index];
                }
                if (!allreadyCheck.Contains(m_Grids[index].Index))
                {
                    allreadyCheck.Add(m_Grids[index].Index);
                    queue.Enqueue(m_Grids[index]);
                }
            }
        }
        queue.Clear();
        allreadyCheck.Clear();
        return null;
    }

    /// <summary>
    /// Visited set for the two neighbour searches, emptied before each returns.
    /// </summary>
    private HashSet<int> allreadyCheck = new HashSet<int>();
    #endregion

    #region Get Grids

    /// <summary>
    /// Clears list, then floods through passable neighbours whose centre is strictly within
    /// distance of the start centre, collecting cells in the current zone that share the start's
    /// zone. An open start is required, or the list stays empty. All m_check flags are reset first,
    /// overwriting what UpdateZone left.
    /// </summary>
    public void GetGrids(Grid _grid, float distance, List<Grid> list)
    {
        list.Clear();
        if (_grid == null)
        {
            return;
        }
        if (!_grid.IsEmpty)
        {
            return;
        }
        for (int i = 0; i < m_Grids.Length; i ++)
        {
            m_Grids[i].m_check = false;
        }
        Grid currentGrid = _grid;
        currentGrid.m_check = true;
        queue.Enqueue(currentGrid);
        Grid[] grids = null;
        Vector3 temp;
        while (queue.Count != 0)
        {
            currentGrid = queue.Dequeue();
            if (currentGrid.IsCurrentZone && currentGrid.zone == _grid.zone)
            {
                list.Add(currentGrid);
            }
            grids = FindNearGrids(currentGrid);
            float distSqr = distance * distance;
            for (int i = 0, max = grids.Length; i < max; i ++)
            {
                if (grids[i] == null)
                {
                    continue;
                }
                if (!grids[i].m_check)
                {
                    grids[i].m_check = true;
                    temp = grids[i].Bound.center - _grid.Bound.center;
                    if (temp.sqrMagnitude < distSqr)
                        queue.Enqueue(grids[i]);
                }
            }
        }
    }

    /// <summary>
    /// Returns the live zone bucket, not a copy, so later CombineZone calls change it. A null or
    /// blocked cell gives a new empty list.
    /// </summary>
    public List<Grid> GetGrids(Grid _grid)
    {
        if (_grid == null)
        {
            return new List<Grid>();
            
        }
        if (!_grid.IsEmpty)
        {
            return new List<Grid>();
        }
        return m_ZoneGrids[_grid.zone];
    }

    /// <summary>
    /// zone must be a valid bucket index from 0 up to m_ZoneGrids.Count - 1.
    /// </summary>
    public List<Grid> GetGrids(int zone)
    {
        return m_ZoneGrids[zone];
    }

    /// <summary>
    /// Returns a new list of cells whose centres lie within radius * sqrt(2) of the point, the
    /// length of the extents of a square of side 2 * radius.
    /// </summary>
    public List<Grid> GetGrids(Vector3 circlePos, float radius)
    {
        List<Grid> outList = new List<Grid>();

        Bounds bounds = new Bounds(circlePos, new Vector3(radius * 2.0f,0.0f, radius * 2.0f));
        int[] indexs =  _GetCircleIncludeIndexs(bounds);

        for (int i = 0, iMax = indexs.Length; i < iMax; ++i)
        {
            outList.Add(m_Grids[indexs[i]]);
        }
        
        return outList;
    }

    /// <summary>
    /// Appends to output without clearing it. A box shape scans a square of side max(width, height)
    /// and keeps cells that overlap the rectangle. A circle scans a square of side 1.5 times the
    /// collider radius (half-width 1.5 for radius 2) and keeps cells the circle touches.
    /// </summary>
    public void GetGrids(IController ic, List<Grid> output)
    {
        if (ic.ShapeType == ShapeTypes.Box)
        {
			Rectangle L_rect = ic.Shape.Rectangle;
			
			float maxLen = L_rect.Width;
			
			if(L_rect.Height>maxLen)
			{
				maxLen = L_rect.Height;
			}

            Bounds bounds = new Bounds(L_rect.Position, new Vector3(maxLen, 0.0f, maxLen));

            getIncludeIndexs.Clear();
            _GetCubeIncludeIndexs_NoGC(bounds, getIncludeIndexs);

            if (getIncludeIndexs.size > 0)
            {
                for (int i = 0, iMax = getIncludeIndexs.size; i < iMax; ++i)
                {
                    if (Rectangle.RectangleToRectangle(m_Grids[getIncludeIndexs.buffer[i]], L_rect))
                    {
                        output.Add(m_Grids[getIncludeIndexs.buffer[i]]);
                    }
                }
            }

        }
        else
        {
			Vector3 L_pos = ic.UnityTransform.position;
			L_pos.y = 0.0f;
			float L_radius = ic.ColliderRadius;
			
			Bounds L_bounds = new Bounds(L_pos, new Vector3(L_radius * 1.5f, 0.0f, L_radius * 1.5f));

			getIncludeIndexs.Clear();
			_GetCubeIncludeIndexs_NoGC(L_bounds,getIncludeIndexs);

            if (getIncludeIndexs.size > 0)
            {
			    

                for (int i = 0, iMax = getIncludeIndexs.size; i < iMax; ++i)
                {
				    if (Rectangle.CircleToRectangle(L_pos, L_radius, m_Grids[getIncludeIndexs.buffer[i]]))
				    {
                        output.Add(m_Grids[getIncludeIndexs.buffer[i]]);
				    }
			    }
            }
        }

    }
    
    /// <summary>
    /// As the controller overload, but a box scans a square of 1.5 times the longer edge and a
    /// circle a square of side 2 * Radius around the owner.
    /// </summary>
    public void GetGrids(CollisionShape shape , List<Grid> output)
    {
        if (shape.shapeType == ShapeTypes.Box)
        {
			Rectangle L_rect = shape.Rectangle;
			
			float maxLen = L_rect.Width;
			
			if(L_rect.Height>maxLen)
			{
				maxLen = L_rect.Height;
			}

			Bounds L_bounds = new Bounds(L_rect.Position, new Vector3(maxLen * 1.5f, 0.0f, maxLen * 1.5f));

			getIncludeIndexs.Clear();
			_GetCubeIncludeIndexs_NoGC(L_bounds,getIncludeIndexs);
		
            if (getIncludeIndexs.size > 0)
			for( int i = 0 , iMax = getIncludeIndexs.size; i < iMax; ++i )
			{
				if(Rectangle.RectangleToRectangle(m_Grids[getIncludeIndexs.buffer[i]],L_rect))
				{
                    output.Add(m_Grids[getIncludeIndexs.buffer[i]]);
				}
			}

        }
        else
        {
			Vector3 L_pos = shape.Owner.position;
			L_pos.y = 0;
			float L_radius = shape.Radius;

			Bounds L_bounds = new Bounds(L_pos, new Vector3(L_radius * 2f, 0.0f, L_radius * 2f));

			getIncludeIndexs.Clear();
			_GetCubeIncludeIndexs_NoGC(L_bounds, getIncludeIndexs);

            if (getIncludeIndexs.size > 0)
			for( int i = 0 , iMax = getIncludeIndexs.size; i < iMax; ++i)
			{
				if(Rectangle.CircleToRectangle(L_pos,L_radius,m_Grids[getIncludeIndexs.buffer[i]]))
				{
                    output.Add(m_Grids[getIncludeIndexs.buffer[i]]);
				}
			}

        }
    }

    /// <summary>
    /// Writes the box into the shared static tmpRect, then keeps cells overlapping it within a
    /// square of side max(width, height).
    /// </summary>
    public void GetGrids(BoxCollider box , List<Grid> output)
    {
        tmpRect.UpdateValue(box);

        float maxLen = tmpRect.Width;

        if (tmpRect.Height > maxLen)
        {
            maxLen = tmpRect.Height;
        }

        Bounds L_bounds = new Bounds(tmpRect.Position, new Vector3(maxLen, 0.0f, maxLen));

        getIncludeIndexs.Clear();
        _GetCubeIncludeIndexs_NoGC(L_bounds, getIncludeIndexs);
        if (getIncludeIndexs.size > 0)
        {
            for (int i = 0, iMax = getIncludeIndexs.size; i < iMax; ++i)
            {
                if (Rectangle.RectangleToRectangle(m_Grids[getIncludeIndexs.buffer[i]], tmpRect))
                {
                    output.Add(m_Grids[getIncludeIndexs.buffer[i]]);
                }
            }
        }
    }

    /// <summary>
    /// Returns a new list of the cells under the collider's world AABB; any zone other than -1
    /// keeps only that zone.
    /// </summary>
    public List<Grid> GetGrids(Collider collider, int zone = -1)
    {

        List<Grid> grids = new List<Grid>();

        int[] intArray = _GetCubeIncludeIndexs(collider.bounds);
        if (zone != -1)
        {
            for (int i = 0, iMax = intArray.Length; i < iMax; ++i)
            {
                if (m_Grids[intArray[i]].zone == zone)
                {
                    grids.Add(m_Grids[intArray[i]]);
                }
            }
        }
        else
        {
            for (int i = 0, iMax = intArray.Length; i < iMax; ++i)
            {
                grids.Add(m_Grids[intArray[i]]);
            }
        }

        return grids;
    }

    /// <summary>
    /// Maps each point to its cell, skipping points outside the grid and repeated cells, in order
    /// of first appearance.
    /// </summary>
    public List<Grid> GetGrids(List<Vector3> PointList)
    {
        List<Grid> outList = new List<Grid>();

        for (int i = 0, iMax = PointList.Count; i < iMax; ++i)
        {
            Grid temp_L = GetGrid(PointList[i]);
            if (temp_L == null)
            {
                continue;
            }
            if (!outList.Contains(temp_L))
            {
                outList.Add(temp_L);
            }
        }

        return outList;
    }

    /// <summary>
    /// BetterList form of the same mapping.
    /// </summary>
    public BetterList<Grid> GetGrids(BetterList<Vector3> PointList)
    {
        BetterList<Grid> outList = new BetterList<Grid>(0);

        for (int i = 0, iMax = PointList.size; i < iMax; ++i)
        {
            Grid temp_L = GetGrid(PointList.buffer[i]);
            if (temp_L == null)
            {
                continue;
            }
            if (!outList.Contains(temp_L))
            {
                outList.Add(temp_L);
            }
        }

        return outList;
    }

    /// <summary>
    /// Appends open current-zone cells in the bounds whose XZ centre is not within any exit's
    /// radius (squared distance to Position2D below SqrExitRadus).
    /// </summary>
    public void GetGrids_NoGC(Bounds bounds, DungeonRoomExit[] Exits, List<Grid> positions)
    {
        getIncludeIndexs.Clear();
        _GetCubeIncludeIndexs_InCurrentZone_NoGC(bounds, getIncludeIndexs);
        Grid grid = null;
        for (int i = 0, max = getIncludeIndexs.size; i < max; ++i)
        {
            grid = m_Grids[getIncludeIndexs.buffer[i]];

            bool jump = false;

            Vector2 pos = new Vector2(grid.Bound.center.x, grid.Bound.center.z);
            if (Exits != null)
            {
                for (int j = 0, jmax = Exits.Length; j < jmax; ++j)
                {
                    if ((Exits[j].Position2D - pos).sqrMagnitude < Exits[j].SqrExitRadus)
                    {
                        jump = true;
                        break;
                    }
                }
                if (jump)
                {
                    continue;
                }
            }

            positions.Add(grid);
        }
    }

    /// <summary>
    /// Returns the live current-zone list, or null before any UpdateCurrentZone has succeeded.
    /// </summary>
    public List<Grid> GetGrids_CurrentZone()
    {
        return m_CurrentZone;
    }

    /// <summary>
    /// True when every cell under the bounds is open and in the current zone.
    /// </summary>
    public bool BoundCheck(Bounds bounds)
    {
        return _CheckCubeIncludeIndexs_InCurrentZone_NoGC(bounds);
    }

    #endregion

    #region Drawer
    /// <summary>
    /// Adds each neighbour of the set that is not itself in grids and not already in output.
    /// conNeighbour is set when the neighbour touches some cell of grids, and neighbour links are
    /// symmetric, so the result is the one-cell ring around the set. The nested scans make this
    /// quadratic in the set size.
    /// </summary>
    public void GetOutsideOf(List<Grid> grids, List<Grid> output)
    {
        for (int i = 0, max = grids.Count; i < max; i ++)
        {
            for (int j = 0, max2 = grids[i].NeighboursIndex.Length; j < max2; j ++)
            {
                int index = grids[i].NeighboursIndex[j];
                if (index == -1)
                {
                    continue;
                }
                Grid neighbour = grids[i].Neighbours[j];
                bool flag = false;
                for (int k = 0, max3 = output.Count; k < max3; k ++)
                {
                    if (output[k].Index == index)
                    {
                        flag = true;
                        break;
                    }
                }
                if (flag)
                {
                    continue;
                }
                bool conNeighbour = false;
                for (int k = 0, max3 = grids.Count; k < max3; k ++)
                {
                    int tindex = grids[k].Index;
                    if (tindex == index)
                    {
                        flag = true;
                        break;
                    }
                    else if (!conNeighbour)
                    {
                        for (int l = 0, max4 = neighbour.NeighboursIndex.Length; l < max4; l ++)
                        {
                            if (neighbour.NeighboursIndex[l] != -1 && neighbour.NeighboursIndex[l] == tindex)
                            {
                                conNeighbour = true;
                                break;
                            }
                        }
                    }
                }
                if (flag || !conNeighbour)
                {
                    continue;
                }
                output.Add(neighbour);
            }
        }
    }

    /// <summary>
    /// For each controller that CanInterAct, removes its cell and that cell's passable neighbours
    /// from list.
    /// </summary>
    public void RemoveIControllerNearestGrid(List<Grid> list, List<IController> ls)
    {
        for (int i = 0, max3 = ls.Count; i < max3; i++)
        {
            if (!ls[i].CanInterAct)
            {
                continue;
            }
            Grid grid = (ls[i] as CharController).grid;
            if (grid == null)
            {
                continue;
            }
            list.Remove(grid);
            Grid[] gridL = FindNearGrids(grid);
            for (int j = 0, max = gridL.Length; j < max; j++)
            {
                if (gridL[j] == null)
                {
                    continue;
                }
                list.Remove(gridL[j]);
            }
        }
    }
 
    /// <summary>
    /// Returns null on the last column instead of wrapping to the next row.
    /// </summary>
    private Grid GetRightGrid(int index)
    {
        if (index % XGridSize == XGridSize - 1)
        {
            return null;
        }
        int right = index + 1;
        return m_Grids[right];
    }
    private Grid GetLeftGrid(int index)
    {
        if (index % XGridSize == 0)
        {
            return null;
        }
        int left = index - 1;
        return m_Grids[left];
    }
    /// <summary>
    /// Down is index + XGridSize, the next row in z, the same cell BindGrid stores as top.
    /// GetTopGrid goes the other way.
    /// </summary>
    private Grid GetDownGrid(int index)
    {
        int down = index + XGridSize;
        if (down >= m_Grids.Length)
        {
            return null;
        }
        return m_Grids[down];
    }
    private Grid GetTopGrid(int index)
    {
        int top = index - XGridSize;
        if (top < 0)
        {
            return null;
        }
        return m_Grids[top];
    }
    #endregion

    /// <summary>
    /// Sets CanCaculateHeight on cells under every "LerpHeight" box collider found below the
    /// ScanPlane objects. Flags are only set here, never cleared.
    /// </summary>
    public void CaculateNeedCaculateHeight()
    {
        for (int i = 0, max = ScanPlane.Count; i < max; i++)
        {
            GameObject temp = ScanPlane[i];
            Collider[] scanedCollider = temp.GetComponentsInChildren<Collider>();
            for (int j = 0, jMax = scanedCollider.Length; j < jMax; j++)
            {
                Collider curCollider_low = scanedCollider[j];
                if (curCollider_low == null || !curCollider_low.CompareTag("LerpHeight"))
                {
                    continue;
                }
                else
                {
                    IntersectGridDosomething(curCollider_low, (result) =>
                    {
                        result.CanCaculateHeight = true;
                    });
                }
            }
        }
    }

    /// <summary>
    /// Outside the grid returns vPos.y unchanged; an unflagged cell returns its own height.
    /// Otherwise it blends the cell with its x neighbour, its z neighbour and the diagonal, using
    /// flagged cells only and falling back to nearer heights.
    /// </summary>
    public float CaculateHeight(Vector3 vPos)
    {
        Grid grid = GetGrid(vPos);
        if (grid == null)
        {
            return vPos.y;
        }
        if (!grid.CanCaculateHeight)
        {
            return grid.GridHeight;
        }
        bool right = vPos.x > grid.Bound.center.x;
        // top is true below the centre in z, where GetTopGrid gives the lower row, so both picks
        // take the neighbour on the point's side.
        bool top = vPos.z < grid.Bound.center.z;

        Grid nextGrid = right ? GetRightGrid(grid.Index) : GetLeftGrid(grid.Index);

        Grid bottomNext = top ? GetTopGrid(grid.Index) : GetDownGrid(grid.Index);
        if (nextGrid != null && !nextGrid.CanCaculateHeight)
        {
            nextGrid = null;
        }
        if (bottomNext != null && !bottomNext.CanCaculateHeight)
        {
            bottomNext = null;
        }
        Grid nextInterGrid = null;
        if (nextGrid != null)
        {
            nextInterGrid = top ? GetTopGrid(nextGrid.Index) : GetDownGrid(nextGrid.Index);
        }
        else if (bottomNext != null)
        {
            nextInterGrid = right ? GetRightGrid(bottomNext.Index) : GetLeftGrid(bottomNext.Index);
        }
        if (nextInterGrid != null && !nextInterGrid.CanCaculateHeight)
        {
            nextInterGrid = null;
        }
        float curr = grid.GridHeight;
        float next = nextGrid != null ? nextGrid.GridHeight : curr;
        float bottom = bottomNext != null ? bottomNext.GridHeight : curr;
        // With no diagonal, the x neighbour's height is used if present, else the z neighbour's.
        float inter = nextInterGrid != null ? nextInterGrid.GridHeight : (nextGrid != null ? next : bottom);
        float dif_x = Mathf.Abs(vPos.x - grid.Bound.center.x);
        float dif_y = Mathf.Abs(vPos.z - grid.Bound.center.z);
        // dif_x and dif_y are distances in world units used directly as weights. Example: curr 1,
        // next 3 and dif_x 0.25 give a topResult of 1.5.
        float topResult = curr + dif_x * (next - curr);
        float buttonResult = bottom + dif_x * (inter - bottom);
        float result = topResult + dif_y * (buttonResult - topResult);
        return result;
    }

    #region Private Dungeon Content

    #region Private Dungeon Content Use

    // static gameObject list
    public enum EObjectType
    {
        /// <summary>
        /// Indexes into scanList, which Init sizes to 2; Count marks the number of real entries.
        /// </summary>
        Static = 0,
        Dynamic,
        Count,
    }
    public enum EScanType
    {
        One = 0,
        All
    }

    /// <summary>
    /// One returns the object's own colliders, All includes its children, and any other value gives
    /// an empty array.
    /// </summary>
    private Collider[] GetScanCollider(GameObject gameObject, EScanType eScanType)
    {
        switch (eScanType)
        {
            case EScanType.One:
                return gameObject.GetComponents<Collider>();
            case EScanType.All:
                return gameObject.GetComponentsInChildren<Collider>();
            default:
                return new Collider[0];
        }
    }

    /// <summary>
    /// Records the shape's object in the static scan list.
    /// </summary>
    public void StaticScanListAdd(CollisionShape shape)
    {
        scanList[(int)EObjectType.Static].Add(shape.gameObject);
    }

    public void DynamicScanListAdd(CollisionShape shape)
    {
        scanList[(int)EObjectType.Dynamic].Add(shape.gameObject);
    }

    public void DynamicScanListUpdate(CollisionShape shape)
    {
        UpdateGrid(shape);
    }

    /// <summary>
    /// Cells are released only when the object was in the dynamic list, so a shape never added, or
    /// removed twice, leaves the grid as it was.
    /// </summary>
    public void DynamicScanListRemove(CollisionShape shape)
    {
        if (scanList[(int)EObjectType.Dynamic].Remove(shape.gameObject))
        {
            ReleaseGrid(shape);
        }
    }

    /// <summary>
    /// Cells whose m_check2 was set during GetGrids(Grid, int, List, int), cleared at the end so
    /// the next call starts clean.
    /// </summary>
    private List<Grid> resetGridList = new List<Grid>();
    public List<Grid> tmpGridList = new List<Grid>();

    /// <summary>
    /// Breadth-first flood through every neighbour, whatever its zone or passability, collecting up
    /// to count cells of the zone. The start cell is always first, even from another zone, and
    /// neighbours are visited from slot 3 down to 0. Example: count 1 returns just the start cell.
    /// </summary>
    public void GetGrids(Grid grid, int zone, List<Grid> sol, int count)
    {
        resetGridList.Clear();
        queue.Clear();
        sol.Clear();
        grid.m_check2 = true;
        resetGridList.Add(grid);
        queue.Enqueue(grid);
        sol.Add(grid);
        while (queue.Count > 0 && sol.Count < count)
        {
            Grid cur = queue.Dequeue();
            for (int i = cur.Neighbours.Length - 1; i >= 0; i--)
            {
                if (cur.NeighboursIndex[i] == -1)
                {
                    continue;
                }
                if (cur.Neighbours[i].m_check2)
                {
                    continue;
                }
                cur.Neighbours[i].m_check2 = true;
                resetGridList.Add(cur.Neighbours[i]);
                if (cur.Neighbours[i].zone == zone)
                {
                    sol.Add(cur.Neighbours[i]);
                    if (sol.Count == count)
                    {
                        break;
                    }
                }
                queue.Enqueue(cur.Neighbours[i]);
            }
        }
        for (int i = resetGridList.Count - 1; i >= 0; i --)
        {
            resetGridList[i].m_check2 = false;
        }
    }

    /// <summary>
    /// Walks the points from the end, so b receives cells in reverse order. Repeated cells are
    /// kept, points outside the grid are skipped, and b is appended to without clearing.
    /// </summary>
    public void Vector32Grid(List<Vector3> a, List<Grid> b) {
        for (int i = a.Count - 1; i >= 0; i --) {
            Grid grid = GetGrid(a[i]);
            if (grid == null) {
                continue;
            }
            b.Add(grid);
        }
    }

    #endregion
    #endregion
}
