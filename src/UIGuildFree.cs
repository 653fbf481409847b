/*
 * Drives the guild window for a player without a guild, with three tabs: a recommended guild list,
 * a creation form and a search by numeric guild ID. Initialize localizes labels, wires every
 * button and opens the list tab, while GetGuildList supplies the entries that feed both the wrap
 * grid callback and the fixed slot _guild4. Creation and search each post a JSON body through
 * CUIWebService and handle the reply in a callback. Creation success and the _open callbacks given
 * to rows call OpenGuild, which queues the full guild window to open when this window is
 * destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UIGuildFree : CUIWindow
{
    public UIButton _choice_Btn;
    public UIButton _create_Btn;
    public UIButton _search_Btn;
    public UIButton _create_CreateGuild_Btn;
    public UIButton _create_GuildIcon_Btn;
    public UIButton _search_Search_Btn;
    public UILabel _title;
    public UILabel _choice;
    public UILabel _create;
    public UILabel _search;
    public UIButton _create_GuildIcon;
    public UILabel _create_Guild;
    public UILabel _create_Input;
    public UILabel _create_Icon;
    public UILabel _create_Cost_Text;
    public UILabel _create_Cost;
    public UILabel _create_ButtonCrate;
    public UILabel _create_ButtonIcon;
    public UILabel _search_GuildID;
    public UILabel _search_Input;
    public UIInput _create_Input_Value;
    public UITexture create_guild_Icon;
    public UISprite create_guild_Rank;
    public GameObject _choice_Btn_Use;
    public GameObject _choice_Btn_Normal;
    public GameObject _create_Btn_Use;
    public GameObject _create_Btn_Normal;
    public GameObject _search_Btn_Use;
    public GameObject _search_Btn_Normal;
    public GameObject _choice_UI;
    public GameObject _create_UI;
    public GameObject _search_UI;
    public GameObject _scrollview;
    public GameObject _guild1;
    public GameObject _guild2;
    public GameObject _guild3;
    public GameObject _guild4;
    public GameObject _search_Result;
    public UIWrapContent _grid;
    public UIGrid _gridView;
    /// <summary>
    /// Entries passed to GetGuildList, each a dictionary read by key; row callbacks write State = 1
    /// back into them, so a row that is initialized again shows the new state.
    /// </summary>
    public List<object> _guildlist;
    /// <summary>
    /// Creation price in gems, read from the GuildCreateCost setting in Initialize and used in the
    /// dialog text, the local gem check and the ChangeGem call.
    /// </summary>
    int _cost;
    string _createguildname;
    /// <summary>
    /// Prefix joined with an icon name to form the Resources path of a guild icon texture.
    /// </summary>
    string resoursepath = "Texture/Icon/";
    /// <summary>
    /// Guild ID from the search field; GetSearchValue hands it to the search result row as text.
    /// </summary>
    private int _search_Guild_Number;

    public override void Initialize()
    {
        // Wires all three tabs and their handlers, fills the creation form defaults, and leaves
        // the list tab showing.
        _title.text = Localization.Get("UI20601");
        _choice.text = Localization.Get("UI20612");
        _create.text = Localization.Get("UI20613");
        _search.text = Localization.Get("UI20614");

        // The fixed slots and the search result stay hidden until GetGuildList or a found search
        // turns them on.
        _guild1.SetActiveSafe(false);
        _guild2.SetActiveSafe(false);
        _guild3.SetActiveSafe(false);
        _guild4.SetActiveSafe(false);
        _search_Result.SetActiveSafe(false);

        UIPanel panel = _scrollview.GetComponent<UIPanel>();
        // The scroll view's panel goes one depth above this window's depth so the list draws over
        // the window's own panel.
        panel.depth = Depth + 1;
        UIControll(_choice_Btn_Use, _choice_UI);

        _choice_Btn.onClick.Add(new EventDelegate(delegate()
        {
            UIControll(_choice_Btn_Use, _choice_UI);
            // Going back to the list tab also calls _grid.Reset, as GetGuildList does after wiring
            // the item callback.
            _grid.Reset();
        }));

        _create_Btn.onClick.Add(new EventDelegate(delegate()
        {
            UIControll(_create_Btn_Use, _create_UI);
        }));

        _search_Btn.onClick.Add(new EventDelegate(delegate()
        {
            UIControll(_search_Btn_Use, _search_UI);
        }));


        _cost = System.Convert.ToInt32(CommonData.Instance.GetSetting("GuildCreateCost"));
        _create_Cost.text = System.Convert.ToString(_cost);
        _create_Input.text = Localization.Get("UI20647");
        _create_Input_Value.value = string.Empty;
        // The default preview is the IconName in row 0 of the guild icon table; the texture's name
        // is what the creation request later sends as the icon.
        create_guild_Icon.mainTexture = Resources.Load(resoursepath + CommonData.Instance.mGuildIconTable.GetValue<string>(0, "IconName")) as Texture;
        _create_CreateGuild_Btn.onClick.Add(new EventDelegate(delegate()
        {
            // Creation first goes through a confirmation dialog whose text has %cost replaced by
            // _cost; the checks and the request run only in its confirm callback.
            Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("UI20698"),
                                                     Localization.Get("UI20678"),
                                                     Localization.Get("UI20613"),
                                                     Localization.Get("UI20715").Replace("%cost", System.Convert.ToString(_cost)),
                                                     new EventDelegate(delegate()
            {
                // The local checks run in order (empty name, banned text, then gems), and each
                // shows its own alert and stops before any request is sent.
                if (_create_Input_Value.value == string.Empty)
                {
                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20648"));
                    return;
                }

                if (CommonData.Instance.checkBanTextName(_create_Input_Value.value))
                {
                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI30020"));
                    return;
                }

                if (Singleton<MainPlayer>.Instance.Gem < _cost)
                {
                    Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
                    return;
                }

                Dictionary<string, object> CreateGuild = new Dictionary<string, object>();
                CreateGuild["name"] = _create_Input.text;
                // The icon is taken from the preview texture's name, so whatever the icon picker
                // last loaded is what gets sent.
                CreateGuild["icon"] = create_guild_Icon.mainTexture.name;

                CUIWebService.RequestWithConnectUI("guild/createguild", MiniJSON.Json.Serialize(CreateGuild), true, true,
                    delegate(WebService.CWebServiceResult result)
                    {
                        // The reply is a list whose first dictionary carries GuildID, holding
                        // either a status word or, on success, the new guild's data; the later
                        // entries are members.
                        List<object> datalist = result.jsonValue.GetList();
                        Dictionary<string, object> dict = datalist[0] as Dictionary<string, object>;

                        // Has Guild, Not Money and Error all show the same alert and fall through
                        // to the fnUpdateUI call after this chain; Have In and Name Error return
                        // before it.
                        if (System.Convert.ToString(dict["GuildID"]) == "Has Guild")
                        {
                            Singleton<MainPlayer>.Instance.GuildInformation.CheckTalkHint();
                            Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20652"));
                        }
                        else if (System.Convert.ToString(dict["GuildID"]) == "Not Money")
                        {
                            Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20652"));
                        }
                        else if (System.Convert.ToString(dict["GuildID"]) == "Error")
                        {
                            Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20652"));
                        }
                        else if(System.Convert.ToString(dict["GuildID"]) == "Have In")
                        {
                            Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("OK"),string.Empty, Localization.Get("UI20817"),null);
                            return;
                        }
                        else if (System.Convert.ToString(dict["GuildID"]) == "Name Error")
                        {
                            Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI30020"));
                            return;
                        }
                        else
                        {
                            // Any other GuildID counts as success, and the remaining work runs in
                            // the callback of the mercenary reload.
                            Singleton<MainPlayer>.Instance.Mercenarys.LoadMercenary(string.Empty, delegate()
                            {
                                OnClose();
                                Singleton<MainPlayer>.Instance.GuildInformation.CheckTalkHint();
                                // The local state is replaced from the reply: _cost goes to
                                // ChangeGem, guild info is rebuilt from the first dictionary, and
                                // the member list is cleared before refilling.
                                Singleton<MainPlayer>.Instance.ChangeGem(0, System.Convert.ToUInt32(_cost));
                                Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor = new Guild(dict);
                                Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Clear();
                                // Removing the guild entry leaves only member dictionaries; a
                                // reply of one guild plus three members yields three GuildMember
                                // objects.
                                datalist.Remove(datalist[0]);
                                for (int i = 0; i < datalist.Count; i++)
                                {
                                    GuildMember _member = new GuildMember(datalist[i] as Dictionary<string, object>);
                                    Singleton<MainPlayer>.Instance.GuildInformation.GuildMemberList.Add(_member);
                                }
                                OpenGuild();

                                if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
                                {
                                    Singleton<MainPlayer>.Instance.fnUpdateUI();
                                }
                            });
                        }

                        // This runs right after the reply for every outcome that did not return;
                        // on success fnUpdateUI is also called inside the mercenary callback.
                        if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
                        {
                            Singleton<MainPlayer>.Instance.fnUpdateUI();
                        }
                    },
                    null,
                    null
                );

                // This runs as soon as the request is issued, without waiting for the reply, and
                // writes the submitted name into the current guild info.
                Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildname = System.Convert.ToString(CreateGuild["name"]);


            }),
                                                     null,
                                                     null);
            
        }));

        _create_GuildIcon.onClick.Add(new EventDelegate(delegate()
        {
            // Opens the icon picker and has it build its icons; its confirm callback swaps the
            // preview texture for the chosen icon.
            GameObject GuildIconPrefab = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Guild/UIGuildIconList");
            if (GuildIconPrefab != null)
            {
                UIGuildIconList ui = GuildIconPrefab.GetComponent<UIGuildIconList>();
                ui._CreateIcon();

                ui._confirm = delegate()
                {
                    create_guild_Icon.mainTexture = Resources.Load(resoursepath + ui._changeIcon) as Texture;
                };
            }
        }));

        // itemp and pic are captured by the search handler, so they keep their values across
        // clicks; pic stays unchanged when a result's WhoCanJoin is not 0, 1 or 2.
        int itemp = 0;
        _search_Input.text = string.Empty;
        string pic = "ID_button_p03b";
        _search_Search_Btn.onClick.Add(new EventDelegate(delegate()
        {
            if (_search_Input.text == string.Empty)
            {
                Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20720"));
                return;
            }

            // Text that does not parse as an int does nothing and shows no alert; zero shows the
            // not-found alert; negative numbers are sent to the server.
            if (int.TryParse(_search_Input.text, out itemp))
            {
                if (System.Convert.ToInt32(itemp) != 0)
                {
                    Dictionary<string, object> SearchGuild = new Dictionary<string, object>();

                    // The ID is stored before the reply only while no number is stored yet; a
                    // found result overwrites it with the searched ID below.
                    if (_search_Guild_Number == 0)
                    {
                        _search_Guild_Number = itemp;
                    }

                    SearchGuild["guild"] = itemp;
                    CUIWebService.RequestWithConnectUI("guild/searchguild", MiniJSON.Json.Serialize(SearchGuild), true, true,
                        delegate(WebService.CWebServiceResult result)
                        {
                            Dictionary<string, object> dict = result.jsonValue.GetMap();

                            // An empty map means no guild matched, and the result row stays as it
                            // was.
                            if (dict.Count() > 0)
                            {
                                _search_Result.SetActiveSafe(true);
                                _search_Guild_Number = itemp;
                                UIGuildList ctrl = _search_Result.GetComponent<UIGuildList>();
                                string btntext = string.Empty;
                                // WhoCanJoin 0, 1 and 2 each pick a button sprite and label; any
                                // other value leaves btntext empty and keeps the previous pic.
                                if (System.Convert.ToInt32(dict["WhoCanJoin"]) == 0)
                                {
                                    pic = "ID_button_p01";
                                    btntext = Localization.Get("UI20615");
                                }
                                else if (System.Convert.ToInt32(dict["WhoCanJoin"]) == 1)
                                {
                                    pic = "ID_button_p03b";
                                    btntext = Localization.Get("UI20616");
                                }
                                else if (System.Convert.ToInt32(dict["WhoCanJoin"]) == 2)
                                {
                                    pic = "ID_button_p02";
                                    btntext = Localization.Get("UI20638");
                                }
                                
                                // The search row gets index 0 because it is not tied to a position
                                // in the wrap list.
                                ctrl.SetUI(System.Convert.ToString(dict["GuildName"])
                                           , System.Convert.ToString(dict["Post"])
                                           , System.Convert.ToInt32(dict["MemberCount"])
                                           , System.Convert.ToInt32(dict["LimitLv"])
                                           , btntext
                                           , System.Convert.ToString(dict["Pic"])
                                           , System.Convert.ToInt32(dict["GuildID"])
                                           , pic
                                           , System.Convert.ToInt32(dict["State"])
                                           , 0
                                           , System.Convert.ToString(dict["Rank"]));

                                ctrl._value = delegate()
                                {
                                    GetSearchValue();
                                };
                                ctrl._close = delegate()
                                {
                                    OnClose();
                                };
                                ctrl._open = delegate()
                                {
                                    OpenGuild();
                                };
                                // Finds the matching entry in _guildlist by GuildID rather than by
                                // index, since the search row has no list position; the loop stops
                                // at the first match.
                                ctrl._changestate = delegate()
                                {
                                    for (int i = 0; i < _guildlist.Count; i++)
                                    {
                                        var tempdata = _guildlist[i] as Dictionary<string, object>;
                                        if (System.Convert.ToInt32(tempdata["GuildID"]) == ctrl._guildID)
                                        {
                                            tempdata["State"] = 1;
                                            break;
                                        }
                                    }
                                };
                            }
                            else
                            {
                                Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20649"));
                            }
                        },
                        null,
                        null
                    );
                }
                else
                {
                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20649"));
                }
            }
        }));
    }


    /// <summary>
    /// Stores the list, wires the wrap callback that fills each reused row from its entry, sets the
    /// grid's index range, and then shows or fills the fixed slots.
    /// </summary>
    public void GetGuildList(List<object> guildlist)
    {
        string btntext = string.Empty;
        string pic = string.Empty;
        _guildlist = guildlist;

        _grid.onInitializeItem = delegate(GameObject go, int Wrap, int index)
        {
            UIGuildList ctrl = go.GetComponent<UIGuildList>();
            // The grid's indexes run from 0 down to 1 - Count, so the absolute value is the list
            // position; with 5 entries, indexes 0 to -4 map to entries 0 to 4.
            int realIndex = 0;
            if (index != 0)
            {
                realIndex = Mathf.Abs(index);
            }

            // Rows whose index lies past the end of the list are hidden.
            if (_guildlist.Count <= realIndex)
            {
                go.SetActiveSafe(false);
                return;
            }

            var tempdata = _guildlist[realIndex] as Dictionary<string, object>;
            // An entry that is not a dictionary leaves the row untouched and sets no callbacks on
            // it.
            if (tempdata != null)
            {
                if (System.Convert.ToInt32(tempdata["WhoCanJoin"]) == 0)
                {
                    btntext = Localization.Get("UI20615");
                    pic = "ID_button_p01";
                }
                else if (System.Convert.ToInt32(tempdata["WhoCanJoin"]) == 1)
                {
                    pic = "ID_button_p03b";
                    btntext = Localization.Get("UI20616");
                }
                else
                {
                    pic = "ID_button_p02";
                    btntext = Localization.Get("UI20638");
                }

                ctrl.SetUI(System.Convert.ToString(tempdata["GuildName"])
                           , System.Convert.ToString(tempdata["Post"])
                           , System.Convert.ToInt32(tempdata["MemberCount"])
                           , System.Convert.ToInt32(tempdata["LimitLv"])
                           , btntext
                           , System.Convert.ToString(tempdata["Pic"])
                           , System.Convert.ToInt32(tempdata["GuildID"])
                           , pic
                           , System.Convert.ToInt32(tempdata["State"])
                           , realIndex
                           , System.Convert.ToString(tempdata["Rank"]));

                ctrl._close = delegate()
                {
                    OnClose();
                };
                ctrl._open = delegate()
                {
                    OpenGuild();
                };
                ctrl._changestate = delegate()
                {
                    // Writes State = 1 into the entry at ctrl._number, so the next initialization
                    // of that row reads the new state.
                    var data = _guildlist[ctrl._number] as Dictionary<string, object>;
                    data["State"] = 1;
                };
            }
        };

        _grid.Reset();
        // A minIndex of 1 - Count and a maxIndex of 0 give Count non-positive indexes, which
        // matches the Abs mapping in the item callback.
        _grid.minIndex = -_guildlist.Count() + 1;
        _grid.maxIndex = 0;

        // The four fixed slots are enabled by list count. Only _guild4 is filled here, from entry
        // 3, with index argument 3.
        if (_guildlist.Count() >= 1)
            _guild1.SetActiveSafe(true);
        if (_guildlist.Count() >= 2)
            _guild2.SetActiveSafe(true);
        if (_guildlist.Count() >= 3)
            _guild3.SetActiveSafe(true);
        if (_guildlist.Count() >= 4)
        {
            _guild4.SetActiveSafe(true);
            UIGuildList ctrl = _guild4.GetComponent<UIGuildList>();
            var tempdata = _guildlist[3] as Dictionary<string, object>;
            // pic and btntext are shared with the item callback above. Any WhoCanJoin value
            // other than 0 or 1 gets the same button as in the item callback.
            if (System.Convert.ToInt32(tempdata["WhoCanJoin"]) == 0)
            {
                pic = "ID_button_p01";
                btntext = Localization.Get("UI20615");
            }
            else if (System.Convert.ToInt32(tempdata["WhoCanJoin"]) == 1)
            {
                pic = "ID_button_p03b";
                btntext = Localization.Get("UI20616");
            }
            else
            {
                pic = "ID_button_p02";
                btntext = Localization.Get("UI20638");
            }
            ctrl.SetUI(System.Convert.ToString(tempdata["GuildName"])
           , System.Convert.ToString(tempdata["Post"])
           , System.Convert.ToInt32(tempdata["MemberCount"])
           , System.Convert.ToInt32(tempdata["LimitLv"])
           , btntext
           , System.Convert.ToString(tempdata["Pic"])
           , System.Convert.ToInt32(tempdata["GuildID"])
           , pic
           , System.Convert.ToInt32(tempdata["State"])
           , 3,System.Convert.ToString(tempdata["Rank"]));

            ctrl._close = delegate()
                {
                    OnClose();
                };
            ctrl._open = delegate()
                {
                    OpenGuild();
                };
            ctrl._changestate = delegate()
            {
                var data = _guildlist[ctrl._number] as Dictionary<string, object>;
                data["State"] = 1;
            };
        }
        else
        {
            _guild4.SetActiveSafe(false);
        }
    }


    /// <summary>
    /// Hides all three tab highlights and panels, then shows the pair passed in, so only that pair
    /// stays visible.
    /// </summary>
    void UIControll(GameObject UI1, GameObject UI2)
    {
        _choice_Btn_Use.SetActiveSafe(false);
        _create_Btn_Use.SetActiveSafe(false);
        _search_Btn_Use.SetActiveSafe(false);
        _choice_UI.SetActiveSafe(false);
        _create_UI.SetActiveSafe(false);
        _search_UI.SetActiveSafe(false);

        UI1.SetActiveSafe(true);
        UI2.SetActiveSafe(true);
    }

    /// <summary>
    /// Adds the UIGuild window's opening to onDestroy, so it appears only when this window is
    /// destroyed.
    /// </summary>
    void OpenGuild()
    {
        onDestroy.Add(delegate()
        {
            GameObject guild = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Guild/UIGuild");
            if (guild != null)
            {
            	
            }
        });
    }

    /// <summary>
    /// Only while the search tab is showing, gives the result row the stored guild ID as a string.
    /// </summary>
    void GetSearchValue()
    {
        if (_search_UI.activeSelf)
        {
            UIGuildList ctrl = _search_Result.GetComponent<UIGuildList>();
            ctrl._searchguild = System.Convert.ToString(_search_Guild_Number);
        }
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/Guild/UIGuildFree";
    }

    /// <summary>
    /// Closes the window and reports the undo as handled by returning true.
    /// </summary>
    public override bool OnUndo()
    {
        OnClose();

        return true;
    }
}
