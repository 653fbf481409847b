/*
 * Drives the guild management window: a main panel, a notice editor, a member list with a
 * per-member action overlay, and the guild-wide inspire ("cheer") timer. Initialize sets the
 * starting panels and labels and binds every button, and most handlers send a web request and then
 * update the shared guild state on Singleton<MainPlayer>. Server replies carry a "State" string,
 * and replies such as "Not Join" or "Error" are handled the same way across handlers. The owning
 * window supplies the public Action callbacks, which run without null checks and so have to be set
 * before the matching buttons are used. _manager_memberdata is this window's own sortable copy of
 * the member list, and the wrap grid and SettingManager both read it by index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class UIGuildManager : CUIWindow {
    //================UI MAIN=============================
    public UIButton _join_Btn;
    public UIButton _manager_Btn;
    public UIButton _post_Btn;
    public UIButton _setting_Btn;
    public UIButton _gift_Btn;
    public UIButton _danger_Btn;
    public UIButton _Close_Btn;
    public UIButton _post_Guild_Btn;
    public UIButton _cheer_Btn;
    public UIButton _keep_Cheer_Btn;

    public UILabel _join_Button_Text;
    public UILabel _manager_Button_Text;
    public UILabel _post_Button_Text;
    public UILabel _setting_Button_Text;
    public UILabel _gift_Button_Text;
    public UILabel _danger_Button_Text;
    public UILabel _cheer_Time_Text;

    public GameObject _main_UI;
    public GameObject _post_UI;
    public GameObject _managerlist_UI;
    public GameObject _post_Guild_Check;
    public GameObject _cheer_Time_UI;
    //=====================================================

    //====================Post_UI=========================
    public UIButton _post_Change_Btn;
    public UIButton _post_Close_Btn;

    public UILabel _post_Title_Label;
    public UILabel _post_Button_Label;
    public UILabel _post_Input;

    public UIInput _post_Input_Main;
    //=====================================================

    //================Manager_UI=========================
    public UITexture _manager_Normal_Icon;

    public UIButton _manager_Close_Btn;
    public UIButton _manager_Creater_Btn;
    public UIButton _manager_Cancel_Btn;
    public UIButton _manager_Cadre_Btn;
    public UIButton _manager_Kick_Btn;
    public UIButton _manager_Manager_Close_Btn;
    public UIButton _manager_Sort_Time_Btn;
    public UIButton _manager_Sort_Active_Btn;
    public UIButton _manager_Sort_Battle_Btn;

    public UILabel _manager_Title_Text;
    public UILabel _manager_Member_Text;
    public UILabel _manager_Name_Text;
    public UILabel _manager_Level_Text;
    public UILabel _manager_CreaterBtn_Text;
    public UILabel _manager_CancelBtn_Text;
    public UILabel _manager_CadreBtn_Text;
    public UILabel _manager_KickBtn_Text;
    public UILabel _manager_SortTimeBtn_Text;
    public UILabel _manager_SortActiveBtn_Text;
    public UILabel _manager_SortBattleBtn_Text;

    public GameObject _manager_Manager_UI;

    public UIScrollView _manager_scrollview;
    public UIWrapContent _manager_grid;
    //=====================================================
    public Guild _guilddata;
    /// <summary>
    /// This window's own list of the guild's members, refilled each time the member list opens. The
    /// grid rows and SettingManager index into it, so any sort or removal has to be followed by a
    /// grid rebuild.
    /// </summary>
    public List<GuildMember> _manager_memberdata = new List<GuildMember>();
    /// <summary>
    /// Raised after a child join or setting window reports a member, once _addmemberdata holds that
    /// window's value.
    /// </summary>
    public Action _add_memberlist;
    public Action _change_GuildData;
    public Action _update_memberlist;
    /// <summary>
    /// Raised after leadership is handed over successfully, just before this window closes.
    /// </summary>
    public Action _becomeNormal;
    /// <summary>
    /// Invoked right before deleting the guild; _checkstate is read on the next line, so this
    /// callback has to set it synchronously.
    /// </summary>
    public Action _check_power;
    public GuildMember _addmemberdata;
    /// <summary>
    /// Only read after _check_power(); true lets the guild/deleteguild request go out, false shows
    /// an alert instead.
    /// </summary>
    public bool _checkstate;
    /// <summary>
    /// When not null, a successful or failed notice update also raises _update_memberlist. A "Not
    /// In" reply to a rank change replaces it with list[1] of that reply.
    /// </summary>
    public List<GuildMember> _guildmemberdata;
    /// <summary>
    /// 0 keeps the hand-over, promote and demote buttons in the member overlay usable. Any other
    /// value disables their colliders.
    /// </summary>
    public int _mystate;
    public int _cheer_Time;
    /// <summary>
    /// Current sort of the member list: 0 is none, and 1–6 pair with SetTitleButton's arrows. The
    /// value also goes to each row's Setting call.
    /// </summary>
    int _buttonstate;
    /// <summary>
    /// Refreshes the cheer countdown every frame, but only while the expiry is in the future. After
    /// it passes, the label keeps its last text.
    /// </summary>
    void Update()
    {
        if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.cheerTime > DateTime.UtcNow)
        {
            TimeSpan tempTime = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.cheerTime - DateTime.UtcNow;

            // TimeSpan.Hours excludes whole days, so days are folded back in. For example, 1 day
            // 3:05:09 left gives 3 + 24 = 27 and the label "27:05:09".
            int hour = tempTime.Hours;

            if (tempTime.Days > 0)
            {
                hour += (tempTime.Days * 24);
            }
            
            string tempStr = string.Format("{0:D2}:{1:D2}:{2:D2}", hour, tempTime.Minutes, tempTime.Seconds);
            _cheer_Time_Text.text = tempStr;
        }
    }

    /// <summary>
    /// Resets the window to its main panel, writes localized labels, and binds every button.
    /// Handlers that use Clear before Add can be rebound on repeat calls without stacking.
    /// </summary>
    public override void Initialize()
    {
        // A fresh Guild from the shared guild information. Notice edits, settings and member
        // counts in this window work on this object.
        _guilddata = Singleton<MainPlayer>.Instance.GuildInformation.CreateGuild();
        _main_UI.SetActiveSafe(true);
        _post_UI.SetActiveSafe(false);
        _managerlist_UI.SetActiveSafe(false);
        _manager_Manager_UI.SetActiveSafe(false);

        // The check mark mirrors the shared postguild flag: 0 hides it and any other value shows
        // it.
        if(Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.postguild == 0)
        {
            _post_Guild_Check.SetActiveSafe(false);
        }
        else
            {
            _post_Guild_Check.SetActiveSafe(true);
        }
        
        //Main
        _join_Button_Text.text = Localization.Get("UI20618");
        _manager_Button_Text.text = Localization.Get("UI20619");
        _post_Button_Text.text = Localization.Get("UI20620");
        _setting_Button_Text.text = Localization.Get("UI20621");
        _gift_Button_Text.text = Localization.Get("UI20622");
        _danger_Button_Text.text = Localization.Get("UI20623");

        _manager_Title_Text.text = Localization.Get("UI20619");

        // The list's panel sits one above this window and the member overlay one above that, so
        // the overlay draws over the list. For example, Depth 10 gives 11 and 12.
        UIPanel BlockPanel3 = _manager_scrollview.GetComponent<UIPanel>();
        BlockPanel3.depth = Depth + 1;

        UIPanel BlockPanel4 = _manager_Manager_UI.GetComponent<UIPanel>();
        BlockPanel4.depth = BlockPanel3.depth + 1;

        // While an inspire is running, the countdown replaces the cheer button. Otherwise the
        // button is shown so a new inspire can start.
        if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.cheerTime > DateTime.UtcNow)
        {
            _cheer_Btn.gameObject.SetActiveSafe(false);
            _cheer_Time_UI.gameObject.SetActiveSafe(true);
        }
        else
        {
            _cheer_Btn.gameObject.SetActiveSafe(true);
            _cheer_Time_UI.gameObject.SetActiveSafe(false);
        }

        // Closing goes through OnUndo, so a nested panel is backed out first.
        _Close_Btn.onClick.Add(new EventDelegate(() =>
        {
            OnUndo();
        }));

        _join_Btn.onClick.Clear();
        _join_Btn.onClick.Add(new EventDelegate(() => {
            // Clearing canUpdate before the request matches what the member-list button does.
            Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.canUpdate = false;
            CUIWebService.RequestWithConnectUI("guild/getjoinlist", "{}", true, true, (WebService.CWebServiceResult result) =>
            {
                // The reply is a list whose first element is a status map. The remaining elements
                // are the join requests that go to UIGuildJoin.
                List<object> list = result.jsonValue.GetList();

                Dictionary<string, object> result2 = list[0] as Dictionary<string, object>;

                if (System.Convert.ToString(result2["State"]) == "Not Join")
                {
                    Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
                }
                else
                {
                    // The status map is taken out so that only the request entries reach SetUI.
                    list.Remove(list[0]);
                    GameObject GuildUI = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Guild/UIGuildJoin", true, true, false, false);

                    if (GuildUI != null)
                    {
                        UIGuildJoin GuildCtrl = GuildUI.GetComponent<UIGuildJoin>();

                        GuildCtrl.SetUI(list);

                        // Forwards the child's added member: this window first copies
                        // _addmemberdata, then raises its own _add_memberlist.
                        GuildCtrl._add_memberlist = () =>
                        {
                            _addmemberdata = GuildCtrl._addmemberdata;
                            _add_memberlist();
                        };
                    }
                }
            }, null);
        }));
        
        _post_Title_Label.text = Localization.Get("UI20620");
        _post_Button_Label.text = Localization.Get("UI20635");

        // Each opening fills the input with the current notice and rebinds the change button, so
        // only one submit handler exists at a time.
        _post_Btn.onClick.Clear();
        _post_Btn.onClick.Add(new EventDelegate(() => {
            SwitchUI(_post_UI);

            _post_Input_Main.value = Convert.ToString(_guilddata.post);

            _post_Change_Btn.onClick.Clear();
            _post_Change_Btn.onClick.Add(new EventDelegate(() =>
            {
                // The ban-text filter runs on the typed text before it is stored. The local notice
                // is updated before the server answers.
                _guilddata.post = _post_Input_Main.value;
                _guilddata.post = CommonData.Instance.CheckBanText(_guilddata.post);

                // The request carries every setting from _guilddata and not just the notice, so
                // the current postguild toggle and other local edits are sent along.
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic["name"] = _guilddata.guildname;
                dic["pic"] = _guilddata.guildicon;
                dic["post"] = _guilddata.post;
                dic["limitlv"] = _guilddata.level;
                dic["whocanjoin"] = _guilddata.whocanjoin;
                dic["cutline"] = _guilddata.cutline;
                dic["stamina"] = _guilddata.stamina;
                dic["giftday"] = _guilddata.giftday;
                dic["giftcount"] = _guilddata.giftcount;
                dic["rank"] = _guilddata.guildrank;
                dic["postguild"] = _guilddata.postguild;

                CUIWebService.RequestWithConnectUI("guild/updatesetting", MiniJSON.Json.Serialize(dic), true, true, result =>
                {
                    Dictionary<string, object> result2 = result.jsonValue.GetMap();


                    // "OK" tells the owner the guild data changed. "Error" treats the player as
                    // demoted: the own entry becomes state 2 locally, the window closes and the
                    // input is reset to the stored notice.
                    if (System.Convert.ToString(result2["State"]) == "OK")
                    {
                        _change_GuildData();
                    }
                    else if (System.Convert.ToString(result2["State"]) == "Error")
                    {
                        // Searches the shared member list for the player's own account.
                        for (int i = 0; i < Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count; i++)         //지금ㅏ들어와있는 members리스트들 search
                        {
                            if (Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[i].account == Singleton<MainPlayer>.Instance.AccountID)
                            {
                                Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[i].state = 2;
                                break;
                            }
                        }

                        OnClose();
                        Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20727"));
                        _post_Input.text = Convert.ToString(_guilddata.post);
                        _post_Input_Main.value = Convert.ToString(_guilddata.post);
                    }

                    else if (System.Convert.ToString(result2["State"]) == "Not Join")
                    {
                        // Returning here skips the member-list refresh below, which otherwise runs
                        // for every other reply.
                        Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
                        return;
                    }
                    if (_guildmemberdata != null)
                    {
                        _update_memberlist();
                    }
                });
                
                // The view returns to the main panel as soon as the request is sent, without
                // waiting for the reply.
                SwitchUI(_main_UI);
            }));
        }));

        _post_Close_Btn.onClick.Clear();
        _post_Close_Btn.onClick.Add(new EventDelegate(() => {
            SwitchUI(_main_UI);
        }));

        // Opens the settings window with two separate copies of the current guild, one as the base
        // and one to edit, so edits don't touch _guilddata until the child reports back.
        _setting_Btn.onClick.Clear();
        _setting_Btn.onClick.Add(new EventDelegate(() => {

            GameObject GuildUI = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Guild/UIGuildSetting", true, true, false, false);

            if (GuildUI != null)
            {
                UIGuildSetting GuildCtrl = GuildUI.GetComponent<UIGuildSetting>();

                GuildCtrl._guilddata = Singleton<MainPlayer>.Instance.GuildInformation.CreateGuild();
                GuildCtrl._newdata = Singleton<MainPlayer>.Instance.GuildInformation.CreateGuild();

                // These copies replace the CreateGuild objects assigned just above.
                GuildCtrl._guilddata = new Guild(_guilddata);
                GuildCtrl._newdata = new Guild(_guilddata);


                // On a settings change this window adopts the child's _guilddata object and then
                // notifies its own owner.
                GuildCtrl._change_GuildData = () =>
                {
                    _guilddata = GuildCtrl._guilddata;
                    _change_GuildData();
                };

                // When the child finds the player out of the guild, this window closes.
                GuildCtrl._nothaveguild = () =>
                {
                    OnClose();
                    onDestroy.Add(() =>
                    {
                        
                    });
                };

                GuildCtrl._add_memberlist = () =>
                {
                    _addmemberdata = GuildCtrl._addmemberdata;
                    _add_memberlist();
                };

                // SetUI runs last, after every callback the child may raise has been wired.
                GuildCtrl.SetUI();
            }

        }));
        _manager_Btn.onClick.Clear();
        _manager_Btn.onClick.Add(new EventDelegate(() => {
            // Shows the member list and rebuilds it from the shared member list.
            SwitchUI(_managerlist_UI);
            //멤버들 정보 가져오기
            Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.canUpdate = false;
            _manager_memberdata.Clear();
            // AddRange copies the entries into this window's list, so sorting it leaves the order
            // of GuildMemberList alone.
            _manager_memberdata.AddRange(Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList);
            // The header uses the local membercount for %number and the "GuildLevelMember" setting
            // for %max.
            _manager_Member_Text.text = Localization.Get("UI20624").Replace("%number", Convert.ToString(_guilddata.membercount)).Replace("%max", CommonData.Instance.GetSetting("GuildLevelMember"));

            // The wrap content counts indices down from 0 to minIndex, and each row's position is
            // the absolute value of its index. For example, with 4 members minIndex is -3, and
            // indices 0, -1, -2, -3 map to rows 0–3.
            _manager_grid.onInitializeItem = (go, Wrap, index) =>
            {
                UIGuildMangerList Guild_Component = go.GetComponent<UIGuildMangerList>();
                
                int realindex = 0;

                if (index != 0)
                {
                    realindex = Mathf.Abs(index);
                }

                // Slots past the end of the list are hidden, so a short list shows no stale rows.
                if (_manager_memberdata.Count <= realindex)
                {
                    go.SetActiveSafe(false);
                    return;
                }

                go.SetActiveSafe(true);
                GuildMember data = _manager_memberdata[realindex];
                
                Guild_Component.Setting(Convert.ToString(data.name), Convert.ToInt32(data.level), Convert.ToString(data.icon), Convert.ToInt32(data.account), Convert.ToInt32(data.state), realindex, Convert.ToString(data.active), data.alivetime, _buttonstate, Convert.ToInt32(data.instancecount));

                // Tapping a row copies its icon into the overlay and opens SettingManager for the
                // index the row reports through _number.
                Guild_Component.setmember = () =>
                {
                    _manager_Normal_Icon.mainTexture = Guild_Component._icon.mainTexture;
                    SettingManager(Guild_Component._number);
                };
            };
            // Sets the index range for the current list size and resets the grid to rebuild the
            // visible rows from index 0.
            _manager_grid.minIndex = -_manager_memberdata.Count() + 1;
            _manager_grid.maxIndex = 0;
            _manager_grid.Reset();
            
            // Fewer than 5 members turns scrolling off; 5 or more turns it on.
            if (_manager_memberdata.Count < 5)
            {
                _manager_scrollview.enabled = false;
            }
            else
            {
                _manager_scrollview.enabled = true;
            }
        }));

        _manager_Close_Btn.onClick.Clear();
        _manager_Close_Btn.onClick.Add(new EventDelegate(() => {
            SwitchUI(_main_UI);
        }));

        // The active sort toggles between states 3 and 4. The first press, or a press from any
        // other sort, sorts descending (type 2, "↓"); a press while at 3 sorts ascending (type 3,
        // "↑").
        _manager_Sort_Active_Btn.onClick.Add(new EventDelegate(() =>
        {
            if(_buttonstate == 3)
            {
                SortMember2(3);
                _buttonstate = 4;
            }
            else
            {
                SortMember2(2);
                _buttonstate = 3;
            }

            SetTitleButton();
        }));


        // The time sort toggles between states 1 and 2: type 0 puts the latest alivetime first
        // ("↓"), and type 1 puts the earliest first ("↑").
        _manager_Sort_Time_Btn.onClick.Add(new EventDelegate(() =>
        {
            if(_buttonstate == 1)
            {
                SortMember2(1);
                _buttonstate = 2;
            }
            else
            {
                SortMember2(0);
                _buttonstate = 1;
            }

            SetTitleButton();
        }));

        // The battle sort toggles between states 5 and 6, using type 4 for the highest
        // instancecount first ("↓") and type 5 for the lowest first ("↑").
        _manager_Sort_Battle_Btn.onClick.Add(new EventDelegate(() =>
        {
            if(_buttonstate == 5)
            {
                SortMember2(5);
                _buttonstate = 6;
            }
            else
            {
                SortMember2(4);
                _buttonstate = 5;
            }

            SetTitleButton();
        }));

        // Gift assignment is refused before any request when guildgiftassgin is nonzero.
        _gift_Btn.onClick.Clear();
        _gift_Btn.onClick.Add(new EventDelegate(() => {

            if (Singleton<MainPlayer>.Instance.guildgiftassgin != 0)
            {
                Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20815"));
                return;
            }

            CUIWebService.RequestWithConnectUI("guild/getdropitemlist", "{}", true, true, result =>
            {
                List<object> list = result.jsonValue.GetList();

                // The first element of the reply list is the status map. On "OK", element 1 is the
                // item list and element 2 goes to the assign window along with it.
                Dictionary<string, object> dic = list[0] as Dictionary<string, object>;

                if (System.Convert.ToString(dic["State"]) == "Not Join")
                {
                    Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
                    return;
                }
                else if (System.Convert.ToString(dic["State"]) == "Max Count")
                {
                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20815"));
                }
                else if (System.Convert.ToString(dic["State"]) == "Power Error")
                {
                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20727"));
                }
                else if (System.Convert.ToString(dic["State"]) == "Lock Now")
                {
                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20821"));
                }
                else if(System.Convert.ToString(dic["State"]) == "OK")
                {
                    List<object> itemlist = list[1] as List<object>;

                    // An empty item list shows an alert instead of opening the assign window.
                    if (itemlist.Count() == 0)
                    {
                        Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20778"));
                        return;
                    }


                    GameObject GuildGift = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Guild/UIGuildGiftAssign", true, true, false, false);

                    if(GuildGift != null)
                    {
                        UIGuildGiftAssign GiftCtrl = GuildGift.GetComponent<UIGuildGiftAssign>();
                        GiftCtrl.SetData(itemlist, list[2] as List<object>);
                    }
                }
            });
        }));

        _danger_Button_Text.text = Localization.Get("UI20623");
        _danger_Btn.onClick.Clear();
        // The delete button is wired only when FindState() returns 0. Otherwise its collider is
        // disabled, so it cannot be clicked.
        if (Singleton<MainPlayer>.Instance.GuildInformation.FindState() == 0)
        {
            // Deletion needs two confirmations in a row, and then the _check_power gate, before
            // guild/deleteguild is sent.
            _danger_Btn.onClick.Add(new EventDelegate(() => {
                Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("UI20698"), Localization.Get("UI20678"), Localization.Get("UI20623"), Localization.Get("UI20716"), new EventDelegate(() =>
                {
                    Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("UI20698"), Localization.Get("UI20678"), Localization.Get("UI20623"), Localization.Get("UI20717"), new EventDelegate(() =>
                    {
                        _check_power();
                        if (_checkstate)
                        {
                            CUIWebService.RequestWithConnectUI("guild/deleteguild", "{}", true, true, result =>
                            {
                                Dictionary<string, object> result2 = result.jsonValue.GetMap();

                                // On "OK" the local guild is removed. "Not Join" leaves the guild
                                // locally, and any other state shows a generic failure alert.
                                if (System.Convert.ToString(result2["State"]) == "OK")
                                {
                                    Singleton<MainPlayer>.Instance.GuildInformation.DeleteGuild();
                                }
                                else
                                {
                                    if (System.Convert.ToString(result2["State"]) == "Not Join")
                                    {
                                        Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
                                        return;
                                    }
                                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20652"));
                                }
                            });
                        }
                        else
                        {
                            Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20672"));
                        }
                    }));
                }));
            }));
        }
        else
        {
            _danger_Btn.collider.enabled = false;
        }

        _post_Guild_Btn.onClick.Clear();
        // Flips postguild between 0 and 1 in both the shared guild info and _guilddata and toggles
        // the check mark. No request is sent here; the value goes out with the next
        // guild/updatesetting from the notice editor.
        _post_Guild_Btn.onClick.Add(new EventDelegate(() => {

            if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.postguild == 0)
            {
                Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.postguild = 1;
                _guilddata.postguild = 1;
                _post_Guild_Check.SetActiveSafe(true);
                
            }
            else
            {
                Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.postguild = 0;
                _guilddata.postguild = 0;
                _post_Guild_Check.SetActiveSafe(false);
            }
        }));


        // Extends a running inspire after a confirm dialog. The message has %gem, %hour and %per
        // filled from the inspire settings, with a percent sign added to the rate.
        _keep_Cheer_Btn.onClick.Clear();
        _keep_Cheer_Btn.onClick.Add(new EventDelegate(() =>
        {
            Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("UI20698"), Localization.Get("UI20678"), string.Empty, Localization.Get("UI20257").Replace("%gem", Convert.ToString(CommonData.Instance.GetSetting("GuildInspireCost"))).Replace("%hour", Convert.ToString(CommonData.Instance.GetSetting("GuildInspireTime"))).Replace("%per", Convert.ToString(CommonData.Instance.GetSetting("GuildInspireRate")) + "%"),
                new EventDelegate(()=>
                {
                    #region 판정
                    // Too few gems opens the no-gem dialog and sends nothing. Holding exactly the
                    // cost is enough.
                    if (Singleton<MainPlayer>.Instance.Gem < Convert.ToUInt32(CommonData.Instance.GetSetting("GuildInspireCost")))
                    {
                        Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
                        return;
                    }
                    #endregion
                    #region 요청 전송
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    // The request carries the device's local time as Unix time, from DateTime.Now
                    // and not UtcNow.
                    dic["time"] = GLib.GUtTime.DataTimeToUnixTime(System.DateTime.Now);
                    CUIWebService.RequestWithConnectUI("arena/addAramGuildInspireTime", MiniJSON.Json.Serialize(dic), true, true,
                        result =>
                        {
                            // A reply with "errorcode" shows its "msg" and changes nothing. Any
                            // other reply is taken as success.
                            Dictionary<string, object> dv = result.jsonValue.GetMap();
                            if (dv.ContainsKey("errorcode"))
                            {
                                Singleton<CUIManager>.Instance.ShowMessage("", "", result.jsonValue.Get<string>("msg"), null);
                                return;
                            }
                            else
                            {
                                // Extending adds the configured hours to the current expiry and
                                // not to now. For example, at 14:00 with expiry 15:00 and a
                                // setting of 2, the expiry becomes 17:00. Update then shows the
                                // longer countdown.
                                Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.cheerTime = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.cheerTime.AddHours(Convert.ToInt32(CommonData.Instance.GetSetting("GuildInspireTime")));
                                if (dv.ContainsKey("Gem"))
                                {
                                    Singleton<MainPlayer>.Instance.Gem = Convert.ToUInt32(dv["Gem"]);
                                }
                                if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
                                {
                                    Singleton<MainPlayer>.Instance.fnUpdateUI();
                                }
                            }
                        }, null, null
                        );
                    #endregion
                }),
                null, null);
        }));


        // Starts a new inspire with the same gem check and request as the extend button. On
        // success the countdown replaces the cheer button.
        _cheer_Btn.onClick.Clear();
        _cheer_Btn.onClick.Add(new EventDelegate(() =>
        {
            Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("UI20698"), Localization.Get("UI20678"), string.Empty, Localization.Get("UI20258").Replace("%gem", Convert.ToString(CommonData.Instance.GetSetting("GuildInspireCost"))).Replace("%per", Convert.ToString(CommonData.Instance.GetSetting("GuildInspireRate")) + "%"),
                new EventDelegate(() =>
                {
                    #region 판정
                    if (Singleton<MainPlayer>.Instance.Gem < Convert.ToUInt32(CommonData.Instance.GetSetting("GuildInspireCost")))
                    {
                        Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
                        return;
                    }
                    #endregion
                    #region 요청 전송
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    dic["time"] = GLib.GUtTime.DataTimeToUnixTime(System.DateTime.Now);
                    CUIWebService.RequestWithConnectUI("arena/addAramGuildInspireTime", MiniJSON.Json.Serialize(dic), true, true,
                    result =>
                    {
                        Dictionary<string, object> dv = result.jsonValue.GetMap();
                        if (dv.ContainsKey("errorcode"))
                        {
                            Singleton<CUIManager>.Instance.ShowMessage("", "", result.jsonValue.Get<string>("msg"), null);
                            return;
                        }
                        else
                        {
                            // A new inspire counts from the current UTC time. For example, at
                            // 14:00 with a setting of 2, it runs until 16:00.
                            Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.cheerTime = System.DateTime.UtcNow.AddHours(Convert.ToInt32(CommonData.Instance.GetSetting("GuildInspireTime")));

                            _cheer_Btn.gameObject.SetActiveSafe(false);
                            _cheer_Time_UI.gameObject.SetActiveSafe(true);

                            if (dv.ContainsKey("Gem"))
                            {
                                Singleton<MainPlayer>.Instance.Gem = Convert.ToUInt32(dv["Gem"]);
                            }
                            if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
                            {
                                Singleton<MainPlayer>.Instance.fnUpdateUI();
                            }
                        }
                    }
                    );
                    #endregion
                }),
                null, null);
        }));

        // Writes the sort labels for the starting _buttonstate.
        SetTitleButton();
    }

    /// <summary>
    /// Rewrites all three sort labels without arrows, then adds an arrow to the active one: "↓" for
    /// states 1, 3 and 5, "↑" for 2, 4 and 6, and none for 0. The grid reset re-runs row setup so
    /// rows show the new order.
    /// </summary>
    void SetTitleButton()
    {
        _manager_SortTimeBtn_Text.text = Localization.Get("UI20683");
        _manager_SortActiveBtn_Text.text = Localization.Get("UI20684");
        _manager_SortBattleBtn_Text.text = Localization.Get("UI20685");

        switch(_buttonstate)
        {
            case 0:
                break;
            case 1:
                _manager_SortTimeBtn_Text.text = Localization.Get("UI20683") + "↓";
                break;
            case 2:
                _manager_SortTimeBtn_Text.text = Localization.Get("UI20683") + "↑";
                break;
            case 3:
                _manager_SortActiveBtn_Text.text = Localization.Get("UI20684") + "↓";
                break;
            case 4:
                _manager_SortActiveBtn_Text.text = Localization.Get("UI20684") + "↑";
                break;
            case 5:
                _manager_SortBattleBtn_Text.text = Localization.Get("UI20685") + "↓";
                break;
            case 6:
                _manager_SortBattleBtn_Text.text = Localization.Get("UI20685") + "↑";
                break;
        }

        _manager_grid.Reset();

    }
    /// <summary>
    /// Exactly one of the three main panels stays visible. The member overlay is not touched, so it
    /// can stay open on top of the list.
    /// </summary>
    void SwitchUI(GameObject open)
    {
        _main_UI.SetActiveSafe(false);
        _managerlist_UI.SetActiveSafe(false);
        _post_UI.SetActiveSafe(false);

        open.SetActiveSafe(true);
    }


    /// <summary>
    /// Opens the action overlay for the member at num in _manager_memberdata. The handlers capture
    /// num and read that slot again when a dialog is confirmed.
    /// </summary>
    void SettingManager(int num)
    {
        _manager_Manager_UI.SetActiveSafe(true);


        _manager_Name_Text.text = Convert.ToString(_manager_memberdata[num].name);
        _manager_Level_Text.text = Convert.ToString(_manager_memberdata[num].level);
        _manager_CreaterBtn_Text.text = Convert.ToString(Localization.Get("UI20673"));
        _manager_CancelBtn_Text.text = Convert.ToString(Localization.Get("UI20674"));
        _manager_CadreBtn_Text.text = Convert.ToString(Localization.Get("UI20675"));
        _manager_KickBtn_Text.text = Convert.ToString(Localization.Get("UI20676"));


        // The kick and hand-over handlers are cleared and rebound on each opening, so they act on
        // the latest num.
        _manager_Kick_Btn.onClick.Clear();
        _manager_Kick_Btn.gameObject.SetActiveSafe(true);
        _manager_Creater_Btn.gameObject.SetActiveSafe(true);


        // A viewer whose _mystate isn't 0 has the hand-over, promote and demote buttons disabled
        // and shown with a different sprite. Kick stays usable.
        if(_mystate != 0)
        {
            _manager_Creater_Btn.collider.enabled = false;
            _manager_Cadre_Btn.collider.enabled = false;
            _manager_Cancel_Btn.collider.enabled = false;

            UISprite btnsprite = _manager_Creater_Btn.GetComponent<UISprite>();
            btnsprite.spriteName = "ID_button_p03a";

            btnsprite = _manager_Cadre_Btn.GetComponent<UISprite>();
            btnsprite.spriteName = "ID_button_p03a";

            btnsprite = _manager_Cancel_Btn.GetComponent<UISprite>();
            btnsprite.spriteName = "ID_button_p03a";
        }

        _manager_Kick_Btn.onClick.Add(new EventDelegate(() => {
            Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("UI20698"), Localization.Get("UI20678"), string.Empty, Localization.Get("UI20796"),
                new EventDelegate(() =>
                {
                    #region 서버통신

                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    dic["account"] = _manager_memberdata[num].account;
                    CUIWebService.RequestWithConnectUI("guild/kickguild", MiniJSON.Json.Serialize(dic), true, true, result =>
                     {
                         List<object> list = result.jsonValue.GetList();

                         Dictionary<string, object> result2 = list[0] as Dictionary<string, object>;

                         // "OK" and "Not In" are handled the same way: the member is removed
                         // locally, the count goes down by one, the grid range is rebuilt, the
                         // scroll position is reset and the overlay closes.
                         if (System.Convert.ToString(result2["State"]) == "OK")
                         {
                             _guilddata.membercount = _guilddata.membercount - 1;
                             _manager_memberdata.Remove(_manager_memberdata[num]);
                             _manager_grid.minIndex = -_manager_memberdata.Count() + 1;
                             _manager_grid.maxIndex = 0;
                             _manager_grid.SortBasedOnScrollMovement();
                             _manager_scrollview.ResetPosition();
                             _manager_grid.Reset();
                             _update_memberlist();

                             // The header here counts GuildMemberList after _update_memberlist,
                             // not the decremented membercount.
                             _manager_Member_Text.text = Localization.Get("UI20624").Replace("%number", Convert.ToString(Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count)).Replace("%max", CommonData.Instance.GetSetting("GuildLevelMember"));

                             _manager_Manager_UI.SetActiveSafe(false);

                         }
                         else if (System.Convert.ToString(result2["State"]) == "Not Join")
                         {
                             Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
                         }
                         else if (System.Convert.ToString(result2["State"]) == "Error")
                         {
                             // An "Error" reply demotes the player's own entry to state 2 locally,
                             // then alerts and closes the window.
                             for (int i = 0; i < Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count; i++)         //지금ㅏ들어와있는 members리스트들 search
                             {
                                 if (Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[i].account == Singleton<MainPlayer>.Instance.AccountID)
                                 {
                                     Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[i].state = 2;
                                     break;
                                 }
                             }
                             Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20727"));
                             OnClose();
                         }
                         else if (System.Convert.ToString(result2["State"]) == "Not In")
                         {
                             _guilddata.membercount = _guilddata.membercount - 1;
                             _manager_memberdata.Remove(_manager_memberdata[num]);
                             _manager_grid.minIndex = -_manager_memberdata.Count() + 1;
                             _manager_grid.maxIndex = 0;
                             _manager_grid.SortBasedOnScrollMovement();
                             _manager_scrollview.ResetPosition();
                             _manager_grid.Reset();
                             _update_memberlist();

                             _manager_Member_Text.text = Localization.Get("UI20624").Replace("%number", Convert.ToString(Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count)).Replace("%max", CommonData.Instance.GetSetting("GuildLevelMember"));

                             _manager_Manager_UI.SetActiveSafe(false);

                         }
                     });
                    #endregion
                }), null, null);
        }));

        // The hand-over asks the server to make the chosen member state 0.
        _manager_Creater_Btn.onClick.Clear();
        _manager_Creater_Btn.onClick.Add(new EventDelegate(() => {

            Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("UI20635"), Localization.Get("UI20678"), string.Empty, Localization.Get("UI20677"),
                new EventDelegate(() =>
                {
                    #region 서버통신

                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    dic["account"] = _manager_memberdata[num].account;
                    dic["state"] = 0;

                    CUIWebService.RequestWithConnectUI("guild/updatepowertobig", MiniJSON.Json.Serialize(dic), true, true, result =>
                    {
                        List<object> list = result.jsonValue.GetList();
                        Dictionary<string, object> result2 = list[0] as Dictionary<string, object>;

                        // On "OK" the target becomes state 0 and any other state-0 entry in this
                        // list becomes 2. The shared list is then updated through ChangePower, the
                        // owner is notified and the window closes.
                        if (System.Convert.ToString(result2["State"]) == "OK")
                        {
                            GuildMember temp = _manager_memberdata[num];
                            temp.state = 0;
                            _manager_memberdata[num] = temp;

                            // Any other member still holding state 0 is the old leader, who
                            // becomes state 2.
                            for (int i = 0; i < _manager_memberdata.Count; i++)
                            {
                                if (i != num && Convert.ToInt32(_manager_memberdata[i].state) == 0)
                                {
                                    _manager_memberdata[i].state = 2;
                                }
                            }

                            Singleton<MainPlayer>.Instance.GuildInformation.ChangePower(temp.account, 2, 0);

                            _becomeNormal();
                            OnClose();
                        }
                        else if (System.Convert.ToString(result2["State"]) == "Not Join")
                        {
                            Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
                            return;
                        }
                        else if (System.Convert.ToString(result2["State"]) == "Not In")
                        {
                            // "Not In" takes the member list from element 1 of the reply, re-sorts
                            // this window's list and rebuilds the grid.
                            Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("Not In Here"));
                            _guildmemberdata = list[1] as List<GuildMember>;
                            SortMember();
                            _manager_grid.minIndex = -_manager_memberdata.Count() + 1;
                            _manager_grid.maxIndex = 0;
                            _manager_grid.Reset();
                            _update_memberlist();
                        }
                        else
                        {
                            Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20652"));
                        }

                        // Reached by every reply except "Not Join", which returns first.
                        _manager_Manager_UI.SetActiveSafe(false);
                    });
                    #endregion
                }), null, null);
        }));

        _manager_Manager_Close_Btn.onClick.Clear();
        _manager_Manager_Close_Btn.onClick.Add(new EventDelegate(() => {
            _manager_Manager_UI.SetActiveSafe(false);
        }));

        // The member's state decides which rank button shows: state 2 gets promote to 1, state 1
        // gets demote to 2, and any other state hides all four action buttons.
        if (Convert.ToInt32(_manager_memberdata[num].state) == 2)       //일반 단원
        {
            _manager_Cancel_Btn.gameObject.SetActiveSafe(false);
            _manager_Cadre_Btn.gameObject.SetActiveSafe(true);



            _manager_Cadre_Btn.onClick.Clear();
            _manager_Cadre_Btn.onClick.Add(new EventDelegate(() => {

                Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("UI20635"), Localization.Get("UI20678"), string.Empty, Localization.Get("UI20797"),
                    new EventDelegate(() =>
                        {
                            #region 서버통신

                            Dictionary<string, object> dic = new Dictionary<string, object>();
                            dic["account"] = _manager_memberdata[num].account;
                            dic["state"] = 1;

                            CUIWebService.RequestWithConnectUI("guild/updatememberpower", MiniJSON.Json.Serialize(dic), true, true, result =>
                            {
                                List<object> list = result.jsonValue.GetList();
                                Dictionary<string, object> result2 = list[0] as Dictionary<string, object>;

                                if (System.Convert.ToString(result2["State"]) == "OK")
                                {
                                    // On "OK" the member is set to state 1, and the list is
                                    // re-sorted so the grid shows the new rank order.
                                    GuildMember temp = _manager_memberdata[num];
                                    temp.state = 1;
                                    _manager_memberdata[num] = temp;
                                    SortMember();
                                    _manager_grid.minIndex = -_manager_memberdata.Count() + 1;
                                    _manager_grid.maxIndex = 0;
                                    _manager_grid.Reset();
                                    _update_memberlist();
                                }
                                else if (System.Convert.ToString(result2["State"]) == "Error")
                                {
                                    for (int i = 0; i < Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count; i++)         //지금ㅏ들어와있는 members리스트들 search
                                    {
                                        if (Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[i].account == Singleton<MainPlayer>.Instance.AccountID)
                                        {
                                            Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[i].state = 2;
                                            break;
                                        }
                                    }
                                    OnClose();
                                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20727"));
                                }
                                else if (System.Convert.ToString(result2["State"]) == "Not Join")
                                {
                                    Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
                                    return;
                                }
                                else if (System.Convert.ToString(result2["State"]) == "Not In")
                                {
                                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("Not In Here"));
                                    _guildmemberdata = list[1] as List<GuildMember>;
                                    SortMember();
                                    _manager_grid.minIndex = -_manager_memberdata.Count() + 1;
                                    _manager_grid.maxIndex = 0;
                                    _manager_grid.Reset();
                                    _update_memberlist();
                                }
                                else
                                {
                                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20679"));
                                }

                                _manager_Manager_UI.SetActiveSafe(false);
                            });
                            #endregion
                        }), null, null);
            }));
        }
        else if (Convert.ToInt32(_manager_memberdata[num].state) == 1)      //정예 단원
        {
            _manager_Cancel_Btn.gameObject.SetActiveSafe(true);
            _manager_Cadre_Btn.gameObject.SetActiveSafe(false);

            _manager_Cancel_Btn.onClick.Clear();
            _manager_Cancel_Btn.onClick.Add(new EventDelegate(() => {

                Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("UI20635"), Localization.Get("UI20678"), string.Empty, Localization.Get("UI20798"),
                    new EventDelegate(() =>
                        {
                            #region 서버통신

                            Dictionary<string, object> dic = new Dictionary<string, object>();
                            dic["account"] = _manager_memberdata[num].account;
                            dic["state"] = 2;

                            CUIWebService.RequestWithConnectUI("guild/updatememberpower", MiniJSON.Json.Serialize(dic), true, true, result =>
                            {
                                List<object> list = result.jsonValue.GetList();

                                Dictionary<string, object> result2 = list[0] as Dictionary<string, object>;


                                // Only "Error" is handled separately. Any other reply is treated
                                // as a successful demotion to state 2.
                                if (System.Convert.ToString(result2["State"]) == "Error")
                                {
                                    for (int i = 0; i < Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count; i++)         //지금ㅏ들어와있는 members리스트들 search
                                    {
                                        if (Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[i].account == Singleton<MainPlayer>.Instance.AccountID)
                                        {
                                            Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList[i].state = 2;
                                            break;
                                        }
                                    }
                                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20727"));
                                    OnClose();
                                }
                                else if(System.Convert.ToString(result2["State"]) != "Error")
                                {
                                    GuildMember tempguild = _manager_memberdata[num];
                                    tempguild.state = 2;
                                    _manager_memberdata[num] = tempguild;
                                    SortMember();
                                    _manager_grid.minIndex = -_manager_memberdata.Count() + 1;
                                    _manager_grid.maxIndex = 0;
                                    _manager_grid.Reset();
                                    _update_memberlist();

                                    _manager_Manager_UI.SetActiveSafe(false);
                                }
                            });
                            #endregion
                        }), null, null);
            }));
        }
        else
        {
            // Runs after the kick and hand-over buttons were shown above, so for these states all
            // four action buttons end up hidden.
            _manager_Cadre_Btn.gameObject.SetActiveSafe(false);
            _manager_Creater_Btn.gameObject.SetActiveSafe(false);
            _manager_Cancel_Btn.gameObject.SetActiveSafe(false);
            _manager_Kick_Btn.gameObject.SetActiveSafe(false);
        }
    }

    /// <summary>
    /// Orders the list by rank: state 0 first, then the other states in ascending order, then
    /// higher level first within a state. Lists with fewer than 2 entries are left as they are.
    /// </summary>
    void SortMember()
    {
        if (_manager_memberdata.Count < 2)
        {
            return;
        }

        _manager_memberdata.Sort(delegate (GuildMember x, GuildMember y)
        {
            GuildMember temx = x;
            GuildMember temy = y;

            // Each flag is 1 for a state-0 member. With gocheck2 - gocheck1, the state-0 member
            // comes first: x at state 0 gives 0 - 1 = -1, so x goes first.
            int gocheck1 = 0;
            int gocheck2 = 0;
            if (Convert.ToInt32(temx.state) == 0)
            {
                gocheck1 = 1;
            }

            if (Convert.ToInt32(temy.state) == 0)
            {
                gocheck2 = 1;
            }

            if (gocheck1 - gocheck2 == 0)
            {
                // For example, members (state, level) of (2, 30), (0, 10), (1, 5), (2, 40) sort to
                // (0, 10), (1, 5), (2, 40), (2, 30).
                if (Convert.ToInt32(temy.state) - Convert.ToInt32(temx.state) == 0)
                {
                    return Convert.ToInt32(temy.level) - Convert.ToInt32(temx.level);
                }
                else
                {
                    return Convert.ToInt32(temx.state) - Convert.ToInt32(temy.state);
                }
            }
            else
            {
                return gocheck2 - gocheck1;
            }
        });
    }

    /// <summary>
    /// Sorts by one key: type 0/1 sorts alivetime descending/ascending, 2/3 sorts active
    /// descending/ascending, 4/5 sorts instancecount descending/ascending, and any other type sorts
    /// active ascending. Lists with fewer than 2 entries are left as they are.
    /// </summary>
    void SortMember2(int type)
    {
        if (_manager_memberdata.Count < 2)
        {
            return;
        }

        _manager_memberdata.Sort(delegate (GuildMember x, GuildMember y) {
            GuildMember temx = x;
            GuildMember temy = y;

            if (type == 0)
            {
                // The comparison is the difference in seconds, rounded to an int. For example, if
                // x is 10:00 and y is 12:00, type 0 returns 7200, so y sorts before x.
                TimeSpan checktime = temy.alivetime - temx.alivetime;

                return Convert.ToInt32(checktime.TotalSeconds);
            }
            else if (type == 1)
            {
                TimeSpan checktime = temx.alivetime - temy.alivetime;

                return Convert.ToInt32(checktime.TotalSeconds);
            }

            else if (type == 2)
            {
                int checknum = Convert.ToInt32(temx.active);
                int checknum2 = Convert.ToInt32(temy.active);

                return checknum2 - checknum;
            }
            else if (type == 3)
            {
                int checknum = Convert.ToInt32(temx.active);
                int checknum2 = Convert.ToInt32(temy.active);

                return checknum - checknum2;
            }
            else if (type == 4)
            {
                int checknum = Convert.ToInt32(temx.instancecount);
                int checknum2 = Convert.ToInt32(temy.instancecount);

                return checknum2 - checknum;
            }
            else if (type == 5)
            {
                int checknum = Convert.ToInt32(temx.instancecount);
                int checknum2 = Convert.ToInt32(temy.instancecount);

                return checknum - checknum2;
            }
            else
            {
                int checknum = Convert.ToInt32(temx.active);
                int checknum2 = Convert.ToInt32(temy.active);

                return checknum - checknum2;
            }
        });
    }
    /// <summary>
    /// The prefab path for this window, the same style of path used to open the child guild
    /// windows.
    /// </summary>
    public override string GetPath()
    {
        return "UILocal/Prefabs/Guild/UIGuildManager";
    }

    /// <summary>
    /// Backs out one level per call: it closes the member overlay first, then goes from the list or
    /// notice panel back to main, and only from the main panel closes the window. It always returns
    /// true.
    /// </summary>
    public override bool OnUndo()
    {
        if (_manager_Manager_UI.activeSelf)
        {
            _manager_Manager_UI.SetActiveSafe(false);
        }
        else if(_managerlist_UI.activeSelf)
        {
            SwitchUI(_main_UI);
        }
        else if (_post_UI.activeSelf)
        {
            SwitchUI(_main_UI);
        }
        else
        {
            OnClose();
        }

        return true;
    }
}
