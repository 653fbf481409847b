// Stand-in for UnityEngine.PlayerPrefs: int, float and string values by key, kept in the file Engine.PlayerPrefsFile.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Unity's DeleteAll is not declared here.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> s_values;

        // Values are read from the file at first use; one line a key: type, key and value, tab-separated and escaped.
        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = new Dictionary<string, object>();
                    if (File.Exists(Engine.PlayerPrefsFile))
                    {
                        foreach (string line in File.ReadAllLines(Engine.PlayerPrefsFile, Encoding.UTF8))
                        {
                            string[] parts = line.Split('\t');
                            if (parts.Length != 3)
                            {
                                continue;
                            }
                            string key = Unescape(parts[1]);
                            string value = Unescape(parts[2]);
                            switch (parts[0])
                            {
                                case "i":
                                    s_values[key] = int.Parse(value, CultureInfo.InvariantCulture);
                                    break;
                                case "f":
                                    s_values[key] = float.Parse(value, CultureInfo.InvariantCulture);
                                    break;
                                default:
                                    s_values[key] = value;
                                    break;
                            }
                        }
                    }
                }
                return s_values;
            }
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? "";
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        /// <summary>
        /// Only this overload is declared here, while Unity also has GetFloat(key), which falls
        /// back to 0.
        /// </summary>
        public static float GetFloat(string key, float defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string value = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture)
                    : System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            string folder = Path.GetDirectoryName(Path.GetFullPath(Engine.PlayerPrefsFile));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Engine.PlayerPrefsFile, sb.ToString(), new UTF8Encoding(false));
        }

        // Forgets the values in memory; the next use reads Engine.PlayerPrefsFile again.
        internal static void Reset()
        {
            s_values = null;
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
