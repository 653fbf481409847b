/*
 * Shows a horizontally scrolling list of the player's heroes that have a fetter level entry,
 * filtered by main attribute through the classification buttons. Initialize wires the buttons and
 * builds the first list. Later filter clicks and each reshow go through Reset, which springs the
 * scroll back to its saved position and rebuilds only when the spring finishes. ResetHeroList
 * fills and sorts m_HeroList, and ShowHeroList binds it to the recycling wrap content; each item
 * gets a UIFetterStage and a click that opens the difficulty window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIFetterView : CUIWindow
{
    /// <summary>
    /// Values 1 to 4 are compared as integers with the hero's main attribute, so their order must
    /// match that attribute's values; eAll turns the filter off.
    /// </summary>
    private enum HeroType {       
        eAll = 0,        //全部
        eStr = 1,        //力量
        eAgi = 2,        //敏捷
        eInt = 3,        //智力
        eVit = 4,        //忠诚
    }

    /// <summary>
    /// One hero per wrapped item: a wrap index is multiplied by this to get the list index.
    /// </summary>
    private const int row = 1;
    private List<HeroInfo> m_HeroList = new List<HeroInfo>();
    /// <summary>
    /// True only until the first ShowHeroList, so the scroll is reset once and later rebuilds keep
    /// the scroll offset.
    /// </summary>
    private bool m_bResetPosition = true;
    public UIScrollView m_Scroll;
    public UIWrapContent m_Wrap;
    public SpringPanel m_Spring;
    public UIInfiniteScrollBar m_ScrollBar;
    public UILabel m_TimesLabel;              //剩余次数显示
    public UIButton m_ResetButton;
    private GameObject m_SelectClassification;
    public GameObject[] m_Classification;
    private int m_iPanelDepth;
    /// <summary>
    /// Captured in Initialize after the first list build; Reset springs back to it.
    /// </summary>
    private Vector3 m_ScrollPos = Vector3.zero;
    private HeroType m_ShowType;

    protected class HeroInfo
    {
        public Hero hero;
        /// <summary>
        /// True when some active fetter activity's parameter equals the hero's LevelGroupID.
        /// </summary>
        public bool open = true;
    }

    private void ShowHeroList()
    {
        int countNum = m_HeroList.Count;

        // With no heroes, maxIndex becomes -1.
        m_Wrap.maxIndex = countNum - 1;
        m_Wrap.minIndex = 0;

        // Keeps the clip region's position and height but makes its width the screen width.
        m_Scroll.panel.baseClipRegion = new Vector4(m_Scroll.panel.baseClipRegion.x, m_Scroll.panel.baseClipRegion.y, Singleton<CUIManager>.Instance.GetScreenWidth(), m_Scroll.panel.baseClipRegion.w);

        if (m_bResetPosition)
        {
            m_Scroll.ResetPosition();
            m_bResetPosition = false;
        }

        // Scrolling is enabled only when the items overflow the screen. For example, 4 items of
        // size 200 (800) on a 1280-wide screen leave it disabled.
        m_Scroll.enabled = (countNum * m_Wrap.itemSize > Singleton<CUIManager>.Instance.GetScreenWidth());

        // The callback below hides surplus items, so all items are re-shown before each rebuild.
        foreach (Transform trans in m_Wrap.transform)
        {
            trans.gameObject.SetActiveSafe(true);
        }

        m_Wrap.onInitializeItem = (go, wrapindex, index) =>
        {    
            // The absolute value folds negative wrap indices onto the list.
            int iconIndex = Mathf.Abs(index) * row;
            if (iconIndex < m_HeroList.Count)
            {
                go.SetActiveSafe(true);
                UIFetterStage uiIcon = go.GetComponentInChildren<UIFetterStage>();
                if (uiIcon != null)
                {
                    uiIcon.Init(m_HeroList[iconIndex].hero, Depth, m_HeroList[iconIndex].open);
                    UIButton button = go.GetComponent<UIButton>();
                    // Items are recycled, so old handlers are cleared or clicks would fire once
                    // per earlier binding.
                    button.onClick.Clear();
                    button.onClick.Add(new EventDelegate(() =>
                    {
                        // The closure reads m_HeroList when the click happens, so it sees whatever
                        // list is current at that time. Cards for closed stages ignore clicks.
                        if (!m_HeroList[iconIndex].open)
                        {
                            return;
                        }
                        int iLevel = CommonData.Instance.mFetterLevelTable.GetValue<int>(m_HeroList[iconIndex].hero.m_iHeroID, "LevelGroupID", 0);
                        UISelectDifficult panel = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Battle/UISelectDifficult", ShowWindowParam.NotScale, null).GetComponent<UISelectDifficult>();
                        panel.Init(iLevel, 0);
                    }));
                }              
            }
            else
            {
                go.SetActiveSafe(false);
            }
        };

        // The wrap is rebuilt only after the new callback is in place.
        m_Wrap.Reset();
        m_Wrap.Init();
    }

    private void Reset(HeroType type)
    {
        // While the spring is moving, further calls are dropped, and the list rebuild waits for
        // the spring's onFinished.
        if (!m_Spring.enabled)
        {
            m_Spring.target = m_ScrollPos;
            m_Spring.strength = 100f;
            m_Spring.enabled = true;
            m_Spring.onFinished = () =>
            {
                ResetHeroList(type);
            };
        }
    }

    private void ResetHeroList(HeroType type)
    {
        m_ShowType = type;

        List<Activity> list = Singleton<Main>.Instance.ActivityManager.GetActivityList((int)ACTIVITY_TYPE.AT_FETTER, 0, (int)ACTIVITY_SUB_TYPE.AST_FETTER);
        // Collects the distinct parameters of the current fetter activities; these are matched
        // against each hero's LevelGroupID.
        List<int> FetterIdList = new List<int>(list.Count);
        foreach (Activity activity in list)
        {
            if (!FetterIdList.Contains(activity.m_iParam))
            {
                FetterIdList.Add(activity.m_iParam);
            }
        }

        m_HeroList.Clear();
        foreach (int heroId in CommonData.Instance.mFetterLevelTable.GetIDList())
        {
            int degree = CommonData.Instance.mFetterLevelTable.GetValue<int>(heroId, "LevelGroupID", 0);

            Hero hero = Singleton<MainPlayer>.Instance.GetHeroByID(heroId);
            if (hero != null)
            {
                if (m_ShowType != HeroType.eAll && (int)hero.m_HeroData.m_eMainAttr != (int)m_ShowType)
                {
                    continue;
                }
                // Only heroes whose data main ID equals their own ID are listed.
                if (hero.m_HeroData.m_iDataMainID == hero.m_iHeroID)
                {
                    HeroInfo info = new HeroInfo();
                    info.hero = hero;
                    info.open = FetterIdList.Contains(degree);
                    m_HeroList.Add(info);
                }
            }
        }

        // Open heroes come first, and within the same open state heroes are ordered by Power
        // descending. For example, open heroes with Power 500 and 300 come before any closed hero.
        m_HeroList.Sort((x, y) =>
        {
            if (x.open == y.open)
                return -(x.hero.Power - y.hero.Power);
         else
            {
                if (x.open)
                    return -1;
                else if (y.open)
                    return 1;
                else
                    return -(x.hero.Power - y.hero.Power);
            }
        });

        ShowHeroList();
    }

    public override void Initialize()
    {
        // Array position decides the filter type; entries past the fifth get no handler.
        for (int i = 0; i < m_Classification.Length; i++)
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
                default:
                    break;
            }
        }
        // 设置深度
        UIPanel panel = this.GetComponent<UIPanel>();
        if (panel != null)
        {
            m_iPanelDepth = panel.depth;
            // The scroll panel is drawn two levels above the window panel.
            m_Scroll.GetComponent<UIPanel>().depth = m_iPanelDepth + 2;
        }
        ResetHeroList(HeroType.eAll);
        ResetStatus();
        // Read after the first build and reset, so the spring returns the scroll to this position.
        m_ScrollPos = m_Scroll.transform.localPosition;


        // Counts how many item widths the wrap's children extend past the screen. For example, 8
        // children of size 200 on a 1280-wide screen give (1600 - 1280) / 200 = 1.6.
        m_ScrollBar.fMoreItemBuffer = (float)(m_Wrap.itemSize * m_Wrap.transform.childCount - Singleton<CUIManager>.Instance.GetScreenWidth()) / (float)m_Wrap.itemSize;
        m_ScrollBar.Reposition();
        // Every show springs back and rebuilds the list with the filter last in use.
        onShow.Add(() =>
        {
            Reset(m_ShowType);
        });
    }


    private void ResetStatus()
    {
        // The remaining-count label always shows 0 here, and the reset button stays hidden.
        m_TimesLabel.text = Localization.Get("UI20004") + Singleton<CUIManager>.Instance.greenlb + "0";
        m_ResetButton.gameObject.SetActiveSafe(false);
    }

    private void ResetClassificationButtons()
    {
        foreach (GameObject Classification in m_Classification)
        {
            UIButton AttackButton = Classification.GetComponentInChildren<UIButton>();
            // The selected classification gets the alternate sprite and all others get the normal
            // one.
            if (Classification == m_SelectClassification)
            {
                AttackButton.normalSprite = "ID_button_p07a_1";
            }
            else
            {
                AttackButton.normalSprite = "ID_button_p07a";
            }
        }
    }

    private void SetClassificationButton(GameObject Classification, HeroType type)
    {
        UIButton DefendButton = Classification.GetComponent<UIButton>();
        DefendButton.onClick.Add(new EventDelegate(() =>
        {
            // Clicks are ignored during the spring and on the already selected button. The
            // selection starts as null, so the first click on any button, even the "all" one,
            // triggers a rebuild.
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
        return "UILocal/Prefabs/UIFetterView";
    }

    #region Event Handles

    /// <summary>
    /// The back action closes the window, and returning true reports the action as handled.
    /// </summary>
    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
     
    #endregion

}
