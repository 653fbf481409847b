/// <summary>
/// Quest target item kinds (QuestData.Condition.m_iType).
/// </summary>
public enum ITEM_TYPE
{
    TYPE_BATTLEREPORT,
}
