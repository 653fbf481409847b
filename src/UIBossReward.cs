/*
 * Shows a world boss reward window with three tabs: player rank rewards, guild rank rewards and a
 * final attack reward. A tab click springs the scroll view back to its saved start position. Once
 * the spring finishes, the shared rewards list is rebuilt from a reward table and the wrap content
 * is rebound so each row feeds a UIBossRewardSlot. Opening the window shows the player tab at
 * once, without waiting for the spring. BossReward holds one rank's items and label, and
 * UIBossRewardSlot fills one row's item icons and rank text according to the tab type 0, 1 or 2.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIBossReward : CUIWindow
{
    bool isInit = false;

    public UIButton Btn_Close;
    public UIButton Btn_PlayerReward;
    public UIButton Btn_GuildReward;
    public UIButton Btn_FinalAttackReward;

    public UIWrapContent wrapPlayer;
    public UIWrapContent wrapGuild;
    public UIWrapContent wrapFinalAttack;

    public UIInfiniteScrollBar scrollBar;
    public UIScrollView scrollview;

    public SpringPanel springpanel;

    bool isSpringPanalFinish = false;

    bool isWraped = false;

    /// <summary>
    /// Scroll view local position captured on the first Init; every tab switch springs back to it
    /// before the list is rebuilt.
    /// </summary>
    Vector3 StartPos = Vector3.zero;

    public UIBossRewardSlot _UIBossRewardSlot;

    /// <summary>
    /// Rows of the current tab, rebuilt by SetReward and read by the wrap callback set in SetUI;
    /// all tabs share this one list.
    /// </summary>
    public List<BossReward> rewards = new List<BossReward>(); 

    public enum UIType
    {
        OnPlayerReward,
        OnGuildReward,
        OnFinalAttackReward,
    }

    public void Init()
    {
        // Zero means not yet captured, so later Init calls keep the first position rather than one
        // the scroll view has since moved to.
        if (StartPos == Vector3.zero)
        {
            StartPos = scrollview.transform.localPosition;
        }

        InitBtn();
        InitInfor(UIType.OnPlayerReward);
        OnPlayerRewardOnce();
    }

    void InitBtn()
    {
        if (isInit)
        {
            return;
        }

        Btn_Close.onClick.Clear();
        Btn_PlayerReward.onClick.Clear();
        Btn_GuildReward.onClick.Clear();
        Btn_FinalAttackReward.onClick.Clear();

        Btn_Close.onClick.Add(new EventDelegate(OnClose));
        Btn_PlayerReward.onClick.Add(new EventDelegate(OnPlayerReward));
        Btn_GuildReward.onClick.Add(new EventDelegate(OnGuildReward));
        Btn_FinalAttackReward.onClick.Add(new EventDelegate(OnFinalAttackReward));
    }

    void InitInfor(UIType type)
    {
        if (type == UIType.OnPlayerReward)
        {
            SetReward(CommonData.Instance.mBossPlayerReward, false);
            SetUI(0, wrapPlayer);
        }
        else if (type == UIType.OnGuildReward)
        {
            SetReward(CommonData.Instance.mBossGuildReward, false);
            SetUI(1, wrapPlayer);
        }
        else if (type == UIType.OnFinalAttackReward)
        {
            SetReward(CommonData.Instance.mBossPlayerReward, true);
            SetUI(2, wrapPlayer);
        }
    }

    /// <summary>
    /// Rebuilds rewards from the table in GetIDList order. The rank path skips id 0 and ids of
    /// 999999999 or more and keeps every other id; the final attack path keeps only id 0. The
    /// Reward column of each kept id is turned into an item list.
    /// </summary>
    void SetReward(GUtTableKey1<int> table, bool isOnFinalAttackReward)
    {
        if (isOnFinalAttackReward == false)
        {
            int FirstID = 0;
            rewards.Clear();
            foreach (var id in table.GetIDList())
            {
                if (id >= 999999999 || id == 0)
                {
                    continue;
                }

                int reward = table.GetValue<int>(id, "Reward", 0);
                List<Item> items = CommonData.Instance.GetRewardList(reward);
                BossReward rewardData = new BossReward();
                rewardData.rank = id;
                rewardData.Items = items;

                // A rank that directly follows the previous kept rank gets label UI140001, and a
                // gap gets UI140005; ids 1, 2, 3, 5 give UI140001 for 1, 2 and 3, and UI140005 for
                // 5, because 3 + 1 is not 5.
                if (FirstID + 1 == rewardData.rank)
                {
                    rewardData.ranklabel = Localization.Get("UI140001").Replace("%rank", id.ToString());
                }
                else
                {
                    rewardData.ranklabel = Localization.Get("UI140005").Replace("%rank", id.ToString());
                }

                rewards.Add(rewardData);
                FirstID = id;

                // Scrolling is off while fewer than four rows exist; with an empty table the loop
                // never runs, so the previous enabled state stays.
                if (rewards.Count < 4)
                {
                    scrollview.enabled = false;
                }
                else
                {
                    scrollview.enabled = true;
                }
            }
        }
        else
        {

            int FirstID = 0;
            rewards.Clear();
            foreach (var id in table.GetIDList())
            {

                // Only id 0 passes, so FirstID + 1 is 1, not 0, and the single row's label comes
                // from UI140005.
                if (id != 0)
                {
                    continue;
                }

                int reward = table.GetValue<int>(id, "Reward", 0);
                List<Item> items = CommonData.Instance.GetRewardList(reward);
                BossReward rewardData = new BossReward();
                rewardData.rank = id;
                rewardData.Items = items;

                if (FirstID + 1 == rewardData.rank)
                {
                    rewardData.ranklabel = Localization.Get("UI140001").Replace("%rank", id.ToString());
                }
                else
                {
                    rewardData.ranklabel = Localization.Get("UI140005").Replace("%rank", id.ToString());
                }

                rewards.Add(rewardData);
                FirstID = id;

                if (rewards.Count < 4)
                {
                    scrollview.enabled = false;
                }
                else
                {
                    scrollview.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// The wrap content counts indices down from 0 to minIndex: 5 rewards give minIndex -4 and
    /// indices 0 to -4, which Mathf.Abs maps to rows 0 to 4. The type number is captured by the
    /// callback and handed to each slot.
    /// </summary>
    void SetUI(int type, UIWrapContent wrap)
    {
        wrap.Reset();
        wrap.maxIndex = 0;
        wrap.minIndex = -rewards.Count + 1;

        wrap.onInitializeItem = (go, wrapindex, index) =>
        {
            int indexcount = Mathf.Abs(index);

            UIBossRewardSlot slot = go.GetComponent<UIBossRewardSlot>();


            // Indices past the last reward hide the slot's child named GameObject instead of
            // binding data to it.
            if (indexcount >= rewards.Count)
            {
                go.transform.FindChild("GameObject").gameObject.SetActiveSafe(false);
                return;
            }

            go.transform.FindChild("GameObject").gameObject.SetActiveSafe(true);
            slot.Init(rewards[indexcount].Items, rewards[indexcount].rank, type);

        };

        // This second Reset runs after the new onInitializeItem is assigned, while the first one
        // ran with the previous tab's callback still set.
        wrap.Reset();
        scrollBar.Reposition();

        isSpringPanalFinish = false;
        isWraped = false;
    }

    void SetUIFinalKill()
    {
        UIBossRewardSlot slot = _UIBossRewardSlot.GetComponent<UIBossRewardSlot>();
        slot.Init(rewards[0].Items, rewards[0].rank, 2);
    }

    /// <summary>
    /// Ignored while the spring is still running, so rapid clicks cannot queue two reloads; the tab
    /// content changes only in onFinished, after the scroll view is back at StartPos.
    /// </summary>
    void OnPlayerReward()
    {
        if (springpanel.enabled)
        {
            return;
        }

        SpringPanal();

        springpanel.onFinished = delegate ()
        {
            InitInfor(UIType.OnPlayerReward);
            ChangeLabelColor();
            Btn_PlayerReward.normalSprite = "ID_button_p07a_1";
        };
    }

    /// <summary>
    /// Used when the window opens: loads the player tab right away instead of waiting for the
    /// spring to finish.
    /// </summary>
    void OnPlayerRewardOnce()
    {
        SpringPanal();
        InitInfor(UIType.OnPlayerReward);
        ChangeLabelColor();
        Btn_PlayerReward.normalSprite = "ID_button_p07a_1";
    }

    void OnGuildReward()
    {
        if (springpanel.enabled)
        {
            return;
        }

        SpringPanal();

        springpanel.onFinished = delegate ()
        {
            InitInfor(UIType.OnGuildReward);
            ChangeLabelColor();
            Btn_GuildReward.normalSprite = "ID_button_p07a_1";
        };
    }

    void OnFinalAttackReward()
    {
        if (springpanel.enabled)
        {
            return;
        }

        SpringPanal();

        springpanel.onFinished = delegate ()
        {
            InitInfor(UIType.OnFinalAttackReward);
            ChangeLabelColor();
            Btn_FinalAttackReward.normalSprite = "ID_button_p07a_1";
        };

    }

    /// <summary>
    /// Enabling the SpringPanel starts the move toward StartPos, and NGUI's SpringPanel disables
    /// itself on arrival, which is the state the click handlers check.
    /// </summary>
    void SpringPanal()
    {
        springpanel.target = StartPos;
        springpanel.enabled = true;
        springpanel.strength = 100;
    }

    /// <summary>
    /// Resets every tab button to the unselected sprite; each caller then sets its own button to
    /// the _1 sprite, so this call must come first.
    /// </summary>
    void ChangeLabelColor()
    {
        Btn_PlayerReward.normalSprite = "ID_button_p07a";
        Btn_GuildReward.normalSprite = "ID_button_p07a";
        Btn_FinalAttackReward.normalSprite = "ID_button_p07a";

    }

    void Update()
    {
       
    }

    public override void Initialize()
    {
        Init();
    }
    public override string GetPath()
    {
        return "UILocal/Prefabs/Boss/UIBossReward";
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
}

public class BossReward
{
    public int rank;
    public List<Item> Items = new List<Item>();

    /// <summary>
    /// Filled by SetReward; the slot builds its own rank text from rank and type instead.
    /// </summary>
    public string ranklabel = string.Empty;
}


public class UIBossRewardSlot : MonoBehaviour
{
    public ItemSlot[] itemSlot;

    public UILabel rankLabel;
    public UISprite uiSprite;
    public UILabel topLabel;

    /// <summary>
    /// Fills the first items.Count item slots and hides the rest; items beyond the slot array
    /// length are not shown. Type 0 shows the rank followed by a localized suffix. Type 1 puts the
    /// rank into UI140001. Any other type shows fixed final attack texts and no rank.
    /// </summary>
    public void Init(List<Item> items, int rank, int type)
    {

        for (int i = 0, imax = itemSlot.Length; i < imax; i++)
        {
            if (i < items.Count)
            {
                itemSlot[i].SetItem(items[i]);
                itemSlot[i].Show();
            }
            else
            {
                itemSlot[i].Hide();
            }
        }


        if (type == 0)
        {
            uiSprite.spriteName = "ID_UI_p336_a8";
            rankLabel.text = rank.ToString() + Localization.Get("UI321018");

            topLabel.text = Localization.Get("UI321012");
        }
        else if (type == 1)
        {
            uiSprite.spriteName = "ID_UI_p336_a9";
            topLabel.text = Localization.Get("UI321012");
            rankLabel.text = Localization.Get("UI140001").Replace("%rank", rank.ToString());
        }
        else
        {
            uiSprite.spriteName = "ID_UI_p336_a10";
            rankLabel.text = Localization.Get("UI321016");

            topLabel.text = Localization.Get("UI321013");
        }
    }

}
