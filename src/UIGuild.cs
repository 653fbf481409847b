/*
 * Runs the guild main window. It shows guild header data and a member list from the player's
 * shared guild state, and opens the respect, battle market, begging, team-fight, shop, hire and
 * manager windows. Button handlers are wired once in Initialize, and most of them call a guild web
 * endpoint, check the returned "State" and then update the player singleton and the labels. The
 * canUpdate flag tracks whether the player went into a sub-window. OnUndo uses that flag and the
 * NewInfor snapshot to decide whether to restore the guild data. While the market is open, Update
 * re-reads the begging cooldown every frame.
 */
using MiniJSON;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class UIGuild : CUIWindow
{
    #region 主位置

    public UIButton _manager_Btn;
    public UIButton _hire_Btn;
    public UIButton _teamfight_Btn;
    public UIButton _store_Btn;
    public UIButton _getgod_Btn;

    #endregion


    #region 使用戲光彈框

    /// <summary>
    /// Buttons of the respect-use popup; the free, normal and gem buttons call RespectClick with 0,
    /// 1 and 2.
    /// </summary>
    public UIButton _respect_Free_Btn;
    public UIButton _respect_Normal_Btn;
    public UIButton _respect_Gem_Btn;
    public UIButton _respect_Close_Btn;
    /// <summary>
    /// Root of the respect-use popup. A member row's respect callback opens it, and it is hidden
    /// again by its close button, by UseRespect, or by OnUndo.
    /// </summary>
    public UnityEngine.GameObject _respect_Use;

    #endregion


    #region 收取戲光彈框

    public UIButton _respect_Gain_Close_Btn;
    public UIButton _respect_Gain_Btn;
    /// <summary>
    /// Root of the popup that collects respect gains. The getgod button fills it from the
    /// guild/checkrespect response and then shows it.
    /// </summary>
    public UnityEngine.GameObject _respect_Gain;

    #endregion


    public UIButton _active_Btn;
    public UIButton _home_UI_Btn;
    public UIButton _battle_market_Btn;
    public UIButton _begging_chip_Btn;
    public UIButton _boss_btn;

    public UISprite _home_UI_Sp;
    public UISprite _battle_market_Sp;

    #region 公會訊息                

    /// <summary>
    /// Guild info page and battle market page. Only one of them is shown at a time; Initialize
    /// shows the home page first.
    /// </summary>
    public UnityEngine.GameObject _home_UI;
    public UnityEngine.GameObject _battle_market_UI;

    public UILabel _guild_Id;
    public UILabel _guild_Name;
    public UILabel _guild_Member;
    public UILabel _guild_Post;
    public UILabel _active_text;
    public UILabel _respect_Free_text;
    public UILabel _respect_Normal_text;
    public UILabel _respect_Gem_text;
    public UILabel _respect_Normal_Cost_text;
    public UILabel _respect_Gem_Cost_text;
    public UILabel _respect_Free_Title;
    public UILabel _respect_Normal_Title;
    public UILabel _respect_Gem_Title2;
    public UILabel _respect_Gain_Explain;
    public UILabel _respect_Gain_Gain;
    public UILabel _wait_Time_Text;
    public UILabel _today_Count;
    public UITexture _guild_Icon;
    public UISprite _guild_Rank;
    /// <summary>
    /// Fixed member slots. Slots 1 to 4 are only switched on by list size, and slot 5 is also bound
    /// to the fifth sorted member in SetMemberList.
    /// </summary>
    public UnityEngine.GameObject _member1;
    public UnityEngine.GameObject _member2;
    public UnityEngine.GameObject _member3;
    public UnityEngine.GameObject _member4;
    public UnityEngine.GameObject _member5;

    #endregion

    /// <summary>
    /// 公會戰紅點
    /// </summary>

    public CUIHint _battle_Hint;


    #region 五大弟子

    /// <summary>
    /// Member list. It uses wrap indices from 0 down to -(count-1), which SetMemberList maps to
    /// list positions.
    /// </summary>
    public UIScrollView _scrollView;
    public UIWrapContent _grid;

    #endregion


    #region 戰場商店

    public UIScrollView _begView;
    /// <summary>
    /// Begging list. Its scrolling is switched on only when the list has at least 3 entries.
    /// </summary>
    public UIWrapContent _beg_Grid;

    #endregion


    #region 狀態訊息更新
    /// <summary>
    /// Optional callback run by GoUpdate; it does nothing when unset.
    /// </summary>
    public System.Action updateInfor;
    #endregion

    #region 狀態訊息

    /// <summary>
    /// Snapshot of guild data. OnUndo copies it back into the player's GuildInformation when
    /// nothing was changed, and the market callbacks write BeggingTime into it.
    /// </summary>
    public GuildManager NewInfor = new GuildManager();//服務器鏡像

    #endregion

    /// <summary>
    /// Set to true after a begging request succeeds in the begging window callback.
    /// </summary>
    public bool checkbeg;
    /// <summary>
    /// Account id of the member whose respect button was last pressed; UseRespect sends it as
    /// "accountid".
    /// </summary>
    private int _respectid;
    /// <summary>
    /// Pending respect gain from guild/checkrespect. Collecting is only allowed while it is above
    /// 0, and it is reset to 0 after collection.
    /// </summary>
    private int _respectgain;
    /// <summary>
    /// Begging entries shown in the market. GetChipList replaces it, the begging callback refills
    /// it, and refreshMarketTime removes the player's own entry.
    /// </summary>
    private List<object> begdatalist = new List<object>();
    /// <summary>
    /// Resources folder prefix; the guild icon id is appended to it to load the icon texture.
    /// </summary>
    private string resoursepath = "Texture/Icon/";

    /// <summary>
    /// Player's rank state from FindState. It stays -1 until SetMemberList runs, and it controls
    /// the manager button and the manager's _checkstate.
    /// </summary>
    private int mystate = -1;
    /// <summary>
    /// True when the last chip list response had 0 in its third element, or after a cooldown has
    /// expired. It is passed on to the market and begging windows.
    /// </summary>
    private bool beggingcost = true;
    /// <summary>
    /// Gates Update. refreshMarketTime only runs while this is true.
    /// </summary>
    private bool openmarket = false;


    /// <summary>
    /// 建立新公會
    /// </summary>
    public void ResetInformation (int guildid, string guildname)
    {
        // Writes the given id into the shared guild info. The name is set from the localized text
        // key, not from the argument.
        Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildid = guildid;
        Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildname = Localization.Get ("UI20722");
    }

    public override void Initialize ()
    {
        // Refreshes the guild-instance hint when a sub-window is destroyed, so the red dot follows
        // changes made there.
        onSubDestroy.Add (() => { Singleton<CUIManager>.Instance.UpdateOneTypeHint (UpdateHintType.eGuildInstance); });

        GameObjectExtensions.SetActiveSafe (_home_UI, true);
        GameObjectExtensions.SetActiveSafe (_battle_market_UI, false);
        // The battle market entry is hidden first and shown only when the Battle_Market version
        // feature is enabled.
        GameObjectExtensions.SetActiveSafe (_battle_market_Btn.gameObject, false);
        if (CommonData.Instance.IsVersionEnable (VersionControl.Battle_Market)) {
            GameObjectExtensions.SetActiveSafe (_battle_market_Btn.gameObject, true);
        } 


        #region 原本一張的UI轉變成兩張

        //公會資訊畫面
        var line1 = _scrollView.GetComponent<UIPanel> ();
        // Both list panels sit one level above the window. The two popups below sit one level
        // higher again, at Depth + 2, so they draw over the lists.
        line1.depth = Depth + 1;
              
        //戰場支援畫面
        var line2 = _begView.GetComponent<UIPanel> ();
        line2.depth = Depth + 1;

        var layer1 = _respect_Use.GetComponent<UIPanel> ();
        layer1.depth = line2.depth + 1;
        var layer2 = _respect_Gain.GetComponent<UIPanel> ();
        layer2.depth = layer1.depth;

        #endregion


        _battle_Hint.onRefresh = () => {
            // The red dot shows when the guild system is open at the player's level, a guild
            // instance is available and the player has a guild id other than 0. It also shows
            // whenever a guild gift is pending.
            _battle_Hint.SetActiveType ((CommonData.Instance.IsSystemOpen (Singleton<MainPlayer>.Instance.Level, "Guild") && Singleton<MainPlayer>.Instance.IsGuildInstance () && Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildid != 0) || Singleton<MainPlayer>.Instance.IsGuildGift ());
        };
        _battle_Hint.Register (UpdateHintType.eGuildInstance);
        Singleton<CUIManager>.Instance.UpdateOneTypeHint (UpdateHintType.eGuildInstance);


        // All five fixed member slots start hidden; SetMemberList turns on as many as the member
        // count allows.
        GameObjectExtensions.SetActiveSafe (_member1, false);
        GameObjectExtensions.SetActiveSafe (_member2, false);
        GameObjectExtensions.SetActiveSafe (_member3, false);
        GameObjectExtensions.SetActiveSafe (_member4, false);
        GameObjectExtensions.SetActiveSafe (_member5, false);

        GameObjectExtensions.SetActiveSafe (_respect_Use, false);
        GameObjectExtensions.SetActiveSafe (_respect_Gain, false);

        // Cost and point labels come from server settings. Each "%point" placeholder in the
        // localized templates is replaced with the matching free, coin or gem setting.
        _respect_Normal_Cost_text.text = Convert.ToString (CommonData.Instance.GetSetting ("RespectCoinCost"));
        _respect_Gem_Cost_text.text = Convert.ToString (CommonData.Instance.GetSetting ("RespectGemCost"));

        _respect_Free_text.text = Localization.Get ("UI20642").Replace ("%point", Convert.ToString (CommonData.Instance.GetSetting ("RespectFree")));
        _respect_Normal_text.text = Localization.Get ("UI20642").Replace ("%point", Convert.ToString (CommonData.Instance.GetSetting ("RespectCoin")));
        _respect_Gem_text.text = Localization.Get ("UI20642").Replace ("%point", Convert.ToString (CommonData.Instance.GetSetting ("RespectGem")));

        _respect_Free_Title.text = Localization.Get ("UI20656").Replace ("%point", Convert.ToString (CommonData.Instance.GetSetting ("RespectFree")));
        _respect_Normal_Title.text = Localization.Get ("UI20656").Replace ("%point", Convert.ToString (CommonData.Instance.GetSetting ("RespectCoin")));
        _respect_Gem_Title2.text = Localization.Get ("UI20656").Replace ("%point", Convert.ToString (CommonData.Instance.GetSetting ("RespectGem")));

        // Loads the icon texture from resoursepath plus the icon id, for example "Texture/Icon/" +
        // 3. If no such resource exists, the cast gives null.
        _guild_Icon.mainTexture = Resources.Load (resoursepath + Convert.ToString (Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildicon)) as Texture;

        _guild_Rank.spriteName = Convert.ToString (Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildrank);
        _guild_Id.text = Convert.ToString (Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildid);
        _guild_Name.text = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildname;
        _guild_Member.text = Localization.Get ("UI20624").Replace ("%number", Convert.ToString (Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count)).Replace ("%max", Convert.ToString (CommonData.Instance.GetSetting ("GuildLevelMember")));
        _guild_Post.text = Localization.Get ("UI20604") + Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.post;
        _active_text.text = Convert.ToString (Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.stamina);

        // Marks the entry state as unchanged. Each path into a sub-window clears it, and OnUndo
        // restores the snapshot only while it is still true.
        Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.canUpdate = true;

        _respect_Close_Btn.onClick.Add (
            new EventDelegate (() => {
            GameObjectExtensions.SetActiveSafe (_respect_Use, false);
        })
        );


        _getgod_Btn.onClick.Add (
            new EventDelegate (() => {
            // Asks the server for the pending respect gain before showing the gain popup.
            // canUpdate is cleared in the callback even when the state is "Not Join".
            CUIWebService.RequestWithConnectUI ("guild/checkrespect", "{}", true, true, (WebService.CWebServiceResult result) => {
                var resultdata = result.jsonValue.GetMap ();
                if (Convert.ToString (resultdata ["State"]) == "Not Join") {
                    Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild ();
                }
                Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.canUpdate = false;
                _respectgain = Convert.ToInt32 (resultdata ["Gain"]);
                // Remaining respect uses = VIP "WorkShipCount" minus the uses already spent. For
                // example, 5 - 5 = 0, and any value at or below 0 is shown in the red label color
                // instead of green.
                var respectcount = Convert.ToInt32 (Singleton<MainPlayer>.Instance.GetVIPService<int> ("WorkShipCount")) - Convert.ToInt32 (Singleton<MainPlayer>.Instance.Respect);

                string responestrfirst = Singleton<CUIManager>.Instance.greenlb;
                if (respectcount <= 0) {
                    responestrfirst = Singleton<CUIManager>.Instance.redlb;
                }
                // Builds the explanation text by putting the colored remaining count into
                // "%number" and the VIP maximum into "%max", wrapped in a fixed color tag that is
                // closed with "[-]".
                _respect_Gain_Explain.text = "[A9DFFF]" + Localization.Get ("UI20660").Replace ("%number", responestrfirst + Convert.ToString (respectcount))
                .Replace ("%max", Convert.ToString (Singleton<MainPlayer>.Instance.GetVIPService<int> ("WorkShipCount")) + "[-]");
                _respect_Gain_Gain.text = Convert.ToString (_respectgain);

                GameObjectExtensions.SetActiveSafe (_respect_Gain, true);
            });
        })
        );

        _respect_Free_Btn.onClick.Add (
            new EventDelegate (() => {
            RespectClick (0);
        })
        );
        _respect_Normal_Btn.onClick.Add (
            new EventDelegate (() => {
            RespectClick (1);
        })
        );
        _respect_Gem_Btn.onClick.Add (
            new EventDelegate (() => {
            RespectClick (2);
        })
        );

        _respect_Gain_Close_Btn.onClick.Add (
            new EventDelegate (() => {
            GameObjectExtensions.SetActiveSafe (_respect_Gain, false);
        })
        );
        _respect_Gain_Btn.onClick.Add (
            new EventDelegate (() => {
            // The server is only called when checkrespect reported a positive gain; otherwise a
            // localized alert is shown.
            if (_respectgain > 0) {
                CUIWebService.RequestWithConnectUI ("guild/gainrespect", "{}", true, true, (WebService.CWebServiceResult result) => {
                    var resultdata = result.jsonValue.GetMap ();
                    if (Convert.ToString (resultdata ["State"]) == "Not Join") {
                        Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild ();
                        return;
                    }
                    // On success the amount the server returned is shown and added to the local
                    // Coin. The local pending gain is zeroed so a second press shows the alert
                    // instead.
                    Singleton<CUIManager>.Instance.ShowAlertMessage (Localization.Get ("UI20719").Replace ("%money", Convert.ToString (resultdata ["Gain"])));
                    _respectgain = 0;
                    _respect_Gain_Gain.text = Convert.ToString (_respectgain);
                    Singleton<MainPlayer>.Instance.Coin += Convert.ToUInt32 (resultdata ["Gain"]);

                    if (Singleton<MainPlayer>.Instance.fnUpdateUI != null) {
                        Singleton<MainPlayer>.Instance.fnUpdateUI ();
                    }

                });
            } else {
                Singleton<CUIManager>.Instance.ShowAlertMessage (Localization.Get ("UI20724"));
            }
        })
        );

        _manager_Btn.onClick.Add (
            new EventDelegate (() => {
            tempset ();
        })
        );

        _store_Btn.onClick.Add (
            new EventDelegate (() => {
            // Leaving for the shop counts as a change, so OnUndo will not restore the snapshot.
            // Shop number 6 is passed to OnShopClick.
            Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.canUpdate = false;
            OnShopClick (6);
        })
        );

        _hire_Btn.onClick.Add (
            new EventDelegate (() => {
            GameObject window = Singleton<CUIManager>.Instance.ShowWindow ("UILocal/Prefabs/Guild/UIGuildMercenary", true, true, false, false);
            if (window != null) {
                // canUpdate is cleared only when the mercenary window actually opened.
                Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.canUpdate = false;
            }
        })
        );

        // The member list is built here, before the team-fight and stamina handlers are wired.
        SetMemberList ();
        _teamfight_Btn.onClick.Add (
            new EventDelegate (() => {
            onTeamFightClick ();
        })
        );

        // tempui is shared by the press and press-out handlers. A stamina info window is created
        // only while it is null and is anchored to the active button.
        UIGuildStaminaInfo tempui = null;
        _active_Btn.onPress.Add (
            new EventDelegate (() => {
            if (tempui == null) {
                GameObject window = Singleton<CUIManager>.Instance.ShowWindow ("UILocal/Prefabs/Guild/UIGuildStaminaInfo", false, false, false, false);
                if (window != null) {
                    tempui = window.GetComponent<UIGuildStaminaInfo> ();
                    tempui.SetUI (_active_Btn.gameObject);
                }
            }
        })
        );

        // Releasing the press closes the info window if one was created.
        _active_Btn.onPressOut.Add (
            new EventDelegate (() => {
            if (tempui != null) {
                tempui.OnClose ();
            }
        })
        );


        _home_UI_Btn.onClick.Add (new EventDelegate (() => {
            GameObjectExtensions.SetActiveSafe (_home_UI, true);
            GameObjectExtensions.SetActiveSafe (_battle_market_UI, false);
            // Going back to the home page stops the per-frame cooldown refresh in Update.
            openmarket = false;
        }));

        _battle_market_Btn.onClick.Add (new EventDelegate (() => {
            
            // The chip list is fetched first. The market window opens only from the callback,
            // which receives the list and the cost flag parsed by GetChipList.
            GetChipList (new Action<List<object>,bool> ((datalist,beggingcost) => {
                GameObject window = Singleton<CUIManager>.Instance.ShowWindow ("UILocal/Prefabs/Guild/UIGuildBattleMarket", true, false, false, false);
                if (window != null) {
                    var ctrl = window.GetComponent<UIGuildBattleMarket> ();
                    ctrl.SettingUI (datalist,() => {
                        // When the market window reports a begging action, a new cooldown end time
                        // is stored in the snapshot: current UTC time plus GuildChipLimitTime
                        // seconds.
                        NewInfor.GuildInfor.BeggingTime = System.DateTime.UtcNow.AddSeconds (Convert.ToInt32 (CommonData.Instance.GetSetting ("GuildChipLimitTime")));
                    },beggingcost);
                }
            }));    
        }));

        _begging_chip_Btn.onClick.Add (new EventDelegate (() => {
            GameObject window = Singleton<CUIManager>.Instance.ShowWindow ("UILocal/Prefabs/Guild/UIGuildBegging", true, true, true, false);
            if (window != null) {
                var ctrl = window.GetComponent<UIGuildBegging> ();
                ctrl.SettingUI (new Action<List<object>> ((List<object> newdatalist) => {
                    // After a successful begging request, the cooldown end is written both to the
                    // live guild info, which refreshMarketTime reads, and to the snapshot. The
                    // button is disabled, and openmarket is set so Update starts the countdown.
                    Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.BeggingTime = System.DateTime.UtcNow.AddSeconds (Convert.ToInt32 (CommonData.Instance.GetSetting ("GuildChipLimitTime")));
                    NewInfor.GuildInfor.BeggingTime = System.DateTime.UtcNow.AddSeconds (Convert.ToInt32 (CommonData.Instance.GetSetting ("GuildChipLimitTime")));
                    _begging_chip_Btn.isEnabled = false;
                    openmarket = true;
                    begdatalist.Clear ();
                    begdatalist.AddRange (newdatalist);
                    if (begdatalist.Count >= 3) {
                        _begView.enabled = true;
                    };
                    // The wrap content is rebuilt for the new list. Its indices run from 1 - count
                    // up to 0, so 4 entries give -3..0.
                    _beg_Grid.minIndex = -begdatalist.Count () + 1;
                    _beg_Grid.maxIndex = 0;
                    _beg_Grid.Reset ();
                    _beg_Grid.Init ();
                    _begView.ResetPosition ();
                    checkbeg = true;  
                }), beggingcost);
            }
        }));
    
        _boss_btn.onClick.Add (new EventDelegate (() => {
            Singleton<CUIManager>.Instance.ShowWindowByType (UIWindowType.WorldBoss);  
        }));

    }


    private void GetChipList (System.Action<List<object>,bool> _callback)
    {
        // The response is a list. Element 0 is a map holding "State", element 1 is the begging
        // entries and element 2 is a flag where 0 means beggingcost is true.
        CUIWebService.RequestWithConnectUI ("guild/getchiplist", "{}", true, true, (WebService.CWebServiceResult result) => {  
            List<object> dataList = result.jsonValue.GetList ();
            Dictionary<string,object> stateinfor = dataList [0] as Dictionary<string,object>;
            GameObject itemObject = Resources.Load ("UILocal/Prefabs/ItemSlot") as GameObject;
            if (Convert.ToString (stateinfor ["State"]) == "OK") {
                
                begdatalist = dataList [1] as List<object>;
                if (Convert.ToInt32 (dataList [2]) == 0) {
                    beggingcost = true;
                } else {
                    beggingcost = false;
                }

                // With fewer than 3 entries the scroll view is disabled, because the entries fit
                // without scrolling.
                if (begdatalist.Count < 3) {
                    _begView.enabled = false;
                } else {          
                    _begView.enabled = true;
                }

            } else if (Convert.ToString (stateinfor ["State"]) == "Not Join") {
                // On "Not Join" the player is marked as out of the guild and the callback is
                // skipped. Any other state that is not "OK" still calls the callback with the
                // current list and flag.
                Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild ();
				return;
            }
            if (_callback != null) {
                _callback (begdatalist,beggingcost);
            }
        });

    }

    private void SetBattleMarketUI ()
    {
        // The VIP service value is used as a string, because it only fills the "%max" placeholder
        // in the today-count text.
        var getallmonthcount = Singleton<MainPlayer>.Instance.GetVIPService<string> ("GuildContributionCount");

        _today_Count.text = Localization.Get ("UI20825").Replace ("%min", Convert.ToString (Singleton<MainPlayer>.Instance.guildChipGiveCount))
            .Replace ("%max", getallmonthcount);//本日已捐献次数

        // While the cooldown end time lies in the future, the begging button's collider is off and
        // openmarket stays true. Once it has passed, the wait text is cleared and the button takes
        // input again.
        if ((Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.BeggingTime - System.DateTime.UtcNow).TotalSeconds > 0) {
            _begging_chip_Btn.collider.enabled = false;
            openmarket = true;
        } else {
            _wait_Time_Text.text = string.Empty;
            _begging_chip_Btn.collider.enabled = true;
            openmarket = false;
        }
    }

    private void onTeamFightClick ()
    {    
        // Fetches the guild instance lists, stores them in the player's guild information, and
        // then opens the instance window with the same two lists and the player's rank state.
        CUIWebService.RequestWithConnectUI ("guild/getguildinstancelist", "{}", true, true, (WebService.CWebServiceResult result) => {      
            List<object> dataList = result.jsonValue.GetList ();
            Dictionary<string,object> stateinfor = dataList [0] as Dictionary<string,object>;
            if (Convert.ToString (stateinfor ["State"]) == "OK") {
                
                Singleton<MainPlayer>.Instance.GuildInformation.SetGuildInstaneceList (dataList [1] as List<object>, dataList [2] as List<object>);

                GameObject window = Singleton<CUIManager>.Instance.ShowWindow ("UILocal/Prefabs/Guild/UIGuildnewInstance", true, true, false, false);
                if (window != null) {
                    var ctrl = window.GetComponent<UIGuildnewInstance> ();
                    ctrl.SettingUI (dataList [1] as List<object>, dataList [2] as List<object>, Singleton<MainPlayer>.Instance.GuildInformation.FindState ());
                    // After an instance purchase in the child window, the stamina label is
                    // refreshed from the shared guild info.
                    ctrl._buy_Instance = () => {
                        _active_text.text = Convert.ToString (Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.stamina);
                    };
                }
                
            } else if (Convert.ToString (stateinfor ["State"]) == "Not Join") {
                // On "Not Join" the player is marked as out of the guild and no window is opened.
                Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild ();
				return;
            }
        });
    }

    /// <summary>
    /// Opens the manager window and connects its callbacks back to this window. They apply edited
    /// guild data, add or replace members, and report whether the player has the power to manage.
    /// </summary>
    private void tempset ()
    {
        GameObject window = Singleton<CUIManager>.Instance.ShowWindow ("UILocal/Prefabs/Guild/UIGuildManager", true, false, false, false);
        if (window != null) {
            
            // Entering the manager marks the data as changed, so OnUndo will not restore the
            // snapshot over edits made there.
            Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.canUpdate = false;//禁止更動資料
            
            var ctrl = window.GetComponent<UIGuildManager> ();
            
            // The manager edits a new Guild built from the current info, not the shared instance.
            // The edit is written back only through ChangeGuildData or _update_memberlist.
            ctrl._guilddata = new Guild (Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor);
            ctrl._mystate = mystate;
            ctrl._change_GuildData = () => {
                ChangeGuildData (ctrl._guilddata);
            };
            ctrl._add_memberlist = () => {
                // A newly added member is appended to the shared list. The count label is rebuilt,
                // the list is re-sorted and the wrap range grows to cover the new count.
                Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Add (ctrl._addmemberdata);
                _guild_Member.text = Localization.Get ("UI20624").Replace ("%number", Convert.ToString (Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count)).Replace ("%max", Convert.ToString (CommonData.Instance.GetSetting ("GuildLevelMember")));
                SortMember ();
                _grid.minIndex = -Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count () + 1;
                _grid.maxIndex = 0;
                _grid.Reset ();
            };
            ctrl._check_power = () => {
                // Only rank state 0 is reported to the manager as having the power.
                if (mystate == 0) {
                    ctrl._checkstate = true;
                } else {
                    ctrl._checkstate = false;
                }
            };
            
            ctrl._update_memberlist = () => {
                // Replaces the shared member list and guild info with the manager's copies, then
                // refreshes the count label, the sort order and the wrap range.
                Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Clear ();
                Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.AddRange (ctrl._manager_memberdata);
                
                Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor = ctrl._guilddata;
                _guild_Member.text = Localization.Get ("UI20624").Replace ("%number", Convert.ToString (Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count)).Replace ("%max", Convert.ToString (CommonData.Instance.GetSetting ("GuildLevelMember")));
                SortMember ();
                _grid.minIndex = -Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count () + 1;
                _grid.maxIndex = 0;
                _grid.Reset ();
            };
            // Used when the player loses management rights. The list is refreshed the same way as
            // above, and the manager button is hidden.
            ctrl._becomeNormal = () => {
                Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Clear ();
                Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.AddRange (ctrl._manager_memberdata);
                SortMember ();
                _grid.minIndex = -Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count () + 1;
                _grid.maxIndex = 0;
                _grid.Reset ();
                GameObjectExtensions.SetActiveSafe (_manager_Btn.gameObject, false);
            };
        }
    }

    /// <summary>
    /// Sorts the members, reads the player's rank and binds each wrap item to a member by position.
    /// It also fills the fixed fifth slot and wires each member's respect button to open the
    /// respect popup.
    /// </summary>
    public void SetMemberList ()
    {
        SortMember ();

        mystate = Singleton<MainPlayer>.Instance.GuildInformation.FindState ();
        // Ranks above 1 cannot manage, so the manager button is hidden for them.
        if (mystate > 1) {
            GameObjectExtensions.SetActiveSafe (_manager_Btn.gameObject, false);
        }

        _grid.onInitializeItem = (go, Wrap, index) => {
            
            UIGuildMember ctrl = go.GetComponent<UIGuildMember> ();

            // Wrap indices are 0 or negative, so the list position is their absolute value. For
            // example, index -2 shows member 2.
            int position = 0;
            if (index != 0) {
                position = Mathf.Abs (index);
            }

            // Items past the end of the list are hidden. This covers the case where the wrap
            // content has more item objects than there are members.
            if (Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count <= position) {
                GameObjectExtensions.SetActiveSafe (go, false);
                return;
            } else {
                GameObjectExtensions.SetActiveSafe (go, true);
            }
            GuildMember data = Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList [position];

            var _go = _scrollView.GetComponent<UIPanel> ();

            ctrl.manager_option = () => {
            };
            ctrl.Settings (Convert.ToInt32 (data.account), Convert.ToString (data.level), Convert.ToString (data.name), Convert.ToString (data.icon), Convert.ToInt32 (data.state));

            ctrl.respect = () => {
                // When the uses spent have reached the VIP "WorkShipCount" limit, a VIP dialog is
                // shown instead of the popup. Otherwise the popup opens and remembers the target
                // account.
                if (Singleton<MainPlayer>.Instance.Respect >= Convert.ToInt32 (Singleton<MainPlayer>.Instance.GetVIPService<int> ("WorkShipCount"))) {
                    Singleton<CUIManager>.Instance.ShowVIPDialog ("WorkShipCount", Localization.Get ("UI20657"), false);  
                    return;
                }
                GameObjectExtensions.SetActiveSafe (_respect_Use, true);
                _respectid = ctrl._accountid;
            };
        };
        _grid.Reset ();
        // The wrap range covers exactly the member count. One member gives 0..0, and five give
        // -4..0.
        _grid.minIndex = -Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count () + 1;
        _grid.maxIndex = 0;
        if (Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count >= 1) {
            GameObjectExtensions.SetActiveSafe (_member1, true);
        }
        if (Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count >= 2) {
            GameObjectExtensions.SetActiveSafe (_member2, true);
        }
        if (Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count >= 3) {
            GameObjectExtensions.SetActiveSafe (_member3, true);
        }
        if (Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count >= 4) {
            GameObjectExtensions.SetActiveSafe (_member4, true);
        }
        // The fifth slot is set up directly from the sorted list's element 4. Its manager option
        // hides the manager button, and its respect check is the same as for the wrap items.
        if (Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count >= 5) {
            var ctrl = _member5.GetComponent<UIGuildMember> ();
            GuildMember data = Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList [4];     
            var _go = _scrollView.GetComponent<UIPanel> ();

            ctrl.manager_option = () => {
                GameObjectExtensions.SetActiveSafe (_manager_Btn.gameObject, false);
            };
            ctrl.Settings (Convert.ToInt32 (data.account), Convert.ToString (data.level), Convert.ToString (data.name), Convert.ToString (data.icon), Convert.ToInt32 (data.state));
            ctrl.respect = () => {
                if (Singleton<MainPlayer>.Instance.Respect >= Convert.ToInt32 (Singleton<MainPlayer>.Instance.GetVIPService<int> ("WorkShipCount"))) {
                    Singleton<CUIManager>.Instance.ShowVIPDialog ("WorkShipCount", Localization.Get ("UI20657"), false);   
                    return;
                }

                GameObjectExtensions.SetActiveSafe (_respect_Use, true);
                _respectid = ctrl._accountid;
            };
            GameObjectExtensions.SetActiveSafe (_member5, true);
        }
        _scrollView.ResetPosition ();
    }

    /// <summary>
    /// Replaces the shared guild info with the given data and refreshes the post, stamina, icon and
    /// rank header fields from it.
    /// </summary>
    private void ChangeGuildData (Guild data)
    {
        Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor = data;
        _guild_Post.text = Localization.Get ("UI20604") + Convert.ToString (data.post);
        _active_text.text = Convert.ToString (data.stamina);
        _guild_Icon.mainTexture = Resources.Load (resoursepath + data.guildicon) as Texture;
        _guild_Rank.spriteName = data.guildrank;
    }

    /// <summary>
    /// Sends one respect use of the given type (0 free, 1 coin, 2 gem) for _respectid. The count
    /// sent is the local use count plus 1. On success the local count goes up, the cost is taken
    /// locally and stamina is set from the response.
    /// </summary>
    private void UseRespect (int state)
    {


        if (state == 0) {
            var packet = new Dictionary<string, object> ();
            packet ["accountid"] = _respectid;
            packet ["type"] = 0;//花費0 戲光
            packet ["count"] = Singleton<MainPlayer>.Instance.Respect + 1;
            CUIWebService.RequestWithConnectUI ("guild/respectuse", Json.Serialize (packet), true, true, (WebService.CWebServiceResult result) => {
                var resultdata = result.jsonValue.GetMap ();
                if (Convert.ToString (resultdata ["State"]) == "Not Join") {
                    Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild ();
                    return;
                }
                // Only the free branch handles the "Not In" state, with its own alert.
                if (Convert.ToString (resultdata ["State"]) == "Not In") {
                    Singleton<CUIManager>.Instance.ShowAlertMessage (Localization.Get ("UI20839"));
                    return;
                }
                // Both "OK" and "Have Respect" count as success; every other state shows the
                // generic failure alert.
                if ((Convert.ToString (resultdata ["State"]) != "OK") && (Convert.ToString (resultdata ["State"]) != "Have Respect")) {
                    Singleton<CUIManager>.Instance.ShowAlertMessage (Localization.Get ("UI20652"));
                    return;
                }
                Singleton<CUIManager>.Instance.ShowAlertMessage (Localization.Get ("UI20642").Replace ("%point", Convert.ToString (CommonData.Instance.GetSetting ("RespectFree"))));
                Singleton<MainPlayer>.Instance.Respect += 1;
                Singleton<MainPlayer>.Instance.SetStamina (Convert.ToUInt32 (resultdata ["Stamina"]), Convert.ToInt32 (resultdata ["Staminatimer"]));

                if (Singleton<MainPlayer>.Instance.fnUpdateUI != null) {

                    Singleton<MainPlayer>.Instance.fnUpdateUI ();

                }

            });
        } else if (state == 1) {
            // Before any request, coin use checks the local Coin against RespectCoinCost and shows
            // the no-coin dialog when it falls short.
            if (Singleton<MainPlayer>.Instance.Coin < Convert.ToUInt32 (CommonData.Instance.GetSetting ("RespectCoinCost"))) {
                Singleton<CUIManager>.Instance.ShowNoCoinDialog (this);
                return;   
            }

            var packet = new Dictionary<string, object> ();
            packet ["accountid"] = _respectid;
            packet ["type"] = 1;
            packet ["count"] = Singleton<MainPlayer>.Instance.Respect + 1;
            CUIWebService.RequestWithConnectUI ("guild/respectuse", Json.Serialize (packet), true, true, (WebService.CWebServiceResult result) => {
                var resultdata = result.jsonValue.GetMap ();
                if (Convert.ToString (resultdata ["State"]) == "Not Join") {
                    Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild ();
                    return;
                }
                if ((Convert.ToString (resultdata ["State"]) != "OK") && (Convert.ToString (resultdata ["State"]) != "Have Respect")) {
                    Singleton<CUIManager>.Instance.ShowAlertMessage (Localization.Get ("UI20652"));
                    return;
                }
                Singleton<CUIManager>.Instance.ShowAlertMessage (Localization.Get ("UI20642").Replace ("%point", Convert.ToString (CommonData.Instance.GetSetting ("RespectCoin"))));

                Singleton<MainPlayer>.Instance.Respect += 1;
                // The coin cost is taken locally from the setting, not from the response.
                Singleton<MainPlayer>.Instance.Coin -= Convert.ToUInt32 (CommonData.Instance.GetSetting ("RespectCoinCost"));
                Singleton<MainPlayer>.Instance.SetStamina (Convert.ToUInt32 (resultdata ["Stamina"]), Convert.ToInt32 (resultdata ["Staminatimer"]));
                if (Singleton<MainPlayer>.Instance.fnUpdateUI != null) {
                    Singleton<MainPlayer>.Instance.fnUpdateUI ();     
                }
            });
        } else if (state == 2) {
            // Gem use needs the VIP "Respect" service to be non-zero and enough gems for
            // RespectGemCost; each check that fails shows its own dialog.
            if (Convert.ToInt32 (Singleton<MainPlayer>.Instance.GetVIPService<int> ("Respect")) == 0) {
                Singleton<CUIManager>.Instance.ShowVIPDialog ("Respect", string.Empty, true);
                return;   
            }
            if (Singleton<MainPlayer>.Instance.Gem < Convert.ToUInt32 (CommonData.Instance.GetSetting ("RespectGemCost"))) {
                Singleton<CUIManager>.Instance.ShowNoGemDialog (this);
                return;   
            }

            var packet = new Dictionary<string, object> ();
            packet ["accountid"] = _respectid;
            packet ["type"] = 2;
            packet ["count"] = Singleton<MainPlayer>.Instance.Respect + 1;
            CUIWebService.RequestWithConnectUI ("guild/respectuse", Json.Serialize (packet), true, true, (WebService.CWebServiceResult result) => {
                var resultdata = result.jsonValue.GetMap ();
                if (Convert.ToString (resultdata ["State"]) == "Not Join") {
                    Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild ();
                    return;
                }
                if ((Convert.ToString (resultdata ["State"]) != "OK") && (Convert.ToString (resultdata ["State"]) != "Have Respect")) {
                    Singleton<CUIManager>.Instance.ShowAlertMessage (Localization.Get ("UI20652"));
                    return;
                }
                Singleton<CUIManager>.Instance.ShowAlertMessage (Localization.Get ("UI20642").Replace ("%point", Convert.ToString (CommonData.Instance.GetSetting ("RespectGem"))));
                Singleton<MainPlayer>.Instance.Respect += 1;
                // Gems are taken locally through ChangeGem with the RespectGemCost setting.
                Singleton<MainPlayer>.Instance.ChangeGem (0, Convert.ToUInt32 (CommonData.Instance.GetSetting ("RespectGemCost")));
                Singleton<MainPlayer>.Instance.SetStamina (Convert.ToUInt32 (resultdata ["Stamina"]), Convert.ToInt32 (resultdata ["Staminatimer"]));
                if (Singleton<MainPlayer>.Instance.fnUpdateUI != null) {

                    Singleton<MainPlayer>.Instance.fnUpdateUI ();     

                }
            });
        }
        // The popup is hidden as soon as a request is sent, without waiting for the response. The
        // early returns for a coin or VIP shortage leave it open.
        GameObjectExtensions.SetActiveSafe (_respect_Use, false);
    }

    /// <summary>
    /// Picks the setting for the chosen type (RespectFree, RespectCoin or RespectGem) and sends the
    /// respect use only when CheckStamina accepts that amount. Any state other than 0, 1 or 2
    /// checks 0.
    /// </summary>
    private void RespectClick (int state)
    {
        int cost = 0;
        if (state == 0) {
            cost = Convert.ToInt32 (CommonData.Instance.GetSetting ("RespectFree"));
        } else if (state == 1) {
            cost = Convert.ToInt32 (CommonData.Instance.GetSetting ("RespectCoin"));
        } else if (state == 2) {
            cost = Convert.ToInt32 (CommonData.Instance.GetSetting ("RespectGem"));
        }

        if( Singleton<MainPlayer>.Instance.CheckStamina(cost,true))
        {
            UseRespect (state);
        }
    }

    /// <summary>
    /// Sorts members in place: state 0 first, then by ascending state, with members of equal state
    /// ordered by descending level. For example, states 2, 0, 1 sort as 0, 1, 2, and two members of
    /// state 1 at levels 10 and 30 sort as 30, 10.
    /// </summary>
    private void SortMember ()
    {
        if (Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count > 0) {
            Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Sort (delegate(GuildMember x, GuildMember y) {
                var tempx = x as GuildMember;
                var tempy = y as GuildMember;
                int tempstate_x = 0;
                int tempstate_y = 0;
                if (Convert.ToInt32 (tempx.state) == 0) {
                    tempstate_x = 1;
                }
                if (Convert.ToInt32 (tempy.state) == 0) {
                    tempstate_y = 1;
                }
                // The first tier separates state 0 from all other states. The flag difference is
                // -1 when x is state 0 and y is not, which puts x first.
                if (tempstate_y - tempstate_x == 0) {
                    if (Convert.ToInt32 (tempy.state) - Convert.ToInt32 (tempx.state) == 0) {
                        return Convert.ToInt32 (tempy.level) - Convert.ToInt32 (tempx.level);
                    } else {
                        return Convert.ToInt32 (tempx.state) - Convert.ToInt32 (tempy.state);
                    } 
                } else {
                    return tempstate_y - tempstate_x;
                }
            });   
        }
    }

    /// <summary>
    /// While the cooldown runs, the wait text shows the remaining hours, minutes and seconds.
    /// TimeSpan.Hours drops whole days.
    /// </summary>
    private void refreshMarketTime ()
    {
        var leftTime = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.BeggingTime - System.DateTime.UtcNow;
        if (leftTime.TotalSeconds > 0) {
            _wait_Time_Text.text = Localization.Get ("UI20826")
                .Replace ("%hour", Convert.ToString (leftTime.Hours))
                .Replace ("%min", Convert.ToString (leftTime.Minutes))
                .Replace ("%sec", Convert.ToString (leftTime.Seconds)); 
        } else {
            // When the cooldown ends, the button and openmarket are reset through
            // SetBattleMarketUI, the cost flag is set back to true, and the player's own entry is
            // removed from the begging list.
            SetBattleMarketUI (); 
            beggingcost = true;
            foreach (object data in begdatalist) {
                var mydata = data as Dictionary<string,object>;
                if (Convert.ToInt32 (mydata ["AccountID"]) == Singleton<MainPlayer>.Instance.AccountID) {
                    // The loop breaks right after Remove, so the list is not enumerated again
                    // after it changes, and only the first matching entry goes.
                    begdatalist.Remove (data);
                    break;
                }
            }
            if (begdatalist.Count >= 3) {
                _begView.enabled = true;
            } else {
                _begView.enabled = false;
            };
            _beg_Grid.Reset ();
            _begView.ResetPosition ();
        }
    }

    private void Update ()
    {   
        // Runs only while the market countdown is active, so the per-frame countdown work is
        // skipped otherwise.
        if (openmarket == false) {
            return;
        }
        refreshMarketTime ();
    }

    public void GoUpdate ()
    {   
        if (updateInfor != null) {
            updateInfor ();
        }
    }

    void OnShopClick (int ShopNum)
    {
        Debug.Log ("Open Shop = " + ShopNum);
        GameObject window = Singleton<CUIManager>.Instance.ShowWindow ("UILocal/Prefabs/Shop/UIShop", true, true, false, false);
        if (window != null) {
            var ctrl = window.GetComponent<UIShop> ();
            ctrl.Init (ShopNum);
        }
    }

    public override string GetPath ()
    {
        return "UILocal/Prefabs/Guild/UIGuild";
    }

    /// <summary>
    /// 響應退回訊息
    /// </summary>
    public override bool OnUndo ()
    {
        // Back first closes any open respect popup and consumes the back event without closing the
        // window.
        if (_respect_Use.activeSelf || _respect_Gain.activeSelf) {
            GameObjectExtensions.SetActiveSafe (_respect_Use, false);
            GameObjectExtensions.SetActiveSafe (_respect_Gain, false);
            return true;
        } else {  
            // If no sub-window cleared canUpdate and the snapshot has members, the member list,
            // guild info and icon list are put back from NewInfor before closing.
            if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.canUpdate && NewInfor.GuildMemberList.Count != 0) {//沒有去更改訊息,資料回復為進來時的狀態
                Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Clear ();
                Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList = NewInfor.GuildMemberList;
                Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor = new Guild (NewInfor.GuildInfor);

                Singleton<MainPlayer>.Instance.GuildInformation.GuildIconList.Clear ();
                Singleton<MainPlayer>.Instance.GuildInformation.GuildIconList = NewInfor.GuildIconList;
                    
            }
            // canUpdate is cleared and both guild hints are refreshed before the window closes,
            // whichever branch ran.
            Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.canUpdate = false;
            Singleton<CUIManager>.Instance.UpdateHintUI (HintType.eGuildInstance);
            Singleton<CUIManager>.Instance.UpdateHintUI (HintType.eGuild);
            OnClose ();
            return true;
        }
    }
}
