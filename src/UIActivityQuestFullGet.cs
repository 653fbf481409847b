using UnityEngine;
using System;

/// <summary>
/// Window that claims every finished reward of an activity quest at once, until its end time.
/// </summary>
public class UIActivityQuestFullGet : CUIWindow
{
    private ActivityQuestMain m_Main = null;
    private DateTime m_EndTime;

    public override string GetPath()
    {
        return "UILocal/Prefabs/ActivityQuest/UIActivityQuestFullGet";
    }

    public override void Initialize()
    {
        throw new System.NotImplementedException();
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    public void Init(ActivityQuestMain main, DateTime endTime)
    {
        throw new System.NotImplementedException();
    }
}
