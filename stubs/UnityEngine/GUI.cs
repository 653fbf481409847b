// Stand-in for UnityEngine.GUI (immediate-mode GUI): state is kept; controls are recorded and pressed through GUIInput.
using System;

namespace UnityEngine
{
    public static class GUI
    {
        private static GUISkin s_skin;
        private static string s_focusedControl = string.Empty;

        public static GUISkin skin
        {
            get { return s_skin ?? (s_skin = new GUISkin()); }
            set { s_skin = value; }
        }

        public static Color color { get; set; } = Color.white;

        public static Color backgroundColor { get; set; } = Color.white;

        public static int depth { get; set; }

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void Label(Rect position, string text)
        {
            GUIInput.Label(text);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            GUIInput.Label(text);
        }

        public static void DrawTexture(Rect position, Texture image)
        {
        }

        public static bool Button(Rect position, string text)
        {
            return GUIInput.Button(text);
        }

        public static void SetNextControlName(string name)
        {
            GUIInput.nextControlName = name;
        }

        // Focus moves only when asked; the name is kept so GetNameOfFocusedControl answers it.
        public static void FocusControl(string name)
        {
            s_focusedControl = name ?? string.Empty;
        }

        public static string GetNameOfFocusedControl()
        {
            return s_focusedControl;
        }

        // The window's title and contents are drawn in place; its rect is given back.
        public static Rect ModalWindow(int id, Rect clientRect, GUI.WindowFunction func, string text)
        {
            GUIInput.Label(text);
            func(id);
            return clientRect;
        }

        public static void DragWindow()
        {
        }

        public delegate void WindowFunction(int id);
    }
}
