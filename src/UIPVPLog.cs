/*
 * Arena battle log window that shows server log entries in a recycled list. Init stores the entry
 * list, hides every existing slot and sets up the wrap content. The wrap's item callback fills a
 * PVPLogSlot from the entry at the slot's index and hands it the IsPVP flag and the purchase
 * actions given by the opener.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPVPLog : CUIWindow
{
    public UILabel _title;
    public UIGrid grid;
    public UIButton closeBtn;
    public UIWrapContent wrap;
    public UIInfiniteScrollBar scB;
    public bool IsPVP;
    public Action<Action> resetCDtime;
    public Action<Action> resetCount;
    private List<object> datalist = new List<object>();
    private List<PVPLogSlot> slotList = new List<PVPLogSlot>();

    public override void Initialize()
    {
        this.closeBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(((CUIWindow)this).OnClose)));
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/PVP/UIPVPLog";
    }

    public override bool OnUndo()
    {
        this.OnClose();
        return true;
    }

    public void Init(List<object> list, string title = "")
    {
        this._title.text = title == string.Empty ? Localization.Get("UI20216") : title;
        ((Component) this.grid.transform.parent).GetComponent<UIPanel>().depth = this.GetComponent<UIPanel>().depth;
        this.grid.GetComponentsInChildren<PVPLogSlot>(this.slotList);
        for (int index = 0; index < slotList.Count; ++index)
            this.slotList[index].go.SetActiveSafe(false);
        this.datalist = list;
        this.setWrap();
        this.wrap.Init();
        this.scB.Reset();
    }

    private void setWrap()
    {
        this.wrap.maxIndex = 0;
        // Wrap indices run from 0 down to minus (count − 1), and the absolute value is the list
        // position. Example: 4 entries give minIndex -3, and index -2 shows entry 2.
        this.wrap.minIndex = -this.datalist.Count + 1;
        this.wrap.onInitializeItem = (UIWrapContent.OnInitializeItem) ((go, w, index) =>
        {
            PVPLogSlot component = go.GetComponent<PVPLogSlot>();
            // Indices past the end of the list hide the slot.
            if (Mathf.Abs(index) < this.datalist.Count)
            {
                object obj = this.datalist[Mathf.Abs(index)];
                Dictionary<string, object> dictionary = obj as Dictionary<string, object>;
                DateTime result = new DateTime();
                GLib.GUtTime.CTimeToLocalTime(Convert.ToInt64(dictionary["time"]), ref result);
                TimeSpan timeSpan = DateTime.Now - result;
                string text = string.Empty;
                // Age is shown in the largest whole unit that is at least 1. Example: 1 day 5
                // hours shows 1 with the day text, and 40 seconds shows 40 with the seconds text.
                if (timeSpan.Days >= 1)
                    text = Localization.Get("UI20221").Replace("%t", timeSpan.Days.ToString());
                else if (timeSpan.Hours >= 1)
                    text = Localization.Get("UI20222").Replace("%t", timeSpan.Hours.ToString());
                else if (timeSpan.Minutes >= 1)
                    text = Localization.Get("UI20223").Replace("%t", timeSpan.Minutes.ToString());
                else
                    text = Localization.Get("UI20224").Replace("%t", timeSpan.Seconds.ToString());
                component.go.SetActiveSafe(true);
                component.logTimeStamp = dictionary["time"].ToString();
                if (dictionary.ContainsKey("acID"))
                    component.m_acID = Convert.ToInt32(dictionary["acID"]);
                if (dictionary.ContainsKey("revenged"))
                    component.RevengeFinish = Convert.ToBoolean(dictionary["revenged"]);
                // noneplayer is compared as text: any value other than False makes the name a
                // localization key.
                component.Init(text, dictionary["noneplayer"].ToString() != "False" ? Localization.Get(dictionary["name"].ToString()) : dictionary["name"].ToString(), dictionary["level"].ToString(), Convert.ToInt32(dictionary["rank"]), dictionary["icon"].ToString(), Convert.ToBoolean(dictionary["win"]));
                component.IsPVP = this.IsPVP;
                component.resetCDtime = this.resetCDtime;
                component.resetCount = this.resetCount;
                return;
            }
            component.go.SetActiveSafe(false);
        });
    }
}
