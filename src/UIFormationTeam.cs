using UnityEngine;

/// <summary>
/// Team editor of formation PVP for one hero group; onFinished runs after the team is saved.
/// </summary>
public class UIFormationTeam : CUIWindow
{
    public override string GetPath()
    {
        return "UILocal/Prefabs/PVP/UIFormationTeam";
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

    public void Init(int heroGroup, System.Action onFinished)
    {
        throw new System.NotImplementedException();
    }
}
