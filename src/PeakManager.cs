/*
 * Keeps the client-side state of a guild peak contest in sync with the server and sends its
 * requests. LoadMain fetches one snapshot and overwrites the sign-up flag, both sides'
 * per-position scores, the enemy guild details, the hero-per-position map and the hero record.
 * Callers read these public fields after the onFinished callback runs. SignUp, SetHero, Fight and
 * FightResult each post one request with a JSON body and then invoke their callback. Position keys
 * 0, 1 and 2 match the up, middle and down lists and scores throughout.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

public class PeakManager
{
    /// <summary>
    /// Snapshot of the opposing guild, written only by LoadMain; its name, icon, rank and count
    /// fields keep their earlier values when the response omits those keys.
    /// </summary>
    public class EnemyInfo
    {
        /// <summary>
        /// LoadMain sets this when no enemy server or guild is assigned and State is 1, and clears
        /// it whenever both enemy IDs are nonzero.
        /// </summary>
        public bool m_bExit = false;

        public string m_sServerName = string.Empty;

        public string m_sGuildName = string.Empty;

        public string m_sGuildIcon = string.Empty;

        public string m_sGuildRank = string.Empty;

        public int m_iGuildMemberCount = 0;

        /// <summary>
        /// Keys 0, 1 and 2 hold the enemy's up, middle and down scores; rebuilt only when a
        /// non-empty ServerName arrives.
        /// </summary>
        public Dictionary<int, int> m_PositionScore = new Dictionary<int, int>();
    }

    // 是否报名
    public bool m_bSignUp = false;

    // 敌方信息
    public EnemyInfo m_EnemyInfo = new EnemyInfo();

    // 我方得分信息
    public Dictionary<int, int> m_PositionScore = new Dictionary<int, int>();

    // 我方列表
    public Dictionary<int, List<int>> m_HeroPosition = new Dictionary<int, List<int>>();

    /// <summary>
    /// Hero IDs from the response's record array, kept in server order and replaced as a whole when
    /// that key is present.
    /// </summary>
    public List<int> m_HeroRecord = new List<int>();

    #region LoadMain
    /// <summary>
    /// onFinished runs whether or not the reply parsed to a map, so callers may still see the
    /// previous values.
    /// </summary>
    public void LoadMain(Action onFinished)
    {
        CUIWebService.RequestWithConnectUI("guild/peakmain", "{}", true, true, result =>
        {
            var jsonValue = result.jsonValue;
            var dict = jsonValue.GetMap();
            if(dict != null)
            {
                if (dict.ContainsKey("main"))
                {
                    var mainDict = dict["main"] as Dictionary<string, object>;

                    // A missing State counts as 0 for the enemy check below but leaves m_bSignUp
                    // unchanged; for example, State 2 gives m_bSignUp false, while State 0 or 1
                    // gives true.
                    int state = mainDict.ContainsKey("State") ? Convert.ToInt32(mainDict["State"]) : 0;
                    if(mainDict.ContainsKey("State"))
                    {
                        m_bSignUp = state != 2;
                    }

                    int enemyID = mainDict.ContainsKey("EnemyServerID") ? Convert.ToInt32(mainDict["EnemyServerID"]) : 0;
                    int enemyGuildID = mainDict.ContainsKey("EnemyGuildID") ? Convert.ToInt32(mainDict["EnemyGuildID"]) : 0;

                    // Example: enemy IDs 0 and 0 with State 1 set m_bExit true, and the same IDs
                    // with State 0 set it false.
                    m_EnemyInfo.m_bExit = enemyID == 0 && enemyGuildID == 0 && state == 1;
                    
                    // If exactly one ID is 0, neither this branch nor the m_bExit case applies, so
                    // the old scores and enemy details remain.
                    if (enemyID != 0 && enemyGuildID != 0)
                    {
                        // Clearing first is required because Dictionary.Add throws on a key that
                        // already exists.
                        m_PositionScore.Clear();
                        m_PositionScore.Add(0, mainDict.ContainsKey("UpScore") ? Convert.ToInt32(mainDict["UpScore"]) : 0);
                        m_PositionScore.Add(1, mainDict.ContainsKey("MiddleScore") ? Convert.ToInt32(mainDict["MiddleScore"]) : 0);
                        m_PositionScore.Add(2, mainDict.ContainsKey("DownScore") ? Convert.ToInt32(mainDict["DownScore"]) : 0);

                        m_EnemyInfo.m_bExit = false;
                        m_EnemyInfo.m_sServerName = Convert.ToString(mainDict["ServerName"]);

                        // Enemy details and scores are refreshed only when a server name arrived;
                        // an empty name leaves the old enemy data in place even though m_bExit is
                        // already false.
                        if(!string.IsNullOrEmpty(m_EnemyInfo.m_sServerName))
                        {
                            if (mainDict.ContainsKey("EnemyName"))
                            {
                                m_EnemyInfo.m_sGuildName = Convert.ToString(mainDict["EnemyName"]);
                            }

                            if (mainDict.ContainsKey("EnemyIcon"))
                            {
                                m_EnemyInfo.m_sGuildIcon = Convert.ToString(mainDict["EnemyIcon"]);
                            }

                            if (mainDict.ContainsKey("EnemyRank"))
                            {
                                m_EnemyInfo.m_sGuildRank = Convert.ToString(mainDict["EnemyRank"]);
                            }

                            if (mainDict.ContainsKey("EnemyCount"))
                            {
                                m_EnemyInfo.m_iGuildMemberCount = Convert.ToInt32(mainDict["EnemyCount"]);
                            }

                            m_EnemyInfo.m_PositionScore.Clear();
                            m_EnemyInfo.m_PositionScore.Add(0, mainDict.ContainsKey("EnemyUpScore") ? Convert.ToInt32(mainDict["EnemyUpScore"]) : 0);
                            m_EnemyInfo.m_PositionScore.Add(1, mainDict.ContainsKey("EnemyMiddleScore") ? Convert.ToInt32(mainDict["EnemyMiddleScore"]) : 0);
                            m_EnemyInfo.m_PositionScore.Add(2, mainDict.ContainsKey("EnemyDownScore") ? Convert.ToInt32(mainDict["EnemyDownScore"]) : 0);
                        }
                    }
                }

                if (dict.ContainsKey("position"))
                {
                    // Cleared only when the key exists, so a reply without a position section
                    // keeps the last known lineup.
                    m_HeroPosition.Clear();
                    var positionDict = dict["position"] as Dictionary<string, object>;
                    foreach (KeyValuePair<string, object> item in positionDict)
                    {
                        // JSON object keys are strings, so "0" becomes position 0; Add throws if
                        // two keys parse to the same number, such as "1" and "01".
                        int key = int.Parse(item.Key);
                        var valueList = item.Value as List<object>;
                        // Capacity is preset to the list length, and each boxed element is
                        // converted with Convert.ToInt32.
                        m_HeroPosition.Add(key, new List<int>(valueList.Count));
                        for(int i = 0, imax = valueList.Count; i < imax; ++i)
                        {
                            m_HeroPosition[key].Add( Convert.ToInt32(valueList[i]));
                        }
                    }
                }

                if (dict.ContainsKey("record"))
                {
                    m_HeroRecord.Clear();
                    var recordList = dict["record"] as List<object>;
                    for(int i = 0, imax = recordList.Count; i < imax; ++i)
                    {
                        m_HeroRecord.Add(Convert.ToInt32(recordList[i]));
                    }
                }
            }

            if (onFinished != null)
            {
                onFinished();
            }
        });
    }
    #endregion

    #region SignUp
    /// <summary>
    /// 报名
    /// </summary>
    public void SignUp(Action onFinished)
    {
        // onFinished runs after the reply is handled, whether or not it parsed to a map.
        CUIWebService.RequestWithConnectUI("guild/peaksignup", "{}", true, true, result =>
        {
            var jsonValue = result.jsonValue;
            var dict = jsonValue.GetMap();
            if(dict != null)
            {
                // 体力
                if (dict.ContainsKey("Stamina"))
                {
                    int iStamina = Convert.ToInt32(dict["Stamina"]);
                }
            }

            if (onFinished != null)
            {
                onFinished();
            }
        });
    }
    #endregion

    #region SetHero
    /// <summary>
    /// 设置组队
    /// </summary>
    public void SetHero(List<int> upHeroList, List<int> middleHeroList, List<int> downHeroList, Action onFinished)
    {
        // Each lineup is serialized to a JSON array string first, so the body nests arrays as
        // string values; for example, upList [3,7] becomes "[3,7]" inside the outer object.
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add("upList", Json.Serialize(upHeroList));
        dict.Add("middleList", Json.Serialize(middleHeroList));
        dict.Add("downList", Json.Serialize(downHeroList));
        
        // The reply is not read; only the callback follows.
        CUIWebService.RequestWithConnectUI("guild/peakposition", Json.Serialize(dict), true, true, result =>
        {
            if (onFinished != null)
            {
                onFinished();
            }
        });

    }
    #endregion

    #region Fight
    public void Fight(int heroID, Action onFinished)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        // heroID is sent as a string value, so 42 becomes {"heroID":"42"}.
        dict.Add("heroID", heroID.ToString());

        CUIWebService.RequestWithConnectUI("guild/peakfighting", Json.Serialize(dict), true, true, result =>
        {
            var jsonValue = result.jsonValue;
            var json = jsonValue.GetMap();

            if (json != null)
            {
                if (json.ContainsKey("enemy"))
                {
                    // Each element of enemy is a map that may hold a Hero map and an OthreAttr
                    // map, and the elements are handled in list order.
                    var dictList = json["enemy"] as List<object>;
                    foreach (object item in dictList)
                    {
                        var itemDict = item as Dictionary<string, object>;

                        if (itemDict.ContainsKey("Hero"))
                        {
                            Hero hero = new Hero(itemDict["Hero"] as Dictionary<string, object>);
                        }

                        if (itemDict.ContainsKey("OthreAttr"))
                        {
                            var otherAttrDict = itemDict["OthreAttr"] as Dictionary<string, object>;
                            // The OthreAttr map is turned back into JSON text and written to the
                            // Unity console.
                            Debug.Log(Json.Serialize(otherAttrDict));
                        }
                    }
                }
            }

            if (onFinished != null)
            {
                onFinished();
            }

        });
    }

    /// <summary>
    /// 战斗结算
    /// </summary>
    /// <param name="heroID">英雄ID</param>
    /// <param name="score">分数</param>
    public void FightResult(int heroID, int score, Action onFinished)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add("heroID", heroID.ToString());
        // Both values go as strings, so hero 42 with score 1500 sends
        // {"heroID":"42","score":"1500"}.
        dict.Add("score", score.ToString());

        // The reply content is ignored, and onFinished runs once it returns.
        CUIWebService.RequestWithConnectUI("guild/peakresult", Json.Serialize(dict), true, true, result =>
        {
            if (onFinished != null)
            {
                onFinished();
            }
        });
    }
    #endregion
}
