/*
 * Lets the player edit guild settings on a working Guild object, _newdata, and then save them to
 * the server. SetUI reads _newdata and _guilddata straight away, so both must be set first, and
 * _change_GuildData must be set before a save succeeds or the window is undone. Sub-panels for
 * join type, level limit and gift count, and picker windows for the icon and rank, change only
 * _newdata; RefreshUI then redraws the labels. The confirm button posts every field to
 * guild/updatesetting, and only an "OK" reply copies _newdata into _guilddata. Most server replies
 * are checked for a "Not Join" state, which calls NotInGuild.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class UIGuildSetting : CUIWindow
{
    
    public UIButton _icon_Btn;
    public UILabel _icon_Button_Text;
    public UILabel _icon_Title;
    public UITexture _icon_Icon;

    public UIButton _rank_Btn;
    public UILabel _rank_Button_Text;
    public UISprite _rank_Icon;

    public UIButton _type_Btn;
    public UIButton _setting_All_Btn;
    public UIButton _setting_Line_Btn;
    public UIButton _setting_Not_Btn;
    public UIButton _setting_Close_Btn;
    public UILabel _setting_All_Btn_Text;
    public UILabel _setting_Line_Btn_Text;
    public UILabel _setting_Not_Btn_Text;

    public UILabel _type_Title;
    public UILabel _type_Text;
    public UILabel _type_TopInfor_Text;

    public GameObject _main_UI;
    public GameObject _setting_UI;

    public UIButton _level_Btn;
    public UIButton _level_Close_Btn;
    public UIButton _level_Confirm_Btn;

    public UILabel _level_Title;
    public UILabel _level_Text;
    public UILabel _level_Text2;
    public UILabel _level_Confirm_Button_Text;

    public UIInput _level_Input;

    public GameObject _level_UI;

    public UIButton _gift_Btn;
    public UILabel _gift_Title;
    public UILabel _gift_Text4;

    public UIButton _gift_UI_Btn;
    public UIButton _gift_UI_Close_Btn;
    public UILabel _gift_UI_Button_Text;

    public UILabel _gift_UI_Title;
    public UILabel _gift_UI_Text1;
    public UILabel _gift_UI_Text3;
    public UILabel _gift_UI_Text4;
    public UILabel _gift_UI_Text5;

    public UIInput _gift_Input2;


    public GameObject _gift_UI;

    public UIButton _confirm_Btn;
    public UILabel _confirm_Button_Text;

    public System.Action _add_memberlist;
    public System.Action _change_GuildData;
    public System.Action _nothaveguild;

    public GuildMember _addmemberdata;

    public Guild _guilddata;
    public Guild _newdata;

    /// <summary>
    /// Resource folder prefix; the icon id is appended to it, so icon 3 loads "Texture/Icon/3".
    /// </summary>
    private string resoursepath = "Texture/Icon/";
    private bool firstload;

    /// <summary>
    /// Pending join requests from guild/getjoinlist, kept after the leading state map is removed.
    /// </summary>
    private List<object> _joinlist = new List<object>();

    /// <summary>
    /// Sets only fixed captions; text that depends on guild data is filled in by RefreshUI and
    /// SetGiftUI.
    /// </summary>
    public override void Initialize()
    {

        _icon_Title.text = Localization.Get("UI20663");
        _type_Title.text = Localization.Get("UI20668");        
        _gift_Title.text = Localization.Get("UI20665");

        _icon_Button_Text.text = Localization.Get("UI20666");
        _rank_Button_Text.text = Localization.Get("UI20667");
        _confirm_Button_Text.text = Localization.Get("UI20671");
    }

    /// <summary>
    /// Every call appends another set of onClick handlers with Add and does not clear the earlier
    /// ones.
    /// </summary>
    public void SetUI()
    {
        RefreshUI();

        _main_UI.SetActiveSafe(true);
        _setting_UI.SetActiveSafe(false);
        _level_UI.SetActiveSafe(false);
        _gift_UI.SetActive(false);

        _confirm_Btn.onClick.Add(new EventDelegate(()=>
        {
            // Builds the request body from _newdata alone; nothing reaches the server until this
            // button is pressed.
            var data = new Dictionary<string, object>();
            data["name"] = _newdata.guildname;
            data["pic"] = _newdata.guildicon;
            data["rank"] = _newdata.guildrank;
            data["post"] = _newdata.post;
            data["limitlv"] = _newdata.level;
            data["whocanjoin"] = _newdata.whocanjoin;
            data["cutline"] = _newdata.cutline;

            data["stamina"] = _newdata.stamina;
            data["giftday"] = _newdata.giftday;
            data["giftcount"] = _newdata.giftcount;
            data["postguild"] = _newdata.postguild;

            CUIWebService.RequestWithConnectUI("guild/updatesetting", MiniJSON.Json.Serialize(data), true, true, (result) =>
            {
                var temp = result.jsonValue.GetMap();
                // The reply is a map whose "State" string picks one of three branches; any other
                // state just closes the window.
                if ((string)Convert.ToString(temp["State"]) == "OK")
                {
                    // Only a successful save makes the edited data the saved data and tells the
                    // owner through _change_GuildData.
                    _guilddata = _newdata;
                    _change_GuildData();
                }
                else if ((string)Convert.ToString(temp["State"]) == "Error")
                {
                    // Finds the current player's own member entry by account id and sets its state
                    // to 2, then alerts and closes.
                    for (int i = 0; i < Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Count; i++)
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
                else if ((string)Convert.ToString(temp["State"]) == "Not Join")
                {
                    Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
                    // Returns early, so in this case the window is not closed here.
                    return;
                }
                // Reached after both the "OK" and the "Error" branch.
                OnClose();
                
            }, null);
        }));

        _type_Btn.onClick.Add(new EventDelegate(() =>
        {
            _setting_UI.SetActiveSafe(true);
        }));

        _setting_All_Btn.onClick.Add(new EventDelegate(() =>
        {
            SettingJoin(0);
        }));

        _setting_Line_Btn.onClick.Add(new EventDelegate(() =>
        {
            SettingJoin(1);
        }));

        _setting_Not_Btn.onClick.Add(new EventDelegate(() =>
        {
            SettingJoin(2);
        }));

        _setting_Close_Btn.onClick.Add(new EventDelegate(() =>
        {
            _setting_UI.SetActiveSafe(false);
        }));

        // Preloads the level input with the current limit so the panel opens showing it.
        _level_Input.value = Convert.ToString(_newdata.level);

        _level_Btn.onClick.Add(new EventDelegate(() =>
        {
            _level_Text.text = Convert.ToString(_newdata.level);
            _level_UI.SetActiveSafe(true);
        }));

        _level_Close_Btn.onClick.Add(new EventDelegate(() =>
        {
            _level_UI.SetActiveSafe(false);
        }));

        _level_Confirm_Btn.onClick.Add(new EventDelegate(() =>
        {
            // Empty input is ignored; non-numeric text makes Convert.ToInt32 throw a
            // FormatException.
            if (string.IsNullOrEmpty(_level_Input.value))
                return;
            _newdata.level = Convert.ToInt32(_level_Input.value);
            RefreshUI();
            _level_UI.SetActiveSafe(false);
        }));
        
        // Resources.Load with "as Texture" gives null if no texture exists at that path.
        _icon_Icon.mainTexture = Resources.Load(resoursepath + Convert.ToString(_newdata.guildicon)) as Texture;

        _icon_Btn.onClick.Add(new EventDelegate(() =>
        {
            CUIWebService.RequestWithConnectUI("guild/readguildicon", string.Empty, true, true, (result) =>
            {
                // The reply is a list whose first element is a state map; removing it shifts the
                // icon list to index 0, e.g. [{State}, [icons]] becomes [[icons]].
                var temp = result.jsonValue.GetList();
                var temp2 = temp[0] as Dictionary<string, object>;
                if (Convert.ToString(temp2["State"]) == "Not Join")
                {
                    Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
                    return;
                }
                temp.Remove(temp[0]);

                List<object> _iconlist = temp[0] as List<object>;

                GameObject go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Guild/UIGuildIconList", true, true, false, false);

                if (go != null)
                {
                    UIGuildIconList ui = go.GetComponent<UIGuildIconList>();
                    ui._rank = _newdata.guildrank;
                    ui._LoadIcon(_iconlist);
                    // The picker starts from the saved stamina, not the edited copy.
                    ui._stamina = Convert.ToInt32(_guilddata.stamina);
                    // Choosing an icon only updates the preview and _newdata; the server sees it
                    // on confirm.
                    ui._confirm = delegate
                    {
                        _icon_Icon.mainTexture = Resources.Load(resoursepath + ui._changeIcon) as Texture;
                        _newdata.guildicon = ui._changeIcon;
                    };
                    // Stamina goes into both objects, so an undo that resets _newdata to
                    // _guilddata keeps the new value.
                    ui._changeGuildData = delegate
                    {
                        _newdata.stamina =  ui._stamina;
                        _guilddata.stamina = ui._stamina;
                    };
                }
            },null);
        }));

        _rank_Icon.spriteName = Convert.ToString(_newdata.guildrank);

        _rank_Btn.onClick.Add(new EventDelegate(() =>
        {
            CUIWebService.RequestWithConnectUI("guild/readguildrankicon", string.Empty, true, true, (result) =>
            {
                var temp = result.jsonValue.GetList();
                var temp2 = temp[0] as Dictionary<string, object>;
                if (Convert.ToString(temp2["State"]) == "Not Join")
                {
                    Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
                    return;
                }
                temp.Remove(temp[0]);

                // After the state map is removed, index 0 holds the rank list and index 1 the
                // player's own rank data.
                List<object> _ranklist = temp[0] as List<object>;
                List<object> myrank = temp[1] as List<object>;
            
                GameObject go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Guild/UIGuildRankIcon", true, true, false, false);

                if (go != null)
                {
                    UIGuildRankIcon ui = go.GetComponent<UIGuildRankIcon>();
                    ui.SettingUI(_ranklist, myrank);
                    ui._confirm = delegate
                    {
                        _rank_Icon.spriteName = ui._changeIcon;
                        _newdata.guildrank = ui._changeIcon;
                    };
                    ui._changeGuildData = delegate
                    {
                        _newdata.stamina = ui._stamina;
                        _guilddata.stamina = ui._stamina;
                    };
                }
            },null);
        }));

        

        // SetGiftUI rebuilds the panel's text and handlers each time it opens.
        _gift_Btn.onClick.Add(new EventDelegate(() =>
        {
            _gift_UI.SetActive(true);
            SetGiftUI();
        }));
    }

    /// <summary>
    /// Fetches pending join requests first, and state is applied only when none are pending. Values
    /// 0, 1 and 2 are the codes RefreshUI maps to labels. If requests are pending, a dialog can
    /// open the join-request window instead, and whocanjoin stays unchanged.
    /// </summary>
    private void SettingJoin(int state)
    {
        CUIWebService.RequestWithConnectUI("guild/getjoinlist", "{}", true, true, (result) =>
        {


            var temp = result.jsonValue.GetList();
            var temp2 = temp[0] as Dictionary<string, object>;
            if (Convert.ToString(temp2["State"]) == "Not Join")
            {
                Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
                return;
            }
            temp.Remove(temp[0]);
            _joinlist = temp;

            if (_joinlist.Count != 0)
            {
                Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("UI20698"), Localization.Get("UI20678"), string.Empty, Localization.Get("UI20729"),
                    new EventDelegate(() =>
                    {
                        GameObject go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Guild/UIGuildJoin", true, true, false, false);
                        if (go != null)
                        {
                            UIGuildJoin ui = go.GetComponent<UIGuildJoin>();
                            ui.SetUI(_joinlist);
                            // Passes the accepted member on through _addmemberdata and then calls
                            // the owner's _add_memberlist, which must be set.
                            ui._add_memberlist = () =>
                            {
                                _addmemberdata = ui._addmemberdata;
                                _add_memberlist();
                            };
                        }
                    }), null, null);
            }
            else
            {
                _newdata.whocanjoin = Convert.ToInt32(state);
                RefreshUI();
                _setting_UI.SetActiveSafe(false);
            }
        }, null);
    }

    /// <summary>
    /// Clears both buttons before adding handlers, so opening the panel again does not stack
    /// listeners.
    /// </summary>
    private void SetGiftUI()
    {
        _gift_UI_Title.text = Localization.Get("UI20700");
        _gift_UI_Button_Text.text = Localization.Get("UI20698");
        _gift_UI_Text1.text = Localization.Get("UI20644");
        _gift_UI_Text3.text = Localization.Get("UI20645");
        _gift_Input2.value = Convert.ToString(_newdata.giftcount);

        _gift_UI_Text4.text = Convert.ToString(_newdata.giftcount);
        _gift_UI_Text5.text = Localization.Get("UI20646");

        _gift_UI_Btn.onClick.Clear();
        _gift_UI_Btn.onClick.Add(new EventDelegate(() =>
        {
            // Only the exact text "00" is refused with an alert; any other text is parsed, so "05"
            // stores 5.
            if (_gift_Input2.value == "00")
            {
                Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20725"));
                return;
            }
            _newdata.giftcount = Convert.ToInt32(_gift_Input2.value);

            RefreshUI();
            _gift_UI.SetActive(false);
        }));

        _gift_UI_Close_Btn.onClick.Clear();
        _gift_UI_Close_Btn.onClick.Add(new EventDelegate(() =>
        {
            _gift_UI.SetActive(false);
        }));
    }

    /// <summary>
    /// A whocanjoin value outside 0 to 2 leaves _type_Text with whatever it showed before.
    /// </summary>
    private void RefreshUI()
    {
        if (Convert.ToInt32(_newdata.whocanjoin) == 0)
        {
            _type_Text.text = Localization.Get("UI20637");
        }
        else if (Convert.ToInt32(_newdata.whocanjoin) == 1)
        {
            _type_Text.text = Localization.Get("UI20636");
        }
        else if (Convert.ToInt32(_newdata.whocanjoin) == 2)
        {
            _type_Text.text = Localization.Get("UI20638");
        }

        _type_TopInfor_Text.text = Localization.Get("UI20783");

        _level_Title.text = Localization.Get("UI20643");
        _level_Text.text = Convert.ToString(_newdata.level);
        _level_Text2.text = Convert.ToString(_newdata.level);

        _gift_Text4.text = Convert.ToString(_newdata.giftcount);
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/Guild/UIGuildSetting";
    }

    /// <summary>
    /// The first back press only hides any open sub-panels. A back press with none open drops the
    /// edits by pointing _newdata at _guilddata, notifies the owner, resets the level input and
    /// closes. RefreshUI runs before the reset, so it still draws the edited values.
    /// </summary>
    public override bool OnUndo()
    {
        if (_setting_UI.activeSelf || _level_UI.activeSelf || _gift_UI.activeSelf)
        {
            _setting_UI.SetActiveSafe(false);
            _level_UI.SetActiveSafe(false);
            _gift_UI.SetActiveSafe(false);
        }
        else
        {
            RefreshUI();
            _newdata = _guilddata;
            _change_GuildData();
            _level_Input.value = Convert.ToString(_newdata.level);
            OnClose();
        }
        
        return true;
    }
}
