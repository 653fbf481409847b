/// <summary>
/// Holds a single value, BlockNone, which is also the default.
/// </summary>
public enum GridBlockType
{
    BlockNone
}
