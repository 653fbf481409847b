using UnityEngine;

/// <summary>
/// Stage map window of normal and elite battles. Window is the panel holding the map.
/// </summary>
public class UIBattleSetting : CUIWindow
{
    public GameObject Window;

    public override string GetPath()
    {
        return "UILocal/Prefabs/Battle/UIBattle";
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

    public void setBattleUI(int levelID, bool openInfo = false, bool elite = false, bool raids = false)
    {
        throw new System.NotImplementedException();
    }

    public void OpenNormalBattleUI()
    {
        throw new System.NotImplementedException();
    }

    public void OpenEliteBattleUI()
    {
        throw new System.NotImplementedException();
    }
}
