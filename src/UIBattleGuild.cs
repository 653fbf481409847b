/*
 * Guild dungeon list. Awake creates the slots. Start merges the table's dungeon IDs with the
 * server entries in instancelist through getGuildInstance, then draws slot i from instancedata[i].
 * Each slot also gets a callback that rebuilds and redraws every slot. Start then shows any
 * pending guild dungeon rewards once and empties that pending list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GLib;

public class UIBattleGuild : MonoBehaviour
{
    public UIGrid grid;
    public List<object> instancelist = new List<object>();
    public List<object> instanceimfor = new List<object>();
    private List<object> instancedata = new List<object>();
    public List<UIBattleGuildSlot> guildLevelList = new List<UIBattleGuildSlot>();
    public int state;

    void Awake()
    {
        // Creates m_iRows - 1 slots. Start pairs slot i with instancedata[i], so this count must
        // match the number of IDs from GetIDList.
        for (int i = 0; i < CommonData.Instance.mGuildLevelTable.m_iRows - 1; i++)
        {

            GameObject slot = NGUITools.AddChild(grid.gameObject, Resources.Load("UILocal/Prefabs/Battle/UIBattleGuildSlot") as GameObject);
            guildLevelList.Add(slot.GetComponent<UIBattleGuildSlot>());
        }
    }

    void Start()
    {
        // instancedata has to be built before the slot loop indexes it.
        getGuildInstance(instancelist);


        // Slot panels sit 3 and 4 depth steps above this panel so they draw on top; for example,
        // base depth 10 gives 13 and 14.
        int basedepth = GetComponent<UIPanel>().depth;
        for (int i = 0; i < guildLevelList.Count; i++)
        {
            UIBattleGuildSlot single = guildLevelList[i];
            Dictionary<string, object> data = new Dictionary<string, object>();
            data = instancedata[i] as Dictionary<string, object>;
            single.panel2.depth = basedepth + 3;
            single.panel3.depth = basedepth + 4;
            SetSlot(single, data);
            single.GetImfor(instanceimfor);
            // Replaces instancelist with the slot's updatelist and redraws every slot from it.
            single.updateInstanceList = () =>
            {
                instancelist = single.updatelist;
                getGuildInstance(instancelist);
                for (int j = 0; j < guildLevelList.Count; j++)
                {
                    UIBattleGuildSlot singleData = guildLevelList[j];
                    Dictionary<string, object> tdata = new Dictionary<string, object>();
                    tdata = instancedata[j] as Dictionary<string, object>;
                    SetSlot(singleData, tdata);
                }
            };
        }

        // Pending reward IDs become items of amount 1. Clearing them after the dialog keeps it
        // from appearing again on the next Start.
        if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInstanceItem.Count != 0)
        {
            List<Item> bReward = new List<Item>();
            foreach (object single in Singleton<MainPlayer>.Instance.GuildInformation.GuildInstanceItem)
            {
                Item item = new Item(Convert.ToInt32(single), 1);
                bReward.Add(item);
            }
            Singleton<CUIManager>.Instance.ShowRewardDialog(Localization.Get("UI20789"), Localization.Get("UI20788"), bReward);

            Singleton<MainPlayer>.Instance.GuildInformation.GuildInstanceItem.Clear();

        }
    }

    /// <summary>
    /// Shows one dungeon's entry on its slot. A closed dungeon gets MinValue start time and 0
    /// points; this list has no entry limit.
    /// </summary>
    void SetSlot(UIBattleGuildSlot slot, Dictionary<string, object> data)
    {
        if (Convert.ToInt32(data["Open"]) == 0)
        {
            slot.SettingUI(state, DateTime.MinValue, 0, Convert.ToInt32(data["InstanceID"]), 0);
        }
        else
        {
            // StartTime and InstancePoint exist only when getGuildInstance marked the entry open,
            // which is why the closed branch passes fixed values.
            slot.SettingUI(state, Convert.ToInt64(data["StartTime"]).TimeStampToLocalTime(), Convert.ToInt32(data["InstancePoint"]), Convert.ToInt32(data["InstanceID"]), 0);
        }
    }

    /// <summary>
    /// Builds instancedata in table ID order. Each ID starts closed and is marked open, with
    /// StartTime and InstancePoint copied, when the server list has an entry with the same
    /// InstanceID. For example, table IDs 1, 2, 3 and a list holding only ID 2 give Open 0, 1, 0.
    /// If the list has several entries for one ID, the last one wins.
    /// </summary>
    public void getGuildInstance(List<object> instancelist)
    {
        // Cleared first so a redraw through updateInstanceList rebuilds the list rather than
        // appending to it.
        instancedata.Clear();
        foreach (int lid in CommonData.Instance.mGuildLevelTable.GetIDList())
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            int i = 0;
            data.Add("InstanceID", lid);
            data.Add("Open", 0);
            for (i = 0; i < instancelist.Count; i++)
            {
                Dictionary<string, object> dicData = instancelist[i] as Dictionary<string, object>;
                if (Convert.ToInt32(dicData["InstanceID"]) == lid)
                {
                    data["Open"] = 1;
                    data["StartTime"] = dicData["StartTime"];
                    data["InstancePoint"] = dicData["InstancePoint"];
                    data["InstanceID"] = dicData["InstanceID"];
                }
            }
            instancedata.Add(data);
        }
    }
}
