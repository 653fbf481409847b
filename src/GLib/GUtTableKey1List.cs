using System.Collections.Generic;

/// <summary>
/// Table of any number of rows per key, in file order; a row is reached by its key and its
/// index among the rows of that key.
/// </summary>
public class GUtTableKey1List<T> : GUtTable
{
    private Dictionary<T, List<string[]>> m_mapRows = new Dictionary<T, List<string[]>>();
    private List<T> m_listID = new List<T>();

    public GUtTableKey1List(string sPath)
        : base(sPath)
    {
    }

    public override void Clear()
    {
        m_mapRows = new Dictionary<T, List<string[]>>();
        m_listID = new List<T>();
    }

    protected override void AddRow(string[] cells)
    {
        T key = ConvertText<T>(cells[0]);
        List<string[]> rows;
        if (!m_mapRows.TryGetValue(key, out rows))
        {
            rows = new List<string[]>();
            m_mapRows.Add(key, rows);
            m_listID.Add(key);
        }
        rows.Add(cells);
    }

    public bool HasKey(T id)
    {
        Reload(m_listID.Count);
        return m_mapRows.ContainsKey(id);
    }

    public List<T> GetIDList()
    {
        Reload(m_listID.Count);
        return m_listID;
    }

    public int GetIDCount(T id)
    {
        Reload(m_listID.Count);
        List<string[]> rows;
        return m_mapRows.TryGetValue(id, out rows) ? rows.Count : 0;
    }

    public T2 GetValue<T2>(T id, int index, string sLabel, T2 df = default(T2))
    {
        Reload(m_listID.Count);
        List<string[]> rows;
        string[] row = null;
        if (m_mapRows.TryGetValue(id, out rows) && index >= 0 && index < rows.Count)
        {
            row = rows[index];
        }
        return GetCell(row, sLabel, df);
    }

    /// <summary>
    /// The cells under a label of every row of a key, in file order; empty for an unknown key.
    /// </summary>
    public List<T2> GetValueList<T2>(T id, string sLabel)
    {
        Reload(m_listID.Count);
        List<T2> list = new List<T2>();
        List<string[]> rows;
        if (m_mapRows.TryGetValue(id, out rows))
        {
            foreach (string[] row in rows)
            {
                list.Add(GetCell(row, sLabel, default(T2)));
            }
        }
        return list;
    }
}
