// Stand-in for UnityEngine.Graphics and GL: copies pixels between textures, scaled; a material's shader effect is not drawn.
using System;

namespace UnityEngine
{
    public static class Graphics
    {
        // Copies source into dest, scaled to fill it; dest becomes the active target. A null dest is the screen: nothing to do.
        public static void Blit(Texture source, RenderTexture dest)
        {
            RenderTexture.active = dest;
            if (dest != null) dest.DrawScaled(source, 0, 0, dest.width, dest.height);
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            Blit(source, dest);
        }

        public static void SetRenderTarget(RenderTexture rt)
        {
            RenderTexture.active = rt;
        }

        // Draws texture into the active target at screenRect, mapped through the matrix set by GL.LoadPixelMatrix.
        public static void DrawTexture(Rect screenRect, Texture texture)
        {
            RenderTexture rt = RenderTexture.active;
            if (rt == null || texture == null) return;
            float x0 = GL.MapX(screenRect.x, rt.width), x1 = GL.MapX(screenRect.x + screenRect.width, rt.width);
            float y0 = GL.MapY(screenRect.y, rt.height), y1 = GL.MapY(screenRect.y + screenRect.height, rt.height);
            int left = (int)Math.Round(Math.Min(x0, x1)), bottom = (int)Math.Round(Math.Min(y0, y1));
            int right = (int)Math.Round(Math.Max(x0, x1)), top = (int)Math.Round(Math.Max(y0, y1));
            rt.DrawScaled(texture, left, bottom, right - left, top - bottom);
        }
    }

    public static class GL
    {
        // The pixel matrix: what coordinates map to the target's left, right, bottom and top edges (null: target pixels).
        static float[] pixelMatrix;

        public static void LoadPixelMatrix(float left, float right, float bottom, float top)
        {
            pixelMatrix = new[] { left, right, bottom, top };
        }

        internal static float MapX(float x, int width)
        {
            return pixelMatrix == null ? x : (x - pixelMatrix[0]) / (pixelMatrix[1] - pixelMatrix[0]) * width;
        }

        internal static float MapY(float y, int height)
        {
            return pixelMatrix == null ? y : (y - pixelMatrix[2]) / (pixelMatrix[3] - pixelMatrix[2]) * height;
        }

        // Clears the active target to backgroundColor when clearColor is true (there is no depth buffer).
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            if (clearColor && RenderTexture.active != null)
                RenderTexture.active.Fill(backgroundColor);
        }
    }
}
