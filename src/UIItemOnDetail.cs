/*
 * Item detail window that stacks up to three sections under the main item: places that drop it,
 * items it combines into, and heroes who can use it. SetMainItem picks the sections from the item
 * type. MakeBlock then lays them out from the top, starting at the equip sprite's original
 * position. Each section spawns entry prefabs in two columns under ScrollBroad and grows its
 * background sprite by 60 per added row. The click collider is then stretched over everything
 * placed. Closing clears the raid target that a drop entry may have set on BattleInfo.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIItemOnDetail : CUIWindow
{
    public Action callback;
    public UIButton Btn_Close;
    public UILabel Label_Equip;
    public UILabel Label_Hero;
    public UILabel Label_From;
    public UILabel Label_Descript;
    public UISprite Sprite_Equip;
    public UISprite Sprite_Hero;
    public UISprite Sprite_From;
    public ItemSlot Main_Item;
    private Item m_Item;
    public GameObject ScrollBroad;
    public UIPanel scrollpanel;
    public BoxCollider boxclick;
    private List<int> CombinEquipment = new List<int>();
    private List<int> UsedHero = new List<int>();
    private List<int> DropPlace = new List<int>();
    /// <summary>
    /// Sections to build, filled by SetMainItem and read by MakeBlock.
    /// </summary>
    private List<ItemDetailType> BlockControler = new List<ItemDetailType>();
    private string ItemID;
    private int ItemTableID;
    /// <summary>
    /// Offsets are set in Initialize. blocklocate is the first section's top, blockshift is the gap
    /// between sections, shiftdown is one 60-unit row and item2shift is the right column. The rest
    /// offset entries and titles inside a section.
    /// </summary>
    private Vector3 blocklocate;
    private Vector3 blockshift;
    private Vector3 placeaddtionshift;
    private Vector3 item1baseshift;
    private Vector3 item2shift;
    private Vector3 shiftdown;
    private Vector3 blocknameshift;

    public override void Initialize()
    {
        blocklocate = Sprite_Equip.transform.localPosition;
        blockshift = new Vector3(0, -130);
        item1baseshift = new Vector3(38, -38);
        item2shift = new Vector3(252, 0);
        shiftdown = new Vector3(0, -60);
        blocknameshift = new Vector3(248, 24);
        placeaddtionshift = new Vector3(24, -28);

        gameObject.transform.localPosition = new Vector3(120, -30);
        Main_Item.ItemAmount.text = string.Empty;
        Label_Equip.text = Localization.Get("UI50008");
        Label_Hero.text = Localization.Get("UI50009");
        Label_From.text = Localization.Get("UI50010");
        // ScrollBroad's panel is drawn one depth above the window, so the spawned entries show on
        // top of it.
        ScrollBroad.GetComponent<UIPanel>().depth = GetComponent<UIPanel>().depth + 1;
        Btn_Close.onClick.Clear();
        Btn_Close.onClick.Add(new EventDelegate(delegate { OnUndo(); }));
    }

    public void SetMainItem(Item _item)
    {
        Main_Item.SetItem(_item);
        Main_Item.ItemAmount.text = string.Empty;
        ItemID = _item.ID;
        ItemTableID = _item.tableID;
        m_Item = _item;
        switch (_item.Type)//判断需要添加的区块类型
        {
            case ItemType.Equip:
                BlockControler.Add(ItemDetailType.Item);
                BlockControler.Add(ItemDetailType.Hero);
                BlockControler.Add(ItemDetailType.Place);
                break;
            case ItemType.Scroll:
            case ItemType.Chip:
                BlockControler.Add(ItemDetailType.Item);
                BlockControler.Add(ItemDetailType.Place);
                break;
            case ItemType.Orb:
            case ItemType.Consumables:
                BlockControler.Add(ItemDetailType.Item);
                BlockControler.Add(ItemDetailType.Place);
                break;
            // NewEquip gets no combine section, while Equip and any unlisted type get all three
            // sections.
            case ItemType.NewEquip:
                BlockControler.Add(ItemDetailType.Hero);
                BlockControler.Add(ItemDetailType.Place);
                break;
            default:
                BlockControler.Add(ItemDetailType.Item);
                BlockControler.Add(ItemDetailType.Hero);
                BlockControler.Add(ItemDetailType.Place);
                break;
        }
        MakeBlock();
    }
    
    /// <summary>
    /// The places section is laid out first, then combine items, then heroes. Each one starts where
    /// the previous one left _locate, and a missing section hides its sprite and title.
    /// </summary>
    private void MakeBlock()
    {
        Vector3 _locate = blocklocate;
        if (BlockControler.Contains(ItemDetailType.Place))
        {          
            Sprite_From.transform.localPosition = _locate;
            Label_From.transform.localPosition = _locate + blocknameshift;
            // Drop rows are two shiftdowns apart, so the added height is always an odd number of
            // 60-unit rows. With 0 to 2 places, (count-1)/2 truncates to 0 and gives 1 row; 3
            // places give 3 rows.
            int addline = (SetCanDropPlace(_locate) - 1) / 2;
            addline *= 2;
            addline++;
            Sprite_From.height += addline*60;
            // _locate moves down by those rows plus the section gap, so the next section starts
            // below this one.
            _locate = _locate+addline* shiftdown + blockshift;
        }
        else
        {
            Sprite_From.gameObject.SetActiveSafe(false);
            Label_From.gameObject.SetActiveSafe(false);
        }


        if (BlockControler.Contains(ItemDetailType.Item))
        {
            Sprite_Equip.transform.localPosition = _locate;
            Label_Equip.transform.localPosition = _locate + blocknameshift;
            // One row per pair, with no padding row. 1 or 2 entries add nothing, 3 or 4 add 60 and
            // 5 adds 120. With no entries, -1/2 truncates to 0, so the sprite keeps its base
            // height.
            int addline = (SetCanCombineEquipmenet(_locate) - 1) / 2;
            Sprite_Equip.height += addline * 60;
            _locate = _locate + addline * shiftdown + blockshift;            
        }
        else
        {
            Sprite_Equip.gameObject.SetActiveSafe(false);
            Label_Equip.gameObject.SetActiveSafe(false);
        }

        
        if (BlockControler.Contains(ItemDetailType.Hero))
        {
            Sprite_Hero.transform.localPosition = _locate;
            Label_Hero.transform.localPosition = _locate + blocknameshift;
            int addline = (SetCanUseHero(_locate) - 1) / 2;
            Sprite_Hero.height += addline * 60;
            // The next position works the same as in the other sections: added rows, then the
            // section gap.
            _locate += addline * shiftdown;
            _locate += blockshift;
        }
        else
        {
            Sprite_Hero.gameObject.SetActiveSafe(false);
            Label_Hero.gameObject.SetActiveSafe(false);
        }

        // The collider grows by the absolute y of the final layout position, and its center moves
        // to half that y.
        boxclick.size = new Vector3(boxclick.size.x, boxclick.size.y + Math.Abs(_locate.y));
        boxclick.center = new Vector3(boxclick.center.x, _locate.y / 2);
        Singleton<CUIManager>.Instance.SetSoftClipSfx(scrollpanel, this, true);
    }

    /// <summary>
    /// Spawns one item entry for each id from GetCombineEquipment. Even indices go in the left
    /// column and odd ones are shifted right, and each pair sits one shiftdown lower. The returned
    /// count includes entries whose prefab failed to load.
    /// </summary>
    private int SetCanCombineEquipmenet(Vector3 _locate)
    {
        CombinEquipment = CommonData.Instance.GetCombineEquipment(ItemTableID);
        int _count = 0;
        if (CombinEquipment.Count != 0)
        {
            foreach (int itemid in CombinEquipment)
            {
                GameObject o = NGUITools.AddChild(ScrollBroad, Resources.Load("UILocal/Prefabs/BackPack/UIBlock_Item") as GameObject);
                if (o != null)
                {
                    o.transform.localScale = new Vector3(1, 1);
                    UIBlock_Item script = o.GetComponent<UIBlock_Item>();
                    script.SetItem(itemid);
                    // Index 3 lands in row 1 of the right column: _locate + item1baseshift +
                    // (0,-60) + (252,0).
                    int _arraylinbe = _count / 2;
                    if (_count % 2 == 0)
                    {
                        o.transform.localPosition = _locate + item1baseshift + _arraylinbe * shiftdown;
                    }
                    else
                    {
                        o.transform.localPosition = _locate + item1baseshift + _arraylinbe * shiftdown + item2shift;
                    }
                }
                _count++;
            }
        }
        Debug.Log("CombinEquipment = " + _count);
        return _count;
    }

    private int SetCanUseHero(Vector3 _locate)
    {
        // NewEquip items look up usable heroes by iNewEquipType; every other item uses its table
        // id.
        if (m_Item.Type == ItemType.NewEquip)
        {
            UsedHero = CommonData.Instance.GetCanUseHero(m_Item.iNewEquipType);
        }
        else
        {
            UsedHero = CommonData.Instance.GetCanUseHero(ItemTableID);
        }
        int _count = 0;
        if (UsedHero.Count != 0)
        {
            foreach (int heroid in UsedHero)
            {
                // Each value packs a hero id and a rank as id*100+rank, so 1203 is hero 12 at rank
                // 3. Heroes whose InHeroUI is 0 are skipped and not counted.
                if (CommonData.Instance.mHeroTable.GetValue<int>(heroid/100, "InHeroUI") == 0) continue;

                GameObject o = NGUITools.AddChild(ScrollBroad, Resources.Load("UILocal/Prefabs/BackPack/UIBlock_Hero") as GameObject);
                if (o != null)
                {
                    o.transform.localScale = new Vector3(1, 1);
                    UIBlock_Hero script = o.GetComponent<UIBlock_Hero>();
                    script.SetHero(heroid/100 , heroid%100);
                    int _arraylinbe = _count / 2;
                    if (_count % 2 == 0)
                    {
                        o.transform.localPosition = _locate + item1baseshift + _arraylinbe * shiftdown;
                    }
                    else
                    {
                        o.transform.localPosition = _locate + item1baseshift + _arraylinbe * shiftdown + item2shift;
                    }
                }
                _count++;
            }
        }
        Debug.Log("CanUseHero = " + _count);
        return _count;
    }

    /// <summary>
    /// Only an item with a positive DropItemID lists drop stages. Any other item shows its
    /// localized description and returns 0. Place rows are two shiftdowns apart, which matches the
    /// odd row count MakeBlock adds.
    /// </summary>
    private int SetCanDropPlace(Vector3 _locate)
    {
        int _count = 0;
        if (m_Item.DropItemID > 0)
        {
            Label_Descript.text = string.Empty;
            DropPlace = CommonData.Instance.GetDropPlaceByItem(m_Item.DropItemID);
            if (DropPlace.Count != 0)
            {
                foreach (int _stageid in DropPlace)
                {
                    GameObject o = NGUITools.AddChild(ScrollBroad, Resources.Load("UILocal/Prefabs/BackPack/UIBlock_Level") as GameObject);
                    if (o != null)
                    {
                        o.transform.localScale = new Vector3(1, 1);
                        UIBlock_Level script = o.GetComponent<UIBlock_Level>();
                        script.SetLevel(m_Item.ID, _stageid);
                        int _arraylinbe = _count / 2;
                        if (_count % 2 == 0)
                        {
                            o.transform.localPosition = _locate + item1baseshift + _arraylinbe * shiftdown * 2 + placeaddtionshift;
                        }
                        else
                        {
                            o.transform.localPosition = _locate + item1baseshift + _arraylinbe * shiftdown * 2 + item2shift + placeaddtionshift;
                        }
                    }
                    _count++;
                    // Stops after the third stage, even when more are listed.
                    if (_count >= 3) break;
                }
            }
        }
        else
        {
            Label_Descript.text = Localization.Get(m_Item.Descript);
        }
        Debug.Log("CanDropPlace = " + _count);
        return _count;
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/BackPack/UIItemOnDetail";
    }

    public override bool OnUndo()
    {
        if (callback != null)
        {
            callback();
        }
        // Clears the raid target item and amount that UIBlock_Level.OnGo sets when a battle starts
        // from a drop entry.
        Singleton<BattleInfo>.Instance.RaidsTargetItem = null;
        Singleton<BattleInfo>.Instance.RaidsTargetItemAmount = 0;
        OnClose();
        return true;
    }
}
