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
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Copies the saved state of cell id onto grid.
    /// </summary>
    public void RestoreDataToGrid(int id, Grid grid)
    {
        throw new System.NotImplementedException();
    }
}
