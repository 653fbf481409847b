/*
 * Loads this player's arena state from the "arena/getAram" web request into shared public fields,
 * which other code reads after the onLoaded callback runs. Each load clears both hero dictionaries
 * and rebuilds them from the "Hero" list, split by State. It also replaces the log and keeps only
 * the top three entries of each ranking. GetLevelList and GetOpenList pick out level IDs whose
 * first decimal digit is 6, and DateReset empties the hero dictionaries. AramHero turns a relative
 * unlock delay into an absolute UTC time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GLib;

public class AramManger
{
    public AramNormalInfo aramNormalInfo;
    /// <summary>
    /// Heroes whose server State is 0, keyed by HeroID; heroes with any other State go to
    /// aramGuildHeroDict.
    /// </summary>
    public Dictionary<int, AramHero> aramRankHeroDict = new Dictionary<int, AramHero>();
    public Dictionary<int, AramHero> aramGuildHeroDict = new Dictionary<int, AramHero>();
    public List<object> aramNormalLog = new List<object>();
    public List<object> aramNormalRanking = new List<object>();
    public List<object> aramGuildRanking = new List<object>();

    public void LoginAramInfo(System.Action onLoaded)
    {
        // Both hero dictionaries are cleared when the response arrives, not when the request is
        // sent, so they keep the old data while the request is pending.
        CUIWebService.RequestWithConnectUI("arena/getAram", "{}", true, Localization.Get("LS2006"), true, delegate (WebService.CWebServiceResult result) {
            // 清空
            aramRankHeroDict.Clear();
            aramGuildHeroDict.Clear();

            Dictionary<string, object> cur = result.jsonValue.GetMap();
            // 请求山海禁地信息
            if (cur.ContainsKey("Hero"))
            {
                var heroList = cur["Hero"] as List<object>;
                foreach (var item in heroList)
                {
                    var dict = item as Dictionary<string, object>;
                    // State is always passed as 1; the server's State only decides which
                    // dictionary the hero goes into. A HeroID that appears twice in one response
                    // makes Add throw, and onLoaded is then not reached.
                    AramHero aramHero = new AramHero(System.Convert.ToInt32(dict["HeroID"]), 1, System.Convert.ToInt32(dict["Value"]), 
                        System.Convert.ToInt32(dict["Count"]), System.Convert.ToInt32(dict["UnLockTime"]));
                    if (System.Convert.ToInt32(dict["State"]) == 0)
                    {
                        aramRankHeroDict.Add(aramHero.HeroID, aramHero);
                    }
                    else
                    {
                        aramGuildHeroDict.Add(aramHero.HeroID, aramHero);
                    }
                }
            }
            if (cur.ContainsKey("Log"))
            {
                // The server list replaces the field outright. If "Log" is missing, the previous
                // log is kept.
                aramNormalLog = cur["Log"] as List<object>;
            }
            // 排行榜信息
            if (cur.ContainsKey("AramRanking"))
            {
                // Each ranking is padded or cut to exactly three slots, with null for empty
                // places. For example, a two-entry list becomes [first, second, null]. If the key
                // is missing, the old ranking stays unchanged.
                aramNormalRanking.Clear();
                var rankList = cur["AramRanking"] as List<object>;
                if (rankList.Count > 0) aramNormalRanking.Add(rankList[0]); else aramNormalRanking.Add(null);
                if (rankList.Count > 1) aramNormalRanking.Add(rankList[1]); else aramNormalRanking.Add(null);
                if (rankList.Count > 2) aramNormalRanking.Add(rankList[2]); else aramNormalRanking.Add(null);
            }
            if (cur.ContainsKey("GuildRanking"))
            {
                aramGuildRanking.Clear();
                var rankList = cur["GuildRanking"] as List<object>;
                if (rankList.Count > 0) aramGuildRanking.Add(rankList[0]); else aramGuildRanking.Add(null);
                if (rankList.Count > 1) aramGuildRanking.Add(rankList[1]); else aramGuildRanking.Add(null);
                if (rankList.Count > 2) aramGuildRanking.Add(rankList[2]); else aramGuildRanking.Add(null);
            }
            if (onLoaded != null) onLoaded();
        });
    }

    public List<int> GetLevelList()
    {
        var list = new List<int>();
        foreach (int id in CommonData.Instance.mLevelTable.GetIDList())
        {
            string idStr = id.ToString();
            // Takes the first decimal digit of the ID. For example, 60203 gives "6" and is kept,
            // while 10203 gives 1 and is skipped.
            int headID = System.Convert.ToInt32(idStr.Substring(0, 1));
            if (headID == 6)
            {
                list.Add(id);
            }
        }
        return list;
    }

    public List<int> GetOpenList()
    {
        var list = new List<int>();
        foreach (int id in CommonData.Instance.mLevelTable.GetIDList())
        {
            string idStr = id.ToString();
            int headID = System.Convert.ToInt32(idStr.Substring(0, 1));
            // Same digit filter as GetLevelList, with the extra condition that the player has
            // opened the level.
            if (headID == 6 && Singleton<MainPlayer>.Instance.IsLevelOpen(id))
            {
                list.Add(id);
            }
        }
        return list;
    }

    /// <summary>
    /// Only the hero dictionaries are emptied; the log and rankings keep their last loaded values.
    /// </summary>
    public void DateReset()
    {
        aramGuildHeroDict.Clear();
        aramRankHeroDict.Clear();
    }
}

public class AramRank
{
    int rank;
    int point;
    string name;
    string icon;
    string icon_rank;
    public AramRank(int r,int p,string n, string i, string ir)
    {
        rank = r;
        point = p;
        name = n;
        icon = i;
        icon_rank = ir;
    }
}

public class AramHero
{
    public int state;
    public int HeroID;
    public int value;
    public int count;
    public DateTime UnLockTime;
    public int CDTime;

    public AramHero(int h, int s, int v, int c, int cds)
    {
        HeroID = h;
        state = s;
        value = v;
        count = c;
        // cds is a delay in seconds from now, stored as an absolute UTC instant. For example, cds
        // = 300 unlocks five minutes after construction.
        UnLockTime = System.DateTime.UtcNow.AddSeconds(cds); 
        // The per-hero cooldown comes from the "ARAMHeroCD" setting; int.Parse throws if that
        // setting is not an integer string.
        CDTime = int.Parse(CommonData.Instance.GetSetting("ARAMHeroCD"));
    }

    public long getSeconds()
    {
        // Seconds left until unlock, truncated toward zero. The result goes negative once
        // UnLockTime has passed.
        return (long)(UnLockTime - System.DateTime.UtcNow).TotalSeconds;
    }

    public long getTotalSeconds()
    {
        // Full cooldown scales with count. For example, CDTime 600 and count 3 give 1800 seconds.
        return CDTime * count;
    }
}

public class AramNormalInfo
{
    public int rank;
    public int point;
    public List<Dictionary<string, string>> bestRankList = new List<Dictionary<string, string>>();
    private DateTime CDTime;
    public AramNormalInfo(int r, int p, int t)
    {
        rank =r;
        point = p;
        // The cooldown end is taken in local time (DateTime.Now), while AramHero uses UTC.
        CDTime = DateTime.Now.AddSeconds(t);
    }
}

public class AramNormalLog
{
    private int level;
    private int state;
    private int rank;
    private string icon = string.Empty;
    private string name = string.Empty;
    private DateTime time = DateTime.UtcNow;
    /// <summary>
    /// Reads the keys level, win, rank, icon, name and time; a missing key throws
    /// KeyNotFoundException. The raw time value goes to GUtTime.CTimeToLocalTime, which writes into
    /// time by ref.
    /// </summary>
    public AramNormalLog(Dictionary<string, object> dict)
    {
        level = Convert.ToInt32(dict["level"]);
        state = Convert.ToInt32(dict["win"]);
        rank = Convert.ToInt32(dict["rank"]);
        icon = Convert.ToString(dict["icon"]);
        name = Convert.ToString(dict["name"]);
        GUtTime.CTimeToLocalTime(Convert.ToInt64(dict["time"]), ref time);
    }
}
