using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Bulletin window: the list of notices of the bulletin/bulletin answer.
/// </summary>
public class UIBulletin : CUIWindow
{
    public override string GetPath()
    {
        return "UILocal/Prefabs/UIBulletin";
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

    public void Init(List<object> list)
    {
        throw new System.NotImplementedException();
    }
}
