using UnityEngine;

/// <summary>
/// Equipment icon of a hero slot: the item with its frame, and a look (EType) for the slot state
/// (normal, selected, empty, hidden, level too low, item in bag, can be combined ...).
/// </summary>
public class UIEquipment : MonoBehaviour
{
    public enum EType
    {
        eNormal,
        eSelect,
        eEmpty,
        eHide,
        eNoItem,
        eHasItem,
        eLevelLimit,
        eCombine,
        eCombineLevelLimit,
    }

    public UIButton m_Button;
    public UISprite Frame;
    public UITexture Icon;
    public UISprite Plus;
    public GameObject Select;
    public UILabel Level;
    public UILabel Status;

    private Item m_Item = null;
    private int m_iHeroLevel = 0;

    /// <summary>
    /// The item shown, or null for an empty slot.
    /// </summary>
    public Item Equipment
    {
        get { return m_Item; }
    }

    public void SetEquipment(Item item, int heroLevel, EventDelegate onClick = null)
    {
        m_iHeroLevel = heroLevel;
        ClearClickEvent();
        if (onClick != null)
        {
            m_Button.onClick.Add(onClick);
        }
        RefreshEquipment(item);
    }

    /// <summary>
    /// Shows the item's icon and its quality's frame, with its enchance level when it has one.
    /// </summary>
    public void RefreshEquipment(Item item)
    {
        m_Item = item;
        Icon.gameObject.SetActiveSafe(item != null);
        Level.gameObject.SetActiveSafe(item != null && item.EnchanceLevel > 0);
        Status.text = string.Empty;
        if (item == null)
        {
            Frame.spriteName = "iconframe_0";
            return;
        }
        Icon.mainTexture = Resources.Load("Texture/Icon/" + item.Icon, typeof(Texture)) as Texture;
        Frame.spriteName = "iconframe_" + item.Quality;
        Level.text = "+" + item.EnchanceLevel;
    }

    /// <summary>
    /// eHide hides the slot and eEmpty its item; a slot not worn shows its item greyed, with a
    /// plus when the item is held or can be combined (green when the hero may wear it) and the
    /// item's use level when the hero is below it.
    /// </summary>
    public void SetType(EType type)
    {
        gameObject.SetActiveSafe(type != EType.eHide);
        Icon.gameObject.SetActiveSafe(m_Item != null && type != EType.eEmpty);
        Icon.color = type == EType.eNormal || type == EType.eSelect ? Color.white : Color.gray;
        Select.SetActiveSafe(type == EType.eSelect);
        Plus.gameObject.SetActiveSafe(type == EType.eHasItem || type == EType.eCombine || type == EType.eLevelLimit || type == EType.eCombineLevelLimit);
        Plus.color = type == EType.eHasItem || type == EType.eCombine ? new Color(0.4f, 1f, 0f) : Color.yellow;
        bool levelLimit = type == EType.eLevelLimit || type == EType.eCombineLevelLimit;
        Status.gameObject.SetActiveSafe(levelLimit);
        Status.text = levelLimit && m_Item != null ? "Lv" + m_Item.UseLevel : string.Empty;
    }

    /// <summary>
    /// Shows the extra attributes of the item under its icon.
    /// </summary>
    public void ShowExtendStatus()
    {
        Status.gameObject.SetActiveSafe(m_Item != null);
        Status.text = m_Item != null ? m_Item.AttrString() : string.Empty;
    }

    public void ClearClickEvent()
    {
        m_Button.onClick.Clear();
    }
}
