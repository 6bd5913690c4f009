/*
 * Reads and writes a project's settings (ProjectData) as pretty-printed JSON in projectInfo.txt,
 * inside the Projects subfolder named by the string passed in. When Watermark.png exists in that
 * folder, it is attached as the watermark texture. LoadDefaultProjectData builds the fresh
 * settings used for new projects and for projects that have no info file yet.
 */
using UnityEngine;
using System.IO;

public class SaveLoadProjectData
{
    public SaveLoadProjectData()
    {
    }

    /// <summary>
    /// Starts from the defaults, so a project without projectInfo.txt still gets complete settings,
    /// while an empty file returns null instead. The watermark is loaded after the JSON, so it is
    /// attached to defaults too. LoadImage resizes the 2x2 placeholder to the PNG.
    /// </summary>
    public ProjectData LoadProjectInfo(string projectName)
    {
        ProjectData loadedData = new ProjectData();
        loadedData = LoadDefaultProjectData();

        string path = Application.persistentDataPath + "/Projects/" + projectName + "/projectInfo.txt";
        if (File.Exists(path))
        {
            StreamReader reader = new StreamReader(path);
            string json = reader.ReadToEnd();
            reader.Close();

            if (!string.IsNullOrEmpty(json))
            {
                loadedData = JsonUtility.FromJson<ProjectData>(json);
            }
            else
            {
                Debug.LogError("Json string is empty!");
                return null;
            }
        }

        string watermarkPath = Application.persistentDataPath + "/Projects/" + projectName + "/Watermark.png";
        if (File.Exists(watermarkPath))
        {
            var file = File.ReadAllBytes(watermarkPath);
            loadedData.watermarkData.WatermarkTexture = new Texture2D(2, 2);
            loadedData.watermarkData.WatermarkTexture.LoadImage(file);
        }

        return loadedData;
    }

    /// <summary>
    /// Overwrites projectInfo.txt. The project folder must already exist, or creating the
    /// StreamWriter throws.
    /// </summary>
    public void SaveProjectInfo(string projectName, ProjectData projectData)
    {
        string json = JsonUtility.ToJson(projectData, true);

        if (!string.IsNullOrEmpty(json))
        {
            string path = Application.persistentDataPath + "/Projects/" + projectName + "/projectInfo.txt";
            StreamWriter writer = new StreamWriter(path);
            writer.WriteLine(json);
            writer.Flush();
            writer.Close();
        }
        else
        {
            Debug.LogError("Json string is empty!");
        }
    }

    /// <summary>
    /// Returns a new object on each call, so callers can hold two copies without sharing state.
    /// </summary>
    internal ProjectData LoadDefaultProjectData()
    {
        ProjectData defaultData = new ProjectData();

        defaultData.featherPreviewData = new FeatherPreviewData();
        defaultData.featherPreviewData.backgroundSliderValue = Constants.BACKGROUND_SLIDER_DEFAULT_VALUE;
        defaultData.featherPreviewData.foregroundSliderValue = Constants.FOREGROUND_SLIDER_DEFAULT_VALUE;

        defaultData.animationPointsData = new AnimationPointsData();
        defaultData.animationPointsData.generatePoints = 0;
        defaultData.animationPointsData.customPath = false;
        defaultData.animationPointsData.offsetCorners = true;
        defaultData.animationPointsData.clickAndDrag = true;

        defaultData.animationPropertiesData = new AnimationPropertiesData();
        defaultData.animationPropertiesData.preset = 0;
        defaultData.animationPropertiesData.mode = 0;
        defaultData.animationPropertiesData.easing = 0;
        defaultData.animationPropertiesData.seconds = 2.0d;

        defaultData.brightnessContrastToolData = new BrightnessContrastToolData();
        defaultData.brightnessContrastToolData.brightnessValue = Constants.BRIGHTNESS_AND_CONTRAST_PANEL_BRIGHTNESS_SLIDER_DEFAULT_VALUE;
        defaultData.brightnessContrastToolData.contrastValue = Constants.BRIGHTNESS_AND_CONTRAST_PANEL_CONTRAST_SLIDER_DEFAULT_VALUE;

        defaultData.addAudioData = new AddAudioData();
        defaultData.addAudioData.audioName = string.Empty;

        defaultData.zoomToolData = new ZoomToolData();
        defaultData.zoomToolData.zoomValue = 100;

        defaultData.cropToolData = new CropToolData();
        defaultData.cropToolData.SelectedPresetIndex = Constants.CROP_TOOL_DEFAULT_PRESET_INDEX;
        defaultData.cropToolData.CustomRatioWidth = Constants.CROP_TOOL_CUSTOM_RATIO_DEFAULT_VALUE;
        defaultData.cropToolData.CustomRatioHeight = Constants.CROP_TOOL_CUSTOM_RATIO_DEFAULT_VALUE;

        // cropMaskData is not allocated here, so ProjectData must already supply it. A normalized
        // rectangle at 0,0 with width and height 1 covers the whole image, meaning no crop.
        defaultData.cropMaskData.MaskNormalizedMinCornerX = 0;
        defaultData.cropMaskData.MaskNormalizedMinCornerY = 0;
        defaultData.cropMaskData.MaskNormalizedWidth = 1;
        defaultData.cropMaskData.MaskNormalizedHeight = 1;

        defaultData.typeToolData = new TypeToolData();

        defaultData.layersData = new LayersData();
        defaultData.layersData.imageLayer = true;
        defaultData.layersData.maskLayer = true;
        defaultData.layersData.pointsLayer = true;
        defaultData.layersData.meshLayer = false;
        defaultData.layersData.linesLayer = true;
        defaultData.layersData.textLayer = true;

        defaultData.lineData = new LineData();

        defaultData.settigsData = new SettingsData();

        defaultData.watermarkData = new WatermarkSaveData();

        return defaultData;
    }
}
