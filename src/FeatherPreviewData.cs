using UnityEngine;

/// <summary>
/// These are plain slider values; the 0 to 1 ranges aren't clamped here.
/// </summary>
[System.Serializable]
public struct FeatherPreviewData
{
    /// <summary>
    /// How dark the background will be. 0 to 1
    /// </summary>
    public float backgroundSliderValue;
    /// <summary>
    /// How "Opaque" or visible the foreground will be. 0 to 1
    /// </summary>
    public float foregroundSliderValue;
}
