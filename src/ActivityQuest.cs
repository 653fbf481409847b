/*
 * Holds one quest row and answers its progress, completion, closed state and reward claim.
 * m_staticActivityTargetType splits the logic: STATIC quests keep their own progress in m_value
 * and finish through a server request, while OnlineTime, Level and FreeStamina quests read and
 * write progress through the player's staticactivituquest object. The unlock checks compare the
 * player's quest record against the get and limit thresholds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

public class ActivityQuest
{
    //正式活动任务(参数是以前的字段值)
    public StaticActivityQuest.StaticActivityTargetType m_staticActivityTargetType;

    public string uid = string.Empty;
    public int mainID = 0;
    public int subID = 0;
    public int tabID = 0;
    public int questID = 0;
    public string content = string.Empty;
    public int limitType = 0;
    public int limitParam = 0;
    public int limitValue = 0;
    public int targetType = 0;
    public int targetParam = 0;
    public int targetValue = 0;
    public int getType = 0;
    public int getParam = 0;
    public int getValue = 0;
    public int m_value = 0;
    public int prequestID = 0;
    public int nextquestID = 0;
    public int order = 0;
    public int guideType = 0;
    public int guideValue = 0;
    public List<Item> rewardList = new List<Item>();

    public int Vip = 0;
    public int VipRate = 0;

    /// <summary>
    /// The setter always stores m_value, but only STATIC quests read it back; other types report
    /// the player's tracked progress.
    /// </summary>
    public int value
    {
        get
        {
            if(m_staticActivityTargetType == StaticActivityQuest.StaticActivityTargetType.STATIC)
                return m_value;
            return (int)Singleton<MainPlayer>.Instance.staticactivituquest.GetProcessValue(m_staticActivityTargetType);
        }
        set
        {
            m_value = value;
        }
    }

    public bool isClose()
    {
        // A STATIC quest is closed once its value is -1, which finishOnlineActivityQuest sets
        // after a successful claim. FreeStamina never closes, and other types ask GetTypeData
        // using the absolute subID and tabID.
        if(m_staticActivityTargetType == StaticActivityQuest.StaticActivityTargetType.STATIC)
            return value == -1;

        //这是每日在线
        if (m_staticActivityTargetType == StaticActivityQuest.StaticActivityTargetType.FreeStamina)
            return false;
        return Singleton<MainPlayer>.Instance.staticactivituquest.GetTypeData(Mathf.Abs(subID), Mathf.Abs(tabID), targetValue);
    }

    public bool isFullTarget()
    {
        if(m_staticActivityTargetType == StaticActivityQuest.StaticActivityTargetType.STATIC)
        {
            // VIP quests count as met only for a value from 1 up to targetValue; e.g. target 5
            // accepts 3 but not 0 or 6. Other STATIC quests need a value of at least targetValue.
            if (targetType == (int)STATICTARGETTYPE.VIP)    //Vip任务
            {
                return value > 0 && value <= targetValue;
            }
            else
            {
                return value >= targetValue;
            }
        }
        if(m_staticActivityTargetType == StaticActivityQuest.StaticActivityTargetType.OnlineTime)
        {
            if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "OnlineGift"))
            {
                return false;
            }
            // The previous quest's TargetValue goes to CheckProcess together with this target; if
            // the check fails, control falls through to the final false.
            int oldValue = CommonData.Instance.mStaticActivityQuestTable.GetValue<int>(prequestID, "TargetValue");

            // 每日在线
            if (Singleton<MainPlayer>.Instance.staticactivituquest.CheckProcess(StaticActivityQuest.StaticActivityTargetType.OnlineTime, Mathf.Abs(subID), oldValue, targetValue, Mathf.Abs(tabID)))
            {
                return value >= targetValue;
            }
        }
        else if(m_staticActivityTargetType == StaticActivityQuest.StaticActivityTargetType.Level)
        {
            // Level quests also need the growth plan for the tab to be open.
            if (Singleton<MainPlayer>.Instance.staticactivituquest.CheckGrowOpen(Mathf.Abs(tabID)))
            {
                int oldValue = CommonData.Instance.mStaticActivityQuestTable.GetValue<int>(prequestID, "TargetValue");

                //成长计划
                if (Singleton<MainPlayer>.Instance.staticactivituquest.CheckProcess(StaticActivityQuest.StaticActivityTargetType.Level, Mathf.Abs(subID), oldValue, targetValue, Mathf.Abs(tabID)))
                {
                    return value >= targetValue;
                }
            }
        }
        // 免费体力
        else if (m_staticActivityTargetType == StaticActivityQuest.StaticActivityTargetType.FreeStamina)
        {
            if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "FreeStamina"))
            {
                return false;
            }
            return Singleton<MainPlayer>.Instance.IsFreeStamina();
        }
        // Any other target type is never full.
        return false;
    }

    public bool isGetOpen()
    {
        // Open when the player's recorded value for getType and getParam reaches getValue;
        // isLimitOpen below does the same with the limit fields.
        return Singleton<MainPlayer>.Instance.questrecord.ConditionValue(getType, getParam) >= getValue;
    }

    public bool isLimitOpen()
    {
        return Singleton<MainPlayer>.Instance.questrecord.ConditionValue(limitType, limitParam) >= limitValue;
    }
    //==================================以下为CUIActivityQuestForm要用到的方法==========================

    public void finishActivityQuest(Action Fn)
    {
        // The tracking event is sent for every type; FreeStamina and other types do nothing
        // further, and Fn is not called for them.
        GALVOTIXPlugin.Instance.sendGATrackEvent("Bonus", "13.ActivityFinish", null, 0, false, false, 0);
        if(m_staticActivityTargetType == StaticActivityQuest.StaticActivityTargetType.STATIC)
        {
            finishOnlineActivityQuest(Fn);
        }
        else if(m_staticActivityTargetType == StaticActivityQuest.StaticActivityTargetType.OnlineTime)
        {
            Singleton<MainPlayer>.Instance.staticactivituquest.SetOnlineTime(questID, Fn , targetValue);
        }
        else if(m_staticActivityTargetType == StaticActivityQuest.StaticActivityTargetType.Level)
        {
            Singleton<MainPlayer>.Instance.staticactivituquest.SetGrowGift(Mathf.Abs(tabID) , questID , Fn , targetValue);
        }
    }

    private void finishOnlineActivityQuest(Action Fn)
    {
        Dictionary<string, object> jsonDict = new Dictionary<string, object>();
        jsonDict.Add("id", uid);
        // The request carries only the quest's uid.
        CUIWebService.RequestWithConnectUI("quest/finishactivityquest", Json.Serialize(jsonDict), true, true, (result) =>
            {
                Dictionary<string, object> json = result.jsonValue.GetMap();
                if (json!=null)
                {
                    // Setting -1 marks the quest closed for isClose and sorts it after open
                    // quests.
                    value = -1;
                    List<Item> tempList = new List<Item>();
                    // Stamina and its timer come from the response before the reward dialog opens;
                    // Fn runs through that dialog.
                    Singleton<MainPlayer>.Instance.SetStamina(Convert.ToUInt32(json["newStamina"]), Convert.ToInt32(json["staminaTimer"]));
                    foreach(var item in (json["reward"] as List<object>))
                    {
                        Dictionary<string, object> itemObj = item as Dictionary<string, object>;
                        Item rewardItem = new Item(itemObj["AttachmentID"].ToString(), Convert.ToInt32(itemObj["Amount"]));
                        tempList.Add(rewardItem);
                    }
                    Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty, string.Empty, tempList, true, Fn);
                }
            }, null);
    }

}
