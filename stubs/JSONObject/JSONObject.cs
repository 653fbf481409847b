// Stand-in for the JSONObject kit: a JSON value (object, array, string, number, bool or null) read by System.Text.Json and written back as JSON text.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

/// <summary>
/// Parsing fills the tree once through Read, which recurses by building a child JSONObject for each
/// member or item. ToString walks the same tree back out through Write, pairing keys[i] with
/// list[i] for an object, so AddField and Read must keep both lists the same length.
/// </summary>
public class JSONObject
{
    /// <summary>
    /// This stub has no BAKED kind, which the JSONObject kit has for text kept as it stands and not
    /// parsed.
    /// </summary>
    public enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL
    }

    public Type type = Type.NULL;
    // The values of an object or the items of an array; keys holds the names of an object's values.
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();
    public string str;
    public double n;
    public bool b;

    // An empty object, to be filled with AddField.
    public JSONObject()
    {
        type = Type.OBJECT;
    }

    // Malformed text gives a null value.
    public JSONObject(string json)
    {
        try
        {
            using (JsonDocument document = JsonDocument.Parse(json ?? string.Empty))
            {
                Read(document.RootElement);
            }
        }
        catch (JsonException)
        {
            type = Type.NULL;
        }
    }

    private JSONObject(JsonElement element)
    {
        Read(element);
    }

    public bool IsString
    {
        get { return type == Type.STRING; }
    }

    public static implicit operator bool(JSONObject o)
    {
        return o != null;
    }

    public void AddField(string name, string value)
    {
        JSONObject field = new JSONObject();
        field.type = Type.STRING;
        field.str = value;
        type = Type.OBJECT;
        keys.Add(name);
        list.Add(field);
    }

    // The value under name, or null when this is no object or has no such field.
    public JSONObject GetField(string name)
    {
        int index = type == Type.OBJECT ? keys.IndexOf(name) : -1;
        return index < 0 ? null : list[index];
    }

    public override string ToString()
    {
        using (MemoryStream stream = new MemoryStream())
        {
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                Write(writer);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    private void Read(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    keys.Add(property.Name);
                    list.Add(new JSONObject(property.Value));
                }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                foreach (JsonElement item in element.EnumerateArray())
                {
                    list.Add(new JSONObject(item));
                }
                break;
            case JsonValueKind.String:
                type = Type.STRING;
                str = element.GetString();
                break;
            case JsonValueKind.Number:
                type = Type.NUMBER;
                n = element.GetDouble();
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                type = Type.BOOL;
                b = element.GetBoolean();
                break;
            default:
                type = Type.NULL;
                break;
        }
    }

    private void Write(Utf8JsonWriter writer)
    {
        switch (type)
        {
            case Type.OBJECT:
                writer.WriteStartObject();
                for (int i = 0; i < list.Count; ++i)
                {
                    writer.WritePropertyName(keys[i]);
                    list[i].Write(writer);
                }
                writer.WriteEndObject();
                break;
            case Type.ARRAY:
                writer.WriteStartArray();
                foreach (JSONObject item in list)
                {
                    item.Write(writer);
                }
                writer.WriteEndArray();
                break;
            case Type.STRING:
                writer.WriteStringValue(str);
                break;
            case Type.NUMBER:
                writer.WriteNumberValue(n);
                break;
            case Type.BOOL:
                writer.WriteBooleanValue(b);
                break;
            default:
                writer.WriteNullValue();
                break;
        }
    }
}
