/*
 * Builds the arena rank-rules window for one rank group. SettingUI picks the reward table, rule
 * text and next-tier line for the group, then fills two reward rows through SetMyReward and
 * SetBestReward. Both helpers look up a Reward_ID in the chosen table, ask CommonData for that
 * reward's items, and instantiate _reward_Prefab once per item, sending BP-type items to a
 * separate grid from the rest. The top row holds the reward for the player's own rank and the
 * bottom row the reward found for key 1 and up. Each call adds fresh reward children to the four
 * grids.
 */
using UnityEngine;
using System;

public class UIAramRule : CUIWindow {
    public UIButton _close_Btn;
    public UILabel _copper_text;
    public UILabel _sliver_text;
    public UILabel _gold_text;
    public UILabel _diamond_text;
    public UILabel _nextPoint;
    public UILabel _rule_Text;
    public UILabel _guild_Best_Rank;
    public UILabel _next_Rank_Point;
    public UIGrid topgrid1;
    public UIGrid topgrid2;
    public UIGrid botgrid1;
    public UIGrid botgrid2;
    public UIScrollView _rule_Scroll;
    public GameObject _reward_Prefab;
    public GameObject _best_rank_Title; 
    public GameObject _best_rank_Title2;
    int nextgp;
    #region View
    /// <summary>
    /// group selects the tier: -1 is the guild ranking, and 0 to 3 pick the copper, silver, gold
    /// and diamond tables in turn. myrank 0 counts as unranked, so no own-rank reward is built and
    /// the title label shows UI20255 instead of the rank text.
    /// </summary>
    public void SettingUI(int group, int mypoint, int myrank)
    { 
        // The scroll panel is put one depth above this window's depth so the reward rows draw over
        // the window.
        UIPanel panel = _rule_Scroll.GetComponent<UIPanel>();
        panel.depth = Depth + 1;

        UILabel titleLabel = null;
        string titleText = string.Empty;

        // These are the defaults for the tier cases; the guild case (-1) overrides all three.
        _rule_Text.text = Localization.Get("UI20261");
        _best_rank_Title.SetActiveSafe(true);
        _guild_Best_Rank.gameObject.SetActiveSafe(false);
        switch (group)
        {
            case -1:
                titleText = string.Empty;

                _best_rank_Title.SetActiveSafe(false);
                _guild_Best_Rank.gameObject.SetActiveSafe(true);
                SetMyReward(CommonData.Instance.mAramRankGuildReward, myrank);
                SetBestReward(CommonData.Instance.mAramRankGuildReward);

                _best_rank_Title.SetActiveSafe(false);
                _best_rank_Title2.SetActiveSafe(false);
                // The guild case reuses the diamond label as its title label.
                titleLabel = _diamond_text;
                _rule_Text.text = Localization.Get("UI20262");
                titleText = Localization.Get("UI20271").Replace("%rank", Convert.ToString(myrank));
                break;
            case 0:
                // Each tier string carries a %rank placeholder that is replaced by the rank, so
                // myrank 12 puts "12" where %rank was.
                titleText = Localization.Get("UI20263").Replace("%rank", Convert.ToString(myrank));
                nextgp = 1;
                SetMyReward(CommonData.Instance.mAramRankCopperReward, myrank);
                SetBestReward(CommonData.Instance.mAramRankCopperReward);
                titleLabel = _copper_text;
                // The next-tier line puts the points for the next tier, read from that tier's
                // settings key, into the %point placeholder; the diamond case has no next tier and
                // shows UI20270 instead.
                _next_Rank_Point.text = Localization.Get("UI20268").Replace("%point", Convert.ToString(CommonData.Instance.GetSetting("AramRankupSilver")));
                break;
            case 1:
                titleText = Localization.Get("UI20264").Replace("%rank", Convert.ToString(myrank));
                nextgp = 2;
                SetMyReward(CommonData.Instance.mAramRankSilverReward, myrank);
                SetBestReward(CommonData.Instance.mAramRankSilverReward);
                titleLabel = _sliver_text;
                _next_Rank_Point.text = Localization.Get("UI20268").Replace("%point", Convert.ToString(CommonData.Instance.GetSetting("AramRankupGold")));
                break;
            case 2:
                titleText = Localization.Get("UI20265").Replace("%rank", Convert.ToString(myrank));
                nextgp = 3;
                SetMyReward(CommonData.Instance.mAramRankGoldReward, myrank);
                SetBestReward(CommonData.Instance.mAramRankGoldReward);
                titleLabel = _gold_text;
                _next_Rank_Point.text = Localization.Get("UI20268").Replace("%point", Convert.ToString(CommonData.Instance.GetSetting("AramRankupDiamond")));
                break;
            case 3:
                titleText = Localization.Get("UI20266").Replace("%rank", Convert.ToString(myrank));
                nextgp = 4;
                SetMyReward(CommonData.Instance.mAramRankDiamondReward, myrank);
                SetBestReward(CommonData.Instance.mAramRankDiamondReward);
                titleLabel = _diamond_text;
                _next_Rank_Point.text = Localization.Get("UI20270");
                break;
        }
       
        // Unranked players see UI20255 on the tier's label instead of the rank text; in both cases
        // the label is then made visible.
        if (myrank == 0)
        {
            titleLabel.text = Localization.Get("UI20255");
        }
        else
        {
            titleLabel.text = titleText;
        }
        titleLabel.gameObject.SetActiveSafe(true);
    }
    
    /// <summary>
    /// Fills the bottom rows with the reward of the first table key, in the order GetIDList yields
    /// them, that is 1 or more. If no key qualifies, Reward_ID stays 0 and the items of reward 0
    /// are requested.
    /// </summary>
    void SetBestReward(GUtTableKey1<int> table)
    {
        int Reward_ID = 0;
        foreach (int i in table.GetIDList())
        {
            if (1 <= i)
            {
                Reward_ID = table.GetValue<int>(i, "Reward_ID");
                break;
            }
        }
        
        float posx = 0;
        var itemList = CommonData.Instance.GetRewardList(Reward_ID);
        // Non-BP items are laid out by hand along x in botgrid1, while BP items go to botgrid2,
        // which arranges them itself through Reposition after the loop.
        for (int i = 0; i < itemList.Count; i++)
        {
            Item ElementInfo = itemList[i];
            if (ElementInfo.Type != ItemType.BP)
            {
                var temp = NGUITools.AddChild(botgrid1.gameObject, _reward_Prefab);
                temp.SetActiveSafe(true);
                var temp2 = temp.GetComponent<RewardItemPrefab>();
                temp2.SettingUI(ElementInfo, 0);

                temp.transform.localPosition = new Vector3(posx, 0);

                // Each item moves x on by 60 plus its amount label's width, so with label widths
                // 40, 25 and 30 the items sit at x 0, 100 and 185.
                posx += 60 + temp2._amount_Text.localSize.x;
            }
            else
            {
                var temp = NGUITools.AddChild(botgrid2.gameObject, _reward_Prefab);
                temp.SetActiveSafe(true);
                var temp2 = temp.GetComponent<RewardItemPrefab>();
                temp2.SettingUI(ElementInfo, 1);
            }
        }
        botgrid2.Reposition();
    }
    /// <summary>
    /// Works like SetBestReward but fills the top grids for rank r. Keys act as upper bounds of
    /// rank brackets: the first key in GetIDList order that is not below r supplies Reward_ID. With
    /// keys 1, 3 and 10 and r = 5, keys 1 and 3 are skipped and key 10 is used. r = 0 returns at
    /// once and leaves the top rows empty.
    /// </summary>
    void SetMyReward(GUtTableKey1<int> table, int r)
    {
        if (r == 0)
            return;

        int Reward_ID = 0;
        foreach (int i in table.GetIDList())
        {
            if (r <= i)
            {
                Reward_ID = table.GetValue<int>(i, "Reward_ID");
                break;
            }
        }
        var itemList = CommonData.Instance.GetRewardList(Reward_ID);
        float posx = 0;
        for (int i = 0; i < itemList.Count; i++)
        {
            Item ElementInfo = itemList[i];
            if (ElementInfo.Type != ItemType.BP)
            {
                var temp = NGUITools.AddChild(topgrid1.gameObject, _reward_Prefab);
                temp.SetActiveSafe(true);
                var temp2 = temp.GetComponent<RewardItemPrefab>();
                temp2.SettingUI(ElementInfo, 0);

                temp.transform.localPosition = new Vector3(posx, 0);

                posx += 60 + temp2._amount_Text.localSize.x;
            }
            else
            {
                var temp = NGUITools.AddChild(topgrid2.gameObject, _reward_Prefab);
                temp.SetActiveSafe(true);
                var temp2 = temp.GetComponent<RewardItemPrefab>();
                temp2.SettingUI(ElementInfo, 1);
            }
        }
        topgrid2.Reposition();
    }
    public override void Initialize()
    {
        _close_Btn.onClick.Add(new EventDelegate(()=>
            {
                OnClose();
            }));
    }
    #endregion

    #region Logic
    public override string GetPath()
    {
        return "UILocal/Prefabs/PVP/UIAramRule";
    }

    /// <summary>
    /// Back handling closes the window the same way as the close button wired in Initialize, then
    /// returns true.
    /// </summary>
    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
    #endregion
}
