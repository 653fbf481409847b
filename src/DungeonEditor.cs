using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Helpers of the dungeon editor that read and write vectors and rotations in saved records. A
/// vector is stored under its key as a dictionary of x, y, z (and w for a rotation).
/// </summary>
public static class DungeonEditor
{
    const string X = "x";
    const string Y = "y";
    const string Z = "z";
    const string W = "w";

    public static Vector3 DictToVector3(Dictionary<string, object> dict)
    {
        return new Vector3(Convert.ToSingle(dict[X]), Convert.ToSingle(dict[Y]), Convert.ToSingle(dict[Z]));
    }

    public static Vector3 LoadVector3Data(string key, Dictionary<string, object> data)
    {
        return DictToVector3(data[key] as Dictionary<string, object>);
    }

    public static Quaternion LoadQuaternionData(string key, Dictionary<string, object> data)
    {
        Dictionary<string, object> dict = data[key] as Dictionary<string, object>;
        return new Quaternion(Convert.ToSingle(dict[X]), Convert.ToSingle(dict[Y]), Convert.ToSingle(dict[Z]), Convert.ToSingle(dict[W]));
    }

    public static void SaveVector3Data(Vector3 value, string key, ref Dictionary<string, object> data)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add(X, value.x);
        dict.Add(Y, value.y);
        dict.Add(Z, value.z);
        data[key] = dict;
    }

    public static void SaveQuaternionData(Quaternion value, string key, ref Dictionary<string, object> data)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add(X, value.x);
        dict.Add(Y, value.y);
        dict.Add(Z, value.z);
        dict.Add(W, value.w);
        data[key] = dict;
    }
}
