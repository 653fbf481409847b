/*
 * On Initialize, puts the scroll view at the window panel's depth and every listed panel one depth
 * above, so they draw over the scrolled content.
 */
using UnityEngine;
using System.Collections.Generic;
  
public class UICaveInstance : CUIWindow {
    public UIScrollView scrollpanel;
    public List<UIPanel> panellist = new List<UIPanel>();

    override public void Initialize()
    {
        int depth = GetComponent<UIPanel>().depth;
        scrollpanel.panel.depth = depth;
        for(int i = 0; i < panellist.Count; i ++)
        {
            panellist[i].depth = depth + 1;
        }
    }
    public override string GetPath()
    {
        return "UILocal/Prefabs/Battle/UISpecialInstance";
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

}
