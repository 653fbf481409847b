using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps a room's grid, vertices and edges between visits, so the grid is built once per room.
/// </summary>
public class GridDataCollector : MonoBehaviour
{
    public bool DataSaved;
    public List<GridVertex> vertices = new List<GridVertex>();
    public List<GridEdge> edges = new List<GridEdge>();

    /// <summary>
    /// The cells as they were saved, one per cell of the grid.
    /// </summary>
    public Grid[] gridNonSerialized;

    public void Add(GridVertex vertex)
    {
        vertices.Add(vertex);
    }

    public void Add(GridEdge edge)
    {
        edges.Add(edge);
    }

    public void saveGridData(Grid[] grids)
    {
        gridNonSerialized = grids;
        DataSaved = true;
    }

    /// <summary>
    /// Puts the saved vertices and edges back on the grid system's cells.
    /// </summary>
    public void GetDatas(GridSystem gridSystem)
    {
        // Each vertex and edge keeps the indices of its cells (and a vertex those of its edges);
        // they are joined to the grid system's cells of those indices.
        for (int i = 0; i < vertices.Count; i++)
        {
            int[] grids;
            int[] edgeIndexes;
            vertices[i].GetNonSerialized(out grids, out edgeIndexes);
            gridSystem.RestoreNonSerializedGridVertex(vertices[i], grids, edgeIndexes);
        }
        for (int i = 0; i < edges.Count; i++)
        {
            int[] grids = edges[i].GetNonSerialized();
            edges[i].m_grids.Clear();
            gridSystem.RestoreNonSerializedGridEdge(edges[i], grids);
        }
    }

    /// <summary>
    /// Copies the saved state of cell id onto grid.
    /// </summary>
    public void RestoreDataToGrid(int id, Grid grid)
    {
        Grid saved = gridNonSerialized[id];
        if (saved == null || saved == grid)
            return;
        grid.zone = saved.zone;
        grid.zoneBaseOnDoor = saved.zoneBaseOnDoor;
        grid.GridHeight = saved.GridHeight;
        grid.CanCaculateHeight = saved.CanCaculateHeight;
        grid.anyEdgeBlocked = saved.anyEdgeBlocked;
    }
}
