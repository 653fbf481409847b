/*
 * Shows a horizontally scrolling list of heroes in four consecutive segments: guide targets,
 * heroes that can be summoned now, owned heroes and unowned heroes. ResetHeroList rebuilds and
 * sorts these lists from the hero table and player state, then ShowHeroList sizes the wrap
 * content. Its item callback maps each virtual index through GetHeroState to a hero and a card
 * mode. The guide and owned segments live on MainPlayer and are cleared and refilled here, so they
 * are shared with other code. Filter and sort changes go through Reset, which springs the scroll
 * back to its start before rebuilding.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;

public class UIHeroView : CUIWindow
{
    /// <summary>
    /// Ranks by soul item amount descending, then by hero ID descending: amounts 5 and 3 give 3 - 5
    /// = -2, so the hero holding 5 comes first.
    /// </summary>
    public class NoHero : IComparable
    {
        public Hero m_Hero;
        public int m_iItemAmount;
        public int CompareTo(object obj)
        {
            NoHero h = obj as NoHero;
            if (m_iItemAmount == h.m_iItemAmount)
            {
                return h.m_Hero.m_iHeroID - m_Hero.m_iHeroID;
            }
            return h.m_iItemAmount - m_iItemAmount;
        }
    }

    /// <summary>
    /// The first four values follow the order of the list segments that GetHeroState checks; Hide
    /// marks a slot past the end.
    /// </summary>
    private enum HeroState
    {
        NewGuide,
        Summon,
        HadHero,
        NoHero,
        Hide
    }

    /// <summary>
    /// One hero per wrap item, so the hero index in ShowHeroList equals the absolute wrap index.
    /// </summary>
    const int row = 1;

    /// <summary>
    /// Cast to int and compared with the table's HeroDataMainAttr, so eStr..eVit must stay at 1..4;
    /// eAll (0) turns the filter off.
    /// </summary>
    private enum HeroType
    {
        eAll,

        eStr,
        eAgi,
        eInt,
        eVit,
    }

    /// <summary>
    /// Only the first ShowHeroList snaps the scroll view back to its start; later rebuilds rely on
    /// Reset's spring.
    /// </summary>
    bool m_bResetPosition = true;

    public UIHeroTeamPower m_uiTeamPower;

    public UIScrollView m_Scroll;
    public UIWrapContent m_Wrap;
    public SpringPanel m_Spring;
    public UIInfiniteScrollBar m_ScrollBar;

    /// <summary>
    /// Captured in Initialize after the first build; Reset springs the scroll back to this
    /// position.
    /// </summary>
    Vector3 m_ScrollPos = Vector3.zero;

    private List<Hero> SummonHeroList = new List<Hero>();
    private List<NoHero> NoHeroList = new List<NoHero>();
    /// <summary>
    /// Parsed once from the HeroSummonPriorityList setting and kept for the window's lifetime.
    /// </summary>
    private List<int> HeroPriorityList;

    GameObject m_SelectClassification;

    public GameObject[] m_Classification;

    public UIButton m_SortButton;

    UIHeroSort.HeroSortType m_eSortType = UIHeroSort.HeroSortType.ePower;

    int m_iPanelDepth;

    HeroType m_ShowType;

    public override void RefreshUI()
    {
        Refresh(true);
    }

    /// <summary>
    /// With checkSummon, the list is rebuilt only when CheckSummonListRefresh sees a change;
    /// otherwise only the visible cards redraw with their current data.
    /// </summary>
    public void Refresh(bool checkSummon)
    {
        if (checkSummon)
        {
            if (CheckSummonListRefresh())
            {
                Reset(m_ShowType);
            }
            else
            {
                foreach (Transform child in m_Wrap.transform)
                {
                    if (child.gameObject.activeSelf)
                    {
                        child.GetComponentInChildren<UIHeroCard>().Refresh();
                    }
                }
            }
        }
        else
        {
            foreach (Transform child in m_Wrap.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    child.GetComponentInChildren<UIHeroCard>().Refresh();
                }
            }
        }

        if (m_uiTeamPower != null)
        {
            m_uiTeamPower.Refresh();
        }
    }

    /// <summary>
    /// Only unowned heroes can be summoned. The cost is the sum of the first star entries of
    /// StarUpCost: with star 2 and costs [10, 20, 30], 30 soul items are needed.
    /// </summary>
    private bool IsHeroSummon(int heroID)
    {
        if (Singleton<MainPlayer>.Instance.GetHeroByID(heroID) == null)
        {
            int itemAmount = Singleton<MainPlayer>.Instance.GetSoulItemAmount(heroID);
            int star = CommonData.Instance.mHeroTable.GetValue<int>(heroID, "HeroDataStar", 0);
            int neednum = 0;
            CJsonValue cost = new CJsonValue(CommonData.Instance.GetSetting("StarUpCost"));
            List<object> costlist = cost.GetList();
            if (star < costlist.Count)
            {
                for (int i = 0; i < star; i++)
                {
                    neednum += Convert.ToInt32(costlist[i]);
                }
            }
            if (itemAmount >= neednum)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Reports true when a hero that passes the current filter and is its own main entry can now be
    /// summoned but is not yet in SummonHeroList, or when any hero in the summon or unowned lists
    /// has since been obtained. Only these two kinds of change lead Refresh to rebuild.
    /// </summary>
    private bool CheckSummonListRefresh()
    {
        foreach (int curHeroID in CommonData.Instance.mHeroTable.GetIDList())
        {
            if (m_ShowType != HeroType.eAll)
            {
                int mainAttr = CommonData.Instance.mHeroTable.GetValue<int>(curHeroID, "HeroDataMainAttr", 0);
                if (mainAttr != (int)m_ShowType) continue;
            }
            if (CommonData.Instance.mHeroTable.GetValue<int>(curHeroID, "HeroDataMainID", 0) != curHeroID) continue;

            if (IsHeroSummon(curHeroID))
            {
                bool find = false;
                for (int i = 0, count = SummonHeroList.Count; i < count; ++i)
                {
                    if (SummonHeroList[i].m_iHeroID == curHeroID)
                    {
                        find = true;
                        break;
                    }
                }
                if (!find)
                {
                    return true;
                }
            }
        }
        for (int j = 0, count = SummonHeroList.Count; j < count; ++j)
        {
            if (Singleton<MainPlayer>.Instance.GetHeroByID(SummonHeroList[j].m_iHeroID) != null)
            {
                return true;
            }
        }

        for (int j = 0, count = NoHeroList.Count; j < count; ++j)
        {
            if (Singleton<MainPlayer>.Instance.GetHeroByID(NoHeroList[j].m_Hero.m_iHeroID) != null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Segments are laid end to end. With 1 guide, 2 summon, 5 owned and 3 unowned heroes, index 0
    /// is guide, 1-2 summon, 3-7 owned, 8-10 unowned, and 11 or more is Hide.
    /// </summary>
    void GetHeroState(int index, ref Hero h, ref HeroState st)
    {
        if (index < Singleton<MainPlayer>.Instance.HeroNewGuideList.Count)
        {
            h = Singleton<MainPlayer>.Instance.HeroNewGuideList[index];
            st = HeroState.NewGuide;
        }
        else if (index < Singleton<MainPlayer>.Instance.HeroNewGuideList.Count + SummonHeroList.Count)
        {
            h = SummonHeroList[index - Singleton<MainPlayer>.Instance.HeroNewGuideList.Count];
            st = HeroState.Summon;
        }
        else if (index < Singleton<MainPlayer>.Instance.HeroNewGuideList.Count + SummonHeroList.Count + Singleton<MainPlayer>.Instance.HeroShowList.Count)
        {
            h = Singleton<MainPlayer>.Instance.HeroShowList[index - Singleton<MainPlayer>.Instance.HeroNewGuideList.Count - SummonHeroList.Count];
            st = HeroState.HadHero;
        }
        else if (index < Singleton<MainPlayer>.Instance.HeroNewGuideList.Count + SummonHeroList.Count + Singleton<MainPlayer>.Instance.HeroShowList.Count + NoHeroList.Count)
        {
            h = NoHeroList[index - Singleton<MainPlayer>.Instance.HeroNewGuideList.Count - SummonHeroList.Count - Singleton<MainPlayer>.Instance.HeroShowList.Count].m_Hero;
            st = HeroState.NoHero;
        }
        else
        {
            h = null;
            st = HeroState.Hide;
        }
    }

    void ShowHeroList()
    {
        // Total items across all four segments; the wrap range is 0..count-1.
        int count = Singleton<MainPlayer>.Instance.HeroNewGuideList.Count + SummonHeroList.Count + Singleton<MainPlayer>.Instance.HeroShowList.Count + NoHeroList.Count;
        m_Wrap.maxIndex = count - 1;
        m_Wrap.minIndex = 0;

        UIPanel panel = m_Scroll.panel;
        // Clips the panel to the full screen width while keeping its offset and height.
        panel.baseClipRegion = new Vector4(m_Scroll.panel.baseClipRegion.x, m_Scroll.panel.baseClipRegion.y, Singleton<CUIManager>.Instance.GetScreenWidth(), m_Scroll.panel.baseClipRegion.w);

        if (m_bResetPosition)
        {
            m_Scroll.ResetPosition();
            m_bResetPosition = false;
        }
        // Dragging is only allowed when the items are wider than the screen, for example 10 items
        // of 200 on a 1280-wide screen.
        m_Scroll.enabled = count * m_Wrap.itemSize > Singleton<CUIManager>.Instance.GetScreenWidth();
        foreach (Transform child in m_Wrap.transform)
        {
            // All pooled children are activated before the wrap reinitialises, so slots hidden in
            // an earlier build can be used again; slots past the end are hidden again by the
            // callback.
            child.gameObject.SetActiveSafe(true);
        }
        //初始化
        m_Wrap.onInitializeItem = (go, wrapindex, index) =>
        {
            var card = go.GetComponentInChildren<UIHeroCard>();
            var button = go.GetComponent<UIButton>();
            button.onClick.Clear();
            if (card != null)
            {
                // Cards sit one depth above the window; the scroll panel itself sits at window
                // depth + 2, set in Initialize.
                card.gameObject.GetComponent<UIPanel>().depth = m_iPanelDepth + 1;
                int heroIndex = Mathf.Abs(index) * row;
                //获取当前的英雄
                Hero h = null;
                HeroState st = HeroState.NoHero;
                GetHeroState(heroIndex, ref h, ref st);

                if (st == HeroState.Summon)
                {
                    go.SetActiveSafe(true);

                    NewGuideButton button2 = NewGuideButton.AddNewGuideButton(go, "Hero", "UIHeroList", h.m_iHeroID.ToString(), m_Scroll.panel);
                    button2.SetHint(card.GetHint());

                    card.Init(h, UIHeroCard.EType.eSummon);
                    button.onClick.Add(new EventDelegate(() =>
                    {
                        button2.Skip();
                        var p = new Dictionary<string, string>();
                        p.Add("id", h.m_iHeroID.ToString());
                        //通知服务器英雄合成..
                        CUIWebService.RequestWithConnectUI("hero/summon", Json.Serialize(p), 0.3f, true, (WebService.CWebServiceResult result) =>
                        {
                            int star = CommonData.Instance.mHeroTable.GetValue<int>(h.m_iHeroID, "HeroDataStar", 1);
                            Singleton<MainPlayer>.Instance.Heros.AddHero(new Hero(h.m_iHeroID, 1, 1, star));
                            Singleton<MainPlayer>.Instance.DeleteItem(h.m_HeroData.m_iSoulItemID, h.CreateSoulItemValue, true);

                            Singleton<CUIManager>.Instance.ShowGetHero(h.m_iHeroID, null, null, false);
                        });
                    }));
                }
                else if (st == HeroState.NewGuide || st == HeroState.HadHero)
                {
                    go.SetActiveSafe(true);

                    NewGuideButton button2 = NewGuideButton.AddNewGuideButton(go, "Hero", "UIHeroList", h.m_iHeroID.ToString(), m_Scroll.panel);
                    button2.SetHint(card.GetHint());

                    card.Init(h, UIHeroCard.EType.eNormal);
                    button.onClick.Add(new EventDelegate(() =>
                    {
                        button2.Skip();

                        // The list hides itself before opening the hero detail window over a mask.
                        this.Hide();
                        //跳转到英雄界面.
                        var go1 = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIHeroData", ShowWindowParam.eMask);
                        if (go1 != null)
                        {
                            UIHeroData script = go1.GetComponent<UIHeroData>();
                            script.Init(h);
                        }
                    }));
                }
                else if (st == HeroState.NoHero)
                {
                    go.SetActiveSafe(true);

                    NewGuideButton button2 = NewGuideButton.AddNewGuideButton(go, "Hero", "UIHeroList", h.m_iHeroID.ToString(), m_Scroll.panel);
                    button2.SetHint(card.GetHint());

                    card.Init(h, UIHeroCard.EType.eNotHave);
                    button.onClick.Add(new EventDelegate(() =>
                    {
                        button2.Skip();

                        ShowHeroIntro(h);
                    }));
                }
                else
                {
                    go.SetActiveSafe(false);
                }
            }
        };
        m_Wrap.Reset();
        m_Wrap.Init();
    }

    private void ShowHeroIntro(Hero h)
    {
        var go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIHeroIntro");
        if (go != null)
        {
            UIHeroIntro script = go.GetComponent<UIHeroIntro>();
            script.Init(h);
        }
    }

    /// <summary>
    /// Calls made while the spring is already running are dropped. The rebuild waits until the
    /// spring has moved the scroll back to m_ScrollPos, so the new list starts from the beginning.
    /// </summary>
    void Reset(HeroType type)
    {
        if (!m_Spring.enabled)
        {
            m_Spring.target = m_ScrollPos;
            m_Spring.strength = 100;
            m_Spring.enabled = true;
            m_Spring.onFinished = () =>
            {
                ResetHeroList(type);
                return;
            };
        }
    }

    /// <summary>
    /// Clears and refills all four segments, sorts them, moves guide targets to the front, then
    /// rebuilds the view. The type passed in becomes the filter for later calls to
    /// CheckSummonListRefresh.
    /// </summary>
    void ResetHeroList(HeroType type)
    {
        m_ShowType = type;

        SummonHeroList.Clear();
        //角色列表.
        Singleton<MainPlayer>.Instance.HeroShowList.Clear();
        //跳转列表.
        Singleton<MainPlayer>.Instance.HeroNewGuideList.Clear();
        NoHeroList.Clear();

        foreach (int curHeroID in CommonData.Instance.mHeroTable.GetIDList())
        {
            Hero hero = Singleton<MainPlayer>.Instance.GetHeroByID(curHeroID);

            // An unowned hero is skipped if its version is disabled and it cannot be summoned, or
            // if the player holds none of its soul items and the table's InHeroUI is 0.
            if (hero == null)
            {
                int version = CommonData.Instance.mHeroTable.GetValue<int>(curHeroID, "Version", 0);
                if (!CommonData.Instance.IsVersionEnable(version) && !IsHeroSummon(curHeroID))
                {
                    continue;
                }

                int soulItemID = CommonData.Instance.mHeroTable.GetValue<int>(curHeroID, "HeroDataSoulItemID", 0);
                if (Singleton<MainPlayer>.Instance.GetItemAmountByID(soulItemID) == 0)
                {
                    int inHeroUI = CommonData.Instance.mHeroTable.GetValue<int>(curHeroID, "InHeroUI", 0);
                    if (inHeroUI == 0) continue;
                }
            }

            if (m_ShowType != HeroType.eAll)
            {
                int mainAttr = CommonData.Instance.mHeroTable.GetValue<int>(curHeroID, "HeroDataMainAttr", 0);
                if (mainAttr != (int)m_ShowType) continue;
            }

            // Owned heroes are listed only if they are their own main entry, and never reach the
            // summon or unowned segments.
            if (hero != null)
            {
                if (hero.m_HeroData.m_iDataMainID == hero.m_iHeroID)
                {
                    Singleton<MainPlayer>.Instance.HeroShowList.Add(hero);
                }

                continue;
            }

            if (CommonData.Instance.mHeroTable.GetValue<int>(curHeroID, "HeroDataMainID", 0) != curHeroID) continue;

            // Unowned heroes that are their own main entry go to the summon segment when
            // affordable, and to the unowned segment otherwise.
            if (IsHeroSummon(curHeroID))
            {
                SummonHeroList.Add(new Hero(curHeroID, 1, 1, 1));
            }
            else
            {
                NoHero noHero = new NoHero();
                noHero.m_Hero = new Hero(curHeroID, 1, 1, 1);
                noHero.m_iItemAmount = Singleton<MainPlayer>.Instance.GetSoulItemAmount(curHeroID);
                NoHeroList.Add(noHero);
            }
        }

        SummonHeroList.Sort();
        // Sorts owned heroes by the chosen key in descending order, with ties falling through to
        // power descending. The attribute sorts put heroes with that main attribute first and the
        // rest in ascending enum order; heroes with the same attribute fall back to power.
        Singleton<MainPlayer>.Instance.HeroShowList.Sort((x, y) =>
        {
            switch (m_eSortType)
            {
                case UIHeroSort.HeroSortType.eLevel:
                    if (x.m_iLevel != y.m_iLevel)
                    {
                        return -(x.m_iLevel - y.m_iLevel);
                    }
                    break;
                case UIHeroSort.HeroSortType.eStar:
                    if (x.m_iStar != y.m_iStar)
                    {
                        return -(x.m_iStar - y.m_iStar);
                    }
                    break;
                case UIHeroSort.HeroSortType.eRank:
                    if (x.m_iRank != y.m_iRank)
                    {
                        return -(x.m_iRank - y.m_iRank);
                    }
                    break;
                case UIHeroSort.HeroSortType.ePower:
                    {
                        return -(x.Power - y.Power);
                    }
                case UIHeroSort.HeroSortType.eSTR:
                    {
                        if (x.m_HeroData.m_eMainAttr != y.m_HeroData.m_eMainAttr)
                        {
                            if (x.m_HeroData.m_eMainAttr == HeroData.EMainAttr.Str)
                            {
                                return -1;
                            }
                            else if (y.m_HeroData.m_eMainAttr == HeroData.EMainAttr.Str)
                            {
                                return 1;
                            }
                            else
                            {
                                return x.m_HeroData.m_eMainAttr - y.m_HeroData.m_eMainAttr;
                            }
                        }
                    }
                    break;
                case UIHeroSort.HeroSortType.eAGI:
                    {
                        if (x.m_HeroData.m_eMainAttr != y.m_HeroData.m_eMainAttr)
                        {
                            if (x.m_HeroData.m_eMainAttr == HeroData.EMainAttr.Agi)
                            {
                                return -1;
                            }
                            else if (y.m_HeroData.m_eMainAttr == HeroData.EMainAttr.Agi)
                            {
                                return 1;
                            }
                            else
                            {
                                return x.m_HeroData.m_eMainAttr - y.m_HeroData.m_eMainAttr;
                            }
                        }
                    }
                    break;
                case UIHeroSort.HeroSortType.eINT:
                    {
                        if (x.m_HeroData.m_eMainAttr != y.m_HeroData.m_eMainAttr)
                        {
                            if (x.m_HeroData.m_eMainAttr == HeroData.EMainAttr.Int)
                            {
                                return -1;
                            }
                            else if (y.m_HeroData.m_eMainAttr == HeroData.EMainAttr.Int)
                            {
                                return 1;
                            }
                            else
                            {
                                return x.m_HeroData.m_eMainAttr - y.m_HeroData.m_eMainAttr;
                            }
                        }
                    }
                    break;
                case UIHeroSort.HeroSortType.eVIT:
                    {
                        if (x.m_HeroData.m_eMainAttr != y.m_HeroData.m_eMainAttr)
                        {
                            if (x.m_HeroData.m_eMainAttr == HeroData.EMainAttr.Vit)
                            {
                                return -1;
                            }
                            else if (y.m_HeroData.m_eMainAttr == HeroData.EMainAttr.Vit)
                            {
                                return 1;
                            }
                            else
                            {
                                return x.m_HeroData.m_eMainAttr - y.m_HeroData.m_eMainAttr;
                            }
                        }
                    }
                    break;
            }
            return -(x.Power - y.Power);
        }
        );

        // Owned heroes named by the guide are moved from the owned list to the guide segment.
        // Walking backwards and inserting at 0 keeps the guide's order: targets "12","7" give tmp1
        // [12, 7], and inserting 7 then 12 gives [12, 7].
        List<string> tmp = Singleton<NewGuide>.Instance.GetTypeTargetValue("Hero", "UIHeroList");
        if (tmp.Count > 0)
        {
            List<Hero> tmp1 = new List<Hero>();
            for (int i = 0, count = tmp.Count; i < count; ++i)
            {
                for (int j = 0, max = Singleton<MainPlayer>.Instance.HeroShowList.Count; j < max; ++j)
                {
                    if (Singleton<MainPlayer>.Instance.HeroShowList[j].m_iHeroID.ToString() == tmp[i])
                    {
                        tmp1.Add(Singleton<MainPlayer>.Instance.HeroShowList[j]);
                        break;
                    }
                }
            }
            for (int i = tmp1.Count - 1; i >= 0; --i)
            {
                if (Singleton<MainPlayer>.Instance.HeroShowList.Remove(tmp1[i]))
                {
                    Singleton<MainPlayer>.Instance.HeroNewGuideList.Insert(0, tmp1[i]);
                }
            }
        }

        if (HeroPriorityList == null)
        {
            var priorityStr = MiniJSON.Json.Deserialize(CommonData.Instance.GetSetting("HeroSummonPriorityList")) as List<object>;
            HeroPriorityList = new List<int>(priorityStr.Count);
            foreach (var a in priorityStr)
            {
                HeroPriorityList.Add(Convert.ToInt32(a));
            }
        }
        // Heroes on the priority list come first, in list order; all others share rank Count. Ties
        // go to more soul items, then to a lower starting star. With priority [30, 10], hero 30
        // ranks 0, hero 10 ranks 1 and hero 5 ranks 2.
        NoHeroList.Sort((x, y) =>
        {
            int xPriority = 0;
            if (HeroPriorityList.Contains(x.m_Hero.m_iHeroID))
            {
                xPriority = HeroPriorityList.IndexOf(x.m_Hero.m_iHeroID);
            }
            else
            {
                xPriority = HeroPriorityList.Count;
            }

            int yPriority = 0;
            if (HeroPriorityList.Contains(y.m_Hero.m_iHeroID))
            {
                yPriority = HeroPriorityList.IndexOf(y.m_Hero.m_iHeroID);
            }
            else
            {
                yPriority = HeroPriorityList.Count;
            }
            if (xPriority == yPriority)
            {
                if (x.m_iItemAmount == y.m_iItemAmount)
                {
                    return x.m_Hero.m_HeroData.m_iStartStar - y.m_Hero.m_HeroData.m_iStartStar;
                }
                return -(x.m_iItemAmount - y.m_iItemAmount);
            }
            return xPriority - yPriority;
        }
        );
        ShowHeroList();
    }

    //初始化
    public override void Initialize()
    {
        // Buttons are bound by their array index to All, Str, Agi, Int and Vit; entries past index
        // 4 get no handler.
        for (int i = 0; i < m_Classification.Length; ++i)
        {
            switch (i)
            {
                case 0:
                    SetClassificationButton(m_Classification[i], HeroType.eAll);
                    break;
                case 1:
                    SetClassificationButton(m_Classification[i], HeroType.eStr);
                    break;
                case 2:
                    SetClassificationButton(m_Classification[i], HeroType.eAgi);
                    break;
                case 3:
                    SetClassificationButton(m_Classification[i], HeroType.eInt);
                    break;
                case 4:
                    SetClassificationButton(m_Classification[i], HeroType.eVit);
                    break;
            }
        }

        // The last chosen sort order is kept in PlayerPrefs and saved again each time the sort
        // window reports a choice.
        if (PlayerPrefs.HasKey("HeroSortType"))
        {
            m_eSortType = (UIHeroSort.HeroSortType)PlayerPrefs.GetInt("HeroSortType", 0);
        }
        m_SortButton.onClick.Add(new EventDelegate(() =>
        {
            var go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIHeroSort", ShowWindowParam.eMask);
            UIHeroSort heroSort = go.GetComponent<UIHeroSort>();
            heroSort.Init(m_eSortType, (type) =>
            {
                m_eSortType = type;
                Reset(m_ShowType);

                PlayerPrefs.SetInt("HeroSortType", (int)m_eSortType);
                PlayerPrefs.Save();
            });
        }));

        UIPanel curPanel = this.GetComponent<UIPanel>();
        if (curPanel != null)
        {
            m_iPanelDepth = curPanel.depth;
            m_Scroll.GetComponent<UIPanel>().depth = m_iPanelDepth + 2;
        }

        // The first build calls ResetHeroList directly because m_ScrollPos is not captured until
        // after it.
        ResetHeroList(HeroType.eAll);

        m_ScrollPos = m_Scroll.transform.localPosition;

        // How many item widths the pooled children cover beyond the screen: 8 children of 200 on a
        // 1280 screen give (1600 - 1280) / 200 = 1.6.
        m_ScrollBar.fMoreItemBuffer = (float)(m_Wrap.itemSize * (m_Wrap.transform.childCount) - Singleton<CUIManager>.Instance.GetScreenWidth()) / m_Wrap.itemSize;
        m_ScrollBar.Reposition();

        // Each time the window is shown it runs RefreshUI, which checks whether the summon state
        // has changed.
        onShow.Add(() =>
        {
            RefreshUI();
        });
    }


    private void ShowSoulItemApproach(Hero h)
    {
        var itemData = Singleton<MainPlayer>.Instance.GetItemByID(h.m_HeroData.m_iSoulItemID);
        if (itemData == null)
        {
            itemData = new Item(h.m_HeroData.m_iSoulItemID, 0);
        }

        var go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIHeroSoulItemApproach", true);
        if (go != null)
        {
            UIHeroSoulItemApproach script = go.GetComponent<UIHeroSoulItemApproach>();
            script.Init(h.GetSummonCost(), itemData);
        }
    }

    private void ShowHeroApproach(Hero h)
    {
        if (CommonData.Instance.GetHeroItem.ContainsKey(h.m_iHeroID))
        {
            int getItemID = CommonData.Instance.GetHeroItem[h.m_iHeroID];
            var getPlace = CommonData.Instance.GetDropPlaceByItem(getItemID);
            if (HeroPriorityList != null && HeroPriorityList.Contains(h.m_iHeroID) && getPlace.Count == 1)
            {
                Singleton<CUIManager>.Instance.ShowItemDropGuideWindow(getPlace[0]);
                return;
            }
            var itemData = Singleton<MainPlayer>.Instance.GetItemByID(getItemID);
            if (itemData == null)
            {
                itemData = new Item(getItemID, 0);
            }

            var go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIHeroSoulItemApproach", true);
            if (go != null)
            {
                UIHeroSoulItemApproach script = go.GetComponent<UIHeroSoulItemApproach>();
                script.Init(h.GetSummonCost(), itemData);
            }
        }
    }

    /// <summary>
    /// The selected classification gets a different normal sprite from the others.
    /// </summary>
    private void ResetClassificationButtons()
    {
        foreach (GameObject cur in m_Classification)
        {
            UIButton uiC = cur.GetComponentInChildren<UIButton>();
            if (cur == m_SelectClassification)
            {
                uiC.normalSprite = "ID_button_p07a_1";
            }
            else
            {
                uiC.normalSprite = "ID_button_p07a";
            }
        }
    }

    /// <summary>
    /// Clicks are ignored while a spring rebuild is running or when the button is already selected.
    /// m_SelectClassification starts as null, so the first click on any button, All included, still
    /// rebuilds.
    /// </summary>
    void SetClassificationButton(GameObject Classification, HeroType type)
    {
        UIButton button = Classification.GetComponent<UIButton>();
        button.onClick.Add(new EventDelegate(() =>
        {
            if (!m_Spring.enabled)
            {
                if (Classification != m_SelectClassification)
                {
                    m_SelectClassification = Classification;

                    ResetClassificationButtons();

                    Reset(type);
                }
            }
        }));
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIHeroView";
    }

    /// <summary>
    /// Closes the window and returns true, so the undo is treated as handled.
    /// </summary>
    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
}
