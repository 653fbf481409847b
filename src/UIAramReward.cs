/*
 * Builds the reward list window. Init picks one or more reward tables by window type and tags each
 * with a group number; SetReward turns each table row into an AramReward with its item list and
 * rank text, and SetUI feeds the list into a wrap content whose rows are UIAramRewardSlot
 * instances.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAramReward : CUIWindow
{
    /// <summary>
    /// 窗口類型
    /// </summary>
    public enum UIType
    {
        Single,
        Guild,
        PVP,
        Endless
    };

    /// <summary>
    /// 點擊關閉按鈕
    /// </summary>
    public UIButton Btn_Close;

    /// <summary>
    /// 解鎖列表滾動條
    /// </summary>
    public UIScrollView rule_Scroll;

    /// <summary>
    /// 解鎖列表內容載入
    /// </summary>
    public UIWrapContent wrap;
    /// <summary>
    /// 滾動條
    /// </summary>
    public UIInfiniteScrollBar scrollBar;

    /// <summary>
    /// 獎勵項基礎
    /// </summary>
    public List<AramReward> rewards = new List<AramReward>();

    /// <summary>
    /// 初始化
    /// </summary>
    public override void Initialize()
    {
        UIPanel pt = rule_Scroll.GetComponent<UIPanel>();
        pt.depth = Depth + 1;
        Btn_Close.onClick.Add(new EventDelegate(OnClose));
    }

    /// <summary>
    /// 窗口類型
    /// </summary>
    public void Init(UIType type)
    {
        // Diamond through copper are added in that order, so the diamond rows come first in the
        // list; the group numbers match the medal cases in UIAramRewardSlot.
        if (type == UIType.Single)
        {
            SetReward(3, CommonData.Instance.mAramRankDiamondReward);
            SetReward(2, CommonData.Instance.mAramRankGoldReward);
            SetReward(1, CommonData.Instance.mAramRankSilverReward);
            SetReward(0, CommonData.Instance.mAramRankCopperReward);
        }
        else if (type == UIType.Guild)
        {
            SetReward(5, CommonData.Instance.mAramRankGuildReward);
        }
        else if (type == UIType.PVP)
        {
            SetReward(4, CommonData.Instance.mArenaDailyReward);
        }
        else if (type == UIType.Endless)
        {
            SetReward(6, CommonData.Instance.mEndlessRewardTable);
        }
        SetUI();
    }

    /// <summary>
    /// 設置獎勵表
    /// </summary>
    /// <param name="group"></param>
    /// <param name="table"></param>
    private void SetReward(int group, GUtTableKey1<int> table)
    {
        // Holds the previous row's key, so each rank text can tell whether its rank follows the
        // previous one directly.
        int num = 0;
        foreach (int key in table.GetIDList())
        {
            // Keys above 99999 are left out of the list.
            if (key > 99999) continue;

            int rewardID = table.GetValue<int>(key, "Reward_ID");
            List<Item> itemlist = CommonData.Instance.GetRewardList(rewardID);

            var reward = new AramReward();
            reward.Group = group;
            reward.rank = key;
            reward.Items = itemlist;
            // Keys 1, 2, 3, 10 give UI140001 for 1, 2 and 3, and UI140005 for 10, since 3 + 1 is
            // not 10.
            if (num + 1 == reward.rank)
            {
                reward.ranklabel = ( Localization.Get("UI140001").Replace("%rank", key.ToString()) );
            }
            else
            {
                reward.ranklabel = ( Localization.Get("UI140005").Replace("%rank", key.ToString()) );
            }
            rewards.Add(reward);
            num = key;
        }
    }

    /// <summary>
    /// 設置內容
    /// </summary>
    private void SetUI()
    {
        GameObject obj = Resources.Load("UILocal/Prefabs/PVP/AramRewardSlot") as GameObject;
        wrap.maxIndex = 0;
        // Indexes run from -(Count - 1) up to 0; with 5 rewards minIndex is -4.
        wrap.minIndex = -rewards.Count + 1;
        wrap.onInitializeItem = (GameObject go, int wrapindex, int index) =>
        {
            // The absolute value maps index 0 to the first reward, -1 to the second and so on.
            int realindex = Mathf.Abs(index);
            var reward = go.GetComponent<UIAramRewardSlot>();
            // A row past the end of the list hides its "GameObject" child instead of showing stale
            // data.
            if (realindex >= rewards.Count)
            {
                go.transform.FindChild("GameObject").gameObject.SetActiveSafe(false);
            }
            else
            {
                go.transform.FindChild("GameObject").gameObject.SetActiveSafe(true);
                reward.Init(rewards[realindex].Group, rewards[realindex].ranklabel, rewards[realindex].Items);
            }
        };
        wrap.Init();
        scrollBar.Reposition();

    }

    /// <summary>
    /// 獲得窗口地址
    /// </summary>
    /// <returns></returns>
    public override string GetPath()
    {
        return "UILocal/Prefabs/PVP/UIAramReward";
    }

    /// <summary>
    /// 注冊鍵盤按鍵相應
    /// </summary>
    /// <returns></returns>
    public override bool OnUndo()
    {
        // Escape or back simply closes this window.
        OnClose();
        return true;
    }
}

public class AramReward
{
    /// <summary>
    /// 獎勵類型
    /// </summary>
    public int Group;
    /// <summary>
    /// 獎勵排名
    /// </summary>
    public int rank;
    /// <summary>
    /// 獎勵
    /// </summary>
    public List<Item> Items = new List<Item>();
    /// <summary>
    /// 獎勵描述
    /// </summary>
    public string ranklabel = string.Empty;
}
