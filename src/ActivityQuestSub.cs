/*
 * Data for one sub activity holding its tabs; IsTimeOver compares local time with EndTime and does
 * not consult HasEndTime.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class ActivityQuestSub
{
    public int subID;
    public int order;
    public bool HasEndTime;
    public string title = string.Empty;
    public string content = string.Empty;
    public DateTime EndTime = new DateTime();

    public List<ActivityQuestTab> activityQuestTabList = new List<ActivityQuestTab>();

    public bool IsTimeOver()
    {
        return System.DateTime.Now > EndTime;
    }
}
