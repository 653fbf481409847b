using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Formation PVP window, filled with the battle log of arena/initformationpvp.
/// </summary>
public class UIFormationPVP : CUIWindow
{
    public override string GetPath()
    {
        return "UILocal/Prefabs/PVP/UIFormationPVP";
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

    public void SettingUI(List<object> log)
    {
        throw new System.NotImplementedException();
    }
}
