/*
 * Lets the player choose which equipment fills the melting slots. Init shares the caller's slot
 * list, so changes made here edit that list in place, and the confirm button hands it back.
 * m_SelectAmount counts selected units per item ID; every slot change goes through SetSelectItem
 * to keep those counts matched. The scrolling grid lists all NewEquip items and shows each item's
 * amount minus its selected count. Clicking a grid icon fills the first empty slot, clicking a
 * slot empties it, and CheckBlackPanel covers the grid once no slot is free.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIMeltingSelect : CUIWindow
{
    /// <summary>
    /// Icons per grid row; each row object holds children named "0" to "5".
    /// </summary>
    const int column            = 6;
    private List<Item> m_SelectList;
    /// <summary>
    /// Item ID to number of its units currently in slots; a grid icon shows Amount minus this
    /// value.
    /// </summary>
    private Dictionary<string, int> m_SelectAmount   = new Dictionary<string, int>();
    private List<Item> m_EquipList                    = new List<Item>();

    public UILoadCommon[] m_IconParents;
    private List<UIEquipment> m_Icons;
    public GameObject[] m_IconSFXs;

    public UIScrollView m_Scroll;
    public UIWrapContent m_Wrap;

    public UIPanel m_BlackPanel;

    public UIButton m_ConfirmButton;

    public void Init(List<Item> EquipList, List<Item> Items, Action<List<Item>> onConfirm) {
        // Kept by reference, so slot edits change the caller's list directly.
        m_SelectList    = Items;
        foreach (Item item in Singleton<MainPlayer>.Instance.GetItemLists()) {
            if (item.Type == ItemType.NewEquip) {
                m_EquipList.Add(item);
            }
        }
        // Same order as the melting window: rank, then UseLevel, then tableID.
        m_EquipList.Sort((x, y) => {
            if (x.iRank == y.iRank) {
                if (x.UseLevel == y.UseLevel) {
                    return x.tableID - y.tableID;
                }
                return x.UseLevel - y.UseLevel;
            }
            return x.iRank - y.iRank;
        });

        // Select List Init
        for (int i = 0; i < m_SelectList.Count; ++i) {
            if (m_SelectList[i] != null) {
                if (!m_SelectAmount.ContainsKey(m_SelectList[i].ID)) {
                    m_SelectAmount.Add(m_SelectList[i].ID, 0);
                }
                ++(m_SelectAmount[m_SelectList[i].ID]);
            }
        }

        CheckBlackPanel();

        // Select Icon
        m_Icons = new List<UIEquipment>(m_IconParents.Length);
        foreach (UILoadCommon IconParent in m_IconParents) {
            m_Icons.Add(IconParent.GetComponentInChildren<UIEquipment>());
        }
        // SetSelectItem takes away the old entry's count and adds the new one, and here both are
        // the same item, so the counts built above stay unchanged. The list must have at least as
        // many entries as m_IconParents.
        for (int i = 0; i < m_Icons.Count; ++i) {
            SetSelectIcon(i, m_SelectList[i]);
        }

        // Equip List
        m_Wrap.maxIndex = 0;
        // minIndex is minus the number of rows less one; with 13 items that is 2 full rows plus 1,
        // so 3 rows and a minIndex of -2.
        m_Wrap.minIndex = - (m_EquipList.Count / column + (m_EquipList.Count % column > 0 ? 1 : 0) - 1);
        m_Scroll.ResetPosition();

        m_Wrap.onInitializeItem = (GameObject grid, int wrapindex, int index) => {
            for (int i = 0; i < column; ++i) {
                Transform child = grid.transform.Find(i.ToString());
                if (child != null) {
                    UIEquipment icon = child.GetComponentInChildren<UIEquipment>();
                    if (icon != null) {
                        // Row indices run 0, -1, -2 downward, so row -2 maps to items 12 to 17;
                        // icons past the list end are hidden.
                        int setIndex = Mathf.Abs(index) * column + i;
                        SetEquipListIcon(setIndex, icon);
                    }
                }
            }
        };
        m_Wrap.Init();

        // Button
        m_ConfirmButton.onClick.Add(new EventDelegate(() => {
            if (onConfirm != null) {
                onConfirm(m_SelectList);
            }
            OnClose();
        }));
    }

    /// <summary>
    /// An index past the list end is ignored; otherwise the old item's count drops by one, the new
    /// item's count rises by one and the slot takes the new item.
    /// </summary>
    private void SetSelectItem(int index, Item item) {
        if (index < m_SelectList.Count) {
            if (m_SelectList[index] != null && m_SelectAmount.ContainsKey(m_SelectList[index].ID)) {
                --(m_SelectAmount[m_SelectList[index].ID]);
            }
            if (item != null) {
                if (!m_SelectAmount.ContainsKey(item.ID)) {
                    m_SelectAmount.Add(item.ID, 0);
                }
                ++(m_SelectAmount[item.ID]);
            }
            m_SelectList[index] = item;
        }
    }

    private void RefreshEquipList() {
        foreach (Transform children in m_Wrap.transform) {
            for (int i = 0; i < column; ++i) {
                Transform child = children.transform.Find(i.ToString());
                if (child != null) {
                    UIEquipment icon = child.GetComponentInChildren<UIEquipment>();
                    if (icon != null) {
                        RefreshEquip(icon);
                    }
                }
            }
        }
    }

    /// <summary>
    /// With Amount 3 and 3 units selected, the label reads "x0" and the icon switches to the
    /// eSelect look; any other remainder uses eNormal.
    /// </summary>
    private void RefreshEquip(UIEquipment icon) {
        if (icon != null) {
            UILabel amount = icon.transform.parent.Find("Amount/Label").GetComponent<UILabel>();
            if (icon.Equipment != null) {
                int refreshValue    = 0;
                if (m_SelectAmount.ContainsKey(icon.Equipment.ID)) {
                    refreshValue    = m_SelectAmount[icon.Equipment.ID];
                }
                int value           = icon.Equipment.Amount - refreshValue;
                amount.text         = "x" + value.ToString();
                if (value == 0) {
                    icon.SetType(UIEquipment.EType.eSelect);
                } else {
                    icon.SetType(UIEquipment.EType.eNormal);
                }
            } else {
                amount.text     = string.Empty;
            }
        }
    }

    private void SetEquipListIcon(int index, UIEquipment ui) {
        // 有資料
        if (index < m_EquipList.Count) {
            ui.SetEquipment(m_EquipList[index], m_EquipList[index].UseLevel, new EventDelegate(() => {
                if (m_EquipList[index] != null) {
                    int refreshValue = 0;
                    if (m_SelectAmount.ContainsKey(m_EquipList[index].ID)) {
                        refreshValue    = m_SelectAmount[m_EquipList[index].ID];
                    }
                    // Clicks are ignored once every unit of the item is already in a slot.
                    if (m_EquipList[index].Amount - refreshValue <= 0) {
                        return;
                    }
                }
                // When no slot is free the click does nothing; the black panel normally blocks the
                // grid in that state anyway.
                int emptyIndex = FindEmptyIndex();
                if (emptyIndex != -1) {
                    SetSelectIcon(emptyIndex, m_EquipList[index]);
                    RefreshEquip(ui);
                    CheckBlackPanel();
                }
            }));
            ui.SetType(UIEquipment.EType.eNormal);
        } else {// 沒資料
            // Grid cells past the end of the list lose their click handler and are hidden.
            ui.ClearClickEvent();
            ui.SetType(UIEquipment.EType.eHide);
        }
        RefreshEquip(ui);
    }

    private void SetSelectIcon(int index, Item item) {
        int itmeLevel   = 0;
        if (item != null) {
            itmeLevel = item.UseLevel;
        }

        SetSelectItem(index, item);

        // A filled slot empties itself on click; an empty slot's handler does nothing.
        m_Icons[index].SetEquipment(item, itmeLevel, new EventDelegate(() => {
            if (item != null) {
                CancelSelectIcon(index);
                CheckBlackPanel();
            }
        }));
        if (item != null) {
            m_Icons[index].SetType(UIEquipment.EType.eNormal);
        } else {
            m_Icons[index].SetType(UIEquipment.EType.eHide);
        }
    }

    /// <summary>
    /// The whole grid is refreshed because the grid icon showing the removed item is not known
    /// here.
    /// </summary>
    private void CancelSelectIcon(int index) {
        SetSelectItem(index, null);
        m_Icons[index].ClearClickEvent();
        m_Icons[index].SetType(UIEquipment.EType.eHide);
        // Update Equip List
        RefreshEquipList();
    }

    private int FindEmptyIndex() {
        for (int i = 0; i < m_SelectList.Count; ++i) {
            if (m_SelectList[i] == null) {
                return i;
            }
        }
        return -1;
    }
    
    private void CheckBlackPanel() {
        int emptyIndex = FindEmptyIndex();
        // The grid scrolls only while a slot is free and the items fill more rows than the row
        // objects minus one; with 5 row objects that means more than 24 items.
        m_Scroll.enabled = (emptyIndex != -1 && m_EquipList.Count > (m_Wrap.transform.childCount - 1) * column);
        m_BlackPanel.gameObject.SetActiveSafe(emptyIndex == -1);
    }

    public override void Initialize()
    {
        foreach (GameObject item in m_IconSFXs) {
            item.SetActiveSafe(false);
        }

        // The black panel is drawn above the scroll list so it covers it once all slots are full.
        m_Scroll.panel.depth    = Depth + 1;
        m_BlackPanel.depth      = Depth + 2;
    }
    
    public override string GetPath()
    {
        return "UILocal/Prefabs/UIMeltingSelect";
    }

    public override bool OnUndo() {
        OnClose();
        return true;
    }
}
