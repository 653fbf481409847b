using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MExtensions
{
    /// <summary>
    /// Reusable text buffer for labels rebuilt every frame: text and ints are appended in place,
    /// and ToString_NoGC hands back the same string while the text has not changed.
    /// </summary>
    public class MString
    {
        private StringBuilder m_Builder;
        private string m_sCache;

        /// <summary>
        /// The buffer starts empty, with room for the larger of the two sizes.
        /// </summary>
        public MString(int length, int capacity)
        {
            m_Builder = new StringBuilder(capacity > length ? capacity : length);
        }

        public int Length
        {
            get { return m_Builder.Length; }
        }

        public void Clear()
        {
            m_Builder.Length = 0;
            m_sCache = null;
        }

        public void Append(string s)
        {
            m_Builder.Append(s);
            m_sCache = null;
        }

        public void Append(MString s)
        {
            m_Builder.Append(s.m_Builder);
            m_sCache = null;
        }

        public void Append_Int(int value)
        {
            if (value < 0)
            {
                m_Builder.Append('-');
            }
            // Digits are written from the highest down, so no string is made for the number.
            long v = value < 0 ? -(long)value : value;
            long div = 1;
            while (v / div >= 10)
            {
                div *= 10;
            }
            for (; div > 0; div /= 10)
            {
                m_Builder.Append((char)('0' + (v / div) % 10));
            }
            m_sCache = null;
        }

        public void ClearAppend(string s)
        {
            Clear();
            Append(s);
        }

        public void ClearAppend_Int(int value)
        {
            Clear();
            Append_Int(value);
        }

        /// <summary>
        /// The int written in the chars from start, length chars long; an optional sign leads.
        /// </summary>
        public int SubInt(int start, int length)
        {
            int value = 0;
            bool negative = false;
            for (int i = start; i < start + length; i++)
            {
                char c = m_Builder[i];
                if (i == start && c == '-')
                {
                    negative = true;
                }
                else
                {
                    value = value * 10 + (c - '0');
                }
            }
            return negative ? -value : value;
        }

        public int ToInt()
        {
            return SubInt(0, m_Builder.Length);
        }

        /// <summary>
        /// The text; with bReuse the string made last time is handed back while the text is
        /// unchanged.
        /// </summary>
        public string ToString_NoGC(bool bReuse = false)
        {
            if (!bReuse || m_sCache == null)
            {
                m_sCache = m_Builder.ToString();
            }
            return m_sCache;
        }

        public override string ToString()
        {
            return m_Builder.ToString();
        }

        /// <summary>
        /// The items of a JSON array as text, e.g. ["a",2] gives "a", "2"; text that is no array
        /// gives an empty list.
        /// </summary>
        public static List<string> ParseJsonToList(string json)
        {
            List<string> list = new List<string>();
            List<object> items = MiniJSON.Json.Deserialize(json) as List<object>;
            if (items != null)
            {
                foreach (object item in items)
                {
                    list.Add(System.Convert.ToString(item, CultureInfo.InvariantCulture));
                }
            }
            return list;
        }
    }
}
