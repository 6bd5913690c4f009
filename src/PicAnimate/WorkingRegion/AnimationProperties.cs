/*
 * Edits the animation's preset, mode, easing, duration and reverse flag plus the preview frame
 * rate, keeping them in the AnimationPropertiesData object taken from ProjectManager in Start and
 * handed back by Save. The initialized flag doubles as a guard: a handler that finds it set
 * snapshots the data for undo and clears it, so the dropdown and slider changes it causes run
 * without recording. Modifications then copies the UI into the data, registers one undo step and
 * sets the flag again. Undo and Redo copy a snapshot's fields into the live object and reapply it
 * through Initialize.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PicAnimate.WorkingRegion
{
    [Obsolete("This Class is obsolete. Use Torsatra.WorkingRegion import")]
    public class AnimationProperties : MonoBehaviour
    {
        [Header ("Animation Properties")]
            [SerializeField] private Toggle animationPropertiesToggle;
            [SerializeField] private GameObject animationPropertiesPanel;

        [Header("FPS section")]
            [SerializeField] private Dropdown fpsDropDown;

            /// <summary>
            /// Index into the FPS dropdown; 2 selects NINE_FPS in the FPS property and is the
            /// fallback when PlayerPrefs holds no saved index.
            /// </summary>
            private int previewFpsIndex = 2;

        [Header("Seconds")]
            [SerializeField] private Text currentSecondsLabel;
            [SerializeField] private Slider secondsSlider;
            [SerializeField] private Text minSecondsLabel;
            [SerializeField] private Text maxSecondsLabel;


        [Header("Reverse animation section")]
            [SerializeField] private GameObject reverseAnimationGroup;
            [SerializeField] private Toggle reverseAnimationToggle;
            [SerializeField] private Text reverseAnimationLabel;

        [Header("Drop down components")]
            [SerializeField] private Dropdown preset;
            [SerializeField] private Dropdown mode;
            [SerializeField] private Dropdown easingDropDown;

        [Header("Horizontal groups")]
            [SerializeField] private GameObject easing;

        private AnimationPropertiesData animationPropertiesDataUndo;
        private AnimationPropertiesData animationPropertiesData;
        private bool initialized;
        /// <summary>
        /// Rounded duration from the slider; Modifications copies it into the data, so it must be
        /// current before a step is recorded.
        /// </summary>
        private double seconds;
        /// <summary>
        /// Assigned in Start rather than Awake, so it is null for code that reads it before this
        /// Start has run.
        /// </summary>
        public static AnimationProperties Instance;
        public AnimationPropertiesData AnimationPropertiesData
        {
            get { return animationPropertiesData; }
        }
        public void ShowHidePanel(bool state)
        {
            ToggleController.Instance.SetToggleGroupState(animationPropertiesPanel, state);
        }

        /// <summary>
        /// Editor-time check that logs a single error when any of the listed UI references is
        /// unassigned.
        /// </summary>
        private void OnValidate()
        {
            if (!fpsDropDown ||
                !currentSecondsLabel ||
                !secondsSlider ||
                !minSecondsLabel ||
                !maxSecondsLabel ||
                !reverseAnimationLabel ||
                !reverseAnimationToggle ||
                !reverseAnimationGroup ||
                !preset ||
                !mode ||
                !easingDropDown ||
                !easing)
            {
                Debug.LogError(Constants.UI_NOT_INITIALIZED);
            }
        }

        private void Start()
        {
            Instance = this;

            animationPropertiesData = ProjectManager.Instance.Data.animationPropertiesData;

            // A project without saved settings gets fresh defaults (all indices 0, 0 seconds, not
            // reversed); that object reaches ProjectManager only on the next Save.
            if (animationPropertiesData == null)
                animationPropertiesData = new AnimationPropertiesData();

            // The first step compares against this copy of the loaded state.
            animationPropertiesDataUndo = animationPropertiesData.Copy();
            
            currentSecondsLabel.text = secondsSlider.value.ToString();
            minSecondsLabel.text = secondsSlider.minValue.ToString();
            maxSecondsLabel.text = secondsSlider.maxValue.ToString();

            Initialize();
            ToggleController.Instance.RegisterToggleGroupPanel(animationPropertiesPanel);
        }

        /// <summary>
        /// Snapshot taken before a drag, so the single step recorded on release undoes the whole
        /// drag.
        /// </summary>
        public void OnSliderStartDrag()
        {
            animationPropertiesDataUndo = animationPropertiesData.Copy();
        }

        public void OnFPSDropDownHandler(int index)
        {
            previewFpsIndex = index;
            // The preview rate is stored per machine in PlayerPrefs and is not part of the project
            // data or the undo history.
            PlayerPrefs.SetInt("previewFpsIndex", index);
            PlayerPrefs.Save();
        }

        public int FPS
        {
            get
            {
                // Index 1 gives SIX_FPS, 2 gives NINE_FPS, and any other index, including 0, gives
                // THREE_FPS.
                switch (previewFpsIndex)
                {
                    case 1: return Constants.SIX_FPS;
                    case 2: return Constants.NINE_FPS;
                    default: return Constants.THREE_FPS;
                }
            }
        }

        public void OnFPSSliderEndDrag()
        {
            Modifications();
        }

        public void SecondsSliderHandler()
        {
            // Rounded to DIGIT_FORMATER decimals, e.g. 2.46 with one decimal becomes 2.5; the
            // value is saved while dragging but recorded as a step only on release.
            seconds = Math.Round(secondsSlider.value, Constants.DIGIT_FORMATER);
            currentSecondsLabel.text = seconds.ToString();
            animationPropertiesData.seconds = seconds;
            Save();
        }

        public void OnSecondsSliderEndDrag()
        {
            // Dragging the duration by hand leaves the named presets; index 4 is the entry the
            // preset switch leaves untouched. The flag is cleared so the preset handler adds no
            // step of its own over the drag's snapshot.
            initialized = false;
            preset.value = 4;
            Modifications();
        }

        public void ReverseAnimationToggleHandler()
        {
            // Updates the label and the data and saves, but adds no undo step;
            // OnReverseToggleClick records that step.
            TextHelper.ChangeTextAndColor(reverseAnimationLabel, reverseAnimationToggle);
            animationPropertiesData.isReverseAnimation = reverseAnimationToggle.isOn;
            Save();
        }

        public void OnReverseToggleClick()
        {
            Modifications();
        }

        public void OnPresetChanged()
        {
            bool modificationHappen = false;
            if (initialized)
            {
                animationPropertiesDataUndo = animationPropertiesData.Copy();
                initialized = false;
                modificationHappen = true;
            }

            // Case 4 changes nothing, so choosing it only records the current state; only cases 0
            // and 2 change easing visibility. In each case mode.value is set before preset.value
            // because a mode change through OnModeChanged switches the preset to 4, and writing
            // the preset afterwards restores the chosen one.
            switch (preset.value)
            {
                case 0:
                    easing.SetActive(true);
                    easingDropDown.value = 0;
                    secondsSlider.value = Constants.TWO_SECONDS;
                    mode.value = 2;
                    preset.value = 0;
                    break;
                case 4:
                    break;
                case 1:
                    secondsSlider.value = Constants.ONE_AND_HALF_SECONDS;
                    mode.value = 3;
                    preset.value = 1;
                    break;
                case 3:
                    secondsSlider.value = Constants.THREE_AND_HALF_SECONDS;
                    mode.value = 3;
                    preset.value = 3;
                    break;
                case 2:
                    secondsSlider.value = Constants.ONE_SECOND;
                    easing.SetActive(false);
                    mode.value = 3;
                    preset.value = 2;
                    break;
            }
            // Only the outermost call records a step; nested calls raised by the assignments above
            // find initialized false and skip recording.
            if (modificationHappen)
            {
                modificationHappen = false;
                Modifications();
            }

            Save();
        }

        public void OnModeChanged()
        {
            bool modificationHappen = false;
            if (initialized)
            {
                animationPropertiesDataUndo = animationPropertiesData.Copy();
                initialized = false;
                modificationHappen = true;
            }

            // Mode 1 hides both the easing and reverse groups, 2 shows both, and 0 and 3 show only
            // the reverse group; other values just log.
            switch (mode.value)
            {
                case 0:
                    easing.SetActive(false);
                    reverseAnimationGroup.SetActive(true);
                    mode.value = 0;
                    break;
                case 2:
                    easing.SetActive(true);
                    reverseAnimationGroup.SetActive(true);
                    break;
                case 3:
                    easing.SetActive(false);
                    reverseAnimationGroup.SetActive(true);
                    break;
                case 1:
                    easing.SetActive(false);
                    reverseAnimationGroup.SetActive(false);
                    break;
                default:
                    Debug.Log("Default value");
                    break;
            }
            // Any direct mode change turns the preset into entry 4, the one OnPresetChanged leaves
            // untouched.
            preset.value = 4;

            if (modificationHappen)
            {
                modificationHappen = false;
                Modifications();
            }

            Save();
        }

        public void OnEasingChanged()
        {
            bool modificationHappen = false;

            if (initialized)
            {
                animationPropertiesDataUndo = animationPropertiesData.Copy();
                initialized = false;
                modificationHappen = true;
            }

            // Easing is written straight into the data, whereas preset and mode reach the data
            // only through Modifications, Undo or Redo.
            animationPropertiesData.easing = easingDropDown.value;

            if (modificationHappen)
            {
                modificationHappen = false;
                Modifications();
            }

            Save();
        }

        public void OnDropDownItemClick()
        {
            Modifications();
        }

        /// <summary>
        /// Reads every control into the data, registers a step against the last snapshot and
        /// re-arms the guard; callers must refresh the snapshot first, or the step undoes to an
        /// older state.
        /// </summary>
        private void Modifications()
        {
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
            // Both sides are copied so that later edits to the live object or a newer snapshot do
            // not change what these closures restore.
            AnimationPropertiesData undo = animationPropertiesDataUndo.Copy();
            AnimationPropertiesData redo = animationPropertiesData.Copy();

            UndoController.Instance.Add(
                   () => Undo(undo),
                   () => Redo(redo)
                );
        }

        /// <summary>
        /// Fields are copied into the live instance rather than replacing it, so the object that
        /// ProjectManager's data shares keeps tracking edits; initialized is cleared so that
        /// refreshing the controls records nothing.
        /// </summary>
        private void Undo(AnimationPropertiesData data)
        {
            initialized = false;
            animationPropertiesData.preset = data.preset;
            animationPropertiesData.mode = data.mode;
            animationPropertiesData.easing = data.easing;
            animationPropertiesData.isReverseAnimation = data.isReverseAnimation;
            animationPropertiesData.seconds = data.seconds;
            Initialize();
        }

        /// <summary>
        /// Same path as Undo, applied with the newer snapshot.
        /// </summary>
        private void Redo(AnimationPropertiesData data)
        {
            initialized = false;
            animationPropertiesData.preset = data.preset;
            animationPropertiesData.mode = data.mode;
            animationPropertiesData.easing = data.easing;
            animationPropertiesData.isReverseAnimation = data.isReverseAnimation;
            animationPropertiesData.seconds = data.seconds;
            Initialize();
        }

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
                // The saved preview rate overrides the field, falling back to the current index
                // when PlayerPrefs holds none.
                fpsDropDown.value = previewFpsIndex = PlayerPrefs.GetInt("previewFpsIndex", previewFpsIndex);
                fpsDropDown.RefreshShownValue();
                secondsSlider.value = (float)data.seconds;
                reverseAnimationToggle.isOn = data.isReverseAnimation;
                seconds = data.seconds;
            }
            // The guard is re-armed even when there is no data, so the next user edit records a
            // step.
            initialized = true;
        }

        /// <summary>
        /// Hands over the same reference, so later field changes are visible through
        /// ProjectManager's data.
        /// </summary>
        private void Save()
        {
            ProjectManager.Instance.Data.animationPropertiesData = animationPropertiesData;
        }

        private void OnDestroy()
        {
            Instance = null;
        }
    }
}
