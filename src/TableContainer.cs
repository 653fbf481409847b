/*
 * Builds table rows lazily from registered line positions in a text asset. For each key,
 * SmallTableDictionary records the line number and the start and end offsets. On first lookup,
 * TableContainer calls MakeEntryFun to split that line into a label-to-value map and caches the
 * result. SetSLabel must run before the first lookup so the labels exist.
 */
using System;
using System.Collections.Generic;

public class SmallTableDictionary<T> : GUtTable
{
    public TableContainer<T, Dictionary<string, string>> m_smallTable;
    private string[] sLabel;

    public SmallTableDictionary(string sPath) : base(sPath) {
        Reset();
    }

    public TableContainer<T, Dictionary<string, string>> m_mapEntry { get { return m_smallTable; } }

    /// <summary>
    /// lineno holds the line number, start and end. The substring leaves out the last two chars
    /// before end, so start 10 and end 20 yield the 8 chars at 10 to 17.
    /// </summary>
    private Dictionary<string, string> MakeEntryFun(T t, int[] lineno)
    {
        var str = textAsset.text.Substring(lineno[1], lineno[2] - lineno[1] - 2);
        var kets = GLib.Utility.StringSplit(str, ',');
        var dic = MakeContent(sLabel, kets);
        return dic;
    }

    public override void Reset() {
        smallTable = true;
        m_smallTable = new TableContainer<T, Dictionary<string, string>>();
        m_smallTable.MakeEntryFun = MakeEntryFun;
    }

    public override void SetSLabel(string[] sLabel) {
        this.sLabel = sLabel;
    }

    public override void RegLine(string sKey, int lineno,
        int linestart, int lineend) {
        // The string key is converted to T, so "42" becomes int 42. A duplicate key keeps its
        // first registration.
        var key = (T)Convert.ChangeType(sKey, typeof(T));
        m_smallTable.RegLine(key, lineno, linestart, lineend);
    }

    public override void Clear() {
        // After Clear the container is null, so lookups throw until Reset runs again.
        m_smallTable = null;
    }
    public T2 GetValue<T2>(T id, string sLabel, T2 df = default(T2))
    {
        // Returns df when the id is unregistered or its cell is missing or empty. A null df, as
        // for string, yields the empty string converted to T2.
        if (m_mapEntry.ContainsKey(id) && m_mapEntry[id].ContainsKey(sLabel) && !string.IsNullOrEmpty(m_mapEntry[id][sLabel]))
            return (T2)Convert.ChangeType(m_mapEntry[id][sLabel], typeof(T2));
        else
        {
            if (df == null)
                return (T2)Convert.ChangeType(string.Empty, typeof(T2));
            else
                return df;
        }
    }
}

/// <summary>
/// These members hide Dictionary's members rather than override them, so calls made through a
/// Dictionary-typed reference skip the lazy logic.
/// </summary>
public class TableContainer<TKey, TValue> : Dictionary<TKey, TValue>
{
    public Func<TKey, int[], TValue> MakeEntryFun;

    private Dictionary<TKey, int[]> _mKeyLineno = new Dictionary<TKey, int[]>();

    public TableContainer()
    { }

    public bool RegLine(TKey k, int lineno, int linestart, int lineend)
    {
        if (_mKeyLineno.ContainsKey(k))
            return false;
        _mKeyLineno.Add(k, new[] { lineno, linestart, lineend });
        return true;
    }

    new public TValue this[TKey k]
    {
        get
        {
            TValue t;
            // A cached entry wins. Otherwise the entry is built once and stored, and keys that
            // were never registered pass a null lineno.
            if (!TryGetValueBase(k, out t))
            {
                if (MakeEntryFun == null)
                    throw new KeyNotFoundException(k.ToString());
                int[] lineno = null;
                _mKeyLineno.TryGetValue(k, out lineno);
                t = MakeEntryFun(k, lineno);
                base[k] = t;
            }
            return t;
        }
        set
        {
            base[k] = value;
            // Assigning also registers the key with null positions, so ContainsKey, Keys and Count
            // include it when a builder is set.
            _mKeyLineno[k] = null;// cancel all ppl MakeEntry
        }
    }

    new public bool ContainsKey(TKey k)
    {
        // With a builder set, membership, TryGetValue, Keys and Count follow registrations rather
        // than built entries, and TryGetValue builds the entry through the indexer.
        if (MakeEntryFun != null)
            return _mKeyLineno.ContainsKey(k);
        else
            return base.ContainsKey(k);
    }

    public bool TryGetValueBase(TKey key, out TValue value)
    {
        return base.TryGetValue(key, out value);
    }

    new public bool TryGetValue(TKey key, out TValue value)
    {
        if (MakeEntryFun != null)
        {
            if (_mKeyLineno.ContainsKey(key))
            {
                value = this[key];
                return true;
            }
            else
            {
                value = default(TValue);
                return false;
            }
        }
        return base.TryGetValue(key, out value);
    }

    public List<TKey> Keys
    {
        get
        {
            // Returns a new list, so callers may change it without affecting the table.
            if (MakeEntryFun != null)
                return new List<TKey>(_mKeyLineno.Keys);
            return new List<TKey>(base.Keys);
        }
    }

    public int Count
    {
        get
        {
            if (MakeEntryFun != null)
                return _mKeyLineno.Count;
            return base.Count;
        }
    }
};
