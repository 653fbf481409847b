/*
 * Lists the arena story levels in a wrapped scroll view and scrolls toward the first level the
 * player can still play. Initialize reads the level list from the arena manager and finds the open
 * level with no stage record that has the lowest value. It then sets up the wrap content so that
 * each UIBattleAramSlot is filled on demand, and aims a SpringPanel at that level's position.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;


public class UIAramStoryMode : CUIWindow
{
    public UIScrollView scrollview;
    public UIWrapContent _grid;

    public List<int> _levelList = new List<int>();
    int minplaylevel = -1;
    public override void Initialize()
    {
        _levelList = Singleton<MainPlayer>.Instance.aramManger.GetLevelList();

        // minplaylevel holds an index into _levelList, but candidates are compared by level value,
        // so it ends as the index of the smallest open level with no stage record, or -1 if there
        // is none.
        for (int i = 0, end = _levelList.Count; i < end; i++)
        {
            if (Singleton<MainPlayer>.Instance.GetStageRecord(_levelList[i]) == null && Singleton<MainPlayer>.Instance.IsLevelOpen(_levelList[i]))
            {
                if (minplaylevel != -1 && _levelList[i] < _levelList[minplaylevel])
                {
                    minplaylevel = i;
                }
                else if (minplaylevel == -1)
                {
                    minplaylevel = i;
                }
            }
        }
        // Indices 0 and 1 cause no scrolling, and larger indices are capped at Count - 2.
        if (minplaylevel <= 1)
        {
            minplaylevel = -1;
        }
        else if (minplaylevel >= _levelList.Count - 2)
        {
            minplaylevel = _levelList.Count - 2;
        }

        var panel = scrollview.gameObject.GetComponent<UIPanel>();
        panel.depth = Depth + 1;
        _grid.minIndex = 0;
        _grid.maxIndex = _levelList.Count() - 1;
        _grid.onInitializeItem = (go, Wrap, index) =>
        {
            UIBattleAramSlot _AramStory = go.GetComponent<UIBattleAramSlot>();
            int wrapIndex = 0;
            // Wrap indices can be negative, so their absolute value picks the level; an index past
            // the list hides the slot instead of filling it.
            if (index != 0)
            {
                wrapIndex = Mathf.Abs(index);
            }

            if (_levelList.Count <= wrapIndex)
            {
                _AramStory.gameObject.SetActiveSafe(false);
                return;
            }
            else
            {
                _AramStory.gameObject.SetActiveSafe(true);
            }

            _AramStory.SettingsUI(_levelList[wrapIndex], Depth + 1);
        };

        Singleton<CUIManager>.Instance.SetSoftClipSfx(panel, this, true);

        if (minplaylevel != -1)
        {
            SpringPanel springpanel = scrollview.gameObject.GetComponent<SpringPanel>();
            if (springpanel == null)
            {
                springpanel = scrollview.gameObject.AddComponent<SpringPanel>();
            }

             springpanel.target = new Vector3(scrollview.gameObject.transform.localPosition.x, scrollview.gameObject.transform.localPosition.y, 0);

            // The target x is (index - 1) * -292, so index 4 scrolls to x -876 while keeping the
            // current y.
            springpanel.target = new Vector3((minplaylevel - 1) * -292, scrollview.gameObject.transform.localPosition.y, 0);

        }
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/PVP/UIAramStoryMode";
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
}
