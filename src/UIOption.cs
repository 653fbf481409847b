using UnityEngine;

/// <summary>
/// Option window (sound, graphics, account, promo code). Battle HUDs also place it on their
/// own pages and take over CloseBtn.
/// </summary>
public class UIOption : CUIWindow
{
    public UIButton CloseBtn;

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIOption";
    }

    public override void Initialize()
    {
        CloseBtn.onClick.Add(new EventDelegate(() =>
        {
            OnUndo();
        }));
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    public void SetWindow(int page)
    {
        throw new System.NotImplementedException();
    }
}
