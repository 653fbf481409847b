/*
 * Shows one candidate opponent in the PVP list: name, face, rank, total power, up to three team
 * icons and the gem reward that beating them would give. The caller fills the hidden public
 * fields, including the start callback, and then calls Init, which draws them and wires both
 * buttons. The info button opens the opponent info window for the team shown, and the start button
 * writes the opponent's power and id into BattleInfo before calling start. getRewardGem adds a gem
 * amount based on the rank gap to gem counts from the history rank reward table for the ranks in
 * between.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PVPOpponent : MonoBehaviour
{
    [HideInInspector]
    public string m_name;
    [HideInInspector]
    public string iconName;
    [HideInInspector]
    public string rank;
    [HideInInspector]
    public string pvpRank;
    [HideInInspector]
    public string winCount;
    [HideInInspector]
    public string guildName;
    /// <summary>
    /// Called by the start button after BattleInfo is set, so it must be assigned before the button
    /// is pressed.
    /// </summary>
    [HideInInspector]
    public Action start;
    [HideInInspector]
    public int opponentID;
    [HideInInspector]
    public int power;
    [HideInInspector]
    public List<Hero> team = new List<Hero>();

    public UILabel Namelb;
    public UIButton StartBtn;
    public HeadIcon Icon;
    public UILabel Ranklb;
    public UILabel Powerlb;
    public UIButton InfoBtn;

    public GameObject reward;
    public UILabel rewaedlb;

    private List<Hero> showteam = new List<Hero>();
    /// <summary>
    /// Needs at least three entries whenever the team is not empty, because Init indexes positions
    /// 0 to 2.
    /// </summary>
    public List<UIHeroIcon> IconList = new List<UIHeroIcon>();

    public void Init()
    {
        Namelb.text = m_name;
        Icon.Init(iconName);
        Ranklb.text = pvpRank;

        showteam.Clear();

        // With an empty or null team, showteam stays empty and the icons keep their earlier state.
        // Otherwise up to three heroes are drawn and the list is padded with null to three places.
        if (team != null && team.Count > 0)
        {
            for (int i = 0; i < 3; ++i)
            {
                if (i < team.Count)
                {
                    showteam.Add(team[i]);
                    IconList[i].gameObject.SetActiveSafe(true);
                    IconList[i].Init(team[i], null, UIHeroIcon.Type.eNormal);
                    // Team icons hide the level, the m_LVB object and the star display, and show
                    // only the hero.
                    IconList[i].m_LV.gameObject.SetActiveSafe(false);
                    IconList[i].m_LVB.gameObject.SetActiveSafe(false);
                    IconList[i].m_Star.gameObject.SetActiveSafe(false);
                }
                else
                {
                    showteam.Add(null);
                    IconList[i].gameObject.SetActiveSafe(false);
                }
            }
        }

        Powerlb.text = power.ToString();

        // Unlike the start button below, this list is not cleared before the handler is added.
        InfoBtn.onClick.Add(new EventDelegate(() =>
        {
            GameObject tgo = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/PVP/PVPOpponentInfo", true, false, false, false);
            if (tgo != null)
            {
                PVPOpponentInfo infopanel = tgo.GetComponent<PVPOpponentInfo>();
                infopanel.Init(iconName, rank, m_name, pvpRank, winCount, guildName, showteam, power, false);
            }
        }));

        StartBtn.onClick.Clear();
        StartBtn.onClick.Add(new EventDelegate(() =>
        {
            Singleton<BattleInfo>.Instance.LevelPower = power;
            // Clears the stored opponent team and sets only the power and id here, then hands
            // control to start.
            Singleton<BattleInfo>.Instance.PVPOpponentTeam.Clear();
            Singleton<BattleInfo>.Instance.OpponentID = opponentID;
            start();
        }));

        // pvpRank must parse as an int; the reward marker shows only when the computed gem count
        // is non-zero.
        int gem = getRewardGem(int.Parse(pvpRank));
        reward.SetActiveSafe(!(gem == 0));
        rewaedlb.text = string.Format("x{0}", gem);
    }

    /// <summary>
    /// Gives 0 unless the player's highest rank number is greater than the opponent's. Otherwise it
    /// adds the gap divided by 10, then, for each history reward id in the range [oppRank,
    /// playerRank), the Count of every reward row whose ID is the gem item kind. For a player at
    /// 250 against an opponent at 120, the base is 130 / 10 = 13, plus gems from ids 120 to 249.
    /// </summary>
    private int getRewardGem(int oppRank)
    {
        int result = 0;
        int playerRank = Singleton<MainPlayer>.Instance.PVPHighestRank;

        if (playerRank > oppRank)
        {
            result += (playerRank - oppRank) / 10;

            foreach (var index in CommonData.Instance.mArenaHistoryRankReward.GetIDList())
            {
                if (index >= oppRank && index < playerRank)
                {
                    var tRewardid = CommonData.Instance.mArenaHistoryRankReward.GetValue<int>(index, "Reward_ID", 0);

                    if (tRewardid != 0)
                    {
                        for (int i = 0, imax = CommonData.Instance.mRewardTable.GetIDCount(tRewardid); i < imax; ++i)
                        {
                            if (CommonData.Instance.mRewardTable.GetValue<string>(tRewardid, i, "ID", null) == ((int)ItemKindType.Gem).ToString())
                            {
                                result += CommonData.Instance.mRewardTable.GetValue<int>(tRewardid, i, "Count", 0);
                            }
                        }
                    }
                }
            }
        }

        return result;
    }
}
