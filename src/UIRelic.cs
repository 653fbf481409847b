/*
 * Runs the relic window: a row of relic slots, one right-hand panel chosen from four (equip,
 * level, star, rank-up), resonance summaries, a dust counter and red-dot hints. Initialize wires
 * the buttons, groups bag relics by iNewEquipType into ilDict, calls Refresh and then opens the
 * equip panel or the level panel. Slot n in relicList and HintList stands for key n in
 * relicRecord.record, counting from 1, and iNewEquipType uses the same numbers. NowRelic (the
 * selected equipped relic) and type (the open panel) are shared state that decides what a slot or
 * tab click opens. LockAll and UnLockAll are meant to be called as a pair.
 */
using UnityEngine;
using System.Collections.Generic;
using Algorithms;
using MiniJSON;
public class UIRelic : CUIWindow
{
    /// <summary>
    /// Shown only when the ChessBoard version flag is on and the system is open at the player's
    /// level; otherwise Initialize hides it.
    /// </summary>
    public UIButton ChessBtn;
    public UIButton RuenBtn;

    public UIButton EquipBtn;
    public UIButton LevelBtn;
    public UIButton StarBtn;
    public UIButton RankBtn;//rankUP

    public UIButton RuleBtn;

    public UIButton LevelLinkBtn;
    public UIButton StarLinkBtn;

    public UIButton AllStatusBtn;

    /// <summary>
    /// Parent of the four right-hand panels. Each panel is created here from its prefab on first
    /// use, then kept and only switched on or off.
    /// </summary>
    public GameObject RightP;

    /// <summary>
    /// The *Level labels show the current resonance value. The *Phase labels show "n/max", where n
    /// counts equipped relics already at or above the next resonance threshold.
    /// </summary>
    public UILabel LevelLinkLevel;
    public UILabel LevelLinkPhase;
    public UILabel StarLinkLevel;
    public UILabel StarLinkPhase;
    /// <summary>
    /// Moved in Initialize to a fixed offset from the lobby gem display.
    /// </summary>
    public GameObject Dust;
    public UILabel Dustlb;
    public GameObject ChessHint;
    /// <summary>
    /// Turned on by setRelicHint when any slot hint is on.
    /// </summary>
    public CUIHint OutHint;
    /// <summary>
    /// These four hints describe the selected slot only and are updated through SetAllBtnHint.
    /// </summary>
    public CUIHint EquipHint;
    public CUIHint LvHint;
    public CUIHint StarHint;
    public CUIHint RankHint;

    /// <summary>
    /// Entry i shows record key i+1, and its count is the max in the phase labels; HintList uses
    /// the same indexing.
    /// </summary>
    public List<UIRelicSlot> relicList = new List<UIRelicSlot>(8);
    public List<CUIHint> HintList = new List<CUIHint>(8);
    /// <summary>
    /// Sprite names set by setUI: the selected tab gets openToggle and the other three get
    /// closeToggle.
    /// </summary>
    string openToggle = "ID_button_p07a_1";
    string closeToggle = "ID_button_p07a";

    /// <summary>
    /// Bag relics keyed by iNewEquipType, built in Initialize; setEquipHint reads these lists and
    /// sorts them in place.
    /// </summary>
    Dictionary<int, List<Item>> ilDict = new Dictionary<int, List<Item>>();

    /// <summary>
    /// Mode last passed to setUI; onSlotClick uses it to choose which panel a filled slot opens.
    /// </summary>
    private RType type;

    private UIRelicEquipR equipR;
    private UIRelicLvR lvR;
    private UIRelicStarR starR;
    private UIRelicRankUPR rankUPR;

    /// <summary>
    /// Selected equipped relic. Refresh sets it to the lowest-keyed equipped relic when it is null,
    /// and onSlotClick sets it otherwise. It stays null while nothing is equipped, so the Level,
    /// Star and Rank buttons check it first.
    /// </summary>
    private Relic NowRelic;
    
    Dictionary<UIButton, bool> AllBtn = new Dictionary<UIButton, bool>();

    /// <summary>
    /// The four right-panel modes; setUI and onSlotClick switch on them.
    /// </summary>
    enum RType
    {
        Equip,
        Level,
        Star,
        RankUP
    }

    //设置棋盘红点
    private void SetChessHint()
    {
        ChessHint.SetActiveSafe(Singleton<MainPlayer>.Instance.IsChessBoardHint());
    }

    //初始化
    public override void Initialize()
    {
        #region
        //棋谱按钮
        if (CommonData.Instance.IsVersionEnable(VersionControl.ChessBoard) && CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "ChessBoard"))
        {
            ChessBtn.gameObject.SetActiveSafe(true);
            ChessBtn.onClick.Add(new EventDelegate(() =>
                {
                    // The window closes before the board window opens, so the two never show
                    // together.
                    OnClose();
                    Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/ChessBoard/UIChessBoard", true, true);
                }));
        }
        else
        {
            ChessBtn.gameObject.SetActiveSafe(false);
        }
        #endregion ChessBoard

        #region Rune

        // Same gate as the chess button, using the Rune version flag and system name.
        if (CommonData.Instance.IsVersionEnable(VersionControl.Rune) && CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Rune"))
        {
            RuenBtn.gameObject.SetActiveSafe(true);
            RuenBtn.onClick.Add(new EventDelegate(() =>
                {
                    // The rune window opens only when at least one relic is equipped; with an
                    // empty record a localized message is shown and this window stays open.
                    int count = Singleton<MainPlayer>.Instance.relicRecord.record.Count;
                    if (count > 0)
                    {
                        OnClose();
                        GameObject rune = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Relic/UIRelicOnRune");
                    }
                    else
                    {
                        Singleton<CUIManager>.Instance.ShowMessage("", "", Localization.Get("UI300008"));
                    }
                }));
        }
        else
        {
            RuenBtn.gameObject.SetActiveSafe(false);
        }
        #endregion Rune

        // Works on a copy of the bag list and groups only Relic items by iNewEquipType, the same
        // 1-based number used as the key in relicRecord.record.
        List<Item> relicIL = new List<Item>(Singleton<MainPlayer>.Instance.GetItemLists());
        for (int i = 0, imax = relicIL.Count; i < imax; i++)
        {
            if (relicIL[i].Type == ItemType.Relic)
            {
                if (ilDict.ContainsKey(relicIL[i].iNewEquipType))
                {
                    ilDict[relicIL[i].iNewEquipType].Add(relicIL[i]);
                }
                else
                {
                    // The first relic of a type creates the list, and that relic is then added
                    // like the rest.
                    ilDict.Add(relicIL[i].iNewEquipType, new List<Item>());
                    ilDict[relicIL[i].iNewEquipType].Add(relicIL[i]);
                }
            }
        }

        // Equip needs no selected relic, so this tab works even when nothing is equipped.
        EquipBtn.onClick.Add(new EventDelegate(() =>
            {
                onEquip();
            }));

        LevelBtn.onClick.Add(new EventDelegate(() =>
            {
                if (NowRelic != null)
                {
                    onLv(NowRelic);
                }
            }));

        StarBtn.onClick.Add(new EventDelegate(() =>
            {
                if (NowRelic != null)
                {
                    onStar(NowRelic);
                } 
            }));

        RankBtn.onClick.Add(new EventDelegate(() =>
            {
                if (NowRelic != null)
                {
                    onRank(NowRelic);
                }
            }));

        // The string picks which tab the link window opens on; "star" and "level" are the only
        // values passed here.
        StarLinkBtn.onClick.Add(new EventDelegate(() =>
            {
                onLink("star");
            }));

        LevelLinkBtn.onClick.Add(new EventDelegate(() =>
            {
                onLink("level");
            }));

        RuleBtn.onClick.Add(new EventDelegate(OnRule));
        AllStatusBtn.onClick.Add(new EventDelegate(OnAllStatus));

        // Places the dust counter 475 units to the left of the gem display's grandparent, so both
        // share a row.
        Dust.transform.localPosition = UILobby.Instance.Gem.transform.parent.parent.localPosition + new Vector3(-475f, 0f);

        // Must run before the panel choice below, because it fills the slot widgets and sets
        // NowRelic.
        Refresh();

        // With nothing equipped, Refresh skips SetAllBtnHint, so the four tab hints are cleared
        // here. Otherwise the level panel opens on the lowest equipped key; for example, with
        // slots 2 and 5 filled it opens record[2].
        if (Singleton<MainPlayer>.Instance.relicRecord.record.Count == 0)
        {
            onEquip();
            EquipHint.SetActiveType(false);
            LvHint.SetActiveType(false);
            StarHint.SetActiveType(false);
            RankHint.SetActiveType(false);
        }
        else
        {
            for (int i = 0, imax = relicList.Count; i < imax; i++)
            {
                if (Singleton<MainPlayer>.Instance.relicRecord.record.ContainsKey(i + 1))
                {
                    onLv(Singleton<MainPlayer>.Instance.relicRecord.record[i + 1]);
                    break;
                }
            }
        }

        SetChessHint();
    }

    /// <summary>
    /// Creates the equip panel once and keeps it. Init and SetDepth run only while equipR.first is
    /// true, so reopening shows its earlier state.
    /// </summary>
    public void onEquip()
    {
        if (equipR == null)
        {
            // If AddChild returns null, equipR stays null, the next call tries again, and setUI
            // still switches the tab.
            GameObject rightp = NGUITools.AddChild(RightP, Resources.Load("UILocal/Prefabs/Relic/UIRelicEquipR") as GameObject);
            if (rightp != null)
            {
                equipR = rightp.GetComponent<UIRelicEquipR>();
                equipR.m_UIRelic = this;
            }
        }

        if (equipR != null)
        {
            equipR.gameObject.SetActiveSafe(true);
            if (equipR.first)
            {
                equipR.Init();
                equipR.SetDepth(Depth);
            }
        }

        setUI(RType.Equip);
    }

    /// <summary>
    /// A null relic returns before any panel or tab changes. Unlike onEquip, Init(r) runs on every
    /// call, so the panel always shows the relic passed in.
    /// </summary>
    public void onLv(Relic r)
    {
        if (r == null)
        {
            return;
        }

        if (lvR == null)
        {
            GameObject rightp = NGUITools.AddChild(RightP, Resources.Load("UILocal/Prefabs/Relic/UIRelicLvR") as GameObject);
            if (rightp != null)
            {
                lvR = rightp.GetComponent<UIRelicLvR>();
                lvR.m_UIRelic = this;
            }
        }

        if (lvR != null)
        {
            lvR.gameObject.SetActiveSafe(true);
            lvR.Init(r);
        }

        setUI(RType.Level);
    }

    /// <summary>
    /// Same lazy creation as onLv, using the star panel; Init(r) runs on every call.
    /// </summary>
    public void onStar(Relic r)
    {
        if (r == null)
        {
            return;
        }
        
        if (starR == null)
        {
            GameObject rightp = NGUITools.AddChild(RightP, Resources.Load("UILocal/Prefabs/Relic/UIRelicStarR") as GameObject);
            if (rightp != null)
            {
                starR = rightp.GetComponent<UIRelicStarR>();
                starR.m_UIRelic = this;
            }
        }

        if (starR != null)
        {
            starR.gameObject.SetActiveSafe(true);
            starR.Init(r);
        }

        setUI(RType.Star);
    }

    /// <summary>
    /// Same pattern again for the rank-up panel.
    /// </summary>
    public void onRank(Relic r)
    {
        if (r == null)
        {
            return;
        }

        if (rankUPR == null)
        {
            GameObject rightp = NGUITools.AddChild(RightP, Resources.Load("UILocal/Prefabs/Relic/UIRelicRankUPR") as GameObject);
            if (rightp != null)
            {
                rankUPR = rightp.GetComponent<UIRelicRankUPR>();
                rankUPR.m_UIRelic = this;
            }
        }

        if (rankUPR != null)
        {
            rankUPR.gameObject.SetActiveSafe(true);
            rankUPR.Init(r);
        }

        setUI(RType.RankUP);
    }

    /// <summary>
    /// Rebuilds slot widgets and summary labels from relicRecord. For example, with 8 slots, a
    /// next-level threshold of 20 and equipped relics at levels 25, 20 and 10, LevelLinkPhase reads
    /// "2/8"; the stars are counted the same way.
    /// </summary>
    public void Refresh()
    {
        string link = "{0}/{1}";
        int lvLinkNum = 0;
        int starLinkNum = 0;
        int max = relicList.Count;
        int lvLinkNext = Singleton<MainPlayer>.Instance.relicRecord.getNextLevelResonanc();
        int starLinkNext = Singleton<MainPlayer>.Instance.relicRecord.getNextStarResonanc();
        for (int i = 0; i < max; i++)
        {
            if (Singleton<MainPlayer>.Instance.relicRecord.record.ContainsKey(i + 1))
            {
                // NowRelic is only filled when empty, so a Refresh after an upgrade keeps the
                // player's current selection.
                if (NowRelic == null)
                {
                    NowRelic = Singleton<MainPlayer>.Instance.relicRecord.record[i + 1];
                }
                relicList[i].Init(Singleton<MainPlayer>.Instance.relicRecord.record[i + 1]);
                if (Singleton<MainPlayer>.Instance.relicRecord.record[i + 1].level >= lvLinkNext)
                {
                    lvLinkNum++;
                }
                if (Singleton<MainPlayer>.Instance.relicRecord.record[i + 1].star >= starLinkNext)
                {
                    starLinkNum++;
                }
                relicList[i].noEquip.gameObject.SetActiveSafe(false);
            }
            else
            {
                // An empty slot shows its noEquip marker and counts toward neither phase number.
                relicList[i].noEquip.gameObject.SetActiveSafe(true);
            }
            // Every slot button, filled or empty, goes to onSlotClick, which finds the slot
            // through UIButton.current.
            EventDelegate.Add(relicList[i].slot.Btn.onClick, onSlotClick);
        }
        LevelLinkLevel.text = Singleton<MainPlayer>.Instance.relicRecord.getLevelResonanc().ToString();
        StarLinkLevel.text = Singleton<MainPlayer>.Instance.relicRecord.getStarResonanc().ToString();
        LevelLinkPhase.text = string.Format(link, lvLinkNum, max);
        StarLinkPhase.text = string.Format(link, starLinkNum, max);

        // Shows the dust balance; the level and star hints compare against the same currency.
        Dustlb.text = Singleton<MainPlayer>.Instance.GetMoney(MainPlayer.EMoney.eDust).ToString();

        // Runs after the slot loop, so the per-slot hints use the same record state as the labels.
        setRelicHint();

        if (Singleton<MainPlayer>.Instance.relicRecord.record.Count > 0)
        {
            // The item table's EquipType of NowRelic serves as the 1-based slot index for the
            // highlight and tab hints. This step is skipped when nothing is equipped, because
            // NowRelic is then null.
            setSelect(CommonData.Instance.mItemTable.GetValue<int>(NowRelic.itemID, "EquipType", 0));
            SetAllBtnHint(CommonData.Instance.mItemTable.GetValue<int>(NowRelic.itemID, "EquipType", 0));
        }
    }

    /// <summary>
    /// Records the mode, hides whichever of the other three panels exist, and swaps the tab
    /// sprites. It never shows the chosen panel; each caller activates that panel before calling.
    /// </summary>
    private void setUI(RType t)
    {
        type = t;
        switch (t)
        {
            case RType.Equip:
                if (lvR != null)
                {
                    lvR.gameObject.SetActiveSafe(false);
                }
                if (starR != null)
                {
                    starR.gameObject.SetActiveSafe(false);
                }
                if (rankUPR != null)
                {
                    rankUPR.gameObject.SetActiveSafe(false);
                }

                EquipBtn.normalSprite = openToggle;
                LevelBtn.normalSprite = closeToggle;
                StarBtn.normalSprite = closeToggle;
                RankBtn.normalSprite = closeToggle;
                break;

            case RType.Level:
                if (equipR != null)
                {
                    equipR.gameObject.SetActiveSafe(false);
                }
                if (starR != null)
                {
                    starR.gameObject.SetActiveSafe(false);
                }
                if (rankUPR != null)
                {
                    rankUPR.gameObject.SetActiveSafe(false);
                }


                EquipBtn.normalSprite = closeToggle;
                LevelBtn.normalSprite = openToggle;
                StarBtn.normalSprite = closeToggle;
                RankBtn.normalSprite = closeToggle;

                break;

            case RType.Star:
                if (lvR != null)
                {
                    lvR.gameObject.SetActiveSafe(false);
                }
                if (equipR != null)
                {
                    equipR.gameObject.SetActiveSafe(false);
                }
                if (rankUPR != null)
                {
                    rankUPR.gameObject.SetActiveSafe(false);
                }

                EquipBtn.normalSprite = closeToggle;
                LevelBtn.normalSprite = closeToggle;
                StarBtn.normalSprite = openToggle;
                RankBtn.normalSprite = closeToggle;

                break;

            case RType.RankUP:
                if (lvR != null)
                {
                    lvR.gameObject.SetActiveSafe(false);
                }
                if (starR != null)
                {
                    starR.gameObject.SetActiveSafe(false);
                }
                if (equipR != null)
                {
                    equipR.gameObject.SetActiveSafe(false);
                }

                EquipBtn.normalSprite = closeToggle;
                LevelBtn.normalSprite = closeToggle;
                StarBtn.normalSprite = closeToggle;
                RankBtn.normalSprite = openToggle;
                break;
        }
    }

    /// <summary>
    /// Handles a tap on any slot. A filled slot makes its record entry NowRelic and opens the
    /// current mode's panel on it; in equip mode that is the level panel. An empty slot opens the
    /// equip panel when the bag holds a fitting relic, or otherwise the approach window.
    /// </summary>
    private void onSlotClick()
    {
        RelicSlot slot = UIButton.current.gameObject.GetComponent<RelicSlot>();
        // Outside equip mode, tapping the relic that is already selected does nothing, so its
        // panel is not started again. In equip mode the same tap falls through and switches to the
        // level panel.
        if (type != RType.Equip && slot.m_item != null && this.NowRelic == Singleton<MainPlayer>.Instance.relicRecord.record[slot.m_item.iNewEquipType])
        {
            return;
        }

        int index = 0;
        if (slot.m_item != null)
        {
            NowRelic = Singleton<MainPlayer>.Instance.relicRecord.record[slot.m_item.iNewEquipType];
            index = slot.m_item.iNewEquipType;
        }
        else
        {
            // An empty slot has no item, so its slot number comes from its parent's position in
            // relicList; the fourth entry gives index 4.
            UIRelicSlot parent = UIButton.current.gameObject.transform.parent.GetComponent<UIRelicSlot>();
            index = relicList.IndexOf(parent) + 1;
        }
        switch (type)
        {
            case RType.Equip:

                // For an empty slot, setEquipHint is true only when ilDict holds a relic of that
                // type, so the equip panel has something to offer.
                if (slot.m_item == null && setEquipHint(index))
                {
                    onEquip();
                }
				else if (slot.m_item == null)
				{
					showRelicApproach(index);
				}
                else
                {
                    // A filled slot tapped in equip mode moves to the level panel on that relic.
                    onLv(NowRelic);
                }
                break;

            case RType.Level:
                if (slot.m_item == null && setEquipHint(index))
                {
                    onEquip();
                }
				else if (slot.m_item == null)
				{
					showRelicApproach(index);
				}
                else
                {
					onLv(NowRelic);
                }
                break;

            case RType.Star:
                if (slot.m_item == null && setEquipHint(index))
                {
                    onEquip();
                }
				else if (slot.m_item == null)
				{
					showRelicApproach(index);
				}
                else
                {
                    onStar(NowRelic);
                }
                break;

            case RType.RankUP:
                if (slot.m_item == null && setEquipHint(index))
                {
                    onEquip();
                }
                else if (slot.m_item == null)
                {
                    showRelicApproach(index);
                }
                else
                {
                    onRank(NowRelic);
                }
                break;
        }
        // The highlight and tab hints follow the tapped slot even when the approach window opened;
        // in that case NowRelic keeps its previous value.
        setSelect(index);
        SetAllBtnHint(index);
    }

    /// <summary>
    /// index counts from 1; 0 or a value past relicList.Count clears every highlight.
    /// </summary>
    private void setSelect(int index)
    {
        for (int i = 0, imax = relicList.Count; i < imax; i++)
        {
            if (i + 1 == index)
            {
                relicList[i].Select.SetActiveSafe(true);
            }
            else
            {
                relicList[i].Select.SetActiveSafe(false);
            }
        }
    }
    //显示遗物属性信息
    private void showRelicInfo(Relic r)
    {
        // Passes this window and the relic to the info window, which opens with eMask.
        GameObject root = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Relic/UIRelicInfo", ShowWindowParam.eMask);
        if (root != null)
        {
            UIRelicInfo item = root.GetComponent<UIRelicInfo>();
            item.m_uiRelic = this;
            item.init(r);
        }
    }
    //跳转到遗物羁绊界面
    private void onLink(string type)
    {
        GameObject root = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Relic/UIRelicLink", ShowWindowParam.eMask);
        if (root != null)
        {
            UIRelicLink item = root.GetComponent<UIRelicLink>();
            item.Init(type);
        }
    }

    public override string GetPath()
    {
        // Prefab path of this window, matching the folder the sub-panels load from.
        return "UILocal/Prefabs/Relic/UIRelic";
    }

    public override bool OnUndo()
    {
        // The back action closes the window, then returns true.
        OnClose();
        return true;
    }

    /// <summary>
    /// For each relic type in the bag, takes the highest-iRank item. It queues that item when the
    /// slot is empty or when the equipped relic's Item_Rank is lower; a tie does not replace it.
    /// For example, slot 3 equipped at rank 2 with a rank 4 in the bag gives ForEquip[3] = that
    /// item's tableID.
    /// </summary>
    public void oneEquip(System.Action fn)//一键装备
    {
        //背包中的遗物, key遗物排序id
        Dictionary<int, List<Item>> allIDict = new Dictionary<int, List<Item>>();
        //遗物最高等级, key遗物排序id ,value遗物tableID
        Dictionary<int, int> ForEquip = new Dictionary<int, int>();
        //将不同类型遗物按类型装备
        List<Item> allIL = new List<Item>(Singleton<MainPlayer>.Instance.GetItemLists());
        for (int i = 0, imax = allIL.Count; i < imax; i++)
        {
            if (allIL[i].Type == ItemType.Relic)
            {
                if (allIDict.ContainsKey(allIL[i].iNewEquipType))
                {
                    allIDict[allIL[i].iNewEquipType].Add(allIL[i]);
                }
                else
                {
                    allIDict.Add(allIL[i].iNewEquipType, new List<Item>());
                    allIDict[allIL[i].iNewEquipType].Add(allIL[i]);
                }
            }
        }

        foreach (KeyValuePair<int, List<Item>> kv in allIDict)
        {
            // After the descending sort, element 0 is taken as the best candidate of that type.
            Algorithms.SortList.SortDescending<Item, int>(kv.Value, x => x.iRank);
            if (Singleton<MainPlayer>.Instance.relicRecord.record.ContainsKey(kv.Key))
            {
                if (kv.Value[0].iRank > CommonData.Instance.mItemTable.GetValue<int>(Singleton<MainPlayer>.Instance.relicRecord.record[kv.Key].itemID, "Item_Rank", 0))
                {
                    ForEquip.Add(kv.Key, kv.Value[0].tableID);
                }
            }
            else
            {
                ForEquip.Add(kv.Key, kv.Value[0].tableID);
            }
        }

        // When nothing qualifies, the method returns without calling EquipAllRelic and without
        // calling fn.
        if (ForEquip.Count == 0)
        {
            return;
        }
        // The callback refreshes this window first, then runs fn if one was given.
        Singleton<MainPlayer>.Instance.relicRecord.EquipAllRelic(ForEquip, () =>
            {
                Refresh();
                if (fn != null)
                {
                    fn();
                }
            });
    }


    private void OnRule()
    {
        Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Relic/UIRelicRule", ShowWindowParam.eMask);
    }

    private void OnAllStatus()
    {
        Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Relic/UIRelicAttrAll", ShowWindowParam.eMask);
    }

    /// <summary>
    /// Turns slot i's hint on when any of the four checks passes for key i+1. The || stops at the
    /// first true check. OutHint is on when at least one slot hint is on.
    /// </summary>
    private void setRelicHint()
    {
        bool hint = false;
        for (int i = 0, max = HintList.Count; i < max; i++)
        {
            int index = i + 1;
            if (setEquipHint(index) || setLvHint(index) || setStarHint(index) || setRankHint(index))
            {
                HintList[i].SetActiveType(true);
                hint = true;
            }
            else
            {
                HintList[i].SetActiveType(false);
            }
        }
        OutHint.SetActiveType(hint);
    }

    /// <summary>
    /// True when ilDict has relics of this type and the slot is empty, or when the bag's best iRank
    /// is higher than the equipped relic's Item_Rank. For example, bag best 5 against equipped 3
    /// gives true, and 3 against 3 gives false.
    /// </summary>
    public bool setEquipHint(int index)
    {
        bool r = false;

        if (ilDict.ContainsKey(index))
        {
            List<Item> keyList = ilDict[index];
            Algorithms.SortList.SortDescending<Item, int>(keyList, x => x.iRank);
            if (Singleton<MainPlayer>.Instance.relicRecord.record.ContainsKey(index))
            {
                if (keyList[0].iRank > CommonData.Instance.mItemTable.GetValue<int>(Singleton<MainPlayer>.Instance.relicRecord.record[index].itemID, "Item_Rank", 0))
                {
                    r = true;
                }
            }
            else
            {
                r = true;
            }
        }

        return r;
    }

    /// <summary>
    /// False at max level. When a level break is due, true only if every break material is
    /// affordable. Otherwise true when Dust is at least the level cost; an empty slot gives false.
    /// </summary>
    public bool setLvHint(int index)
    {
        bool r = false;
        if (Singleton<MainPlayer>.Instance.relicRecord.record.ContainsKey(index))
        {
            Relic relic = Singleton<MainPlayer>.Instance.relicRecord.record[index];
            if (relic.level == relic.getMaxLevel())
            {
                return r;
            }
            if (relic.IsNeedLvBreak())
            {
                int MatID = relic.getLevelBreakMid();
                List<Item> il = Singleton<MainPlayer>.Instance.relicRecord.getBreakMatList(MatID);
                bool c = checkItemList(il);
                if (c)
                {
                    r = true;
                }
            }
            else
            {
                if (Singleton<MainPlayer>.Instance.Dust >= relic.getLevelCost())
                {
                    r = true;
                }
            }
        }
        return r;
    }

    /// <summary>
    /// Same rules as setLvHint, using the star count, star break materials and star cost.
    /// </summary>
    public bool setStarHint(int index)
    {
        bool r = false;
        if (Singleton<MainPlayer>.Instance.relicRecord.record.ContainsKey(index))
        {
            Relic relic = Singleton<MainPlayer>.Instance.relicRecord.record[index];
            if (relic.star == relic.getMaxStar())
            {
                return r;
            }
            if (relic.IsNeedStarBreak())
            {
                int MatID = relic.getStarBreakMid();
                List<Item> il = Singleton<MainPlayer>.Instance.relicRecord.getBreakMatList(MatID);
                bool c = checkItemList(il);
                if (c)
                {
                    r = true;
                }
            }
            else
            {
                if (Singleton<MainPlayer>.Instance.Dust >= relic.getStarCost())
                {
                    r = true;
                }
            }
        }
        return r;
    }

    /// <summary>
    /// Only relics whose Item_SubType in the item table is non-zero can show this hint, and only
    /// when checkItemList passes for the rank-up materials of relic.id.
    /// </summary>
    public bool setRankHint(int index)
    {
        bool r = false;
        if (Singleton<MainPlayer>.Instance.relicRecord.record.ContainsKey(index))
        {
            Relic relic = Singleton<MainPlayer>.Instance.relicRecord.record[index];
            int tt = CommonData.Instance.mItemTable.GetValue<int>(relic.itemID, "Item_SubType", 0);
            if (tt != 0)
            {
                bool c = checkItemList(Singleton<MainPlayer>.Instance.relicRecord.getRankUPMat(relic.id));
                if (c)
                {
                    r = true;
                }
            }
        }
        return r;
    }

    /// <summary>
    /// Works out all four checks for one slot index, so the tab hints match the highlighted slot.
    /// </summary>
    private void SetAllBtnHint(int index)
    {
        EquipHint.SetActiveType(setEquipHint(index));
        LvHint.SetActiveType(setLvHint(index));
        StarHint.SetActiveType(setStarHint(index));
        RankHint.SetActiveType(setRankHint(index));
    }

    /// <summary>
    /// Starts true and turns false at the first entry the player cannot cover, so an empty list
    /// counts as affordable. Currency entries are checked against the money type mapped from
    /// tableID, and other items against the bag count of that tableID.
    /// </summary>
    private bool checkItemList(List<Item> il)
    {
        bool r = true;
        for (int i = 0, max = il.Count; i < max; i++)
        {
            if (il[i].Type == ItemType.Currency)
            {
                if (Singleton<MainPlayer>.Instance.GetMoney(MainPlayer.TabletoMoneyType(il[i].tableID)) < il[i].Amount)
                {
                    r = false;
                    break;
                }
            }
            else
            {
                if (Singleton<MainPlayer>.Instance.GetItemAmountByID(il[i].tableID) < il[i].Amount)
                {
                    r = false;
                    break;
                }
            }
        }
        return r;
    }

    /// <summary>
    /// 显示遗物提示
    /// </summary>
    private void showRelicApproach(int index)
    {
        // The RelicApproach setting is read as a JSON array; entry index-1 gives the item id for
        // slot index, so slot 1 reads list[0].
        var list = Json.Deserialize(CommonData.Instance.GetSetting("RelicApproach")) as List<object>;
        GameObject root = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Relic/UIRelicApproach", ShowWindowParam.eMask);
        if (root != null)
        {
            UIRelicApproach item = root.GetComponent<UIRelicApproach>();
            // The approach window receives an Item built from that id and 1.
            item.Init(new Item(System.Convert.ToInt32(list[index - 1]), 1));
        }
    }

	public void showRelicMatApproach(List<Item>itemList)
	{
		// Opens the material approach window with eMask and hands it the item list as given.
		GameObject root = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Relic/UIRelicMatApproach", ShowWindowParam.eMask);
		if (root != null)
		{
			UIRelicMatApproach item = root.GetComponent<UIRelicMatApproach>();
			item.Init(itemList);
		}
	}

    /// <summary>
    /// Holds only colliders that LockAll itself disabled, so UnLockAll never turns on a collider
    /// that was already off.
    /// </summary>
    private List<Collider> m_LockedColliders = new List<Collider>();

    /// <summary>
    /// Blocks taps on the window while an upgrade plays: every enabled collider under it is
    /// switched off until UnLockAll.
    /// </summary>
    public void LockAll()
    {
        // GetComponentsInChildren also takes colliders on this object and leaves out inactive
        // children. A second LockAll before UnLockAll adds nothing, because the colliders are
        // already disabled.
        Collider[] colliders = GetComponentsInChildren<Collider>();
        for (int i = 0; i < colliders.Length; i++)
        {
            if (colliders[i].enabled)
            {
                colliders[i].enabled = false;
                m_LockedColliders.Add(colliders[i]);
            }
        }
    }

    /// <summary>
    /// Turns back on exactly the colliders LockAll recorded, then empties the list so the next
    /// LockAll starts fresh.
    /// </summary>
    public void UnLockAll()
    {
        for (int i = 0; i < m_LockedColliders.Count; i++)
        {
            // A recorded collider may have been destroyed since LockAll; such an entry compares
            // equal to null in Unity and is skipped.
            if (m_LockedColliders[i] != null)
            {
                m_LockedColliders[i].enabled = true;
            }
        }
        m_LockedColliders.Clear();
    }
}
