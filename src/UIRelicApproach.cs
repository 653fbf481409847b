/*
 * Popup window that shows one item's slot and name above an approach list for that item, and
 * closes on the close button or an undo.
 */
using UnityEngine;

public class UIRelicApproach : CUIWindow
{
    public UIHeroApproach approach;
    public ItemSlot itemslot;
    public UILabel itemNamelb;
    public UIButton closeBtn;
    public UIPanel Scrollpanel;
    public override void Initialize()
    {
        closeBtn.onClick.Add(new EventDelegate(() =>
        {
            OnClose();
        }));
        // Keeps the scroll panel drawn one depth above the window.
        Scrollpanel.depth = Depth+1;
    }

    public void Init(Item item)
    {
        // Hide is passed in so the approach list can close this window.
        approach.Init(item, Hide);
        itemslot.SetItem(item, false, ItemSlotType.None, false);
        itemslot.ItemAmount.gameObject.SetActiveSafe(false);
        itemslot.ItemLevel.gameObject.SetActiveSafe(false);
        

        itemNamelb.text = item.Name;



    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/Relic/UIRelicApproach";
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
}
