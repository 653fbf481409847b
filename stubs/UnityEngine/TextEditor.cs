// Stand-in for UnityEngine.TextEditor: the cursor and selection of an IMGUI text field.

namespace UnityEngine
{
    public class TextEditor
    {
        public int pos;
        public int selectPos;
    }
}
