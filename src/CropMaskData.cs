using UnityEngine;

/// <summary>
/// This struct is used when serializing the mask alpha values
/// </summary>
[System.Serializable]
public struct CropMaskData
{
    /// <summary>
    /// The max corner is the min corner plus size. Example: 0.25 plus 0.5 gives 0.75.
    /// </summary>
    public float MaskNormalizedMinCornerX;
    public float MaskNormalizedMinCornerY;
    public float MaskNormalizedWidth;
    public float MaskNormalizedHeight;
}
