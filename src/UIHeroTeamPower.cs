/*
 * Panel showing team power, team power level and progress toward the next level. Refresh sums the
 * power of heroes whose m_HeroData.m_iDataMainID equals their m_iHeroID and stores the total as
 * maxTeamPower. It then derives the experience inside the current level from the TeamPowerExp
 * table and enables level-up once that reaches the level's requirement. After a level-up, the
 * result window calls back to refresh both the hero view and this panel.
 */
using System;
using UnityEngine;

public class UIHeroTeamPower : MonoBehaviour
{
    public UIHeroView m_MainUI;
    public UILabel m_Level;
    public UILabel m_Exp;
    public UISprite m_ExpBar;
    public UILabel m_PowerTitle;
    public UILabel m_Power;
    public UIButton m_LevelUpButton;
    public CUIHint m_Hint;

    void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        int power = 0;
        foreach (Hero i in Singleton<MainPlayer>.Instance.Heros.GetHeroLists())
        {
            if (i.m_HeroData.m_iDataMainID == i.m_iHeroID)
            {
                power += i.Power;
            }
        }
        m_Power.text = power.ToString();
        // Places the number right after the title label, offset by the title's width.
        m_Power.transform.localPosition = m_PowerTitle.transform.localPosition + new Vector3(m_PowerTitle.width, 0, 0);

        m_Level.text = Localization.Get("UI80101").Replace("%level", Singleton<MainPlayer>.Instance.teamPowerLevel.ToString());

        Singleton<MainPlayer>.Instance.maxTeamPower = power;
        int preTotalExp = 0;
        // Adds up the requirements of all finished levels; at level 3, with 100 for level 1 and
        // 200 for level 2, this gives 300.
        for (int i = Singleton<MainPlayer>.Instance.teamPowerLevel - 1; i >= 1; --i)
        {
            preTotalExp += CommonData.Instance.mTeamPowerExp.GetValue<int>(i, "TeamPowerExp", 0);
        }
        // Experience counts power plus HeroCountTeamPower; with 350 power and 50 from the hero
        // count, 400 - 300 = 100 inside level 3. A negative result is clamped to 0.
        int currExp = Singleton<MainPlayer>.Instance.maxTeamPower + Singleton<MainPlayer>.Instance.HeroCountTeamPower - preTotalExp;
        if (currExp < 0)
        {
            currExp = 0;
        }
        int levelMaxExp = CommonData.Instance.mTeamPowerExp.GetValue<int>(Singleton<MainPlayer>.Instance.teamPowerLevel, "TeamPowerExp", 0);
        m_Exp.text = currExp.ToString() + "/" + levelMaxExp.ToString();
        // A missing requirement reads as 0 and shows a full bar.
        m_ExpBar.fillAmount = levelMaxExp > 0 ? ((float)currExp / (float)levelMaxExp) : 1;

        // The old handler is removed on each refresh, so the button only acts while currExp has
        // reached levelMaxExp.
        m_LevelUpButton.onClick.Clear();
        if (currExp >= levelMaxExp)
        {
            m_LevelUpButton.onClick.Add(new EventDelegate(() =>
            {
                // Passes the summed power. The callback opens the level-up window, whose
                // close-time callback refreshes the hero view and then this panel.
                Singleton<MainPlayer>.Instance.TeamPowerLevelUp(power, () =>
                {
                    GameObject go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UITeamPowerLevelUp", ShowWindowParam.eMask);
                    if (go != null)
                    {
                        UITeamPowerLevelUp uitplu = go.GetComponent<UITeamPowerLevelUp>();
                        uitplu.Init(Singleton<MainPlayer>.Instance.teamPowerLevel, () =>
                        {
                            if (m_MainUI != null)
                            {
                                m_MainUI.Refresh(false);
                            }
                            Refresh();
                        });
                    }
                });
            }));
        }
        m_Hint.SetActiveType(currExp >= levelMaxExp);
    }

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
