/*
 * Holds one notice parsed from a server dictionary and turns its relative start and end seconds
 * into server-clock times, which IsActive checks.
 */
using System;
using System.Collections.Generic;
using GLib;
using UnityEngine;
using MiniJSON;

public class GamePost
{
    public int PostID;
    public string Name = string.Empty;
    public string Text_Url = string.Empty;
    public string Url = string.Empty;
    public DateTime StartTime;
    public DateTime EndTime;
    public Texture texture_load;
    public int Order;

    public GamePost() { }
    public GamePost(Dictionary<string, object> dict)
    {
        PostID = Convert.ToInt32(dict["PostID"]);
        Name = Convert.ToString(dict["Name"]);
        Text_Url = Convert.ToString(dict["TextureUrl"]);
        Url = Convert.ToString(dict["Url"]);
        Order = Convert.ToInt32(dict["Order"]);
        // Offsets are seconds from now, so a StartTime of -60 lands one minute before the current
        // server time.
        StartTime = Singleton<Main>.Instance.ServerTime.AddSeconds(Convert.ToInt32(dict["StartTime"]));
        EndTime = Singleton<Main>.Instance.ServerTime.AddSeconds(Convert.ToInt32(dict["EndTime"]));
    }

    public bool IsActive()
    {
        // Both bounds are exclusive, so a post reads inactive at its exact start or end instant.
        return Singleton<Main>.Instance.ServerTime > StartTime && Singleton<Main>.Instance.ServerTime < EndTime;
    }
}
