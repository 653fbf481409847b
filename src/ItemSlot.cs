using UnityEngine;

/// <summary>
/// Item icon (UILocal/Prefabs/ItemSlot): icon, amount, level, grade frame and chip mark of an
/// item. With the tip on, a tap shows the item's tip.
/// </summary>
public class ItemSlot : MonoBehaviour
{
    public UITexture ItemIcon;
    public UILabel ItemAmount;
    public UILabel ItemLevel;
    public UISprite Itemgrade;
    public UISprite IsChip;
    public UILabel S_LV;

    /// <summary>
    /// The item shown; ItemID is its ID, or string.Empty for an empty slot.
    /// </summary>
    public Item m_item = null;
    public string ItemID = string.Empty;

    private bool m_bShowTip = true;
    private UIBattleTip m_Tip;
    private ItemSlotType m_eType = ItemSlotType.None;

    public void SetItem(Item item, bool showTip = true, ItemSlotType type = ItemSlotType.None, bool showAmount = true)
    {
        m_item = item;
        m_bShowTip = showTip;
        m_eType = type;
        if (item == null)
        {
            // A place with no item (the Add or Black cell): no icon and no amount.
            ItemID = string.Empty;
            ItemIcon.mainTexture = null;
            ItemAmount.gameObject.SetActiveSafe(false);
            Show();
            return;
        }
        ItemID = item.ID;
        ItemIcon.mainTexture = Resources.Load("Texture/Icon/" + item.Icon, typeof(Texture)) as Texture;
        // Without showAmount the caller fills, or hides, the amount label itself.
        if (showAmount)
        {
            ItemAmount.text = "x" + item.Amount.ToString();
            ItemAmount.gameObject.SetActiveSafe(true);
        }
        Show();
    }

    /// <summary>
    /// Greys the icon out, as for an item the player lacks.
    /// </summary>
    public void Gray(bool gray = true)
    {
        Color color = gray ? Color.gray : Color.white;
        ItemIcon.color = color;
        Itemgrade.color = color;
    }

    public void Show()
    {
        gameObject.SetActiveSafe(true);
    }

    public void Hide()
    {
        gameObject.SetActiveSafe(false);
    }

    /// <summary>
    /// NGUI's press message: with the tip on, pressing shows the item's tip (UIBattleTip) beside
    /// the slot and letting go closes it.
    /// </summary>
    void OnPress(bool pressed)
    {
        if (!m_bShowTip || m_item == null)
        {
            return;
        }
        if (!pressed)
        {
            HideTip();
            return;
        }
        GameObject obj = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Battle/UITip", false, false, false, false);
        if (obj != null)
        {
            m_Tip = obj.GetComponent<UIBattleTip>();
            BoxCollider box = collider as BoxCollider;
            m_Tip.setTip(UIBattleTip.Icontype.Item, ItemID, transform, box != null ? box.size : Vector3.zero, string.Empty, string.Empty);
        }
    }

    /// <summary>
    /// Closes the tip a tap on the slot opened.
    /// </summary>
    public void HideTip()
    {
        if (m_Tip != null)
        {
            m_Tip.OnUndo();
            m_Tip = null;
        }
    }
}
