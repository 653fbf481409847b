using UnityEngine;

/// <summary>
/// Gem store window; ShowVIP switches it to its VIP page.
/// </summary>
public class UIStore : CUIWindow
{
    public override string GetPath()
    {
        return "UILocal/Prefabs/Store/UIStore";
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

    public void ShowVIP()
    {
        throw new System.NotImplementedException();
    }
}
