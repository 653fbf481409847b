using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ARAM mode choice window (story, rank, guild), filled from the server's arena/allAramInit
/// answer, or with null when the ranked modes are not open yet.
/// </summary>
public class UIAramChoice : CUIWindow
{
    public override string GetPath()
    {
        return "UILocal/Prefabs/PVP/UIAramChoice";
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

    public void SettingUI(Dictionary<string, object> dict)
    {
        throw new System.NotImplementedException();
    }
}
