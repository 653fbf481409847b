// Stand-in for UnityEngine.GUILayoutOption: one size constraint given to a GUILayout control.

namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal enum Type
        {
            Width,
            Height,
            MinWidth,
            MaxWidth,
            MinHeight,
            MaxHeight
        }

        internal readonly Type type;
        internal readonly float value;

        internal GUILayoutOption(Type type, float value)
        {
            this.type = type;
            this.value = value;
        }
    }
}
