/*
 * Data for one main activity: its phases with their rewards, its sub activities and its display
 * fields. IsTimeOver compares local time with EndTime and does not consult HasEndTime.
 */
using System;
using System.Collections.Generic;

public class ActivityQuestMain
{
    //Phase
    public List<int> phaseList = new List<int>();

    public Dictionary<int, List<Item>> phaseRewardList = new Dictionary<int, List<Item>>();    //PhaseID -> List of item

    public List<ActivityQuestSub> activityQuestSubList = new List<ActivityQuestSub>();

    public int mainID;
    public string title = string.Empty;
    public int questCount;
    public bool HasEndTime;
    public string iconName = string.Empty;
    public string phaseIconName = string.Empty;
    public DateTime EndTime = new DateTime();
    public bool Notify;

    public bool IsTimeOver()
    {
        return System.DateTime.Now > EndTime;
    }
}
