/*
 * Shows one reward row: Init switches on the medal that matches a group number from UIAramReward,
 * sets the group name and rank text, then fills the item slots from the reward's item list.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAramRewardSlot : MonoBehaviour
{
    /// <summary>
    /// 獎牌-鑽石
    /// </summary>
    public GameObject Dimgo;
    /// <summary>
    /// 獎牌-金牌
    /// </summary>
    public GameObject Goldgo;
    /// <summary>
    /// 獎牌-銀牌
    /// </summary>
    public GameObject Silvergo;
    /// <summary>
    /// 獎牌-銅牌
    /// </summary>
    public GameObject Coppergo;
    /// <summary>
    /// 獎牌-PVP獎牌
    /// </summary>
    public GameObject PVPgo;
    public GameObject Endlessgo;
    /// <summary>
    /// 獎勵類型文本
    /// </summary>
    public UILabel groupName;
    /// <summary>
    /// 獎勵排名文本
    /// </summary>
    public UILabel groupRank;
    /// <summary>
    /// 獎勵項
    /// </summary>
    public ItemSlot[] itemSlot;

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="Group">類型</param>
    /// <param name="s_groupRank">排名文本</param>
    /// <param name="items">物品列表</param>
    public void Init(int Group, string s_groupRank, List<Item> items)
    {
        setGroup(Group);
        groupRank.text = s_groupRank;
        setReward(items);
    }

    /// <summary>
    /// 設置獎勵類型
    /// </summary>
    /// <param name="group"></param>
    private void setGroup(int group)
    {
        // Groups 0 to 3 are copper, silver, gold and diamond, 4 is PVP, 5 is the guild and 6 is
        // endless; any other value leaves the medals and name as they were.
        switch (group)
        {
            case 0:
                Coppergo.SetActive(true);
                Silvergo.SetActive(false);
                Goldgo.SetActive(false);
                Dimgo.SetActive(false);
                PVPgo.SetActiveSafe(false);
                Endlessgo.SetActiveSafe(false);
                groupName.text = Localization.Get("UI190081");
                break;
            case 1:
                Coppergo.SetActive(false);
                Silvergo.SetActive(true);
                Goldgo.SetActive(false);
                Dimgo.SetActive(false);
                PVPgo.SetActiveSafe(false);
                Endlessgo.SetActiveSafe(false);
                groupName.text = Localization.Get("UI190082");
                break;
            case 2:
                Coppergo.SetActive(false);
                Silvergo.SetActive(false);
                Goldgo.SetActive(true);
                Dimgo.SetActive(false);
                PVPgo.SetActiveSafe(false);
                Endlessgo.SetActiveSafe(false);
                groupName.text = Localization.Get("UI190083");
                break;
            case 3:
                Coppergo.SetActive(false);
                Silvergo.SetActive(false);
                Goldgo.SetActive(false);
                Dimgo.SetActive(true);
                PVPgo.SetActiveSafe(false);
                Endlessgo.SetActiveSafe(false);
                groupName.text = Localization.Get("UI190084");
                break;
            case 4:
                Coppergo.SetActiveSafe(false);
                Silvergo.SetActiveSafe(false);
                Goldgo.SetActiveSafe(false);
                Dimgo.SetActiveSafe(false);
                PVPgo.SetActiveSafe(true);
                Endlessgo.SetActiveSafe(false);
                groupName.text = Localization.Get("UI230012");
                break;
            case 5:
                Coppergo.SetActiveSafe(false);
                Silvergo.SetActiveSafe(false);
                Goldgo.SetActiveSafe(false);
                // Group 5 reuses the diamond medal, with the guild reward name.
                Dimgo.SetActiveSafe(true);
                PVPgo.SetActiveSafe(false);
                Endlessgo.SetActiveSafe(false);
                groupName.text = Localization.Get("UI190129");
                break;
            case 6:
                Coppergo.SetActiveSafe(false);
                Silvergo.SetActiveSafe(false);
                Goldgo.SetActiveSafe(false);
                Dimgo.SetActiveSafe(false);
                PVPgo.SetActiveSafe(false);
                Endlessgo.SetActiveSafe(true);
                groupName.text = Localization.Get("UI190135");
                break;
        }

    }

    /// <summary>
    /// 設置獎勵物品
    /// </summary>
    /// <param name="items"></param>
    private void setReward(List<Item> items)
    {
        // Items go into slots in order and unused slots are hidden: with 4 slots and 2 items,
        // slots 0 and 1 are shown and slots 2 and 3 hidden; items beyond the slot count are not
        // shown.
        for (int i = 0, imax = itemSlot.Length; i < imax; ++i)
        {
            if (i < items.Count)
            {
                itemSlot[i].SetItem(items[i], false, ItemSlotType.None, true);
                itemSlot[i].Show();
            }
            else
            {
                itemSlot[i].Hide();
            }
        }
    }

}
