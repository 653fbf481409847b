using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One guild dungeon of the guild instance list: its open state, start time, points and entry
/// limit. Buying the dungeon hands the server's new instance list to updateInstanceList through
/// updatelist.
/// </summary>
public class UIBattleGuildSlot : MonoBehaviour
{
    public UIPanel panel2;
    public UIPanel panel3;
    public GameObject _hint;

    public int LevelID = 0;

    /// <summary>
    /// Instance list of the last buy answer, read by updateInstanceList.
    /// </summary>
    public List<object> updatelist = new List<object>();

    public System.Action updateInstanceList;

    private int m_iState = 0;
    private DateTime m_StartTime;
    private int m_iPoint = 0;
    private int m_iLimit = 0;
    private List<object> m_listImfor = new List<object>();

    /// <summary>
    /// The slot's row is the guild instance row (UIGuildInstanceList) on the same prefab: its
    /// buttons buy, reset or open the dungeon, and a buy or reset hands the new list on here.
    /// </summary>
    public void SettingUI(int state, DateTime startTime, int point, int levelID, int limit)
    {
        m_iState = state;
        m_StartTime = startTime;
        m_iPoint = point;
        LevelID = levelID;
        m_iLimit = limit;
        UIGuildInstanceList row = GetComponent<UIGuildInstanceList>();
        // A buy (_openinstance) or a reset (_updateInstanceList) answers with the new list.
        row._openinstance = () =>
        {
            updatelist = row._instancelist;
            updateInstanceList();
        };
        row._updateInstanceList = row._openinstance;
        row.SettingUI(state, startTime, point, levelID, panel2.depth);
        checkhint();
    }

    public void GetImfor(List<object> imfor)
    {
        m_listImfor = imfor;
        GetComponent<UIGuildInstanceList>().GetImfor(imfor);
    }

    /// <summary>
    /// The red dot: the dungeon is open in the guild's schedule and drops an item better than the
    /// player's (GuildManager.CheckHint).
    /// </summary>
    public void checkhint()
    {
        _hint.SetActiveSafe(Singleton<MainPlayer>.Instance.GuildInformation.CheckHint(LevelID));
    }
}
