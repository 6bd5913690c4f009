// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, Sprite: real pixels in memory (Color32, rows bottom-up), PNG/JPG through StbImageSharp.
using System;
using System.IO;

namespace UnityEngine
{
    public class Texture : Object
    {
        // Pixels, row by row from the bottom row up, as Unity keeps them.
        internal Color32[] pixels = new Color32[0];
        internal int w, h;

        public int width { get { return w; } }
        public int height { get { return h; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;

        internal void Allocate(int width, int height)
        {
            w = Math.Max(0, width);
            h = Math.Max(0, height);
            pixels = new Color32[w * h];
        }

        internal Color32 Texel(int x, int y)
        {
            if (w == 0 || h == 0) return default(Color32);
            if (wrapMode == TextureWrapMode.Repeat)
            {
                x = ((x % w) + w) % w;
                y = ((y % h) + h) % h;
            }
            else
            {
                x = Math.Clamp(x, 0, w - 1);
                y = Math.Clamp(y, 0, h - 1);
            }
            return pixels[y * w + x];
        }

        // Colour at normalised (u, v), (0,0) the bottom-left corner, filtered bilinearly.
        internal Color32 Sample(float u, float v)
        {
            float fx = u * w - 0.5f, fy = v * h - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color32 a = Clamped(x0, y0), b = Clamped(x0 + 1, y0), c = Clamped(x0, y0 + 1), d = Clamped(x0 + 1, y0 + 1);
            return new Color32(Mix(a.r, b.r, c.r, d.r, tx, ty), Mix(a.g, b.g, c.g, d.g, tx, ty),
                               Mix(a.b, b.b, c.b, d.b, tx, ty), Mix(a.a, b.a, c.a, d.a, tx, ty));
        }

        // Scaling stays inside the image: edge pixels repeat whatever the wrap mode.
        Color32 Clamped(int x, int y)
        {
            return w == 0 || h == 0 ? default(Color32) : pixels[Math.Clamp(y, 0, h - 1) * w + Math.Clamp(x, 0, w - 1)];
        }

        static byte Mix(byte a, byte b, byte c, byte d, float tx, float ty)
        {
            float top = a + (b - a) * tx, bottom = c + (d - c) * tx;
            return (byte)Math.Clamp((int)Math.Round(top + (bottom - top) * ty), 0, 255);
        }

        // Draws the whole of src, scaled, into the pixel rectangle (x, y, rw, rh) of this texture.
        internal void DrawScaled(Texture src, int x, int y, int rw, int rh)
        {
            if (src == null || rw <= 0 || rh <= 0) return;
            for (int j = Math.Max(0, y); j < Math.Min(h, y + rh); j++)
                for (int i = Math.Max(0, x); i < Math.Min(w, x + rw); i++)
                    pixels[j * w + i] = src.Sample((i - x + 0.5f) / rw, (j - y + 0.5f) / rh);
        }

        internal void Fill(Color32 c)
        {
            for (int i = 0; i < pixels.Length; i++) pixels[i] = c;
        }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// mipChain is ignored and no mipmaps are ever made, whereas Unity builds a mip chain when
        /// it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Allocate(width, height);
        }

        public Color GetPixel(int x, int y)
        {
            return Texel(x, y);
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= w || y >= h) return;
            pixels[y * w + x] = color;
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < pixels.Length)
                throw new ArgumentException("Texture2D.SetPixels32: array size does not match the texture size");
            Array.Copy(colors, pixels, pixels.Length);
        }

        // The GPU upload: nothing to do here, the pixels are already where readers look.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        public bool Resize(int width, int height)
        {
            Allocate(width, height);
            return true;
        }

        // Copies the rectangle source (pixels, origin bottom-left) of RenderTexture.active to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            RenderTexture rt = RenderTexture.active;
            // When no render texture is active, nothing is copied, whereas Unity reads from the
            // screen instead.
            if (rt == null) return;
            int sx = (int)source.x, sy = (int)source.y, sw = (int)source.width, sh = (int)source.height;
            for (int j = 0; j < sh; j++)
            {
                int ry = sy + j, dy = destY + j;
                if (ry < 0 || ry >= rt.height || dy < 0 || dy >= h) continue;
                for (int i = 0; i < sw; i++)
                {
                    int rx = sx + i, dx = destX + i;
                    if (rx < 0 || rx >= rt.width || dx < 0 || dx >= w) continue;
                    pixels[dy * w + dx] = rt.pixels[ry * rt.width + rx];
                }
            }
        }

        // Decodes PNG or JPG data and takes its size; false (texture unchanged) when the data is not an image.
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            if (data == null || data.Length == 0) return false;
            StbImageSharp.ImageResult img;
            try
            {
                img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            bool jpg = data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8;
            // Unity loads PNG data as ARGB32, but here it becomes RGBA32, so format reads
            // differently after a PNG load; markNonReadable is ignored, so the pixels always stay
            // readable.
            format = jpg ? TextureFormat.RGB24 : TextureFormat.RGBA32;
            Allocate(img.Width, img.Height);
            for (int y = 0; y < h; y++)
            {
                int src = (h - 1 - y) * w * 4;
                for (int x = 0; x < w; x++, src += 4)
                    pixels[y * w + x] = new Color32(img.Data[src], img.Data[src + 1], img.Data[src + 2], img.Data[src + 3]);
            }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            using (var stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(TopDownBytes(4), w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        public byte[] EncodeToJPG(int quality = 75)
        {
            using (var stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(TopDownBytes(3), w, h, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, quality);
                return stream.ToArray();
            }
        }

        // Pixel bytes with the rows top-down, as image files hold them.
        byte[] TopDownBytes(int channels)
        {
            var bytes = new byte[w * h * channels];
            int k = 0;
            for (int y = h - 1; y >= 0; y--)
                for (int x = 0; x < w; x++)
                {
                    Color32 c = pixels[y * w + x];
                    bytes[k++] = c.r; bytes[k++] = c.g; bytes[k++] = c.b;
                    if (channels == 4) bytes[k++] = c.a;
                }
            return bytes;
        }
    }

    public enum RenderTextureFormat { ARGB32 = 0 }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public int depth { get; private set; }
        public RenderTextureFormat format { get; private set; }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.ARGB32) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.depth = depth;
            this.format = format;
            Allocate(width, height);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            // This always returns a new texture, whereas Unity may return one released earlier
            // from its pool of temporary textures.
            return new RenderTexture(width, height, depthBuffer, format);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // pivot and pixelsPerUnit are not kept, whereas Unity stores both on the sprite.
            return new Sprite { texture = texture, rect = rect };
        }
    }
}
