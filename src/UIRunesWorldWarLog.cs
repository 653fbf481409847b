/*
 * Window for the log prefab. The two dig windows toggle its world and single objects to pick which
 * section shows, and undo closes it.
 */
using UnityEngine;


public class UIRunesWorldWarLog : CUIWindow
{	
	public GameObject world;
	public GameObject single;
    public UIRunesWorldWarLog()
    {

	}
	
    public override void Initialize()
    {
        
    }
    
    public override string GetPath()
    {
        return "UILocal/Prefabs/Runes/UIRunesWorldWarLog";
    }
    
    public override bool OnUndo()
    {
        this.OnClose();
        
        return true;
    }
}
