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
    private ItemSlotType m_eType = ItemSlotType.None;

    public void SetItem(Item item, bool showTip = true, ItemSlotType type = ItemSlotType.None, bool showAmount = true)
    {
        m_item = item;
        ItemID = item.ID;
        m_bShowTip = showTip;
        m_eType = type;
        ItemIcon.mainTexture = Resources.Load("Texture/Icon/" + item.Icon, typeof(Texture)) as Texture;
        ItemAmount.text = "x" + item.Amount.ToString();
        ItemAmount.gameObject.SetActiveSafe(showAmount);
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
    /// Closes the tip a tap on the slot opened.
    /// </summary>
    public void HideTip()
    {
        throw new System.NotImplementedException();
    }
}
