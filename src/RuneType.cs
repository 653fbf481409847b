/// <summary>
/// Mode of the rune slot menu.
/// </summary>
public enum RuneType
{
    Combine,
    UnEquip,
}
