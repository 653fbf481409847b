using UnityEngine;

/// <summary>
/// Shop window. Init takes the shop number: 1 normal, 2 black market, 3 ARAM, 4 PVP, 5 expedition,
/// 6 guild, 7 gacha.
/// </summary>
public class UIShop : CUIWindow
{
    public enum SHOPINDEX
    {
        AramShop = 3,
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/Shop/UIShop";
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

    public void Init(int shopIndex)
    {
        throw new System.NotImplementedException();
    }

    public void Init(SHOPINDEX shopIndex)
    {
        Init((int)shopIndex);
    }
}
