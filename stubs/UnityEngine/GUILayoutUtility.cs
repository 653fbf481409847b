// Stand-in for UnityEngine.GUILayoutUtility: nothing is laid out here.

namespace UnityEngine
{
    public static class GUILayoutUtility
    {
        // With no layout pass, the answer is the one Unity gives before layout: a 1x1 rect at the origin.
        public static Rect GetLastRect()
        {
            return new Rect(0f, 0f, 1f, 1f);
        }
    }
}
