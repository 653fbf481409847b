using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using MiniJSON;

/// <summary>
/// A JSON value read by MiniJSON: an object (Dictionary&lt;string, object&gt;), a list
/// (List&lt;object&gt;) or a plain value, with typed reads of an object's fields.
/// </summary>
public class CJsonValue
{
    private object m_Value;

    /// <summary>
    /// An empty object.
    /// </summary>
    public CJsonValue()
    {
        m_Value = new Dictionary<string, object>();
    }

    /// <summary>
    /// The value of a JSON text; empty or unreadable text gives no value.
    /// </summary>
    public CJsonValue(string json)
    {
        m_Value = string.IsNullOrEmpty(json) ? null : Json.Deserialize(json);
    }

    public static CJsonValue Parse(string json)
    {
        return new CJsonValue(json);
    }

    /// <summary>
    /// Wraps a value already read, such as a field of another object.
    /// </summary>
    public static CJsonValue CreateFromObject(object value)
    {
        CJsonValue json = new CJsonValue();
        json.m_Value = value;
        return json;
    }

    /// <summary>
    /// The field of an object, or null when missing.
    /// </summary>
    public object this[string key]
    {
        get
        {
            Dictionary<string, object> map = GetMap();
            object value;
            return map != null && map.TryGetValue(key, out value) ? value : null;
        }
    }

    public bool Contains(string key)
    {
        Dictionary<string, object> map = GetMap();
        return map != null && map.ContainsKey(key);
    }

    /// <summary>
    /// The field converted to T; a missing or null field gives df. A field that does not convert
    /// throws (FormatException, InvalidCastException, OverflowException).
    /// </summary>
    public T Get<T>(string key, T df = default(T))
    {
        object value = this[key];
        if (value == null)
        {
            return df;
        }
        if (value is T)
        {
            return (T)value;
        }
        if (typeof(T) == typeof(string))
        {
            return (T)(object)Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        if (typeof(T) == typeof(bool) && value is string)
        {
            // Flags sent as text: "true"/"false" or a number, where non-zero is true.
            string text = (string)value;
            bool flag;
            if (bool.TryParse(text, out flag))
            {
                return (T)(object)flag;
            }
            return (T)(object)(Convert.ToDouble(text, CultureInfo.InvariantCulture) != 0);
        }
        return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
    }

    public Dictionary<string, object> GetMap()
    {
        return m_Value as Dictionary<string, object>;
    }

    public List<object> GetList()
    {
        return m_Value as List<object>;
    }

    public override string ToString()
    {
        return Json.Serialize(m_Value);
    }

    /// <summary>
    /// The JSON text indented, one field or item a line.
    /// </summary>
    public string PrettyPrint()
    {
        StringBuilder sb = new StringBuilder();
        _Print(sb, m_Value, 0);
        return sb.ToString();
    }

    private static void _Print(StringBuilder sb, object value, int indent)
    {
        Dictionary<string, object> map = value as Dictionary<string, object>;
        List<object> list = value as List<object>;
        if (map != null)
        {
            sb.Append("{\n");
            int i = 0;
            foreach (KeyValuePair<string, object> pair in map)
            {
                sb.Append(' ', (indent + 1) * 2).Append(Json.Serialize(pair.Key)).Append(": ");
                _Print(sb, pair.Value, indent + 1);
                sb.Append(++i < map.Count ? ",\n" : "\n");
            }
            sb.Append(' ', indent * 2).Append('}');
        }
        else if (list != null)
        {
            sb.Append("[\n");
            for (int i = 0; i < list.Count; i++)
            {
                sb.Append(' ', (indent + 1) * 2);
                _Print(sb, list[i], indent + 1);
                sb.Append(i + 1 < list.Count ? ",\n" : "\n");
            }
            sb.Append(' ', indent * 2).Append(']');
        }
        else
        {
            sb.Append(Json.Serialize(value));
        }
    }
}
