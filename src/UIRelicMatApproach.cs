/*
 * Shows a grid of item slots for the required materials, graying out any the player holds too few
 * of and marking its amount in red. Init passes the item list to setMat, which reuses or creates
 * slots and wires each slot's button to onSlot. Clicking a slot fills uiApproach with that item
 * and slides the side panel out. The showSub flag tracks that panel, so OnUndo slides it back
 * before closing the window itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIRelicMatApproach : CUIWindow
{
    public UIHeroApproach uiApproach;
    public UIButton oKBtn;
    public UIGrid MatGrid;
    public UIPanel subPanel, mainPanel, approachScrollPanel;

    /// <summary>
    /// 材料信息
    /// </summary>
    public List<ItemSlot> slotList = new List<ItemSlot>();

    bool showSub;
    /// <summary>
    /// Seconds each slide tween takes. mainEndPos and subEndPos are where the two panels move while
    /// the side panel is shown, and both return to the origin on close.
    /// </summary>
    float tweenDuraton = 0.1f;
    Vector3 mainEndPos = new Vector3(-143, 0, 0), subEndPos = new Vector3(250, 0, 0);

    public override void Initialize()
    {
        oKBtn.onClick.Add(new EventDelegate(() => OnClose()));
        // The sub panel sits lowest, the scroll panel above it and the main panel on top, so the
        // main panel draws over the side panel it slides across.
        subPanel.depth = Depth;
        approachScrollPanel.depth = Depth + 1;
        mainPanel.depth = Depth +2;
    }

    public void Init(List<Item> itemlist)
    {
        setMat(itemlist);
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/Relic/UIRelicMatApproach";
    }

    /// <summary>
    /// Always reports the back action as handled: the first press slides the side panel back, and a
    /// later press closes the window.
    /// </summary>
    public override bool OnUndo()
    {
        if (showSub)
        {
            OnCloseSub();
            return true;
        }
        else
        {
            OnClose();
            return true;
        }
    }

    void setMat(List<Item> itemlist)
    {
        var slotPrefabs = Resources.Load("UILocal/Prefabs/ItemSlot");
        // Slots are pooled. With more items than slots, existing slots are reused and new ones are
        // added from the prefab; otherwise the extra slots are hidden rather than destroyed.
        if(itemlist.Count > slotList.Count)
        {
            for(int i =0;i<itemlist.Count; i++)
            {
                if(i < slotList.Count)
                {
                    slotList[i].gameObject.SetActiveSafe(true);
                    slotList[i].SetItem(itemlist[i]);
                }
                else
                {
                    ItemSlot item = NGUITools.AddChild<ItemSlot>(MatGrid.gameObject, slotPrefabs as GameObject);
                    item.gameObject.transform.localScale = Vector3.one;
                    item.SetItem(itemlist[i]);
                    slotList.Add(item);
                }
                UIButton button = slotList[i].GetComponent<UIButton>();
                if (button != null)
                {
                    // Cleared first so repeated Init calls don't stack duplicate onSlot handlers.
                    button.onClick.Clear();
                    button.onClick.Add(new EventDelegate(onSlot));
                }
                // For example, if 5 are needed but 3 are held, the slot is grayed and its amount
                // text gets the red prefix.
                if(MainPlayer.Instance.GetItemAmountByID(itemlist[i].tableID) < itemlist[i].Amount)
                {
                    slotList[i].Gray(true);
                    slotList[i].ItemAmount.text = CUIManager.Instance.redlb + slotList[i].ItemAmount.text;
                    
                }
                else
                {
                    slotList[i].Gray(false);
                    slotList[i].ItemAmount.text = slotList[i].ItemAmount.text;
                }
            }
        }
        else
        {
            for (int i = 0; i < slotList.Count; i++)
            {
                if (i < itemlist.Count)
                {
                    slotList[i].gameObject.SetActiveSafe(true);
                    slotList[i].SetItem(itemlist[i]);
                    if (MainPlayer.Instance.GetItemAmountByID(itemlist[i].tableID) < itemlist[i].Amount)
                    {
                        slotList[i].Gray(true);
                        slotList[i].ItemAmount.text = CUIManager.Instance.redlb + slotList[i].ItemAmount.text;

                    }
                    else
                    {
                        slotList[i].Gray(false);
                        slotList[i].ItemAmount.text = slotList[i].ItemAmount.text;
                    }
                    UIButton button = slotList[i].GetComponent<UIButton>();
                    if (button != null)
                    {
                        button.onClick.Clear();
                        button.onClick.Add(new EventDelegate(onSlot));
                    }
                }
                else
                {
                    slotList[i].gameObject.SetActiveSafe(false);
                }
            }
        }
        // Lays out the grid again after slots were added, shown or hidden.
        MatGrid.Reposition();
    }

    void onSlot()
    {
        // UIButton.current is the button that raised the click, so this finds which slot was
        // pressed.
        ItemSlot itemSlot = UIButton.current.gameObject.GetComponent<ItemSlot>();
        uiApproach.Init(itemSlot.m_item, Hide);
        OnShowSub();
    }

    void OnShowSub()
    {
        // The guard stops a repeated click from restarting the tweens while the panel is already
        // open.
        if (!showSub)
        {
            TweenPosition.Begin(subPanel.gameObject, tweenDuraton, subEndPos);
            TweenPosition.Begin(mainPanel.gameObject, tweenDuraton, mainEndPos);
            showSub = true;
        }
    }


    void OnCloseSub()
    {
        if (showSub)
        {
            TweenPosition.Begin(subPanel.gameObject, tweenDuraton, Vector3.zero);
            TweenPosition.Begin(mainPanel.gameObject, tweenDuraton, Vector3.zero);
            showSub = false;
        }
    }

}
