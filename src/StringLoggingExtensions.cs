/// <summary>
/// Colours log text with rich-text tags.
/// </summary>
public static class StringLoggingExtensions
{
    public enum Colors
    {
        cyan,
        magenta,
    }

    public static string Colored(this string message, Colors color)
    {
        return string.Format("<color={0}>{1}</color>", color, message);
    }
}
