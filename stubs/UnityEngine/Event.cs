// Stand-in for UnityEngine.Event: an IMGUI event. Set to the event of each pass while the engine's IMGUI passes call OnGUI, null outside them, as in Unity.

namespace UnityEngine
{
    public class Event
    {
        public static Event current { get; set; }

        public EventType type { get; set; }

        public KeyCode keyCode { get; set; }

        public char character { get; set; }

        public bool alt { get; set; }

        public Vector2 mousePosition { get; set; }

        // Marks the event used: later controls see it as Used.
        public void Use()
        {
            type = EventType.Used;
        }
    }
}
