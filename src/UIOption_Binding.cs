using UnityEngine;

/// <summary>
/// Account binding window; callback gets whether the binding succeeded.
/// </summary>
public class UIOption_Binding : CUIWindow
{
    public System.Action<bool> callback;

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIOption_Binding";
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
}
