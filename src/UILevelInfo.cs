/*
 * Drives the pre-battle level panel. setLevelInfo reads the level, drop and stage tables for one
 * level ID and fills in the title, enemy heads, drop previews, power, star rank, play counts and
 * any first-clear reward. From there the player can start a battle: OnRadyBtn opens the team
 * window and enters the instance. The player can also run a sweep: Raids checks rank, bag, plays,
 * stamina and tickets before Raid calls fighting/getraids. On expedition levels, OnRaidExpedition
 * and raidExpedition run the sweep instead. The canusetimes and raidstimes fields, set by
 * RefreshPlayTimes, are shared by all these paths, and several flows retry themselves from a
 * purchase callback. Initialize must run before setLevelInfo, because it caches the managers every
 * other method uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game;

public class UILevelInfo : CUIWindow
{
    /// <summary>
    /// Invoked by OnUndo after the window closes, so the opener can react when the panel is
    /// dismissed.
    /// </summary>
    public Action CallBack;
    /// <summary>
    /// A third of the level's power, worked out in setPower. It is passed to the team window and,
    /// for expedition sweeps, added as a HeroPower limit. Example: level power 3000 gives 1000, and
    /// 3001 also gives 1000 because of integer division.
    /// </summary>
    int HeroLevelPower = 0;
    public int LevelID = 0;
    /// <summary>
    /// Guide-button wrapper around ReadyBtn, created in setLevelInfo and null until then. OnRadyBtn
    /// advances it with Next before leaving for the team window.
    /// </summary>
    NewGuideButton ReadyButton = null;
    /// <summary>
    /// Stage derived from LevelID in setLevelInfo. Cave and festival counts, cave sweep costs and
    /// cave play purchases are keyed by it rather than by the level.
    /// </summary>
    int stageID = 0;
    /// <summary>
    /// Star sprites indexed 0 to 2. Initialize hides all of them, and setLevelInfo turns on one per
    /// point of the stage record's Rank, starting from index 0.
    /// </summary>
    public UISprite[] RankStar = new UISprite[3];
    
    #region UISet

    public UIButton ReadyBtn = null;
    public UIButton RaidsBtn = null;
    public UIButton Raids10Btn = null;
    public UIButton BuyTimesBtn = null;
    

    public UILabel LevelTitle = null;
    public UILabel LevelContent = null;
    public UILabel StmainaCost = null;
    public UILabel DailyTimes = null;
    public UILabel RaidsTicket = null;
    public UILabel Power = null;
    public UILabel HeroPower = null;

    public GameObject EliteFrame = null;
    public GameObject Headslot = null;
    public GameObject Itemslot = null;
    public UIPanel starSlot = null;

    public GameObject firstReward = null;
    public UIGrid itemSlotGrid = null;
    /// <summary>
    /// Set in setLevelInfo when the level has no stage record yet and its first-time reward list is
    /// non-empty. ShowFirstReward clears it again.
    /// </summary>
    public bool isFirstReward = false;
    public GameObject firstRewardSFX = null;

    public GameObject contentg = null;
    public GameObject recommendHero = null;
    public UIGrid recommendHerop = null;
    public UILabel recommendlb = null;
    #endregion
    #region Raids
    int canusetimes = 0; //可使用次数
    int usetimes = 0;    //已使用次数
    int raidstimes = 0;       //扫荡次数
     
         #endregion

    #region 探险
    public UIButton raidsExpeditionBtn = null;
    public UILabel raidsCurrencylb = null;
    #endregion
    /// <summary>
    /// Starts as Normal and is replaced in setLevelInfo. Anything that reads it before then, such
    /// as the RefreshRaidsTricket call in Initialize, sees Normal.
    /// </summary>
    Game.BattleType BattleType = Game.BattleType.Normal;
    #region ETC

     /// <summary>
     /// Cached managers, filled in Initialize; every other method relies on them being set.
     /// </summary>
     CUIManager uiManager = null;
     CommonData commonManager = null;
     MainPlayer playerManager = null;
     BattleInfo battleManager = null;

     enum levelType
     {
         Normal = 10,
         Elite = 11,
         Guild = 12,
     }

     /// <summary>
     /// If set, it is added to onDestroy after a successful expedition sweep, so it fires when this
     /// window is destroyed rather than straight away.
     /// </summary>
     public Action RaidsExpeditionCallBack = null;
     

     /// <summary>
     /// Caches the managers, sets panel depths, hides the stars, the raids row and the daily-count
     /// row, and attaches the button handlers. setLevelInfo later decides what to show again.
     /// </summary>
     public override void Initialize()
	{
		uiManager = Singleton<CUIManager>.Instance;
		commonManager = CommonData.Instance;
		playerManager = Singleton<MainPlayer>.Instance;
		battleManager = Singleton<BattleInfo>.Instance;

        // BattleType is still Normal here, so this always takes the ticket-count branch.
        // RefreshPlayTimes repeats the call once the real type is known.
        RefreshRaidsTricket();

        // Head icons use the window's depth and the star panel one above it, so the stars draw
        // over the icons.
        Headslot.GetComponent<UIPanel>().depth = Depth;
        starSlot.depth = Depth + 1;
        RankStar[0].gameObject.SetActiveSafe(false);
        RankStar[1].gameObject.SetActiveSafe(false);
        RankStar[2].gameObject.SetActiveSafe(false);

        ReadyBtn.onClick.Add(new EventDelegate(OnRadyBtn));
        // The raids row and daily-count row start hidden. setLevelInfo and RefreshPlayTimes turn
        // them back on for the level types that use them.
        RaidsBtn.transform.parent.gameObject.SetActiveSafe(false);
        DailyTimes.transform.parent.parent.gameObject.SetActiveSafe(false);


        // Passing true marks the call as coming from the buy button; for elite levels this leaves
        // out the extra message in the VIP dialog.
        BuyTimesBtn.onClick.Add(new EventDelegate(delegate { _buyTimes(true); }));
        // The single raid button sweeps once, except on expedition levels, where it starts the
        // expedition sweep flow instead.
        RaidsBtn.onClick.Add(new EventDelegate(delegate()
        {
            if (BattleType == Game.BattleType.Expedition)
            {
                OnRaidExpedition();
            }
            else
            {
                Raids(1);
            }
        }));
        // The multi-sweep needs a positive RaidsCount VIP service. It requests 10 runs when
        // raidstimes is 10 or more, otherwise raidstimes runs; without the service the VIP dialog
        // opens instead.
        Raids10Btn.onClick.Add(new EventDelegate(delegate()
        {
            if (playerManager.GetVIPService<int>("RaidsCount") > 0)
            {
                if (raidstimes >= 10)
                {
                    Raids(10);
                }
                else
                {
                    Raids(raidstimes);
                }
            }
            else
            {
                uiManager.ShowVIPDialog("RaidsCount");
            }
        }));

        raidsExpeditionBtn.onClick.Add(new EventDelegate(OnRaidExpedition));
	}

     public override string GetPath()
	{
		return "UILocal/Prefabs/Battle/UILevelInfo";
	}

     /// <summary>
     /// Back action: closes the window, then fires CallBack if set. Returning true reports the undo
     /// as handled.
     /// </summary>
     public override bool OnUndo()
     {
         OnClose();
         if(CallBack != null)
         {
             CallBack();
         }
         return true;
     }

     #endregion

     #region Function

     /// <summary>
     /// 關卡信息設置
     /// </summary>
     /// <param name="levelID"> 1.01 (10101)</param>
     /// <param name="Raids">回傳掃蕩物件</param>
     public void setLevelInfo(int levelID, bool Raids = false,bool expeditionRaids = true)
    {
        
         // BattleType and stageID are resolved first because RefreshPlayTimes and every setter
         // below depend on them.
         LevelID = levelID;
         BattleType = BattleInfo.getLevelBattleType(LevelID);
         stageID = BattleInfo.getStageID(LevelID);

         // Wraps ReadyBtn for the new-player guide, using the level ID as its key.
         ReadyButton = NewGuideButton.AddNewGuideButton(ReadyBtn.gameObject, "Button", LevelID.ToString(), "GO", GetComponent<UIPanel>(),false);
         StmainaCost.text = commonManager.mLevelTable.GetValue<string>(LevelID, "StaminaCost");
         // The level's Team column selects the team group that both the team window and the
         // expedition team reset use later.
         battleManager.teamGroupID = commonManager.mLevelTable.GetValue<int>(LevelID, "Team"); ;

         // A level that was never cleared and has a non-empty first-time reward takes the
         // first-reward branch. The raids row then stays hidden, as Initialize left it.
         if(playerManager.GetStageRecord(levelID) == null && CommonData.Instance.GetRewardList(CommonData.Instance.mLevelDrop.GetValue<int>(levelID, "FirstTimeReward", 0)).Count > 0)
         {
             isFirstReward = true;
         }
         else
         {
             // Fetter levels never show the raids row, whatever the caller asked for.
             if (BattleType == Game.BattleType.Fetter)
                 Raids = false;

             RaidsBtn.transform.parent.gameObject.SetActiveSafe(Raids);
             
         }
         // Must run before the star loop and power. It sets canusetimes, raidstimes and the count
         // labels for this BattleType.
         RefreshPlayTimes();
         
         switch (BattleType)
         {
             case Game.BattleType.Normal:
                 EliteFrame.SetActiveSafe(false);
                 break;
         }
         // Lights one star per Rank point in the stage record; for example, Rank 2 lights
         // RankStar[0] and RankStar[1].
         for (int i = 0; i < playerManager.GetStageRecordData(LevelID, "Rank"); i++)
             RankStar[i].gameObject.SetActiveSafe(true);
        
         setEnemyicon();      
         setItemicon();
         setPower();
         setLevelContent();
         
         // Power is recomputed each time the window is shown again, not only now.
         onShow.Add(setPower);

         // The first-reward box is opened last, after the rest of the panel has been filled.
         if(isFirstReward)
         {
             ShowFirstReward();
         }
     }

    //icon設定
    void setEnemyicon()
    {
        // Builds one head icon for each enemy slot 1 to 10 that has data. Slots 1 to 5 are real
        // monsters with press-and-hold tips, and slot 5 is marked as boss. Slots 6 to 10 use a
        // fixed icon, and slot 10 is marked as boss. All non-boss heads are scaled to 0.9.
        object ResH = Resources.Load("UILocal/Prefabs/HeadIcon");
        for (int i = 1; i <= 10; i++)
        {
            // An empty result means the slot has no enemy, and it is skipped.
            var dic = CommonData.Instance.getEnemyID(LevelID, i);
            if(dic.Count > 0)
            {
                //怪物icon
                if(i <= 5)
                {
                    GameObject Head = NGUITools.AddChild(Headslot, ResH as GameObject);
                    if (Head != null)
                    {
                        HeadIcon m_HeadIcon = Head.GetComponent<HeadIcon>();
                        // Pressing a head opens a UITip window under the object tagged CUICamera,
                        // at depth 600. The shared open and window fields allow only one tip at a
                        // time, and headBtn records which button opened it.
                        m_HeadIcon.button.onPress.Add(new EventDelegate(delegate()
                        {
                            if (open || window != null)
                                return;
                            open = true;
                            GameObject o = NGUITools.AddChild(GameObject.FindGameObjectWithTag("CUICamera"), Resources.Load("UILocal/Prefabs/Battle/UITip") as GameObject);
                            if(o != null)
                            {
                                headBtn = UIButton.current;
                                window = o.GetComponent<CUIWindow>();
                                o.GetComponent<UIPanel>().depth = 600;
                                UIBattleTip BattleTip = o.GetComponent<UIBattleTip>();
                                BoxCollider bs = headBtn.collider as BoxCollider;
                                BattleTip.levelID = LevelID; 
                                BattleTip.setTip(UIBattleTip.Icontype.Enemy,dic["MonID"], headBtn.transform, bs.size, dic["MonName"],dic["MonTip"]);
                            }
                        }));
                        // Releasing closes the tip only if the same button opened it. open and
                        // window are cleared from the tip's onDestroy, so a new tip cannot open
                        // until the old one is gone.
                        m_HeadIcon.button.onPressOut.Add(new EventDelegate(delegate()
                        {
                            if (UIButton.current != headBtn) return;
                            if (open && window != null)
                            {
                                UIBattleTip BattleTip = window.GetComponent<UIBattleTip>();
                                if (BattleTip != null)
                                {
                                    BattleTip.onDestroy.Add(new Action(delegate()
                                    {
                                        open = false;
                                        window = null;
                                    }));
                                    BattleTip.OnUndo();
                                }
                            }
                        }));


                        // MonID from the same row the tip reads is parsed to an int here, so it
                        // must be numeric.
                        m_HeadIcon.Init(HeadIcon.IconType.Enemy, Game.MonsterInfo.GetNewMonsterTableKey(int.Parse(dic["MonID"])));
                        if (i == 5)
                        {
                            m_HeadIcon.BossSprite.gameObject.SetActiveSafe(true);
                        }
                        else
                        {
                            Head.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                        }
                    }

                }
                else
                {
                    GameObject Head = NGUITools.AddChild(Headslot, Resources.Load("UILocal/Prefabs/HeadIcon") as GameObject);
                    if (Head != null)
                    {
                        HeadIcon m_HeadIcon = Head.GetComponent<HeadIcon>();
                        // Slots 6 to 10 show a fixed icon name instead of monster data.
                        m_HeadIcon.Init("ID_icon_h001");
                        if (i == 10)
                        {
                            m_HeadIcon.BossSprite.gameObject.SetActiveSafe(true);
                        }
                        else
                        {
                            Head.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                        }
                    }
                }
            }
        }
    }

    void setItemicon()
    {
        // Previews up to five distinct drops for the level. The drop ID comes from BOSSDropID when
        // that is non-zero, otherwise from LevelDropID. Each drop row adds its item once, keeping
        // the highest DropMaxQuality seen; rows whose item type is Unknown are not added.
        int itemcount = 0;
        string dropid = string.Empty;
        // 洞穴修正
        if (BattleType == BattleType.Cave)
        {
            // Cave drops are stored under an extended key: LevelID 10101 becomes 1010101 (times
            // 100, plus 1).
            int caveLevelID = this.LevelID * 100 + 1;

            if (commonManager.mLevelDrop.GetValue<int>(caveLevelID, "BOSSDropID", 0) != 0)
            {
                dropid = commonManager.mLevelDrop.GetValue<string>(caveLevelID, "BOSSDropID");
            }
            else
            {
                dropid = commonManager.mLevelDrop.GetValue<string>(caveLevelID, "LevelDropID");
            }
        }
        else
        {
            if (commonManager.mLevelDrop.GetValue<int>(LevelID, "BOSSDropID", 0) != 0)
            {
                dropid = commonManager.mLevelDrop.GetValue<string>(LevelID, "BOSSDropID");
            }
            else
            {
                dropid = commonManager.mLevelDrop.GetValue<string>(LevelID, "LevelDropID");
            }
        }

        // With no drop ID there are no preview icons.
        if(string.IsNullOrEmpty(dropid))
            return;
        Dictionary<string,int> dic = new Dictionary<string,int>();
        int dropid_i = int.Parse(dropid) ;
        int iCount = commonManager.mDropTable.GetIDCount(dropid_i);
        for (int i = 0; i < iCount; i++)
        {
            int quilatyMax = commonManager.mDropTable.GetValue<int>(dropid_i, i, "DropMaxQuality");
            string Itemid = commonManager.mDropTable.GetValue<string>(dropid_i, i, "Drop_ItemID");
            int quilaty = commonManager.mDropTable.GetValue<int>(dropid_i, i, "DropMaxQuality");
            // The first five known item IDs take the slots and later new items are skipped.
            // Repeated rows still raise the quality of an item already kept.
            if (!dic.ContainsKey(Itemid))
            {
                Item item = new Item(Itemid, 1);
                if (item.Type != ItemType.Unknown)
                {
                    if (itemcount >= 5)
                        continue;
                    dic.Add(Itemid, quilaty);
                    itemcount++;
                }
            }
            else
            {
                if (quilaty > dic[Itemid])
                    dic[Itemid] = quilaty;
            }
        }

        foreach (var ID in dic)
        {
            string itemID = string.Empty;
            // A non-zero quality is appended as two digits: item "5001" with quality 3 becomes
            // "500103". Quality 0 keeps the bare ID.
            if (ID.Value == 0)
            {
                itemID = ID.Key;
            }
            else
            {
                itemID = ID.Key + ID.Value.ToString().PadLeft(2, '0');
            }
            Item item = new Item(itemID, 1);

            object Res2 = Resources.Load("UILocal/Prefabs/ItemSlot");
            ItemSlot itemSlot = NGUITools.AddChild(Itemslot, Res2 as GameObject).GetComponent<ItemSlot>();
            itemSlot.transform.localPosition = Vector3.zero;
            itemSlot.SetItem(item, true, ItemSlotType.None,false);
            // If the suffixed ID does not resolve to a known item, the grade sprite is hidden. The
            // amount label is always hidden, since previews have no count.
            if (item.Type == ItemType.Unknown)
            {
                itemSlot.Itemgrade.gameObject.SetActiveSafe(false);
            }
            itemSlot.ItemAmount.gameObject.SetActiveSafe(false);
        }
    }
     #endregion
     #region Raids
    /// <summary>
    /// Shared by all enemy head icons in setEnemyicon: whether a tip is open, which button opened
    /// it, and the tip window itself.
    /// </summary>
    bool open;
    UIButton headBtn;
    CUIWindow window;
    //執行掃蕩
    void Raid(int Count, int usemoney)
    {

        // Sends a sweep request; usemoney is 1 when paying with gems and 0 when using tickets. The
        // reply re-enables both raid buttons whatever its outcome. It then applies stamina, guild
        // activity, exp, gems, coins and tickets to the player and opens the Raids result window.
        Dictionary<string, object> RaidsdataList = new Dictionary<string, object>();
        RaidsdataList.Add("levelID", LevelID);
        RaidsdataList.Add("Count", Count);
        RaidsdataList.Add("usemoney", usemoney);
        CUIWebService.RequestWithConnectUI("fighting/getraids", MiniJSON.Json.Serialize(RaidsdataList), true, true, delegate(WebService.CWebServiceResult result)
        {
            Raids10Btn.collider.enabled = true;
            RaidsBtn.collider.enabled = true;
            // This branch and the next both show the server message and stop before any player
            // state is touched.
            if (result.jsonValue.Get<int>("errorcode") == (int)WebServiceErrorCode.NET_ERRCODE_TABLE_NOT_FOUND) // 错误表未找到
            {
                uiManager.ShowMessage("", "", result.jsonValue.Get<string>("msg"));
                return;
            }
            if (result.jsonValue.Get<int>("errorcode") > 0)
            {
                uiManager.ShowMessage("", "", result.jsonValue.Get<string>("msg"));
                return;
            }
            if (result.jsonValue.Contains("stamina") && result.jsonValue.Contains("staminatimer")) // 获取体力
            {
                playerManager.SetStamina(result.jsonValue.Get<uint>("stamina"), result.jsonValue.Get<int>("staminatimer"));
            }

            float p = (float)Convert.ToDouble(CommonData.Instance.GetSetting("GuildAddActive"));
            // Guild activity grows by stamina cost times the GuildAddActive setting times the
            // number of runs, truncated to an int. Example: cost 6, setting 0.5 and 10 runs adds
            // 30.
            playerManager.TodayGuildActive += (int)(CommonData.Instance.mLevelTable.GetValue<int>(LevelID, "StaminaCost") * p * Count);//军团活跃度
            // The levels before and after adding exp are both handed to the result window.
            int oldlevel = playerManager.Level;
            int exp = 0;
            if (result.jsonValue.Contains("exp"))
            {
                exp = result.jsonValue.Get<int>("exp");
                playerManager.AddExp(exp);
            }
            int newlevel = playerManager.Level;
            

            if (result.jsonValue.Contains("gem")) // 获取钻石
            {
                playerManager.Gem = result.jsonValue.Get<uint>("gem", 0);
            }

            if (result.jsonValue.Contains("coin")) // 获取金钱
            {
                playerManager.Coin = result.jsonValue.Get<uint>("coin", 0);
            }

            int ticketID = int.Parse(commonManager.GetSetting("RaidsTicket"));
                Dictionary<string, object> raids = result.jsonValue.GetMap();
                if (raids != null)
                {
                    // Farming holds one item map per run, and RaidsAddReward holds one extra map.
                    // The player's new-item list is cleared and rebuilt from the run maps, summing
                    // amounts for IDs repeated across runs.
                    List<object> list = raids["Farming"] as List<object>;
                    List<List<Item>> farming = new List<List<Item>>();

                    Dictionary<string, object> addReward = raids["RaidsAddReward"] as Dictionary<string, object>;
                    List<Item> addRewardList = new List<Item>();
                    playerManager.m_newGotItemList.Clear();
                    foreach (var idx in addReward)
                    {
                        addRewardList.Add(new Item(idx.Key, Convert.ToInt32(idx.Value)));
                    }

                    for (int i = 0, max = list.Count; i < max; i++)
                    {
                        var idx = list[i];
                        Dictionary<string, object> data = idx as Dictionary<string, object>;
                        List<Item> items = new List<Item>();
                        foreach (var idx2 in data)
                        {
                            Item reward = new Item(idx2.Key, Convert.ToInt32(idx2.Value));
                            items.Add(new Item(idx2.Key, Convert.ToInt32(idx2.Value)));

                            if (playerManager.m_newGotItemList.ContainsKey(reward.ID))
                                playerManager.m_newGotItemList[reward.ID].Amount += reward.Amount;
                            else
                                playerManager.m_newGotItemList.Add(reward.ID, reward);
                        }
                        // Each run's items are ordered by iRank, highest first.
                        items.Sort(delegate(Item x, Item y)
                        {
                            return y.iRank - x.iRank;
                        });
                        farming.Add(items);
                    }
                    uiManager.UpdateHintUI(HintType.eHero);
                    GameObject obj = uiManager.ShowWindow("UILocal/Prefabs/Battle/Raids", true, false, false);
                    if (obj != null)
                    {
                        UIRaids m_uiRaids = obj.GetComponent<UIRaids>();
                        m_uiRaids.count = Count;
                        // The result window gets this class's Raids method as its repeat action
                        // and RefreshPlayTimes as its refresh hook, so the counts update after it
                        // acts.
                        m_uiRaids.m_aAgain = Raids;
                        m_uiRaids.setUI(oldlevel, newlevel, farming, addRewardList,LevelID, exp);
                        m_uiRaids.onRefsh = RefreshPlayTimes;
                        // Stage records and quest progress are added only when the result window
                        // opened.
                        playerManager.AddStageRecord(LevelID, Count, true);
                        playerManager.QuestAddRecord((int)TaskCondType.TASKCOUND_TYPE_CLEAN_TARGET_TIMES, LevelID, Count);
                        playerManager.QuestAddRecord((int)TaskCondType.TASKCOUND_TYPE_CLEAN_NUMBER_TIMES, BattleInfo.getLevelBattleNumber(LevelID), Count);
                    }

                    
                }
            // The server's ticket count replaces the local one for the RaidsTicket item.
            if (result.jsonValue.Contains("tricket"))
            {
                playerManager.SetItem(ticketID.ToString(), result.jsonValue.Get<int>("tricket"));
            }
            Singleton<CUIManager>.Instance.UpdateOneTypeHint(UpdateHintType.eCave);
            Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eExplore);
            playerManager.fnUpdateUI();
        });
    }

    //手動掃蕩資料打ＡＰＩ
    int count = 0;
    /// <summary>
    /// Checks, in order, three-star rank, bag space, remaining plays, stamina and tickets, and
    /// calls Raid only when all pass. The requested count is kept in the count field so the
    /// purchase callbacks can retry with Raids(count).
    /// </summary>
    public void Raids(int Count)
    {
        count = Count;
        if (playerManager.GetStageRecordData(LevelID, "Rank") < 3)
        {
            uiManager.ShowMessage("", "", Localization.Get("UI20015"));
            return;
        }
        // A full equipment bag stops the sweep with a message whose button opens the backpack.
        if (!Singleton<MainPlayer>.Instance.IsNewEquipItemBagNotFull())
        {
            Singleton<CUIManager>.Instance.ShowMessage("", "", Localization.Get("UI50029"), new EventDelegate(delegate()
            {
                Singleton<CUIManager>.Instance.HideLastWindow("UILocal/Prefabs/BackPack/UIBackpack");
                Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIBackpack");
            }));
            return;
        }
        // With no plays left it offers to buy more and retries on success. For types _buyTimes
        // does not handle, nothing follows.
        if(canusetimes <= 0)
        {
            _buyTimes(false, delegate()
            {
                Raids(count);
            }); 
            return;
        }
            // Stamina is checked for the full requested count, before the count is lowered to the
            // remaining plays below.
            int somoney = commonManager.mLevelTable.GetValue<int>(LevelID, "StaminaCost") * count;
            if (playerManager.Stamina < somoney)
            {
                _buyStamina(somoney, delegate { Raids(count); });
                return;
            }
        // Example: asking for 10 runs with 4 plays left sweeps 4.
        if (canusetimes < count)
            count = canusetimes;

        if (count != 0)
        {
            int ticketID2 = int.Parse(commonManager.GetSetting("RaidsTicket"));
            int hasAmount2 = playerManager.GetItemAmountByID(ticketID2);

            // Cave sweeps ignore tickets and always go through the gem path.
            if (BattleType == Game.BattleType.Cave)
            {
                hasAmount2 = 0;
            }
            // With fewer tickets than runs, there are two cases. With no tickets at all, the sweep
            // can be paid in gems. With some tickets, but too few, only a message is shown.
            if (hasAmount2 < count)
            {
                if(hasAmount2 == 0)
                {
                    // Paying with gems needs a non-zero GemCost VIP service.
                    if(playerManager.GetVIPService<int>("GemCost") == 0)
                    {
                        Singleton<CUIManager>.Instance.ShowVIPDialog("GemCost");
                        return;
                    }
                    int gemRaidsCost = 0;
                    int allCost = 0;
                    string ui = string.Empty;

                    if (BattleType == Game.BattleType.Cave)
                    {
                        // The cave cost per run comes from the CaveRaidsCost JSON list, indexed by
                        // runs already used plus this run, and sticks at the last entry. Example:
                        // 2 used, 3 runs and a list of 4 costs adds entries 2, 3 and 3.
                        int useCount = commonManager.getCaveRaidsCount(stageID, 0);
                        string strCaveRaidsCost = commonManager.GetSetting("CaveRaidsCost");
                        var list = MiniJSON.Json.Deserialize(strCaveRaidsCost) as List<object>;
                        for (int i = 0; i < count; i++)
                        {
                            int reduceCount = i + useCount;
                            if (reduceCount >= list.Count)
                                allCost += Convert.ToInt32(list[list.Count - 1]);
                            else 
                                allCost += Convert.ToInt32(list[reduceCount]);

                        }
                        ui = Localization.Get("UI20050");
                    }
                    else
                    {
                        // Other types pay a flat GemRaidsCost per run; for example, a cost of 20
                        // for 3 runs totals 60.
                        gemRaidsCost = int.Parse(commonManager.GetSetting("GemRaidsCost"));
                        allCost = gemRaidsCost * count;
                        ui = Localization.Get("UI20022");
                    }

                    ui = string.Format(ui, allCost.ToString(), count.ToString());

                    // Confirming checks gems, disables both raid buttons and sends the gem sweep.
                    // Cancelling only re-enables the buttons.
                    uiManager.ShowDialog("", "", "", ui, 
                        new EventDelegate(delegate()
                        {
                            if (Singleton<MainPlayer>.Instance.Gem < allCost)
                            {
                                Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
                                return;
                            }
                            Raids10Btn.collider.enabled = false;
                            RaidsBtn.collider.enabled = false;
                            Raid(count, 1);
                        }),
                        new EventDelegate(delegate()
                        {
                            Raids10Btn.collider.enabled = true;
                            RaidsBtn.collider.enabled = true;
                        })
                        );

                }
                else
                {
                    uiManager.ShowMessage("", "", Localization.Get("UI1003"));
                }
                return;
            }

            // The buttons stay disabled until the reply in Raid turns them back on, so no second
            // request can be sent meanwhile.
            Raids10Btn.collider.enabled = false;
            RaidsBtn.collider.enabled = false;
            Raid(count, 0);



        }
    }

    #endregion

    #region 出發
    //選隊出發
    void OnRadyBtn()
    {

        // Starts a normal battle, skipping the bag check during the new-player guide. Once stamina
        // suffices and the type's play limit allows, the window hides and the team window opens
        // with this level's limits. Confirming the team enters the instance and loads the fighting
        // scene.
        bool checkBag = !Singleton<NewGuide>.Instance.IsNewGuide();
        //檢查背包 
        if (checkBag && !playerManager.IsNewEquipItemBagNotFull())
        {
            Singleton<CUIManager>.Instance.ShowMessage("", "", Localization.Get("UI50029"), new EventDelegate(delegate()
            {
                Singleton<CUIManager>.Instance.HideLastWindow("UILocal/Prefabs/BackPack/UIBackpack");
                Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIBackpack");
            }));
            return;
        }

        int somoney = commonManager.mLevelTable.GetValue<int>(LevelID, "StaminaCost");
        if (playerManager.Stamina >= somoney)
        {
            // Cave and festival levels offer to buy plays and retry. Fetter levels only show an
            // alert. Other levels check plays only when LevelTime is positive.
            if (BattleType == Game.BattleType.Cave || BattleType == Game.BattleType.Festival)
            {
                if (canusetimes <= 0)
                {
                    _buyTimes(false,delegate()
                        {
                            OnRadyBtn();
                       });
                    return;
                }
            }
            else if (BattleType == Game.BattleType.Fetter)
            {
                if (canusetimes <= 0)
                {
                    uiManager.ShowAlertMessage( Localization.Get("UI1014"));
                    return;
                }
            }
            else
            {
                if (commonManager.mLevelTable.GetValue<int>(LevelID, "LevelTime") > 0)
                {
                    if (canusetimes <= 0)
                    {
                        _buyTimes(false, delegate()
                        {
                            OnRadyBtn();
                        });
                        return;
                    }
                }
            }

            // Advances the guide step tied to ReadyBtn before leaving.
            if(ReadyButton != null)
            {
                ReadyButton.Next();
            }

            Hide();
            // Up to two level limits come from the LevellimitType/LevellimitSet column pairs; a
            // type of 0 or less is left out.
            Dictionary<Game.LevelLimitType, int> dic = new Dictionary<Game.LevelLimitType, int>();
            if(commonManager.mLevelTable.GetValue<int>(LevelID, "LevellimitType_01") > 0)
            {
                dic.Add((Game.LevelLimitType)commonManager.mLevelTable.GetValue<int>(LevelID, "LevellimitType_01"),commonManager.mLevelTable.GetValue<int>(LevelID, "LevellimitSet_01"));
            }
            if (commonManager.mLevelTable.GetValue<int>(LevelID, "LevellimitType_02") > 0)
            {
                dic.Add((Game.LevelLimitType)commonManager.mLevelTable.GetValue<int>(LevelID, "LevellimitType_02"), commonManager.mLevelTable.GetValue<int>(LevelID, "LevellimitSet_02"));
            }

            GameObject uiGameObject = uiManager.ShowWindow("UILocal/Prefabs/UITeam", true, true, false);
            if (uiGameObject != null)
            {
                UITeam uiTeam = uiGameObject.GetComponent<UITeam>();
                uiTeam.levelID = LevelID;
                // checkBag is passed on to EnterInstance, together with a callback that clears
                // IsPVP and switches to the fighting scene.
                uiTeam.Init(battleManager.teamGroupID, HeroLevelPower ,() =>
                {
                    battleManager.EnterInstance(LevelID, () =>
                    {
                        battleManager.IsPVP = false;
                        battleManager.ToFightingScene(true);
                    }, checkBag);

                }, BattleType == Game.BattleType.Expedition ? UITeam.UIType.BattleExpedition : UITeam.UIType.BattleNormal,dic); 
            }
        }
        else
        {
            // When stamina is short, the guide is paused and the buy-stamina dialog retries this
            // method when it finishes.
            if (Singleton<NewGuide>.Instance.IsNewGuide())
            {
                Singleton<NewGuide>.Instance.Pause();
            }
            _buyStamina(somoney,OnRadyBtn);
        }
    }

    /// <summary>
    /// Opens the buy-stamina dialog with onFinish as its completion action and tells it how much
    /// stamina is needed.
    /// </summary>
    void _buyStamina(int stamina, Action onFinish)
    { 
        GameObject go = uiManager.ShowBuyStamina(onFinish);
        if (go != null)
        {
            BuyStaminaDialog sd = go.GetComponent<BuyStaminaDialog>();
            if (sd != null)
            {
                sd.SetNeedStamina(stamina);
            }
        }
    }

    void RefreshRaidsTricket()
    {
        // Cave levels hide the ticket row. Other levels show the currency label and the current
        // RaidsTicket item count.
        if (BattleType == Game.BattleType.Cave)
        {
            RaidsTicket.transform.parent.gameObject.SetActiveSafe(false);
        }
        else
        {
            raidsCurrencylb.text = Localization.Get("UI20006");
            int ticketID = int.Parse(commonManager.GetSetting("RaidsTicket"));
            int hasAmount = playerManager.GetItemAmountByID(ticketID);

            RaidsTicket.text = hasAmount.ToString();
        }
    }

    //更新次數
    void RefreshPlayTimes()
    {
        // Sets canusetimes and the left/max label for the battle type, and shows the buy button
        // when no plays are left. It then works out raidstimes and the raid button labels.
        // Example: LevelTime 5 with DailyClear 2 shows 3/5 in green; DailyClear 5 shows 0/5 in
        // red, with the buy button.
        if (commonManager.mLevelTable.GetValue<int>(LevelID, "LevelTime") > 0 && BattleType != Game.BattleType.Cave)
        {
                BuyTimesBtn.gameObject.SetActiveSafe(false);
                DailyTimes.transform.parent.parent.gameObject.SetActiveSafe(true);
                int canPlaytimes = commonManager.mLevelTable.GetValue<int>(LevelID, "LevelTime");
                usetimes = playerManager.GetStageRecordData(LevelID, "DailyClear");
                canusetimes = canPlaytimes - usetimes;
                DailyTimes.text = canusetimes <= 0 ? uiManager.redlb + "0/" + canPlaytimes + "[-]" : uiManager.greenlb + canusetimes + "/" + canPlaytimes + "[-]";
                if (canusetimes <= 0)
                {
                    BuyTimesBtn.gameObject.SetActiveSafe(true);
                }
        }
        else if (BattleType == Game.BattleType.Cave)
        {
            // Cave plays come from the per-stage cave max and use counts.
            BuyTimesBtn.gameObject.SetActiveSafe(false);
            DailyTimes.transform.parent.parent.gameObject.SetActiveSafe(true);
            int caveMax = commonManager.getCaveMaxCount(stageID);
            usetimes = commonManager.getCaveUseCount(stageID);
            canusetimes = caveMax - usetimes;
            DailyTimes.text = canusetimes <= 0 ? uiManager.redlb + "0/" + caveMax + "[-]" : uiManager.greenlb + canusetimes + "/" + caveMax + "[-]";
            if (canusetimes <= 0)
            {
                BuyTimesBtn.gameObject.SetActiveSafe(true);
            }
        }
        else if (BattleType == Game.BattleType.Festival)
        {
            BuyTimesBtn.gameObject.SetActiveSafe(false);
            DailyTimes.transform.parent.parent.gameObject.SetActiveSafe(true);

            int festivalMax = commonManager.getFestivalMaxCount(stageID);
            // Festival levels read their use count through getCaveUseCount with the stage ID.
            usetimes = commonManager.getCaveUseCount(stageID);

            // A festival max of 0 hides the count row and treats the limit as 999 plays.
            if(festivalMax == 0)
            {
                DailyTimes.transform.parent.parent.gameObject.SetActiveSafe(false);
                festivalMax = 999;
                canusetimes = festivalMax - usetimes;
                
            }
            else
            {
                canusetimes = festivalMax - usetimes;
            }

            DailyTimes.text = canusetimes <= 0 ? uiManager.redlb + "0/" + festivalMax + "[-]" : uiManager.greenlb + canusetimes + "/" + festivalMax + "[-]";
            if (canusetimes <= 0)
            {
                BuyTimesBtn.gameObject.SetActiveSafe(true);
            }
        }
        else if (BattleType == Game.BattleType.Expedition)
        {
            BuyTimesBtn.gameObject.SetActiveSafe(false);
            DailyTimes.transform.parent.parent.gameObject.SetActiveSafe(false);
            // Expedition levels always have exactly one play and no multi-sweep button.
            int expeditionMax = 1;
            usetimes = 0;
            canusetimes = expeditionMax - usetimes;
            DailyTimes.text = canusetimes <= 0 ? uiManager.redlb + "0/" + expeditionMax + "[-]" : uiManager.greenlb + canusetimes + "/" + expeditionMax + "[-]";
            if (canusetimes <= 0)
            {
                BuyTimesBtn.gameObject.SetActiveSafe(true);
            }

            Raids10Btn.gameObject.SetActiveSafe(false);
        }
        else if (BattleType == Game.BattleType.Fetter)
        {
            BuyTimesBtn.gameObject.SetActiveSafe(false);
            DailyTimes.transform.parent.parent.gameObject.SetActiveSafe(false);
            Raids10Btn.gameObject.SetActiveSafe(false);
            // Fetter plays are the FetterStageCount setting minus getFetterUseCount(0), and the
            // count row is not shown.
            int fetterMax = int.Parse(CommonData.Instance.GetSetting("FetterStageCount"));
            usetimes = CommonData.Instance.getFetterUseCount(0);
            canusetimes = fetterMax - usetimes;
        }
        else
        {
            // Any other level without a daily limit gets 10 plays.
            canusetimes = 10;
        }

        int ticketID1 = int.Parse(commonManager.GetSetting("RaidsTicket"));
        int hasAmount1 = playerManager.GetItemAmountByID(ticketID1);

        // With tickets, the sweep count is the lower of tickets and plays; without tickets, it is
        // the lower of 10 and plays. Example: 4 tickets and 7 plays give 4; no tickets and 3 plays
        // give 3.
        if(Raids10Btn.transform.parent.gameObject.activeInHierarchy)
        {
            if(hasAmount1 > 0)
            {
                raidstimes = hasAmount1 > canusetimes ? canusetimes : hasAmount1;
            }
            else
            {
                raidstimes = 10 > canusetimes ? canusetimes : 10;
            }

            string raidstimesString = string.Empty;
            string raidsTextString = string.Empty;
            string rdadsTextSting1 = string.Empty;
            // Expedition levels set only the single-raid text, so the multi-sweep strings stay
            // empty.
            if (BattleType == Game.BattleType.Cave)        
            {
                raidstimesString = Localization.Get("UI20048");
                raidsTextString = Localization.Get("UI20049");
                rdadsTextSting1 = Localization.Get("UI20052");
            }
            else if (BattleType == Game.BattleType.Expedition)   
            {
                raidsTextString = Localization.Get("UI20058");
            }
            else  
            {
                raidstimesString = Localization.Get("UI20007");
                raidsTextString = Localization.Get("UI20008");
                rdadsTextSting1 = Localization.Get("UI20019");
            }

            //（有次数的话10次或剩余次数可用了次数都为0的情况）
            string raidstimesGG = raidstimes >= 10 ? raidstimesString.Replace("%times", "10") : raidstimes <= 0 ? rdadsTextSting1 : raidstimesString.Replace("%times", raidstimes.ToString());

            // The multi-sweep label puts 10 or raidstimes into %times, or uses the third text when
            // raidstimes is 0 or less. It is written only while the button is active.
            if(Raids10Btn.isActiveAndEnabled)
                Raids10Btn.GetComponentInChildren<UILabel>().text = raidstimesGG;

            RaidsBtn.GetComponentInChildren<UILabel>().text = raidsTextString;
            
        }

        RefreshRaidsTricket();
        
    }

    void _buyTimes(bool buyBtn, Action onFinsh = null)
    {

        // Only cave, festival and elite levels can buy plays. For any other type nothing happens
        // and onFinsh is never called.
        if (BattleType == Game.BattleType.Cave || BattleType == Game.BattleType.Festival)
        {
            buyCaveTimes(buyBtn,onFinsh);
        }
        else if (BattleType == Game.BattleType.Elite)
        {
            buyEliteTimes(buyBtn,onFinsh);
        }

    }

    void buyCaveTimes(bool buyBtn, Action onFinsh = null)
    {
        // Offers a paid reset of the stage's play count. Once the daily resets reach
        // CaveResetTimes, it shows the VIP dialog if CaveTimes is below the VIP maximum, or an
        // error otherwise. On confirmation with enough gems it calls fighting/buycavetimes. On
        // success it resets the use count, refreshes the counts, records cave quests for cave
        // levels, updates hints and runs onFinsh.
        int caveReserMax = int.Parse(commonManager.GetSetting("CaveResetTimes"));
        int dailyreseru = commonManager.getCaveDailyResetCount(stageID);
        if (dailyreseru >= caveReserMax)
        {
            if(!Singleton<MainPlayer>.Instance.IsMaxVIPService("CaveTimes"))
            {
                uiManager.ShowVIPDialog("CaveTimes", "", false);
            }
            else
            {
                uiManager.ShowMessage("", "", "[FF0000]" + Localization.Get("UI10010"));
            }
            
            return;
        }
        int caveReserCostCost = int.Parse(commonManager.GetSetting("CaveResetCost"));
        string UIString = string.Format(Localization.Get("UI20020"), caveReserCostCost.ToString(), uiManager.greenlb + dailyreseru,caveReserMax + "[-]");
        uiManager.ShowDialog("", "", "", UIString, new EventDelegate(delegate()
        {
            if (playerManager.Gem < caveReserCostCost)
            {
                uiManager.ShowNoGemDialog(this);
                return;
            }
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("stageID", stageID);
            CUIWebService.RequestWithConnectUI("fighting/buycavetimes", MiniJSON.Json.Serialize(dic), true, true, delegate(WebService.CWebServiceResult result)
            {
                if (result.jsonValue.Get<int>("errorcode") > 0)
                    uiManager.ShowMessage("", "", result.jsonValue.Get<string>("msg"));
                else
                {
                    playerManager.Gem = result.jsonValue.Get<uint>("gem", 0);
                    commonManager.resetCaveUseCount(stageID);
                    RefreshPlayTimes();
                    playerManager.fnUpdateUI();
                    if(BattleType == Game.BattleType.Cave)
                    {
                        // Quest progress is added twice, once under stage 0 and once under this
                        // stage ID.
                        playerManager.QuestAddRecord((int)TaskCondType.TASKCOUND_TYPE_KILL_CAVE_STAGEID, 0, 1);
                        playerManager.QuestAddRecord((int)TaskCondType.TASKCOUND_TYPE_KILL_CAVE_STAGEID, stageID, 1);
                        Singleton<CUIManager>.Instance.UpdateOneTypeHint(UpdateHintType.eCave);
                        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eExplore);
                    }
                    Singleton<CUIManager>.Instance.UpdateOneTypeHint(UpdateHintType.eFestival);
                    if(onFinsh != null)
                    {
                        onFinsh();
                    }
                }
            });

        }), null);

       
    }

    void buyEliteTimes(bool buyBtn, Action onFinsh = null)
    {
        // Buys a reset of the daily elite count while the resets used are below the
        // EliteStageCount VIP service. The gem cost comes from row resets+1 of the buy table: with
        // 0 resets bought, row 1 is used.
        int useCount = playerManager.GetStageRecordData(LevelID, "DailyReset");
        int vipMaxBuyCount = playerManager.GetVIPService<int>("EliteStageCount");
        if (useCount < vipMaxBuyCount)
        {
            int curBuyCount = useCount;
            int gemCost = commonManager.mBuyDailyResetTable.GetValue<int>(curBuyCount + 1, "Cost");
            string ui = string.Format(Localization.Get("UI20020"),
                                      gemCost.ToString(),
                                      uiManager.greenlb + curBuyCount,
                                      vipMaxBuyCount + "[-]");

            uiManager.ShowDialog("", "", "", ui, new EventDelegate(delegate()
            {
                // The gem check re-reads the reset count at confirmation time rather than reusing
                // gemCost.
                if (playerManager.Gem < commonManager.mBuyDailyResetTable.GetValue<int>(playerManager.GetStageRecordData(LevelID, "DailyReset") + 1, "Cost"))
                {
                    uiManager.ShowNoGemDialog((Action)null);
                    return;
                }

                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("levelID", LevelID.ToString());
                // The request sends the ordinal of this purchase, resets so far plus one, as a
                // string.
                dic.Add("count", (playerManager.GetStageRecord(LevelID)["DailyReset"] + 1).ToString());
                CUIWebService.RequestWithConnectUI("fighting/buydailytimes", MiniJSON.Json.Serialize(dic), true, true, delegate(WebService.CWebServiceResult result)
                {
                    if (result.jsonValue.Get<int>("errorcode") > 0)
                        uiManager.ShowMessage("", "", result.jsonValue.Get<string>("msg"));
                    else
                    {
                        playerManager.Gem = result.jsonValue.Get<uint>("gem", 0);
                        // On success the local daily record is reset and the counts refreshed
                        // before onFinsh runs its retry.
                        playerManager.ResetDailyStageRecord(LevelID);
                        RefreshPlayTimes();
                        playerManager.fnUpdateUI();

                        if(onFinsh != null)
                        {
                            onFinsh();
                        }
                    }
                });
            }), null);
        }
        else
        {
            // Past the VIP limit, the dialog carries an extra message only when it was not opened
            // from the buy button.
            string str = (buyBtn ? "" : Localization.Get("UI10009"));
            uiManager.ShowVIPDialog("EliteStageCount", str);
        }
    }
    #endregion
     #region 戰力
    void setPower()
    {
        // Looks up the level power and stores it, with the level ID, on the battle manager. It
        // asks PowerData for a colour that prefixes the power label as markup. The hero power
        // label shows a third of the power.
        int power = 0;
        power = BattleInfo.getLevelPower(LevelID);
        
        battleManager.levelID = LevelID;
        Dictionary<string, string> dic  = Singleton<BattleInfo>.Instance.PowerData(BattleType, power, commonManager.mLevelTable.GetValue<int>(LevelID, "Team"));
        HeroLevelPower = power / 3;
        
        Singleton<BattleInfo>.Instance.LevelPower = power;
        Power.text = "[" + dic["Color"] + "]" + Localization.Get("UI20030") + power.ToString();
        HeroPower.text = Localization.Get("UI20031") + HeroLevelPower.ToString();
    }
     #endregion

    #region 首通宝箱

    public void ShowFirstReward()
    {
        // Shows up to four first-clear rewards. The first two go in itemSlotGrid; for three or
        // more, a copy of that grid, placed first among its siblings, holds items 3 and 4. Rewards
        // past the fourth are not shown.
        isFirstReward = false;

        firstReward.SetActiveSafe(true);
        List<Item> items = new List<Item>();
        items = CommonData.Instance.GetRewardList(CommonData.Instance.mLevelDrop.GetValue<int>(LevelID, "FirstTimeReward", 0));
        
        var itemSlotPrefab = Resources.Load("UILocal/Prefabs/ItemSlot");
        Vector3 ItemSlotScale = new Vector3(0.8f, 0.8f, 0.8f);

        var itemSlotGridGo = itemSlotGrid.transform.parent.GetComponent<UIGrid>();
        // The reward effect object is turned on from TweenOpen's callback rather than right away.
        TweenOpen(() =>
        {
            this.firstRewardSFX.SetActiveSafe(true);
        });

        if (items.Count == 1)
        {
            var itemSlot1 = NGUITools.AddChild(itemSlotGrid.gameObject, itemSlotPrefab as GameObject).GetComponent<ItemSlot>();
            itemSlot1.gameObject.transform.localScale = ItemSlotScale;
            itemSlot1.SetItem(items[0], true, ItemSlotType.None,true);

            StartCoroutine(setGrid(itemSlotGrid));
        }
        else if (items.Count >= 2)
        {
            var itemSlot1 = NGUITools.AddChild(itemSlotGrid.gameObject, itemSlotPrefab as GameObject).GetComponent<ItemSlot>();
            var itemSlot2 = NGUITools.AddChild(itemSlotGrid.gameObject, itemSlotPrefab as GameObject).GetComponent<ItemSlot>();
            itemSlot1.gameObject.transform.localScale = ItemSlotScale;
            itemSlot2.gameObject.transform.localScale = ItemSlotScale;

            itemSlot1.SetItem(items[0], true, ItemSlotType.None, true);
            itemSlot2.SetItem(items[1], true, ItemSlotType.None, true);

            StartCoroutine(setGrid(itemSlotGrid));

            if (items.Count >= 3)
            {
                // The clone copies the grid with both slots already filled, so its children 0 and
                // 1 are refilled with items 3 and 4. With exactly three items, the clone's second
                // slot is destroyed.
                var itemSlotGrid2 = NGUITools.AddChild(itemSlotGrid.transform.parent.gameObject, itemSlotGrid.gameObject).GetComponent<UIGrid>();
                itemSlotGrid2.transform.SetSiblingIndex(0);
                if (items.Count >= 4)
                {
                    var itemSlot3 = itemSlotGrid2.transform.GetChild(0).GetComponent<ItemSlot>();
                    var itemSlot4 = itemSlotGrid2.transform.GetChild(1).GetComponent<ItemSlot>();
                    itemSlot3.SetItem(items[2], true, ItemSlotType.None, true);
                    itemSlot4.SetItem(items[3], true, ItemSlotType.None, true);
                }
                else
                {
                    var itemSlot3 = itemSlotGrid2.transform.GetChild(0).GetComponent<ItemSlot>();
                    itemSlot3.SetItem(items[2], true, ItemSlotType.None, true);
                    GameObject.Destroy(itemSlotGrid2.transform.GetChild(1).gameObject);
                }
                StartCoroutine(setGrid(itemSlotGrid2));
            }
            StartCoroutine(setGrid(itemSlotGrid));
        }
        
        // The parent grid is laid out right away, while the child grids are laid out by setGrid at
        // the end of the frame.
        itemSlotGridGo.Reposition();
    }

    IEnumerator setGrid(UIGrid grid)
    {
        // Waiting for the end of the frame means slots added or destroyed this frame are in place
        // when the grid is laid out.
        yield return new WaitForEndOfFrame();
        grid.Reposition();
    }
    #endregion
    #region 推荐英雄
    void setLevelContent()
    {
        // Reads the Hero1 to Hero6 columns. If any is non-zero, the description area is swapped
        // for a row of recommended hero icons; otherwise the description is shown.
        bool recommend = false;
        int[] HeorNum = new int[6];        

        for(int i = 0,max = HeorNum.Length; i < max; i++)
        {
            int num = commonManager.mLevelTable.GetValue<int>(LevelID, string.Format("Hero{0}",i + 1));
            HeorNum[i] = num;
            if (num != 0)
            {
                recommend = true;
            }
        }

        // Expedition titles and descriptions come from the expedition content row after the
        // player's ExpeditionRecord; for example, record 2 reads row 3.
        if (BattleType == Game.BattleType.Expedition)
        {
            LevelTitle.text = Localization.Get(commonManager.mExpeditionContent.GetValue<string>(playerManager.ExpeditionRecord + 1, "LevelNameID"));
            LevelContent.text = Localization.Get(commonManager.mExpeditionContent.GetValue<string>(playerManager.ExpeditionRecord + 1, "DescriptionID"));
        }
        else
        {
            LevelTitle.text = Localization.Get(commonManager.mLevelTable.GetValue<string>(LevelID, "LevelNameID"));
            LevelContent.text = Localization.Get(commonManager.mLevelTable.GetValue<string>(LevelID, "DescriptionID"));


        }
        if (recommend)
        {
            contentg.SetActiveSafe(false);
            recommendHero.SetActiveSafe(true);
            var heroIconPrefab = Resources.Load("UILocal/Common/HeroIcon");
            for (int i = 0, max = HeorNum.Length; i < max; i++)
            {
                if (HeorNum[i] != 0)
                {
                    GameObject item = NGUITools.AddChild(recommendHerop.gameObject, heroIconPrefab as GameObject);
                    if (item != null)
                    {
                        UIHeroIcon m_HeroIcon = item.GetComponent<UIHeroIcon>();
                        // Shown heroes are built with fixed values, and their level, level
                        // background and stars are hidden below.
                        Hero showHero = new Hero(HeorNum[i], 1, 1, 16);
                        Action callback = null;
                        // Only heroes the player does not own get a tap callback, which opens
                        // their intro window.
                        if(playerManager.Heros.GetHero(showHero.m_iHeroID) == null)
                        {
                            callback = delegate()
                                {
                                    GameObject go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIHeroIntro", ShowWindowParam.ALL_HIDE,null);
                                    if(go != null)
                                    {
                                        UIHeroIntro intro = go.GetComponent<UIHeroIntro>();
                                        intro.Init(showHero);
                                    }
                                };
                        }
                        m_HeroIcon.Init(showHero,callback, UIHeroIcon.Type.eNormal);

                        m_HeroIcon.m_LV.gameObject.SetActiveSafe(false);
                        m_HeroIcon.m_LVB.gameObject.SetActiveSafe(false);
                        m_HeroIcon.m_Star.gameObject.SetActiveSafe(false);
                    }
                }
            }
            // The HeroType column value becomes a localization key by prefixing "UI", and the
            // result is inserted into the UI20054 text.
            string ui = Localization.Get(string.Format("UI{0}",commonManager.mLevelTable.GetValue<string>(LevelID, "HeroType")));
            recommendlb.text = string.Format(Localization.Get("UI20054"), ui);

        }
        else
        {
            contentg.SetActiveSafe(true);
            recommendHero.SetActiveSafe(false);
        }
    }
    #endregion
    #region 探險蕩蕩

    void OnRaidExpedition()
    {
        // Sweeps the next expedition level for tickets. The cost is the RaidsExpeditionCost list
        // entry at ExpeditionRecord; for example, record 0 takes the first entry. After
        // confirmation and a ticket check, the window hides and the team window opens in
        // RaidsExpedition mode with the level's limits plus a HeroPower limit.
        bool checkBag = !Singleton<NewGuide>.Instance.IsNewGuide();
        //檢查背包 
        if (checkBag && !playerManager.IsNewEquipItemBagNotFull())
        {
            Singleton<CUIManager>.Instance.ShowMessage("", "", Localization.Get("UI50029"), new EventDelegate(delegate()
            {
                Singleton<CUIManager>.Instance.HideLastWindow("UILocal/Prefabs/BackPack/UIBackpack");
                Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIBackpack");
            }));
            return;
        }

        var costString = MiniJSON.Json.Deserialize(commonManager.GetSetting("RaidsExpeditionCost")) as List<object>;
        int cost = Convert.ToInt32(costString[playerManager.ExpeditionRecord]);
        int ticketID1 = int.Parse(commonManager.GetSetting("RaidsTicket"));
        string ui = Localization.Get("UI20059");
        ui = string.Format(ui, cost);

        Singleton<CUIManager>.Instance.ShowDialog("", "", "", ui,
            new EventDelegate(delegate()
            {
                if (playerManager.GetItemAmountByID(ticketID1) < cost)
                {
                    uiManager.ShowMessage("", "", Localization.Get("UI1003"));
                    return;
                }
                Hide();
                Dictionary<Game.LevelLimitType, int> dic = new Dictionary<Game.LevelLimitType, int>();
                if (commonManager.mLevelTable.GetValue<int>(LevelID, "LevellimitType_01") > 0)
                {
                    dic.Add((Game.LevelLimitType)commonManager.mLevelTable.GetValue<int>(LevelID, "LevellimitType_01"), commonManager.mLevelTable.GetValue<int>(LevelID, "LevellimitSet_01"));
                }
                if (commonManager.mLevelTable.GetValue<int>(LevelID, "LevellimitType_02") > 0)
                {
                    dic.Add((Game.LevelLimitType)commonManager.mLevelTable.GetValue<int>(LevelID, "LevellimitType_02"), commonManager.mLevelTable.GetValue<int>(LevelID, "LevellimitSet_02"));
                }
                dic.Add(LevelLimitType.HeroPower, HeroLevelPower);

                GameObject uiGameObject = uiManager.ShowWindow("UILocal/Prefabs/UITeam", true, true, false);
                if (uiGameObject != null)
                {
                    UITeam uiTeam = uiGameObject.GetComponent<UITeam>();

                    //重置探險組隊資訊
                    if (Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList.ContainsKey(battleManager.teamGroupID))
                    {
                        Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList[battleManager.teamGroupID] = new HeroGroup(battleManager.teamGroupID);
                    }

                    uiTeam.levelID = LevelID;
                    uiTeam.Init(battleManager.teamGroupID, HeroLevelPower, () =>
                    {
                        // Tickets are deducted locally and the window is closed only after the
                        // server call succeeds. RaidsExpeditionCallBack then runs when this window
                        // is destroyed.
                        raidExpedition(()=>
                        {
                            if(RaidsExpeditionCallBack != null)
                            {
                                onDestroy.Add(RaidsExpeditionCallBack);
                            }
                            
                            Singleton<MainPlayer>.Instance.DeleteItem(ticketID1, cost, true);
                            OnUndo();
                        });
                    }, UITeam.UIType.RaidsExpedition, dic);

                    
                    
                }
            }),
                        null
                        );
    }

    void raidExpedition(Action onFinish)
    {
        // Calls fighting/raidsexpedition for this level; on error it shows the message and
        // onFinish is not called. On success it collects the reward map into items, increments
        // ExpeditionRecord, adds quest progress and sets gems from the reply. It also passes every
        // non-zero hero ID in the team group to the expedition manager.
        Dictionary<string, object> send = new Dictionary<string, object>();
        send.Add("levelID", LevelID);


        CUIWebService.RequestWithConnectUI("fighting/raidsexpedition", MiniJSON.Json.Serialize(send), true, true, delegate(WebService.CWebServiceResult result)
        {
            if (result.jsonValue.Get<int>("errorcode") > 0)
            {
                uiManager.ShowMessage("", "", result.jsonValue.Get<string>("msg"));
                return;
            }



            List<Item> items = new List<Item>();
            Dictionary<string, object> dic = result.jsonValue.GetMap();
            if (dic.ContainsKey("reward"))
            {
                Dictionary<string, object> rewardDic = dic["reward"] as Dictionary<string, object>;

                foreach (var idx in rewardDic)
                {
                    items.Add(new Item(idx.Key, Convert.ToInt32(idx.Value)));
                }
            }
            
            Singleton<MainPlayer>.Instance.ExpeditionRecord++;
            // Both expedition quests receive the new record value, where the two clean quests
            // below receive 1.
            Singleton<MainPlayer>.Instance.QuestAddRecord((int)TaskCondType.TASKCOUND_TYPE_KILL_EXPEDITION_TIMES, 0, Singleton<MainPlayer>.Instance.ExpeditionRecord);
            Singleton<MainPlayer>.Instance.QuestAddRecord((int)TaskCondType.TASKCOUND_TYPE_KILL_EXPEDITION_HIGHEST, 0, Singleton<MainPlayer>.Instance.ExpeditionRecord);

            Singleton<MainPlayer>.Instance.QuestAddRecord((int)TaskCondType.TASKCOUND_TYPE_CLEAN_TARGET_TIMES, LevelID, 1);
            Singleton<MainPlayer>.Instance.QuestAddRecord((int)TaskCondType.TASKCOUND_TYPE_CLEAN_NUMBER_TIMES, BattleInfo.getLevelBattleNumber(LevelID), 1);

            Singleton<MainPlayer>.Instance.Gem = Convert.ToUInt32(dic["gem"]);
            if(Singleton<MainPlayer>.Instance.fnUpdateUI != null)
            {
                Singleton<MainPlayer>.Instance.fnUpdateUI();
            }

            if (Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList.ContainsKey(battleManager.teamGroupID))
            {
                var groupinfo = Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList[battleManager.teamGroupID].m_Group;
                foreach (var groupinof in groupinfo)
                {
                    if (groupinof.Value.m_iID != 0)
                    {
                        Singleton<MainPlayer>.Instance.expeditionManager.updataexHeroList(groupinof.Value.m_iID);
                    }
                }
            }


            // With rewards, onFinish runs from the reward dialog's callback; otherwise it runs
            // immediately.
            if(items.Count > 0)
            {
                Singleton<CUIManager>.Instance.ShowRewardDialog("", "",items,true,()=>
                {
                    if (onFinish != null)
                        onFinish();
                });
            }
            else
            {
                if (onFinish != null)
                    onFinish();
            }
            
                
                

            
        });
    }
    #endregion
 }
