/*
 * Keeps a table of pending local notifications keyed by int and hands them to
 * LocalNotificationManager when the app pauses or quits. The check and set methods each work out a
 * delay in seconds from shop, player, hero or guild state and store it through
 * AddPushNotification, which stamps an absolute send time; sendPush later turns that back into
 * seconds remaining. After Init, turning an option on recomputes its entries and turning it off
 * drops them. On resume the badge and scheduled notifications are cleared, but the table is kept.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Algorithms;

public class PushNotification : Singleton<PushNotification>
{
    /// <summary>
    /// RemoveNotification only deletes an entry here; it does not cancel anything already handed to
    /// the platform.
    /// </summary>
    public Dictionary<int, GameLocalNotification> PushInfoList = new Dictionary<int, GameLocalNotification>();

	public PushNotification()
	{
	}

    public void Init()
    {
        // Until this runs, option toggles leave the table alone until the next pause or quit
        // rebuild.
        Singleton<Option>.Instance.OnSettingChanged += OnOptionSettingChanged;
    }

    /// <summary>
    /// value is cast to bool, so every handled setting must carry a bool; other setting names fall
    /// through untouched.
    /// </summary>
    private void OnOptionSettingChanged(string e, object value)
    {
        if (e.Equals("notifyStaminaGained"))
        {
            if ((bool)value)
            {
                checkFreeStaminaNotify();
            }
            else
            {
                // Walks the enum range and removes only the listed stamina keys; a key outside
                // eStaminaFull up to eMaxNotify would never be visited.
                for (EPushNotification ePush = EPushNotification.eStaminaFull; ePush < EPushNotification.eMaxNotify; ++ePush)
                {
                    if(ePush == EPushNotification.e1200Stamina || ePush == EPushNotification.e1800Stamina || ePush == EPushNotification.e2100Stamina)
                    {
                        RemoveNotification((int)ePush);
                    }
                }                
            }
        }
        else if (e.Equals("notifyStoreRefreshed"))
        {
            if ((bool)value)
            {
                _pushShopNotify();
            }
            else
            {
                for (EPushNotification ePush = EPushNotification.eStaminaFull; ePush < EPushNotification.eMaxNotify; ++ePush)
                {
                    if (ePush == EPushNotification.e0900Store || ePush == EPushNotification.e1200Store || ePush == EPushNotification.e1800Store
                        || ePush == EPushNotification.e2100Store )
                    {
                        RemoveNotification((int)ePush);
                    }
                }        
            }
        }
        else if (e.Equals("notifyStaminaFull"))
        {
            if ((bool)value)
                checkStaminaFulNtify();
            else
                RemoveNotification((int)EPushNotification.eStaminaFull);
        }
        else if (e.Equals("notifySkillPointFull"))
        {
            if ((bool)value)
                checkFullSkillNotify();
            else
                RemoveNotification((int)EPushNotification.eSkillPointFull);
        }
    }

    /// <summary>
    /// Pausing rebuilds entries from current state before the handoff, so earlier delays are
    /// replaced; resuming cancels everything scheduled.
    /// </summary>
    private void OnApplicationPause(bool state)
    {
        if (state)
        {
            setAllNotify();
            sendPush();
            SetupBadgeNumber();
        }
        else
        {
            RemoveBadgeNumber();
            CancelAllPushNotification();
        }
    }

    void OnApplicationQuit()
    {
        setAllNotify();
        sendPush();
        SetupBadgeNumber();
    }

    /// <summary>
    /// Only entries still in the future are sent. Example: an entry added at 10:00 with 3600
    /// seconds and handed off at 10:20 gets time 2400; an entry whose SendTime has passed is
    /// skipped but stays in the table.
    /// </summary>
    private void sendPush()
    {
        List<LocalNotificationManager.NotificationInfo> infoList = new List<LocalNotificationManager.NotificationInfo>();
        foreach (var info in PushInfoList)
        {
            if (DateTime.Now < info.Value.SendTime)
            {
                info.Value.info.time = (long)(info.Value.SendTime - DateTime.Now).TotalSeconds;
                infoList.Add(info.Value.info);
            }
        }
        LocalNotificationManager.PushNotificationList(infoList);
    }

    private void SetupBadgeNumber()
    {
        // Targets 08:00 UTC on the next UTC day. Example: at 02:00 UTC the delay is 30 hours,
        // 108000 seconds; at 23:00 UTC it is 9 hours.
        DateTime dt = DateTime.UtcNow.Date.AddDays(1);
        dt = dt.AddHours(8);
        TimeSpan deltTS = dt - DateTime.UtcNow;
        LocalNotificationManager.SetupBadgeNumber(10, 1, (float)deltTS.TotalSeconds);
    }

    public void RemoveBadgeNumber()
    {
        LocalNotificationManager.RemoveBadgeNumber();
    }
        
    /// <summary>
    /// A second call with the same key replaces the earlier entry, so each key holds at most one
    /// pending notification; info.time is later overwritten by sendPush from SendTime.
    /// </summary>
    public void AddPushNotification(int key, string msg, int second, string action = null)
    {
        LocalNotificationManager.NotificationInfo info = new LocalNotificationManager.NotificationInfo();
        info.id = key;
        info.action = action != null ? action : string.Empty;
        info.content = msg;
        info.time = second;

        GameLocalNotification push = new GameLocalNotification();
        push.info = info;
        push.SendTime = DateTime.Now.AddSeconds((double)second);

        if (PushInfoList.ContainsKey(key))
        {
            PushInfoList[key] = push;
        }
        else
        {
            PushInfoList.Add(key, push);
        }
    }
    
    public void CancelNotification(int key)
    {
        LocalNotificationManager.CancelNotification(key);
    }
    
    public void CancelAllPushNotification()
    {
        LocalNotificationManager.CancelAllNotifications();
    }
    
    public void RemoveNotification(int key)
    {
        if (PushInfoList.ContainsKey(key))
        {
            PushInfoList.Remove(key);
        }
    }
    
    private void setAllNotify()
    {      
        // Nothing is rebuilt until the cached tables are loaded, since the shop and skill checks
        // read CommonData tables.
        if (CommonData.Instance.CachedTableLoaded)
        {
            _pushShopNotify();
            checkFreeStaminaNotify();
            checkStaminaFulNtify();
            checkFullSkillNotify();
            setAramGuildHeroNotify();
            setAramRankHeroNotify();
            setExpeditionNotify();
            addGuildNotify();
        }
    }    

    public void _pushShopNotify()
    {
        if (!Singleton<Option>.Instance.notifyStoreRefreshed)
            return;

        List<int> timeList = new List<int>();
        // Reads AutoRefreshTime1 through AutoRefreshTime5; "0" marks an unused slot, other values
        // are "HH:MM" turned into minutes since midnight.
        for (int i = 1; i < 6; i++)
        {
            string autoTime = CommonData.Instance.mShopSettingTable.GetValue<string>((int)EShopType.eDS, "AutoRefreshTime" + i, null);
            if(autoTime != "0")
            {
                string[] time = autoTime.Split(new[] { ':' });
                int timeMinute = int.Parse(time[0]) * 60 + int.Parse(time[1]);
                timeList.Add(timeMinute);
            }
        }

        timeList.Sort();                
        DateTime serverDT =  Singleton<Main>.Instance.ServerTime;
        DateTime today = Singleton<Main>.Instance.ServerTime.Date;
        // Minutes already elapsed in the server day, so refresh times follow server time rather
        // than device time.
        TimeSpan ts = serverDT - today;
        bool flag = false;
        for (int i = 0; i < timeList.Count; i++)
        {
            if (timeList[i] > ts.TotalMinutes)
            {
                // Every store reminder uses the e0900Store key, so only the next refresh is ever
                // pending.
                AddPushNotification((int)EPushNotification.e0900Store, Localization.Get("UI60037"), Convert.ToInt32((double)(timeList[i] - ts.TotalMinutes) * 60), null);
                flag = true;
                break;
            }
        }

        // No refresh is left today, so tomorrow's first is used. Example: refreshes 09:00 and
        // 21:00 give 540 and 1260; at 22:30 (1350 minutes) none is later, so the delay is (540 +
        // 1440 - 1350) * 60 = 37800 seconds.
        if(!flag)
        {
            AddPushNotification((int)EPushNotification.e0900Store, Localization.Get("UI60037"), Convert.ToInt32((double)(timeList[0] + 1440 - ts.TotalMinutes) * 60), null);
        }
    }

    public void checkFreeStaminaNotify()
    {
        if (!Singleton<Option>.Instance.notifyStaminaGained)
            return;

        // Countdown i gets key 1 + i and text UI(131002 + i): the first uses key 1 and UI131002,
        // the second key 2 and UI131003.
        List<int> ls = Singleton<MainPlayer>.Instance.AllFreeStaminaCountDown();
        for (int i = 0, n = ls.Count; i < n; i++)
        {
            AddPushNotification(1 + i, Localization.Get("UI" + (131002 + i)), Convert.ToInt32(ls[i]));
        }
    }

    public void checkStaminaFulNtify()
    {
        int max_second = Singleton<MainPlayer>.Instance.AllStaminaCountDown();
        // With no positive countdown or the option off, an earlier entry is dropped instead of
        // left to fire.
        if (max_second > 0 && Singleton<Option>.Instance.notifyStaminaFull)
        {
            AddPushNotification((int)EPushNotification.eStaminaFull, Localization.Get("UI131001"), max_second);
        }
        else
        {
            RemoveNotification((int)EPushNotification.eStaminaFull);
        }
    }

    public void checkFullSkillNotify()
    {
        int point = Singleton<MainPlayer>.Instance.SkillPoint;
        // A point value of -1 returns without touching an existing entry.
        if (point == -1 || !Singleton<Option>.Instance.notifySkillPointFull)
            return;

        int point_limit = Singleton<MainPlayer>.Instance.GetVIPService<int>("SkillPointLimit");
        if (point < point_limit)
        {
            int time = int.Parse(CommonData.Instance.GetSetting("SkillPointRecoveryTime"));
            // Remaining whole points times the recovery interval, plus the time until the next
            // point. Example: limit 10, points 7, interval 300 seconds, next point 120 seconds
            // away gives (10 - 7 - 1) * 300 + 120 = 720.
            int delta_time = (point_limit - point - 1) * time + (int)(Singleton<MainPlayer>.Instance.SkillPointTime - DateTime.UtcNow).TotalSeconds;
            AddPushNotification((int)EPushNotification.eSkillPointFull, Localization.Get("UI131008"), delta_time);
        }
        else
        {
            RemoveNotification((int)EPushNotification.eSkillPointFull);
        }
    }

    public void addGuildNotify()
    {
        if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildid != 0 && Singleton<MainPlayer>.Instance.GuildInformation.FindState() == 0)
        {
            // 172800 seconds is 48 hours from the rebuild.
            AddPushNotification((int)EPushNotification.eGuildInviteExpired, Localization.Get("UI131009"), 172800);
        }
        else
        {
            RemoveNotification((int)EPushNotification.eGuildInviteExpired);
        }
    }

    private void setAramRankHeroNotify()
    {
        List<AramHero> heroList = new List<AramHero>(Singleton<MainPlayer>.Instance.aramManger.aramRankHeroDict.Values);
        // After sorting by UnLockTime only the first hero with positive remaining seconds is
        // scheduled, one entry per list under a shared key.
        SortList.Sort(heroList, x => x.UnLockTime);
        for (int i = 0, n = heroList.Count; i < n; i++)
        {
            if (heroList[i].getSeconds() > 0)
            {
                AddPushNotification((int)EPushNotification.eRankCantUpStar, Localization.Get("UI131010"), (int)heroList[i].getSeconds());
                break;
            }
        }
    }
    private void setAramGuildHeroNotify()
    {
        List<AramHero> heroList = new List<AramHero>(Singleton<MainPlayer>.Instance.aramManger.aramGuildHeroDict.Values);
        SortList.Sort(heroList, x => x.UnLockTime);
        for (int i = 0, n = heroList.Count; i < n; i++)
        {
            if (heroList[i].getSeconds() > 0)
            {
                AddPushNotification((int)EPushNotification.eGuildCantUpStar, Localization.Get("UI131011"), (int)heroList[i].getSeconds());
                break;
            }
        }
    }

    private void setExpeditionNotify()
    {
        List<ExpeditionHero> exHeroDic = new List<ExpeditionHero>(Singleton<MainPlayer>.Instance.expeditionManager.exHeroDict.Values);
        SortList.Sort(exHeroDic, x => x.UnLockTime);
        for (int i = 0, n = exHeroDic.Count; i < n; i++)
        {
            if (exHeroDic[i].getSeconds() > 0)
            {
                AddPushNotification((int)EPushNotification.eCantUpStar, Localization.Get("UI131012"), (int)exHeroDic[i].getSeconds());
                break;
            }
        }
    }
}

public class GameLocalNotification
{
    public LocalNotificationManager.NotificationInfo info;
    public DateTime SendTime;
}
