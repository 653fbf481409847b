// Stand-in for UnityEngine.Font: a dynamic font asset; nothing is drawn, so it holds no glyphs.

namespace UnityEngine
{
    public class Font : Object
    {
        // Puts the characters' glyphs in the font texture in Unity; there are no glyphs to make here.
        public void RequestCharactersInTexture(string characters)
        {
        }
    }
}
