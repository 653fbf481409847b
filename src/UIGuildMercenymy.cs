/*
 * Shows one guild mercenary slot in one of two modes: an occupied view with the hero icon, elapsed
 * dispatch time, accumulated coins and a recall button, or an empty view whose button opens the
 * mercenary list. SettingHave and SettingNotHave switch between the modes and rebind the button
 * handlers. Each finished recall or dispatch switches to the other mode and then calls _refreshUI.
 * The _slot, publichero and getmoney fields are shared by SettingHave, the once-a-minute refresh
 * driven by Update, and the recall handler.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GLib;

public class UIGuildMercenymy : MonoBehaviour
{
    public UIButton _comeBack_Btn;
    public UILabel _comeBack_Btn_Text;

    public UILabel _time_text;
    public UILabel _coin;
    public UILabel _gain_text;

    public UIButton _disPatch_Btn;
    public UILabel _main_Text;
    public UILabel _icon_Text;

    public GameObject _have_Set;
    public GameObject _not_Set;

    public GameObject _hero_father;
    public CUIHint _back_Hint;
    public CUIHint _disPatch_Hint;

    /// <summary>
    /// Called without a null check after a recall or dispatch completes, so the owner must assign
    /// it before either button is used.
    /// </summary>
    public Action _refreshUI;

    private UIHeroIcon hIcon;
    private Mercenary publichero;

    private int _slot;

    /// <summary>
    /// Coins for the occupied slot: the stored m_iMoney plus elapsed minutes times hero Power times
    /// the MercenaryRatePower setting. SettingHave and RefreshInformatin both rewrite it, and the
    /// recall handler sends its value at click time.
    /// </summary>
    private int getmoney;
    //写入当前系统时间
    private DateTime date1;
    private DateTime date2;
    private string resoursepath = "Texture/Icon/";
    public bool _state;


    // Update is called once per frame
    void Update()
    {
        // A default DateTime has zero ticks, so nothing refreshes until SettingHave stores date1.
        // After that the display is recomputed once a minute of local time has passed, and
        // resetting date1 starts the next minute from that refresh.
        if (date1.Ticks != 0)
        {
            date2 = DateTime.Now;
            if ((date2 - date1).TotalMinutes >= 1)
            {
                RefreshInformatin();
                date1 = date2;
            }
        }
    }

    /// <summary>
    /// Fills the occupied view for heroInfor in the given slot. With state true the elapsed time
    /// counts from m_DispatchUTCTime. With state false it is taken as effectively zero, so the
    /// label shows no time and the coins equal m_iMoney.
    /// </summary>
    public void SettingHave(Mercenary heroInfor,int slot,bool state)
    {
        _disPatch_Hint.SetActiveType(false);
        publichero = heroInfor;

        Hero _hero = publichero.m_merhero;

        if (hIcon == null)
        {
            GameObject child2 = NGUITools.AddChild(_hero_father, Resources.Load("UILocal/Common/HeroIcon") as GameObject);
            hIcon = child2.GetComponent<UIHeroIcon>();
        }

        hIcon.Init(_hero, null, UIHeroIcon.Type.eNormal);	
        hIcon.gameObject.transform.localPosition = new Vector3(-80, -15, 0);
        _slot = slot;
        _not_Set.SetActiveSafe(false);
        _have_Set.SetActiveSafe(true);
        _comeBack_Btn_Text.text = Localization.Get("UI20710");

        DateTime UTCNow = DateTime.UtcNow;
        // Uses the dispatch time whatever the state is: a hero that has been out for at least a
        // full day lights the recall hint.
        if ((DateTime.UtcNow - heroInfor.m_DispatchUTCTime).TotalDays >= 1)
        {
            _back_Hint.SetActiveType(true);
        }
        else
        {
            _back_Hint.SetActiveType(false);
        }
        TimeSpan time=new TimeSpan();
        if(state==true)
        {
            time = DateTime.UtcNow - heroInfor.m_DispatchUTCTime;
        }
        else
        {
            time = DateTime.UtcNow - DateTime.UtcNow;
        }

        // Elapsed time is capped at MercenaryMaxTIme seconds. For example, a setting of 86400
        // turns 30 hours into 1 day, shown as 1 day 0 hours 0 minutes, and coins stop growing past
        // the cap.
        TimeSpan MaxTimeSpan = TimeSpan.FromSeconds(Convert.ToInt32(CommonData.Instance.GetSetting("MercenaryMaxTIme")));
        if (time > MaxTimeSpan)
        {
            time = MaxTimeSpan;
        }

        _time_text.text = Localization.Get("UI20713").Replace("%day", Convert.ToString(time.Days)).Replace("%hour", Convert.ToString(time.Hours)).Replace("%minute", Convert.ToString(time.Minutes));

        _hero.RefreshPower();
        
         // Example: m_iMoney 100, 90 minutes, Power 2000 and a rate of 0.01 give 100 + 1800 =
         // 1900; Convert.ToInt32 rounds the product to the nearest integer. Power is refreshed
         // first so that its current value is used.
         getmoney = heroInfor.m_iMoney + Convert.ToInt32((time.TotalMinutes * _hero.Power)*float.Parse(CommonData.Instance.GetSetting("MercenaryRatePower")));
       
        _gain_text.text = Localization.Get("UI20712");
        _coin.text = Convert.ToString(getmoney);
        _comeBack_Btn.onClick.Clear();
        _comeBack_Btn.onClick.Add(new EventDelegate(() =>
        {            
            // time is the span captured when this handler was bound, not the one RefreshInformatin
            // recomputes, so the 30-minute minimum is checked against that captured value.
            if (time.TotalMinutes < 30)
            {
                Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20718"));
                return;
            }


            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["slot"] = _slot;
            parameters["money"] = getmoney;
            parameters["time"] = GUtTime.DataTimeToUnixTime(DateTime.Now);

            CUIWebService.RequestWithConnectUI("guild/removemercenary", MiniJSON.Json.Serialize(parameters), true, true, delegate(WebService.CWebServiceResult result)
            {
                Dictionary<string, object> resultMap = result.jsonValue.GetMap();
                // A State key in the reply is treated as the player no longer being in a guild.
                // Any other reply must carry Money, and that server amount is what gets credited,
                // not the local getmoney.
                if (resultMap.ContainsKey("State"))
                {
                    Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();    
                }
                else
                {
                    int money = Convert.ToInt32(resultMap["Money"]);
                    // The entry is read before it is removed because its hero ID is needed to drop
                    // it from the guild mercenary set.
                    Mercenary merchero = Singleton<MainPlayer>.Instance.Mercenarys.MercenaryList[_slot];
                    Singleton<MainPlayer>.Instance.Mercenarys.MercenaryList.Remove(_slot);
                    Singleton<MainPlayer>.Instance.Mercenarys.RemoveMyGuildMercenary(merchero.m_iHeroID);
                    SettingNotHave(_slot);
                    _refreshUI();
                    List<Item> items = new List<Item>();
                    Item cash = new Item(1, money);
                    items.Add(cash);
                   
                    // The dialog only shows the money, which is added to the coins below.
                    Singleton<CUIManager>.Instance.ShowRewardDialog(Localization.Get("UI20698"), string.Empty, items, false);
                    Singleton<MainPlayer>.Instance.Coin += Convert.ToUInt32(money);
                    Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildMercenary);
                    if (UILobby.Instance != null)
                    {
                        if (UILobby.Instance.ShowMenu2 == false)
                        {
                            Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eSubBotContronl);
                        }
                    }
                    Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuild);
                    if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
                    {
                        Singleton<MainPlayer>.Instance.fnUpdateUI();
                    }								
                }
            });			    
        }));
        date1 = DateTime.Now;
    }

    /// <summary>
    /// Recomputes the time label and coins for publichero. Unlike SettingHave, it ignores the state
    /// flag and always measures from m_DispatchUTCTime, and it takes Power from the player's hero
    /// list by m_iHeroID instead of from m_merhero.
    /// </summary>
    void RefreshInformatin()
    {

        TimeSpan time = new TimeSpan();
        Hero hero = Singleton<MainPlayer>.Instance.Heros.GetHero(publichero.m_iHeroID);

        time = DateTime.UtcNow - publichero.m_DispatchUTCTime;
        TimeSpan MaxTimeSpan = TimeSpan.FromSeconds(Convert.ToInt64(CommonData.Instance.GetSetting("MercenaryMaxTIme")));

        if (time > MaxTimeSpan)
        {
            time = MaxTimeSpan;
        }
        _time_text.text = Localization.Get("UI20713").Replace("%day", Convert.ToString(time.Days)).Replace("%hour", Convert.ToString(time.Hours)).Replace("%minute", Convert.ToString(time.Minutes));

        getmoney = publichero.m_iMoney + Convert.ToInt32((time.TotalMinutes * hero.Power) * float.Parse(CommonData.Instance.GetSetting("MercenaryRatePower")));

        _coin.text = Convert.ToString(getmoney);
      
    }

    /// <summary>
    /// Shows the empty view for slot and binds the dispatch button. The handlers read _slot when
    /// they run, not when they are bound.
    /// </summary>
    public void SettingNotHave(int slot)
    {
        _slot = slot;
		_have_Set.SetActiveSafe(false);
        _not_Set.SetActiveSafe(true);
        _disPatch_Hint.SetActiveType(true);
        _disPatch_Btn.onClick.Clear();
		
        _disPatch_Btn.onClick.Add(new EventDelegate(() =>
        {
            GameObject mer = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Guild/UIGuildMercenaryList");
            if (mer != null)
            {
                UIGuildMercenaryList mercontrol = mer.GetComponent<UIGuildMercenaryList>();
                mercontrol._CreateIcon(_slot);               
                // Once the list window picks a hero, the slot switches to the occupied view with
                // state false, so the time starts at zero. The hero is then registered as the
                // player's guild mercenary before the hints and _refreshUI update.
                mercontrol._addHero = () =>
                    {
                        SettingHave(mercontrol._merhero, _slot,false);

                        Singleton<MainPlayer>.Instance.Mercenarys.AddMyGuildMercenary(mercontrol._merhero.m_iHeroID);
                        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuildMercenary);
                        if (UILobby.Instance != null)
                        {
                            if (UILobby.Instance.ShowMenu2 == false)
                            {
                                Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eSubBotContronl);
                            }
                        }
                        Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGuild);
                        _refreshUI();
                    };
            }       
         }));
        _main_Text.text = Localization.Get("UI20711");
        _icon_Text.text = Localization.Get("UI20709");  
    }
}
