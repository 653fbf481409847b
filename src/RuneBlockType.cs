/// <summary>
/// What UIBlock_Rune shows: a button or the attribute comparison.
/// </summary>
public enum RuneBlockType
{
    Button,
    Attr,
}
