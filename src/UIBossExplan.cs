/*
 * Boss rules window with a fixed prefab path; Initialize does nothing, and undo closes it.
 */
using UnityEngine;
public class UIBossExplan : CUIWindow{
    public override void Initialize()
    {

        
    }
    public override string GetPath()
    {
        return "UILocal/Prefabs/Boss/UIBossExplan";
    }
    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
}
