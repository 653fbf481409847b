/*
 * Builds one charge reward tier from a server dictionary: counters, a JSON reward list, a time
 * window and a tip text chosen by the current language. IsActive then tests the window against
 * ServerTime alone, with the start inclusive and the end exclusive, unlike Activity, which also
 * adds ServerNowDiff and excludes both ends.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

public class ChargeActivity{
	public int	m_iIndex;
	public int	m_iGroup;
	public int	m_iLimit;
	public int	m_iMax;
	public int	m_iMaxCount = 0;
	public int	m_iCount = 0;
	public int	m_iHeap = 0;
	public int	m_iHeapValue = 0;
	public List<Item> m_ItemList = new List<Item>();
	public DateTime m_tStartTime;
	public DateTime m_tEndTime;
	public string m_sTip = string.Empty;
	public int m_iRate = 0;
	public int m_iAmount = 0;
	public int m_iType = 0;

	public ChargeActivity(Dictionary<string, object> dict)
	{
        m_iLimit = dict.ContainsKey("Limit") ? Convert.ToInt32(dict["Limit"]) : 0;
        m_iIndex = dict.ContainsKey("ChargeID") ? Convert.ToInt32(dict["ChargeID"]) : 0;
        m_iMaxCount = dict.ContainsKey("Receive") ? Convert.ToInt32(dict["Receive"]) : 0;
        m_iCount = dict.ContainsKey("Count") ? Convert.ToInt32(dict["Count"]) : 0;
        m_iHeap = dict.ContainsKey("Heap") ? Convert.ToInt32(dict["Heap"]) : 0;
        m_iHeapValue = dict.ContainsKey("Value") ? Convert.ToInt32(dict["Value"]) : 0;
        m_iType = dict.ContainsKey("Type") ? Convert.ToInt32(dict["Type"]) : 0;
        m_iGroup = dict.ContainsKey("Group") ? Convert.ToInt32(dict["Group"]) : 0;
		m_iMax = dict.ContainsKey("Max") ? Convert.ToInt32(dict["Max"]) : 0;

		if (dict.ContainsKey("RewardList")) {
            // RewardList arrives as a JSON string rather than a nested list, so it is decoded with
            // MiniJSON first. Entries missing AttachmentID or Amount are skipped.
            var rewardList = Json.Deserialize(Convert.ToString(dict["RewardList"])) as List<object>;
			foreach (var item in rewardList) {
                var itemlist = item as Dictionary<string, object>;
                if (itemlist.ContainsKey("AttachmentID") && itemlist.ContainsKey("Amount")) {
                    m_ItemList.Add(new Item(itemlist["AttachmentID"].ToString(), Convert.ToInt32(itemlist["Amount"])));
                }
            }
		}

		m_iRate = dict.ContainsKey("Rate") ? Convert.ToInt32(dict["Rate"]) : 0;

		m_iAmount = dict.ContainsKey("Amount") ? Convert.ToInt32(dict["Amount"]) : 0;


        // Start_Time and End_Time use underscores, unlike Activity's keys, and both are required.
        // They are seconds from 1970 shifted by ServerUTCHour hours.
        m_tStartTime = new DateTime(1970, 1, 1, 0, 0, 0).AddHours(Singleton<Main>.Instance.ServerUTCHour()).AddSeconds(Convert.ToInt64(dict["Start_Time"]));
        m_tEndTime = new DateTime(1970, 1, 1, 0, 0, 0).AddHours(Singleton<Main>.Instance.ServerUTCHour()).AddSeconds(Convert.ToInt64(dict["End_Time"]));

		// Any other language leaves m_sTip empty. A matched language whose Tip key is absent
		// throws KeyNotFoundException.
		switch (Localization.language)
		{
		case "zh-TW":
			m_sTip = dict["Tip-TW"].ToString();
			break;
		case "zh-CN":
			m_sTip = dict["Tip-CN"].ToString();
			break;
		case "en-US":
			m_sTip = dict["Tip-US"].ToString();
			break;
		case "ko-KR":
			m_sTip = dict["Tip-KR"].ToString();
			break;
		case "ja":
			m_sTip = dict["Tip-JP"].ToString();
			break;
		}
    }

    public bool IsActive
    {
        get
        {
            // server time
            DateTime ltime = Singleton<Main>.Instance.ServerTime;
            // For example, a tier ending at 12:00 is still active at 11:59:59 and inactive at
            // exactly 12:00.
            return ltime >= m_tStartTime && ltime < m_tEndTime;
        }
	}
}
