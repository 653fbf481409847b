/*
 * Revives queued player characters once the pause controller's time passes each one's resume time,
 * keeping characters and times in two parallel lists. Init must run before Update or Add, since it
 * creates the lists.
 */
using UnityEngine;

public class ResumeManager : MonoBehaviour {
    TELRIRELMainController mainCtrl;
    PauseController pauseCtrl;
    System.Collections.Generic.List<PCController> pCtrls;
    System.Collections.Generic.List<float> resumeTimes;

    void Update()
    {
        // Walks backward so that removing an entry does not skip the next one; an entry fires once
        // CtrlTime is strictly past its time.
        for (int i = resumeTimes.Count - 1; i >= 0; --i)
        {
            if (resumeTimes[i] < pauseCtrl.CtrlTime)
            {
                _Resume(i);
            }
        }
    }

    public void Init(TELRIRELMainController mainCtrl, PauseController pauseCtrl)
    {
        this.mainCtrl = mainCtrl;
        this.pauseCtrl = pauseCtrl;
        pCtrls = new System.Collections.Generic.List<PCController>();
        resumeTimes = new System.Collections.Generic.List<float>();
    }

    public void Add(PCController pCtrl, float resumeTime)
    {
        pCtrls.Add(pCtrl);
        resumeTimes.Add(resumeTime);
    }

    void _Resume(int index)
    {
        TELRIRELMainController.ReviveHero(pCtrls[index]);
        pCtrls.RemoveAt(index);
        resumeTimes.RemoveAt(index);
    }

    public void Resume(PCController pCtrl)
    {
        int index = -1;
        // Revives a character early; with duplicates, the entry added last is used.
        for (int i = pCtrls.Count - 1; i >= 0; --i)
        {
            if (pCtrls[i] == pCtrl)
            {
                index = i; break;
            }
        }
        if (index == -1)
        {
            DebugFight.LogError("the pc you want to resume not in the resume list .");
            return;
        }
        _Resume(index);
    }

}
