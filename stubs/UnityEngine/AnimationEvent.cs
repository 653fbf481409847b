// Stand-in for UnityEngine.AnimationEvent: a function to call at a time of a clip, with its parameters.

namespace UnityEngine
{
    public class AnimationEvent
    {
        public string functionName { get; set; } = string.Empty;

        public float time { get; set; }

        public float floatParameter { get; set; }

        public int intParameter { get; set; }

        public string stringParameter { get; set; } = string.Empty;
    }
}
