// Stand-in for UnityEngine.Texture2D: an image whose pixels are kept in memory; Apply uploads nothing. PNG files
// are read and written by the BigGustave package; the screen, with no renderer behind it, reads as blank.
using System.Collections.Generic;
using System.IO;
using BigGustave;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private int m_width;
        private int m_height;
        private Color[] m_pixels;

        public Texture2D(int width, int height)
        {
            m_width = width;
            m_height = height;
            m_pixels = new Color[width * height];
        }

        public override int width
        {
            get { return m_width; }
            set { Resize(value, m_height); }
        }

        public override int height
        {
            get { return m_height; }
            set { Resize(m_width, value); }
        }

        private void Resize(int width, int height)
        {
            m_width = width;
            m_height = height;
            m_pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && x < m_width && y >= 0 && y < m_height)
            {
                m_pixels[y * m_width + x] = color;
            }
        }

        public Color GetPixel(int x, int y)
        {
            if (m_width == 0 || m_height == 0)
            {
                return new Color(0f, 0f, 0f, 0f);
            }
            x = Mathf.Clamp(x, 0, m_width - 1);
            y = Mathf.Clamp(y, 0, m_height - 1);
            return m_pixels[y * m_width + x];
        }

        // Whole image, rows from the bottom.
        public void SetPixels(Color[] colors)
        {
            if (colors.Length != m_pixels.Length)
            {
                throw new System.ArgumentException("Array size must be at least width*height");
            }
            colors.CopyTo(m_pixels, 0);
        }

        // Replaces the image with the PNG file's; false, the image left as it was, when the bytes are no PNG.
        public bool LoadImage(byte[] data)
        {
            Png png;
            try
            {
                png = Png.Open(new MemoryStream(data));
            }
            catch (System.Exception)
            {
                return false;
            }
            Resize(png.Width, png.Height);
            for (int y = 0; y < m_height; y++)
            {
                for (int x = 0; x < m_width; x++)
                {
                    Pixel p = png.GetPixel(x, m_height - 1 - y);
                    m_pixels[y * m_width + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f);
                }
            }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            PngBuilder builder = PngBuilder.Create(m_width, m_height, true);
            for (int y = 0; y < m_height; y++)
            {
                for (int x = 0; x < m_width; x++)
                {
                    Color c = m_pixels[y * m_width + x];
                    builder.SetPixel(new Pixel(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a), false), x, m_height - 1 - y);
                }
            }
            MemoryStream file = new MemoryStream();
            builder.Save(file);
            return file.ToArray();
        }

        private static byte ToByte(float v)
        {
            return (byte)Mathf.Clamp(Mathf.RoundToInt(v * 255f), 0, 255);
        }

        // Reads the screen's pixels in the rectangle to (x, y); nothing is drawn here, so they read as blank.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    SetPixel(destX + x, destY + y, new Color(0f, 0f, 0f, 0f));
                }
            }
        }

        // Sends the pixels to the graphics card in Unity; there is none here and the pixels are already kept.
        public void Apply()
        {
        }

        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
        {
            return PackTextures(textures, padding, maximumAtlasSize, false);
        }

        // Packs the textures in shelves (rows) into this texture, at most maximumAtlasSize on a side;
        // when they don't fit they are all scaled down. Gives each one's rect in 0..1 atlas space.
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
        {
            Rect[] rects = new Rect[textures.Length];
            if (textures.Length == 0)
            {
                return rects;
            }
            float scale = 1f;
            int atlasWidth = 0, atlasHeight = 0;
            int[] px = new int[textures.Length], py = new int[textures.Length], pw = new int[textures.Length], ph = new int[textures.Length];
            for (int attempt = 0; attempt < 16; attempt++)
            {
                int x = 0, y = 0, shelf = 0;
                atlasWidth = 0;
                for (int i = 0; i < textures.Length; i++)
                {
                    pw[i] = textures[i] != null ? Mathf.Max(1, (int)(textures[i].width * scale)) : 0;
                    ph[i] = textures[i] != null ? Mathf.Max(1, (int)(textures[i].height * scale)) : 0;
                    if (x > 0 && x + pw[i] > maximumAtlasSize)
                    {
                        x = 0;
                        y += shelf + padding;
                        shelf = 0;
                    }
                    px[i] = x;
                    py[i] = y;
                    x += pw[i] + padding;
                    shelf = Mathf.Max(shelf, ph[i]);
                    atlasWidth = Mathf.Max(atlasWidth, px[i] + pw[i]);
                }
                atlasHeight = y + shelf;
                if (atlasWidth <= maximumAtlasSize && atlasHeight <= maximumAtlasSize)
                {
                    break;
                }
                scale *= 0.5f;
            }
            atlasWidth = Mathf.Min(Mathf.NextPowerOfTwo(Mathf.Max(1, atlasWidth)), maximumAtlasSize);
            atlasHeight = Mathf.Min(Mathf.NextPowerOfTwo(Mathf.Max(1, atlasHeight)), maximumAtlasSize);
            Resize(atlasWidth, atlasHeight);
            for (int i = 0; i < textures.Length; i++)
            {
                rects[i] = new Rect(px[i] / (float)atlasWidth, py[i] / (float)atlasHeight, pw[i] / (float)atlasWidth, ph[i] / (float)atlasHeight);
                if (textures[i] == null)
                {
                    continue;
                }
                for (int v = 0; v < ph[i]; v++)
                {
                    for (int u = 0; u < pw[i]; u++)
                    {
                        SetPixel(px[i] + u, py[i] + v, textures[i].GetPixel((int)(u / scale), (int)(v / scale)));
                    }
                }
            }
            return rects;
        }
    }
}
