using UnityEngine;

/// <summary>
/// This struct is for serializing data when saving
/// </summary>
[System.Serializable]
public struct FeatherData
{
    /// <summary>
    /// Both values are saved as plain floats with no range enforced here.
    /// </summary>
    public float featherValue;
    public float blurValue;
}
