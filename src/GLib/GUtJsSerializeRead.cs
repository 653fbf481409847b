/*
 * Every reader goes through _ReadText, which turns a field into text: a JSON string gives its
 * contents, and any other field gives its JSON text. ReadInteger and ReadFloat parse that text
 * with the invariant culture and return the default when parsing fails. A missing field, a null
 * object or text such as "abc" therefore all give df.
 */
using System.Globalization;

namespace GLib
{
    /// <summary>
    /// Reads the fields of a JSON object, each with a default for a field that is missing or of
    /// another kind.
    /// </summary>
    public class GUtJsSerializeRead
    {
        private JSONObject m_obj;

        public GUtJsSerializeRead(JSONObject obj)
        {
            m_obj = obj;
        }

        private string _ReadText(string key)
        {
            JSONObject field = m_obj == null ? null : m_obj.GetField(key);
            if (field == null)
            {
                return null;
            }
            // A number field becomes text such as "12" through ToString, which lets ReadInteger
            // accept both 12 and "12".
            return field.IsString ? field.str : field.ToString();
        }

        public string ReadString(string key, string df)
        {
            string text = _ReadText(key);
            return text == null ? df : text;
        }

        public int ReadInteger(string key, int df)
        {
            int value;
            // TryParse returns false for null, so a missing key gives df.
            return int.TryParse(_ReadText(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : df;
        }

        public float ReadFloat(string key, float df)
        {
            float value;
            return float.TryParse(_ReadText(key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : df;
        }

        public JSONObject ReadObject(string key)
        {
            // Unlike the other readers, this returns null instead of a default.
            return m_obj == null ? null : m_obj.GetField(key);
        }
    }
}
