using UnityEngine;

/// <summary>
/// Resizes textures on the GPU: the source is drawn stretched into a render target of the new size
/// and the pixels are read back. Used for the project image, the cut-out masks and the export frames.
/// </summary>
public static class TextureScaler
{
    /// <summary>
    /// Returns a new texture of the given size holding the scaled source; the source is unchanged.
    /// </summary>
    public static Texture2D scaled(Texture2D src, int width, int height, FilterMode mode)
    {
        Texture2D result = new Texture2D(width, height, TextureFormat.RGBA32, false);
        Scale(src, width, height, mode, new RenderTexture(width, height, 32), result);

        return result;
    }

    /// <summary>
    /// Resizes the texture in place to the given size, keeping its picture.
    /// </summary>
    public static void scale(Texture2D tex, int width, int height, FilterMode mode)
    {
        Scale(tex, width, height, mode, new RenderTexture(width, height, 32), tex);
    }

    /// <summary>
    /// Draws src stretched into target and reads it back into result, resized to width x height.
    /// target stays the active render target afterwards. RenderManager calls this with its own
    /// export target.
    /// </summary>
    internal static void Scale(Texture2D src, int width, int height, FilterMode mode, RenderTexture target, Texture2D result)
    {
        Rect texR = new Rect(0, 0, width, height);

        src.filterMode = mode;
        // Apply(true) uploads the texture with mipmaps so trilinear filtering can use them.
        src.Apply(true);

        Graphics.SetRenderTarget(target);

        // Pixel space is mapped to 0..1 with Y flipped, so the unit rectangle fills the whole
        // target.
        GL.LoadPixelMatrix(0, 1, 1, 0);
        GL.Clear(true, true, new Color(0.0f, 0.0f, 0.0f, 0.0f));
        Graphics.DrawTexture(new Rect(0, 0, 1, 1), src);

        // Resize keeps result at the requested size, and ReadPixels with mipmaps also rebuilds its
        // mip chain.
        result.Resize(width, height);
        result.ReadPixels(texR, 0, 0, true);
        result.Apply(true);
    }
}
