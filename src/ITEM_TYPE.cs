/// <summary>
/// Quest target kinds (QuestData.Condition.m_iType) that Quest.IsQuestFinish treats apart: a
/// battle report rank is done when at or under the target (QuestType.ArenaBestRank).
/// </summary>
public enum ITEM_TYPE
{
    TYPE_BATTLEREPORT = 20,
}
