/*
 * Binds the animation-points settings panel's toggles to the project's animation-points data and
 * records custom-path changes for undo. Start registers the panel with ToggleController, takes the
 * data from ProjectManager and pushes its customPath and clickAndDrag values into the toggles. The
 * initialized flag stays false during that push, so the change handlers save nothing. Afterwards
 * each toggle change is written back by SaveUiSettings. A custom-path change also adds an
 * undo/redo pair whose callbacks reapply the stored customPath with the flag cleared.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Torsatra.WorkingRegion
{
    public class AnimationPoints : MonoBehaviour
    {
        #region Fields

        [Header("Animation Points")] [SerializeField]
        private Toggle animationPointsToggle;

        [SerializeField] private GameObject animationPointsPanel;

        [Header("Toggles")] [SerializeField] private Toggle addPointsToggle;
        [SerializeField] private Toggle deletePointsToggle;
        [SerializeField] private Toggle customPathsToggle;
        [SerializeField] private Toggle clickAndDragToggle;

        private AnimationPointsData animationPointsData;
        private AnimationPointsData animationPointsDataUndo;
        private bool initialized;

        #endregion

        #region Getters

        public Toggle AddPointsToggle => addPointsToggle;
        public Toggle DeletePointsToggle => deletePointsToggle;
        public bool IsCustomPaths => customPathsToggle.isOn;
        public bool AnimationPointsActive => animationPointsToggle.isOn;

        #endregion

        #region Initialize

        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so other components can reach it from their own
        /// Start.
        /// </summary>
        public static AnimationPoints Instance;

        private void Awake()
        {
            Instance = this;
        }

        public void Start()
        {
            ToggleController.Instance.RegisterToggleGroupPanel(animationPointsPanel);
            animationPointsData = ProjectManager.Instance.Data.animationPointsData;
            Initialize();
        }

        private void Initialize()
        {
            // Setting isOn raises the toggle's value-changed event when the value differs;
            // initialized is still false here, so the handlers neither save nor add an undo step.
            customPathsToggle.isOn = animationPointsData.customPath;
            clickAndDragToggle.isOn = animationPointsData.clickAndDrag;
            initialized = true;
        }

        #endregion

        #region Toggles Handlers

        public void ShowHidePanel(bool state)
        {
            ToggleController.Instance.SetToggleGroupState(animationPointsPanel, state);
        }

        public void UpdateToggleState(bool state)
        {
            AnimationLinesController.Instance.UpdateInteractiveState(state);
        }

        #endregion

        #region On Value Changes

        private void OnValidate()
        {
            if (!customPathsToggle || !clickAndDragToggle)
            {
                Debug.LogError(Constants.UI_NOT_INITIALIZED);
            }
        }

        #endregion

        #region On Click

        /// <summary>
        /// The path message is sent on every change, including those made by Initialize, Undo and
        /// Redo; only saving and undo recording are skipped while initialized is false.
        /// </summary>
        public void OnCustomPathHandler(bool state)
        {
            if (AnimationLinesController.Instance != null)
                AnimationLinesController.Instance.SendPathMessage();

            if (!initialized) return;

            AddUndoRedoEvent();
            SaveUiSettings();
        }

        public void OnClickAndDragHandler(bool state)
        {
            if (!initialized) return;

            SaveUiSettings();
        }

        private void SaveUiSettings()
        {
            animationPointsData.customPath = customPathsToggle.isOn;
            animationPointsData.clickAndDrag = clickAndDragToggle.isOn;
            ProjectManager.Instance.Data.animationPointsData = animationPointsData;
        }

        public void OnAddPoints(bool state)
        {
            // Switching the add or delete mode on hides the settings panel; switching it off
            // leaves the panel as it is.
            if (state) ShowHidePanel(false);
        }

        public void OnRemovePoints(bool state)
        {
            if (state) ShowHidePanel(false);
        }

        #endregion

        #region Undo Redo

        private void AddUndoRedoEvent()
        {
            if (!initialized) return;

            animationPointsDataUndo = animationPointsData;
            animationPointsData.customPath = customPathsToggle.isOn;
            // The lambdas below capture undoData and redoData; Undo and Redo read only their
            // customPath.
            AnimationPointsData undoData = animationPointsDataUndo;
            AnimationPointsData redoData = animationPointsData;

            UndoController.Instance.Add(() => Undo(undoData), () => Redo(redoData));
        }

        private void Undo(AnimationPointsData data)
        {
            // With the flag cleared, an OnCustomPathHandler call raised by setting isOn saves
            // nothing and adds no undo step; SaveUiSettings then stores the restored value
            // directly.
            initialized = false;
            customPathsToggle.isOn = data.customPath;
            SaveUiSettings();
            initialized = true;
        }

        private void Redo(AnimationPointsData data)
        {
            initialized = false;
            customPathsToggle.isOn = data.customPath;
            SaveUiSettings();
            initialized = true;
        }

        #endregion

        private void OnDestroy()
        {
            Instance = null;
        }
    }
}
