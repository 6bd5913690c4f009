/*
 * Presents crop presets and custom ratio fields and forwards the choice to CropMasking, which
 * holds the crop frame. Start reads the saved CropToolData and the saved mask rectangle from
 * ProjectManager, and a coroutine then applies them to the dropdown, fields and frame at the end
 * of the frame. Edits pass through AddUndoRedoEvent, which snapshots the data, reads the UI back
 * into it and registers an undo step only when something changed. The initialized flag gates both
 * undo recording and saving, so nothing is recorded or stored while a load, undo or redo is being
 * applied.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System;

public class CropToolPanel : MonoBehaviour
{
    [Header("Crop Tool")]
    [SerializeField] private Toggle cropToolToggle;
    [SerializeField] private GameObject cropToolPanel;

    [Header("Crop Tool Settings")]
    [SerializeField] private GameObject customRatioInputFields;
    [SerializeField] private Dropdown selectPresetDropDown;

    [Header("Custom Ratio input")]
    [SerializeField] private InputField customWidth;
    [SerializeField] private InputField customHeight;

    [Header("Hide Crop Container")]
    [SerializeField] private Toggle hideCropContainerToggle;

    /// <summary>
    /// A name plus a width/height pair whose ratio is passed to SetAspectRatio for presets without
    /// special handling.
    /// </summary>
    internal struct CropPreset
    {
        public CropPreset(string name, float width, float height)
        {
            this.name = name;
            this.width = width;
            this.height = height;
        }

        public string name;
        public float width;
        public float height;
    }

    private CropPreset[] presets;
    private CropToolData cropToolData;
    private CropToolData cropToolDataUndo;
    private bool initialized;

    public bool IsHideMaskContainer { set => CropMasking.Instance.IsHideMaskContainer = value; }

    public void Awake()
    {
        selectPresetDropDown.options.Clear();

        // Option order must match this array and the CROP_TOOL_PANEL_*_INDEX constants that
        // OnSelectPreset and Initialize compare against; sizes such as 820×312 only supply a
        // ratio.
        presets = new CropPreset[13];
        presets[0] = new CropPreset("Free Hand Crop", 1, 1);
        selectPresetDropDown.options.Add(new Dropdown.OptionData("Free Hand Crop"));
        presets[1] = new CropPreset("Original Aspect Ratio", 1, 1);
        selectPresetDropDown.options.Add(new Dropdown.OptionData("Original Aspect Ratio"));
        presets[2] = new CropPreset("4:3 Aspect Ratio", 4, 3);
        selectPresetDropDown.options.Add(new Dropdown.OptionData("4:3 Aspect Ratio"));
        presets[3] = new CropPreset("Facebook Header Crop", 820, 312);
        selectPresetDropDown.options.Add(new Dropdown.OptionData("Facebook Header Crop"));
        presets[4] = new CropPreset("720p [16:9]", 1280, 720);
        selectPresetDropDown.options.Add(new Dropdown.OptionData("720p [16:9]"));
        presets[5] = new CropPreset("720p Portrait [9:16]", 720, 1280);
        selectPresetDropDown.options.Add(new Dropdown.OptionData("720p Portrait [9:16]"));
        presets[6] = new CropPreset("1080p [16:9]", 1920, 1080);
        selectPresetDropDown.options.Add(new Dropdown.OptionData("1080p [16:9]"));
        presets[7] = new CropPreset("1080p Portrait [9:16]", 1080, 1920);
        selectPresetDropDown.options.Add(new Dropdown.OptionData("1080p Portrait [9:16]"));
        presets[8] = new CropPreset("4K [16:9]", 3840, 2160);
        selectPresetDropDown.options.Add(new Dropdown.OptionData("4K [16:9]"));
        presets[9] = new CropPreset("4k Portrait [9:16]", 2160, 3840);
        selectPresetDropDown.options.Add(new Dropdown.OptionData("4k Portrait [9:16]"));
        presets[10] = new CropPreset("Square 720x720", 720, 720);
        selectPresetDropDown.options.Add(new Dropdown.OptionData("Square 720x720"));
        presets[11] = new CropPreset("Square 1080x1080", 1080, 1080);
        selectPresetDropDown.options.Add(new Dropdown.OptionData("Square 1080x1080"));
        presets[12] = new CropPreset("Custom Aspect Ratio", 1, 1);
        selectPresetDropDown.options.Add(new Dropdown.OptionData("Custom Aspect Ratio"));
        // The custom fields are visible only when the dropdown starts on the custom index.
        customRatioInputFields.SetActive(selectPresetDropDown.value == Constants.CROP_TOOL_PANEL_CUSTOM_CROP_INDEX);
    }

    public void Start()
    {
        ToggleController.Instance.RegisterToggleGroupPanel(cropToolPanel);
        InitializeFromSave();
    }

    private void InitializeFromSave()
    {
        cropToolData = ProjectManager.Instance.Data.cropToolData;
        var cropMaskData = ProjectManager.Instance.Data.cropMaskData;
        // The crop rectangle is built from the saved mask's corner X/Y and width/height fields,
        // the same form ApplyMaskData later assigns to CropMasking.UVRect.
        cropToolData.CropRect = new Rect(cropMaskData.MaskNormalizedMinCornerX, cropMaskData.MaskNormalizedMinCornerY, cropMaskData.MaskNormalizedWidth, cropMaskData.MaskNormalizedHeight);
        StartCoroutine(Initialize());
    }

    private IEnumerator Initialize()
    {
        // Waiting for end of frame lets other components started in this frame finish their own
        // setup before the UI is driven; initialized remains false until the end of this method.
        yield return new WaitForEndOfFrame();

        selectPresetDropDown.value = cropToolData.SelectedPresetIndex;
        selectPresetDropDown.RefreshShownValue();
        customWidth.text = cropToolData.CustomRatioWidth.ToString();
        customHeight.text = cropToolData.CustomRatioHeight.ToString();

        // The custom ratio is applied directly because setting the dropdown value notifies
        // listeners only when the index actually changed.
        if (selectPresetDropDown.value == Constants.CROP_TOOL_PANEL_CUSTOM_CROP_INDEX)
        {
            CropMasking.Instance.SetAspectRatio(cropToolData.CustomRatioWidth, cropToolData.CustomRatioHeight);
        }

        ApplyMaskData();

        initialized = true;
        // What load, undo or redo restored is stored once it is all in place.
        SaveUISettings();
    }

    private void ApplyMaskData()
    {
        // Load crop data from settings
        CropMasking.Instance.UVRect = cropToolData.CropRect;
    }

    /// <summary>
    /// TryParse writes 0 for unparsable text, so an empty field stores 0 as that ratio part.
    /// </summary>
    private void AddUndoRedoEvent()
    {
        if (initialized)
        {
            //Saving before data
            cropToolDataUndo = cropToolData;

            // Saving current data
            float.TryParse(customWidth.text, out cropToolData.CustomRatioWidth);
            float.TryParse(customHeight.text, out cropToolData.CustomRatioHeight);
            cropToolData.SelectedPresetIndex = selectPresetDropDown.value;
            cropToolData.CropRect = CropMasking.Instance.UVRect;

            // Equals prevents no-op steps, e.g. a pointer release that left both the frame and the
            // fields unchanged adds nothing.
            if (cropToolDataUndo.Equals(cropToolData))
            {
                return;
            }

            // Locals pin the two records the closures restore, independent of later field
            // reassignments.
            CropToolData undoData = cropToolDataUndo;
            CropToolData redoData = cropToolData;

            UndoController.Instance.Add(
                () => Undo(undoData),
                () => Redo(redoData)
            );
        }
    }

    /// <summary>
    /// Clearing initialized first means the dropdown and field changes made by the coroutine record
    /// no step; the SaveUISettings call below runs while the flag is still false, so the
    /// coroutine's own save is the one that stores the data.
    /// </summary>
    private void Undo(CropToolData data)
    {   
        initialized = false;
        cropToolData = data;
        StartCoroutine(Initialize());
        SaveUISettings();
    }

    /// <summary>
    /// Same path as Undo, applied with the newer snapshot.
    /// </summary>
    private void Redo(CropToolData data)
    {
        initialized = false;
        cropToolData = data;
        StartCoroutine(Initialize());
        SaveUISettings();
    }


    public void ShowHidePanel(bool state)
    {
        ToggleController.Instance.SetToggleGroupState(cropToolPanel, state);
    }

    public void OnSelectPreset(int presetIndex)
    {
        customRatioInputFields.SetActive(presetIndex == Constants.CROP_TOOL_PANEL_CUSTOM_CROP_INDEX);

        CropMasking.Instance.CropPreset = presetIndex;
        switch (presetIndex)
        {
            case Constants.CROP_TOOL_PANEL_FREE_CROP_INDEX:
                CropMasking.Instance.IsSaveAspectRatio = false;
                break;
            case Constants.CROP_TOOL_PANEL_ORIGINAL_CROP_INDEX:
                CropMasking.Instance.IsSaveAspectRatio = true;
                // The ratio comes from the original texture's pixel width and height.
                CropMasking.Instance.SetAspectRatio(LayersController.Instance.OriginalTexture.width, LayersController.Instance.OriginalTexture.height);
                break;
            case Constants.CROP_TOOL_PANEL_CUSTOM_CROP_INDEX:
                CropMasking.Instance.IsSaveAspectRatio = true;
                // Unparsable, zero or negative entries become 1 and are written back, e.g. a blank
                // width with a height of 9 gives a 1:9 ratio.
                float width = 0;
                float.TryParse(customWidth.text, out width);
                if (width <= 0)
                {
                    width = 1;
                    customWidth.text = width.ToString();
                }
                float height = 0;
                float.TryParse(customHeight.text, out height);
                if (height <= 0)
                {
                    height = 1;
                    customHeight.text = height.ToString();
                }
                CropMasking.Instance.SetAspectRatio(width, height);
                break;
            default:
                // Other presets use the table entry, e.g. 1280 by 720 for the 720p entry.
                CropMasking.Instance.SetAspectRatio(presets[presetIndex].width, presets[presetIndex].height);
                CropMasking.Instance.IsSaveAspectRatio = true;
                break;
        }

        // The frame reshaped by the new ratio is stored before AddUndoRedoEvent reads
        // CropMasking.UVRect into the data.
        CropMasking.Instance.UpdateSavedMaskData();
        AddUndoRedoEvent();
        SaveUISettings();
    }

    public void OnCloseCropToolPanel()
    {
        cropToolToggle.isOn = false;
    }

    public void OnResetButtonClick()
    {
        // The frame goes back over the whole image before the preset's change records the undo step.
        CropMasking.Instance.IsSaveAspectRatio = false;
        CropMasking.Instance.Controls.ResetMask();
        selectPresetDropDown.value = Constants.CROP_TOOL_PANEL_FREE_CROP_INDEX;
        hideCropContainerToggle.isOn = false;

        // The dropdown's change event raises an undo step only if the dropdown was not already on
        // the free index.
        SaveUISettings();
    }

    public void OnCustomWidthValueChange(string text)
    {
        // The table entry receives the last stored width rather than the new text; the ratio
        // itself is computed from both fields as typed, e.g. 21 and 9 give SetAspectRatio(21, 9).
        presets[Constants.CROP_TOOL_PANEL_CUSTOM_CROP_INDEX].width = cropToolData.CustomRatioWidth;

        float width = 0;
        float.TryParse(customWidth.text, out width);
        float height = 0;
        float.TryParse(customHeight.text, out height);

        CropMasking.Instance.SetAspectRatio(width, height);
        AddUndoRedoEvent();
        SaveUISettings();
    }

    public void OnCustomHeightValueChange(string text)
    {
        // Mirror of the width handler: the table gets the last stored height, and the ratio comes
        // from both fields as typed.
        presets[Constants.CROP_TOOL_PANEL_CUSTOM_CROP_INDEX].height = cropToolData.CustomRatioHeight;

        float width = 0;
        float.TryParse(customWidth.text, out width);
        float height = 0;
        float.TryParse(customHeight.text, out height);

        CropMasking.Instance.SetAspectRatio(width, height);
        AddUndoRedoEvent();
        SaveUISettings();
    }

    /// <summary>
    /// The reference is handed to ProjectManager's data only while initialized is set, so a load
    /// that is still being applied is not written.
    /// </summary>
    private void SaveUISettings()
    {
        if (initialized)
        {
            ProjectManager.Instance.Data.cropToolData = cropToolData;
        }
    }

    public void EnableEditMode()
    {
        WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = true;
    }

    public void DisableEditMode()
    {
        WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = false;
    }

    /// <summary>
    /// Records and saves the current frame as a step only while the crop tool toggle is on;
    /// AddUndoRedoEvent reads the rectangle from CropMasking.
    /// </summary>
    public void ResizeCropMask()
    {
        if (cropToolToggle.isOn)
        {
            Debug.Log("OnPointerUp CROP TOOL");
            AddUndoRedoEvent();
            SaveUISettings();
        }
    }
}
