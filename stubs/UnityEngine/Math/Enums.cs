// Stand-in for the plain UnityEngine enums used across the code: TextAnchor, FontStyle, FilterMode,
// TextureFormat, TextureWrapMode (only the members the code uses, with Unity's numeric values).
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2 }

    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public enum FilterMode { Bilinear = 1, Trilinear = 2 }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2 }
}
