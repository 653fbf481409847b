/*
 * Window for the explanation prefab; it only supplies its prefab path and closes itself on undo.
 */
using UnityEngine;


public class UIRunesWorldWarExplan : CUIWindow
{	
    public UIRunesWorldWarExplan()
    {
	}
	
    public override void Initialize()
    {
        
    }
    
    public override string GetPath()
    {
        return "UILocal/Prefabs/Runes/UIRunesWorldWarExplan";
    }
    
    public override bool OnUndo()
    {
        this.OnClose();
        
        return true;
    }
}
