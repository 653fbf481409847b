// Stand-in for UnityEngine.Input: no keyboard, mouse, joystick or touch screen is ever present, so nothing is pressed.

namespace UnityEngine
{
    public static class Input
    {
        public static bool anyKey
        {
            get { return false; }
        }

        public static bool anyKeyDown
        {
            get { return false; }
        }

        public static bool touchSupported
        {
            get { return false; }
        }

        public static int touchCount
        {
            get { return 0; }
        }

        public static Touch[] touches
        {
            get { return new Touch[0]; }
        }

        public static bool GetKey(KeyCode key)
        {
            return false;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }

        public static bool GetKeyDown(string name)
        {
            return false;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return false;
        }

        public static bool GetButtonDown(string buttonName)
        {
            return false;
        }

        public static bool GetButtonUp(string buttonName)
        {
            return false;
        }

        public static bool GetMouseButton(int button)
        {
            return false;
        }

        public static string[] GetJoystickNames()
        {
            return new string[0];
        }
    }
}
