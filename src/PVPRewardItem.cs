using UnityEngine;

/// <summary>
/// One reward of the PVP explanation: an item slot.
/// </summary>
public class PVPRewardItem : MonoBehaviour
{
    public ItemSlot m_ItemSlot;

    public void Init(Item item)
    {
        m_ItemSlot.SetItem(item);
    }
}
