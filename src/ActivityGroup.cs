/*
 * Holds the display text and time window of an activity group read from a dictionary. Icon, Title
 * and Content default to empty, while StartTime and EndTime are required and converted as in
 * Activity.
 */
using System;
using System.Collections.Generic;

public class ActivityGroup{
	public string m_sIcon;
    public string m_sTitle;
    public string m_sContent;
	public DateTime m_tStartTime;
	public DateTime m_tEndTime;

	public ActivityGroup(Dictionary<string, object> dict)
	{
		m_sIcon = dict.ContainsKey("Icon") ? Convert.ToString(dict["Icon"]) : string.Empty;
		m_sTitle = dict.ContainsKey("Title") ? Convert.ToString(dict["Title"]) : string.Empty;
        m_sContent = dict.ContainsKey("Content") ? Convert.ToString(dict["Content"]) : string.Empty;
        m_tStartTime = new DateTime(1970, 1, 1, 0, 0, 0).AddHours(Singleton<Main>.Instance.ServerUTCHour()).AddSeconds(Convert.ToInt64(dict["StartTime"]));
        m_tEndTime = new DateTime(1970, 1, 1, 0, 0, 0).AddHours(Singleton<Main>.Instance.ServerUTCHour()).AddSeconds(Convert.ToInt64(dict["EndTime"]));
	}
}
