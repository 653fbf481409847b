/*
 * Builds quest definitions from the quest table and pairs them with a player's progress. QuestData
 * reads one row by id, collecting appear and target conditions from numbered column triples; Quest
 * holds a progress list, one slot per target, and judges completion against those targets. A
 * progress value of -1 anywhere marks the quest closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestData
{
    public enum Guide
    {
        None,
        Gacha,
        GoldHand,
        Stage,
        Arena,
        Hero,
        Enchance,
        BuyStamina,
        EliteStage,
        Cave,
        Trial,
        Expedition,
        Guild,
        ARAMStory,
        Charge,
        Endless,
        ActivityQuest,
        Gift,
        BlackShop,
    };

    public string m_sIconName = string.Empty;
    public string m_sNameID = string.Empty;
    public string m_sTipID = string.Empty;
    public int m_sPriorityDaily;
  	public int m_sPriorityNormal;
    public int m_sMissionType;
    public int m_iResetType;
    public List<Condition> m_Appear = new List<Condition>();
    public List<Condition> m_Target = new List<Condition>();
    public int m_iRewardID;
    public Guide m_GuideType;
    public int m_iGuideValue;
    public string m_sVersion = string.Empty;

    /// <summary>
    /// Quest record types of the relic events, as QuestType numbers them.
    /// </summary>
    public static class CEvent
    {
        public const int Relics_levelup = (int)QuestType.relicLevel;
        public const int Relics_starup = (int)QuestType.relicStar;
    }

    public class Condition
    {
        public int m_iType;//条件类型
        public int m_iParam;//条件参数
        public int m_iValue;//条件值

        public Condition(int type, int param, int value)
        {
            m_iType = type;
            m_iParam = param;
            m_iValue = value;
        }

        /// <summary>
        /// Empty strings become 0; any other text goes through int.Parse and must be a whole
        /// number.
        /// </summary>
        public Condition(string type, string param, string value)
        {
            m_iType = type != string.Empty ? int.Parse(type) : 0;
            m_iParam = param != string.Empty ? int.Parse(param) : 0;
            m_iValue = value != string.Empty ? int.Parse(value) : 0;
        }
    }

    public QuestData(int id)
    {
        GUtTableKey1<int> tTable = CommonData.Instance.mQuestTable;
        m_sIconName = tTable.GetValue<string>(id, "Icon", null);
        m_sNameID = tTable.GetValue<string>(id, "NameID", null);
        m_sTipID = tTable.GetValue<string>(id, "ContentID", null);
        m_sPriorityDaily = tTable.GetValue<int>(id, "Priority", 0);
        m_sPriorityNormal = tTable.GetValue<int>(id, "Priority", 0);
        m_sMissionType = tTable.GetValue<int>(id, "ResetType", 0);
        m_iResetType = CommonData.Instance.mQuestTable.GetValue<int>(id, "ResetType", 0);
        // HasLabel checks that a column exists in the table, not that this row fills it, so
        // triples are read from 1 upward until the first missing column and empty cells come back
        // as 0. Example: TargetType1 to TargetType3 columns give three conditions even if the row
        // uses only one.
        int nIndex = 1;
        //读取任务出现值
        while (tTable.HasLabel("AppearType" + nIndex.ToString()) && tTable.HasLabel("AppearParam" + nIndex.ToString()) && tTable.HasLabel("AppearValue" + nIndex.ToString()))
        {
            m_Appear.Add(new Condition(tTable.GetValue<int>(id, "AppearType" + nIndex.ToString(), 0), tTable.GetValue<int>(id, "AppearParam" + nIndex.ToString(), 0), tTable.GetValue<int>(id, "AppearValue" + nIndex.ToString(), 0)));
            nIndex++;
        }
        nIndex = 1;
        // Same column rule as the appear loop; unused target slots come back as type 0, which
        // IsQuestFinish skips.
        while (tTable.HasLabel("TargetType" + nIndex.ToString()) && tTable.HasLabel("TargetParam" + nIndex.ToString()) && tTable.HasLabel("TargetValue" + nIndex.ToString()))
        {
            m_Target.Add(new Condition(tTable.GetValue<int>(id, "TargetType" + nIndex.ToString(), 0), tTable.GetValue<int>(id, "TargetParam" + nIndex.ToString(), 0), tTable.GetValue<int>(id, "TargetValue" + nIndex.ToString(), 0)));
            nIndex++;
        }

        int nVersion = tTable.GetValue<int>(id, "Version", 0);
        m_iRewardID = tTable.GetValue<int>(id, "RewardID", 0);
        m_GuideType = (Guide)tTable.GetValue<int>(id, "GuideType", 0);
        m_iGuideValue = tTable.GetValue<int>(id, "GuideValue", 0);
        m_sVersion = tTable.GetValue<string>(id, "Version", null);
    }
}

public class Quest
{
    public int m_iID;
    public List<int> m_Progress = new List<int>();
    public int m_iFinishTime = 0;
    public int m_iDailyFinishTime = 0;
    public QuestData m_QuestData;
    /// <summary>
    /// progress is stored by reference, so the zero padding below extends the caller's list.
    /// </summary>
    public Quest(int id, List<int> progress, int finish, int daily)
    {
        m_iID = id;
        m_Progress = progress;
        m_iFinishTime = finish;
        m_iDailyFinishTime = daily;
        m_QuestData = new QuestData(id);
        for (int i = 0; i <= m_QuestData.m_Target.Count - m_Progress.Count; i++ )
        {
            m_Progress.Add(0);
        }
    }

    /// <summary>
    /// Targets of type 0 are skipped, so an empty or all-zero target list counts as finished.
    /// Battle report targets pass only when progress is nonzero and not above the value: with value
    /// 3, progress 2 passes while 0 and 4 fail. Other targets pass once progress reaches the value.
    /// </summary>
    public bool IsQuestFinish()
    {
        for (int i = 0; i < m_QuestData.m_Target.Count; i++ )
        {
            if (m_QuestData.m_Target[i].m_iType == (int)ITEM_TYPE.TYPE_BATTLEREPORT)
            {
                if (i >= m_Progress.Count)
                    return false;

                if (m_Progress[i] > m_QuestData.m_Target[i].m_iValue || m_Progress[i] == 0)
                    return false;
            }
            else if (m_QuestData.m_Target[i].m_iType != 0)
            {
                if (i >= m_Progress.Count)
                    return false;

                if (m_Progress[i] < m_QuestData.m_Target[i].m_iValue)
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// A single -1 slot closes the quest whatever the other slots hold.
    /// </summary>
    public bool IsQuestClose()
    {
        foreach (int pro in m_Progress)
        {
            if (pro == -1)
                return true;
        }
        return false;
    }
}
