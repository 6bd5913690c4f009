using UnityEngine.UI;

/// <summary>
/// Fits names into labels of a fixed width.
/// </summary>
public static class TextUtils
{
    private const string ELLIPSIS = "...";

    /// <summary>
    /// Writes the text into the label, cut at the end and followed by "..." when the label's
    /// preferred width would be wider than maxWidth. The fitted text is also returned.
    /// </summary>
    public static string GetString(string text, float maxWidth, Text label)
    {
        label.text = text;

        // The longest start of the text that fits with the ellipsis wins; if none fits, only
        // the ellipsis is left.
        for (int length = text.Length - 1; length >= 0 && label.preferredWidth > maxWidth; length--)
        {
            label.text = text.Substring(0, length) + ELLIPSIS;
        }

        return label.text;
    }
}
