using System.Collections.Generic;

/// <summary>
/// Table of settings: each row's first cell names the setting, the cells after it are its values.
/// A name met again in a later row takes that row's values.
/// </summary>
public class GUtTableSetting : GUtTable
{
    public Dictionary<string, List<string>> m_mapData = new Dictionary<string, List<string>>();

    public GUtTableSetting(string sPath)
        : base(sPath)
    {
    }

    public override void Clear()
    {
        m_mapData = new Dictionary<string, List<string>>();
    }

    protected override void AddRow(string[] cells)
    {
        List<string> values = new List<string>();
        for (int i = 1; i < cells.Length; i++)
        {
            values.Add(cells[i]);
        }
        m_mapData[cells[0]] = values;
    }
}
