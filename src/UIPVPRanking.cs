/*
 * Arena ranking window that shows the member list in a recycled list and closes from its button or
 * the back action. Init sets up the wrap content as the log does, with indices from 0 down to
 * minus (count − 1) mapped to list positions by absolute value.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIPVPRanking : CUIWindow
{
    public List<Dictionary<string, string>> member = new List<Dictionary<string, string>>();
    public UIWrapContent WrapContent;
    public UIButton CloseBtn;

    public override void Initialize()
    {
        this.CloseBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(((CUIWindow) this).OnClose)));
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/PVP/UIPVPRanking";
    }

    public override bool OnUndo()
    {
        this.OnClose();
        return true;
    }

    public void Init()
    {
        // With fewer than five members, the scroll view is turned off so the list cannot be
        // dragged.
        if (this.member.Count < 5)
            ((Behaviour) this.WrapContent.transform.parent.GetComponent<UIScrollView>()).enabled = false;
        this.WrapContent.minIndex = -this.member.Count + 1;
        this.WrapContent.maxIndex = 0;
        this.WrapContent.onInitializeItem = (UIWrapContent.OnInitializeItem) ((go, Wrap, index) =>
        {
            PVPRankPart component = go.GetComponent<PVPRankPart>();
            if (Mathf.Abs(index) < this.member.Count)
            {
                component.Icon.transform.parent.gameObject.SetActiveSafe(true);
                // Passes the 1-based list position alongside the member's own rank value.
                component.Init(this.member[Mathf.Abs(index)]["IconName"], this.member[Mathf.Abs(index)]["name"], (Mathf.Abs(index) + 1).ToString(), this.member[Mathf.Abs(index)]["rank"]);
            }
            else
                component.Icon.transform.parent.gameObject.SetActiveSafe(false);
        });
    }
}
