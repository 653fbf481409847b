/// <summary>
/// QuestData.m_iResetType values.
/// </summary>
public enum eDailyResetType
{
    None = 0,
    Daily = 1,
}
