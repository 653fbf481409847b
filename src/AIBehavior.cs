/// <summary>
/// A row of the ai_behavior table: when a monster uses a skill, how often, and when it backs off.
/// Its condition (Condition, ConditionValue): 0 always; 1 its HP percent at or under the value;
/// 2 the target within the value's distance; 3 only as the AI's first behaviour; 4 once the AI
/// has run the value's seconds; 5 (checked every time) the damage taken since the last time
/// reaching the value's percent of its max HP; 6 (checked every time) every value's seconds.
/// </summary>
public class AIBehavior
{
    public enum ECondition
    {
        Always,
        HPUnder,
        InDistance,
        First,
        AfterTime,
        DamageTaken,
        EveryTime
    }

    public int m_iSkillID;
    public float m_fAttackRangeParam;
    public float m_fCDTime;
    public float m_fGoBack;
    public int m_iGoBackRate;
    public bool IsEveryTime;
    public ECondition m_eCondition;
    public float m_fConditionValue;

    public AIBehavior(int behaviorID)
    {
        GUtTableKey1<int> table = CommonData.Instance.mAIBehaviorTable;
        m_iSkillID = table.GetValue<int>(behaviorID, "SkillID", 0);
        m_fAttackRangeParam = table.GetValue<float>(behaviorID, "AttackRange", 0f);
        m_fCDTime = table.GetValue<float>(behaviorID, "CD", 0f);
        m_fGoBack = table.GetValue<float>(behaviorID, "GoBack", 0f);
        m_iGoBackRate = table.GetValue<int>(behaviorID, "GoBackRate", 0);
        m_eCondition = (ECondition)table.GetValue<int>(behaviorID, "Condition", 0);
        m_fConditionValue = table.GetValue<float>(behaviorID, "ConditionValue", 0f);
        IsEveryTime = m_eCondition == ECondition.DamageTaken || m_eCondition == ECondition.EveryTime;
    }

    /// <summary>
    /// True when the HP rate, the distance to the target and the time since the AI started meet
    /// this behaviour's condition.
    /// </summary>
    public bool CheckCondition(int hpRate, float distance, bool isFirst, float aiTime)
    {
        switch (m_eCondition)
        {
            case ECondition.Always:
                return true;
            case ECondition.HPUnder:
                return hpRate <= m_fConditionValue;
            case ECondition.InDistance:
                return distance <= m_fConditionValue;
            case ECondition.First:
                return isFirst;
            case ECondition.AfterTime:
                return aiTime >= m_fConditionValue;
            default:
                return false;
        }
    }

    /// <summary>
    /// For behaviours checked every time: true when the damage taken since the last check, against
    /// max HP, or the timer, meets the condition; what met it starts counting again.
    /// </summary>
    public bool CheckEveryTimeCondition(ref int additiveDamage, int maxHP, ref float timer, ref bool isCompare)
    {
        isCompare = true;
        if (m_eCondition == ECondition.DamageTaken)
        {
            if (maxHP > 0 && additiveDamage * 100f / maxHP >= m_fConditionValue)
            {
                additiveDamage = 0;
                return true;
            }
            return false;
        }
        if (m_eCondition == ECondition.EveryTime && timer >= m_fConditionValue)
        {
            timer = 0f;
            return true;
        }
        return false;
    }
}
