/*
 * Lists the equipment a player owns for one slot of a hero, with the equipped item first, and
 * shows details for the item the player picks. Init stores the hero, slot and callback, then calls
 * Refresh. Refresh rebuilds ItemList and points the wrap-content callback at it, so each visible
 * row reads from that shared list. SetItemInfo fills the side panel and rewires the sell and
 * detail buttons for the chosen item. The sell, detail and recommend windows call back into
 * Refresh or edit ItemList directly, so the list is rebuilt or trimmed while the window stays
 * open.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class UIHeroPartList : CUIWindow
{
    public UIButton CloseButton;

    /// <summary>
    /// Number of items per wrap row, used when turning the item count into a row count for the wrap
    /// range and the scroll check.
    /// </summary>
    const int column = 1;

    Action OnFinished;

    Hero MainHero;
    int HeroPart;
    Item EquipedItem;
    /// <summary>
    /// Read once in Init from the equipped item and passed unchanged to every row.
    /// </summary>
    int EnchanceLevel = 0;

    public UILoadCommon ItemIconParent;
    UIEquipment ItemIcon;

    public UILabel ItemName;
    public UILabel ItemAmount;
    public UILabel ItemLevel;
    public UILabel ItemAttr;

    public UILabel ItemMoney;

    public UIButton SellButton;
    public UIButton DeatilButton;

    public UIButton RecommandButton;
    public GameObject RecommandHint;

    public UIScrollView m_Scroll;
    public UIWrapContent m_Wrap;

    public UILabel NoEquipLabel;

    /// <summary>
    /// Rows shown by the wrap content, sorted; index 0 holds the equipped item when one exists.
    /// </summary>
    List<PartItem> ItemList = new List<PartItem>();

    /// <summary>
    /// Must run after Initialize, since it needs ItemIconParent's child icon and sets up the list
    /// and wrap immediately.
    /// </summary>
    public void Init(Hero hero, int part, Action onFinished)
    {
        ItemIcon = ItemIconParent.GetComponentInChildren<UIEquipment>();

        MainHero = hero;
        HeroPart = part;
        OnFinished = onFinished;

        EquipedItem = MainHero.m_listParts[HeroPart].GetItem();
        if (EquipedItem != null)
        {
            EnchanceLevel = EquipedItem.EnchanceLevel;
        }

        Refresh();
        m_Wrap.Init();

        Singleton<CUIManager>.Instance.SetSoftClipSfx(m_Scroll.GetComponent<UIPanel>(), this);

        // On click, the recommend button looks for an item to preview, trying each part key in
        // order and taking the first non-zero ID. Recommendations tied to the hero's level are
        // tried before base part items.
        RecommandButton.onClick.Add(new EventDelegate(delegate
        {
            int itemID = 0;

            if (itemID == 0)
            {
                foreach(var mShowRecommandItemKey in MainHero.m_HeroParts.m_dictParts[HeroPart])
                {
                    itemID = CommonData.Instance.GetHeroRecommandItem(mShowRecommandItemKey, MainHero.m_iLevel);
                    
                    if (itemID != 0)
                    {
                        break;
                    }
                }
            }
            
            if (itemID == 0)
            {
                foreach (var mHeroPart in MainHero.m_HeroParts.m_dictParts[HeroPart])
                {
                    itemID = CommonData.Instance.GetHeroBasePartItem(mHeroPart);
                    if (itemID != 0)
                    {
                        break;
                    }
                }
            }

            if (itemID != 0)
            {
                var item = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIItemOnDetail");
                if (item != null)
                {
                    var ctrl = item.GetComponent<UIItemOnDetail>();
                    ctrl.SetMainItem(new Item(itemID, 1));

                    // Refresh runs when the preview closes so the list matches the player's
                    // inventory again.
                    ctrl.onClose.Add(Refresh);
                }
            }
        }));
    }

    /// <summary>
    /// Rebuilds ItemList from the player's inventory for this hero and slot, then resets the wrap
    /// so rows rebind to the new list.
    /// </summary>
    void Refresh()
    {
        //先获取物品列表
        List<Item> list = Singleton<MainPlayer>.Instance.GetPartEquipList(MainHero.m_iHeroID, HeroPart);

        // Read again here because the equipped item may have changed since Init.
        EquipedItem = MainHero.m_listParts[HeroPart].GetItem();
        ItemList.Clear();
        foreach (Item it in list)
        {
            // The equipped entry is left out here by ID and added back at index 0 further down, so
            // it is not listed twice.
            if(EquipedItem == null || it.ID != EquipedItem.ID)
            {
                ItemList.Add(new PartItem(it, MainHero.MainItemAttr(), MainHero.m_iLevel));
            }
        }
        ItemList.Sort();

        // Items named as targets by the new-player guide are moved to the front in the guide's
        // order. Walking the matches backwards and inserting each at 0 keeps that order: matches
        // A, B end up as A, B, then the rest.
        var strTargetList = Singleton<NewGuide>.Instance.GetTypeTargetValue("HeroItem");
        if (strTargetList.Count > 0)
        {
            var m_strNewList = new List<PartItem>();
            for (var i = 0; i < strTargetList.Count; i++)
            {
                for (var j = 0; j < ItemList.Count; j++)
                {
                    if (ItemList[j].m_Item.ID.ToString() == strTargetList[i])
                    {
                        m_strNewList.Add(ItemList[j]);
                        break;
                    }
                }
            }

            for (var i = m_strNewList.Count - 1; i >= 0; i--)
            {
                if (ItemList.Remove(m_strNewList[i]))
                {
                    ItemList.Insert(0, m_strNewList[i]);
                }
            }

        }





        //放到前面
        if (EquipedItem != null)
        {
            // Inserted after the guide reordering, so the equipped item ends up ahead of the guide
            // targets. The side panel starts on it, with sell hidden and detail shown.
            ItemList.Insert(0, new PartItem(EquipedItem, MainHero.MainItemAttr(), MainHero.m_iLevel));
            SetItemInfo(false, true, 0, EquipedItem, MainHero.m_listParts[HeroPart].m_iLevel);
        }
        NoEquipLabel.gameObject.SetActiveSafe(ItemList.Count == 0);

        Item RecommendItem = null;

        m_Wrap.maxIndex = 0;
        // Wrap indices run from 0 down to minIndex, one per row. With column 1 and 5 items this is
        // -(5 + 0 - 1) = -4, giving rows 0 to -4.
        m_Wrap.minIndex = -(ItemList.Count / column + (ItemList.Count % column > 0 ? 1 : 0) - 1);
        m_Scroll.ResetPosition();

        // Scrolling is on only when the items fill the pooled children. With 6 children and column
        // 1, at least 5 items are needed.
        m_Scroll.enabled = ItemList.Count >= (m_Wrap.transform.childCount - 1) * column;

        m_Wrap.onInitializeItem = delegate(GameObject go, int wrapindex, int index)
        {

            UIHeroItem hero_item = go.GetComponentInChildren<UIHeroItem>();

            // Wrap indices are zero or negative, so the absolute value gives the ItemList
            // position: index -3 maps to item 3.
            int iconIndex = Mathf.Abs(index);
            Item item = null;
            if (iconIndex < ItemList.Count)
            {
                item = ItemList[iconIndex].m_Item;
            }

				
            UIHeroItem.State state = UIHeroItem.State.Normal;
            // Row 0 shows the Equiped state when an item is equipped, because Refresh put that
            // item first.
            if (iconIndex == 0)
            {
                if (RecommendItem != null)
                {
                    state = UIHeroItem.State.Recommend;
                }
                else if (EquipedItem != null)
                {
                    state = UIHeroItem.State.Equiped;
                }
            }
            if (iconIndex == 1 && RecommendItem != null && EquipedItem != null)
            {
                state = UIHeroItem.State.Equiped;
            }

            hero_item.Init(MainHero, EquipedItem, item, HeroPart, EnchanceLevel, state,
             delegate(Item it)
             {
                 // Selecting a row shows its info, with sell offered only for Normal rows and
                 // detail hidden for Recommend rows. iconIndex is passed so a later sale can
                 // remove this row.
                 SetItemInfo(state == UIHeroItem.State.Normal, state != UIHeroItem.State.Recommend, iconIndex, it, 0);
             }, delegate()
             {
                 // The row's second callback closes this window, then runs the caller's completion
                 // action.
                 OnClose();
                 if (OnFinished != null)
                 {
                     OnFinished();
                 }
             });
        };

        m_Wrap.Reset();

        RecommandHint.SetActiveSafe(Singleton<MainPlayer>.Instance.IsHeroEquipRecommandHint(MainHero.m_iHeroID, HeroPart));
    }

    /// <summary>
    /// Fills the side panel for item and rebinds both buttons. Clearing onClick first stops
    /// handlers from earlier selections from piling up. A null item leaves the panel unchanged.
    /// </summary>
    void SetItemInfo(bool showSell, bool showDetail, int index, Item item, int level)
    {
        if (item == null)
        {
            return;
        }

        ItemIcon.SetEquipment(item, MainHero.m_iLevel);
        ItemIcon.SetType(UIEquipment.EType.eNormal);

        ItemName.text = item.TitleName + "\n" + item.ColorName;
        // The localized template holds an %amount placeholder that is replaced with the player's
        // current count of this ID.
        ItemAmount.text = Localization.Get("UI80016").Replace("%amount", Singleton<MainPlayer>.Instance.GetItemAmountByID(item.ID).ToString());
        ItemLevel.text = Localization.Get("UI80017") + item.UseLevel.ToString();
        ItemAttr.text = item.AttrString("[382300]", "[923800]", "[923800]", true);
        ItemMoney.text = item.Price.ToString();

        SellButton.gameObject.SetActiveSafe(showSell);
        SellButton.onClick.Clear();
        SellButton.onClick.Add(new EventDelegate(delegate
        {
            if (item != null)
            {
                int amount = Singleton<MainPlayer>.Instance.GetItemAmountByID(item.ID);
                // Amount is set to the count held now so the sell window starts from the current
                // stock.
                item.Amount = amount;
                var go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIItemOnSell");
                var ctrl = go.GetComponent<UIItemOnSell>();
                ctrl.SetItem(item);

                // After the sell window finishes, a changed count either updates the label or,
                // when none are left, clears the panel and drops the row. The row is kept when it
                // is the equipped item at index 0.
                ctrl.callback = delegate()
                {
                    int newAmount = Singleton<MainPlayer>.Instance.GetItemAmountByID(item.ID);
                    if (amount != newAmount)
                    {

                        if (newAmount == 0)
                        {
                            if(EquipedItem == null || index != 0)
                            {
                                ClearItemInfo();
                                ItemList.RemoveAt(index);
                                m_Wrap.Reset();
                            }
                        }
                        else
                        {
                            ItemAmount.text = Localization.Get("UI80016").Replace("%amount", newAmount.ToString());
                        }
                        SellButton.gameObject.SetActiveSafe(newAmount != 0);
                    }
                };
            }       
        }));

        DeatilButton.gameObject.SetActiveSafe(showDetail);
        DeatilButton.onClick.Clear();
        DeatilButton.onClick.Add(new EventDelegate(delegate
        {
            if (item != null)
            {
                var go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIItemOnDetail");
                if (go != null)
                {
                    var ctrl = go.GetComponent<UIItemOnDetail>();
                    ctrl.SetMainItem(item);

                    // As with the recommend preview, Refresh rebuilds the list once the detail
                    // window closes.
                    ctrl.onClose.Add(Refresh);
                }
            }
        }));
    }

    /// <summary>
    /// Empties the side panel; used when the shown item has been sold out.
    /// </summary>
    void ClearItemInfo()
    {
        ItemIcon.SetType(UIEquipment.EType.eEmpty);

        ItemName.text = string.Empty;
        ItemAmount.text = string.Empty;
        ItemLevel.text = string.Empty;
        ItemAttr.text = string.Empty;
        ItemMoney.text = string.Empty;
    }


    public override void Initialize()
    {
        CloseButton.onClick.Add(new EventDelegate(OnClose));
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            // The scroll panel draws one depth above the window's own panel, so the list renders
            // over the window background.
            m_Scroll.GetComponent<UIPanel>().depth = panel.depth + 1;
        }
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIHeroPartList";
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    /// <summary>
    /// A list entry with its sort key: items the hero can equip come first, then higher power,
    /// attack, defence and heal values.
    /// </summary>
    public class PartItem : IComparable
    {
        public Item m_Item = null;
        public bool m_bCanEquip = false;

        public ItemAttribute m_MainAttr = ItemAttribute.Str;

        public PartItem(Item item, ItemAttribute attr, int hero_level = 0)
        {
            m_Item = item;
            m_MainAttr = attr;
            // Equippable when the hero's level is at least the item's use level; with the default
            // hero_level of 0, only items with use level 0 or below qualify.
            m_bCanEquip = hero_level >= m_Item.UseLevel;
        }

        public int CompareTo(object obj)
        {
            PartItem item = obj as PartItem;

            if (m_bCanEquip != item.m_bCanEquip)
            {
                if (m_bCanEquip)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }

            // Subtracting this item's value from the other's sorts higher values first. If this
            // item has power 100 and the other 150, the result is 50 and this item sorts after.
            int value = item.m_Item.GetPowerValue(item.m_MainAttr) - m_Item.GetPowerValue(m_MainAttr);
            if (value != 0)
            {
                return value;
            }

            value = item.m_Item.GetATKValue(item.m_MainAttr) - m_Item.GetATKValue(m_MainAttr);
            if (value != 0)
            {
                return value;
            }

            value = item.m_Item.GetDEFValue(item.m_MainAttr) - m_Item.GetDEFValue(m_MainAttr);
            if (value != 0)
            {
                return value;
            }

            value = item.m_Item.GetHEALValue(item.m_MainAttr) - m_Item.GetHEALValue(m_MainAttr);
            if (value != 0)
            {
                return value;
            }

            return 0;
        }
    }
}
