/// <summary>
/// Kinds of a guild talk line, as TalkData.Type holds them: 0 a chat line, 1 a chip gift entry.
/// </summary>
public static class TalkType
{
    public const int Talk = 0;
    public const int GiveChip = 1;
}
