// Stand-in for UnityEngine.Font: a dynamic font asset; nothing is drawn, so it holds no glyphs.

namespace UnityEngine
{
    public class Font : Object
    {
    }
}
