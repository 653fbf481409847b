/*
 * Renders one rune item as a name plus stat rows, where each stored stat value is divided by 100
 * for display. SetItem either hides the item area for a null item or fills the slot and rows; in
 * Attr mode it hides the button and writes signed differences against a compare item into the rows
 * from index 2 on. Start routes the button's click to whatever onclick holds at click time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class UIBlock_Rune : MonoBehaviour
{
    public Action onclick;
    public GameObject broad;
    public ItemSlot m_MainItem;
    public UILabel m_LbItemName;
    public List<UILabel> m_LbItemAttr = new List<UILabel>();
    public UILabel m_LbOther;
    public UIButton m_Btn;
    // Use this for initialization
    void Start()
    {
        // Clearing first leaves exactly one handler on the button, even if others were added
        // before.
        m_Btn.onClick.Clear();
        m_Btn.onClick.Add(new EventDelegate(() =>
        {
            onclick();
        }));
    }

    public void SetItem(Item _item, RuneBlockType _type = RuneBlockType.Button, Item _compareitem = null)
    {
        if (_item == null)
        {
            broad.SetActiveSafe(false);
            m_LbOther.gameObject.SetActiveSafe(true);
            return;
        }
        m_MainItem.SetItem(_item, false, ItemSlotType.None, false);
        m_LbItemName.text = m_MainItem.m_item.Name;
        int i = 0;
        // Rows follow the order GetAttr yields, and i still advances when no label is left, so
        // extra stats are dropped.
        foreach (var kvp in m_MainItem.m_item.GetAttr(0, false))
        {
            if (m_LbItemAttr.Count > i)
                m_LbItemAttr[i].text = $"[FFE300]{CommonData.Instance.ItemAttrToString(kvp.Key)}[-] +[FFFFFF]{kvp.Value * 0.01f}[-] ";
            i++;
        }
        if (_type == RuneBlockType.Attr)
        {
            m_Btn.gameObject.SetActiveSafe(false);
            if (_compareitem == null)
            {
                m_LbItemAttr[2].text = string.Empty;
                m_LbItemAttr[3].text = string.Empty;
            }
            else
            {
                int n = 0;
                foreach (var kvp in _item.GetAttr(0, false))
                {
                    // Zero-valued stats get a blank diff row and still advance n, so the diff rows
                    // stay in line with the stat rows.
                    if (kvp.Value==0)
                    {
                        if (m_LbItemAttr.Count > n + 2)
                            m_LbItemAttr[n + 2].text = string.Empty;
                        n++;
                        continue;
                    }
                    // Worked example: a stat of 150 against a compare value of 100 gives jc 50,
                    // shown as green " +0.5"; if the compare item lacks the stat, the full 150
                    // counts as the gain and shows as green +1.5.
                    int jc = kvp.Value;
                    
                    if (_compareitem.GetAttr(0, false).ContainsKey(kvp.Key))
                    {
                        jc = kvp.Value - _compareitem.GetAttr(0, false)[kvp.Key];
                    }
                    if (m_LbItemAttr.Count > n + 2)
                    {
                        // A zero difference counts as a gain and gets a green plus sign.
                        if (jc >= 0)
                        {
                            m_LbItemAttr[n + 2].text = " [00FF00]+" + (jc * 0.01f).ToString();
                        }
                        else
                        {
                            m_LbItemAttr[n + 2].text = " [FF0000]" + (jc * 0.01f).ToString();
                        }
                    }
                    n++;
                }
            }

        }
        else
            m_Btn.gameObject.SetActiveSafe(true);
    }

    /// <summary>
    /// Matches the null-item state that SetItem sets; showMainBroad reverses it.
    /// </summary>
    public void hideMainBroad()
    {
        broad.gameObject.SetActiveSafe( false);
        m_LbOther.gameObject.SetActiveSafe(true);
    }

    public void showMainBroad()
    {

        broad.gameObject.SetActiveSafe( true);
        m_LbOther.gameObject.SetActiveSafe(false);
    }
}
