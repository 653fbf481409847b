// Stand-in for UnityEngine.GUIContent: the text of an IMGUI control.

namespace UnityEngine
{
    public class GUIContent
    {
        public GUIContent(string text)
        {
            this.text = text;
        }

        public string text { get; set; }
    }
}
