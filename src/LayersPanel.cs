/*
 * Drives the layers panel: six toggles show or hide parts of the scene (background image and extra
 * objects, highlight mask, animation points and mesh, background and foreground lines, input
 * text), swap each toggle's enabled and disabled icons, and record changes as undo steps. Start
 * builds a default LayersData, and Initialize pushes it into the toggles; after that, the toggle
 * handlers call AddUndoRedoEvent. AddUndoRedoEvent hands UndoController an undo closure and a redo
 * closure. Both restore a LayersData through Initialize with initialized cleared, so restoring a
 * state records no new step.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using System;

public class LayersPanel : MonoBehaviour
{
    [Header("Layers")]
    [SerializeField]
    Toggle layersToggle;

    [Header("Layers Toggles")]
    [Header("Image Layer")]
    [SerializeField]
    Toggle imageLayerToggle;
    [SerializeField]
    Image imageLayerDisableIcon, imageLayerEnableIcon;

    [Header("Mask Layer")]
    [SerializeField]
    Toggle maskLayerToggle;
    [SerializeField]
    Image maskLayerDisableIcon, maskLayerEnableIcon;

    [Header("Points Layer")]
    [SerializeField]
    Toggle pointsLayerToggle;
    [SerializeField]
    Image pointsLayerDisableIcon, pointsLayerEnableIcon;

    [Header("Mesh Layer")]
    [SerializeField]
    Toggle meshLayerToggle;
    [SerializeField]
    GameObject meshLayerButton;
    [SerializeField]
    Image meshLayerDisableIcon, meshLayerEnableIcon;

    [Header("Lines Layer")]
    [SerializeField]
    Toggle linesLayerToggle;
    [SerializeField]
    Image linesLayerDisableIcon, linesLayerEnableIcon;

    [Header("Text Layer")]
    [SerializeField]
    Toggle textLayerToggle;
    [SerializeField]
    Image textLayerDisableIcon, textLayerEnableIcon;

    /// <summary>
    /// layersToolData is the layer state last recorded. layersToolDataUndo is assigned from it in
    /// AddUndoRedoEvent before the toggles are read in.
    /// </summary>
    LayersData layersToolData, layersToolDataUndo;

    /// <summary>
    /// False until Initialize has pushed a LayersData into the toggles. While it is false, the
    /// toggle handlers still change visibility and icons but record no undo step.
    /// </summary>
    bool initialized = false;

    /// <summary>
    /// Shared instance set in Awake and cleared in OnDestroy, so it reads null once this panel is
    /// destroyed.
    /// </summary>
    public static LayersPanel Instance;

    //Objects that use the Layers toggles
    [SerializeField]
    List<GameObject> objectsToShowHide;

    public void Awake ()
    {
        Instance = this;
    }

    public void Start ()
    {
        // Default layer state: every layer is visible except the mesh.
        layersToolData = new LayersData ();
        layersToolData.imageLayer = true;
        layersToolData.maskLayer = true;
        layersToolData.pointsLayer = true;
        layersToolData.meshLayer = false;
        layersToolData.linesLayer = true;
        layersToolData.textLayer = true;

        // Initialize sets the toggles from these defaults and only then sets initialized, so the
        // start-up state is not recorded as an undo step.
        Initialize ();
    }

    /// <summary>
    /// These read the toggles' live isOn values, not the recorded LayersData.
    /// </summary>
    public bool PointsLayerToggleEnabled { get { return pointsLayerToggle.isOn; } }
    public bool MeshLayerToggleEnabled { get { return meshLayerToggle.isOn; } }
    public Toggle MeshLayerToggle { get { return meshLayerToggle; } set { meshLayerToggle = value; } }
    public GameObject MeshLayerButton { get { return meshLayerButton; } set { meshLayerButton = value; } }
    public Toggle MaskLayerToggle { get { return maskLayerToggle; } set { maskLayerToggle = value; } }
    public Toggle LinesLayerToggle { get { return linesLayerToggle; } set { linesLayerToggle = value; } }
    public Toggle ImageLayerToggle { get { return imageLayerToggle; } set { imageLayerToggle = value; } }
    public Toggle TextLayerToggle { get { return textLayerToggle; } set { textLayerToggle = value; } }

    /// <summary>
    /// Shows or hides the background transform and every object in objectsToShowHide together. When
    /// LayersController.Instance is null, only the icons change.
    /// </summary>
    public void OnImageLayerToggle (bool state)
    {
        if (LayersController.Instance != null)
        {
            LayersController.Instance.BgTransform.gameObject.SetActive (state);
            
            foreach (GameObject go in objectsToShowHide)
            {
                go.SetActive (state);
            }
        }
        imageLayerDisableIcon.enabled = !state;
        imageLayerEnableIcon.enabled = state;
        // Image, mask and lines changes are not recorded while an animation is playing. The
        // points, mesh and text handlers have no such check.
        if (initialized && !AnimationController.Instance.IsAnimationPlaying)
            AddUndoRedoEvent ();
    }

    /// <summary>
    /// The layer buttons can only switch their toggle on, never off. Setting isOn from false to
    /// true raises the toggle's change event, which runs the matching handler.
    /// </summary>
    public void OnImageLayerButton ()
    {
        if (!imageLayerToggle.isOn)
            imageLayerToggle.isOn = true;
    }

    public void OnMaskLayerToggle (bool state)
    {
        if (LayersController.Instance != null)
        {
            LayersController.Instance.HighlightMask.gameObject.SetActive (state);
        }
        maskLayerDisableIcon.enabled = !state;
        maskLayerEnableIcon.enabled = state;
        if (initialized && !AnimationController.Instance.IsAnimationPlaying)
            AddUndoRedoEvent ();
    }

    /// <summary>
    /// Acts only when state is true, so a button event carrying false changes nothing.
    /// </summary>
    public void OnMaskLayerButton (bool state)
    {
        if (state && !maskLayerToggle.isOn)
            maskLayerToggle.isOn = true;
    }

    public void OnPointsLayerToggle (bool state)
    {
        // Passes both toggles' current values rather than state, so points and mesh visibility are
        // re-applied together. The mesh handler makes the same call.
        AnimationLinesController.Instance.ShowHideLinesAndMesh (pointsLayerToggle.isOn, meshLayerToggle.isOn);
        pointsLayerDisableIcon.enabled = !state;
        pointsLayerEnableIcon.enabled = state;

        if (initialized)
            AddUndoRedoEvent ();
    }

    public void OnPointsLayerButton (bool state)
    {
        if (state && !pointsLayerToggle.isOn)
            pointsLayerToggle.isOn = true;
    }

    public void OnMeshLayerToggle (bool state)
    {
        AnimationLinesController.Instance.ShowHideLinesAndMesh (pointsLayerToggle.isOn, meshLayerToggle.isOn);
        meshLayerDisableIcon.enabled = !state;
        meshLayerEnableIcon.enabled = state;
        if (initialized)
            AddUndoRedoEvent ();
    }

    public void OnMeshLayerButton (bool state)
    {
        if (state && !meshLayerToggle.isOn)
            meshLayerToggle.isOn = true;
    }

    public void OnLinesLayerToggle (bool state)
    {
        if (LayersController.Instance != null)
        {
            LayersController.Instance.BackgroundLines.gameObject.SetActive (state);
            LayersController.Instance.ForegroundLines.gameObject.SetActive (state);
        }
        linesLayerDisableIcon.enabled = !state;
        linesLayerEnableIcon.enabled = state;
        if (initialized && !AnimationController.Instance.IsAnimationPlaying)
            AddUndoRedoEvent ();
    }

    public void OnLinesLayerButton (bool state)
    {
        if (state && !linesLayerToggle.isOn)
            linesLayerToggle.isOn = true;
    }

    public void OnTextLayerToggle (bool state)
    {
        TypeToolPanel.Instance.ParentForInputText.gameObject.SetActive (state);
        textLayerDisableIcon.enabled = !state;
        textLayerEnableIcon.enabled = state;
        if (initialized)
            AddUndoRedoEvent ();
    }

    public void OnTextLayerButton (bool state)
    {
        if (state && !textLayerToggle.isOn)
            textLayerToggle.isOn = true;
    }

    public void OnCloseLayersPanel ()
    {
        layersToggle.isOn = false;
    }

    /// <summary>
    /// Assigns layersToolData to layersToolDataUndo, then overwrites layersToolData's fields from
    /// the six toggles. If the two then compare equal, nothing is registered. Otherwise
    /// UndoController receives an undo closure over undoData and a redo closure over redoData.
    /// </summary>
    void AddUndoRedoEvent ()
    {
        // Repeats the callers' initialized check, so a call made before Initialize or during
        // Undo/Redo does nothing.
        if (initialized)
        {
            layersToolDataUndo = layersToolData;
            layersToolData.imageLayer = imageLayerToggle.isOn;
            layersToolData.maskLayer = maskLayerToggle.isOn;
            layersToolData.pointsLayer = pointsLayerToggle.isOn;
            layersToolData.meshLayer = meshLayerToggle.isOn;
            layersToolData.linesLayer = linesLayerToggle.isOn;
            layersToolData.textLayer = textLayerToggle.isOn;

            if (layersToolDataUndo.Equals (layersToolData))
                return;

            LayersData undoData = layersToolDataUndo;
            LayersData redoData = layersToolData;

            UndoController.Instance.Add (() => Undo (undoData), () => Redo (redoData));
        }
    }

    /// <summary>
    /// Pushes layersToolData into the six toggles; each isOn assignment that changes a value raises
    /// that toggle's change event. initialized is set last, so handlers fired from here apply
    /// visibility and icons without recording an undo step.
    /// </summary>
    void Initialize ()
    {
        imageLayerToggle.isOn = layersToolData.imageLayer;
        maskLayerToggle.isOn = layersToolData.maskLayer;
        pointsLayerToggle.isOn = layersToolData.pointsLayer;
        meshLayerToggle.isOn = layersToolData.meshLayer;
        linesLayerToggle.isOn = layersToolData.linesLayer;
        textLayerToggle.isOn = layersToolData.textLayer;
        initialized = true;
    }

    /// <summary>
    /// Undo and Redo do the same work with different data: clear initialized, adopt the given
    /// state, and re-apply it through Initialize, which sets initialized back to true.
    /// </summary>
    void Undo (LayersData data)
    {
        initialized = false;
        layersToolData = data;
        Initialize ();
    }

    void Redo (LayersData data)
    {
        initialized = false;
        layersToolData = data;
        Initialize ();
    }

    void OnDestroy ()
    {
        // Clears the static reference so it does not point at a destroyed panel.
        Instance = null;
    }
}
