/*
 * Popup window, loaded from a fixed prefab path, that shows a list of items as icons under a grid.
 * The close button and the undo action both close it. Init fills the grid and needs the grid
 * reference set first.
 */
using System.Collections.Generic;

public class CaveTip : CUIWindow
{
	public UILabel activityName;
	public UILabel activityTime;
	public UIGrid itemgrid;
	public UIButton closebtn;

	public UnityEngine.Collider collider;

	public override void Initialize()
	{
		closebtn.onClick.Add(
				new EventDelegate(delegate()
				{
					OnClose();
				})
		);
	}

	public override string GetPath()
	{
		return "UILocal/Prefabs/Battle/CaveTip";
	}

	public override bool OnUndo()
	{
		OnClose();
		return true;
	}

	public void Init(Dictionary<int, Item> itemlist)
    {
        foreach (KeyValuePair<int, Item> single in itemlist)
        {
            UnityEngine.GameObject go;
            // Each entry creates a new ItemSlot prefab instance under the grid, and no existing
            // children are removed here.
            go = NGUITools.AddChild(itemgrid.gameObject, UnityEngine.Resources.Load("UILocal/Prefabs/ItemSlot") as UnityEngine.GameObject);
            if (go != null)
            {
                ItemSlot itemslot = go.GetComponent<ItemSlot>();
                itemslot.SetItem(single.Value, false, ItemSlotType.None, false);
                // With the collider off and the amount label hidden, each slot is a plain icon
                // that does not react to input.
                itemslot.collider.enabled = false;
                itemslot.ItemAmount.gameObject.SetActiveSafe(false);
            }
        }
    }
}
