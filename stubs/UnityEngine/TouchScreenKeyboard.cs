// Stand-in for UnityEngine.TouchScreenKeyboard: there is no on-screen keyboard here; Open gives one that is never shown.

namespace UnityEngine
{
    public class TouchScreenKeyboard
    {
        private TouchScreenKeyboard(string text)
        {
            this.text = text ?? string.Empty;
        }

        public static bool isSupported
        {
            get { return false; }
        }

        public static TouchScreenKeyboard Open(string text)
        {
            return new TouchScreenKeyboard(text);
        }

        public string text { get; set; }

        // Never shown, so never active, done or cancelled.
        public bool active
        {
            get { return false; }
        }

        public bool done
        {
            get { return false; }
        }

        public bool wasCanceled
        {
            get { return false; }
        }
    }
}
