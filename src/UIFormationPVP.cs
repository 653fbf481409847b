using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Formation PVP window, filled with the battle log of arena/initformationpvp: the score and group,
/// the player's three lineups (each opening its team editor), the gift chests won and the log.
/// </summary>
public class UIFormationPVP : CUIWindow
{
    public UILabel Scorelb;
    public UILabel Grouplb;
    public List<UIFormationPVPHero> Teams = new List<UIFormationPVPHero>();
    public List<FormationGiftSlot> Gifts = new List<FormationGiftSlot>();
    public UIButton LogBtn;
    public UIButton CloseBtn;
    /// <summary>
    /// Asks the server for an opponent and opens the draft against it.
    /// </summary>
    public UIButton MatchBtn;

    private List<object> m_Log = new List<object>();

    public override string GetPath()
    {
        return "UILocal/Prefabs/PVP/UIFormationPVP";
    }

    public override void Initialize()
    {
        LogBtn.onClick.Add(new EventDelegate(OnLogBtn));
        CloseBtn.onClick.Add(new EventDelegate(OnClose));
        MatchBtn.onClick.Add(new EventDelegate(OnMatchBtn));
        Refresh();
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    public void SettingUI(List<object> log)
    {
        m_Log = log != null ? log : new List<object>();
    }

    /// <summary>
    /// Shows the score, the group, lineups 1-3 (refreshed again when one is edited) and the chests.
    /// </summary>
    private void Refresh()
    {
        FormationPVPManager info = Singleton<MainPlayer>.Instance.FormationPVPInfor;
        Scorelb.text = info.Score.ToString();
        Grouplb.text = info.Group.ToString();
        for (int i = 0; i < Teams.Count; ++i)
        {
            Teams[i].Setting(i + 1, Depth, Refresh);
        }
        for (int i = 0; i < Gifts.Count; ++i)
        {
            Gifts[i].SettingUI(i);
        }
    }

    private void OnLogBtn()
    {
        GameObject go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/PVP/UIPVPLog", true, false, false, false);
        if (go != null)
        {
            UIPVPLog log = go.GetComponent<UIPVPLog>();
            log.IsPVP = false;
            log.Init(m_Log, string.Empty);
        }
    }

    /// <summary>
    /// The draft (UIFormationPvPHeroSelect) against the opponent of arena/matchformationpvp. The draft
    /// shows each lineup's main hero, so a lineup without one is refused first, as its editor refuses it.
    /// </summary>
    private void OnMatchBtn()
    {
        for (int i = 1; i <= Teams.Count; ++i)
        {
            if (Singleton<MainPlayer>.Instance.FormationPVPInfor.GetIndexMainHeroID(i) == 0)
            {
                Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20012"));
                return;
            }
        }
        CUIWebService.RequestWithConnectUI("arena/matchformationpvp", "{}", true, true, (WebService.CWebServiceResult result) =>
        {
            GameObject go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/PVP/UIFormationPvPHeroSelect");
            if (go != null)
            {
                UIFormationPvPHeroSelect select = go.GetComponent<UIFormationPvPHeroSelect>();
                select.eInfo = result.jsonValue.GetMap();
                select.Init();
            }
        });
    }
}
