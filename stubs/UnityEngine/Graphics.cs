// Stand-in for UnityEngine.Graphics: nothing is drawn here.

namespace UnityEngine
{
    public static class Graphics
    {
        // Copies source into dest through the material's shader in Unity; no pixels are drawn here.
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }

        public static void Blit(Texture source, RenderTexture dest)
        {
        }
    }
}
