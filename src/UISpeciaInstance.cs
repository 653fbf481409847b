/*
 * Window for special instances. Initialize puts the scroll panel at the window depth and each
 * listed panel pair above it. It registers two callbacks on onSubDestroy that refresh the cave and
 * festival hints. ESC closes the window.
 */
using UnityEngine;
using System;

public class UISpeciaInstance : CUIWindow
{
    public UIScrollView scrollpanel;

    /// <summary>
    /// Stored in static fields, so every window instance registers the same two delegate objects.
    /// </summary>
    private static Action _delayInstance1 = () =>
    {
        Singleton<CUIManager>.Instance.UpdateOneTypeHint(UpdateHintType.eCave);

        return;
    };
    private static Action _delayInstance2 = () =>
    {
        Singleton<CUIManager>.Instance.UpdateOneTypeHint(UpdateHintType.eFestival);
        return;
    };

    public System.Collections.Generic.List<UIPanel> panellist = new System.Collections.Generic.List<UIPanel>();
    public System.Collections.Generic.List<UIPanel> objpanellist = new System.Collections.Generic.List<UIPanel>();
    /// <summary>
    /// 窗口初始化
    /// </summary>
    public override void Initialize()
    {
        int depth = Depth;
        scrollpanel.panel.depth = depth;
        // The two lists are read pairwise by index, so objpanellist needs at least as many entries
        // as panellist; each pair gets depth+1 and depth+2.
        for (int i = 0; i < panellist.Count; i++)
        {
            panellist[i].depth = depth + 1;
            objpanellist[i].depth = depth + 2;
        }

        onSubDestroy.Add(_delayInstance1);
        onSubDestroy.Add(_delayInstance2);

    }

    /// <summary>
    /// prefab路径
    /// </summary>
    public override string GetPath()
    {
        return "UILocal/Prefabs/Battle/UISpecialInstance";
    }

    /// <summary>
    /// ESC处理函数
    /// </summary>
    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
}
