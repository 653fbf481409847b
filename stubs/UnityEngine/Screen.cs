// Stand-in for UnityEngine.Screen: the size of a screen that is never shown (1280x720 unless the start sets it).

namespace UnityEngine
{
    public static class Screen
    {
        private static int s_width = 1280;
        private static int s_height = 720;

        public static int width
        {
            get { return s_width; }
        }

        public static int height
        {
            get { return s_height; }
        }

        // A desktop monitor's dots per inch.
        public static float dpi
        {
            get { return 96f; }
        }
    }
}
