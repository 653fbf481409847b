using UnityEngine;

/// <summary>
/// Free stamina window: the meal times of the day and their claim buttons. The activity quest
/// window also embeds it.
/// </summary>
public class UIFreeStamina : CUIWindow
{
    public override string GetPath()
    {
        return "UILocal/Prefabs/UIFreeStamina";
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
