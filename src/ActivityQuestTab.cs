/*
 * Data for one tab of activity quests, with sortQuest ordering the quests for display.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class ActivityQuestTab
{
	public int tabID;
    public int order;
	public string title = string.Empty;
	public string textureName = string.Empty;
	public string btnContent = string.Empty;
    public int guideType;
    public int guideValue;
    public List<ActivityQuest> activityQuestList = new List<ActivityQuest>();


    /// <summary>
    /// Quests whose target is met come first, then open ones before closed ones, then ascending
    /// order; isFullTarget and isClose run again on every comparison.
    /// </summary>
    public void sortQuest()
    {
        //sort comparison
        activityQuestList.Sort((x, y) =>
        {
            int xFull = x.isFullTarget() ? 1 : 0;
            int yFull = y.isFullTarget() ? 1 : 0;
            if (xFull != yFull)
            {
                return yFull - xFull;
            }
            if (x.isClose() != y.isClose())
            {
                int xClose = x.isClose() ? 1 : 0;
                int yClose = y.isClose() ? 1 : 0;
                return xClose - yClose;
            }
            return x.order - y.order;
        });
    }



}
