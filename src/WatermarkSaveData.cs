/*
 * Serializable watermark settings for project data: the texture is NonSerialized, the content mode
 * is stored as an int, and the defaults match WatermarkData.
 */
using System;
using Torsatra.Watermark;
using UnityEngine;

[Serializable]
public class WatermarkSaveData
{
    [NonSerialized]
    public Texture2D WatermarkTexture;
    public float Opaque;
    public int ContentMode;
    

    public WatermarkSaveData()
    {
        WatermarkTexture = null;
        Opaque = 0.5f;
        ContentMode = (int)WatermarkContentMode.SCALE_TO_FILL;
    }
}
