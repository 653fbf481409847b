/*
 * Represents one growth build with its level and completion time, filled from a server dictionary
 * or from an id and a level. The id doubles as a GrowingStampRecord.BuildID, which selects both
 * the display name and the attribute values that getAttrString formats through _attrString.
 */
using System;
using System.Collections.Generic;
using GLib;

using UnityEngine;

public class GrowingStamp
{
    public int id = 0;
    public int level = 0;
    /// <summary>
    /// Defaults to DateTime.MinValue, so IsFinish is true until a finish stamp is parsed.
    /// </summary>
    public DateTime FinishTime = new DateTime();
    public GrowingStamp()
    {

    }
    public GrowingStamp(int id, int level)
    {
        this.id = id;
        this.level = level;
    }

    public GrowingStamp(Dictionary<string, object> dict)
    {
        // Unrecognised keys are ignored, and absent ones leave their defaults.
        var enumerator = dict.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var item = enumerator.Current;
            switch (item.Key)
            {
                case "buildID":
                    this.id = Convert.ToInt32(item.Value);
                    break;
                case "level":
                    this.level = Convert.ToInt32(item.Value);
                    break;
                case "finishTimeStamp":
                    // The stamp minus the current time from GUtTime.DataTimeToUnixTime gives the
                    // seconds left, which are added to local now. A stamp 300 ahead yields a
                    // FinishTime 300 seconds from now.
                    long Timefinish = (Convert.ToInt64(item.Value) - GUtTime.DataTimeToUnixTime(DateTime.UtcNow));
                    FinishTime = DateTime.Now.AddSeconds(Timefinish);
                    break;
                default:
                    break;
            }
        }
    }

    public bool IsFinish()
    {
        return DateTime.Now >= FinishTime;
    }

    public string getName()
    {
        String nameStr = String.Empty;
        // Ids outside the four listed builds return an empty name.
        GrowingStampRecord.BuildID buildId = (GrowingStampRecord.BuildID)id;
        switch (buildId)
        {
            case GrowingStampRecord.BuildID.WildBuild:
                nameStr = Localization.Get("UI240000");
                break;
            case GrowingStampRecord.BuildID.DexBuild:
                nameStr = Localization.Get("UI240001");
                break;
            case GrowingStampRecord.BuildID.IntBuild:
                nameStr = Localization.Get("UI240002");
                break;
            case GrowingStampRecord.BuildID.VitBuild:
                nameStr = Localization.Get("UI240003");
                break;
            default:
                break;
        }
        return nameStr;
    }

    public string getAttrString()
    {
        String str = String.Empty;
        var dict = Singleton<MainPlayer>.Instance.growingStampRecord.attributeDict[(GrowingStampRecord.BuildID)id];
        var enumerator = dict.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var item = enumerator.Current;
            // Only positive attribute values are listed, one line each.
            if (item.Value > 0)
            {
                str += _attrString(CommonData.Instance.ItemAttrToString(item.Key), item.Value);
            }
        }
        return str;
    }

    string _attrString(string key, int v)
    {
        string str = String.Empty;
        // Stored values are hundredths, so 250 prints as 2.5.
        float value = v * 0.01f;
        str += "[FFE300]" + key + "[FFFFFF] " + value.ToString();
        str += "\n";
        return str;
    }
}
