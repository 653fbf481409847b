// Stand-in for UnityEngine.Touch: one finger on the screen (none are ever present here).

namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position { get; set; }

        public Vector2 deltaPosition { get; set; }

        public TouchPhase phase { get; set; }
    }
}
