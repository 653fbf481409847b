/*
 * Drives a chat window with a world tab and a guild tab, both drawn from the shared TempTalkList
 * through a wrap-content grid whose negative indices map onto list positions. Sending goes through
 * Talk_OnClick, which picks the input for the current tab and applies a send cooldown. For the
 * world tab it asks for confirmation and charges gems once the daily free sends are used up.
 * UseTalking then posts to the server and merges the returned messages into the lists. The guild
 * tab also runs a chip request with a countdown that Update ticks while _keepupdate is set.
 * Initialize must run first: it wires every button and builds the list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Window behaviour is spread across button lambdas registered in Initialize, coroutines that clear
/// timing flags, and Update for the request countdown.
/// </summary>
public class UIGuildTalk : CUIWindow
{
    public UIButton _Back_Btn;
    public UIButton _Talk_Btn;
    public UIButton _Guild_Talk_Btn;
    public UIButton _request_Btn;
    public UIButton _tip_Close_Btn;

    public UILabel _TalkText;
    public UILabel _Top_Name;
    public UILabel _Top_Talk;
    public UILabel _request_Time;
    public UILabel _gem_Cost;
    public UILabel _chip_Count;
    public UILabel _chip_Count_Mid;

    public UIPanel _tip_Up;

    public UISprite _Top_BackGround;
    public UISprite _Inside_BackGround;

    public UIInput _input;
    public UIInput _guildinput;

    public UIScrollView _scrollview;
    public UIWrapContent _grid;

    public GameObject _talkprefabL;
    public GameObject _talkprefabR;

    public GameObject _backGround;
    public GameObject _top_Post;

    public GameObject _WorldTop;
    public GameObject _GuildTop;

    public GameObject _ChipHint;
    public GameObject _Tip_UI;
    public GameObject _Post_UI;

    public UIButton worldBtn;
    public UISprite worldSprite;
    public BoxCollider worldBtnCollider;

    public UIButton guildBtn;
    public UISprite guildSprite;
    public BoxCollider guildBtnCollider;

    /// <summary>
    /// Set to 2 while the guild notice is shown at the top, and to 3 when it is hidden.
    /// </summary>
    private int scrollcount = 3;

    //聊天次數限制
    public bool isLimitTalk = false;

    /// <summary>
    /// Selects the active tab: which input is read, which server list receives new messages, and
    /// whether gem rules apply.
    /// </summary>
    private bool isGuildTalk = false;

    private int number;
    /// <summary>
    /// Reset to 0 by timestop2 after each list rebuild.
    /// </summary>
    private int count;

    private Vector3 _basepos = new Vector3(0f, 0f, 0f);
    private int postpos = -1;

    /// <summary>
    /// Send cooldown flag. Talk_OnClick sets it after every attempt, and timestop or a cancelled
    /// confirmation dialog clears it.
    /// </summary>
    private bool tooFast;
    private bool wait;
    /// <summary>
    /// While true, Update refreshes the request countdown label; refreshMarketTime clears it when
    /// the countdown reaches zero.
    /// </summary>
    private bool _keepupdate;

    /// <summary>
    /// Wing id of the player's icon hero, captured once in Initialize and sent with every message
    /// as "wingID".
    /// </summary>
    private int nowHeroWingID;
    /// <summary>
    /// Throttles tab switches: within 5 seconds of a switch, the next one calls TooFastClickTop
    /// instead of GetTalk.
    /// </summary>
    private bool tooFastClickTop;

    /// <summary>
    /// Re-enables both tab colliders at once, then ends the send cooldown after the
    /// "WorldTalkTimeLimit" setting in seconds; a non-numeric setting makes float.Parse throw
    /// before anything is enabled.
    /// </summary>
    private IEnumerator timestop()
    {
        float WorldTalkTimeLimit = float.Parse(CommonData.Instance.GetSetting("WorldTalkTimeLimit"));
        
        worldBtnCollider.enabled = true;
        guildBtnCollider.enabled = true;
        
        yield return new WaitForSeconds(WorldTalkTimeLimit);
        tooFast = false;
    }

    /// <summary>
    /// Ends the tab-switch throttle 5 seconds after it was started.
    /// </summary>
    private IEnumerator timestop3()
    {
        yield return new WaitForSeconds(5f);
        tooFastClickTop = false;
    }

    /// <summary>
    /// Waits for the end of the frame so the grid rebuilt this frame has laid out its items before
    /// the scroll view snaps back to its start.
    /// </summary>
    private IEnumerator timestop2()
    {
        yield return new WaitForEndOfFrame();
        _scrollview.ResetPosition();
        count = 0;
    }

    /// <summary>
    /// Resets the scroll position 0.05 seconds after SetPost, once the notice's new position has
    /// taken effect.
    /// </summary>
    private IEnumerator timestop4()
    {
        yield return new WaitForSeconds(.05f);
        _scrollview.ResetPosition();
    }

    /// <summary>
    /// When the guild has a notice (postguild non-zero), shows it and grows the top background by
    /// twice the notice label height. It then re-anchors the scroll panel 5 units below that
    /// background so messages start under the notice. It also records the scroll view's position in
    /// _basepos.
    /// </summary>
    private void PostInTalk()
    {
        var panel = _scrollview.GetComponent<UIPanel>();

        if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.postguild != 0)
        {
            scrollcount = 2;
            _top_Post.SetActiveSafe(true);
            _Top_Name.text = Localization.Get("UI20604");
            _Top_Talk.text = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.post;

            _Top_BackGround.height = _Top_BackGround.height + _Top_Talk.height * 2;
            _basepos = _scrollview.transform.localPosition;

            panel.topAnchor.Set(_Top_BackGround.transform, 0, -5);
            _Inside_BackGround.topAnchor.Set(_Top_BackGround.transform, 0, 0);
        }
        else
        {
            _top_Post.SetActiveSafe(false);
        }
    }

    /// <summary>
    /// Guards SetPost so the top background is grown for the notice only once; without it, every
    /// tab switch would add the label height again.
    /// </summary>
    private bool first = false;

    /// <summary>
    /// isSet true shows the guild notice at y -50 (only if one exists); false parks it hidden at a
    /// y chosen from the background height. Example: a notice of height 40 on a background of 200
    /// grows it to 280 on the first call, so a hide places it at y 90; at 336 or more it would be
    /// 120.
    /// </summary>
    private void SetPost(bool isSet)
    {
        float posiiont = 60;

        // With no notice, the hidden position is 30 instead of 60, unless a height threshold below
        // overrides it.
        if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.postguild == 0)
        {
            posiiont = 30;
        }

        if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.postguild != 0 && !first)
        {
            _Top_Name.text = Localization.Get("UI20604");
            _Top_Talk.text = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.post;
            _Top_BackGround.height = _Top_BackGround.height + _Top_Talk.height * 2;
            first = true;
        }

        if (!isSet)
        {
            if (_Top_BackGround.height >= 336)
            {
                posiiont = 120;
            }
            else if (_Top_BackGround.height >= 272)
            {
                posiiont = 90;
            }

            _top_Post.transform.localPosition = new Vector3(0, posiiont, 0);
            _top_Post.SetActiveSafe(false);
            scrollcount = 3;
        }
        else
        {
            if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.postguild != 0)
            {
                scrollcount = 2;
                _top_Post.SetActiveSafe(true);
                _top_Post.transform.localPosition = new Vector3(0, -50, 0);
            }
        }
        // The scroll reset is delayed rather than done here, so it sees the notice's new position
        // and active state.
        StartCoroutine(timestop4());
    }

    public void SetTip(bool state)
    {
        _Tip_UI.SetActiveSafe(state);
    }

    /// <summary>
    /// Fills the chip tip with the player's give count and the VIP-based maximum, replacing the
    /// %min and %max placeholders, then shows it; handed to each TalkPrefab as its tip callback.
    /// </summary>
    private void opentip()
    {
        _chip_Count.text = Localization.Get("UI20825").Replace("%min", System.Convert.ToString(Singleton<MainPlayer>.Instance.guildChipGiveCount)).Replace("%max", Singleton<MainPlayer>.Instance.GetVIPService<string>("GuildContributionCount"));

        _Tip_UI.SetActiveSafe(true);
    }

    /// <summary>
    /// Sets up the window, wires all buttons and builds the message list. Steps that read shared
    /// state come before the list build so the first draw uses them.
    /// </summary>
    public override void Initialize()
    {
        _Tip_UI.SetActiveSafe(false);
        _WorldTop.SetActiveSafe(true);
        _GuildTop.SetActiveSafe(false);
        // Looks up the main hero id for the icon hero through the hero table (0 if the column is
        // missing), then reads that hero's current wing.
        int HeroTransformation = Singleton<MainPlayer>.Instance.Heros.GetHero(CommonData.Instance.mHeroTable.GetValue<int>(int.Parse(Singleton<MainPlayer>.Instance.IconHero), "HeroDataMainID", 0)).m_iNowWing;
        nowHeroWingID = HeroTransformation;

        // Hides the notice at start, since the window opens on the world tab.
        SetPost(false);

        // Must be read before ChangeInputText, which puts this cost into the paid placeholder
        // text.
        worldTalkGemCost = int.Parse(CommonData.Instance.GetSetting("WorldTalkCostGem"));

        gameObject.transform.parent.gameObject.SetActiveSafe(true);
        ChangeInputText();
        var panel = _scrollview.GetComponent<UIPanel>();
        // Keeps the scroll panel drawn above the window and the tip panel above the scroll panel.
        panel.depth = Depth + 1;
        _tip_Up.depth = panel.depth + 1;

        _gem_Cost.text = System.Convert.ToString(Singleton<MainPlayer>.Instance.Gem);

        _tip_Close_Btn.onClick.Add(new EventDelegate(() =>
        {
            SetTip(false);
        }));

        // Refreshes the gem label whenever a child window closes, since it may have spent or
        // granted gems.
        this.onSubDestroy.Add(() =>
        {
            _gem_Cost.text = System.Convert.ToString(Singleton<MainPlayer>.Instance.Gem);
        });

        // Opens the chip request window; its callback runs once a request succeeds, with the
        // server's list of new chip entries.
        _request_Btn.onClick.Add(new EventDelegate(() =>
        {
            GameObject go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Guild/UIGuildBegging", true, true, true, false);
            if (go != null)
            {
                var script = go.GetComponent<UIGuildBegging>();
                script.SettingUI((List<object> newdatalist) =>
                {
                    #region 新增乞討貢獻UI更新
                    // Starts the cooldown: the next request is allowed "GuildChipLimitTime"
                    // seconds after the current server time.
                    Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.BeggingTime = Singleton<Main>.Instance.ServerTime.AddSeconds(System.Convert.ToInt32(CommonData.Instance.GetSetting("GuildChipLimitTime")));
                    Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildBegging);
                    #endregion 新增乞討貢獻UI更新

                    //-----這邊刪掉已經有的晶片資料
                    Singleton<MainPlayer>.Instance.TalkInformation.TempTalkList.Clear();
                    // Rebuilds TempTalkList from the guild list, dropping each Type 1 entry whose
                    // account matches any incoming entry, so a player's older request is replaced
                    // rather than duplicated.
                    for (int i = 0; i < Singleton<MainPlayer>.Instance.TalkInformation.GuildTalkList.Count; i++)
                    {
                        bool delete = false;
                        if (Singleton<MainPlayer>.Instance.TalkInformation.GuildTalkList[i].Type == 1)
                        {
                            for (int j = 0; j < newdatalist.Count; j++)
                            {
                                Dictionary<string, object> dic = newdatalist[j] as Dictionary<string, object>;

                                TalkData talk = new TalkData(dic, TalkType.GiveChip);
                                if (Singleton<MainPlayer>.Instance.TalkInformation.GuildTalkList[i].AccountID == talk.AccountID)
                                {
                                    delete = true;
                                    break;
                                }
                            }
                        }
                        if (!delete)
                            Singleton<MainPlayer>.Instance.TalkInformation.TempTalkList.Add(Singleton<MainPlayer>.Instance.TalkInformation.GuildTalkList[i]);
                    }
                    // The incoming entries are appended after the kept ones; SortTalk then puts
                    // the merged list in order.
                    for (int i = 0; i < newdatalist.Count; i++)
                    {
                        Dictionary<string, object> dic = newdatalist[i] as Dictionary<string, object>;

                        TalkData talk = new TalkData(dic, TalkType.GiveChip);
                        Singleton<MainPlayer>.Instance.TalkInformation.TempTalkList.Add(talk);
                    }

                    Singleton<MainPlayer>.Instance.TalkInformation.SortTalk(Singleton<MainPlayer>.Instance.TalkInformation.TempTalkList);

                    // The grid counts down from 0: for 5 entries minIndex is -4, and
                    // onInitializeItem maps indices 0 to -4 onto list positions 0 to 4.
                    _grid.minIndex = -Singleton<MainPlayer>.Instance.TalkInformation.TempTalkList.Count() + 1;
                    _grid.maxIndex = 0;
                    _grid.Init();
                    _scrollview.ResetPosition();

                    _request_Btn.isEnabled = false;
                    _request_Time.gameObject.SetActiveSafe(true);
                    _chip_Count_Mid.gameObject.SetActiveSafe(false);
                    // Switches the window into countdown mode, which Update keeps refreshing until
                    // refreshMarketTime ends it.
                    _keepupdate = true;

                    _ChipHint.SetActiveSafe(false);

                    Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildBegging);
                    Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildTalk);
                    Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eTalk);

                    Singleton<MainPlayer>.Instance._guildbegnotify = false;
                    _gem_Cost.text = System.Convert.ToString(Singleton<MainPlayer>.Instance.Gem);
                    if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
                        Singleton<MainPlayer>.Instance.fnUpdateUI();
                }, Singleton<MainPlayer>.Instance.GuildInformation.Checkbeg);
            }
        }));

        _Back_Btn.onClick.Clear();
        _Back_Btn.onClick.Add(new EventDelegate(() =>
        {
            Back_OnClick();
        }));

        _Talk_Btn.onClick.Clear();
        // Both send buttons share one handler; during the cooldown they only show the "too fast"
        // alert.
        _Talk_Btn.onClick.Add(new EventDelegate(() =>
            {
                if (!tooFast)
                {
                    Talk_OnClick();
                }
                else if (tooFast)
                {
                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20802"));
                }
            }));

        _Guild_Talk_Btn.onClick.Clear();
        _Guild_Talk_Btn.onClick.Add(new EventDelegate(() =>
            {
                if (!tooFast)
                {
                    Talk_OnClick();
                }
                else
                {
                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20802"));
                }
            }));

        // Tab buttons pass false for world and true for guild to the shared switch handler.
        worldBtn.onClick.Clear();
        worldBtn.onClick.Add(new EventDelegate(() =>
        {
            bool isGuild = false;
            ChangeGuildWorldBtn_OnClick(isGuild);
        }));

        guildBtn.onClick.Clear();
        guildBtn.onClick.Add(new EventDelegate(() =>
        {
            bool isGuild = true;
            ChangeGuildWorldBtn_OnClick(isGuild);
        }));

        // Builds the list last, after isGuildTalk and the input text are set, since it reads both.
        Create_TalkList();
    }

    /// <summary>
    /// Reads the input of the active tab. Empty text only shows an alert. A guild message is sent
    /// straight away. A world message first needs a confirmation, which quotes the gem cost once
    /// free sends are used up. In every path except the no-gem return, the cooldown is started at
    /// the end.
    /// </summary>
    private void Talk_OnClick()
    {
        string talkstring = string.Empty;
        if (isGuildTalk)
        {
            talkstring = _guildinput.value;
        }
        else
            talkstring = _input.value;

        if (talkstring != string.Empty)
        {
            if (!isGuildTalk)
            {
                // A paid world send without enough gems opens the no-gem dialog and returns before
                // the cooldown is set.
                if (Singleton<MainPlayer>.Instance.Gem < worldTalkGemCost && isLimitTalk)
                {
                    Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
                    return;
                }
                else
                {
                    if (isLimitTalk)
                    {
                        Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty, Localization.Get("UI260001").Replace("%cost", worldTalkGemCost.ToString()),
                            new EventDelegate(() =>
                            {
                                UseTalking(talkstring);
                            }), new EventDelegate(() =>
                            {
                                // Cancelling the confirmation ends the cooldown that was set when
                                // the dialog opened.
                                tooFast = false;
                            }), null);
                    }
                    else
                    {
                        Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty, Localization.Get("UI260007"),
                          new EventDelegate(() =>
                          {
                              UseTalking(talkstring);
                          }), new EventDelegate(() =>
                          {
                              tooFast = false;
                          }), null);
                    }
                }
            }
            else
            {
                UseTalking(talkstring);
            }
        }
        else
        {
            Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20648"));
        }

        // Set even after an empty-text alert, so repeated empty sends are throttled as well.
        tooFast = true;
        StartCoroutine(timestop());
    }

    private int worldTalkGemCost;

    /// <summary>
    /// Validates the text, builds the request body, and posts it to "player/usetalk". On an "OK"
    /// reply it charges gems for a paid world send and merges the returned messages into the tab's
    /// list and TempTalkList, then rebuilds the grid.
    /// </summary>
    private void UseTalking(string usetalk)
    {
        // This local holds the setting's value and is what the gem charge in the reply handler
        // uses.
        int worldTalkGemCost = int.Parse(CommonData.Instance.GetSetting("WorldTalkCostGem"));
        int cost;
        if (isGuildTalk)
        {
            cost = 50;
        }
        else
        {
            cost = 100;
        }

        Dictionary<string, object> data = new Dictionary<string, object>();

        string marqueeText = usetalk;
        // CheckSpecialText may rewrite the text through ref; a true result rejects the send with
        // an alert before any request is made.
        if (CommonData.Instance.CheckSpecialText(ref marqueeText))
        {
            Singleton<CUIManager>.Instance.ShowAlertMessage("Error Input");
            return;
        }
        data["text"] = marqueeText;
        data["wingID"] = nowHeroWingID;
        data["isGuildTalk"] = isGuildTalk;

        // Last-read times per player, stored as Unix seconds: the first key for the guild tab, the
        // second for the world tab.
        string stringreadtime = PlayerPrefs.GetString("IDReadTalkTime" + Singleton<Main>.Instance.PlayerUniqueLabel);
        string stringreadtime2 = PlayerPrefs.GetString("IDReadTalkTime2" + Singleton<Main>.Instance.PlayerUniqueLabel);

        // Turns the stored seconds back into a DateTime, so the server time difference can be
        // added and the result sent as Unix seconds again.
        System.DateTime dt = new System.DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(System.Convert.ToDouble(stringreadtime));
        System.DateTime dt2 = new System.DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(System.Convert.ToDouble(stringreadtime2));

        // "time" tells the server how far the client has read. It stays 0 when the list is empty,
        // and for the guild tab also when the list holds no Type 0 entry.
        if (isGuildTalk)
        {
            if (Singleton<MainPlayer>.Instance.TalkInformation.GuildTalkList.Count == 0)
            {
                data["time"] = 0;
            }
            else
            {
                data["time"] = 0;
                int _count = Singleton<MainPlayer>.Instance.TalkInformation.GuildTalkList.Count(); 
                for (int i = 0; i < _count; i++)
                {
                    if (Singleton<MainPlayer>.Instance.TalkInformation.GuildTalkList[i].Type == 0)
                    {
                        data["time"] = (dt.AddSeconds(Singleton<Main>.Instance.ServerNowDiff().TotalSeconds) - new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;

                        break;
                    }
                }
            }
        }
        else
        {
            if (Singleton<MainPlayer>.Instance.TalkInformation.TalkList.Count == 0)
            {
                data["time"] = 0;
            }
            else
            {
                data["time"] = (dt2.AddSeconds(Singleton<Main>.Instance.ServerNowDiff().TotalSeconds) - new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
            }
        }

        //•修正時間差異
        data["checktime"] = GLib.GUtTime.DataTimeToUnixTime(Singleton<Main>.Instance.ServerTime);

        // The reply is a list: element 0 carries "State", element 1 the new message dictionaries.
        CUIWebService.RequestWithConnectUI("player/usetalk", MiniJSON.Json.Serialize(data), true, true, (WebService.CWebServiceResult result) =>
        {
            var jsonList = result.jsonValue.GetList();
            var error = jsonList[0] as Dictionary<string, object>;
            if (System.Convert.ToString(error["State"]) == "OK")
            {
                if (!isGuildTalk)
                {
                    if (isLimitTalk)
                    {
                        // Charges the configured cost only for a world send past the free limit; a
                        // free send is counted below instead.
                        Singleton<MainPlayer>.Instance.ChangeGem(0, (uint)worldTalkGemCost);
                        _gem_Cost.text = System.Convert.ToString(Singleton<MainPlayer>.Instance.Gem);
                        if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
                            Singleton<MainPlayer>.Instance.fnUpdateUI();
                    }
                }

                var dataList = jsonList[1] as List<object>;

                for (int i = 0; i < dataList.Count; i++)
                {
                    Dictionary<string, object> _newData = new Dictionary<string, object>();

                    _newData = dataList[i] as Dictionary<string, object>;

                    TalkData talk = new TalkData(_newData, TalkType.Talk);
                    if (isGuildTalk)
                    {
                        // New entries go to the front of the tab's own list and of TempTalkList;
                        // the sort below settles the final order of the shown list.
                        Singleton<MainPlayer>.Instance.TalkInformation.GuildTalkList.Insert(0, talk);
                    }
                    else
                        Singleton<MainPlayer>.Instance.TalkInformation.TalkList.Insert(0, talk);

                    Singleton<MainPlayer>.Instance.TalkInformation.TempTalkList.Insert(0, talk);
                }
                if (!isGuildTalk)
                {
                    // A free world send is counted, a paid one not. ChangeInputText then recomputes
                    // the remaining free count and the placeholder.
                    if (!isLimitTalk)
                        Singleton<MainPlayer>.Instance.usedFreeTalk += 1;
                    ChangeInputText();
                }

                Singleton<MainPlayer>.Instance.TalkInformation.SortTalk(Singleton<MainPlayer>.Instance.TalkInformation.TempTalkList);

                _grid.minIndex = -Singleton<MainPlayer>.Instance.TalkInformation.TempTalkList.Count() + 1;
                _grid.maxIndex = 0;
                _grid.Init();
            }
            else if (System.Convert.ToString(error["State"]) == "Not Join")
            {
                // A player no longer in the guild leaves the handler here, so the inputs keep
                // their text and no read record is saved.
                Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
                return;
            }

            // Any state other than "Not Join" reaches here, so both inputs are cleared and the
            // read time for the tab is saved even when the send failed.
            _input.value = string.Empty;
            _guildinput.value = string.Empty;

            if (isGuildTalk)
            {
                Singleton<MainPlayer>.Instance.TalkInformation.SetGuildRecord();
            }
            else
                Singleton<MainPlayer>.Instance.TalkInformation.SetWorldRecord();

            StartCoroutine(timestop2());
        });

        // These hint refreshes run right after the request is issued, not inside the reply
        // handler.
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildTalk);
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eWorldTalk);
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eTalk);
    }

    /// <summary>
    /// Slides the window out from x 625 to x -510 over 0.3 seconds, reusing or adding a
    /// TweenPosition. It clears the guild chat open flag and closes only once the slide has
    /// finished.
    /// </summary>
    private void Back_OnClick()
    {
        TweenPosition tween = gameObject.GetComponent<TweenPosition>();

        if (tween == null)
        {
            tween = gameObject.AddComponent<TweenPosition>();
        }

        // The tween is disabled before it is configured and reset, so the slide always starts
        // again from the first frame.
        tween.enabled = false;
        tween.from = new Vector3(625f, 0f, 0f);
        tween.to = new Vector3(-510f, 0f, 0f);
        tween.duration = 0.3f;

        tween.ResetToBeginning();
        tween.enabled = true;

        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildTalk);
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eWorldTalk);
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eTalk);

        tween.AddOnFinished(new EventDelegate(() =>
        {
            Singleton<MainPlayer>.Instance.GuildInformation.GuildTalkOpen = false;

            OnClose();
        }));
    }

    /// <summary>
    /// Shows the remaining free world sends, DailyFreeTalk minus usedFreeTalk. With 5 daily and 3
    /// used, it shows 2. At 0 or below it switches to paid mode and the placeholder shows the gem
    /// cost instead. This method only ever sets isLimitTalk to true.
    /// </summary>
    private void ChangeInputText()
    {
        int _limitCount = int.Parse(CommonData.Instance.GetSetting("DailyFreeTalk"));
        _TalkText.text = Localization.Get("UI260004").Replace("%num", (_limitCount - Singleton<MainPlayer>.Instance.usedFreeTalk).ToString());
        _input.defaultText = Localization.Get("UI260004").Replace("%num", (_limitCount - Singleton<MainPlayer>.Instance.usedFreeTalk).ToString());

        if ((_limitCount - Singleton<MainPlayer>.Instance.usedFreeTalk) <= 0)
        {
            isLimitTalk = true;
        }
        if (isLimitTalk)
        {
            _input.defaultText = Localization.Get("UI260006").Replace("%num", (worldTalkGemCost).ToString());
        }
    }

    /// <summary>
    /// Switches tabs only when the target differs from the current one; a guild switch is refused
    /// with an alert when the player has no guild. The talk list is fetched for the tab on every
    /// call except that refusal, throttled to once per 5 seconds.
    /// </summary>
    private void ChangeGuildWorldBtn_OnClick(bool isGuild)
    {
        if (isGuild)
        {
            if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildid == 0)
            {
                Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI30010"));
                return;
            }
            else
            {
                if (!isGuildTalk)
                {
                    _GuildTop.SetActiveSafe(true);
                    _WorldTop.SetActiveSafe(false);

                    isGuildTalk = true;
                    worldBtn.normalSprite = "ID_button_p07a";
                    guildBtn.normalSprite = "ID_button_p07a_1";
                    ChangeInputText();

                    // Restores the request controls on entering the guild tab: countdown mode
                    // while BeggingTime is still ahead of server time, otherwise the request
                    // button is enabled.
                    if ((Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.BeggingTime - Singleton<Main>.Instance.ServerTime).TotalSeconds > 0)
                    {
                        _request_Btn.isEnabled = false;
                        _request_Time.gameObject.SetActiveSafe(true);
                        _chip_Count_Mid.gameObject.SetActiveSafe(false);
                        _keepupdate = true;

                        _ChipHint.SetActiveSafe(false);
                    }
                    else
                    {
                        _request_Time.gameObject.SetActiveSafe(false);
                        _chip_Count_Mid.gameObject.SetActiveSafe(true);
                        _request_Btn.isEnabled = true;
                        _keepupdate = false;
                    }

                    Singleton<MainPlayer>.Instance.TalkInformation.SetGuildRecord();
                }
            }
        }
        else if (isGuildTalk)
        {
            _WorldTop.SetActiveSafe(true);
            _GuildTop.SetActiveSafe(false);

            isGuildTalk = false;
            worldBtn.normalSprite = "ID_button_p07a_1";
            guildBtn.normalSprite = "ID_button_p07a";

            Singleton<MainPlayer>.Instance.TalkInformation.SetWorldRecord();

            _Top_Name.text = Localization.Get("UI20604");
        }

        // During the 5-second throttle the fetch goes through TooFastClickTop instead of GetTalk.
        if (!tooFastClickTop)
        {
            Singleton<MainPlayer>.Instance.TalkInformation.GetTalk(worldBtn.gameObject, false, isGuildTalk);
        }
        else
        {
            Singleton<MainPlayer>.Instance.TalkInformation.TooFastClickTop(worldBtn.gameObject, false, isGuildTalk);
        }

        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildTalk);
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eWorldTalk);
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eTalk);

        // The throttle timer starts only on the first switch of a burst; later switches within the
        // window do not extend it.
        if (!tooFastClickTop)
        {
            StartCoroutine(timestop3());
        }
        tooFastClickTop = true;
    }

    /// <summary>
    /// Destroys every child of the scroll view's transform.
    /// </summary>
    private void ClearScrollVeiw()
    {
        for (int i = 0; i < _scrollview.transform.childCount; i++)
        {
            GameObject go = _scrollview.transform.GetChild(i).gameObject;

            GameObject.Destroy(go);
        }
    }

    /// <summary>
    /// Callback for a TalkPrefab after the player gives a chip: records the player's name on that
    /// entry, redraws every grid item and refreshes the gem display.
    /// </summary>
    private void DeleteList(int index)
    {
        Singleton<MainPlayer>.Instance.TalkInformation.TempTalkList[index].GiveChipName = Singleton<MainPlayer>.Instance.Username;

        _grid.minIndex = -Singleton<MainPlayer>.Instance.TalkInformation.TempTalkList.Count() + 1;
        _grid.maxIndex = 0;
        _grid.ResetAll();
        _scrollview.ResetPosition();

        _gem_Cost.text = System.Convert.ToString(Singleton<MainPlayer>.Instance.Gem);
        if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
            Singleton<MainPlayer>.Instance.fnUpdateUI();
    }

    public void Create_TalkList()
    {
        // Each visible grid item gets index 0 or a negative index, which Abs turns into a
        // TempTalkList position. Items whose position is past the list's end stay hidden, so an
        // empty list shows nothing.
        _grid.onInitializeItem = (GameObject go, int Wrap, int index) =>
        {
            go.SetActiveSafe(false);

            TalkPrefab pre = go.GetComponent<TalkPrefab>();
            int newindex = 0;

            if (index != 0)
            {
                newindex = Mathf.Abs(index);
            }

            if (Singleton<MainPlayer>.Instance.TalkInformation.TempTalkList.Count > newindex)
            {
                go.SetActiveSafe(true);

                TalkData talk = Singleton<MainPlayer>.Instance.TalkInformation.TempTalkList[newindex];

                pre.SettingUI(talk, newindex, DeleteList, opentip);
            }
        };

        _grid.minIndex = -Singleton<MainPlayer>.Instance.TalkInformation.TempTalkList.Count() + 1;
        _grid.maxIndex = 0;
        _grid.Init();

        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildTalk);
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eWorldTalk);
        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eTalk);

        // Opening the list counts as reading the current tab, so its hint flag is cleared.
        if (isGuildTalk)
        {
            Singleton<MainPlayer>.Instance.TalkInformation.GuildTalkHint = false;
        }
        else
        {
            Singleton<MainPlayer>.Instance.TalkInformation.WorldTalkHint = false;
        }

        // The guild notice shows only on the guild tab.
        if (isGuildTalk)
        {
            SetPost(true);
        }
        else
        {
            SetPost(false);
        }

        StartCoroutine(timestop2());
    }

    /// <summary>
    /// While the request countdown is running, updates its label in hours, minutes and seconds.
    /// Once it has run out, it restores the chip count, removes the player's own chip request from
    /// both lists, redraws the grid, re-enables the request button and stops Update from ticking.
    /// </summary>
    private void refreshMarketTime()
    {
        System.TimeSpan currentTime = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.BeggingTime - Singleton<Main>.Instance.ServerTime;
        if (currentTime.TotalSeconds > 0)
        {
            _request_Time.text = Localization.Get("UI20826").Replace("%hour", System.Convert.ToString(currentTime.Hours)).Replace("%min", System.Convert.ToString(currentTime.Minutes)).Replace("%sec", System.Convert.ToString(currentTime.Seconds));
            _request_Time.gameObject.SetActiveSafe(true);
            _chip_Count_Mid.gameObject.SetActiveSafe(false);

            _ChipHint.SetActiveSafe(false);
        }
        else
        {
            _request_Time.gameObject.SetActiveSafe(false);
            _chip_Count_Mid.gameObject.SetActiveSafe(true);

            // Removes only the first matching entry. The loop stops right after removing, so the
            // enumerator is never advanced over the changed list.
            foreach (TalkData talk in Singleton<MainPlayer>.Instance.TalkInformation.TempTalkList)
            {
                if (talk.Type == TalkType.GiveChip && talk.AccountID == Singleton<MainPlayer>.Instance.AccountID)
                {
                    Singleton<MainPlayer>.Instance.TalkInformation.TempTalkList.Remove(talk);
                    Singleton<MainPlayer>.Instance.TalkInformation.GuildTalkList.Remove(talk);
                    break;
                }
            }

            _grid.Init();
            _scrollview.ResetPosition();

            _request_Btn.isEnabled = true;
            _keepupdate = false;
        }
    }

    /// <summary>
    /// Runs every frame. It only rewrites the countdown label while _keepupdate is set, and hands
    /// off to refreshMarketTime once the time has run out, which ends the countdown mode.
    /// </summary>
    private void Update()
    {
        System.TimeSpan currentTime = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.BeggingTime - Singleton<Main>.Instance.ServerTime;
        if (currentTime.TotalSeconds > 0 && _keepupdate)
        {
            _request_Time.text = Localization.Get("UI20826").Replace("%hour", System.Convert.ToString(currentTime.Hours)).Replace("%min", System.Convert.ToString(currentTime.Minutes)).Replace("%sec", System.Convert.ToString(currentTime.Seconds));
        }
        else
        {
            if (!_keepupdate)
                return;

            refreshMarketTime();
        }
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/Guild/UITalk";
    }

    /// <summary>
    /// An undo or back request closes the window through the same slide-out as the back button, and
    /// reports it as handled.
    /// </summary>
    public override bool OnUndo()
    {
        Back_OnClick();

        return true;
    }
}
