/// <summary>
/// Quest record types of MainPlayer.QuestAddRecord named by their task; the numbers are those of
/// QuestType (clears by level and by battle number, cave clears, expedition clears and best level).
/// </summary>
public enum TaskCondType
{
    TASKCOUND_TYPE_CLEAN_TARGET_TIMES = 15,
    TASKCOUND_TYPE_CLEAN_NUMBER_TIMES = 16,
    TASKCOUND_TYPE_KILL_EXPEDITION_TIMES = 29,
    TASKCOUND_TYPE_KILL_EXPEDITION_HIGHEST = 35,
    TASKCOUND_TYPE_KILL_CAVE_STAGEID = 38,
}
