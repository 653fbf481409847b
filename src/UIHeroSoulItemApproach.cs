/*
 * A popup showing where to get an item. Init fills in the item's name, icon, quality frame and an
 * owned-versus-required count, then passes the item to UIApproach. The window follows its parent:
 * it takes the parent's UI depth and shows or hides the parent along with itself.
 */
using System;
using UnityEngine;

public class UIHeroSoulItemApproach : CUIWindow
{
    private Item m_Item;
    private int m_iMaxAmount;

    public UIHeroApproach UIApproach;
    public UIButton CloseButton;
    public UILabel ItemName;
    public UITexture ItemIcon;
    public UISprite ItemFrame;
    public UILabel ItemAmount;

    public override int GetUIDepth()
    {
        return m_Parent.GetUIDepth();
    }

    public override int GetMaskDepth()
    {
        // Puts the mask one step below this window's own depth.
        return Depth - 1;
    }

    private void Refresh()
    {
        // Fills %amount with the owned count and %cost with m_iMaxAmount; for example, 3 owned of
        // 10 needed gives 3 and 10.
        ItemAmount.text = Localization.Get("UI80034").Replace("%amount", Singleton<MainPlayer>.Instance.GetItemAmountByID(m_Item.ID).ToString()).Replace("%cost", m_iMaxAmount.ToString());
    }

    public override void Show()
    {
        base.Show();
        m_Parent.Show();
    }

    public override void Hide()
    {
        base.Hide();
        m_Parent.Hide();
    }

    public void Init(int MaxAmount, Item item)
    {
        m_iMaxAmount = MaxAmount;
        m_Item = item;
        ItemName.text = item.ColorName;
        ItemIcon.mainTexture = Resources.Load("Texture/Icon/" +item.Icon, typeof(Texture)) as Texture;
        ItemFrame.spriteName = "iconframe_" + item.Quality;
        Refresh();
        // Choosing an approach hides this window, and Hide also hides the parent.
        UIApproach.Init(item, () =>{ Hide(); });
        // Registering Refresh on onShow recounts the owned amount whenever onShow fires.
        onShow.Add(Refresh);
    }

    public override void Initialize()
    {
        CloseButton.onClick.Add(new EventDelegate(OnClose));

        // The background button is optional; without one, only CloseButton closes the window.
        UIButton mask = GetComponent<UIButton>();
        if (mask != null)
        {
            mask.onClick.Add(new EventDelegate(OnClose));
        }
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIHeroSoulItemApproach";
    }

    public override bool OnUndo()
    {
        OnClose();

        return true;
    }
}
