// Stand-in for UnityEngine.RenderTexture: a texture that cameras draw into; only its size and format are kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> s_pool = new List<RenderTexture>();

        public RenderTexture(int width, int height, int depth)
            : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }

        public RenderTextureFormat format { get; set; }

        // A released texture of the same size and format is handed out again, as Unity's pool does.
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            for (int i = 0; i < s_pool.Count; i++)
            {
                RenderTexture rt = s_pool[i];
                if (rt.width == width && rt.height == height && rt.depth == depthBuffer && rt.format == format)
                {
                    s_pool.RemoveAt(i);
                    return rt;
                }
            }
            return new RenderTexture(width, height, depthBuffer, format);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !s_pool.Contains(temp))
            {
                s_pool.Add(temp);
            }
        }

        // Marks the contents as no longer needed; none are kept here.
        public void DiscardContents()
        {
        }
    }
}
