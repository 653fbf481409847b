/// <summary>
/// Which rule UIRelicRule shows: the relic rule, or the rune rule.
/// </summary>
public enum RuleEnum
{
    Relic = 0,
    Rune,
}
