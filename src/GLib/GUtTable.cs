using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Base of the data tables. A table is text of comma separated rows, one a line: the first row is
/// the label row and starts with the marker "Table" above the key column(s); each following row
/// holds its key(s), then one cell per label. Cells are split by GLib.Utility.StringSplit, so a
/// cell that is empty or holds spaces or commas is written between quotes. Empty lines are
/// skipped. Small tables only register each row's place in the text (RegLine) and read it when
/// asked.
/// </summary>
public class GUtTable
{
    public string m_sPath;
    public TextAsset textAsset;
    public bool smallTable;
    /// <summary>Rows read from the text, the label row included.</summary>
    public int m_iRows;

    /// <summary>Number of key columns at the start of each row.</summary>
    protected int m_iKeyColumns = 1;
    protected string m_sText = string.Empty;
    protected List<string> m_listLabel = new List<string>();
    protected Dictionary<string, int> m_mapLabelIndex = new Dictionary<string, int>();

    public GUtTable(string sPath)
    {
        m_sPath = sPath;
    }

    public void SetTextAsset(TextAsset asset)
    {
        textAsset = asset;
        ParseText(asset.text);
    }

    public void ParseText(string text)
    {
        Reset();
        m_sText = text;
        m_iRows = 0;
        int lineno = 0;
        int pos = 0;
        while (pos < text.Length)
        {
            int newline = text.IndexOf('\n', pos);
            int next = newline < 0 ? text.Length : newline + 1;
            int end = newline < 0 ? text.Length : newline;
            if (end > pos && text[end - 1] == '\r')
            {
                end--;
            }
            string line = text.Substring(pos, end - pos);
            if (line.Trim().Length > 0)
            {
                string[] cells = GLib.Utility.StringSplit(line, ',');
                if (m_iRows == 0)
                {
                    SetSLabel(cells);
                }
                else if (smallTable)
                {
                    // lineend counts the two chars of the line break, which the reader drops.
                    RegLine(cells[0], lineno, pos, end + 2);
                }
                else
                {
                    AddRow(cells);
                }
                m_iRows++;
            }
            lineno++;
            pos = next;
        }
    }

    /// <summary>
    /// Forgets the rows and the labels, ready for a new text.
    /// </summary>
    public virtual void Reset()
    {
        Clear();
        m_iRows = 0;
        m_sText = string.Empty;
        m_listLabel = new List<string>();
        m_mapLabelIndex = new Dictionary<string, int>();
    }

    /// <summary>
    /// Drops the rows read.
    /// </summary>
    public virtual void Clear()
    {
    }

    /// <summary>
    /// A table cleared on leaving a battle (BattleInfo.ToOtherScene) reads its text again when next
    /// used: rows is the count of its keys now. A text with no row under its labels (m_iRows 1) is
    /// not read again on every use.
    /// </summary>
    protected void Reload(int rows)
    {
        if (rows == 0 && m_iRows > 1)
        {
            ParseText(m_sText);
        }
    }

    /// <summary>
    /// Takes the label row; labels are the cells after the key columns.
    /// </summary>
    public virtual void SetSLabel(string[] sLabel)
    {
        m_listLabel = new List<string>();
        m_mapLabelIndex = new Dictionary<string, int>();
        for (int i = m_iKeyColumns; i < sLabel.Length; i++)
        {
            m_listLabel.Add(sLabel[i]);
            if (!m_mapLabelIndex.ContainsKey(sLabel[i]))
            {
                m_mapLabelIndex.Add(sLabel[i], i);
            }
        }
    }

    /// <summary>
    /// Registers a row of a small table by its key and its place in the text.
    /// </summary>
    public virtual void RegLine(string sKey, int lineno, int linestart, int lineend)
    {
        throw new NotSupportedException(GetType().Name + " reads no small table");
    }

    /// <summary>
    /// Stores a row of a table read whole.
    /// </summary>
    protected virtual void AddRow(string[] cells)
    {
        throw new NotSupportedException(GetType().Name + " reads only small tables");
    }

    /// <summary>
    /// Cells of a row registered by RegLine; linestart and lineend as given to RegLine.
    /// </summary>
    protected string[] ReadLine(string text, int linestart, int lineend)
    {
        return GLib.Utility.StringSplit(text.Substring(linestart, lineend - linestart - 2), ',');
    }

    public Dictionary<string, string> MakeContent(string[] sLabel, string[] values)
    {
        // Pairs labels and cells by position; a row shorter than the labels leaves the last
        // labels out.
        Dictionary<string, string> content = new Dictionary<string, string>();
        for (int i = 0, imax = Math.Min(sLabel.Length, values.Length); i < imax; i++)
        {
            content[sLabel[i]] = values[i];
        }
        return content;
    }

    public List<string> GetLabelList()
    {
        return m_listLabel;
    }

    public bool HasLabel(string sLabel)
    {
        return m_mapLabelIndex.ContainsKey(sLabel);
    }

    /// <summary>
    /// The cell of a row under a label. A missing row, label or an empty cell gives df, or an
    /// empty string converted to T2 when df is null.
    /// </summary>
    protected T2 GetCell<T2>(string[] row, string sLabel, T2 df)
    {
        int index;
        if (row != null && m_mapLabelIndex.TryGetValue(sLabel, out index) && index < row.Length && !string.IsNullOrEmpty(row[index]))
        {
            return ConvertText<T2>(row[index]);
        }
        if (df == null)
        {
            return ConvertText<T2>(string.Empty);
        }
        return df;
    }

    public static T ConvertText<T>(string s)
    {
        return (T)System.Convert.ChangeType(s, typeof(T), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The cells after the key columns, as objects.
    /// </summary>
    protected List<object> GetData(string[] row)
    {
        if (row == null)
        {
            return null;
        }
        List<object> list = new List<object>();
        for (int i = m_iKeyColumns; i < row.Length; i++)
        {
            list.Add(row[i]);
        }
        return list;
    }
}
