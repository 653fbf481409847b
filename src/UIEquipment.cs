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

    public void RefreshEquipment(Item item)
    {
        throw new System.NotImplementedException();
    }

    public void SetType(EType type)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Shows the extra attributes of the item under its icon.
    /// </summary>
    public void ShowExtendStatus()
    {
        throw new System.NotImplementedException();
    }

    public void ClearClickEvent()
    {
        m_Button.onClick.Clear();
    }
}
