/*
 * Shows the detail popup for one formation PVP gift and drives its three modes. SettingUI fills
 * the icon, rank and name from the gift data, then shows exactly one of the start, lock or open
 * panels, or closes. Start sends an unlock request that starts the gift's timer. Lock and Open
 * both buy an immediate opening for gems through the same request. While the open panel is up,
 * Update recomputes the remaining time and gem price every frame into the shared cost field, and
 * the confirm dialogs read that field when clicked. Successful requests update player state, call
 * the caller's refresh callback and close the window.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class UIFormationPVPGiftDetail : CUIWindow
{
    #region Parameters
    public UIButton Close_Btn;

    public UISprite Gift_Icon;

    public UILabel Rank_Text;
    public UILabel Gift_Name;

    public UIButton StartMain_Btn;
    public UILabel StartMainBtn_Text;

    public UIButton OpenMain_Btn;
    public UILabel OpenTime_Text;
    public UILabel OpenCost_Text;

    public UIButton LockMain_Btn;
    public UILabel LockCost_Text;


    public GameObject Start_UI;
    public GameObject Open_UI;
    public GameObject Lock_UI;



    /// <summary>
    /// Caller-supplied callback, run after a successful unlock or purchase so the screen that
    /// opened this popup can redraw.
    /// </summary>
    private System.Action refreshPreUI; //刷UI
    /// <summary>
    /// Gift being shown. SettingUI sets it, and Update and the request callbacks read its index,
    /// type and open time.
    /// </summary>
    private FormationGift tempdata;

    private System.TimeSpan difftime;
    /// <summary>
    /// Set only by SetOpen and cleared by SettingUI. It gates the per-frame countdown in Update.
    /// </summary>
    private bool starttime;
    /// <summary>
    /// Gem price shown on the current panel. It is written by SetLock once or by Update every
    /// frame, and read by the confirm dialogs when they open.
    /// </summary>
    private int cost;
    #endregion

    #region Override
    /// <summary>
    /// Runs the countdown only in open mode and closes the popup once the server time reaches the
    /// gift's open time.
    /// </summary>
    void Update()
    {
        if (starttime)
        {
            if (tempdata.opentime <= Singleton<Main>.Instance.ServerTime)
            {
                OnClose();
                return;
            }
            else
            {
                difftime = tempdata.opentime - Singleton<Main>.Instance.ServerTime;
                // Counts whole price slots left. Integer division plus the remainder check rounds
                // up, so with 3700 s remaining and a FormationGiftTime of 1800, 3700/1800 = 2 and
                // the remainder is 100, giving 3 slots.
                int a = System.Convert.ToInt32(difftime.TotalSeconds) / System.Convert.ToInt32(CommonData.Instance.GetSetting("FormationGiftTime"));
                if ((System.Convert.ToInt32(difftime.TotalSeconds) % System.Convert.ToInt32(CommonData.Instance.GetSetting("FormationGiftTime"))) != 0)
                {
                    a++;
                }
                // The price scales with the slots left. With 3 slots and a FormationGiftCost of
                // 10, the label shows 30 and drops as time passes.
                cost = a * System.Convert.ToInt32(CommonData.Instance.GetSetting("FormationGiftCost"));
                OpenCost_Text.text = System.Convert.ToString(cost);
                // Builds the hh:mm:ss text from the Hours, Minutes and Seconds components of the
                // remaining TimeSpan.
                string min = string.Format("{0:D2}:{1:D2}:{2:D2}", difftime.Hours, difftime.Minutes, difftime.Seconds);
                OpenTime_Text.text = min;
                if (difftime.TotalSeconds == 0)
                {
                    OnClose();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Wires the close button once. The mode buttons are wired per call in the Set methods.
    /// </summary>
    public override void Initialize()
    {
        Close_Btn.onClick.Add(new EventDelegate(new EventDelegate.Callback(() =>
        {
            OnClose();
        }
        )));
    }
    #endregion

    #region Methods
    /// <summary>
    /// Entry point after the window opens: type picks the mode (1 start, 2 lock, 3 open; 0 or
    /// anything else closes), data is the gift and callback is kept for refreshing the caller.
    /// </summary>
    public void SettingUI(int type, FormationGift data, System.Action callback)
    {
        refreshPreUI = callback;
        tempdata = data;

        // Hides all panels and stops the countdown first, so that only the panel chosen below ends
        // up visible.
        Start_UI.SetActiveSafe(false);
        Open_UI.SetActiveSafe(false);
        Lock_UI.SetActiveSafe(false);
        starttime = false;

        string iconName = string.Empty;
        // The gift's type chooses the icon, and unknown types reuse the type 0 icon.
        switch (data.type)
        {
            case 0:
                iconName = "ID_UI_p388";
                break;
            case 1:
                iconName = "ID_UI_p389";
                break;
            case 2:
                iconName = "ID_UI_p390";
                break;
            case 3:
                iconName = "ID_UI_p391";
                break;
            default:
                iconName = "ID_UI_p388";
                break;
        }
        Gift_Icon.spriteName = iconName;


        // Rank text for levels 0 to 4. Any other level leaves the label's previous text in place.
        switch (data.level)
        {
            case 0:
                Rank_Text.text = Localization.Get("UI310042");
                break;
            case 1:
                Rank_Text.text = Localization.Get("UI310043");
                break;
            case 2:
                Rank_Text.text = Localization.Get("UI310044");
                break;
            case 3:
                Rank_Text.text = Localization.Get("UI310047");
                break;
            case 4:
                Rank_Text.text = Localization.Get("UI310045");
                break;
        }
        // The gift name key is read from the formation gift table by the gift's type with 1 as the
        // second key, then localized.
        Gift_Name.text = Localization.Get(CommonData.Instance.mFormationGiftData.GetValue<string>(data.type,1, "GiftName", null));

        switch (type)
        {
            case 0:
                OnClose();
                break;
            case 1://Go
                SetStart();
                break;
            case 2://Lock
                SetLock();
                break;
            case 3://open
                SetOpen();
                break;
            default:
                OnClose();
                break;
        }
    }

    /// <summary>
    /// Start mode: offers to begin the gift's unlock timer. It falls back to lock mode when the
    /// player already has a gift opening.
    /// </summary>
    private void SetStart()
    {
        if (Singleton<MainPlayer>.Instance.FormationPVPInfor.CheckGiftIsOpenING())
        {
            SetLock();
            return;
        }
        Start_UI.SetActiveSafe(true);
        int _cdtime = 0;
        _cdtime = CommonData.Instance.mFormationGiftData.GetValue<int>(tempdata.type, 1, "CDTime", 0);
        // CDTime is in seconds and is shown as whole hours, truncated: 7200 gives 2 and 5400 gives
        // 1.
        _cdtime = _cdtime / 60 / 60;
        StartMainBtn_Text.text = Localization.Get("UI310020").Replace("%hour", System.Convert.ToString(_cdtime));
        StartMain_Btn.onClick.Add(new EventDelegate(new EventDelegate.Callback(() =>
        {
            Dictionary<string, object> _SendRequest = new Dictionary<string, object>();

            _SendRequest["Index"] = tempdata.index;

            // The server answers with State and, on success, Time, the number of seconds until the
            // gift opens.
            CUIWebService.RequestWithConnectUI("arena/unlockformationgift", Json.Serialize(_SendRequest), true, true, (result) =>
            {

                var _RetData = result.jsonValue.GetMap();
                if (Convert.ToString(_RetData["State"]) == "OK")
                {
                    // An OK reply without Time changes nothing and leaves the popup open.
                    if (_RetData.ContainsKey("Time"))
                    {
                        // The local open time is the current server time plus the returned
                        // seconds. It is stored per gift index and later compared in Update.
                        var _time = Singleton<Main>.Instance.ServerTime.AddSeconds(Convert.ToInt64(_RetData["Time"]));
                        Singleton<MainPlayer>.Instance.FormationPVPInfor.SetGiftUnlock(tempdata.index, _time);
                        if (refreshPreUI != null)
                        {
                            refreshPreUI();
                        }
                        OnClose();
                        Singleton<MainPlayer>.Instance.FormationPVPInfor.IsHint = false;
                    }
                }
                else
                {
                    Singleton<CUIManager>.Instance.ShowAlertMessage("Error");
                }
            });
        }
        )));
    }

    /// <summary>
    /// Open mode: the gift is already counting down. The player may pay the remaining-time price in
    /// gems to open it now.
    /// </summary>
    private void SetOpen()
    {
        Open_UI.SetActiveSafe(true);
        starttime = true;
        // Clears earlier handlers so that reopening the popup does not stack several purchase
        // handlers.
        OpenMain_Btn.onClick.Clear();
        OpenMain_Btn.onClick.Add(new EventDelegate(new EventDelegate.Callback(() =>
        {
            // The confirm text is built when the button is clicked, so it shows the price Update
            // last computed.
            Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty, Localization.Get("UI310072").Replace("%gem", Convert.ToString(cost)), new EventDelegate(new EventDelegate.Callback(() =>
            {
                // Local gem check before sending. The server can still reject with "Gem Error",
                // which leads to the same dialog.
                if (Singleton<MainPlayer>.Instance.Gem < Convert.ToUInt32(cost))
                {
                    Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
                    return;
                }
                Dictionary<string, object> _SendRequest = new Dictionary<string, object>();

                _SendRequest["Index"] = tempdata.index;

                CUIWebService.RequestWithConnectUI("arena/openformationgiftcost", Json.Serialize(_SendRequest), true, true, (result) =>
                {
                    var dict = result.jsonValue.GetMap();
                    List<Item> _items = new List<Item>();
                    // On OK, every reply key other than Gem and State is treated as an item id
                    // with an integer count and collected into the reward list.
                    if (dict.ContainsKey("State") && Convert.ToString(dict["State"]) == "OK")
                    {
                        foreach (var item in dict)
                        {
                            if (item.Key != "Gem" && item.Key != "State")
                            {
                                _items.Add(new Item(item.Key, Convert.ToInt32(item.Value)));
                            }
                        }

                        // Player state is only updated after the reward dialog is dismissed,
                        // through its callback.
                        Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty, string.Empty, _items, true, new System.Action(()=>
                        {
                            Singleton<MainPlayer>.Instance.FormationPVPInfor.CloseGiftOpen(tempdata.index);
                            // The new gem total and both refresh callbacks run only when the reply
                            // carries Gem. The hint flag is cleared and the popup closes in either
                            // case.
                            if (dict.ContainsKey("Gem"))
                            {
                                Singleton<MainPlayer>.Instance.Gem = Convert.ToUInt32(dict["Gem"]);
                                if (refreshPreUI != null)
                                {
                                    refreshPreUI();
                                }
                                if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
                                {
                                    Singleton<MainPlayer>.Instance.fnUpdateUI();
                                }
                            }
                            Singleton<MainPlayer>.Instance.FormationPVPInfor.IsHint = false;
                            OnClose();
                        }));
                    }
                    else if (dict.ContainsKey("State") && Convert.ToString(dict["State"]) == "Gem Error")
                    {
                        Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
                    }
                    else if (dict.ContainsKey("State") && Convert.ToString(dict["State"]) == "Already Open")
                    {
                        Singleton<CUIManager>.Instance.ShowAlertMessage("Already Open");
                    }
                    else if (dict.ContainsKey("State") && Convert.ToString(dict["State"]) == "Error")
                    {
                        Singleton<CUIManager>.Instance.ShowAlertMessage("Error");
                    }
                });
            }
            )), null, null);
        }
        )));
    }

    /// <summary>
    /// Lock mode: the gift has not started, and the player may pay the full cooldown price to open
    /// it at once, through the same request as open mode.
    /// </summary>
    private void SetLock()
    {
        Lock_UI.SetActiveSafe(true);
        // Full-cooldown slots by integer division, truncating any partial slot. A CDTime of 14400
        // with a FormationGiftTime of 1800 gives 8 slots.
        int time= CommonData.Instance.mFormationGiftData.GetValue<int>(tempdata.type, 1, "CDTime", 0)/ Convert.ToInt32(CommonData.Instance.GetSetting("FormationGiftTime"));
        // Fixed price for this panel: 8 slots at a FormationGiftCost of 10 gives 80. Update does
        // not change it, because the countdown is off in this mode.
        cost = time * Convert.ToInt32(CommonData.Instance.GetSetting("FormationGiftCost"));
        LockCost_Text.text = Convert.ToString(cost);
        LockMain_Btn.onClick.Clear();
        LockMain_Btn.onClick.Add(new EventDelegate(new EventDelegate.Callback(() => {
            Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty, Localization.Get("UI310072").Replace("%gem", Convert.ToString(cost)), new EventDelegate(new EventDelegate.Callback(() =>
            {
                if (Singleton<MainPlayer>.Instance.Gem < Convert.ToUInt32(cost))
                {
                    Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
                    return;
                }
                Dictionary<string, object> _SendRequest = new Dictionary<string, object>();

                _SendRequest["Index"] = tempdata.index;

                CUIWebService.RequestWithConnectUI("arena/openformationgiftcost", Json.Serialize(_SendRequest), true, true, (result) =>
                {
                    var dict = result.jsonValue.GetMap();
                    List<Item> _items = new List<Item>();
                    // The reply is handled exactly as in SetOpen: items are everything except Gem
                    // and State, and state changes wait for the reward dialog.
                    if (dict.ContainsKey("State") && Convert.ToString(dict["State"]) == "OK")
                    {
                        foreach (var item in dict)
                        {
                            if (item.Key != "Gem" && item.Key != "State")
                            {
                                _items.Add(new Item(item.Key, Convert.ToInt32(item.Value)));
                            }
                        }
                        Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty, string.Empty, _items, true, new System.Action(()=>
                        {
                            Singleton<MainPlayer>.Instance.FormationPVPInfor.CloseGiftOpen(tempdata.index);
                            if (dict.ContainsKey("Gem"))
                            {
                                Singleton<MainPlayer>.Instance.Gem = Convert.ToUInt32(dict["Gem"]);
                                if (refreshPreUI != null)
                                {
                                    refreshPreUI();
                                }
                                if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
                                {
                                    Singleton<MainPlayer>.Instance.fnUpdateUI();
                                }
                            }
                            Singleton<MainPlayer>.Instance.FormationPVPInfor.IsHint = false;
                            OnClose();
                        }));
                    }
                    else if (dict.ContainsKey("State") && Convert.ToString(dict["State"]) == "Gem Error")
                    {
                        Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
                    }
                    else if (dict.ContainsKey("State") && Convert.ToString(dict["State"]) == "Already Open")
                    {
                        Singleton<CUIManager>.Instance.ShowAlertMessage("Already Open");
                    }
                    else if (dict.ContainsKey("State") && Convert.ToString(dict["State"]) == "Error")
                    {
                        Singleton<CUIManager>.Instance.ShowAlertMessage("Error");
                    }
                });
            }
            )), null, null);
        }
        )));
    }
    #endregion
    #region Interface
    /// <summary>
    /// Prefab path used to load this window.
    /// </summary>
    public override string GetPath()
    {
        return "UILocal/Prefabs/PVP/UIFormationPVPGiftDetail";
    }

    /// <summary>
    /// Undo closes the popup and returns true.
    /// </summary>
    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
    #endregion
}
