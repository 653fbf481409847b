using UnityEngine;

/// <summary>
/// First charge gift window, offered while the player has never charged.
/// </summary>
public class UIFirstCharge : CUIWindow
{
    public override string GetPath()
    {
        return "UILocal/Prefabs/UIFirstCharge";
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

    public void Init(bool fromMenu)
    {
        throw new System.NotImplementedException();
    }
}
