// Stand-in for UnityEngine.GUIStyle: the look of an IMGUI control, kept; sizes are estimated from the font size.

namespace UnityEngine
{
    public class GUIStyle
    {
        // Unity's default font size when a style leaves it at 0.
        private const int DefaultFontSize = 13;

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            normal = other.normal.Clone();
            hover = other.hover.Clone();
            active = other.active.Clone();
            margin = other.margin.Clone();
            padding = other.padding.Clone();
            overflow = other.overflow.Clone();
            alignment = other.alignment;
            fontSize = other.fontSize;
            wordWrap = other.wordWrap;
        }

        public static GUIStyle none
        {
            get { return new GUIStyle(); }
        }

        public string name { get; set; } = string.Empty;

        public GUIStyleState normal { get; set; } = new GUIStyleState();

        public GUIStyleState hover { get; set; } = new GUIStyleState();

        public GUIStyleState active { get; set; } = new GUIStyleState();

        public RectOffset margin { get; set; } = new RectOffset();

        public RectOffset padding { get; set; } = new RectOffset();

        public RectOffset overflow { get; set; } = new RectOffset();

        public TextAnchor alignment { get; set; }

        public int fontSize { get; set; }

        public bool wordWrap { get; set; }

        private float CharWidth
        {
            get { return (fontSize > 0 ? fontSize : DefaultFontSize) * 0.6f; }
        }

        private float LineHeight
        {
            get { return (fontSize > 0 ? fontSize : DefaultFontSize) * 1.2f; }
        }

        // Estimated size of the content on one line per text line (no font is loaded here).
        public Vector2 CalcSize(GUIContent content)
        {
            string[] lines = (content.text ?? string.Empty).Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Mathf.Max(longest, line.Length);
            }
            return new Vector2(longest * CharWidth + padding.horizontal, lines.Length * LineHeight + padding.vertical);
        }

        // Estimated height of the content wrapped to the width.
        public float CalcHeight(GUIContent content, float width)
        {
            // Unity wraps by measured glyph widths, but here each character counts as fontSize ×
            // 0.6. At the default size of 13, a 100-wide area with no padding fits 12 characters,
            // and a 30-character line takes 3 lines, 46.8 high.
            float inner = width - padding.horizontal;
            int perLine = inner > CharWidth ? (int)(inner / CharWidth) : int.MaxValue;
            int lines = 0;
            foreach (string line in (content.text ?? string.Empty).Split('\n'))
            {
                lines += perLine == int.MaxValue ? 1 : Mathf.Max(1, (line.Length + perLine - 1) / perLine);
            }
            return lines * LineHeight + padding.vertical;
        }
    }
}
