// Stand-in for NGUI's Localization: the key/text dictionary the game loads, and the current language.
using System.Collections.Generic;

public static class Localization
{
    private static Dictionary<string, string> s_Dictionary = new Dictionary<string, string>();
    private static string s_Language;

    // The game's loader (LocalizationEx) fills or replaces this dictionary.
    public static Dictionary<string, string> dictionary
    {
        get { return s_Dictionary; }
        set { s_Dictionary = value != null ? value : new Dictionary<string, string>(); }
    }

    public static string language
    {
        get { return s_Language; }
        set { s_Language = value; }
    }

    // The text of the key, or the key itself when the dictionary lacks it.
    public static string Get(string key)
    {
        string val;
        if (key != null && s_Dictionary.TryGetValue(key, out val))
        {
            return val;
        }
        return key;
    }
}
