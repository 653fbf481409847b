/*
 * Shows one item as a slot plus its localized name. When no slot is linked, Awake spawns one from
 * a prefab under self at half scale, so that SetItem has a slot to fill. SetItem takes either an
 * existing Item or an id.
 */
using UnityEngine;

public class UIBlock_Item : MonoBehaviour
{
    public ItemSlot ItemSlot;
    public UILabel ItemName;
    public GameObject self;

    void Awake()
    {
        if (!ItemSlot)
        {
            GameObject o = NGUITools.AddChild(self, Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject);
            o.transform.localScale = new Vector3(0.5f, 0.5f);
            if (o != null)
            {
                ItemSlot = o.GetComponent<ItemSlot>();
            }
        }
    }

    public void SetItem(int _itemid, int itemAmount = 0)
    {
        // With only an id, a new Item is built, and its amount is 0 unless one is passed.
        Item item = new Item(_itemid,itemAmount);
        ItemSlot.SetItem(item);
        ItemName.text = Localization.Get(item.Name);
    }
    public void SetItem(Item _item)
    {
        ItemSlot.SetItem(_item);
        ItemName.text = Localization.Get(_item.Name);
    }

    public void Show()
    {
        ItemSlot.gameObject.SetActiveSafe(true);
        ItemName.gameObject.SetActiveSafe(true);
    }

    public void Hide()
    {
        ItemSlot.gameObject.SetActiveSafe(false);
        ItemName.gameObject.SetActiveSafe(false);
    }
}
