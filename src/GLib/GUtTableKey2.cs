using System.Collections.Generic;

/// <summary>
/// Table keyed by its first two columns, one row per pair of keys; a pair met again in a later
/// row keeps its first row.
/// </summary>
public class GUtTableKey2<T, T2> : GUtTable
{
    private Dictionary<T, Dictionary<T2, string[]>> m_mapRows = new Dictionary<T, Dictionary<T2, string[]>>();
    private Dictionary<T, List<T2>> m_mapID2 = new Dictionary<T, List<T2>>();
    private List<T> m_listID = new List<T>();

    public GUtTableKey2(string sPath)
        : base(sPath)
    {
        m_iKeyColumns = 2;
    }

    public override void Clear()
    {
        m_mapRows = new Dictionary<T, Dictionary<T2, string[]>>();
        m_mapID2 = new Dictionary<T, List<T2>>();
        m_listID = new List<T>();
    }

    protected override void AddRow(string[] cells)
    {
        T key = ConvertText<T>(cells[0]);
        T2 key2 = ConvertText<T2>(cells[1]);
        Dictionary<T2, string[]> rows;
        if (!m_mapRows.TryGetValue(key, out rows))
        {
            rows = new Dictionary<T2, string[]>();
            m_mapRows.Add(key, rows);
            m_mapID2.Add(key, new List<T2>());
            m_listID.Add(key);
        }
        if (!rows.ContainsKey(key2))
        {
            rows.Add(key2, cells);
            m_mapID2[key].Add(key2);
        }
    }

    public bool HasKey(T id)
    {
        return m_mapRows.ContainsKey(id);
    }

    public bool HasKey(T id, T2 id2)
    {
        Dictionary<T2, string[]> rows;
        return m_mapRows.TryGetValue(id, out rows) && rows.ContainsKey(id2);
    }

    public List<T> GetIDList()
    {
        return m_listID;
    }

    /// <summary>
    /// The second keys of a first key, in file order; empty for an unknown key.
    /// </summary>
    public List<T2> GetID2List(T id)
    {
        List<T2> list;
        return m_mapID2.TryGetValue(id, out list) ? list : new List<T2>();
    }

    public T3 GetValue<T3>(T id, T2 id2, string sLabel, T3 df = default(T3))
    {
        Dictionary<T2, string[]> rows;
        string[] row = null;
        if (m_mapRows.TryGetValue(id, out rows))
        {
            rows.TryGetValue(id2, out row);
        }
        return GetCell(row, sLabel, df);
    }
}
