using System.Collections.Generic;

/// <summary>
/// Table read by row index. Its first column names the row and is no label.
/// </summary>
public class GUtTableKey0List : GUtTable
{
    private List<string[]> m_listRow = new List<string[]>();

    public GUtTableKey0List(string sPath)
        : base(sPath)
    {
    }

    public override void Clear()
    {
        m_listRow = new List<string[]>();
    }

    protected override void AddRow(string[] cells)
    {
        m_listRow.Add(cells);
    }

    public int Count()
    {
        return m_listRow.Count;
    }

    public T GetValue<T>(int index, string sLabel, T df = default(T))
    {
        string[] row = index >= 0 && index < m_listRow.Count ? m_listRow[index] : null;
        return GetCell(row, sLabel, df);
    }
}
