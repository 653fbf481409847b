/*
 * Builds one activity from a parsed dictionary and answers two questions: whether it is running,
 * and how long it has left. Both checks compare the stored window with server time plus
 * ServerNowDiff, unless the Always flag decides first.
 */
using System;
using System.Collections.Generic;

public class Activity{
    public int m_iIndex;            // id in group
	public int m_iID;
    public bool m_bAlways;
    public DateTime m_tStartTime;
    public DateTime m_tEndTime;
    public int m_iType;
    public int m_iParam, m_iParam2;
    public int m_iValue;
    public List<Item> m_RewardList;  // AttachmentID , Amount

	/// <summary>
	/// ActivityID is required and throws KeyNotFoundException when absent. Type, Param, Param2 and
	/// Value default to 0.
	/// </summary>
	public Activity(Dictionary<string, object> dict)
	{
        if (dict.ContainsKey("Index"))
        {
            m_iIndex = Convert.ToInt32(dict["Index"]);
        }
        m_iID = Convert.ToInt32(dict["ActivityID"]);
        // When the Always key exists its times are never read, so with Always false both times
        // stay at DateTime's default and IsActive returns false.
        if (dict.ContainsKey("Always"))
        {
            m_bAlways = Convert.ToBoolean(dict["Always"]);
        }
        else
        {
            // Times are seconds counted from 1970-01-01 and shifted by ServerUTCHour hours. For
            // example, StartTime 3600 with an offset of 8 gives 09:00 that day.
            m_tStartTime = new DateTime(1970, 1, 1, 0, 0, 0).AddHours(Singleton<Main>.Instance.ServerUTCHour()).AddSeconds(Convert.ToInt64(dict["StartTime"]));
            m_tEndTime = new DateTime(1970, 1, 1, 0, 0, 0).AddHours(Singleton<Main>.Instance.ServerUTCHour()).AddSeconds(Convert.ToInt64(dict["EndTime"]));
        }
        m_iType = dict.ContainsKey("Type") ? Convert.ToInt32(dict["Type"]) : 0;
		m_iParam = dict.ContainsKey("Param") ? Convert.ToInt32(dict["Param"]) : 0;
        m_iParam2 = dict.ContainsKey("Param2") ? Convert.ToInt32(dict["Param2"]) : 0;
        m_iValue = dict.ContainsKey("Value") ? Convert.ToInt32(dict["Value"]) : 0;

        m_RewardList = new List<Item>();
        if (dict.ContainsKey("Reward"))
        {
            List<object> Reward = dict["Reward"] as List<object>;
            // Each reward entry must be a dictionary that holds AttachmentID and Amount.
            foreach (var i in Reward)
            {
                Dictionary<string, object> data = i as Dictionary<string, object>;
                string AttachmentID = Convert.ToString(data["AttachmentID"]);
                m_RewardList.Add(new Item(AttachmentID, Convert.ToInt32(data["Amount"])));
            }
        }
	}

    public bool IsActive()
    {
        if(m_bAlways) {
            return true;
        }

        DateTime server_time_now = Singleton<Main>.Instance.ServerTime.Add(Singleton<Main>.Instance.ServerNowDiff());

		// Both bounds are exclusive, so the exact start and end instants count as inactive.
		if (m_tStartTime.Ticks < server_time_now.Ticks
		&& m_tEndTime.Ticks > server_time_now.Ticks) {
			return true;
		}
		return false;
	}

	public int EndSeconds()
	{
		if (m_bAlways) {
			return 0;
		}

        DateTime server_time_now = Singleton<Main>.Instance.ServerTime.Add(Singleton<Main>.Instance.ServerNowDiff());

		TimeSpan ts = m_tEndTime - server_time_now;
		// The result is whole seconds, truncated toward zero, and negative once the end has
		// passed. For example, 1500 ms gives 1 and -1500 ms gives -1.
		return (int)(ts.TotalMilliseconds/1000);
	}
}
