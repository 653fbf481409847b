// Stand-in for UnityEngine.GUILayout (immediate-mode GUI with automatic layout): controls are recorded and pressed through GUIInput; layout passes through.

namespace UnityEngine
{
    /// <summary>
    /// Every GUILayoutOption and GUIStyle argument is ignored by the controls here, so Width,
    /// Height and the rest only build values that nothing reads, while Unity sizes and styles
    /// controls by them.
    /// </summary>
    public static class GUILayout
    {
        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption(GUILayoutOption.Type.Width, width);
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption(GUILayoutOption.Type.Height, height);
        }

        public static GUILayoutOption MinWidth(float minWidth)
        {
            return new GUILayoutOption(GUILayoutOption.Type.MinWidth, minWidth);
        }

        public static GUILayoutOption MaxWidth(float maxWidth)
        {
            return new GUILayoutOption(GUILayoutOption.Type.MaxWidth, maxWidth);
        }

        public static GUILayoutOption MinHeight(float minHeight)
        {
            return new GUILayoutOption(GUILayoutOption.Type.MinHeight, minHeight);
        }

        public static GUILayoutOption MaxHeight(float maxHeight)
        {
            return new GUILayoutOption(GUILayoutOption.Type.MaxHeight, maxHeight);
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            GUIInput.Label(text);
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUIInput.Label(text);
        }

        /// <summary>
        /// Only the content's text is recorded; its image and tooltip are dropped, unlike in Unity.
        /// </summary>
        public static void Label(GUIContent content, params GUILayoutOption[] options)
        {
            GUIInput.Label(content.text);
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return GUIInput.Button(text);
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUIInput.Button(text);
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            return GUIInput.Toggle(value, text);
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            return GUIInput.TextField(text);
        }

        public static string TextArea(string text, params GUILayoutOption[] options)
        {
            return GUIInput.TextField(text);
        }

        public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUIInput.TextField(text);
        }

        public static void Space(float pixels)
        {
        }

        public static void FlexibleSpace()
        {
        }

        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        /// <summary>
        /// Layout groups do nothing here, so an unmatched Begin or End gives no error, unlike
        /// Unity, where unbalanced groups raise layout errors.
        /// </summary>
        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void BeginVertical(string style, params GUILayoutOption[] options)
        {
        }

        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        /// <summary>
        /// The position always comes back unchanged, whereas Unity returns it moved by the user's
        /// scrolling.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }

        // The window's title and contents are drawn in place; its rect is given back.
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            GUIInput.Label(text);
            func(id);
            return screenRect;
        }
    }
}
