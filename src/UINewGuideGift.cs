using UnityEngine;

/// <summary>
/// Beginner gift window with its downloaded picture; count is the gifts already taken.
/// </summary>
public class UINewGuideGift : CUIWindow
{
    public override string GetPath()
    {
        return "UILocal/Prefabs/UINewGuideGift";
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

    public void SetingUI(int count, Texture pic)
    {
        throw new System.NotImplementedException();
    }
}
