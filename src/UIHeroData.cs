using UnityEngine;

/// <summary>
/// Hero detail window: the hero card (HeroCardUI) and its gem and equipment pages. Connecting
/// is set while a request of the window is open.
/// </summary>
public class UIHeroData : CUIWindow
{
    public UIHeroDataCard HeroCardUI;

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIHeroData";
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

    public void Init(Hero hero, System.Action onClose = null, bool readOnly = false, bool demo = false, bool noteampower = false)
    {
        throw new System.NotImplementedException();
    }

    public void Refresh()
    {
        throw new System.NotImplementedException();
    }
}
