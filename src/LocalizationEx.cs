using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the localization tables into NGUI's Localization. A table is a GUtTable text: the label
/// row names one column per language ("Table,en,zh-TW,..."), and each row gives a text key and
/// its text in each language. The dictionary takes the column of Localization.language, or the
/// first language column when the table has none for it.
/// </summary>
public static class LocalizationEx
{
    private static readonly string[] s_TablePaths = { "Table/Localization/LocalString" };

    private static Dictionary<string, string> s_Tables = new Dictionary<string, string>();

    /// <summary>
    /// Keeps the text of a table; ReloadTableFiles reads it.
    /// </summary>
    public static void SetResourceTable(string tableName, string text)
    {
        s_Tables[tableName] = text;
    }

    /// <summary>
    /// Reads a table, or every table when tableName is empty, from Resources; with reload the
    /// dictionary is rebuilt at once.
    /// </summary>
    public static void LoadResourceTable(string tableName, bool reload)
    {
        foreach (string path in s_TablePaths)
        {
            if (!string.IsNullOrEmpty(tableName) && tableName != path)
            {
                continue;
            }
            TextAsset asset = Resources.Load(path) as TextAsset;
            if (asset != null)
            {
                SetResourceTable(path, asset.text);
            }
            else
            {
                Debug.Log("Failed to load table " + path);
            }
        }
        if (reload)
        {
            ReloadTableFiles();
        }
    }

    /// <summary>
    /// Reads every table through ABAssetModel; onDone tells whether all were found. Without asset
    /// bundles the load ends inside this call, async or not.
    /// </summary>
    public static void LoadAssetBundleTable(Action<bool> onDone, bool async = true)
    {
        List<string> paths = new List<string>(s_TablePaths);
        ABAssetModel model = new ABAssetModel();
        ABAssetModel.Listener listener = new ABAssetModel.Listener();
        bool allFound = true;
        listener.onLoadError = (index, error) =>
        {
            allFound = false;
            Debug.Log("Failed to load table " + paths[index]);
        };
        listener.onLoadComplete = index =>
        {
            foreach (string path in paths)
            {
                TextAsset asset = model.GetAsset(path) as TextAsset;
                if (asset != null)
                {
                    SetResourceTable(path, asset.text);
                }
            }
            model.ReleaseAssetMap(false);
            if (onDone != null)
            {
                onDone(allFound);
            }
        };
        model.InceptTask(paths, listener);
    }

    /// <summary>
    /// Rebuilds Localization's dictionary from the tables kept, in the current language. A key in
    /// several tables takes the text of the last one read.
    /// </summary>
    public static void ReloadTableFiles()
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        foreach (KeyValuePair<string, string> table in s_Tables)
        {
            GUtTableKey1<string> texts = new GUtTableKey1<string>(table.Key, false);
            texts.ParseText(table.Value);
            List<string> languages = texts.GetLabelList();
            if (languages.Count == 0)
            {
                continue;
            }
            string language = texts.HasLabel(Localization.language ?? string.Empty) ? Localization.language : languages[0];
            foreach (string key in texts.GetIDList())
            {
                dictionary[key] = texts.GetValue<string>(key, language);
            }
        }
        Localization.dictionary = dictionary;
    }
}
