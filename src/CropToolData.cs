using UnityEngine;

/// <summary>
/// This struct is used when serializing data 
/// </summary>
[System.Serializable]
public struct CropToolData
{
    /// <summary>
    /// Assinged in CropToolPanel.OnEnable
    /// And used CropToolPanel.PopulateFromData
    /// </summary>
    public int SelectedPresetIndex;
    /// <summary>
    /// Assinged in CropToolPanel.OnEnable
    /// And used CropToolPanel.PopulateFromData
    /// </summary>
    public float CustomRatioWidth;
    /// <summary>
    /// Assinged in CropToolPanel.OnEnable
    /// And used CropToolPanel.PopulateFromData
    /// </summary>
    public float CustomRatioHeight;
    /// <summary>
    /// This is only assigned at the end when we are sereializing our save
    /// CropToolPanel.DataPopulation.PopulateDataObject
    /// </summary>
    [System.NonSerialized]
    public Rect CropRect;
}
