/*
 * Shows one activity entry in the list and keeps its time label current. setTime picks a localized
 * text from where now falls against the entry's start and end, and Update calls it again roughly
 * every hour. ActivityInfo carries the entry's title, icon, times, text and an activity or a
 * charge activity.
 */
using UnityEngine;
using System;

public class UIActivitySlot : MonoBehaviour
{
    public ActivityInfo Info;
    public UITexture Icon;
    public UILabel Title;
    public UILabel Time;
    public UIButton SlotBtn;

    private DateTime OldTime = DateTime.Now;

    private void Update()
    {
        if (Info != null)
        {
            // TimeSpan.Hours is the hours component of the gap, so this fires once an hour has
            // passed since the last setTime, which resets OldTime.
            if ((DateTime.Now - OldTime).Hours > 0)
            {
                setTime();
            }
        }
    }

    public void setTime()
    {
        OldTime = DateTime.Now;
        if (Info.chargeActivity != null && Info.chargeActivity.m_iType == 15)
        {
            Time.text = Localization.Get("UI175005");
            return;
        }
        // Before the start it counts down to the start, and after the start to the end. With 2
        // days 5 hours left, it shows UI170001 with %day 2. With 20 hours left, Days is 0, so it
        // shows the clock time as HH:mm instead.
        if (DateTime.Now > Info.StartTime)
        {
            TimeSpan temp = (Info.EndTime - DateTime.Now);
            if (temp.Days > 0)
            {
                Time.text = Localization.Get("UI170001").Replace("%day", temp.Days.ToString());
            }
            else
            {
                Time.text = Localization.Get("UI170002").Replace("%time", string.Format("{0:HH:mm}", Info.EndTime));
            }
        }
        else
        {
            TimeSpan temp = Info.StartTime - DateTime.Now;
            if (temp.Days > 0)
            {
                Time.text = Localization.Get("UI170003").Replace("%day", temp.Days.ToString());
            }
            else
            {
                Time.text = Localization.Get("UI170004").Replace("%time", string.Format("{0:HH:mm}", Info.StartTime));
            }

        }
    }
}


public class ActivityInfo
{
	public string Title = string.Empty;
	public string Icon = string.Empty;
	public DateTime StartTime;
	public DateTime EndTime;
	public string Content = string.Empty;
	public bool IsGroup;
	public Activity activity;
	public ChargeActivity chargeActivity;

	public ActivityInfo (){}

	public ActivityInfo (string _title, string _icon, DateTime _startTime, DateTime _endTime, string _content, bool isgroup = false)
	{
		this.Title = _title;
		this.Icon = _icon;
		this.StartTime = _startTime;
		this.EndTime = _endTime;
		this.Content = _content;
		this.IsGroup = isgroup;
	}
}
