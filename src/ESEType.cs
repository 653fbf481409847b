/// <summary>
/// Two modes, Once and Loop; Once is 0 and the default.
/// </summary>
public enum ESEType
{
    Once,
    Loop
}
