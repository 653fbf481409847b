/*
 * Downloads the activity configuration in one request and keeps it as lists of static, dynamic and
 * charge activities, activity groups and localized charge-group texts. LoadActivity fills those
 * lists, then setActivityInfo builds m_ActivityInfoList for display from the charge, dynamic and
 * group lists, leaving out any activity or charge index that a group claims. The query methods all
 * go through GetActivityList, which merges active static and dynamic activities and treats a zero
 * filter as matching anything, and then turn the matching activities into flags, rates and
 * discounts. getContent and pathContent fill the %Value placeholder of a localized description
 * according to activity type and Param2.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

public class ActivityList
{

    /// <summary>
    /// Values of Activity.m_iType; the queries cast these to int to filter. 14 and 15 are not
    /// listed, and setActivityInfo and getChargeActiviyCount test charge activity type 15 as a bare
    /// number.
    /// </summary>
    public enum ActivityType : int
    {
        Gacha = 1,
        BattleNormal = 2,
        BattleElite = 3,
        BattleCave = 4,
        BattleExpedition = 5,
        Store = 6,
        PVP = 7,
        Guild = 8,
        Enchance = 9,
        Stamina = 10,
        Charge = 11,
        LevelUP = 12,
        PassStage = 13,
        Festival = 16,
        ActivityShop = 17,
        ChangeScene = 18,
    }

    /// <summary>
    /// Selects how pathContent renders a value into %Value: Discount shows 100 minus the value,
    /// Quality_UP looks up a localized quality name for values 1 to 5, and Increase shows the value
    /// unchanged.
    /// </summary>
    private enum contentType : int
    {
        Discount = 1,
        Quality_UP = 2,
        Increase = 3,
    }

    /// <summary>
    /// 动态活动列表
    /// </summary>
    public List<Activity> m_listDBActivity = new List<Activity>();
    /// <summary>
    /// 静态活动列表
    /// </summary>
    public List<Activity> m_listActivity = new List<Activity>();
    /// <summary>
    /// 充值活动列表
    /// </summary>
    public List<ChargeActivity> m_listChargeActivity = new List<ChargeActivity>();
    /// <summary>
    /// 活动集列表
    /// </summary>
    public List<ActivityGroup> m_listActivityGroup = new List<ActivityGroup>();
    /// <summary>
    /// 活动索引列表
    /// </summary>
    public List<int> m_listActivityIndex = new List<int>();
    /// <summary>
    /// Like m_listActivityIndex, which collects the entries of every group's ActivityList, this
    /// collects Index values from every group's ChargeList; setActivityInfo skips any charge
    /// activity found here.
    /// </summary>
    public List<int> m_listChargeIndex = new List<int>();

    /// <summary>
    /// Display entries rebuilt by setActivityInfo in the order charge, dynamic, group; the list is
    /// cleared first, so each call replaces it whole.
    /// </summary>
    public List<ActivityInfo> m_ActivityInfoList = new List<ActivityInfo>();

    /// <summary>
    /// Charge group ID mapped to a dictionary with "Title" and "Content" in the current language,
    /// filled only by LoadActivity.
    /// </summary>
    public Dictionary<int, Dictionary<string, string>> m_dictChargeGroup = new Dictionary<int, Dictionary<string, string>>();

    public ActivityList()
    {
    }

    /// <summary>
    /// 加载活动列表
    /// </summary>
    public void LoadActivity(Action onLoaded)
    {
        // The callback does all the work; onLoaded runs only after the activity shop has also
        // loaded, so callers must not assume the lists are ready when LoadActivity returns.
        CUIWebService.RequestWithConnectUI("activity/activityall", "{}", true, Localization.Get("LS2006"), true, 
            (result) => {
				
                Dictionary<string, object> json = result.jsonValue.GetMap();
                // Each section is cleared and refilled only when its key is present, so a response
                // without a key keeps the earlier data for that section.
                if (json.ContainsKey("static"))
                {
                    m_listActivity.Clear();
                    List<object> jsonActivity = json["static"] as List<object>;
                    for (int i = 0, n = jsonActivity.Count; i < n; ++i)
                    {
                        var jsonObj = jsonActivity[i];
                        m_listActivity.Add(new Activity(jsonObj as Dictionary<string, object>));
                    }
                }
                if (json.ContainsKey("dynamic"))
                {
                    m_listDBActivity.Clear();
                    List<object> jsonActivity = json["dynamic"] as List<object>;
                    for (int i = 0, n = jsonActivity.Count; i < n; ++i)
                    {
                        var jsonObj = jsonActivity[i];
                        m_listDBActivity.Add(new Activity(jsonObj as Dictionary<string, object>));
                    }
                }
                if (json.ContainsKey("charge"))
                {
                    m_listChargeActivity.Clear();
                    List<object> jsonActivity = json["charge"] as List<object>;
                    for (int i = 0, n = jsonActivity.Count; i < n; ++i)
                    {
                        var jsonObj = jsonActivity[i];
                        m_listChargeActivity.Add(new ChargeActivity(jsonObj as Dictionary<string, object>));
                    }
                }

				// Each entry keeps only the title and content for the current
				// Localization.language; for a language not in the switch the group is not added.
				// Dictionary.Add throws if two entries share a GroupID.
				if(json.ContainsKey("chargeGroup"))
				{
					m_dictChargeGroup.Clear();
					List<object> jsonActivity = json["chargeGroup"] as List<object>;

					for(int i = 0 , n = jsonActivity.Count; i < n;++i)
					{
						Dictionary<string , object> data = jsonActivity[i] as Dictionary<string , object>;
						switch(Localization.language)
						{
						case "zh-TW":
							m_dictChargeGroup.Add(Convert.ToInt32(data["GroupID"]),new Dictionary<string, string>{{"Title",data["Title-TW"].ToString()},{"Content",data["Content-TW"].ToString()}});
							break;
						case "zh-CN":
							m_dictChargeGroup.Add(Convert.ToInt32(data["GroupID"]),new Dictionary<string, string>{{"Title",data["Title-CN"].ToString()},{"Content",data["Content-CN"].ToString()}});
							break;
						case "en-US":
							m_dictChargeGroup.Add(Convert.ToInt32(data["GroupID"]),new Dictionary<string, string>{{"Title",data["Title-US"].ToString()},{"Content",data["Content-US"].ToString()}});
							break;
						case "ko-KR":
							m_dictChargeGroup.Add(Convert.ToInt32(data["GroupID"]),new Dictionary<string, string>{{"Title",data["Title-KR"].ToString()},{"Content",data["Content-KR"].ToString()}});
							break;
						case "ja":
							m_dictChargeGroup.Add(Convert.ToInt32(data["GroupID"]),new Dictionary<string, string>{{"Title",data["Title-JP"].ToString()},{"Content",data["Content-JP"].ToString()}});
							break;
						}
					}

				}
			
			
                // Groups rebuild the group list and both index lists together, because the index
                // lists decide which activities and charges setActivityInfo hides from the
                // standalone display.
                if (json.ContainsKey("group"))
                {
                    m_listActivityGroup.Clear();
                    m_listActivityIndex.Clear();
                    m_listChargeIndex.Clear();
                    List<object> jsonGroup = json["group"] as List<object>;
                    for (int i = 0, n = jsonGroup.Count; i < n; i++)
                    {
                        var jsonObj = jsonGroup[i];
                        m_listActivityGroup.Add(new ActivityGroup(jsonObj as Dictionary<string, object>));
                        Dictionary<string, object> tempDic = jsonObj as Dictionary<string, object>;
                        List<object> tempList = new List<object>();
                        if (tempDic.ContainsKey("ActivityList"))
                        {
                            // ActivityList and ChargeList arrive as JSON text inside the group
                            // object, so they are parsed a second time; for example "[3,7]" adds
                            // indices 3 and 7.
                            tempList = Json.Deserialize(System.Convert.ToString(tempDic["ActivityList"])) as List<object>;
                            for (int nt = 0, ne = tempList.Count; nt < ne; nt++)
                            {
                                var jsonT = tempList[nt];
                                m_listActivityIndex.Add(System.Convert.ToInt32(jsonT));
                            }
                        }

                        if (tempDic.ContainsKey("ChargeList"))
                        {
                            tempList = Json.Deserialize(System.Convert.ToString(tempDic["ChargeList"])) as List<object>;
                            for (int nt = 0, ne = tempList.Count; nt < ne; nt++)
                            {
                                var jsonT = tempList[nt];
                                m_listChargeIndex.Add(System.Convert.ToInt32(jsonT));
                            }
                        }
                    }
                }

                // Must run after every section above is parsed, because it reads the charge,
                // dynamic and group lists and both index lists.
                setActivityInfo();

                // The shop is checked and then fetched; onLoaded waits for the fetch's completion
                // callback.
                Singleton<MainPlayer>.Instance.m_ActivityShop.CheckShopID();

                Singleton<MainPlayer>.Instance.m_ActivityShop.GetActivityShop(() =>
                {
                    if (onLoaded != null)
                    {
                        onLoaded();
                    }
                });

            }, null);
    }

    /// <summary>
    /// 关卡活动是否开启
    /// </summary>
    /// <param name="stageID"></param>
    /// <returns>true/false</returns>
    public bool IsActivityStageOpen(int stageID)
    {
        var stage = stageID.ToString();
        var list = GetActivityList(0, 0, 0);
        for (int i = 0, imax = list.Count; i < imax; ++i)
        {
            var activity = list[i];
            // Only active BattleCave activities with Param2 11 count, and one whose Param is 0
            // opens every stage.
            if (activity.m_iType == (int)ActivityType.BattleCave && activity.m_iParam2 == 11)
            {
                if (activity.m_iParam == 0)
                {
                    return true;
                }
                var old = activity.m_iParam.ToString();
                // A four-character stage ID is matched against BattleInfo.getStageID of the
                // activity's Param; one of six or more characters must equal the Param text
                // exactly, e.g. stage 101001 with Param 101001. Other lengths never match.
                if (stage.Length == 4)
                {
                    if (stage == BattleInfo.getStageID(old).ToString())
                    {
                        return true;
                    }
                }
                if (stage.Length >= 6 && stage == old)
                {
                    return true;
                }
            }   
        }
        return false;
    }

    /// <summary>
	/// 类型活动是否进行中
	/// </summary>
	public bool IsAnyActivityActive(int type = 0, int param = 0, int param2 = 0)
    {
        // A zero for type, param or param2 matches anything, so the defaults report whether any
        // active activity exists at all.
        var list = GetActivityList(0, 0, 0);
        for (int i = 0, imax = list.Count; i < imax; ++i)
        {
            var activity = list[i];
            if ((type == 0 || activity.m_iType == type))
            {
                if (param == 0 || activity.m_iParam == param)
                {
                    if (param2 == 0 || activity.m_iParam2 == param2)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns a new list of active activities, static ones before dynamic ones, keeping those that
    /// pass each non-zero filter; e.g. (Store, 5, 3) keeps active Store activities with Param 5 and
    /// Param2 3. An empty list means no match.
    /// </summary>
    public List<Activity> GetActivityList(int type = 0, int param = 0, int param2 = 0)
    {
        var dictActivity = new List<Activity>();
        for (int i = 0, imax = m_listActivity.Count; i < imax; ++i)
        {
            var activity = m_listActivity[i];
            if (activity.IsActive() == true)
            {
                if ((type == 0 || activity.m_iType == type))
                {
                    if (param == 0 || activity.m_iParam == param)
                    {
                        if (param2 == 0 || activity.m_iParam2 == param2)
                        {
                            dictActivity.Add(activity);
                        }
                    }
                }
            }
        }

        for (int i = 0, imax = m_listDBActivity.Count; i < imax; ++i)
        {
            var activity = m_listDBActivity[i];
            if (activity.IsActive() == true)
            {
                if ((type == 0 || activity.m_iType == type))
                {
                    if (param == 0 || activity.m_iParam == param)
                    {
                        if (param2 == 0 || activity.m_iParam2 == param2)
                        {
                            dictActivity.Add(activity);
                        }
                    }
                }
            }
        }
        return dictActivity;
    }

    /// <summary>
    /// 活动强化折扣
    /// </summary>
    /// <param name="param2">游戏内物品类型，wiki上面有说明</param>
    /// <returns>活动折扣值</returns>
    public float GetEnchanceDiscount(int param2)
    {
        float discount = 1;

        // Multiplies the percentage values of all matching Enchance activities with Param 2; e.g.
        // values 80 and 90 give 0.8 and then 0.72. With none active the factor stays 1.
        var list = GetActivityList((int)ActivityType.Enchance, 2, param2);
        for (int i = 0, imax = list.Count; i < imax; ++i)
        {
            var activity = list[i];
            discount = discount * activity.m_iValue / 100.0f;
        }

        return discount;
    }

    public float GetFreeStaminaRate()
    {
        int stamina = 0;
        var list = GetActivityList((int)ActivityType.Stamina, 0, 1);
        for (int i = 0, imax = list.Count; i < imax; ++i)
        {
            var activity = list[i];
            stamina += activity.m_iValue;
        }
        // Values of Stamina activities with Param2 1 add up, and the total is raised to at least
        // 100 before scaling; e.g. 50 alone gives 1.0, while 50 plus 80 gives 1.3.
        return Math.Max(stamina, 100) / 100.0f;
    }

    public float GetGuildCoinRate()
    {
        float coin = 0;
        var list = GetActivityList((int)ActivityType.Guild, 2, 1);
        for (int i = 0, imax = list.Count; i < imax; ++i)
        {
            var activity = list[i];
            coin += activity.m_iValue;
        }
        // Sum of Guild activities with Param 2 and Param2 1 as a fraction: values 20 and 30 give
        // 0.5, and none gives 0.
        return coin / 100.0f;
    }

    /// <summary>
    /// 活动商店折扣
    /// </summary>
    public float GetShopDiscount(int shopID)
    {
        float discount = 1;

        // Store activities whose Param equals the shop ID and whose Param2 is 3 multiply together
        // as in GetEnchanceDiscount; e.g. one value of 70 gives 0.7.
        var list = GetActivityList((int)ActivityType.Store, shopID, 3);
        for (int i = 0, imax = list.Count; i < imax; ++i)
        {
            var activity = list[i];
            discount = discount * activity.m_iValue / 100.0f;
        }

        return discount;
    }

    /// <summary>
    /// 指定活动是否开启
    /// </summary>
    public bool IsActivityActive(int id)
    {
        // Searches only active activities, so an ID that exists but is inactive gives false.
        var list = GetActivityList(0, 0, 0);
        for (int i = 0, imax = list.Count; i < imax; ++i)
        {
            var activity = list[i];
            if (activity.m_iID == id && activity.IsActive() == true)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 根据id获取活动表中具体内容
    /// </summary>
    public Activity GetActivityByID(int id)
    {
        // Static activities are searched before dynamic ones, so the first match wins when an ID
        // appears in both; inactive or unknown IDs give null.
        var list = GetActivityList(0, 0, 0);
        for (int i = 0, imax = list.Count; i < imax; ++i)
        {
            var activity = list[i];
            if (activity.m_iID == id)
            {
                return activity;
            }
        }
        return null;
    }

    public ChargeActivity GetChargeActivityByID(int id)
    {
        // Matches on m_iIndex and includes inactive charge activities.
        for (int i = 0, imax = m_listChargeActivity.Count; i < imax; ++i)
        {
            ChargeActivity ac = m_listChargeActivity[i];
            if (ac.m_iIndex == id)
            {
                return ac;
            }
        }
        return null;
    }

    // ************* 显示详细活动的code  *****/

    public void setActivityInfo()
    {
        m_ActivityInfoList.Clear();
        // Local time minus UTC; adding its seconds converts the charge and dynamic activity times,
        // while group times below are used unchanged.
        TimeSpan ts = DateTime.Now - DateTime.UtcNow;

        //初始化充值活动
        for (int i = 0, icount = m_listChargeActivity.Count; i < icount; ++i)
        {
            ChargeActivity chargeAct = m_listChargeActivity[i];
            // Only charge activities of type 15 get a display entry, the reverse of
            // getChargeActiviyCount.
            if (chargeAct.m_iType != 15)
            {
                continue;
            }
            if (chargeAct.m_iCount >= chargeAct.m_iMaxCount)
            {//在时间内的活动，如果次数已经结束则退出。
                continue;
            }
            // Charge activities claimed by a group are shown through that group instead.
            if (m_listChargeIndex.Contains(chargeAct.m_iIndex) == true)
            {
                continue;
            }
            var title = string.Empty;
            var icon = string.Empty;
            string iconTemp=null;
            var start = chargeAct.m_tStartTime.AddSeconds(ts.TotalSeconds);
            var end = chargeAct.m_tEndTime.AddSeconds(ts.TotalSeconds);
            var content = string.Empty;
            
            // Title and icon come from row 0 of the type's info table; when the type has no row
            // both stay empty. Content is always empty for charge entries.
            if (CommonData.Instance.mActivityInfo.HasKey(chargeAct.m_iType))
            {
                title = Localization.Get(CommonData.Instance.mActivityInfo.GetValue<string>(chargeAct.m_iType, 0, "Title"));
                icon = CommonData.Instance.mActivityInfo.GetValue<string>(chargeAct.m_iType, 0, "Icon");
            }
            iconTemp = icon;
            var actInfo = new ActivityInfo(title, iconTemp, start, end, content, false);
            actInfo.chargeActivity = chargeAct;
            m_ActivityInfoList.Add(actInfo);
        }

        //初始化活动
        for (int i = 0, imax = m_listDBActivity.Count; i < imax; ++i)
        {
            Activity mActivity = m_listDBActivity[i];
            // Shop and scene-change activities get no entry, and those in a group's ActivityList
            // are skipped as in the charge loop. Static activities are not listed here at all.
            if (mActivity.m_iType == (int)ActivityType.ActivityShop || mActivity.m_iType == (int)ActivityType.ChangeScene)
                continue;
            if (m_listActivityIndex.Contains(mActivity.m_iIndex) == true)
            {
                continue;
            }

            var title = string.Empty;
            var icon = string.Empty;
            var page = string.Empty;
            var start = mActivity.m_tStartTime.AddSeconds(ts.TotalSeconds);
            var end = mActivity.m_tEndTime.AddSeconds(ts.TotalSeconds);
            var content = string.Empty;

            int activityIndex = -1;
            // A row whose Param2 differs sets activityIndex only while no Param2 match is held, so
            // it stays -1 only when the type has no rows. A row matching both Param2 and a non-zero
            // Param stops the scan; otherwise the last matching row wins, or the last row when none
            // match. int.Parse throws on a non-numeric Param.
            for (int j = 0, jmax = CommonData.Instance.mActivityInfo.GetIDCount(mActivity.m_iType); j < jmax; j++)
            {
                if (mActivity.m_iParam2.ToString() == CommonData.Instance.mActivityInfo.GetValue<string>(mActivity.m_iType, j, "Param2"))
                {
                    var param = CommonData.Instance.mActivityInfo.GetValue<string>(mActivity.m_iType, j, "Param");
                    if (param != string.Empty && param != "0")
                    {
                        if (mActivity.m_iParam == int.Parse(param))
                        {
                            activityIndex = j;
                            break;
                        }
                    }
                    else
                    {
                        activityIndex = j;
                    }
                }
                else if (activityIndex == -1 || mActivity.m_iParam2.ToString() != CommonData.Instance.mActivityInfo.GetValue<string>(mActivity.m_iType, activityIndex, "Param2"))
                {
                    activityIndex = j;
                }
            }

            // With no table row, title, icon and content stay empty, but the entry is still added.
            if (activityIndex != -1)
            {
                title = Localization.Get(CommonData.Instance.mActivityInfo.GetValue<string>(mActivity.m_iType, activityIndex, "Title"));
                icon = CommonData.Instance.mActivityInfo.GetValue<string>(mActivity.m_iType, activityIndex, "Icon");
                // Content is the localized template with %Value filled in by getContent.
                content = getContent(mActivity, Localization.Get(CommonData.Instance.mActivityInfo.GetValue<string>(mActivity.m_iType, activityIndex, "Content")));
            }
            page = icon;
            var actInfo = new ActivityInfo(title, page, start, end, content, false);
            actInfo.activity = mActivity;
            m_ActivityInfoList.Add(actInfo);
        }

        //初始化活动组
        for (int i = 0, imax = m_listActivityGroup.Count; i < imax; ++i)
        {
            var mGroup = m_listActivityGroup[i];

            var title = mGroup.m_sTitle;
            var icon = mGroup.m_sIcon;
            var start = mGroup.m_tStartTime;
            var end = mGroup.m_tEndTime;
            var content = mGroup.m_sContent;

            // The last argument marks group entries, which carry no activity or charge reference.
            var actInfo = new ActivityInfo(title, icon, start, end, content, true);
            m_ActivityInfoList.Add(actInfo);
        }

    }

    /// <summary>
    /// Picks a rendering from the activity's type and Param2 and returns an empty string for any
    /// combination not listed, such as Gacha with Param2 7 or ActivityShop. E.g. a Store activity
    /// with Param2 3 and value 80 is a discount shown as 20.
    /// </summary>
    private string getContent(Activity a,string content)
    {
        string s = string.Empty;
        switch ((ActivityType)a.m_iType)
        {
            case ActivityType.Gacha:
                switch (a.m_iParam2)
                {
                    case 1:
                        s = pathContent(contentType.Quality_UP, content, a.m_iValue);
                        break;
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                        s = pathContent(contentType.Increase, content, a.m_iValue);
                        break;
                    default:

                        break;
                }
                break;
            case ActivityType.BattleNormal:
            case ActivityType.BattleElite:
            case ActivityType.BattleCave:
            case ActivityType.BattleExpedition:
                switch (a.m_iParam2)
                {
                    case 1:
                    case 2:
                        s = pathContent(contentType.Quality_UP, content, a.m_iValue);
                        break;
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                        s = pathContent(contentType.Increase, content, a.m_iValue);
                        break;
                    case 11:
                        s = pathContent(contentType.Increase, content, a.m_iValue);
                        break;
                    default:
                        break;
                }
                break;
            case ActivityType.Store:
                switch (a.m_iParam2)
                {
                    case 1:
                    case 2:
                        s = pathContent(contentType.Quality_UP, content, a.m_iValue);
                        break;
                    case 3:
                        s = pathContent(contentType.Discount, content, a.m_iValue);
                        break;
                    default:
                        break;
                }               
                break;
            case ActivityType.PVP:
                s = pathContent(contentType.Increase, content, a.m_iValue);
                break;
            case ActivityType.Guild:
                s = pathContent(contentType.Increase, content, a.m_iValue);
                break;
            case ActivityType.Enchance:
                switch (a.m_iParam2)
                {
                    case 0:
                        s = pathContent(contentType.Increase,content,a.m_iValue);
                        break;
                    case 1:
                    case 2:
                        s = pathContent(contentType.Discount, content, a.m_iValue);
                        break;
                    default:

                        break;
                }
              
                break;
            case ActivityType.Stamina:
                s = pathContent(contentType.Increase, content, a.m_iValue);
                break;
            case ActivityType.LevelUP:
                // LevelUP and PassStage put Param2 into %Value, as a number or as a level name
                // from CommonData.
                s = content.Replace("%Value", a.m_iParam2.ToString());
                break;
            case ActivityType.PassStage:
                s = content.Replace("%Value", CommonData.Instance.getSimpleLevelName(a.m_iParam2, true));
                break;
            case ActivityType.Festival:
                s = content;
                break;
            default:
                break;
        }

        return s;
    }

    /// <summary>
    /// Builds the five quality names on each call. Quality_UP needs a value from 1 to 5, and any
    /// other value throws KeyNotFoundException. Discount turns the stored percentage into the
    /// amount off, e.g. 75 becomes 25.
    /// </summary>
    private string pathContent(contentType type,string content,int value)
    {
        var s = string.Empty;
        Dictionary<int,string> qualityValue = new Dictionary<int,string>();
        qualityValue.Add(1, Localization.Get("UI172001"));
        qualityValue.Add(2, Localization.Get("UI172002"));
        qualityValue.Add(3, Localization.Get("UI172003"));
        qualityValue.Add(4, Localization.Get("UI172004"));
        qualityValue.Add(5, Localization.Get("UI172005"));
        switch (type)
        {
            case contentType.Discount:
                s = content.Replace("%Value", (100 - value).ToString());
                break;
            case contentType.Quality_UP:
                s = content.Replace("%Value", (qualityValue[value]));
                break;
            case contentType.Increase:
                s = content.Replace("%Value", value.ToString());
                break;
            default:
                break;
        }
        return s;
    }

    /// <summary>
    /// 充值活动条数
    /// </summary>
    public int getChargeActiviyCount()
    {
        int iCount = 0;
        for (int i = 0, imax = m_listChargeActivity.Count; i < imax; ++i)
        {

            // Counts active charge activities other than type 15, which setActivityInfo displays
            // on their own.
            if (m_listChargeActivity[i].m_iType == 15)
                continue;
            if (m_listChargeActivity[i].IsActive)
            {
                iCount++;
            }
        }
        return iCount;
    }

}
