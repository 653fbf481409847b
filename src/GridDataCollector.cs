using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps a room's grid, vertices and edges between visits, so the grid is built once per room.
/// </summary>
public class GridDataCollector
{
    public bool DataSaved;
    public List<GridEdge> edges = new List<GridEdge>();
    public bool gridNonSerialized;

    public void Add(GridVertex vertex)
    {
        throw new System.NotImplementedException();
    }

    public void Add(GridEdge edge)
    {
        edges.Add(edge);
    }

    public void GetDatas(GridSystem gridSystem)
    {
        throw new System.NotImplementedException();
    }

    public void saveGridData(GridSystem gridSystem)
    {
        throw new System.NotImplementedException();
    }

    public void RestoreDataToGrid(GridSystem gridSystem)
    {
        throw new System.NotImplementedException();
    }
}
