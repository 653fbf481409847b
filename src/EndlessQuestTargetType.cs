/// <summary>
/// Param of the endless dungeon quest record (QuestType.endlessDungeon).
/// </summary>
public enum EndlessQuestTargetType
{
    TargetType_0 = 0,
    TargetType_1 = 1,
    TargetType_2 = 2,
    TargetType_3 = 3,
    TargetType_4 = 4,
    TargetType_5 = 5,
}
