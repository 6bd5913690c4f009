/*
 * Lets the user draw animation lines on the working image and keeps them in lineData, which Save
 * shares with the project data in ProjectManager. A press creates a LineController from the
 * template and records an undo snapshot. Dragging moves the line's end point, either as a straight
 * line or by extending a custom path. Release stores the line and registers undo and redo closures
 * that rebuild every line from the captured data. InitializeLinesFromSave destroys all line
 * objects and recreates them from the project data. The animation point limit counter goes up in
 * CreateLine, goes down in RemoveLine and is reset before each rebuild.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// AnimationLinesController, creates lines in UI.. (LineRenderers)
/// </summary>
public class AnimationLinesController : MonoBehaviour
{
    // * Serialized Fields, can be changed from a Editor
    [SerializeField] LineController lineRendererTemplate;
    [SerializeField] RectTransform lineRendererParent;
    [SerializeField] Transform endPointsParent;
    [SerializeField] RectTransform mainWorkingImage;
    [SerializeField] Canvas canvas;

    // * Private members. Cached when start draw line from some endPoint
    private Vector3 startPoint;
    private Vector3 endPoint;
    /// <summary>
    /// Line being drawn by the current press. It is null when no press created a line, which makes
    /// drag drawing and release saving do nothing.
    /// </summary>
    LineController lineController;
    private GameObject[] animatedPoints;
    /// <summary>
    /// Working set of lines. Save makes the project data refer to this same object, and rebuilds
    /// take it back from there.
    /// </summary>
    [SerializeField] LineData lineData;
    /// <summary>
    /// Snapshot from before the current edit, used as the undo state.
    /// </summary>
    [SerializeField] LineData lineDataUndo;
    /// <summary>
    /// True while N is held; it blocks drag drawing.
    /// </summary>
    private bool disableDrag = false;

    // * Const variables
    private const float POINT_COEF = 0.005f;


    // * Static variables
    public static AnimationLinesController Instance;

    private bool isInteractive = true;

    // * Cached getters
    public Transform EndPointsParent { get => this.endPointsParent; }
    public Canvas Canvas { get => this.canvas; }
    /// <summary>
    /// Searches the scene by tag on every read; no array is cached.
    /// </summary>
    public GameObject[] AnimatedPoints { get => GameObject.FindGameObjectsWithTag(Constants.START_ANIMATION_POINT); }
    public LineData LineData { get => lineData; }
    public RectTransform LineRendererParent { get => this.lineRendererParent; }
    public LineController LineController { get => lineController; set => lineController = value; }

    // * Lazy methods initialization
    private LineData LineDataUndo { get => lineDataUndo == null ? lineDataUndo = new LineData() { lines = new List<Line>() } : lineDataUndo; set => lineDataUndo = value; }

    // * EventHandlers
    private void Awake()
    {
        Instance = this;

        // Starts the point counter from zero; CreateLine counts each line again.
        Torsatra.AnimationPointsLimit.Singleton.ResetActivePointsCount();
    }

    private void Start()
    {
        StartCoroutine(InitializeLinesFromSave());
        this.ShowHideLinesAndMesh(LayersPanel.Instance.PointsLayerToggleEnabled, LayersPanel.Instance.MeshLayerToggleEnabled);
    }

    // * OnPointerDown, declares your intent to drag
    public void OnPointerDown(BaseEventData eventData)
    {

        // Presses are ignored during playback and while the selection tool is active.
        if (AnimationController.Instance.IsAnimationPlaying)
        {
            return;
        }

        PointerEventData data = (PointerEventData)eventData;
        if (SelectionToolPanel.Instance.IsSelectionToolActive)
        {
            return;
        }
        
        // A line is started for a left press with the add toggle on, or for a right press with the
        // delete toggle on.
        if (Torsatra.WorkingRegion.AnimationPoints.Instance.AnimationPointsActive && ((Torsatra.WorkingRegion.AnimationPoints.Instance.AddPointsToggle.isOn && data.button == PointerEventData.InputButton.Left) || (Torsatra.WorkingRegion.AnimationPoints.Instance.DeletePointsToggle.isOn && data.button == PointerEventData.InputButton.Right)))
        {
            if (!(Torsatra.AnimationPointsLimit.Singleton.CanAddNewPointsToVideo()))
            {
                Torsatra.AnimationPointsLimit.Singleton.ShowAlertMessage();
                // Clearing the active line keeps the following drag and release from drawing or
                // saving.
                lineController = null;
                return;
            }

            Vector3 pointerUV = VectorHelper.GetUV(Input.mousePosition);
            // Keeps points inside the image margin. Example: a press at UV x -0.2 becomes 0.005,
            // and 1.3 becomes 0.995.
            pointerUV.x = Mathf.Clamp(pointerUV.x, POINT_COEF, (1 - POINT_COEF));
            pointerUV.y = Mathf.Clamp(pointerUV.y, POINT_COEF, (1 - POINT_COEF));

            startPoint = pointerUV;
            CreateLine(pointerUV, pointerUV, data.pressEventCamera);
            // Both renderer points start at the press, so the line begins with zero length.
            this.lineController.LineRenderer.SetPosition(0, VectorHelper.GetConvertedWorldPosition(startPoint));
            this.lineController.LineRenderer.SetPosition(1, VectorHelper.GetConvertedWorldPosition(startPoint));
            // The snapshot is taken before the new line is added to lineData, so undoing removes
            // it.
            this.UpdateUndoData();
            PicAnimate.Settings.Settings.Instance.AnimationPointsColor();
        }
        else
        {
            this.lineController = null;
        }
    }

    public void OnPointerUp(BaseEventData eventData)
    {
        if (Torsatra.WorkingRegion.AnimationPoints.Instance != null && Torsatra.WorkingRegion.AnimationPoints.Instance.AnimationPointsActive && this.lineController != null)
        {
            // Only a press that created a line records a step. Saves first, then records undo and
            // redo from the snapshot and the current data, and only after that drops the active line.
            this.SaveLines();
            RegisterUndoRedo();
            this.lineController = null;
        }
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.N))
        {
            disableDrag = true;
        }
        if (Input.GetKeyUp(KeyCode.N))
        {
            disableDrag = false;
        }
    }

    // * OnDrag, declares your intent to drag
    public void OnDrag(BaseEventData eventData)
    {

        // Drag drawing requires the click-and-drag setting, N not held, active animation points
        // and no selection tool.
        if (!(ProjectManager.Instance.Data.animationPointsData.clickAndDrag) || disableDrag || !Torsatra.WorkingRegion.AnimationPoints.Instance.AnimationPointsActive)
        {
            return;
        }
        if (SelectionToolPanel.Instance.IsSelectionToolActive)
        {
            return;
        }
        // Unlike the press position, the drag position is not clamped.
        endPoint = VectorHelper.GetUV(eventData.currentInputModule.input.mousePosition);
        if (this.lineController != null && Torsatra.WorkingRegion.AnimationPoints.Instance.IsCustomPaths)
        {
            // Custom paths save on every drag event, so the line joins lineData on the first drag;
            // straight lines join only on release.
            DrawCustomLine(endPoint);
            this.SaveLines();
        }
        else
        {
            DrawDirectLine(startPoint, endPoint);
        }
    }

    // * CustomFunctions
    internal void UpdateUndoData()
    {
        this.LineDataUndo = this.lineData.Clone();
    }

    internal void RegisterUndoRedo()
    {
        // The closures capture the clones made here, the snapshot for undo and the current lines
        // for redo, rather than the fields themselves.
        LineData undo = this.LineDataUndo.Clone();
        LineData redo = this.lineData.Clone();
        UndoController.Instance.Add(() =>
        {
            ApplyLines(undo);
        },
        () =>
        {
            ApplyLines(redo);
        });
    }

    private void ApplyLines(LineData data)
    {


        // Deselects all points and empties the selection before replacing the lines. The rebuild
        // runs at the end of the frame in InitializeLinesFromSave, while the mesh is cleared right
        // away.
        this.LineRendererParent.BroadcastMessage("SelectOrDeselectPoints", false, SendMessageOptions.DontRequireReceiver);
        SelectionToolPanel.Instance.SelectedPoints.Clear();
        this.lineData = data.Clone();
        this.Save();
        StartCoroutine(InitializeLinesFromSave());
        MeshController.Instance.ClearMesh();
    }

    private void DrawDirectLine(Vector3 startPosition, Vector3 endPosition)
    {
        if (this.lineController != null)
        {
            this.lineController.LineRenderer.SetPosition(0, VectorHelper.GetConvertedWorldPosition(startPosition));
            this.lineController.LineRenderer.SetPosition(1, VectorHelper.GetConvertedWorldPosition(endPosition));
            this.lineController.SetPositioForEndPoint(endPosition);
        }
    }

    public void DrawCustomLine(Vector2 position)
    {
        if (this.lineController != null)
        {
            // After moving the end point, copies every customPath point into the renderer and
            // resizes it to the path's point count.
            this.lineController.SetPositioForEndPoint(position);
            this.lineController.LineRenderer.positionCount = this.lineController.Line.customPath.Count;
            for (int i = 0; i < this.lineController.Line.customPath.Count; i++)
            {
                this.lineController.LineRenderer.SetPosition(i, VectorHelper.GetConvertedWorldPosition(this.lineController.Line.customPath[i]));
            }
        }
    }

    // * Instantiating a line from lineRendererTemplate
    public void CreateLine(Vector3 startPosition, Vector3 endPosition, Camera camera, Line line = null, int ID = 0)
    {
        // Parented with worldPositionStays false, so the template's local layout is kept under
        // lineRendererParent.
        this.lineController = GameObject.Instantiate(this.lineRendererTemplate);
        this.lineController.transform.SetParent(this.lineRendererParent.transform, false);
        this.lineController.LineRenderer.positionCount = 2;
        // ID 0 marks a new line, which takes the object's instance ID. Rebuilt lines keep their
        // saved ID, so lookups by ID keep matching.
        this.lineController.Line.ID = ID == 0 ? this.lineController.GetInstanceID() : ID;

        if (line != null)
        {
            // Assigns the saved line's list itself, so both lines share one path list.
            this.lineController.Line.customPath = line.customPath;
            this.lineController.LineRenderer.positionCount = line.customPath.Count;
        }

        this.lineController.SetPositioForStartPoint(startPosition);
        this.lineController.SetPositioForEndPoint(endPosition);
        // New lines take the current layer visibility and interactive state.
        this.ShowHideLinesAndMesh(LayersPanel.Instance.PointsLayerToggleEnabled, LayersPanel.Instance.MeshLayerToggleEnabled);
        this.lineController.GetComponent<LineController>().BroadcastMessage("Interactable", this.isInteractive, SendMessageOptions.DontRequireReceiver);
        Torsatra.AnimationPointsLimit.Singleton.IncreaseActivePointsCount();
    }

    public void SaveLines()
    {
        if (lineController != null)
        {
            // Adds the line only when its ID is not already present, so repeated saves during a
            // drag add it once; Save runs either way.
            if (!this.lineData.lines.Exists(x => x.ID == lineController.Line.ID))
            {
                this.lineData.lines.Add(lineController.Line);
            }
            this.Save();
        }
    }

    public bool UpdateLine(Line line)
    {
        // Replaces the line by ID and saves only when it is found; the return value tells whether
        // it was.
        int index = this.lineData.lines.FindIndex(x => x.ID == line.ID);
        bool found = index != -1;
        if (found)
        {
            this.lineData.lines[index] = line;
            this.Save();
        }
        return found;
    }

    public bool RemoveLine(Line line)
    {
        // On a match by ID, removes the line, saves, removes its mesh vertex and lowers the point
        // count. Otherwise it returns false and changes nothing.
        Line foundLine = this.lineData.lines.Find(x => x.ID == line.ID);
        bool found = foundLine != null;
        if (found)
        {
            this.lineData.lines.Remove(foundLine);
            this.Save();
            MeshController.Instance.RemoveVertex(line);
            Torsatra.AnimationPointsLimit.Singleton.DecreaseActivePointsCount();
        }
        return found;
    }

    public void ShowHideLinesAndMesh(bool isPointsVisible, bool isMeshVisible)
    {
        // Points and mesh on: parents shown, extra meshes shown, line renderers hidden. Points
        // only: line renderers shown, meshes hidden. Points off: both parents hidden and meshes
        // hidden, whatever isMeshVisible says.
        if (isPointsVisible && isMeshVisible)
        {
            this.lineRendererParent.gameObject.SetActive(isPointsVisible);
            this.endPointsParent.gameObject.SetActive(isPointsVisible);
            MeshController.Instance.ShowHideAdditionalMeshes(isMeshVisible);
            this.lineRendererParent.gameObject.BroadcastMessage("ShowHideLine", false, SendMessageOptions.DontRequireReceiver);
        }
        else if (isPointsVisible && !isMeshVisible)
        {
            this.lineRendererParent.gameObject.SetActive(isPointsVisible);
            this.endPointsParent.gameObject.SetActive(isPointsVisible);

            MeshController.Instance.ShowHideAdditionalMeshes(isMeshVisible);
            this.lineRendererParent.gameObject.BroadcastMessage("ShowHideLine", isPointsVisible, SendMessageOptions.DontRequireReceiver);

        }
        else
        {
            this.lineRendererParent.gameObject.SetActive(isPointsVisible);
            this.endPointsParent.gameObject.SetActive(isPointsVisible);
            MeshController.Instance.ShowHideAdditionalMeshes(false);
        }
    }

    public void SendPathMessage()
    {
        this.lineRendererParent.gameObject.BroadcastMessage("ShowAsCustomPathOrLikeDirectLine", SendMessageOptions.DontRequireReceiver);
    }

    private void Save()
    {

        ProjectManager.Instance.Data.lineData = this.lineData;
    }

    void OnDestroy()
    {
        this.lineController = null;
        Instance = null;
    }

    public void DisableLineController()
    {
        // Sends the message to the parent of each object tagged as a start animation point.
        foreach (GameObject point in this.AnimatedPoints)
        {
            point.transform.parent.SendMessage("DisableController");
        }
    }

    public void EnableLineController()
    {
        foreach (GameObject point in this.AnimatedPoints)
        {
            point.transform.parent.SendMessage("EnableController");
        }
    }

    public void UpdateInteractiveState(bool state)
    {
        // Stored so that lines created later by CreateLine get the same state.
        this.isInteractive = state;
        this.LineRendererParent.BroadcastMessage("Interactable", isInteractive, SendMessageOptions.DontRequireReceiver);

    }

    IEnumerator InitializeLinesFromSave()
    {

        // Objects passed to Destroy below are removed after the current frame, while the new lines
        // are created right away.
        yield return new WaitForEndOfFrame();

        foreach (Transform item in this.lineRendererParent.transform)
        {
            Destroy(item.gameObject);
        }
        foreach (Transform item in this.endPointsParent.transform)
        {
            Destroy(item.gameObject);
        }

        // The destroyed lines leave the count; each line created below counts again.
        Torsatra.AnimationPointsLimit.Singleton.ResetActivePointsCount();
        this.lineData = ProjectManager.Instance.Data.lineData;
        if (this.lineData != null && this.lineData.lines != null)
        {
            foreach (var line in lineData.lines)
            {
                if (line != null)
                {
                    // Each line is recreated with its saved ID and path. This leaves
                    // lineController pointing at the last recreated line.
                    this.CreateLine(line.StartPosition, line.EndPosition, this.Canvas.worldCamera, line, line.ID);
                    this.SendPathMessage();
                }
            }
        }
        else
        {
            // Missing saved lines give an empty set, so later code can add to lineData.lines.
            this.lineData = new LineData() { lines = new List<Line>() };
        }
        PicAnimate.Settings.Settings.Instance.AnimationPointsColor();

    }
}
