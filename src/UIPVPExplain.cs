/*
 * Rules window for the arena: it lists reward items as rows under a grid, shows the rank labels
 * its opener sets, and closes from its button or the back action. Init sorts the items by type and
 * adds one PVPRewardItem row for each. An empty list or a missing row prefab leaves the grid
 * empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPVPExplain : CUIWindow
{
    public UILabel historyRanklb;
    public UILabel getCoinlb;
    public UILabel getGemlb;
    public UILabel getPVPcoinlb;
    public UILabel nowRanklb;
    public UIGrid cugrid;
    public UIPanel scP;
    public UIButton ColseBtn;
    private GameObject ItemPrefab;

    public void Init(List<Item> itemlist)
    {
        Algorithms.SortList.Sort<Item, ItemType>(itemlist, (Func<Item, ItemType>)(x => x.Type));
        if (itemlist.Count <= 0)
            return;
        ItemPrefab = Resources.Load("UILocal/Prefabs/PVP/PVPRewardItem") as GameObject;
        if (!(ItemPrefab != null))
            return;
        for (int index = 0; index < itemlist.Count; ++index)
        {
            PVPRewardItem component = NGUITools.AddChild(cugrid.gameObject, ItemPrefab).GetComponent<PVPRewardItem>();
            component.Init(itemlist[index]);
        }
        cugrid.Reposition();
    }

    public override void Initialize()
    {
        this.ColseBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(((CUIWindow)this).OnClose)));
        // Keeps the scroll panel one step above this window's depth so the rows draw on top.
        this.scP.depth = this.Depth + 1;
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/PVP/UIPVPExplain";
    }

    public override bool OnUndo()
    {
        this.OnClose();
        return true;
    }
}
