/// <summary>
/// Quest record types named by their number.
/// </summary>
public enum QuestTargetType
{
    TargetType_16 = 16,
}
