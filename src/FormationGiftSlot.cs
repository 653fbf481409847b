/*
 * Drives one chest place in the formation PVP screen from the player's gift record at a 1-based
 * position, showing one of three states: locked with its unlock duration, counting down while
 * opening, or ready with its rank text. SettingUI or RefreshMy load the record into tgift, and
 * SetUIData picks the visible panels, the label texts and the button mode. While a countdown runs,
 * Update recomputes the remaining time and its price each frame, and switches the place to the
 * ready state once server time reaches the open time. A click either asks the server to open a
 * ready chest, handled by cpc, or opens the detail window with RefreshMy as its callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FormationGiftSlot : MonoBehaviour
{
    public UIButton Main_Btn;
    public UISprite GiftIcon;
    public UILabel Rank_Text;
    public UILabel Cost_Text;
    public UILabel Bot_Text;

    public GameObject Bot_UI;
    public GameObject Open_UI;
    public GameObject Unlock_UI;
    public GameObject CHint;
    public GameObject Opening;
    public int Index;

    /// <summary>
    /// Remaining time until tgift.opentime, refreshed each frame by Update while the countdown is
    /// active.
    /// </summary>
    private TimeSpan difftime;

    /// <summary>
    /// Gates Update; only SetUIData's OPENING branch with a future open time sets it, and it stays
    /// set until the next SetUIData or SetNoUI call.
    /// </summary>
    private bool starttime;

    /// <summary>
    /// GIFTBUTTON mode chosen by SetUIData or Update; OnMainClick reads it to choose between the
    /// open request and the detail window.
    /// </summary>
    private int buttontype;
    /// <summary>
    /// Current gift record for Index, or null once SetNoUI has shown an empty place.
    /// </summary>
    private FormationGift tgift;

    void Update()
    {
        if (starttime)
        {
            // When the open time is reached, the place switches to the same ready state that
            // SetUIData shows for an OPENING chest whose time has already passed, and the frame
            // ends here.
            if (tgift.opentime <= Main.Instance.ServerTime)
            {
                Open_UI.SetActiveSafe(false);
                Unlock_UI.SetActiveSafe(true);

                switch (tgift.level)
                {
                    case (int)CommonData.GIFTLEVEL.NORMAL:
                        Rank_Text.text = Localization.Get("UI310042");
                        break;
                    case (int)CommonData.GIFTLEVEL.GOOD:
                        Rank_Text.text = Localization.Get("UI310043");
                        break;
                    case (int)CommonData.GIFTLEVEL.GREAT:
                        Rank_Text.text = Localization.Get("UI310044");
                        break;
                    case (int)CommonData.GIFTLEVEL.EPIC:
                        Rank_Text.text = Localization.Get("UI310047");
                        break;
                    case (int)CommonData.GIFTLEVEL.PERFECT:
                        Rank_Text.text = Localization.Get("UI310045");
                        break;
                    default:
                        break;
                }

                Bot_Text.text = Localization.Get("UI310021");
                buttontype = (int)CommonData.GIFTBUTTON.OPEN24DIAMOND;

                // The hint appears only if the record still says OPENING; the record itself is not
                // reloaded here.
                if (tgift.isopen == (int)CommonData.GIFTSTATUS.OPENING)
                {
                    CHint.SetActiveSafe(true);
                }

                return;
            }

            difftime = tgift.opentime - Main.Instance.ServerTime;

            // Remaining seconds divided by the FormationGiftTime setting, rounded up by the
            // remainder check below, then multiplied by FormationGiftCost. With a 600 s step, 1250
            // s left and a cost of 5: 1250 / 600 = 2, the remainder 50 raises it to 3, and the
            // label shows 15.
            int costuse = Convert.ToInt32(difftime.TotalSeconds) / Convert.ToInt32(CommonData.Instance.GetSetting("FormationGiftTime"));

            if (Convert.ToInt32(difftime.TotalSeconds) % Convert.ToInt32(CommonData.Instance.GetSetting("FormationGiftTime")) != 0)
            {
                ++costuse;
            }

            Cost_Text.text = Convert.ToString(costuse * Convert.ToInt32(CommonData.Instance.GetSetting("FormationGiftCost")));

            // Uses the Hours, Minutes and Seconds components of the span, each padded to two
            // digits.
            string strtime = string.Format("{0:D2}:{1:D2}:{2:D2}", difftime.Hours, difftime.Minutes, difftime.Seconds);
            Bot_Text.text = strtime;

            if (difftime.TotalSeconds == 0)
            {
                Open_UI.SetActiveSafe(false);
                Unlock_UI.SetActiveSafe(true);

                switch (tgift.level)
                {
                    case (int)CommonData.GIFTLEVEL.NORMAL:
                        Rank_Text.text = Localization.Get("UI310042");
                        break;
                    case (int)CommonData.GIFTLEVEL.GOOD:
                        Rank_Text.text = Localization.Get("UI310043");
                        break;
                    case (int)CommonData.GIFTLEVEL.GREAT:
                        Rank_Text.text = Localization.Get("UI310044");
                        break;
                    case (int)CommonData.GIFTLEVEL.EPIC:
                        Rank_Text.text = Localization.Get("UI310047");
                        break;
                    case (int)CommonData.GIFTLEVEL.PERFECT:
                        Rank_Text.text = Localization.Get("UI310045");
                        break;
                    default:
                        break;
                }

                Bot_Text.text = Localization.Get("UI310021");
                buttontype = (int)CommonData.GIFTBUTTON.OPEN24DIAMOND;

                CHint.SetActiveSafe(true);
                return;
            }
        }
    }

    /// <summary>
    /// Callers pass a 0-based position, and the gift data is looked up by position + 1, so position
    /// 0 reads gift 1.
    /// </summary>
    public void SettingUI(int index)
    {
        CHint.SetActiveSafe(false);
        Index = index + 1;
        tgift = Singleton<MainPlayer>.Instance.FormationPVPInfor.GetGiftData(Index);
        if (tgift != null)
        {
            SetUIData(tgift);
        }
        else
        {
            SetNoUI();
        }
    }

    /// <summary>
    /// Called on first setup and after every refresh, so it rebuilds the click handler and resets
    /// the countdown flag each time.
    /// </summary>
    private void SetUIData(FormationGift data)
    {
        CHint.SetActiveSafe(false);
        // The countdown runs again only where the OPENING branch below starts it.
        starttime = false;

        var spritename = string.Empty;

        switch (data.type)
        {
            case (int)CommonData.GIFTTYPE.COPPER:
                spritename = "ID_UI_p388";
                break;
            case (int)CommonData.GIFTTYPE.SILVER:
                spritename = "ID_UI_p389";
                break;
            case (int)CommonData.GIFTTYPE.GOLD:
                spritename = "ID_UI_p390";
                break;
            case (int)CommonData.GIFTTYPE.DIAMOND:
                spritename = "ID_UI_p391";
                break;
            // Unknown gift types fall back to the copper sprite.
            default:
                spritename = "ID_UI_p388";
                break;
        }

        GiftIcon.spriteName = spritename;
        Main_Btn.normalSprite = spritename;
        // Clearing first keeps repeated SetUIData calls from stacking click handlers.
        Main_Btn.onClick.Clear();
        Main_Btn.onClick.Add(new EventDelegate(() =>
        {
            OnMainClick();
        }));

        if (data.isopen == (int)CommonData.GIFTSTATUS.CLOSE)
        {
            GiftIcon.gameObject.SetActiveSafe(true);
            Unlock_UI.SetActiveSafe(true);
            Bot_UI.SetActiveSafe(true);
            int openTime = 0;

            // CDTime for the gift type at level column 1 is read in seconds and shown in whole
            // hours by integer division, so 28800 becomes 8 and 5400 becomes 1.
            openTime = CommonData.Instance.mFormationGiftData.GetValue<int>((int)data.type, 1, "CDTime", 0);
            openTime = openTime / 60 / 60;
            Bot_Text.text = Localization.Get("UI310010").Replace("%time", Convert.ToString(openTime));
            Open_UI.SetActiveSafe(false);

            switch (data.level)
            {
                case (int)CommonData.GIFTLEVEL.NORMAL:
                    Rank_Text.text = Localization.Get("UI310042");
                    break;
                case (int)CommonData.GIFTLEVEL.GOOD:
                    Rank_Text.text = Localization.Get("UI310043");
                    break;
                case (int)CommonData.GIFTLEVEL.GREAT:
                    Rank_Text.text = Localization.Get("UI310044");
                    break;
                case (int)CommonData.GIFTLEVEL.EPIC:
                    Rank_Text.text = Localization.Get("UI310047");
                    break;
                case (int)CommonData.GIFTLEVEL.PERFECT:
                    Rank_Text.text = Localization.Get("UI310045");
                    break;
                default:
                    break;
            }

            buttontype = (int)CommonData.GIFTBUTTON.OPEN;
        }
        else if (data.isopen == (int)CommonData.GIFTSTATUS.OPENING)
        {
            GiftIcon.gameObject.SetActiveSafe(true);
            Bot_UI.SetActiveSafe(true);

            if (data.opentime > Main.Instance.ServerTime)
            {
                difftime = data.opentime - Main.Instance.ServerTime;
                Unlock_UI.SetActiveSafe(false);
                Open_UI.SetActiveSafe(true);
                starttime = true;
                // Until the time runs out, a click opens the detail window in this mode instead of
                // sending the open request.
                buttontype = (int)CommonData.GIFTBUTTON.OPEN12DIAMOND;
            }
            else
            {
                Open_UI.SetActiveSafe(false);
                Unlock_UI.SetActiveSafe(true);

                switch (data.level)
                {
                    case (int)CommonData.GIFTLEVEL.NORMAL:
                        Rank_Text.text = Localization.Get("UI310042");
                        break;
                    case (int)CommonData.GIFTLEVEL.GOOD:
                        Rank_Text.text = Localization.Get("UI310043");
                        break;
                    case (int)CommonData.GIFTLEVEL.GREAT:
                        Rank_Text.text = Localization.Get("UI310044");
                        break;
                    case (int)CommonData.GIFTLEVEL.EPIC:
                        Rank_Text.text = Localization.Get("UI310047");
                        break;
                    case (int)CommonData.GIFTLEVEL.PERFECT:
                        Rank_Text.text = Localization.Get("UI310045");
                        break;
                    default:
                        break;
                }

                Bot_Text.text = Localization.Get("UI310021");
                buttontype = (int)CommonData.GIFTBUTTON.OPEN24DIAMOND;

                CHint.SetActiveSafe(true);
            }
        }
        else
        {
            // Any status other than CLOSE or OPENING hides the icon, bottom bar and countdown, and
            // leaves Unlock_UI as it was.
            GiftIcon.gameObject.SetActiveSafe(false);
            Bot_UI.SetActiveSafe(false);
            Open_UI.SetActiveSafe(false);
            buttontype = (int)CommonData.GIFTBUTTON.NONE;
        }
    }

    void OnMainClick()
    {
        // Only a ready chest sends the open request straight away; every other mode goes through
        // the detail window, which calls RefreshMy when it finishes.
        if (buttontype == (int)CommonData.GIFTBUTTON.OPEN24DIAMOND)
        {
            Dictionary<string, object> view = new Dictionary<string, object>();
            view.Add("Index", tgift.index);
            CUIWebService.RequestWithConnectUI("arena/openformationgift", MiniJSON.Json.Serialize(view), true, true, cpc);
        }
        else
        {
            GameObject tgo = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/PVP/UIFormationPVPGiftDetail", true, true, true, false);
            if (tgo != null)
            {
                UIFormationPVPGiftDetail giftpanel = tgo.GetComponent<UIFormationPVPGiftDetail>();
                giftpanel.SettingUI(buttontype, tgift, RefreshMy);
            }
        }
    }

    /// <summary>
    /// Updates the arena and PVP hint badges, then reloads this place's record and redraws it, or
    /// empties the place if the record is gone.
    /// </summary>
    void RefreshMy()
    {
        CUIManager.Instance.UpdateHintUI(HintType.eArena);
        CUIManager.Instance.UpdateHintUI(HintType.ePvpAndAram);
        tgift = Singleton<MainPlayer>.Instance.FormationPVPInfor.GetGiftData(Index);
        if (tgift != null)
        {
            SetUIData(tgift);
        }
        else
        {
            SetNoUI();
        }
    }

    private void SetNoUI()
    {
        // The emptied place's countdown stops with its chest.
        starttime = false;
        GiftIcon.gameObject.SetActiveSafe(false);
        Bot_UI.SetActiveSafe(false);
        Open_UI.SetActiveSafe(false);
        Unlock_UI.SetActiveSafe(false);
    }

    /// <summary>
    /// The response body is a map of item key to count; each pair becomes one reward entry. Only
    /// after the reward dialog closes is the chest marked closed locally and the place redrawn,
    /// while the hint is hidden at once.
    /// </summary>
    private void cpc(WebService.CWebServiceResult result)
    {
        var data = result.jsonValue.GetMap();
        List<Item> tlist = new List<Item>();
        foreach (KeyValuePair<string, object> item in data)
        {
            tlist.Add(new Item(item.Key, Convert.ToInt32(item.Value)));
        }

        CUIManager.Instance.ShowRewardDialog(string.Empty, string.Empty, tlist, true, () =>
        {
            Singleton<MainPlayer>.Instance.FormationPVPInfor.CloseGiftOpen(tgift.index);
            RefreshMy();
        });

        CHint.SetActiveSafe(false);
    }

    /// <summary>
    /// Performs the same closing step as cpc's dialog callback, without showing rewards.
    /// </summary>
    private void cpd()
    {
        Singleton<MainPlayer>.Instance.FormationPVPInfor.CloseGiftOpen(tgift.index);
        RefreshMy();
    }
}
