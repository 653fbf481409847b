// Stand-in for UnityEngine.KeyCode: the keys that the game names, with Unity's values.

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        Return = 13,
        Escape = 27,
        LeftBracket = 91,
        Backslash = 92,
        RightBracket = 93,
        L = 108,
        P = 112,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        F13 = 294,
        RightControl = 305
    }
}
