/// <summary>
/// Text helpers shared by UI pieces.
/// </summary>
public static class UIGeneral
{
    /// <summary>
    /// The localized format string of a numeric text ID, ready for string.Format.
    /// </summary>
    public static string FormatString(int id)
    {
        return Localization.Get(id.ToString());
    }
}
