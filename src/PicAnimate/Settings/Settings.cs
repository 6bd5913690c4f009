/*
 * Drives a settings panel and keeps its choices in the current project's SettingsData. Awake
 * publishes the static Instance, loads the colour scheme asset, and takes the project's settings
 * or a new default. A coroutine then waits for the end of the frame, pushes the stored values into
 * the dropdown and toggles, and marks the panel initialized. Each handler applies its choice
 * through singleton controllers, records it in settingsData and calls Save, which writes back to
 * the project only after initialization.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PicAnimate.Settings
{
    [System.Obsolete("This Class is obsolete. Use Torsatra.Settings import")]
    public class Settings : MonoBehaviour
    {
        [SerializeField] private Text previewTracksLabel;
        [SerializeField] private Toggle previewTracksToggle;
        [SerializeField] private Text autosaveLabel;
        [SerializeField] private Toggle autosaveToggle;
        [SerializeField] private Dropdown colorPresetDropDown;
        [SerializeField] private ToggleGroup animationPointsToggleGroup;
        [SerializeField] private ToggleGroup brushMaskToggleGroup;
        [SerializeField] private ToggleGroup automatedMaskToggleGroup;
        [SerializeField] private Toggle moreOrLessOptionsToggle;

        [SerializeField] private Image moreOptionsIcon;
        [SerializeField] private Image lessOptionsIcon;
        [SerializeField] private Text optionsInfoText;

        [SerializeField] private Toggle settingsToggle;


        /// <summary>
        /// Loaded from Resources in Awake; each group's options list is indexed by the toggle
        /// position the user chose.
        /// </summary>
        private ColorSchemes colorScheme;
        /// <summary>
        /// These serve both as dropdown values, where 0 is the custom preset, and as positions in a
        /// colour list.
        /// </summary>
        private const int FIRST_INDEX = 0;
        private const int SECOND_INDEX = 1;

        private const string PATH_TO_COLOR_SCHEMES_ASSET = "AssetFiles/ColorSchemes";
        /// <summary>
        /// Seconds between autosaves, so 600 means every ten minutes.
        /// </summary>
        private const float INTERVAL_OF_AUTOSAVE = 600.0f;
        private const int FIRST_TOGGLE = 0;
        private const int SECOND_TOGGLE = 1;
        private const int THIRD_TOGGLE = 2;
        private const int FOURTH_TOGGLE = 3;
        public static Settings Instance;
        private bool isPreviewTracksValue;
        /// <summary>
        /// Last animation points colour index, read by AnimationPointsColor.
        /// </summary>
        private int SelectedPointColorIndex;
        private SettingsData settingsData;
        private bool initialized;

        public bool IsPreviewTracks
        {
            get => isPreviewTracksValue;
            set => isPreviewTracksValue = value;
        }

        void Awake()
        {
            Instance = this;
            colorScheme = Resources.Load(PATH_TO_COLOR_SCHEMES_ASSET, typeof(ColorSchemes)) as ColorSchemes;
            settingsData = ProjectManager.Instance.Data.settigsData;

            // A project without stored settings gets defaults: all flags false and every index 0.
            if (settingsData == null)
            {
                settingsData = new SettingsData();
            }

            StartCoroutine(Initialization());
        }

        IEnumerator Initialization()
        {
            // Waiting until the end of the frame means the UI values are pushed after this frame's
            // Start and Update calls.
            yield return new WaitForEndOfFrame();
            
            // Each group is cleared first so only the saved child ends up on; animationPointsIndex
            // 2, for example, switches on the third child's Toggle.
            animationPointsToggleGroup.SetAllTogglesOff();
            brushMaskToggleGroup.SetAllTogglesOff();
            automatedMaskToggleGroup.SetAllTogglesOff();

            // RefreshShownValue updates the caption to match the new value.
            colorPresetDropDown.value = settingsData.colorPresetIndex;
            colorPresetDropDown.RefreshShownValue();

            
            animationPointsToggleGroup.transform
                .GetChild(settingsData.animationPointsIndex)
                .GetComponentInChildren<Toggle>()
                .isOn = true;
            
            brushMaskToggleGroup.transform
                .GetChild(settingsData.brushMaskIndex)
                .GetComponentInChildren<Toggle>()
                .isOn = true;
            
            automatedMaskToggleGroup.transform
                .GetChild(settingsData.automatedMaskIndex)
                .GetComponentInChildren<Toggle>()
                .isOn = true;
            
            previewTracksToggle.isOn = settingsData.previewTracks;
            autosaveToggle.isOn = settingsData.autoSave;
            moreOrLessOptionsToggle.isOn = settingsData.moreOrLessOptions;

            // From here on, Save writes settingsData into the project data.
            initialized = true;
        }
        
        public void OnPreviewTracks(bool value)
        {
            IsPreviewTracks = value;
            TextHelper.ChangeTextAndColor(previewTracksLabel, previewTracksToggle);
            settingsData.previewTracks = value;
            Save();
        }

        public void OnAutosave(bool value)
        {
            TextHelper.ChangeTextAndColor(autosaveLabel, autosaveToggle);

            if (value)
            {
                // With zero delay the first autosave runs at once, then every INTERVAL_OF_AUTOSAVE
                // seconds until CancelInvoke.
                InvokeRepeating(nameof(Autosave), 0.0f, INTERVAL_OF_AUTOSAVE);
            }
            else
            {
                CancelInvoke(nameof(Autosave));
            }

            settingsData.autoSave = value;
            Save();
        }

        private void Autosave()
        {
            ProjectManager.Instance.SaveProject();
        }

        public void OnPresetChanged(int value)
        {
            // Example: value 3 clears each group and switches on child THIRD_TOGGLE (index 2) in
            // all three; a value outside 0 to 4 changes no toggle but is still stored.
            switch (value)
            {
                // Preset 0 is the custom entry and keeps whatever toggles are on.
                case FIRST_INDEX:
                    //ignore
                    break;
                case SECOND_INDEX:
                    animationPointsToggleGroup.SetAllTogglesOff();
                    animationPointsToggleGroup.transform
                        .GetChild(FIRST_TOGGLE)
                        .GetComponentInChildren<Toggle>()
                        .isOn = true;

                    brushMaskToggleGroup.SetAllTogglesOff();
                    brushMaskToggleGroup.transform
                        .GetChild(FIRST_TOGGLE)
                        .GetComponentInChildren<Toggle>()
                        .isOn = true;

                    automatedMaskToggleGroup.SetAllTogglesOff();
                    automatedMaskToggleGroup.transform
                        .GetChild(FIRST_TOGGLE)
                        .GetComponentInChildren<Toggle>()
                        .isOn = true;
                    break;
                case 2:
                    animationPointsToggleGroup.SetAllTogglesOff();
                    animationPointsToggleGroup.transform
                        .GetChild(SECOND_TOGGLE)
                        .GetComponentInChildren<Toggle>()
                        .isOn = true;

                    brushMaskToggleGroup.SetAllTogglesOff();
                    brushMaskToggleGroup.transform
                        .GetChild(SECOND_TOGGLE)
                        .GetComponentInChildren<Toggle>()
                        .isOn = true;

                    automatedMaskToggleGroup.SetAllTogglesOff();
                    automatedMaskToggleGroup.transform
                        .GetChild(SECOND_TOGGLE)
                        .GetComponentInChildren<Toggle>()
                        .isOn = true;
                    break;
                case 3:
                    animationPointsToggleGroup.SetAllTogglesOff();
                    animationPointsToggleGroup.transform
                        .GetChild(THIRD_TOGGLE)
                        .GetComponentInChildren<Toggle>()
                        .isOn = true;

                    brushMaskToggleGroup.SetAllTogglesOff();
                    brushMaskToggleGroup.transform
                        .GetChild(THIRD_TOGGLE)
                        .GetComponentInChildren<Toggle>()
                        .isOn = true;

                    automatedMaskToggleGroup.SetAllTogglesOff();
                    automatedMaskToggleGroup.transform
                        .GetChild(THIRD_TOGGLE)
                        .GetComponentInChildren<Toggle>()
                        .isOn = true;
                    break;
                case 4:
                    animationPointsToggleGroup.SetAllTogglesOff();
                    animationPointsToggleGroup.transform
                        .GetChild(FOURTH_TOGGLE)
                        .GetComponentInChildren<Toggle>()
                        .isOn = true;

                    brushMaskToggleGroup.SetAllTogglesOff();
                    brushMaskToggleGroup.transform
                        .GetChild(FOURTH_TOGGLE)
                        .GetComponentInChildren<Toggle>()
                        .isOn = true;

                    automatedMaskToggleGroup.SetAllTogglesOff();
                    automatedMaskToggleGroup.transform
                        .GetChild(FOURTH_TOGGLE)
                        .GetComponentInChildren<Toggle>()
                        .isOn = true;
                    break;
            }

            settingsData.colorPresetIndex = value;
            Save();
        }

        public void SetCustomMode()
        {
            // Sets the dropdown and the stored preset to the custom entry 0 without touching any
            // toggle here.
            colorPresetDropDown.value = FIRST_INDEX;
            settingsData.colorPresetIndex = FIRST_INDEX;
            Save();
        }

       

        public void ClickOnAnimationPointsColor(int index)
        {
            SelectedPointColorIndex = index;
            AnimationPointsColor();
            settingsData.animationPointsIndex = index;
            Save();
        }

        /// <summary>
        /// BroadcastMessage sends the colour list to LineRendererParent and every child;
        /// DontRequireReceiver stops objects without SetColorOfPoints from raising errors.
        /// </summary>
        public void AnimationPointsColor()
        {
            List<Color> colors = GetColors(colorScheme.animationPointsColor, SelectedPointColorIndex);

            AnimationLinesController.Instance.LineRendererParent.BroadcastMessage(
                "SetColorOfPoints",
                colors,
                SendMessageOptions.DontRequireReceiver
            );
        }

        public void ClickOnBrushMaskColor(int index)
        {
            List<Color> colors = GetColors(colorScheme.brushMaskColor, index);
            // Each colour overwrites the one before, so mask and brush end with the list's last
            // colour; an empty list changes neither, but the index is still saved.
            foreach (Color item in colors)
            {
                LayersController.Instance.MaskColor = item;
                LayersController.Instance.MaskPainter.BrushColor = item;
            }

            settingsData.brushMaskIndex = index;
            Save();
        }

        public void ClickOnAutomatedMaskColor(int index)
        {
            List<Color> colors = GetColors(colorScheme.automatedMaskColor, index);
            // The option must hold at least two colours: index 1 sets the background line mask and
            // index 0 the foreground.
            LayersController.Instance.BackgroundLineMaskColor = colors[SECOND_INDEX];
            LayersController.Instance.ForegroundLineMaskColor = colors[FIRST_INDEX];

            settingsData.automatedMaskIndex = index;
            Save();
        }

        private List<Color> GetColors(ColorSchemeItem item, int index)
        {
            return item.options[index].colors;
        }

        public void ShowMoreOrLessOprions(bool state)
        {
            // The two icons stay opposite; state true shows the less-options icon.
            moreOptionsIcon.enabled = !state;
            lessOptionsIcon.enabled = state;

            if (state)
            {
                optionsInfoText.text = $"Less options";
                // Expanding reapplies the stored preset to the toggle groups.
                OnPresetChanged(settingsData.colorPresetIndex);
            }
            else
            {
                optionsInfoText.text = $"More options";
            }

            settingsData.moreOrLessOptions = state;
            Save();
        }
        /// <summary>
        /// Before initialization nothing reaches the project, so a default SettingsData made in
        /// Awake is stored only once a change is made afterwards.
        /// </summary>
        private void Save()
        {
            if (initialized)
                ProjectManager.Instance.Data.settigsData = settingsData;
        }


        private void OnDestroy()
        {
            // After destruction, Instance reads null rather than pointing at a destroyed panel.
            Instance = null;
        }
    }
}

/// <summary>
/// Serializable snapshot of the panel: the three flags mirror toggles, colorPresetIndex is the
/// dropdown value, and the other indexes are child positions in their toggle groups.
/// </summary>
[System.Serializable]
public class SettingsData
{
    public bool previewTracks;
    public bool autoSave;
    public bool moreOrLessOptions;
    public int colorPresetIndex;
    public int animationPointsIndex;
    public int brushMaskIndex;
    public int automatedMaskIndex;
}
