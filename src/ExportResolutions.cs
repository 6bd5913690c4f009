using UnityEngine;

/// <summary>
/// This enum is used when serializing and populating data in the export settings panel
/// </summary>
public enum ExportResolutions
{
    /// <summary>
    /// CUSTOM is 0, so an unset or default field reads as a custom resolution.
    /// </summary>
    CUSTOM,
    FACEBOOK_HEADER,
    WIDESCREEN_720P,
    PORTRAIT_720P,
    WIDESCREEN_1080P,
    PORTRAIT_1080P,
    WIDESCREEN_1440P,
    PORTRAIT_1440P,
    WIDESCREEN_4K,
    PORTRAIT_4K,
    SQUARE_720P,
    SQUARE_1080P,
    SQUARE_1280P,
    SQAURE_1440P,
    SQUARE_1920P
}
