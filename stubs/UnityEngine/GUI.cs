// Stand-in for UnityEngine.GUI (immediate-mode GUI): state is kept, nothing is drawn and no control is ever pressed.
using System;

namespace UnityEngine
{
    public static class GUI
    {
        private static GUISkin s_skin;
        private static string s_nextControlName;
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
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }

        public static void DrawTexture(Rect position, Texture image)
        {
        }

        // Nothing is shown, so nothing is clicked.
        public static bool Button(Rect position, string text)
        {
            return false;
        }

        public static void SetNextControlName(string name)
        {
            s_nextControlName = name;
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

        // The window is not drawn; its function is not called and its rect is given back.
        public static Rect ModalWindow(int id, Rect clientRect, GUI.WindowFunction func, string text)
        {
            return clientRect;
        }

        public static void DragWindow()
        {
        }

        public delegate void WindowFunction(int id);
    }
}
