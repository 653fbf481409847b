/// <summary>
/// A row of the ai_behavior table: when a monster uses a skill, how often, and when it backs off.
/// </summary>
public class AIBehavior
{
    public int m_iSkillID;
    public float m_fAttackRangeParam;
    public float m_fCDTime;
    public float m_fGoBack;
    public int m_iGoBackRate;
    public bool IsEveryTime;

    public AIBehavior(int behaviorID)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// True when the HP rate, the distance to the target and the time since the AI started meet
    /// this behaviour's condition.
    /// </summary>
    public bool CheckCondition(int hpRate, float distance, bool isFirst, float aiTime)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// For behaviours checked every time: true when the damage taken since the last check, against
    /// max HP, or the timer, meets the condition.
    /// </summary>
    public bool CheckEveryTimeCondition(ref int additiveDamage, int maxHP, ref float timer, ref bool isCompare)
    {
        throw new System.NotImplementedException();
    }
}
