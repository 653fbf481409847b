using System;
using System.Collections.Generic;

/// <summary>
/// One fighting tutorial (a row of the FTutorial table): when it triggers and the steps it plays.
/// </summary>
public class FTutorialTable
{
    public enum ETiming
    {
        RoundPrepare,
        RoundStart,
        RoundComplete,
        EnemyDead,
        BreakAction,
        DestroyDObject,
        GoblinIn,
        GoblinOut,
        OpeningDragonIn,
        FirstCanInterActCutsceneObject,
        ARAM
    }

    public enum EType
    {
        Story
    }

    public ETiming eTiming;
    public long TimingArg;
    public EType eType;
    public int FContentID;
    public List<FContentTable> FContents = new List<FContentTable>();

    int m_iIndex;

    public FTutorialTable(int id, int index)
    {
        // The row's moment (Timing, TimingArg: a round, a monster, ...) and its steps, the
        // FContent rows of FContentID.
        GUtTableKey1List<int> table = CommonData.Instance.mFTutorialTable;
        eTiming = (ETiming)table.GetValue<int>(id, index, "Timing", 0);
        TimingArg = table.GetValue<long>(id, index, "TimingArg", 0);
        eType = (EType)table.GetValue<int>(id, index, "Type", 0);
        FContentID = table.GetValue<int>(id, index, "FContentID", 0);
        FContents = CommonData.Instance.GetFContents(FContentID);
    }

    public bool IsDone
    {
        get { return m_iIndex >= FContents.Count; }
    }

    /// <summary>
    /// Plays the next unfinished step and marks it done.
    /// </summary>
    public void Update(Action<FContentTable, EType> doTask)
    {
        if (IsDone)
        {
            return;
        }
        FContentTable content = FContents[m_iIndex];
        doTask(content, eType);
        content.IsDone = true;
        m_iIndex++;
    }

    /// <summary>
    /// Marks every step before index done and continues from index.
    /// </summary>
    public void JumpTo(int index)
    {
        for (int i = 0; i < FContents.Count; i++)
        {
            FContents[i].IsDone = i < index;
        }
        m_iIndex = index;
    }

    public void Reset()
    {
        JumpTo(0);
    }

    /// <summary>
    /// True when a step has the task with one of the given arguments.
    /// </summary>
    public bool Contains(FContentTable.ETask eTask, params int[] taskArgs)
    {
        for (int i = 0; i < FContents.Count; i++)
        {
            if (FContents[i].eTask == eTask && Array.IndexOf(taskArgs, FContents[i].TaskArg) >= 0)
            {
                return true;
            }
        }
        return false;
    }
}
