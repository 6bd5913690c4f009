/*
 * Serializable container that groups the per-tool state records of a project, from feather
 * preview, animation, layers and crop to type, line, audio, zoom, settings and watermark, so the
 * whole set serializes as one object.
 */
using System;
using Torsatra.WorkingRegion;
using UnityEngine;

[Serializable]
public class ProjectData
{
	public FeatherPreviewData featherPreviewData;

	public AnimationPointsData animationPointsData;

	public AnimationPropertiesData animationPropertiesData;

	public LayersData layersData;

	public BrightnessContrastToolData brightnessContrastToolData;

	public AddAudioData addAudioData;

	public ZoomToolData zoomToolData;

	public CropToolData cropToolData;

	public CropMaskData cropMaskData;

	public TypeToolData typeToolData;

	public LineData lineData;

	public SettingsData settigsData;

	public WatermarkSaveData watermarkData;
}
