// Stand-in for NGUI's NGUIText: the text-layout settings a label hands over, and the printed-size measure.
// Plain metrics: every visible character is fontSize wide and fontSize tall; colour and style tags take no room.
using System.Text.RegularExpressions;
using UnityEngine;

public static class NGUIText
{
    public enum Alignment
    {
        Automatic,
        Left,
        Center,
        Right,
        Justified,
    }

    private static readonly Regex s_Tags = new Regex(@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[bisuc]|/?sub|/?sup|url=[^\]]*|/url)\]");

    public static int fontSize = 16;
    public static float spacingX = 0f;
    public static float spacingY = 0f;
    // Width at which lines wrap; 0 or less means no wrapping.
    public static int rectWidth = 0;
    public static int rectHeight = 0;
    public static Alignment alignment = Alignment.Left;

    public static Vector2 CalculatePrintedSize(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return Vector2.zero;
        }
        string plain = s_Tags.Replace(text, string.Empty);
        float advance = fontSize + spacingX;
        int perLine = int.MaxValue;
        if (rectWidth > 0 && advance > 0f)
        {
            perLine = Mathf.Max(1, Mathf.FloorToInt((rectWidth + spacingX) / advance));
        }
        int lines = 0;
        int widest = 0;
        foreach (string line in plain.Split('\n'))
        {
            int len = line.Length;
            lines += len == 0 ? 1 : (len + perLine - 1) / perLine;
            widest = Mathf.Max(widest, Mathf.Min(len, perLine));
        }
        float width = widest > 0 ? widest * advance - spacingX : 0f;
        float height = lines * fontSize + (lines - 1) * spacingY;
        return new Vector2(width, height);
    }
}
