/*
 * Holds the current watermark settings and publishes each change on three UniRx subjects for views
 * such as WatermarkController. It also mirrors the settings into ProjectManager's save data and
 * registers undo/redo steps with UndoController. LoadWatermarkData must run before any setter,
 * because it creates watermarkData and the two snapshot objects the setters write to.
 * watermarkDataUndo holds the state before an edit and watermarkDataRedo the state after it;
 * AddUndoEvent copies both, so each undo entry keeps its own values.
 */
using System;
using UniRx;
using UnityEngine;
using Object = System.Object;

namespace Torsatra.Watermark
{
    /// <summary>
    /// Defaults to no texture, half opacity and scale-to-fill; the class also serves as the undo
    /// and redo snapshot type.
    /// </summary>
    [Serializable]
    public class WatermarkData
    {
        public WatermarkData()
        {
            WatermarkTexture = null;
            Opaque = 0.5f;
            ContentMode = WatermarkContentMode.SCALE_TO_FILL;
        }

        public Texture2D WatermarkTexture { get; set; }
        public float Opaque { get; set; }
        public WatermarkContentMode ContentMode { get; set; }
    }

    public class WatermarkManager
    {
        private WatermarkData watermarkData;
        /// <summary>
        /// Reused snapshot objects: this one is refreshed by UpdateUndoData before edits, the next
        /// by UpdateRedoData after them.
        /// </summary>
        private WatermarkData watermarkDataUndo;
        private WatermarkData watermarkDataRedo;

        private static WatermarkManager instance;

        /// <summary>
        /// Plain Subjects do not replay, so subscribers only get values emitted after they
        /// subscribe; InitWatermarkData re-emits everything for late subscribers.
        /// </summary>
        private readonly Subject<Texture2D> watermarkTextureStream = new Subject<Texture2D>();
        private readonly Subject<float> watermarkOpaqueStream = new Subject<float>();
        private readonly Subject<WatermarkContentMode> watermarkContentModeStream = new Subject<WatermarkContentMode>();


        private WatermarkManager()
        {
        }

        public IObservable<Texture2D> WatermarkTextureAsObservable()
        {
            return watermarkTextureStream;
        }

        public IObservable<float> WatermarkTOpaqueAsObservable()
        {
            return watermarkOpaqueStream;
        }

        public IObservable<WatermarkContentMode> WatermarkContentModeAsObservable()
        {
            return watermarkContentModeStream;
        }

        public static WatermarkManager Singleton => instance ?? (instance = new WatermarkManager());

        /// <summary>
        /// Converts the stored int content mode back to the enum and seeds both snapshots with the
        /// loaded values, so the first edit's undo returns to this state. Nothing is emitted here.
        /// </summary>
        public void LoadWatermarkData()
        {
            watermarkData = new WatermarkData
            {
                WatermarkTexture = ProjectManager.Instance.Data.watermarkData.WatermarkTexture,
                Opaque = ProjectManager.Instance.Data.watermarkData.Opaque,
                ContentMode = (WatermarkContentMode) ProjectManager.Instance.Data.watermarkData.ContentMode
            };

            watermarkDataUndo = new WatermarkData();
            UpdateUndoData();
            watermarkDataRedo = new WatermarkData();
            UpdateRedoData();
        }

        public void SetWatermark(Texture2D texture2D)
        {
            UpdateUndoData();
            watermarkData.WatermarkTexture = texture2D;
            watermarkTextureStream.OnNext(texture2D);
            AddUndoEvent();
        }

        /// <summary>
        /// Does nothing when there is no texture, so repeated removal adds no empty undo step.
        /// Otherwise it resets every setting to the defaults (opacity 0.5, scale-to-fill), not only
        /// the texture, and broadcasts them.
        /// </summary>
        public void ClearWatermark()
        {
            if (watermarkData.WatermarkTexture == null)
            {
                return;
            }

            UpdateUndoData();
            watermarkData = new WatermarkData();
            InitWatermarkData();
            AddUndoEvent();
        }

        /// <summary>
        /// Updates and broadcasts the opacity only, with no save and no undo step; the
        /// parameterless overload records those.
        /// </summary>
        public void SetOpaque(float value)
        {
            watermarkData.Opaque = value;
            watermarkOpaqueStream.OnNext(value);
        }

        /// <summary>
        /// Uses the redo snapshot, the state at the last recorded step, as the before-state.
        /// AddUndoEvent then refreshes that snapshot, so any number of SetOpaque(float) calls
        /// between two of these calls collapse into one undo step.
        /// </summary>
        public void SetOpaque()
        {
            watermarkDataUndo.WatermarkTexture = watermarkDataRedo.WatermarkTexture;
            watermarkDataUndo.Opaque = watermarkDataRedo.Opaque;
            watermarkDataUndo.ContentMode = watermarkDataRedo.ContentMode;
            AddUndoEvent();
        }

        /// <summary>
        /// Adds an undo step only when the mode differs from the snapshot just taken, so
        /// reselecting the current mode records nothing, though it is still broadcast.
        /// </summary>
        public void SetContentMode(WatermarkContentMode mode)
        {
            UpdateUndoData();
            watermarkData.ContentMode = mode;
            watermarkContentModeStream.OnNext(mode);
            if (watermarkDataUndo.ContentMode != mode)
            {
                AddUndoEvent();
            }
        }

        public void TouchContentMode()
        {
            watermarkContentModeStream.OnNext(watermarkData.ContentMode);
        }

        /// <summary>
        /// Emits the texture before the mode because WatermarkController's layout returns early
        /// while its image has no texture.
        /// </summary>
        public void InitWatermarkData()
        {
            watermarkTextureStream.OnNext(watermarkData.WatermarkTexture);
            watermarkOpaqueStream.OnNext(watermarkData.Opaque);
            watermarkContentModeStream.OnNext(watermarkData.ContentMode);
        }


        private void SaveUiSettings()
        {
            ProjectManager.Instance.Data.watermarkData.WatermarkTexture = watermarkData.WatermarkTexture;
            ProjectManager.Instance.Data.watermarkData.Opaque = watermarkData.Opaque;
            ProjectManager.Instance.Data.watermarkData.ContentMode = (int) watermarkData.ContentMode;
        }

        /// <summary>
        /// Refreshes the redo snapshot and save data from the current state, then copies both
        /// snapshots so later edits to the shared objects cannot change this entry.
        /// </summary>
        private void AddUndoEvent()
        {
            UpdateRedoData();
            SaveUiSettings();
            var undoData = new WatermarkData
            {
                WatermarkTexture = watermarkDataUndo.WatermarkTexture,
                Opaque = watermarkDataUndo.Opaque,
                ContentMode = watermarkDataUndo.ContentMode
            };
            var redoData = new WatermarkData
            {
                WatermarkTexture = watermarkDataRedo.WatermarkTexture,
                Opaque = watermarkDataRedo.Opaque,
                ContentMode = watermarkDataRedo.ContentMode
            };

            UndoController.Instance.Add(() => { Undo(undoData); },
                () => { Redo(redoData); });
        }

        /// <summary>
        /// After restoring the before-values, the redo snapshot is reset to them, so a following
        /// SetOpaque() compares against the restored state.
        /// </summary>
        private void Undo(WatermarkData data)
        {
            watermarkData.WatermarkTexture = data.WatermarkTexture;
            watermarkData.Opaque = data.Opaque;
            watermarkData.ContentMode = data.ContentMode;
            UpdateRedoData();
            InitWatermarkData();
            SaveUiSettings();
        }

        private void Redo(WatermarkData data)
        {
            UpdateUndoData();
            watermarkData.WatermarkTexture = data.WatermarkTexture;
            watermarkData.Opaque = data.Opaque;
            watermarkData.ContentMode = data.ContentMode;
            UpdateRedoData();
            InitWatermarkData();
            SaveUiSettings();
        }

        private void UpdateUndoData()
        {
            watermarkDataUndo.WatermarkTexture = watermarkData.WatermarkTexture;
            watermarkDataUndo.Opaque = watermarkData.Opaque;
            watermarkDataUndo.ContentMode = watermarkData.ContentMode;
        }

        private void UpdateRedoData()
        {
            watermarkDataRedo.WatermarkTexture = watermarkData.WatermarkTexture;
            watermarkDataRedo.Opaque = watermarkData.Opaque;
            watermarkDataRedo.ContentMode = watermarkData.ContentMode;
        }
    }
}
