// Stand-in for UnityEngine.GUIStyleState: a GUIStyle's background and text colour in one state.

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Texture2D background { get; set; }

        public Color textColor { get; set; } = Color.black;

        internal GUIStyleState Clone()
        {
            return new GUIStyleState { background = background, textColor = textColor };
        }
    }
}
