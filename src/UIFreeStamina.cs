using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Free stamina window: the meal times of the day and their claim buttons. The activity quest
/// window also embeds it, hiding its Background, CloseBtn, Title and Tip.
/// </summary>
public class UIFreeStamina : CUIWindow
{
    public UISprite Background;
    public UIButton CloseBtn;
    public UILabel Title;
    public UILabel Tip;
    public UILabel Meal;
    public UIButton GetBtn;

    private int m_iID;
    private int m_iStamina;

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIFreeStamina";
    }

    public override void Initialize()
    {
        CloseBtn.onClick.Clear();
        CloseBtn.onClick.Add(new EventDelegate(() =>
        {
            OnUndo();
        }));
        GetBtn.onClick.Clear();
        GetBtn.onClick.Add(new EventDelegate(_Get));
        Title.text = Localization.Get("SYSTEMFREESTAMINA");
        _Refresh();
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    // The meal open now (else the next one) with its hours in the device's time and its stamina,
    // scaled by the running activities as the quest window's row scales it; the claim button
    // shows while a meal is open and not taken.
    private void _Refresh()
    {
        int nextID = 0;
        Singleton<Main>.Instance.GetFreeStamina(ref m_iID, ref nextID);
        int id = m_iID != 0 ? m_iID : nextID;
        GUtTableKey1<int> table = CommonData.Instance.mFreeStaminaTable;
        int start = Singleton<Main>.Instance.UTCHourToHour(Singleton<Main>.Instance.HourToServerUTCHour(table.GetValue<int>(id, "StartHour")));
        int end = Singleton<Main>.Instance.UTCHourToHour(Singleton<Main>.Instance.HourToServerUTCHour(table.GetValue<int>(id, "EndHour")));
        m_iStamina = (int)(table.GetValue<int>(id, "Stamina") * Singleton<Main>.Instance.ActivityManager.GetFreeStaminaRate());
        Meal.text = Localization.Get(table.GetValue<string>(id, "TitleID"));
        Tip.text = Localization.Get(table.GetValue<string>(id, "ContentID")).Replace("%start", start.ToString())
            .Replace("%end", end.ToString()).Replace("%stamina", m_iStamina.ToString());
        GetBtn.gameObject.SetActiveSafe(m_iID != 0);
    }

    // Over the stamina limit nothing is sent (CheckStamina says so); the reply gives the stamina.
    private void _Get()
    {
        if (m_iID == 0 || !Singleton<MainPlayer>.Instance.CheckStamina(m_iStamina, true))
        {
            return;
        }
        int id = m_iID;
        Dictionary<string, string> param = new Dictionary<string, string>
        {
            { "id", id.ToString() },
            { "stamina", m_iStamina.ToString() },
        };
        CUIWebService.RequestWithConnectUI("quest/freestamina", MiniJSON.Json.Serialize(param), true, true, (result) =>
        {
            Dictionary<string, object> map = result.jsonValue.GetMap();
            if (map.ContainsKey("stamina") && map.ContainsKey("staminaTime"))
            {
                Singleton<MainPlayer>.Instance.SetStamina(System.Convert.ToUInt32(map["stamina"]), System.Convert.ToInt32(map["staminaTime"]));
            }
            Singleton<MainPlayer>.Instance.FreeStaminaRecord.Add(id);
            Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI10004").Replace("%stamina", m_iStamina.ToString()));
            _Refresh();
        });
    }
}
