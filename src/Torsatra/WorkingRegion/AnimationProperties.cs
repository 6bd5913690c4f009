/*
 * Connects the animation-properties panel's FPS, duration, preset, mode, easing and reverse
 * controls to the project's AnimationPropertiesData and records each finished edit as one undo
 * step. Start loads the data, creating it when missing, takes an undo snapshot and pushes the
 * values into the controls through Initialize. The initialized flag guards recording: a handler
 * that finds it true snapshots the data and clears it, so handlers raised by its own control
 * writes add nothing. Modifications then records the snapshot against the current data and sets
 * the flag again. The preview FPS index lives in PlayerPrefs instead.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Torsatra.WorkingRegion
{
    public class AnimationProperties : MonoBehaviour
    {
        #region Fields

        [Header("Animation Properties")] [SerializeField]
        private Toggle animationPropertiesToggle;

        [SerializeField] private GameObject animationPropertiesPanel;

        [Header("FPS section")] [SerializeField]
        private Dropdown fpsDropDown;

        [Header("Seconds")] [SerializeField] private Text currentSecondsLabel;
        [SerializeField] private Slider secondsSlider;
        [SerializeField] private Text minSecondsLabel;
        [SerializeField] private Text maxSecondsLabel;

        [Header("Reverse animation section")] [SerializeField]
        private GameObject reverseAnimationGroup;

        [SerializeField] private Toggle reverseAnimationToggle;

        [Header("Drop down components")] [SerializeField]
        private Dropdown preset;

        [SerializeField] private Dropdown mode;
        [SerializeField] private Dropdown easingDropDown;

        [Header("Horizontal groups")] [SerializeField]
        private GameObject easing;

        private AnimationPropertiesData animationPropertiesDataUndo;
        private AnimationPropertiesData animationPropertiesData;
        private bool initialized;
        private double seconds;
        /// <summary>
        /// Index into the FPS dropdown; 2 gives NINE_FPS until Initialize replaces it with the
        /// value stored under previewFpsIndex in PlayerPrefs.
        /// </summary>
        private int previewFpsIndex = 2;
        public static AnimationProperties Instance;

        #endregion

        #region Getters

        public AnimationPropertiesData AnimationPropertiesData => animationPropertiesData;

        #endregion

        #region Activate Panel

        public void ShowHidePanel(bool state)
        {
            ToggleController.Instance.SetToggleGroupState(animationPropertiesPanel, state);
        }

        #endregion

        #region Initialize

        private void OnValidate()
        {
            if (!fpsDropDown || !currentSecondsLabel
                             || !secondsSlider || !minSecondsLabel
                             || !maxSecondsLabel || !reverseAnimationToggle
                             || !reverseAnimationGroup || !preset
                             || !mode || !easingDropDown
                             || !easing)
            {
                Debug.LogError(Constants.UI_NOT_INITIALIZED);
            }
        }

        private void Start()
        {
            Instance = this;

            animationPropertiesData = ProjectManager.Instance.Data.animationPropertiesData;

            if (animationPropertiesData == null)
            {
                animationPropertiesData = new AnimationPropertiesData();
            }

            // Gives Modifications an earlier state even when the first edit, such as a
            // reverse-toggle click, reaches it without a handler having taken a snapshot.
            animationPropertiesDataUndo = animationPropertiesData.Copy();

            // The labels start from the slider's scene values; Initialize then moves the slider to
            // the stored seconds, and the current label changes only through SecondsSliderHandler.
            currentSecondsLabel.text = secondsSlider.value.ToString();
            minSecondsLabel.text = secondsSlider.minValue.ToString();
            maxSecondsLabel.text = secondsSlider.maxValue.ToString();
            Initialize();
            ToggleController.Instance.RegisterToggleGroupPanel(animationPropertiesPanel);
        }

        #endregion

        #region Value Changed Handlers

        #region FPS Drop down

        public void OnSliderStartDrag()
        {
            // Taking the snapshot at drag start makes the whole drag one undo step, which
            // OnSecondsSliderEndDrag records.
            animationPropertiesDataUndo = animationPropertiesData.Copy();
        }

        public void OnFPSDropDownHandler(int index)
        {
            previewFpsIndex = index;
            // The preview rate is kept outside the project data, so it never becomes part of an
            // undo step.
            PlayerPrefs.SetInt("previewFpsIndex", index);
            PlayerPrefs.Save();
        }

        public int FPS
        {
            get
            {
                // Index 0, and any index other than 1 or 2, falls back to THREE_FPS; for example,
                // a stored 5 gives THREE_FPS.
                switch (previewFpsIndex)
                {
                    case 0:
                    default:
                        return Constants.THREE_FPS;
                    case 1:
                        return Constants.SIX_FPS;
                    case 2:
                        return Constants.NINE_FPS;
                }
            }
        }

        public void OnFpsSliderEndDrag()
        {
            Modifications();
        }

        #endregion

        #region MySecondsSlider Handler

        public void SecondsSliderHandler()
        {
            // The value is rounded to DIGIT_FORMATER decimals before it is shown and stored; with
            // 1, a slider value of 2.37 becomes 2.4.
            seconds = Math.Round(secondsSlider.value, Constants.DIGIT_FORMATER);
            currentSecondsLabel.text = seconds.ToString();
            animationPropertiesData.seconds = seconds;
            // Saves on every slider change but records no undo step; that step is added once, at
            // drag end.
            Save();
        }

        public void OnSecondsSliderEndDrag()
        {
            // A manual duration change means the settings no longer match a preset. The flag is
            // cleared so the preset handler adds no step of its own over the drag's snapshot.
            initialized = false;
            preset.value = (int)AnimationPresetsEnum.Advanced;
            Modifications();
        }

        #endregion

        #region Reverse Animation Toggle

        public void ReverseAnimationToggleHandler()
        {
            // The reverse state is saved here; its undo step comes from OnReverseToggleClick
            // through Modifications, against the most recent snapshot.
            animationPropertiesData.isReverseAnimation = reverseAnimationToggle.isOn;
            Save();
        }

        public void OnReverseToggleClick()
        {
            Modifications();
        }

        #endregion

        #region Presets Drop Down Handler

        public void OnPresetChanged()
        {
            bool sendModificationsEvent = false;

            // Only the outermost handler snapshots. If the slider, mode and preset writes below
            // raise their handlers, those handlers see the flag false and skip both the snapshot
            // and Modifications.
            if (initialized)
            {
                animationPropertiesDataUndo = animationPropertiesData.Copy();
                initialized = false;
                sendModificationsEvent = true;
            }

            // Each preset sets a fixed duration and mode, and Advanced changes nothing, so manual
            // values stay. DefaultRoll is the only case that sets the easing value, and StaticLoop
            // hides the easing group.
            switch (preset.value)
            {
                case (int)AnimationPresetsEnum.DefaultRoll:
                    easing.SetActive(true);
                    easingDropDown.value = (int)AnimationEasing.Linear;
                    secondsSlider.value = Constants.TWO_SECONDS;
                    mode.value = (int)AnimationModeEnum.Looped;
                    preset.value = (int)AnimationPresetsEnum.DefaultRoll;
                    break;

                case (int)AnimationPresetsEnum.Advanced:
                    break;

                case (int)AnimationPresetsEnum.QuickLoop:
                    secondsSlider.value = Constants.ONE_AND_HALF_SECONDS;
                    mode.value = (int)AnimationModeEnum.LoopWithRoll;
                    preset.value = (int)AnimationPresetsEnum.QuickLoop;
                    break;

                case (int)AnimationPresetsEnum.SlowLoop:
                    secondsSlider.value = Constants.THREE_AND_HALF_SECONDS;
                    mode.value = (int)AnimationModeEnum.LoopWithRoll;
                    preset.value = (int)AnimationPresetsEnum.SlowLoop;
                    break;

                case (int)AnimationPresetsEnum.StaticLoop:
                    secondsSlider.value = Constants.ONE_SECOND;
                    easing.SetActive(false);
                    mode.value = (int)AnimationModeEnum.LoopWithRoll;
                    preset.value = (int)AnimationPresetsEnum.StaticLoop;
                    break;
            }

            // When this call took the snapshot, the step is recorded after all control writes, so
            // the preset's duration and mode land in one undo entry.
            if (sendModificationsEvent)
            {
                sendModificationsEvent = false;
                Modifications();
            }

            Save();
        }

        #endregion

        #region Mode Drop Down Handler

        public void OnModeChanged()
        {
            bool sendModificationsEvent = false;

            if (initialized)
            {
                animationPropertiesDataUndo = animationPropertiesData.Copy();
                initialized = false;
                sendModificationsEvent = true;
            }

            switch (mode.value)
            {
                case (int)AnimationModeEnum.OneWay:
                    easing.SetActive(false);
                    reverseAnimationGroup.SetActive(true);
                    mode.value = (int)AnimationModeEnum.OneWay;
                    break;

                case (int)AnimationModeEnum.Looped:
                    easing.SetActive(true);
                    reverseAnimationGroup.SetActive(true);
                    break;

                case (int)AnimationModeEnum.LoopWithRoll:
                    easing.SetActive(false);
                    reverseAnimationGroup.SetActive(true);
                    break;

                case (int)AnimationModeEnum.PingPong:
                    easing.SetActive(false);
                    reverseAnimationGroup.SetActive(false);
                    break;

                default:
                    Debug.Log("Default value");
                    break;
            }

            // Any mode change means the settings no longer match a preset; with the flag cleared
            // above, a preset handler raised by this write adds no step of its own.
            preset.value = (int) AnimationPresetsEnum.Advanced;

            if (sendModificationsEvent)
            {
                sendModificationsEvent = false;
                Modifications();
            }

            Save();
        }

        #endregion

        #region Easing Drop Down Handler

        public void OnEasingChanged()
        {
            bool sendModificationsEvent = false;

            if (initialized)
            {
                animationPropertiesDataUndo = animationPropertiesData.Copy();
                initialized = false;
                sendModificationsEvent = true;
            }

            animationPropertiesData.easing = easingDropDown.value;

            if (sendModificationsEvent)
            {
                sendModificationsEvent = false;
                Modifications();
            }

            Save();
        }

        #endregion

        #region Drop Down onClick

        public void OnDropDownItemClick()
        {
            Modifications();
        }

        #endregion

        #region Modifications and Undo/Redo

        private void Modifications()
        {
            // Copies every control's state into the data. Seconds come from the field kept by
            // SecondsSliderHandler and Initialize, not from the slider. It then records the step
            // and re-enables recording.
            animationPropertiesData.preset = preset.value;
            animationPropertiesData.mode = mode.value;
            animationPropertiesData.easing = easingDropDown.value;
            animationPropertiesData.isReverseAnimation = reverseAnimationToggle.isOn;
            animationPropertiesData.seconds = seconds;
            AddUndoRedoEvent();
            initialized = true;
        }

        private void AddUndoRedoEvent()
        {
            // undo holds the snapshot taken by the triggering handler or drag start, and redo
            // holds the state Modifications just wrote.
            AnimationPropertiesData undo =animationPropertiesDataUndo.Copy();
            AnimationPropertiesData redo = animationPropertiesData.Copy();
            UndoController.Instance.Add(() => Undo(undo), () => Redo(redo));
        }

        private void Undo(AnimationPropertiesData data)
        {
            // Writes the stored fields into the live data and lets Initialize push them into the
            // controls. The cleared flag keeps handlers raised by those writes from recording new
            // steps, and Initialize sets it again at the end.
            initialized = false;
            animationPropertiesData.preset = data.preset;
            animationPropertiesData.mode = data.mode;
            animationPropertiesData.easing = data.easing;
            animationPropertiesData.isReverseAnimation = data.isReverseAnimation;
            animationPropertiesData.seconds = data.seconds;
            Initialize();
        }

        private void Redo(AnimationPropertiesData data)
        {
            // Same steps as Undo; the two differ only in which captured state they receive.
            initialized = false;
            animationPropertiesData.preset = data.preset;
            animationPropertiesData.mode = data.mode;
            animationPropertiesData.easing = data.easing;
            animationPropertiesData.isReverseAnimation = data.isReverseAnimation;
            animationPropertiesData.seconds = data.seconds;
            Initialize();
        }

        #endregion

        #endregion

        #region Utility Methods

        private void Initialize()
        {
            if (animationPropertiesData != null)
            {
                // Read from a copy: the preset's handler writes its own easing and seconds into the
                // data before they are read below.
                AnimationPropertiesData data = animationPropertiesData.Copy();
                preset.value = data.preset;
                preset.RefreshShownValue();
                mode.value = data.mode;
                mode.RefreshShownValue();
                easingDropDown.value = data.easing;
                easingDropDown.RefreshShownValue();
                // Reads the stored preview FPS index, using the current field as the fallback, and
                // assigns it to both the field and the dropdown.
                fpsDropDown.value = previewFpsIndex = PlayerPrefs.GetInt("previewFpsIndex", previewFpsIndex);
                fpsDropDown.RefreshShownValue();

                // Set after the dropdowns, so the stored duration overrides any preset duration
                // that their handlers applied.
                secondsSlider.value = (float) data.seconds;
                reverseAnimationToggle.isOn = data.isReverseAnimation;
                seconds = data.seconds;
            }

            // Set even when there is no data, so later edits are still recorded.
            initialized = true;
        }

        #endregion

        #region Save

        private void Save()
        {
            ProjectManager.Instance.Data.animationPropertiesData = animationPropertiesData;
        }

        #endregion

        private void OnDestroy()
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Members are compared with preset.value through an int cast, so their order must match the
    /// preset dropdown's option order and the preset ints stored in project data.
    /// </summary>
    public enum AnimationPresetsEnum
    {
        DefaultRoll,
        QuickLoop,
        StaticLoop,
        SlowLoop,
        Advanced
    }

    /// <summary>
    /// Order matches the mode dropdown indices and the ints stored in project data.
    /// </summary>
    public enum AnimationModeEnum
    {
        OneWay,
        PingPong,
        Looped,
        LoopWithRoll
    }
}
