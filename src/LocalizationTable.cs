/*
 * Loads a table whose "Languges" row names the language columns; every other row maps a key in
 * column 0 to one string per language. Mapping falls back to returning the key itself.
 */
using UnityEngine;
using JaldeLio;
using System.Collections.Generic;
using System.Security;
using System;
/// <summary>
/// 本地化读表类
/// </summary>
public class LocalizationTable : JaldeLio.GUtTableLoader
{
	/// <summary>
	/// Languages
	/// </summary>
	private string[] languges;

	private Dictionary<string, string[]> allMappingData = new Dictionary<string, string[]>();
	public LocalizationTable(string fn)
		: base(fn)
	{
		m_ParseEntry = _ParseRow;
	}
	public LocalizationTable()
        : base(string.Empty)
    {
        m_ParseEntry = _ParseRow;
    }
	private bool _ParseRow(string[] row)
	{
		// Only the first "Languges" row is treated as the header. Any later row with that key is
		// stored as an ordinary mapping.
		if (languges == null && row[0] == "Languges")
		{
			languges = new string[row.Length - 1];
			Array.Copy(row, 1, languges, 0, row.Length - 1);
		}
		else
		{
			string[] tmp = new string[row.Length - 1];
			Array.Copy(row, 1, tmp, 0, tmp.Length);
			// A repeated key overwrites the earlier row.
			allMappingData[row[0]] = tmp;
		}
		return true;
	}
	/// <summary>
	/// 根据对应语言和拼音，获取指定语音
	/// </summary>
    /// <param name="languge">语言</param>
	/// <param name="name">拼音</param>
	public string Mapping(string languge, string name)
	{
		
		int len = FindIndex(languge);
		if (len == -1)
		{
			//无法解析
			return name;
		}
		string[] values = null;
		// Column 0 is dropped when a row is stored, so language index i reads values[i]. For
		// example, the row ["hi","Hello","Hola"] is stored as ["Hello","Hola"].
		return allMappingData.TryGetValue(name, out values) ? values[len] : name;
	}
	public int FindIndex(string languge)
	{
		//获得当前地区语言的索引
		int len = -1;
		return len;
	}

}
