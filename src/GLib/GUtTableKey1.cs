using System.Collections.Generic;

/// <summary>
/// Table of one row per key. A small table (the default) reads a row's cells on first access.
/// A key met again in a later row keeps its first row.
/// </summary>
public class GUtTableKey1<T> : GUtTable
{
    private Dictionary<T, string[]> m_mapRow = new Dictionary<T, string[]>();
    private Dictionary<T, int[]> m_mapLine = new Dictionary<T, int[]>();
    private List<T> m_listID = new List<T>();

    public GUtTableKey1(string sPath, bool bSmallTable = true)
        : base(sPath)
    {
        smallTable = bSmallTable;
    }

    public override void Clear()
    {
        m_mapRow = new Dictionary<T, string[]>();
        m_mapLine = new Dictionary<T, int[]>();
        m_listID = new List<T>();
    }

    public override void RegLine(string sKey, int lineno, int linestart, int lineend)
    {
        T key = ConvertText<T>(sKey);
        if (m_mapLine.ContainsKey(key))
        {
            return;
        }
        m_mapLine.Add(key, new[] { lineno, linestart, lineend });
        m_listID.Add(key);
    }

    protected override void AddRow(string[] cells)
    {
        T key = ConvertText<T>(cells[0]);
        if (m_mapRow.ContainsKey(key))
        {
            return;
        }
        m_mapRow.Add(key, cells);
        m_listID.Add(key);
    }

    private string[] GetRow(T id)
    {
        Reload(m_listID.Count);
        string[] row;
        if (m_mapRow.TryGetValue(id, out row))
        {
            return row;
        }
        int[] line;
        if (m_mapLine.TryGetValue(id, out line))
        {
            row = ReadLine(m_sText, line[1], line[2]);
            m_mapRow.Add(id, row);
        }
        return row;
    }

    public int Count()
    {
        Reload(m_listID.Count);
        return m_listID.Count;
    }

    public bool HasKey(T id)
    {
        Reload(m_listID.Count);
        return m_mapRow.ContainsKey(id) || m_mapLine.ContainsKey(id);
    }

    public List<T> GetIDList()
    {
        Reload(m_listID.Count);
        return m_listID;
    }

    public T2 GetValue<T2>(T id, string sLabel, T2 df = default(T2))
    {
        return GetCell(GetRow(id), sLabel, df);
    }

    /// <summary>
    /// The cells of a row after its key, or null for an unknown key.
    /// </summary>
    public List<object> GetDataList(T id)
    {
        return GetData(GetRow(id));
    }
}
