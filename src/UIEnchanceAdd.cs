using UnityEngine;

/// <summary>
/// Material window of equipment enhancement for one equipment slot of a hero.
/// </summary>
public class UIEnchanceAdd : CUIWindow
{
    public override string GetPath()
    {
        return "UILocal/Prefabs/UIEnchanceAdd";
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

    public void Init(Hero hero, int equipmentSlot)
    {
        throw new System.NotImplementedException();
    }
}
