using UnityEngine;

/// <summary>
/// This struct is for serializing data
/// </summary>
[System.Serializable]
public struct BrightnessContrastToolData
{
    /// <summary>
    /// -100 to 100
    /// </summary>
    public float brightnessValue;
    /// <summary>
    /// -100 to 100
    /// </summary>
    public float contrastValue;
}
