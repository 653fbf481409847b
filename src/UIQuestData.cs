/*
 * Fills one row of the quest list in one of three modes: a regular quest (Init), the VIP daily
 * gift (InitVIP) or free stamina (FreeStamina). Each mode sets the icon and texts, applies
 * finished or unfinished styling through SetType and draws the reward strip through SetReward.
 * Each adds handlers to Button.onClick that send web requests and, on a reply, update MainPlayer
 * state and call the owning UIQuest's Refresh, which rebuilds the rows. InitVIP paints once from
 * cached VIP data, then paints again after player/getVip replies. The free-stamina handler and
 * RefreshFreeStamina share ID, NextID and FreeStaminaValue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIQuestData : MonoBehaviour
{
    public UITexture Icon;
    public UILabel Name, Tip, Progress;
    public UIButton Button;
    public UILabel ButtonText;
    public GameObject RewardObj;
    public UILabel RewardText;
    public GameObject RewardItemIcon, RewardItemAmount;
    /// <summary>
    /// Horizontal gap, in UI units, that SetReward inserts after the caption, after each icon and
    /// after each amount label.
    /// </summary>
    public int RewardPosBuffer = 3;

    /// <summary>
    /// Stamina granted by the shown free-stamina entry after the activity rate is applied;
    /// RefreshFreeStamina sets it and the click handler checks and sends it.
    /// </summary>
    int FreeStaminaValue = 0;

    /// <summary>
    /// Filled by reference in RefreshFreeStamina: a nonzero ID marks an entry that can be claimed
    /// now; otherwise the NextID entry is displayed.
    /// </summary>
    int ID = 0, NextID = 0;

    void SetType(bool finished)
    {
        // Finished rows get a green tint, a green outlined progress label and the claim button
        // sprite and text; unfinished rows get white, black and the other pair.
        GetComponent<UISprite>().color = finished ? new Color(156f / 255f, 1f, 142f / 255f) : Color.white;
        Progress.color = finished ? new Color(40f / 255f, 1f, 0f) : Color.black;
        Progress.effectStyle = finished ? UILabel.Effect.Outline : UILabel.Effect.None;

        Button.normalSprite = finished ? "ID_button_p01" : "ID_button_p03";
        ButtonText.text = finished ? Localization.Get("UI100004") : Localization.Get("UI100005");
    }

    bool IsQusetGuide(Quest q)
    {
        // Init uses this to keep the button visible on unfinished quests that can lead the player
        // somewhere.
        return (q.m_QuestData.m_GuideType != QuestData.Guide.None);
    }

    public void Init(UIQuest mainUI, Quest q)
    {
        SetType(q.IsQuestFinish());

        Icon.mainTexture = Resources.Load("Texture/Icon/" + q.m_QuestData.m_sIconName, typeof(Texture)) as Texture;
        Name.text = Localization.Get(q.m_QuestData.m_sNameID);
        Tip.text = Localization.Get(q.m_QuestData.m_sTipID);
        // Only the first progress value and the first target are shown: progress 3 toward target
        // 10 reads "3/10".
        Progress.text = q.IsQuestFinish() ? Localization.Get("UI100003") : q.m_Progress[0].ToString() + "/" + q.m_QuestData.m_Target[0].m_iValue.ToString();
        Button.gameObject.SetActiveSafe(q.IsQuestFinish() || IsQusetGuide(q));

        NewGuideButton.AddNewGuideButton(Button.gameObject, "Quest", "", q.m_iID.ToString());

        // A finished quest is claimed through quest/finishquest. An unfinished quest starts its
        // guide, passing Hide and Refresh of the parent window as callbacks.
        Button.onClick.Add(new EventDelegate(delegate()
        {
            if (q.IsQuestFinish())
            {
                Dictionary<string, string> jsondata = new Dictionary<string, string>();
                jsondata.Add("id", q.m_iID.ToString());
                string url = "quest/finishquest";
                string msg = MiniJSON.Json.Serialize(jsondata);
                CUIWebService.RequestWithConnectUI(url, msg, true, true, delegate (WebService.CWebServiceResult result)
                {
                    MainPlayer.Instance.questrecord.CloseQuest(q.m_iID);
                    Dictionary<string, object> _response = result.jsonValue.GetMap();
                    // Missing keys default to 0, so a reply without newStamina sets stamina to 0
                    // along with the timer.
                    int _oldLevel = _response.ContainsKey("oldLevel") ? Convert.ToInt32(_response["oldLevel"]) : 0;
                    int _newLevel = _response.ContainsKey("newLevel") ? Convert.ToInt32(_response["newLevel"]) : 0;
                    uint _oldStam = _response.ContainsKey("oldStamina") ? Convert.ToUInt32(_response["oldStamina"]) : 0;
                    uint _newStam = _response.ContainsKey("newStamina") ? Convert.ToUInt32(_response["newStamina"]) : 0;
                    int _staminaTimer = _response.ContainsKey("staminaTimer") ? Convert.ToInt32(_response["staminaTimer"]) : 0;

                    MainPlayer.Instance.SetStamina(_newStam , _staminaTimer);

                    List<object> reward = _response["reward"] as List<object>;
                    List<Item> itemlist = new List<Item>();
                    // Reward entries that lack AttachmentID or Amount are skipped; the others are
                    // shown in the dialog and merged into m_newGotItemList by item ID, adding to
                    // the amount already stored there.
                    foreach (object o in reward)
                    {
                        Dictionary<string, object> _part = o as Dictionary<string, object>;
                        if (_part.ContainsKey("AttachmentID") && _part.ContainsKey("Amount"))
                        {
                            Item _temp = new Item(Convert.ToString(_part["AttachmentID"]), Convert.ToInt32(_part["Amount"]));
                            itemlist.Add(_temp);
                            if (MainPlayer.Instance.m_newGotItemList.ContainsKey(_temp.ID))
                            {
                                MainPlayer.Instance.m_newGotItemList[_temp.ID].Amount += _temp.Amount;
                            }
                            else
                            {
                                MainPlayer.Instance.m_newGotItemList.Add(_temp.ID, _temp);
                            }
                        }
                    }
                    // The parent window is rebuilt only after the player closes the reward dialog.
                    CUIManager.Instance.ShowRewardDialog(string.Empty, string.Empty, itemlist, true, delegate ()
                    {
                        mainUI.Refresh();
                    });

                    UILobby.Instance.MissionDirect(true);
                });
            }
            else
            {
                MainPlayer.Instance.questrecord.gotoGuide(q.m_QuestData.m_GuideType, q.m_QuestData.m_iGuideValue, mainUI.Hide, mainUI.Refresh);
            }
        }));

        // The GuildCoinQuest setting is parsed as a JSON list of quest IDs; if this quest is
        // listed, the guild coin amount in its reward preview is recalculated.
        List<object> activity_quest = MiniJSON.Json.Deserialize(CommonData.Instance.GetSetting("GuildCoinQuest")) as List<object>;
        bool is_activity_quest = false;
        foreach (object o in activity_quest)
        {
            if (q.m_iID == System.Convert.ToInt32(o))
            {
                is_activity_quest = true;
            }
        }

        if (is_activity_quest)
        {
            float rate = Singleton<Main>.Instance.ActivityManager.GetGuildCoinRate();
            List<Item> iulist = new List<Item>();
            List<Item> itemlist = CommonData.Instance.GetRewardList(q.m_QuestData.m_iRewardID);
            foreach (Item it in itemlist)
            {
                if (it.tableID == 6 /*公會幣id為6*/)
                {
                    // Rate below 1 is clamped, so activity_add is never negative. Example: Amount
                    // 100, rate 1.5 and GuildEarn 120 give activity_add (int)(100 × 0.5) = 50 and
                    // a new amount of (int)(100 × 1.2) + 50 = 170.
                    int activity_add = (int)((float)it.Amount * (Math.Max(rate,1) - 1));
                    it.Amount = (int)((float)it.Amount * (MainPlayer.Instance.GetVIPService<float>("GuildEarn") / 100)) + activity_add;
                }
                iulist.Add(it);
            }
            SetReward(iulist);
        }
        else
        {
            SetReward(CommonData.Instance.GetRewardList(q.m_QuestData.m_iRewardID));
        }
    }

    //--- for vip ---
    void _ShowSystemAlertMessge(string label)
    {
        // The %level token in the alert text is replaced by the opening level configured for the
        // given system label.
        string _msg = Localization.Get("UI1007");
        _msg = _msg.Replace("%level", CommonData.Instance.SystemOpenLevel(label).ToString());
        CUIManager.Instance.ShowAlertMessage(_msg);
    }

    public void InitVIP(UIQuest mainUI)
    {
        NewGuideButton.AddNewGuideButton(Button.gameObject, "Quest", "", "VIP");
        List<Item> _templist = new List<Item>();
        //Get Vip description
        foreach (int table_id in CommonData.Instance.mVIPGiftTable.GetIDList())
        {
            // The break means only the first ID from the gift table supplies the icon, title and
            // content, always from CSV index 0.
            int csvIndex = 0;
            Icon.mainTexture = Resources.Load("Texture/Icon/" + CommonData.Instance.mVIPGiftTable.GetValue<string>(table_id, csvIndex, "Icon"), typeof(Texture)) as Texture;

            Name.text = Localization.Get(CommonData.Instance.mVIPGiftTable.GetValue<string>(table_id, csvIndex, "Title"));
            Tip.text = Localization.Get(CommonData.Instance.mVIPGiftTable.GetValue<string>(table_id, csvIndex, "Content"));
            break;
        }

        //初始無資料時按鈕為不可領取
        SetType(false);
        // The first pass uses the cached VipDailyGift. Every gift that can reward now adds its
        // items without merging, and if at least one can, GetVipReward attaches the claim handler.
        if (MainPlayer.Instance.VipDailyGift.Count > 0)
        {
            SetType(true);
            #region Show Reward
            int cantakeOfferCount = 0;
            foreach (KeyValuePair<int, VipDailyInfo> v in MainPlayer.Instance.VipDailyGift)
            {
                if (v.Value.CanRewardNow)
                {
                    cantakeOfferCount++;
                    foreach (KeyValuePair<int, int> reward in v.Value.RewardList)
                    {
                        _templist.Add(new Item(reward.Key, reward.Value));
                    }
                }
            }
            SetReward(_templist);
            if (cantakeOfferCount > 0)
            {
                //Get Offer
                GetVipReward(mainUI);
            }
            else
            {
                //disable Button Txt 今日已領取. 明日請再次回來
                SetType(false);
                // When gifts exist but none can be claimed, the row is styled as unfinished and
                // both the progress label and the button show Q101.
                Progress.text = Localization.Get("Q101");
                ButtonText.text = Localization.Get("Q101");
                RewardText.text = string.Empty;
            }
            #endregion
        }
        else
        {
            RewardText.text = string.Empty;
        }
        // The reply callback captures this same list, so it starts from empty when the second pass
        // fills it.
        _templist.Clear();

        Dictionary<string, string> jsondata = new Dictionary<string, string>();
        jsondata.Add("vipid", "1");
        CUIWebService.RequestWithConnectUI("player/getVip", MiniJSON.Json.Serialize(jsondata), false, false, delegate (WebService.CWebServiceResult result)
        {
            // The row may have been destroyed by a rebuild before the reply arrives; Unity's
            // overloaded equality reports destroyed objects as null, so the callback stops here.
            if (Progress == null)
                return;
            // The reply's handlers replace the cached pass's, so the button takes the gift once.
            Button.onClick.Clear();
            MainPlayer.Instance.VipDailyGift.Clear();
            #region 取得vip setting
            Dictionary<string, object> _response = result.jsonValue.GetMap();
            CJsonValue vip_json = CJsonValue.Parse(_response["vip"].ToString());
            foreach (KeyValuePair<string, object> v in vip_json.GetMap())
            {
                // Each "vip" entry is keyed by VIP ID with an "a:b" value; b is passed as the
                // CanRewardDay argument and a as the third argument. For example, "0:30" gives
                // CanRewardDay 30 and 0.
                string[] temp = v.Value.ToString().Split(':');
                VipDailyInfo _vipd = new VipDailyInfo(int.Parse(v.Key), int.Parse(temp[1]), int.Parse(temp[0]));
                MainPlayer.Instance.VipDailyGift.Add(int.Parse(v.Key), _vipd);
            }
            #endregion
            if (MainPlayer.Instance.VipDailyGift.Count > 0)
            {
                SetType(true);
                #region Show Reward
                int cantakeOfferCount = 0;
                foreach (KeyValuePair<int, VipDailyInfo> v in MainPlayer.Instance.VipDailyGift)
                {
                    if (v.Value.CanRewardNow)
                    {
                        cantakeOfferCount++;
                        foreach (KeyValuePair<int, int> reward in v.Value.RewardList)
                        {
                            // Unlike the cached pass, rewards are merged by table ID: two
                            // claimable gifts that each give item 5 ×10 show as a single item 5
                            // ×20.
                            bool isadd = false;
                            for (int i = 0; i < _templist.Count; i++)
                            {
                                if (_templist[i].tableID == reward.Key)
                                {
                                    _templist[i].Amount += reward.Value;
                                    isadd = true;
                                    break;
                                }
                            }
                            if (isadd == false)
                                _templist.Add(new Item(reward.Key, reward.Value));
                        }
                    }
                }
                SetReward(_templist);
                if (cantakeOfferCount > 0)
                {
                    //Get Offer
                    GetVipReward(mainUI);
                }
                else
                {
                    //disable Button Txt 今日已領取. 明日請再次回來
                    SetType(false);
                    Progress.text = Localization.Get("Q101");
                    ButtonText.text = Localization.Get("Q101");
                    RewardText.text = string.Empty;

                    // After today's gift is claimed, the button only opens the Q102/Q103 dialog.
                    Button.onClick.Add(new EventDelegate(delegate ()
                    {
                        CUIManager.Instance.ShowDialog(string.Empty, string.Empty, Localization.Get("Q102"), Localization.Get("Q103"), null, null, null);
                    }));
                }
                #endregion
            }
            else
            {
                // With no VIP gifts at all, the row is styled as unfinished, shows Q104 and the
                // button opens the store window.
                SetType(false);
                RewardText.text = string.Empty;
                Progress.text = Localization.Get("Q104");
                Button.onClick.Add(new EventDelegate(delegate ()
                {
                    CUIManager.Instance.ShowWindow("UILocal/Prefabs/Store/UIStore");
                }));
            }
        });
    }

    public void GetVipReward(UIQuest mainUI)
    {
        // Created once per call and captured by the click handler, so later claims from this same
        // row append to it.
        List<Item> _templist = new List<Item>();
        Button.onClick.Add(new EventDelegate(delegate ()
        {
            #region 向Server拿vip, 若有, 則show 現有獎勵內容.
            Dictionary<string, string> jsondata = new Dictionary<string, string>();
            jsondata.Add("vipid", "1");
            CUIWebService.RequestWithConnectUI("player/vipReward", MiniJSON.Json.Serialize(jsondata), true, true, delegate (WebService.CWebServiceResult result)
            {
                Dictionary<string, object> _response = result.jsonValue.GetMap();
                // The reply's "code" field is parsed as a boolean string; false ends the callback
                // with no dialog and no refresh.
                if (!bool.Parse(_response["code"].ToString()))
                {
                    return;
                }

                CJsonValue item_json = CJsonValue.Parse(_response["itemList"].ToString());
                Dictionary<int, int> items = new Dictionary<int, int>();
                foreach (KeyValuePair<string, object> v in item_json.GetMap())
                {
                    items.Add(int.Parse(v.Key), int.Parse(v.Value.ToString()));
                }
                if (items.Count > 0)
                {
                    foreach (KeyValuePair<int, int> v in items)
                    {
                        Item _temp_Item = new Item(v.Key, v.Value);
                        _templist.Add(_temp_Item);
                    }
                    CUIManager.Instance.ShowRewardDialog(string.Empty, string.Empty, _templist, true, delegate ()
                    {
                        mainUI.Refresh();
                    });
                }
            }, null);
            #endregion
            //Upadate Recode -not server data
            Dictionary<int, VipDailyInfo> _tempvipd = new Dictionary<int, VipDailyInfo>(MainPlayer.Instance.VipDailyGift);
            // A copy is taken first because the dictionary is cleared and then refilled; each
            // entry keeps its VIPID and CanRewardDay and gets 1 as its third value. This runs
            // right after the request is sent, before any reply.
            MainPlayer.Instance.VipDailyGift.Clear();
            foreach (KeyValuePair<int, VipDailyInfo> v in _tempvipd)
            {
                MainPlayer.Instance.VipDailyGift.Add(v.Key, new VipDailyInfo(v.Value.VIPID, v.Value.CanRewardDay, 1));
            }
        }));
    }

    public void FreeStamina(UIQuest mainUI)
    {
        RefreshFreeStamina();

        NewGuideButton.AddNewGuideButton(Button.gameObject, "Quest", "", "FreeStamina");

        Button.onClick.Add(new EventDelegate(delegate()
        {
            // With ID 0 there is nothing to claim, so the click does nothing; if CheckStamina
            // rejects the amount, the row is repainted and no request is sent.
            if (ID != 0)
            {
                if (!MainPlayer.Instance.CheckStamina(FreeStaminaValue))
                {
                    RefreshFreeStamina();
                    return;
                }

                Dictionary<string, string> jsondata = new Dictionary<string, string>();
                jsondata.Add("id", ID.ToString());
                jsondata.Add("stamina", FreeStaminaValue.ToString());

                CUIWebService.RequestWithConnectUI("quest/freestamina", MiniJSON.Json.Serialize(jsondata), true, true, delegate (WebService.CWebServiceResult result) 
                {
                    Dictionary<string, object> _response = result.jsonValue.GetMap();
                    // Stamina is updated only when both keys are present, but the entry ID is
                    // recorded in FreeStaminaRecord either way; a failed request only repaints the
                    // row.
                    if (_response.ContainsKey("stamina") && _response.ContainsKey("staminaTime"))
                    {
                        MainPlayer.Instance.SetStamina(Convert.ToUInt32(_response["stamina"]), Convert.ToInt32(_response["staminaTime"]));

                        if (MainPlayer.Instance.fnUpdateUI != null)
                            MainPlayer.Instance.fnUpdateUI();
                    }
                    MainPlayer.Instance.FreeStaminaRecord.Add(ID);
                    RefreshFreeStamina();
                    CUIManager.Instance.UpdateHint(UpdateHintType.eQuest);
                    mainUI.Refresh();
                }, delegate (int error_id) 
                {
                    RefreshFreeStamina();
                });
            }
        }));
    }

    void RefreshFreeStamina()
    {
        Main.Instance.GetFreeStamina(ref ID, ref NextID);

        Icon.mainTexture = Resources.Load("Texture/Icon/ID_icon_energy", typeof(Texture)) as Texture;

        GUtTableKey1<int> fsTable = CommonData.Instance.mFreeStaminaTable;
        // When nothing is claimable now, the upcoming entry's texts are shown instead.
        int id = ID != 0 ? ID : NextID;

        Name.text = Localization.Get(fsTable.GetValue<string>(id, "TitleID"));
        // Table hours go through the server UTC conversion and back to local hours before filling
        // the %start and %end tokens.
        int start_time = Main.Instance.UTCHourToHour(Main.Instance.HourToServerUTCHour(fsTable.GetValue<int>(id, "StartHour")));
        int end_time = Main.Instance.UTCHourToHour(Main.Instance.HourToServerUTCHour(fsTable.GetValue<int>(id, "EndHour")));        
        FreeStaminaValue = fsTable.GetValue<int>(id, "Stamina");

        // The activity rate scales the amount and the result is truncated: 50 × 1.25 = 62.5
        // becomes 62.
        FreeStaminaValue = (int)((float)FreeStaminaValue * Main.Instance.ActivityManager.GetFreeStaminaRate());

        Tip.text = Localization.Get(fsTable.GetValue<string>(id, "ContentID")).Replace("%start", start_time.ToString()).Replace("%end", end_time.ToString()).Replace("%stamina", FreeStaminaValue.ToString());
        Progress.text = ID != 0 ? Localization.Get("UI100003") : Localization.Get("UI100006");
        Button.gameObject.SetActiveSafe(ID != 0);
        SetType(ID != 0);

        List<Item> itemlist = new List<Item>();
        // The reward strip shows a single item with table ID 7 whose amount is the scaled stamina
        // value.
        itemlist.Add(new Item(7, FreeStaminaValue));
        SetReward(itemlist);
    }

    public void SetReward(List<Item> list)
    {
        GameObject slot = (GameObject)Resources.Load("UILocal/Prefabs/ItemSlot", typeof(GameObject));

        // Destroy is deferred, so DetachChildren is also called to leave RewardObj with no
        // children at once and keep the old slots out of this frame's layout.
        foreach (Transform child in RewardObj.transform)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
        RewardObj.transform.DetachChildren();

        RewardText.text = Localization.Get("UI100007");

        // Layout runs left to right from the end of the caption: with the caption at x 0, width 60
        // and buffer 3, the first icon sits at 83, its amount label at 106, and the next item
        // starts at 106 + label width + 3.
        Vector3 pos = RewardText.transform.localPosition + new Vector3(RewardText.width + (int)RewardPosBuffer, 0, 0);
        foreach (Item item in list)
        {
            #region Icon
            GameObject mItemSlot = NGUITools.AddChild(RewardObj, slot);
            ItemSlot _itemSlot = mItemSlot.GetComponent<ItemSlot>();
            _itemSlot.SetItem(item, false, ItemSlotType.None, false);
            _itemSlot.ItemAmount.text = string.Empty;
            _itemSlot.transform.localScale = new Vector3(0.41f, 0.41f, 0.41f);
            _itemSlot.transform.localPosition = pos + new Vector3(20, 0, 0);//icon 補償
            #endregion
            pos += new Vector3(40 + RewardPosBuffer, 0, 0);

            #region Icon Amount
            GameObject amount = NGUITools.AddChild(RewardObj, RewardItemAmount);
            UILabel _temp = amount.GetComponent<UILabel>();
            _temp.text = "x" + item.Amount.ToString();
            _temp.transform.localPosition = pos;
            pos += new Vector3(_temp.width + RewardPosBuffer, 0, 0);
            #endregion
        }
    }
    
}
