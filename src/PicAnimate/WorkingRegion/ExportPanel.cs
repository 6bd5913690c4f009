/*
 * Runs the export settings window. It fills the rotation, file type, frame rate, resolution and
 * codec dropdowns, and it keeps the width and height inputs tied to the crop's aspect ratio. On
 * export it asks for a destination file and hands an ExportData to ExportManager.
 * ShowHideWindow(true) derives exportRatio from CropMasking's crop and the original texture, fills
 * in the inputs and reapplies the resolution choice. Width and Height follow that ratio, while
 * ExportWidth and ExportHeight are the exported pixel size: a preset's exact size, or in Custom
 * mode the typed size rounded up to even. A Custom size outside 100 to 4096 pixels on either side
 * turns the inputs red and disables the export button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SFB;
using System.IO;

namespace PicAnimate.WorkingRegion {
    public class ExportPanel : MonoBehaviour {

        // value for reset UI
        private const int DEFAULT_ROTATION_DROPDOWN_VALUE = 0;
        private const int DEFAULT_FILE_TYPE_DROPDOWN_VALUE = 0;
        /// <summary>
        /// Index 8 of fps, so the default frame rate is 30.
        /// </summary>
        private const int DEFAULT_FRAME_RATE_DROPDOWN_VALUE = 8;
        private const int DEFAULT_CODEC_DROPDOWN_VALUE = 0;
        private const int DEFAULT_RESOLUTION_DROPDOWN_VALUE = 0;
        /// <summary>
        /// Index of "Custom" in resolutions; presets take indexes 1 to 14, matching the cases in
        /// OnResolutionOptionChanged.
        /// </summary>
        private const int CUSTOM_RESOLUTION_DROPDOWN_VALUE = 0;

        [SerializeField]
        private GameObject panel;

        [Header("Export Settings")]
        [Header("Width")]
        [SerializeField]
        private InputField widthInput;
        [SerializeField]
        private Image widthPxBack;
        
        [Header("Height")]
        [SerializeField]
        private InputField heightInput;
        [SerializeField]
        private Image heightPxBack;
        
        [Header("Rotation")]
        [SerializeField]
        private Dropdown rotationDropdown;

        [Header("Resolution")]
        [SerializeField]
        private Dropdown resolutionDropdown;

        [Header("File Type")]
        [SerializeField]
        private Dropdown fileTypeDropdown;

        [Header("Frame Rate")]
        [SerializeField]
        private Dropdown frameRateDropdown;
        
        [Header("Codec")]
        [SerializeField]
        private Dropdown codecDropdown;

        [Header("Animation Loop Duration")]
        [SerializeField]
        private Text animationLoopDurationText;
        [SerializeField]
        private Slider animationLoopDurationSlider;
        [SerializeField]
        private Text animationLoopDurationMinText;
        [SerializeField]
        private Text animationloopDurationMaxText;

        [SerializeField]
        private GameObject hintText;

        [Header("Export")]
        [SerializeField]
        private Button exportButton;
        /// <summary>
        /// Translucent backgrounds for the size inputs and their px labels, for the invalid and
        /// valid states.
        /// </summary>
        private Color WARNING_COLOR = new Color(0.58984375f, 0.08984375f, 0.14453125f, 0.5f);
        private Color NORMAL_COLOR = new Color(0.46875f, 0.46875f, 0.46875f, 0.5f);

        [SerializeField]
        private ExportFileTypes fileTypesContainer;

        /// <summary>
        /// ExportImage indexes these arrays with the dropdown values, so their order must match the
        /// options Awake adds.
        /// </summary>
        private int[] rotations = new int[] { 0, 90, -90, 180 };
        private float[] fps = new float[] { 10f, 12f, 14f, 15f, 23.976f, 24f, 25f, 29.97f, 30f, 50f, 59.94f, 60f };
        /// <summary>
        /// Order must match the case numbers in OnResolutionOptionChanged and the Facebook check on
        /// index 1 in UpdateFacebookExportSettings.
        /// </summary>
        private string[] resolutions = new string[] { "Custom", "Facebook Header", "720p", "720p Portrait", "1080p", "1080p Portrait", "1440p", "1440p Portrait", "4K", "4K Portrait", "720p Square", "1080p Square", "1280p Square", "1440p Square", "1920p Square" };

        private ExportPanelData data;

        /// <summary>
        /// Bounds for each side of a Custom size; both the typed side and the derived side are
        /// checked.
        /// </summary>
        private int minExportSize = 100;
        private int maxExportSize = 4096;
        /// <summary>
        /// Loop duration slider range in seconds; the Facebook setting raises the minimum to
        /// minFacebookSliderValue.
        /// </summary>
        private float minSliderValue = 2f;
        private float maxSliderValue = 44f;
        private float minFacebookSliderValue = 20f;
        /// <summary>
        /// Cropped width divided by cropped height; stays 1 until ShowHideWindow computes it.
        /// </summary>
        private float exportRatio = 1;
        /// <summary>
        /// Each dropdown is cleared first, so options set in the inspector are replaced by the
        /// lists built here.
        /// </summary>
        public void Awake() {
            animationLoopDurationSlider.minValue = minSliderValue;
            animationLoopDurationSlider.maxValue = maxSliderValue;
            
            animationLoopDurationMinText.text = minSliderValue.ToString();
            animationloopDurationMaxText.text = maxSliderValue.ToString();
            
            data = new ExportPanelData();

            rotationDropdown.options.Clear();
            foreach (int rotationValue in rotations)
            {
                // Labels read like "90°", in the same order as rotations.
                rotationDropdown.options.Add(new Dropdown.OptionData(rotationValue.ToString() + "°"));
            }
            rotationDropdown.RefreshShownValue();
            rotationDropdown.value = DEFAULT_ROTATION_DROPDOWN_VALUE;

            fileTypeDropdown.options.Clear();
            // File type options follow Enum.GetValues order and use the display name from
            // fileTypesContainer when one is set.
            foreach (ExportFileType fileType in Enum.GetValues(typeof(ExportFileType))) {
                fileTypeDropdown.options.Add(new Dropdown.OptionData(GetExportFileTypeName(fileType)));
            }
            fileTypeDropdown.RefreshShownValue();
            fileTypeDropdown.value = DEFAULT_FILE_TYPE_DROPDOWN_VALUE;

            frameRateDropdown.options.Clear();
            foreach (float fpsValue in fps)
            {
                frameRateDropdown.options.Add(new Dropdown.OptionData(fpsValue.ToString() + " Fps"));
            }
            frameRateDropdown.RefreshShownValue();
            frameRateDropdown.value = DEFAULT_FRAME_RATE_DROPDOWN_VALUE;

            resolutionDropdown.options.Clear();
            foreach (string exportRes in resolutions)
            {
                resolutionDropdown.options.Add(new Dropdown.OptionData(exportRes));
            }
            resolutionDropdown.RefreshShownValue();
            resolutionDropdown.value = DEFAULT_RESOLUTION_DROPDOWN_VALUE;

            // Labels are the codec enum names; ExportImage casts the chosen index back to
            // ExportCodecs, so the enum values must run 0, 1, 2 in that order.
            codecDropdown.options.Clear();
            foreach (ExportCodecs codec in Enum.GetValues(typeof(ExportCodecs)))
            {
                codecDropdown.options.Add(new Dropdown.OptionData(codec.ToString()));
            }
            codecDropdown.RefreshShownValue();
            codecDropdown.value = DEFAULT_CODEC_DROPDOWN_VALUE;

            // Starts at 100x100, the smallest allowed size, and runs the end-edit listeners so the
            // warning state and export size are set before the window opens.
            data.LoopDuration = animationLoopDurationSlider.value;
            data.Width = 100;
            data.Height = 100;

            widthInput.text = data.Width.ToString();
            heightInput.text = data.Height.ToString();
            widthInput.onEndEdit.Invoke(widthInput.text);
            heightInput.onEndEdit.Invoke(heightInput.text);
        }

        /// <summary>
        /// A typed width sets the height to width / exportRatio, rounded; with exportRatio 1.5 and
        /// input 301, height is 201. A bad or out-of-range entry in Custom mode only shows the
        /// warning and leaves data unchanged. In preset modes no range check runs and the preset
        /// export size stays as it is.
        /// </summary>
        public void OnEndEditWidth(string newValue) {
            int resultResolution = data.Width;
            if (Int32.TryParse(newValue, out resultResolution)) {
                int resultHeightResolution = Mathf.RoundToInt(resultResolution / exportRatio);
                if (resolutionDropdown.value == CUSTOM_RESOLUTION_DROPDOWN_VALUE && (resultResolution < minExportSize || resultResolution > maxExportSize || resultHeightResolution < minExportSize || resultHeightResolution > maxExportSize)) {
                    ShowHideWidthInputWarning(true);
                } else {
                    // Both warnings clear, because the derived height passed the same check.
                    ShowHideWidthInputWarning(false);
                    ShowHideHeightInputWarning(false);
                    data.Width = resultResolution;
                    data.Height = resultHeightResolution;

                    if (resolutionDropdown.value == CUSTOM_RESOLUTION_DROPDOWN_VALUE) {
                        heightInput.text = data.Height.ToString();
                    }

                    if(resolutionDropdown.value == CUSTOM_RESOLUTION_DROPDOWN_VALUE) {
                        // Odd sides are rounded up to even, so 301x201 gives an export size of
                        // 302x202.
                        data.ExportWidth = resultResolution % 2 == 1? resultResolution + 1 : resultResolution;
                        data.ExportHeight = resultHeightResolution % 2 == 1? resultHeightResolution + 1 : resultHeightResolution;
                    }
                }
            } else {
                ShowHideWidthInputWarning(true);
            }
        }

        /// <summary>
        /// Mirror of OnEndEditWidth: the width becomes height * exportRatio, rounded; with a
        /// 1920x1080 crop (ratio about 1.778), input 720 gives 1280. The preset handlers call this
        /// with the preset height, so in preset modes Width and Height follow the crop ratio while
        /// the preset sets the export size.
        /// </summary>
        public void OnEndEditHeight(string newValue) {
            int resultResolution = data.Height;
            if (Int32.TryParse(newValue, out resultResolution)) {
                int resultWidthResolution = Mathf.RoundToInt(resultResolution * exportRatio);
                if (resolutionDropdown.value == CUSTOM_RESOLUTION_DROPDOWN_VALUE && (resultWidthResolution < minExportSize || resultWidthResolution > maxExportSize || resultResolution < minExportSize || resultResolution > maxExportSize)) {
                    ShowHideHeightInputWarning(true);
                } else {
                    ShowHideWidthInputWarning(false);
                    ShowHideHeightInputWarning(false);
                    data.Width = resultWidthResolution;
                    data.Height = resultResolution;

                    if(resolutionDropdown.value == CUSTOM_RESOLUTION_DROPDOWN_VALUE) {
                        widthInput.text = data.Width.ToString();
                    }

                    if(resolutionDropdown.value == CUSTOM_RESOLUTION_DROPDOWN_VALUE) {
                        data.ExportWidth = resultWidthResolution % 2 == 1? resultWidthResolution + 1 : resultWidthResolution;
                        data.ExportHeight = resultResolution % 2 == 1? resultResolution + 1 : resultResolution;
                    }
                }
            } else {
                ShowHideHeightInputWarning(true);
            }
        }

        /// <summary>
        /// Shows the slider position with a "sec" suffix and stores it as the loop duration.
        /// </summary>
        public void OnSliderValueChange(float newValue) {
            animationLoopDurationText.text = newValue.ToString() + " sec";
            data.LoopDuration = animationLoopDurationSlider.value;
        }

        /// <summary>
        /// Asks for a save path, forces the chosen file type's extension, closes the window and
        /// starts the export with the current settings. Nothing happens if the dialog returns an
        /// empty path.
        /// </summary>
        public void ExportImage() {
            // Picks the file type whose enum value equals the dropdown index, which matches only
            // while the enum values follow the order Awake added them in.
            ExportFileTypeData previewFileTypeData = fileTypesContainer.FileTypes.Find(element => (int)element.FileType == fileTypeDropdown.value);
            // The suggested name is the project name plus the export size; a project named Clip at
            // 1280x720 gives "Clip-1280x720".
            string fileName = string.Format("{0}-{1}x{2}", ProjectManager.Instance.GetProjectName(), data.ExportWidth, data.ExportHeight);
            string extensionName = previewFileTypeData.FileExtension;
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            ExtensionFilter[] extensions = new ExtensionFilter[] {
                new ExtensionFilter(previewFileTypeData.DisplayName, previewFileTypeData.FileExtension)
            };
            string savedName = StandaloneFileBrowser.SaveFilePanel("Select file for export animation", string.Empty, fileName, extensions);
            savedName = savedName.Replace("file://", string.Empty);
            if (!string.IsNullOrEmpty(savedName)) {
                string ext = Path.GetExtension(savedName);
                // The extension check ignores case; a mismatch appends the extension, so
                // "clip.mov" with extension mp4 becomes "clip.mov.mp4".
                if(!ext.ToLower().Equals("." + previewFileTypeData.FileExtension.ToLower())) {
                    savedName = string.Format("{0}.{1}", savedName, previewFileTypeData.FileExtension);
                }
                ShowHideWindow(false);
                ExportData exportData = new ExportData();
                exportData.Name = savedName;
                exportData.Width = data.Width;
                exportData.ExportWidth = data.ExportWidth;
                exportData.ExportHeight = data.ExportHeight;
                exportData.Height = data.Height;
                exportData.LoopDuration = data.LoopDuration;
                exportData.FileType = previewFileTypeData.FileType;

                // Codec, frame rate and rotation come straight from the dropdowns, not from the
                // indexes stored in data; frame rate index 8 gives 30 fps and rotation index 2
                // gives -90 degrees.
                exportData.Codec = (ExportCodecs)codecDropdown.value;
                exportData.FpsValue = fps[frameRateDropdown.value];
                exportData.RotationValue = rotations[rotationDropdown.value];
                ExportManager.Instance.StartExport(exportData);
            }
        }

        /// <summary>
        /// Both warning helpers also set the export button, so whichever runs last decides whether
        /// it is enabled.
        /// </summary>
        private void ShowHideWidthInputWarning(bool isShow) {
            widthInput.image.color = isShow ? WARNING_COLOR : NORMAL_COLOR;
            widthPxBack.color = isShow ? WARNING_COLOR : NORMAL_COLOR;
            exportButton.interactable = !isShow;
        }
        
        private void ShowHideHeightInputWarning(bool isShow) {
            heightInput.image.color = isShow ? WARNING_COLOR : NORMAL_COLOR;
            heightPxBack.color = isShow ? WARNING_COLOR : NORMAL_COLOR;
            exportButton.interactable = !isShow;
        }

        /// <summary>
        /// Falls back to the enum name when no entry or no display name is found.
        /// </summary>
        private string GetExportFileTypeName(ExportFileType exportFileType) {
            string exportFileTypeName = exportFileType.ToString();
            ExportFileTypeData exportFileTypeData = fileTypesContainer.FileTypes.Find(element => element.FileType == exportFileType);
            if (exportFileTypeData != null && !string.IsNullOrEmpty(exportFileTypeData.DisplayName)) {
                exportFileTypeName = exportFileTypeData.DisplayName;
            }
            return exportFileTypeName;
        }

        /// <summary>
        /// Showing recomputes the crop ratio as the normalized crop size times the original texture
        /// size; a full crop of a 1920x1080 texture gives about 1.778. Fixed crop presets fill in
        /// their pixel sizes and the free-form ones use the crop's floored size. Crop presets not
        /// listed keep whatever the inputs held.
        /// </summary>
        public void ShowHideWindow(bool isShow) {
            panel.SetActive(isShow);
            if (isShow) {
                Rect uvCropT = CropMasking.Instance.UVRect;
                float widthT = uvCropT.width * LayersController.Instance.OriginalTexture.width;
                float heightT = uvCropT.height * LayersController.Instance.OriginalTexture.height;

                exportRatio = widthT / heightT;

                switch (CropMasking.Instance.CropPreset)
                {
                    case Constants.CROP_TOOL_PANEL_ORIGINAL_CROP_INDEX:
                    case Constants.CROP_TOOL_PANEL_CUSTOM_CROP_INDEX:
                    case Constants.CROP_TOOL_PANEL_4_3_CROP_INDEX:
                    case Constants.CROP_TOOL_PANEL_FREE_CROP_INDEX:
                        widthInput.text = Mathf.FloorToInt(widthT).ToString();
                        heightInput.text = Mathf.FloorToInt(heightT).ToString();
                        break;
                    case Constants.CROP_TOOL_PANEL_FACEBOOK_CROP_INDEX:
                        widthInput.text = "820";
                        heightInput.text = "312";
                        break;
                    case Constants.CROP_TOOL_PANEL_720_CROP_INDEX:
                        widthInput.text = "1280";
                        heightInput.text = "720";
                        break;
                    case Constants.CROP_TOOL_PANEL_720_PORTRAIT_CROP_INDEX:
                        widthInput.text = "720";
                        heightInput.text = "1280";
                        break;
                    case Constants.CROP_TOOL_PANEL_1080_CROP_INDEX:
                        widthInput.text = "1920";
                        heightInput.text = "1080";
                        break;
                    case Constants.CROP_TOOL_PANEL_1080_PORTRAIT_CROP_INDEX:
                        widthInput.text = "1080";
                        heightInput.text = "1920";
                        break;
                    case Constants.CROP_TOOL_PANEL_4K_CROP_INDEX:
                        widthInput.text = "3840";
                        heightInput.text = "2160";
                        break;
                    case Constants.CROP_TOOL_PANEL_4K_PORTRAIT_CROP_INDEX:
                        widthInput.text = "2160";
                        heightInput.text = "3840";
                        break;
                    case Constants.CROP_TOOL_PANEL_SQUARE_720_CROP_INDEX:
                        widthInput.text = "720";
                        heightInput.text = "720";
                        break;
                    case Constants.CROP_TOOL_PANEL_SQUARE_1080_CROP_INDEX:
                        widthInput.text = "1080";
                        heightInput.text = "1080";
                        break;
                    default:
                        break;
                }

                // Runs whatever end-edit listeners the inputs have, as if the user had confirmed
                // each value; height goes last.
                widthInput.onEndEdit.Invoke(widthInput.text);
                heightInput.onEndEdit.Invoke(heightInput.text);

                resolutionDropdown.value = resolutionDropdown.value;
                // Reapplies the current resolution choice, so a preset's fixed export size, or
                // Custom's even rounding, overrides what the edit listeners just computed.
                OnResolutionOptionChanged(resolutionDropdown.value);
            }
        }

        /// <summary>
        /// These option handlers only record the chosen index in data.
        /// </summary>
        public void OnRotationOptionChanged(int value) {
            data.RotationOptionIndex = value;
        }

        public void OnFileTypeOptionChanged(int value) {
            data.FileTypeOptionIndex = value;
        }

        public void OnFrameRateOptionChanged(int value) {
            data.FrameRateOptionIndex = value;
        }

        public void OnCodecOptionChanged(int value) {
            data.CodecOptionIndex = value;
        }

        /// <summary>
        /// Only Custom leaves the inputs editable. Each preset writes its size to the inputs and
        /// runs OnEndEditHeight so Width and Height follow the crop ratio. It then sets the exact
        /// export size, which OnEndEditHeight leaves alone outside Custom.
        /// </summary>
        public void OnResolutionOptionChanged(int value) {
            widthInput.interactable = value == CUSTOM_RESOLUTION_DROPDOWN_VALUE;
            heightInput.interactable = value == CUSTOM_RESOLUTION_DROPDOWN_VALUE;
            switch (value)
            {
                case 1:
                    widthInput.text = "820";
                    heightInput.text = "312";
                    OnEndEditHeight(heightInput.text);
                    data.ExportWidth = 820;
                    data.ExportHeight = 312;
                    break;
                case 2:
                    widthInput.text = "1280";
                    heightInput.text = "720";
                    OnEndEditHeight(heightInput.text);
                    data.ExportWidth = 1280;
                    data.ExportHeight = 720;
                    break;
                case 3:
                    heightInput.text = "1280";
                    widthInput.text = "720";
                    OnEndEditHeight(heightInput.text);
                    data.ExportWidth = 720;
                    data.ExportHeight = 1280;
                    break;
                case 4:
                    widthInput.text = "1920";
                    heightInput.text = "1080";
                    OnEndEditHeight(heightInput.text);
                    data.ExportWidth = 1920;
                    data.ExportHeight = 1080;
                    break;
                case 5:
                    heightInput.text = "1920";
                    widthInput.text = "1080";
                    OnEndEditHeight(heightInput.text);
                    data.ExportWidth = 1080;
                    data.ExportHeight = 1920;
                    break;
                case 6:
                    widthInput.text = "2560";
                    heightInput.text = "1440";
                    OnEndEditHeight(heightInput.text);
                    data.ExportWidth = 2560;
                    data.ExportHeight = 1440;
                    break;
                case 7:
                    heightInput.text = "2560";
                    widthInput.text = "1440";
                    OnEndEditHeight(heightInput.text);
                    data.ExportWidth = 1440;
                    data.ExportHeight = 2560;
                    break;
                case 8:
                    widthInput.text = "3840";
                    heightInput.text = "2160";
                    OnEndEditHeight(heightInput.text);
                    data.ExportWidth = 3840;
                    data.ExportHeight = 2160;
                    break;
                case 9:
                    heightInput.text = "3840";
                    widthInput.text = "2160";
                    OnEndEditHeight(heightInput.text);
                    data.ExportWidth = 2160;
                    data.ExportHeight = 3840;
                    break;
                case 10:
                    widthInput.text = "720";
                    heightInput.text = "720";
                    OnEndEditHeight(heightInput.text);
                    data.ExportWidth = 720;
                    data.ExportHeight = 720;
                    break;
                case 11:
                    widthInput.text = "1080";
                    heightInput.text = "1080";
                    OnEndEditHeight(heightInput.text);
                    data.ExportWidth = 1080;
                    data.ExportHeight = 1080;
                    break;
                case 12:
                    widthInput.text = "1280";
                    heightInput.text = "1280";
                    OnEndEditHeight(heightInput.text);
                    data.ExportWidth = 1280;
                    data.ExportHeight = 1280;
                    break;
                case 13:
                    widthInput.text = "1440";
                    heightInput.text = "1440";
                    OnEndEditHeight(heightInput.text);
                    data.ExportWidth = 1440;
                    data.ExportHeight = 1440;
                    break;
                case 14:
                    widthInput.text = "1920";
                    heightInput.text = "1920";
                    OnEndEditHeight(heightInput.text);
                    data.ExportWidth = 1920;
                    data.ExportHeight = 1920;
                    break;
                // Custom rounds the current Width and Height up to even and uses them as the
                // export size; 301x201 becomes 302x202 in the inputs and in the export size.
                default:
                    data.Width = data.Width % 2 == 1? data.Width + 1 : data.Width;
                    data.Height = data.Height % 2 == 1? data.Height + 1 : data.Height;
                    widthInput.text = data.Width.ToString();
                    heightInput.text = data.Height.ToString();
                    data.ExportWidth = data.Width;
                    data.ExportHeight = data.Height;
                    break;
            }
        }

        /// <summary>
        /// Index 1 is Facebook Header: it raises the loop duration to at least 20 seconds, locks
        /// the file type to the default entry and shows the hint. Any other index restores the
        /// 2-second minimum and unlocks the file type, without changing the duration or the file
        /// type.
        /// </summary>
        public void UpdateFacebookExportSettings(int value) {
			if (value == 1)
			{
				if (animationLoopDurationSlider.value < minFacebookSliderValue)
				{
					animationLoopDurationSlider.value = minFacebookSliderValue;
				}
				fileTypeDropdown.value = DEFAULT_FILE_TYPE_DROPDOWN_VALUE;
				fileTypeDropdown.interactable = false;
				hintText.SetActive(true);
				animationLoopDurationMinText.text = minFacebookSliderValue.ToString();
                animationLoopDurationSlider.minValue = minFacebookSliderValue;
			}
			else
			{
				animationLoopDurationMinText.text = minSliderValue.ToString();
                animationLoopDurationSlider.minValue = minSliderValue;
				fileTypeDropdown.interactable = true;
				hintText.SetActive(false);
			}
        }
    }
}
