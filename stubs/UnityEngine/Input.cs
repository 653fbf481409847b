// Stand-in for UnityEngine.Input: no mouse, joystick or touch screen is ever present; a key is pressed only when the host
// releases one (Release), for the next frame.

namespace UnityEngine
{
    public static class Input
    {
        private static KeyCode s_released = KeyCode.None;
        private static int s_releasedFrame = -1;

        // Not a Unity API: the key goes down and up in the next frame.
        public static void Release(KeyCode key)
        {
            s_released = key;
            s_releasedFrame = Time.frameCount + 1;
        }

        // Not a Unity API: a reset engine (tests) has no key pending.
        internal static void Reset()
        {
            s_released = KeyCode.None;
            s_releasedFrame = -1;
        }

        // Not a Unity API: the key going down and up in this frame, else None (the IMGUI passes hand it to OnGUI).
        internal static KeyCode released
        {
            get { return Time.frameCount == s_releasedFrame ? s_released : KeyCode.None; }
        }

        private static bool Released(KeyCode key)
        {
            return key == s_released && Time.frameCount == s_releasedFrame;
        }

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
            return Released(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return Released(key);
        }

        public static bool GetKeyDown(string name)
        {
            // A key's name, as Unity names the keys ("l", "space"), is its KeyCode's.
            KeyCode key;
            return System.Enum.TryParse(name, true, out key) && Released(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return Released(key);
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
