using UnityEngine;

/// <summary>
/// Beginner gift window with its downloaded picture; count is the gifts already taken, of the
/// newguidegift table's days.
/// </summary>
public class UINewGuideGift : CUIWindow
{
    public UIButton CloseBtn;
    public UITexture Picture;
    public UILabel Count;

    public override string GetPath()
    {
        return "UILocal/Prefabs/UINewGuideGift";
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

    public void SetingUI(int count, Texture pic)
    {
        Picture.mainTexture = pic;
        Count.text = count.ToString() + " / " + CommonData.Instance.mnewguidegiftTable.Count().ToString();
    }
}
