using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Window that claims every finished reward of an activity quest at once, until its end time. Each
/// phase of the main (phaseList, the count of the main's quests to finish) gets a row under
/// PhaseGrid with its rewards (phaseRewardList) and a Reached mark once the main's phase record
/// (ActivityQuestRecord.phaseRecord) gets there; CountLabel shows that record, TimeLabel the time
/// left until endTime.
/// </summary>
public class UIActivityQuestFullGet : CUIWindow
{
    private ActivityQuestMain m_Main = null;
    private DateTime m_EndTime;

    public UIGrid PhaseGrid;
    public UILabel CountLabel;
    public UILabel TimeLabel;
    public UIButton CloseBtn;

    public override string GetPath()
    {
        return "UILocal/Prefabs/ActivityQuest/UIActivityQuestFullGet";
    }

    public override void Initialize()
    {
        CloseBtn.onClick.Add(new EventDelegate(() => OnUndo()));
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    public void Init(ActivityQuestMain main, DateTime endTime)
    {
        m_Main = main;
        m_EndTime = endTime;
        int finished = 0;
        Singleton<MainPlayer>.Instance.activityQuestRecord.phaseRecord.TryGetValue(main.mainID, out finished);
        CountLabel.text = finished.ToString();
        GameObject slot = Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject;
        foreach (int phase in main.phaseList)
        {
            GameObject row = NGUITools.AddChild(PhaseGrid.gameObject);
            row.name = "Phase" + phase;
            NGUITools.AddChild(row).AddComponent<UILabel>().text = phase.ToString();
            List<Item> rewards;
            if (main.phaseRewardList.TryGetValue(phase, out rewards))
            {
                foreach (Item item in rewards)
                {
                    NGUITools.AddChild(row, slot).GetComponent<ItemSlot>().SetItem(item, true, ItemSlotType.None, true);
                }
            }
            GameObject reached = NGUITools.AddChild(row);
            reached.name = "Reached";
            reached.SetActiveSafe(finished >= phase);
        }
        PhaseGrid.Reposition();
        Update();
    }

    void Update()
    {
        if (m_Main == null)
        {
            return;
        }
        TimeSpan left = m_EndTime - DateTime.Now;
        TimeLabel.text = left > TimeSpan.Zero
            ? string.Format("{0}d {1:D2}:{2:D2}:{3:D2}", left.Days, left.Hours, left.Minutes, left.Seconds)
            : Localization.Get("UI220017");
    }
}
