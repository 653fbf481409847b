using System.Collections.Generic;

/// <summary>
/// Table keyed by its first three columns, one row per set of keys; a set met again in a later
/// row keeps its first row.
/// </summary>
public class GUtTableKey3<T, T2, T3> : GUtTable
{
    private Dictionary<(T, T2, T3), string[]> m_mapRow = new Dictionary<(T, T2, T3), string[]>();

    public GUtTableKey3(string sPath)
        : base(sPath)
    {
        m_iKeyColumns = 3;
    }

    public override void Clear()
    {
        m_mapRow = new Dictionary<(T, T2, T3), string[]>();
    }

    protected override void AddRow(string[] cells)
    {
        var key = (ConvertText<T>(cells[0]), ConvertText<T2>(cells[1]), ConvertText<T3>(cells[2]));
        if (!m_mapRow.ContainsKey(key))
        {
            m_mapRow.Add(key, cells);
        }
    }

    public T4 GetValue<T4>(T id, T2 id2, T3 id3, string sLabel, T4 df = default(T4))
    {
        string[] row;
        m_mapRow.TryGetValue((id, id2, id3), out row);
        return GetCell(row, sLabel, df);
    }
}
