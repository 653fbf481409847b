/*
 * Shows a popup with the perks of the player's next VIP level and the charge still needed to reach
 * it, or the top level's perks once the player is at max VIP. Initialize wires the charge button
 * to open the store and fills the view through settingUI. A callback added to onSubDestroy hides
 * every grid row and level marker and then refills the view. Perk rows are pooled in contentList,
 * starting with the content template itself. OnUndo saves the toggle state for this player before
 * closing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIVIPPost : CUIWindow
{
    public UIButton ChargeBtn;
    public UIPanel scroll;
    public GameObject content;
    public UIGrid grid;
    public GameObject[] VipLevel = new GameObject[16];
    public UILabel Chargelb;
    public UILabel VIPlb;
    public UIToggle toggle;
    private List<GameObject> contentList = new List<GameObject>();

    static EventDelegate.Callback clh;

    public override void Initialize()
    {
        ChargeBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(() =>
        {
            Singleton<CUIManager>.Instance.ShowWindowByType(UIWindowType.Store);
        })));
        // Puts the scroll panel one depth above the window so its rows draw over it.
        scroll.depth = this.Depth + 1;
        contentList.Add(content);
        settingUI();
        onSubDestroy.Add(() =>
            {
                foreach (Transform child in grid.transform)
                {
                    child.gameObject.SetActiveSafe(false);
                }
                for (int i = 0, count = VipLevel.Length; i < count; i++)
                {
                    VipLevel[i].SetActiveSafe(false);
                }
                settingUI();
            });
    }

    private void settingUI()
    {
        int _viewLevel = 0;
        if (Singleton<MainPlayer>.Instance.IsMaxVIP)
        {
            _viewLevel = Singleton<MainPlayer>.Instance.MaxVIPLevel;
        }
        else
        {
            // Example: a player at VIP 3 sees level 4.
            _viewLevel = Singleton<MainPlayer>.Instance.VIP + 1;
        }
        // _viewLevel indexes VipLevel directly, so it must stay below the array's length of 16.
        VipLevel[_viewLevel].SetActiveSafe(true);
        // Example: if level 4 needs 500 and ChargeMoney is 320, the label shows 180; a negative
        // remainder is shown as "0".
        int _need = CommonData.Instance.mVIPTable.GetValue<int>(_viewLevel, "Charge") - Singleton<MainPlayer>.Instance.ChargeMoney;
        Chargelb.text = Localization.Get("VIPCharge_post").Replace("%value", _need > 0 ? _need.ToString() : "0");
        VIPlb.text = Localization.Get("UI60007").Replace("%int", _viewLevel.ToString());

        int _loopTime = 0;
        foreach (string label in CommonData.Instance.mVIPTable.GetLabelList())
        {
            if (label == "Charge") continue;
            int _init = CommonData.Instance.mVIPTable.GetValue<int>(0, label);
            int _max = CommonData.Instance.mVIPTable.GetValue<int>(Singleton<MainPlayer>.Instance.MaxVIPLevel, label);
            // Skips columns that are equal at level 0 and at the max level, as well as zero or
            // base values, so only gained perks are listed.
            if (_init == _max) continue;
            int val = CommonData.Instance.mVIPTable.GetValue<int>(_viewLevel, label);
            if (val <= 0 || val == _init)
            {
                continue;
            }
            UILabel _Label = null;
            // Reuses pooled rows first; the first perk goes into the template object itself.
            if (_loopTime < contentList.Count)
            {
                contentList[_loopTime].SetActiveSafe(true);
                _Label = contentList[_loopTime].GetComponentInChildren<UILabel>();
            }
            else
            {
                // Clones the template under the grid when the pool runs out, and keeps the clone
                // for later refills.
                GameObject _new = NGUITools.AddChild(grid.gameObject, content);
                contentList.Add(_new);
                _Label = contentList[_loopTime].GetComponentInChildren<UILabel>();
            }
            _Label.text = Localization.Get("VIP" + label + "_post");
            _Label.text = _Label.text.Replace("%value", val.ToString());
            _loopTime++;
        }
        // Lays out the rows that are now active.
        grid.Reposition();
    }

    IEnumerator waits(float second, System.Action a)
    {
        yield return new WaitForSeconds(second);
        if (a != null)
            a();
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIVIPPost";
    }

    public override bool OnUndo()
    {
        // The key is per player: 1 if the toggle is checked, otherwise 0.
        PlayerPrefs.SetInt("VIPPost_dailyshow" + Singleton<Main>.Instance.PlayerUniqueLabel, toggle.value ? 1 : 0);
        this.OnClose();
        return true;
    }
}
