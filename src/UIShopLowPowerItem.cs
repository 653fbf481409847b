/*
 * Sets up one shop entry. Awake adds an ItemSlot child from a prefab, loads a gray shader, hides
 * the selection highlight and localizes Lb_Get. setItem then fills that slot and, when the item's
 * amount is zero, grays it through SetItemSoldOut and shows Lb_Get. The light methods only toggle
 * the highlight.
 */
using UnityEngine;

public class UIShopLowPowerItem : MonoBehaviour {

    public UISprite m_SelectLight;
    public ItemSlot m_ItemSlot;
    /// <summary>
    /// Loaded once in Awake. SetItemSoldOut puts it on the icon, and setItem clears it again when
    /// the item has stock.
    /// </summary>
    Shader m_shader = null;
    public UILabel Lb_Get;
   
	void Awake () {
        GameObject item = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject);
        if (item != null)
        {
            m_ItemSlot = item.GetComponent<ItemSlot>();
        }
        if( m_shader == null)
        {
            m_shader = Resources.Load("Shaders/Unlit - Transparent Colored (Gray)") as Shader;
        }
        if (m_SelectLight != null)
        {
            m_SelectLight.gameObject.SetActiveSafe(false);
        }
        if (Lb_Get != null)
        {
            Lb_Get.text = Localization.Get("UI60038");
        }
	}

    public void setItem(Item _item)
    {
        // Equip and NewEquip items use the Info slot type with true as the second argument. Every
        // other type uses None, false and an extra true.
        if (_item.Type == ItemType.NewEquip || _item.Type == ItemType.Equip)
        {
            m_ItemSlot.SetItem(_item, true, ItemSlotType.Info);
        }
        else 
            { m_ItemSlot.SetItem(_item, false, ItemSlotType.None, true); }

        if (_item.Amount == 0)
        {
            SetItemSoldOut();
            Lb_Get.gameObject.SetActiveSafe(true);
        }
        else
        {
            // Clears the gray shader that an earlier SetItemSoldOut call may have left on this
            // same slot.
            m_ItemSlot.ItemIcon.shader = null;
            Lb_Get.gameObject.SetActiveSafe(false);
        }
    }
    public void setLight(bool _Open)
    {
        if (m_SelectLight)
            m_SelectLight.gameObject.SetActiveSafe(_Open);
    }
    public void closeLight()
    {
        if (m_SelectLight)
            m_SelectLight.gameObject.SetActiveSafe(false);
    }
    public void openLight()
    {
        if (m_SelectLight)
            m_SelectLight.gameObject.SetActiveSafe(true);
    }
    /// <summary>
    /// Uses the slot that Awake created, so this must run after Awake. It also blanks the level and
    /// amount text and hides the IsChip marker.
    /// </summary>
    public void SetItemSoldOut()
    {
        m_ItemSlot.ItemIcon.shader = m_shader;
        m_ItemSlot.Itemgrade.spriteName = "iconframe_1_1";
        m_ItemSlot.ItemLevel.text = string.Empty;
        m_ItemSlot.ItemAmount.text = string.Empty;
        m_ItemSlot.IsChip.gameObject.SetActiveSafe(false);
    }
}
