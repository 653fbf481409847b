// Stand-in for UnityEngine.QualitySettings: the chosen quality level and settings, kept; nothing is drawn.

namespace UnityEngine
{
    public static class QualitySettings
    {
        // Unity's default levels: Fastest, Fast, Simple, Good, Beautiful, Fantastic.
        private const int LevelCount = 6;
        private static int s_level = 3;

        public static float shadowDistance { get; set; } = 150f;

        public static int masterTextureLimit { get; set; }

        public static int GetQualityLevel()
        {
            return s_level;
        }

        public static void SetQualityLevel(int index)
        {
            s_level = Mathf.Clamp(index, 0, LevelCount - 1);
        }
    }
}
