/// <summary>
/// Kind of a guild talk line.
/// </summary>
public enum TalkType
{
    Talk,
    GiveChip,
}
