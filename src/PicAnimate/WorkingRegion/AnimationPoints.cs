/*
 * Holds the animation points panel with its custom paths and click-and-drag toggles. Start reads
 * their saved state from ProjectManager's data and sets the toggles. Each later change is written
 * back to the project data. Changes to custom paths are also recorded with UndoController. The
 * initialized flag keeps toggle changes made by loading, undo or redo from saving twice or
 * creating new undo steps.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace PicAnimate.WorkingRegion
{
    public class AnimationPoints : MonoBehaviour
    {
        [Header("Animation Points")]
        [SerializeField]
        private Toggle animationPointsToggle;
        [SerializeField]
        private GameObject animationPointsPanel;

        [Header("Toggles")]
        [SerializeField]
        private Toggle addPointsToggle;
        [SerializeField]
        private Toggle deletePointsToggle;
        [SerializeField]
        private Toggle customPathsToggle;
        [SerializeField]
        private Toggle clickAndDragToggle;

        [Header("Labels")]
        [SerializeField]
        private Text customPathsLabel;
        [SerializeField]
        private Text clickAndDragLabel;

        private AnimationPointsData animationPointsData;

        private AnimationPointsData animationPointsDataUndo;

        /// <summary>
        /// False while the code itself sets the toggles. The change handlers check it and skip
        /// saving and undo recording while it is false.
        /// </summary>
        private bool initialized;

        public static AnimationPoints Instance;

        public Toggle AddPointsToggle
        {
            get
            {
                return addPointsToggle;
            }
        }

        public Toggle DeletePointsToggle
        {
            get
            {
                return deletePointsToggle;
            }
        }

        public bool IsCustomPaths
        {
            get
            {
                return customPathsToggle.isOn;
            }
        }

        public bool AnimationPointsActive
        {
            get
            {
                return animationPointsToggle.isOn;
            }
        }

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
            // Setting isOn here can fire the change handlers, but they do nothing more than update
            // their labels because initialized is still false.
            customPathsToggle.isOn = animationPointsData.customPath;
            clickAndDragToggle.isOn = animationPointsData.clickAndDrag;

            initialized = true;
        }

        public void ShowHidePanel(bool state)
        {
            ToggleController.Instance.SetToggleGroupState(animationPointsPanel, state);
        }

        public void UpdateToggleState(bool state)
        {
            AnimationLinesController.Instance.UpdateInteractiveState(state);
        }

        private void OnValidate()
        {
            // Logs an error in the editor when any of the toggles or labels is not assigned.
            if(!customPathsToggle || !clickAndDragToggle || !customPathsLabel || !clickAndDragLabel)
            {
                Debug.LogError(Constants.UI_NOT_INITIALIZED);
            }
        }

        #region OnValueChanged
        public void OnCustomPathHandler(bool state)
        {
            TextHelper.ChangeTextAndColor(customPathsLabel, customPathsToggle);

            // The lines controller may not exist yet, so it is only told about the new path
            // setting when it does.
            if(AnimationLinesController.Instance != null)
            {
                AnimationLinesController.Instance.SendPathMessage();
            }

            if (initialized)
            {
                AddUndoRedoEvent();
                SaveUISettings();
            }
        }

        public void OnClickAndDragHandler(bool state)
        {
            TextHelper.ChangeTextAndColor(clickAndDragLabel, clickAndDragToggle);

            if (initialized)
            {
                SaveUISettings();
            }
        }
        #endregion

        private void SaveUISettings()
        {
            animationPointsData.customPath = customPathsToggle.isOn;
            animationPointsData.clickAndDrag = clickAndDragToggle.isOn;
            ProjectManager.Instance.Data.animationPointsData = animationPointsData;
        }

        #region AnimationPointsOperations
        /// <summary>
        /// Turning on the add-points tool closes the panel, and so does turning on the
        /// remove-points tool below.
        /// </summary>
        public void OnAddPoints(bool state)
        {
            if (state)
            {
                ShowHidePanel(false);
            }
        }

        public void OnRemovePoints(bool state)
        {
            if (state)
            {
                ShowHidePanel(false);
            }
        }
        #endregion

        #region UndoRedoEvents

        private void AddUndoRedoEvent()
        {
            // This runs before SaveUISettings in the handler, so animationPointsData still holds
            // the custom path value from before the toggle changed when it is copied to
            // animationPointsDataUndo.
            if (initialized)
            {
                animationPointsDataUndo = animationPointsData;

                animationPointsData.customPath = customPathsToggle.isOn;

                AnimationPointsData undoData = animationPointsDataUndo;
                AnimationPointsData redoData = animationPointsData;

                UndoController.Instance.Add(
                    undoFunction: () => Undo(undoData),
                    redoFunction: () => Redo(redoData)
                );
            }
        }

        private void Undo(AnimationPointsData data)
        {
            // Turning the flag off makes the isOn change below skip recording a new undo step. The
            // restored value is then saved directly.
            initialized = false;

            customPathsToggle.isOn = data.customPath;

            SaveUISettings();
            initialized = true;
        }

        private void Redo(AnimationPointsData data)
        {
            initialized = false;

            customPathsToggle.isOn = data.customPath;

            SaveUISettings();
            initialized = true;
        }
        #endregion

        private void OnDestroy()
        {
            Instance = null;
        }
    }
}
