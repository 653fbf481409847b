/*
 * Drives an activity-quest window. Init takes an activity main record, filters its sub entries and
 * shows them in a recycling list of sub buttons. Picking a sub (OnSubClick) loads its tabs into
 * fixed tab buttons (InitTab). Picking a tab (OnTabClick) picks the quest list that makeQuest
 * binds into a second recycling list, or swaps that list for a purchase panel or an embedded
 * free-stamina view. Shared fields (nowSubID, nowTabID, nowSubBtn, nowTabBtn, questList, EndTime)
 * carry the current selection between these steps, and refresh rebuilds both lists when player
 * data changes. Update calls updateTime about once a second, and updateTime sets isTimeEnd, which
 * blocks the claim, guide and full-reward buttons.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// 活動挑戰任務介面關閉要記得Hide界面外的會卡畫面
/// </summary>
public class UIActivityQuest : CUIWindow
{
    public UIButton CloseBtn;
    public UILabel MainContent;
    public UILabel Content1;
    public UILabel Content2;

    /// <summary>
    /// Sub list widgets: SubWrap recycles the sub buttons, Subspring holds SubPanel in place, and
    /// FullBtn opens the full-reward window when the main record has phase rewards.
    /// </summary>
    public UIWrapContent SubWrap;
    public SpringPanel Subspring;
    public UIPanel SubPanel;
    public UIButton FullBtn;
    public UIGrid SubGrid;
    public GameObject goTab;
    public UISprite contentBG;
    public UISprite questBG;

    /// <summary>
    /// Scrolling quest list; questSpring pulls QuestPanel back to QuestTop each time makeQuest
    /// builds the normal list.
    /// </summary>
    public UIPanel QuestPanel;
    public UIWrapContent QuestWrap;
    public SpringPanel questSpring;

    /// <summary>
    /// Layout applied by Init only when the main record has phase rewards: the panel's y, its
    /// height passed to SetRect, and the wrap's y.
    /// </summary>
    private int panelPosY = 89;
    private int panelSizeY = 350;
    private int subPosY = 136;

    /// <summary>
    /// Background heights chosen in OnSubClick: the notab pair when the selected sub has exactly
    /// one tab and the tab strip is hidden, the hastab pair otherwise.
    /// </summary>
    private int notab_contentBGY = 128;
    private int notab_questBGY = 445;
    private int hastab_contentBGY = 80;
    private int hastab_questBGY = 463;

    /// <summary>
    /// MainHasEndTime is set once in Init; while it is true, OnSubClick never replaces EndTime with
    /// a sub's own end time.
    /// </summary>
    private bool MainHasEndTime;
    private bool SubHasEndTime;
    private bool HasOnlineTime;

    /// <summary>
    /// The texture folder gets the tab's textureName plus a language suffix. The prefab folder
    /// holds the phase icon that Init adds under FullBtn.
    /// </summary>
    private string Iconresoursepath = "UILocal/Texture/";
    private string FullIconresoursepath = "UILocal/Prefabs/ActivityQuest/";

    /// <summary>
    /// SubBtnList and QuestSlotList are filled from the wrap children at runtime. TabBtnList is
    /// public and not filled here, so it must hold buttons before InitTab reads TabBtnList[0].
    /// </summary>
    private List<ActivityQuestSubBtn> SubBtnList = new List<ActivityQuestSubBtn>();
    public List<ActivityQuestTabBtn> TabBtnList = new List<ActivityQuestTabBtn>();
    private List<ActivityQuestSlot> QuestSlotList = new List<ActivityQuestSlot>();

    /// <summary>
    /// Countdown target read by updateTime; it comes from the main record, or from the selected sub
    /// when the main has no end time.
    /// </summary>
    private DateTime EndTime = new DateTime();

    /// <summary>
    /// subList holds the filtered subs; tabList holds the tabs of the selected sub; questList holds
    /// the quests bound into QuestWrap.
    /// </summary>
    private List<ActivityQuestSub> subList = new List<ActivityQuestSub>();
    private List<ActivityQuestTab> tabList = new List<ActivityQuestTab>();
    private List<ActivityQuest> questList = new List<ActivityQuest>();

    /// <summary>
    /// Both start at 0, which makeSub reads as nothing chosen yet. OnSubClick and OnTabClick return
    /// early when the clicked entry's id equals the stored one.
    /// </summary>
    private int nowSubID;
    private int nowTabID;
    /// <summary>
    /// nowSubBtn is the button being acted on. oldSubBtn stays null until a sub with tabs has been
    /// accepted, and only then does OnSubClick's first same-id guard apply.
    /// </summary>
    private ActivityQuestSubBtn nowSubBtn;
    private ActivityQuestSubBtn oldSubBtn;
    private ActivityQuestTabBtn nowTabBtn;
    private ActivityQuestTabBtn oldTabBtn;

    /// <summary>
    /// Set by updateTime; true once the countdown has reached zero.
    /// </summary>
    private bool isTimeEnd;

    //成長型購買
    public UIButton BuyBtn;
    /// <summary>
    /// Purchase panel shown in place of the quest list for growth tabs whose content is not open
    /// yet.
    /// </summary>
    public UILabel BuyText;
    public UITexture BuyTexture;
    public GameObject Buy_UI;

    /// <summary>
    /// Free-stamina view created the first time a free-stamina tab is shown, then reused by
    /// toggling it on and off.
    /// </summary>
    private GameObject FreeStamina;

    /// <summary>
    /// Local position of QuestPanel taken in Initialize, used as the spring target when the quest
    /// list is rebuilt.
    /// </summary>
    private Vector3 QuestTop = Vector3.zero;

    private bool first = true;
    /// <summary>
    /// Registers refresh as the player's quest-refresh callback, asks for a refresh, and puts both
    /// panels one depth above the window so they draw over it. The onSubDestroy callback re-shows
    /// the window and rebuilds the current tab's quests; it reads nowTabBtn, so InitTab must have
    /// run by then.
    /// </summary>
    public override void Initialize()
    {
        Singleton<MainPlayer>.Instance.staticactivituquest.RefreshUI = refresh;
        Singleton<MainPlayer>.Instance.QuestRefresh();
        SubPanel.depth = Depth + 1;
        QuestPanel.depth = Depth + 1;
        CloseBtn.onClick.Add(new EventDelegate(() =>
        {
            OnUndo();
        }));

        // Collected once, because the wrap recycles these same slot objects for every quest list.
        QuestWrap.GetComponentsInChildren(QuestSlotList);

        onSubDestroy.Add(() =>
        {
            Show();

            nowTabBtn.m_tab.sortQuest();
            makeQuest();
            refresh();
        });

        Singleton<CUIManager>.Instance.SetSoftClipSfx(SubPanel, this);

        // Taken before any spring moves the panel, so it is the resting top position.
        QuestTop = QuestPanel.transform.localPosition;

        
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/ActivityQuest/UIActivityQuest";
    }

    /// <summary>
    /// Clears RefreshUI so player data updates no longer call refresh on a closed window; returning
    /// true reports the undo as handled.
    /// </summary>
    public override bool OnUndo()
    {
        OnClose();
        Singleton<MainPlayer>.Instance.staticactivituquest.RefreshUI = null;
        return true;
    }


    /// <summary>
    /// Update adds deltaTime to startTime and calls updateTime once startTime reaches updatetime
    /// (one second).
    /// </summary>
    private float updatetime = 1;
    private float startTime = 0;
    /// <summary>
    /// subID selects a sub to open on start; 0 means let makeSub pick the default.
    /// </summary>
    public void Init(ActivityQuestMain Main, int subID = 0)
    {
        GALVOTIXPlugin.Instance.sendGATrackEvent("Bonus", "12.ActivityStart", null, 0);
        // With phase rewards: the sub panel moves to panelPosY with a 254 by 350 clip rect and
        // zero clip offset, the spring keeps it there, and the phase icon prefab is added under
        // FullBtn.
        if (Main.phaseRewardList.Count > 0)
        {
            SubPanel.transform.localPosition = new Vector3(SubPanel.transform.localPosition.x, panelPosY, SubPanel.transform.localPosition.z);

            SubPanel.SetRect(0, 0, 254, panelSizeY);
            SubPanel.clipOffset = new Vector2(0, 0);

            SubWrap.transform.localPosition = new Vector3(SubWrap.transform.localPosition.x, subPosY, SubWrap.transform.localPosition.z);
         
            FullBtn.gameObject.SetActiveSafe(true);
            Subspring.target = new Vector3(SubPanel.transform.localPosition.x, panelPosY, SubPanel.transform.localPosition.z);
            Subspring.strength = 100;
            Subspring.enabled = true;

            NGUITools.AddChild(FullBtn.gameObject, Resources.Load(FullIconresoursepath + Main.phaseIconName) as GameObject);
        }

        // Sprites start hidden so only rows that makeSub binds to a real sub become visible.
        SubWrap.GetComponentsInChildren(SubBtnList);

        for (int i = 0; i < SubBtnList.Count; i++)
        {
            SubBtnList[i].m_sprite.gameObject.SetActiveSafe(false);
        }

        // For main 0, subs with id -1 are kept only when "OnlineGift" is open at the player's
        // level, and subs with id -3 only when "FreeStamina" is open. Any other sub whose end time
        // has passed is dropped. For example, a sub ending yesterday goes to delete and not to
        // subList.
        if (Main.mainID == 0)
        {
            var delete = new List<ActivityQuestSub>();
            for (int i = 0; i < Main.activityQuestSubList.Count; i++)
            {
                if (Main.activityQuestSubList[i].subID == -1)
                {
                    if (CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "OnlineGift"))
                    {
                        subList.Add(Main.activityQuestSubList[i]);
                    }
                }
                else if (Main.activityQuestSubList[i].subID == -3)
                {
                    if (CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "FreeStamina"))
                    {
                        subList.Add(Main.activityQuestSubList[i]);
                    }
                }
                else
                {
                    if (Main.activityQuestSubList[i].HasEndTime && Main.activityQuestSubList[i].EndTime < DateTime.Now)
                    {
                        var sub = Main.activityQuestSubList[i];
                        delete.Add(sub);
                    }
                    else
                    {
                        subList.Add(Main.activityQuestSubList[i]);
                    }
                }
            }
            // Expired subs are also removed from the stored record. This runs after the scan, so
            // the list being walked is not changed during the walk.
            for (int i = 0; i < delete.Count; i++)
            {
                Singleton<MainPlayer>.Instance.activityQuestRecord.ActivityQuestMap[Main.mainID].activityQuestSubList.Remove(delete[i]);
            }
        }
        else
        {
            // Reference assignment: subList becomes the main record's own list, not a filtered
            // copy.
            subList = Main.activityQuestSubList;
        }

        // makeSub sets the bind callback first; the selection it triggers runs while SubWrap binds
        // its rows.
        makeSub(subID);
        SubWrap.Init();

        MainContent.text = Main.title;
        // Turns literal backslash-n sequences in the title into spaces so it shows on one line.
        MainContent.text = MainContent.text.Replace("\\n", " ");


        // Once set, the main's end time drives the countdown for every sub.
        if (Main.HasEndTime)
        {
            EndTime = Main.EndTime;
            MainHasEndTime = true;
        }

        // The full-reward window gets the main record and the EndTime current at click time; it is
        // blocked once the countdown has ended.
        FullBtn.onClick.Add(new EventDelegate(() =>
        {
            if (isTimeEnd)
            {
                Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI220017"));
                return;
            }

            var go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/ActivityQuest/UIActivityQuestFullGet", ShowWindowParam.eMask, null);
            if (go != null)
            {
                UIActivityQuestFullGet fullGet = go.GetComponent<UIActivityQuestFullGet>();
                fullGet.Init(Main, EndTime);
            }
        }));

        //顯示倒數計時
        updateTime();


    }

    
    /// <summary>
    /// 印出Sub
    /// </summary>
    /// <param name="SubID">顯示指定的Sub</param>
    private void makeSub(int SubID = 0)
    {
        //設定總數
        SubWrap.maxIndex = 0;
        // The wrap is given indices 0 down to -(count-1), and Mathf.Abs(index) maps each row to a
        // subList position. For example, 3 subs give minIndex -2, and rows 0, -1, -2 show subs 0,
        // 1, 2.
        SubWrap.minIndex = -subList.Count + 1;
        SubWrap.onInitializeItem = (go, Wrap, index) =>
        {
            ActivityQuestSubBtn btns = go.GetComponent<ActivityQuestSubBtn>();
            // Rows whose index falls past the list are hidden in the else branch.
            if (Mathf.Abs(index) < subList.Count)
            {
                btns.m_sprite.gameObject.SetActiveSafe(true);

                btns.m_sub = subList[Mathf.Abs(index)];
                btns.Notify.SetActiveSafe(setSubNotify(btns.m_sub));
                btns.m_label.text = btns.m_sub.title;

                // Rows are recycled, so the old handler is cleared first; otherwise each rebind
                // would stack another click handler.
                btns.m_btn.onClick.Clear();
                btns.m_btn.onClick.Add(new EventDelegate(() =>
                {
                    // The UIButton sits on a child of the ActivityQuestSubBtn object, so the
                    // component is looked up on the clicked button's parent.
                    nowSubBtn = UIButton.current.transform.parent.GetComponent<ActivityQuestSubBtn>();
                    if (nowSubBtn != null)
                    {
                        OnSubClick();
                    }
                }));

                // A recycled row that still is nowSubBtn but now shows another sub is set to off,
                // and the row showing nowSubID is set to on.
                if (btns == nowSubBtn && btns.m_sub.subID != nowSubID)
                {
                    btns.m_sprite.spriteName = btns.spriteOFF;
                    btns.m_btn.normalSprite = btns.spriteOFF;
                }
                else if (btns.m_sub.subID == nowSubID)
                {
                    btns.m_sprite.spriteName = btns.spriteON;
                    btns.m_btn.normalSprite = btns.spriteON;
                }


                // Default selection when no SubID is given. If nothing is picked yet,
                // SubBtnList[0] is picked; if there is a single sub, its row is picked. A nonzero
                // SubID picks whichever row shows that sub when it is bound.
                if (SubID == 0 && nowSubBtn == null && nowSubID == 0)
                {
                    nowSubBtn = SubBtnList[0];
                    if (nowSubBtn != null)
                    {
                        OnSubClick();
                    }
                }
                else if (SubID == 0 && subList.Count == 1)
                {
                    nowSubBtn = btns;
                    if (nowSubBtn != null)
                    {
                        OnSubClick();
                    }
                }

                if (SubID != 0 && btns.m_sub.subID == SubID)
                {
                    nowSubBtn = btns;
                    if (nowSubBtn != null)
                    {
                        OnSubClick();
                    }
                }
            }
            else
            {
                btns.m_sprite.gameObject.SetActiveSafe(false);
            }
        };
        SubWrap.ResetAll();
    }

    /// <summary>
    /// 印出Tab
    /// </summary>
    private void InitTab()
    {
        // Shows one tab button per entry in tabList and hides the rest; tabs beyond
        // TabBtnList.Count get no button. nowTabBtn defaults to the first button. makeQuest runs
        // with the first tab's quests that OnSubClick set, then the first tab's click handlers run
        // directly so OnTabClick selects it.
        nowTabBtn = TabBtnList[0];
        for (int i = 0; i < TabBtnList.Count; i++)
        {
            if (i < tabList.Count)
            {
                TabBtnList[i].gameObject.SetActiveSafe(true);
                TabBtnList[i].m_tab = tabList[i];
                TabBtnList[i].m_label.text = tabList[i].title;
                TabBtnList[i].Notify.SetActiveSafe(setTabNotify(TabBtnList[i].m_tab));

                TabBtnList[i].m_btn.onClick.Add(new EventDelegate(() =>
                {   
                    // Falls back to the current nowTabBtn when there is no current button or it
                    // lacks the component, as when InitTab runs the handlers itself.
                    if (UIButton.current != null)
                    {
                        var tab = UIButton.current.GetComponent<ActivityQuestTabBtn>();
                        if (tab != null)
                        {
                            nowTabBtn = tab;
                        }
                    }
                    OnTabClick();
                }));
            }
            else
            {
                TabBtnList[i].gameObject.SetActiveSafe(false);
            }
        }

        makeQuest();
        EventDelegate.Execute(nowTabBtn.m_btn.onClick);
    }

    /// <summary>
    /// 按下Sub按鈕執行
    /// </summary>
    private void OnSubClick()
    {
        // Once a sub has been accepted, clicking the sub already shown does nothing.
        if (oldSubBtn != null)
        {
            if (nowSubBtn.m_sub.subID == nowSubID)
            {
                return;
            }
        }

        // A sub without tabs only shows an alert with %day replaced by its order (order 3 gives
        // "3"), and the current selection stays unchanged.
        if (nowSubBtn.m_sub.activityQuestTabList.Count == 0)
        {
            string SubNullstr = Localization.Get("UI220016");
            SubNullstr = SubNullstr.Replace("%day", nowSubBtn.m_sub.order.ToString());
            Singleton<CUIManager>.Instance.ShowAlertMessage(SubNullstr);
            return;
        }

        oldSubBtn = nowSubBtn;

        // Only when the main has no end time does the sub decide the countdown; a sub without an
        // end time turns it off.
        if (!MainHasEndTime)
        {
            if (nowSubBtn.m_sub.HasEndTime)
            {
                EndTime = nowSubBtn.m_sub.EndTime;
                SubHasEndTime = true;
            }
            else
            {
                SubHasEndTime = false;
            }
        }

        // Highlights the chosen button and turns every other collected button off, using the
        // chosen button's off sprite name.
        nowSubBtn.m_sprite.spriteName = nowSubBtn.spriteON;
        nowSubBtn.m_btn.normalSprite = nowSubBtn.spriteON;

        tabList = nowSubBtn.m_sub.activityQuestTabList;

        for (int i = 0; i < SubBtnList.Count; i++)
        {
            if (SubBtnList[i] != nowSubBtn)
            {
                SubBtnList[i].m_sprite.spriteName = nowSubBtn.spriteOFF;
                SubBtnList[i].m_btn.normalSprite = nowSubBtn.spriteOFF;
            }
        }



        // This check also covers the first call, which skips the earlier guard: if the id already
        // matches, only the visuals are updated and tabs and quests are not rebuilt.
        if (nowSubBtn.m_sub.subID == nowSubID)
        {
            return;
        }
        nowSubID = nowSubBtn.m_sub.subID;

        // Safe because the empty-tab case returned above. It gives makeQuest data before InitTab
        // calls it.
        questList = nowSubBtn.m_sub.activityQuestTabList[0].activityQuestList;

        InitTab();

        // With a single tab, the tab strip is hidden, the backgrounds switch to the notab heights,
        // and the sub's content shows in Content2.
        if (nowSubBtn.m_sub.activityQuestTabList.Count == 1)
        {
            goTab.SetActiveSafe(false);
            contentBG.height = notab_contentBGY;
            questBG.height = notab_questBGY;
            Content2.gameObject.SetActiveSafe(true);
            Content2.text = nowSubBtn.m_sub.content;
        }
        else
        {
            goTab.SetActiveSafe(true);
            contentBG.height = hastab_contentBGY;
            questBG.height = hastab_questBGY;
            Content2.gameObject.SetActiveSafe(false);
        }

        // Refreshes the time text at once instead of waiting for the next one-second tick.
        updateTime();
    }

    /// <summary>
    /// 按下Tab按鈕執行
    /// </summary>
    private void OnTabClick()
    {
        // nowTabID is not reset when the sub changes, so a new sub's first tab with the same id
        // returns here; InitTab has already called makeQuest, so the list is still rebuilt.
        if (nowTabBtn.m_tab.tabID == nowTabID)
        {
            return;
        }

        oldTabBtn = nowTabBtn;
        nowTabID = nowTabBtn.m_tab.tabID;

        nowTabBtn.m_sprite.spriteName = nowTabBtn.sprite_ON;
        nowTabBtn.m_btn.normalSprite = nowTabBtn.sprite_ON;

        // Sorted before the list is taken, so the rows bind in sorted order.
        nowTabBtn.m_tab.sortQuest();
        questList = nowTabBtn.m_tab.activityQuestList;

        for (int i = 0; i < TabBtnList.Count; i++)
        {
            if (TabBtnList[i] != nowTabBtn)
            {
                TabBtnList[i].m_sprite.spriteName = nowTabBtn.sprite_OFF;
                TabBtnList[i].m_btn.normalSprite = nowTabBtn.sprite_OFF;
            }
        }

        // Hides every slot so stale rows do not show while the purchase panel replaces the list or
        // the list is rebuilt.
        for (int i = 0; i < QuestSlotList.Count; i++)
        {
            QuestSlotList[i].showgo.SetActiveSafe(false);
        }

      
        //成長基金-金錢與經驗還沒開啟-購買介面顯示
        if (nowTabBtn.m_tab.tabID < 0 && nowTabBtn.m_tab.textureName != string.Empty)
        {
            // A negative tab id marks a growth tab, and its absolute value is the id given to
            // CheckGrowOpen; for example, tabID -2 checks 2. If that content is not open, the
            // purchase panel replaces the list and makeQuest is skipped.
            int questid = Mathf.Abs(nowTabBtn.m_tab.tabID);
            if (!Singleton<MainPlayer>.Instance.staticactivituquest.CheckGrowOpen(questid))
            {
                QuestWrap.gameObject.SetActiveSafe(false);

                Buy_UI.SetActiveSafe(true);
                BuyBtn.onClick.Clear();
                BuyBtn.onClick.Add(new EventDelegate(() =>
                {
                    // Hide and refresh are passed to gotoGuide as callbacks.
                    Singleton<MainPlayer>.Instance.questrecord.gotoGuide( (QuestData.Guide) nowTabBtn.m_tab.guideType,nowTabBtn.m_tab.guideValue,Hide,refresh);
                }));

                

                BuyText.text = nowTabBtn.m_tab.btnContent;
                
              
                // For any language other than zh-TW, the language code is appended straight to the
                // texture name with no separator.
                if (Localization.language != "zh-TW")
                {
                    BuyTexture.mainTexture = Resources.Load(Iconresoursepath + nowTabBtn.m_tab.textureName + Localization.language) as Texture;
                }
                else
                {
                    BuyTexture.mainTexture = Resources.Load(Iconresoursepath + nowTabBtn.m_tab.textureName) as Texture;
                }
                
                QuestPanel.GetComponent<UIScrollView>().ResetPosition();
                return;
            }
        }

        makeQuest();
    }

    //印出該Sub下面的Quest
    private void makeQuest()
    {
        
        // Three outcomes, tried in order: a purchase panel for a negative-id tab whose first quest
        // targets Level, is not open and has a texture; the embedded free-stamina view when the
        // first quest targets FreeStamina; otherwise the normal quest list. Negative-id tabs are
        // read at activityQuestList[0], so they need at least one quest.
        if (nowTabBtn.m_tab.tabID < 0)
        {
            int questid = Mathf.Abs(nowTabBtn.m_tab.tabID);

            //固定獎勵的顯示方式，不需要任務兌換框  成長型1,2
            if ((nowTabBtn.m_tab.activityQuestList[0].m_staticActivityTargetType == StaticActivityQuest.StaticActivityTargetType.Level &&
                !Singleton<MainPlayer>.Instance.staticactivituquest.CheckGrowOpen(questid)) && nowTabBtn.m_tab.textureName != string.Empty)
            {
                // The purchase panel is shown here without setting BuyBtn or BuyText; those are
                // set in OnTabClick.
                if (FreeStamina != null)
                {
                    FreeStamina.SetActiveSafe(false);
                }

                QuestWrap.gameObject.SetActiveSafe(false);
                Buy_UI.SetActiveSafe(true);
                if (Localization.language != "zh-TW")
                {
                    BuyTexture.mainTexture = Resources.Load(Iconresoursepath + nowTabBtn.m_tab.textureName + Localization.language) as Texture;
                }
                else
                {
                    BuyTexture.mainTexture = Resources.Load(Iconresoursepath + nowTabBtn.m_tab.textureName) as Texture;
                }
                
                QuestPanel.GetComponent<UIScrollView>().ResetPosition();
                return;
            }
            //活動體力
            else if (nowTabBtn.m_tab.activityQuestList[0].m_staticActivityTargetType == StaticActivityQuest.StaticActivityTargetType.FreeStamina)
            {

                QuestWrap.gameObject.SetActiveSafe(false);
                Buy_UI.SetActiveSafe(false);
                if (FreeStamina == null)
                {
                    // Built once under QuestPanel, placed one depth above the window at (-5, 114),
                    // with its Background, CloseBtn, Title and Tip children hidden so it sits
                    // inside this window. FindChild relies on those child names being present.
                    FreeStamina = NGUITools.AddChild(QuestPanel.gameObject, Resources.Load("UILocal/Prefabs/UIFreeStamina") as GameObject);
                    if (FreeStamina != null)
                    {
                        UIFreeStamina uifreestamina = FreeStamina.GetComponent<UIFreeStamina>();
                        uifreestamina.Initialize();
                        uifreestamina.GetComponent<UIPanel>().depth = Depth + 1;
                        uifreestamina.transform.localPosition = new Vector3(-5, 114f);
                        uifreestamina.transform.FindChild("Background").gameObject.SetActiveSafe(false);
                        uifreestamina.transform.FindChild("CloseBtn").gameObject.SetActiveSafe(false);
                        uifreestamina.transform.FindChild("Title").gameObject.SetActiveSafe(false);
                        uifreestamina.transform.FindChild("Tip").gameObject.SetActiveSafe(false);
                    }
                }
                else
                {
                    FreeStamina.SetActiveSafe(true);
                }
                
                QuestPanel.GetComponent<UIScrollView>().ResetPosition();
                return;
            }
        
        }


        // Normal list: show the wrap and hide both alternative views.
        QuestWrap.gameObject.SetActiveSafe(true);
        Buy_UI.SetActiveSafe(false);
        if (FreeStamina != null)
        {
            FreeStamina.SetActiveSafe(false);
        }



        //設定總數
        QuestWrap.maxIndex = 0;
        // Same index scheme as makeSub: rows 0 to -(count-1), mapped through Mathf.Abs.
        QuestWrap.minIndex = -questList.Count + 1;
        QuestWrap.onInitializeItem = (go, Wrap, index) =>
        {
            ActivityQuestSlot slot = go.GetComponent<ActivityQuestSlot>();
            if (Mathf.Abs(index) < questList.Count)
            {
                int index2 = Mathf.Abs(index);
                slot.showgo.SetActiveSafe(true);

                slot.m_quest = questList[index2];
                slot.m_content.text = slot.m_quest.content;
                slot.VipChargeBtn.gameObject.SetActiveSafe(false);



                // Three slot states. An isClose quest shows target/target with no button. A full,
                // claimable quest gets a claim button. Any other quest shows value/target with a
                // go button when it has a guide type, or a plain label when it does not.
                if (slot.m_quest.isClose())
                {
                    slot.m_value.text = slot.m_quest.targetValue.ToString() + "/" + slot.m_quest.targetValue.ToString();
                    slot.m_btn.gameObject.SetActiveSafe(false);
                    slot.notBtnLabel.gameObject.SetActiveSafe(true);
                    slot.notBtnLabel.color = slot.m_closeColor;
                    slot.notBtnLabel.text = Localization.Get("UI220003");

                    if (slot.m_quest.Vip != 0)
                    {
                        slot.Vip.transform.parent.gameObject.SetActiveSafe(true);
                        slot.Vip.text = getVipString(slot.m_quest.Vip, slot.m_quest.VipRate);
                    }
                    else
                    {
                        slot.Vip.transform.parent.gameObject.SetActiveSafe(false);
                    }
                }
                else if (slot.m_quest.isFullTarget() && slot.m_quest.isGetOpen())
                {
                    slot.m_value.text = slot.m_quest.targetValue.ToString() + "/" + slot.m_quest.targetValue.ToString();
                    slot.notBtnLabel.gameObject.SetActiveSafe(false);
                    slot.m_btn.gameObject.SetActiveSafe(true);
                    // The claim label uses the quest's VipRate only when the player's VIP is at
                    // least the quest's Vip. Otherwise rate 0 is passed and getRateBtnString
                    // returns its default text. For example, quest Vip 3 with rate 2 and player
                    // VIP 1 gives the default label.
                    slot.m_btn.normalSprite = slot.getBtnSprite;
                    slot.m_btnSprite.spriteName = slot.getBtnSprite;
                    //判斷是否增幅領取
                    slot.m_btnLabel.text = getRateBtnString(Singleton<MainPlayer>.Instance.VIP >= slot.m_quest.Vip ? slot.m_quest.VipRate : 0);
                    // Cleared because the slot is recycled and may have held a go handler or
                    // another quest's claim handler.
                    slot.m_btn.onClick.Clear();
                    slot.m_btn.onClick.Add(new EventDelegate(() =>
                    {
                        // The slot is two parents above the button. A claim is sent only before
                        // the end time; its callback re-sorts the tab, rebinds the rows and
                        // updates the sub and tab notifies, the hint counter and the lobby.
                        ActivityQuestSlot slot2 = UIButton.current.transform.parent.parent.GetComponent<ActivityQuestSlot>();
                        if (slot2 != null && isTimeEnd == false)
                        {
                        slot2.m_quest.finishActivityQuest(() =>
                        {
                            nowTabBtn.m_tab.sortQuest();
                            QuestWrap.Init();
                            nowSubBtn.Notify.SetActiveSafe(setSubNotify(nowSubBtn.m_sub));
                            nowTabBtn.Notify.SetActiveSafe(setTabNotify(nowTabBtn.m_tab));
                            Singleton<CUIManager>.Instance.UpdateOneTypeHint(UpdateHintType.eActivityQuest);

                                //Lobby任務
                                if (UILobby.Instance != null)
                                {
                                    UILobby.Instance.MissionDirect();
                                }
                            });
                        }
                        else if (isTimeEnd == true)
                        {
                            Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI220017"));
                        }


                    }));

                    //判斷是否達到VIP等級的領取門檻
                    slot.VipChargeBtn.gameObject.SetActiveSafe(Singleton<MainPlayer>.Instance.VIP < slot.m_quest.Vip);
                    // The charge button shows only while the player's VIP is below the quest's
                    // Vip, and it opens the store window.
                    slot.VipChargelb.text = getVipString(slot.m_quest.Vip, slot.m_quest.VipRate);
                    slot.VipChargeBtn.onClick.Clear();
                    slot.VipChargeBtn.onClick.Add(new EventDelegate(() =>
                    {
                        Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Store/UIStore", true, true, true);
                    }));
                    



                }
                else
                {
                    // Shows progress against the target, for example 3/10.
                    slot.m_value.text = slot.m_quest.value.ToString() + "/" + slot.m_quest.targetValue.ToString();
                    if (slot.m_quest.guideType != 0)
                    {
                        slot.m_btn.gameObject.SetActiveSafe(true);
                        slot.notBtnLabel.gameObject.SetActiveSafe(false);
                        slot.m_btn.normalSprite = slot.goBtnSprite;
                        slot.m_btnSprite.spriteName = slot.goBtnSprite;
                        slot.m_btnLabel.text = Localization.Get("UI220005");
                        slot.m_btn.onClick.Clear();
                        slot.m_btn.onClick.Add(new EventDelegate(() =>
                        {
                            ActivityQuestSlot slot2 = UIButton.current.transform.parent.parent.GetComponent<ActivityQuestSlot>();
                            if (slot2 != null && isTimeEnd == false)
                            {
                                // The guide call gets Hide and refresh, so the window hides while
                                // the player follows the guide and rebuilds when called back.
                                Singleton<MainPlayer>.Instance.questrecord.gotoGuide((QuestData.Guide)slot2.m_quest.guideType, slot2.m_quest.guideValue, Hide, refresh);
                            }
                            else if (isTimeEnd == true)
                            {
                                Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI220017"));
                            }
                        }));
                    }
                    else
                    {
                        slot.m_btn.gameObject.SetActiveSafe(false);
                        slot.notBtnLabel.gameObject.SetActiveSafe(true);
                        slot.notBtnLabel.color = slot.m_notFullTargetColor;
                        slot.notBtnLabel.text = Localization.Get("UI220002");

                        if (slot.m_quest.Vip != 0)
                        {
                            slot.Vip.transform.parent.gameObject.SetActiveSafe(true);
                            slot.Vip.text = getVipString(slot.m_quest.Vip, slot.m_quest.VipRate);
                        }
                        else
                        {
                            slot.Vip.transform.parent.gameObject.SetActiveSafe(false);
                        }
                    }
                }



                //獎勵set Item
                setQuestReward(slot.m_quest.rewardList, slot);

                //登入遊戲領取本地支數增加
                if (slot.m_quest.m_staticActivityTargetType == StaticActivityQuest.StaticActivityTargetType.OnlineTime)
                {
                    // Online-time quests hide the progress text; updateTime shows the elapsed time
                    // in Content1 instead.
                    slot.m_value.gameObject.SetActiveSafe(false);
                }
                else
                {
                    slot.m_value.gameObject.SetActiveSafe(true);
                }

            }
            else
            {
                slot.showgo.SetActiveSafe(false);
            }

        };


        // Pulls the list back to its top before rebinding, so a new list starts at its first row.
        questSpring.target = QuestTop;
        questSpring.strength = 10;
        questSpring.enabled = true;
        QuestWrap.Init();

    }

    /// <summary>
    /// 設定Quest的獎勵slot
    /// </summary>
    /// <param name="rewardList"></param>
    /// <param name="slot"></param>
    private void setQuestReward(List<Item> rewardList, ActivityQuestSlot slot)
    {
        // Fills the slot's item cells from the reward list. With more cells than rewards, the
        // first cells are filled and the rest hidden. Otherwise existing cells are filled and new
        // ones are made from itemPrefab at 0.8 scale and kept in m_itemSoltList for later binds.
        // For example, 2 cells and 4 rewards fill cells 0 and 1 and create 2 more; equal counts
        // create none.
        if (slot.m_itemSoltList.Count > rewardList.Count)
        {
            int num = rewardList.Count;
            for (int i = 0; i < slot.m_itemSoltList.Count; i++)
            {
                if (i < num)
                {
                    slot.m_itemSoltList[i].SetItem(rewardList[i], true, ItemSlotType.None, true);
                    slot.m_itemSoltList[i].gameObject.SetActiveSafe(true);
                }
                else
                {
                    slot.m_itemSoltList[i].gameObject.SetActiveSafe(false);
                }
            }
        }
        else
        {
            int num = slot.m_itemSoltList.Count;
            for (int i = 0; i < rewardList.Count; i++)
            {
                if (i < num)
                {
                    slot.m_itemSoltList[i].SetItem(rewardList[i], true, ItemSlotType.None, true);
                    slot.m_itemSoltList[i].gameObject.SetActiveSafe(true);
                }
                else
                {
                    GameObject go = NGUITools.AddChild(slot.m_grid.gameObject, slot.itemPrefab);
                    if (go != null)
                    {
                        go.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                        ItemSlot item = go.GetComponent<ItemSlot>();
                        item.SetItem(rewardList[i], true, ItemSlotType.None, true);
                        slot.m_itemSoltList.Add(item);
                    }
                }
            }
            // Only this branch can add cells, so only here is the grid laid out again.
            slot.m_grid.Reposition();
        }
    }

    /// <summary>
    /// 倒數計時
    /// update
    /// </summary>
    private void Update()
    {
        // startTime is reset to 0 rather than reduced, so each tick comes at least one second
        // after the previous one and any extra fraction is dropped.
        startTime += Time.deltaTime;
        if (startTime >= updatetime)
        {
            startTime = 0;
            updateTime();
        }

    }

    /// <summary>
    /// 倒數計時
    /// updatetime
    /// </summary>
    private void updateTime()
    {
        // Countdown mode when either end-time flag is set. A time of zero or less shows 00:00:00
        // after the red marker and sets isTimeEnd. More than a day shows only the day count with
        // its unit (1 day 5 h gives "1"); less shows HH:MM:SS (5 h 3 m 7 s gives 05:03:07).
        if (MainHasEndTime || SubHasEndTime)
        {
            Content1.gameObject.SetActiveSafe(true);

            TimeSpan time = EndTime - DateTime.Now;
            if (time.TotalSeconds <= 0)
            {
                Content1.text = Localization.Get("UI220001") + Singleton<CUIManager>.Instance.redlb + "00:00:00";
                isTimeEnd = true;
            }
            else
            {
                if (time.Days > 0)
                {
                    Content1.text = Localization.Get("UI220001") + time.Days.ToString() + Localization.Get("UI160008");
                    isTimeEnd = false;
                }
                else
                {
                    Content1.text = Localization.Get("UI220001") + string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
                    isTimeEnd = false;
                }
            }
        }
        else if (questList.Count != 0 && questList[0].m_staticActivityTargetType == StaticActivityQuest.StaticActivityTargetType.OnlineTime)
        {
            Content1.gameObject.SetActiveSafe(true);
            // The online-time value is cast to whole seconds. TimeSpan.Hours drops whole days, so
            // 90061 seconds shows 01:01:01.
            TimeSpan time = new TimeSpan(0, 0, (int)Singleton<MainPlayer>.Instance.staticactivituquest.GetProcessValue(StaticActivityQuest.StaticActivityTargetType.OnlineTime));
            Content1.text = Localization.Get("UI220018") + string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
            isTimeEnd = false;
        }
        else if (questList.Count != 0 && questList[0].m_staticActivityTargetType == StaticActivityQuest.StaticActivityTargetType.Level)//成長型隱藏文案
        {
            Content1.gameObject.SetActiveSafe(true);
            // Level (growth) tabs show the sub's content in place of a timer; isTimeEnd is left as
            // it was.
            Content1.text = nowSubBtn.m_sub.content;
        }
        else if (questList.Count != 0 && questList[0].m_staticActivityTargetType == StaticActivityQuest.StaticActivityTargetType.FreeStamina)
        {
            Content1.gameObject.SetActiveSafe(false);

        }
        else
        {
            Content1.gameObject.SetActiveSafe(false);
        }
    }

    /// <summary>
    /// sub按鈕要不要顯示notify
    /// </summary>
    /// <param name="aqs"></param>
    /// <returns></returns>
    private bool setSubNotify(ActivityQuestSub aqs)
    {
        // True when any tab of the sub would show its notify.
        for (int i = 0; i < aqs.activityQuestTabList.Count; i++)
        {
            if (setTabNotify(aqs.activityQuestTabList[i]))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// tab按鈕要不要顯示notify
    /// </summary>
    /// <param name="aqt"></param>
    /// <returns></returns>
    private bool setTabNotify(ActivityQuestTab aqt)
    {
        // True when any quest has reached its target according to isFullTarget; isClose is not
        // checked here.
        for (int i = 0; i < aqt.activityQuestList.Count; i++)
        {
            ActivityQuest aq = aqt.activityQuestList[i];
            if (aq.isFullTarget())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 重新做表
    /// </summary>
    private void refresh()
    {
        // Hides every sub row, rebinds subs with no SubID, and rebuilds the current tab's quests
        // after sorting them. Because nowSubBtn is already set, makeSub does not pick the first
        // sub again.
        for (int i = 0; i < SubBtnList.Count; i++)
        {
            SubBtnList[i].m_sprite.gameObject.SetActiveSafe(false);
        }

        makeSub();

        nowTabBtn.m_tab.sortQuest();
        makeQuest();

        //refresh Lobby任務
        if (UILobby.Instance != null)
        {
            UILobby.Instance.MissionDirect();
        }
    }


    //增幅獎勵字串
    private string getVipString(int Vip, int VipRate)
    {
        // Rates 2 to 10 each select a text key. Any other rate leaves the empty string, so the
        // result is empty. %number becomes the Vip level; for example, Vip 5 with rate 3 gives the
        // UI220022 text with "5" filled in.
        string Viptext = string.Empty;
        switch (VipRate)
        {
            case 2:
                Viptext = Localization.Get("UI220021");
                break;
            case 3:
                Viptext = Localization.Get("UI220022");
                break;
            case 4:
                Viptext = Localization.Get("UI220023");
                break;
            case 5:
                Viptext = Localization.Get("UI220024");
                break;
            case 6:
                Viptext = Localization.Get("UI220025");
                break;
            case 7:
                Viptext = Localization.Get("UI220026");
                break;
            case 8:
                Viptext = Localization.Get("UI220027");
                break;
            case 9:
                Viptext = Localization.Get("UI220028");
                break;
            case 10:
                Viptext = Localization.Get("UI220029");
                break;
        }

        Viptext = Viptext.Replace("%number", Convert.ToString(Vip));
        return Viptext;
    }
    /// <summary>
    /// Rates 2 to 10 pick a boosted claim label; any other rate, including the 0 passed when the
    /// player's VIP is too low, gets the default claim text.
    /// </summary>
    private string getRateBtnString(int VipRate)
    {
        string str = string.Empty;
        switch (VipRate)
        {
            case 2:
                str = Localization.Get("UI220030");
                break;
            case 3:
                str = Localization.Get("UI220031");
                break;
            case 4:
                str = Localization.Get("UI220032");
                break;
            case 5:
                str = Localization.Get("UI220033");
                break;
            case 6:
                str = Localization.Get("UI220034");
                break;
            case 7:
                str = Localization.Get("UI220035");
                break;
            case 8:
                str = Localization.Get("UI220036");
                break;
            case 9:
                str = Localization.Get("UI220037");
                break;
            case 10:
                str = Localization.Get("UI220038");
                break;
            default:
                str = Localization.Get("UI220004");
                break;
        }
        return str;
    }

}
