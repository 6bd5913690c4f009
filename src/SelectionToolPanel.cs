/*
 * Handles rectangle (direct) selection of animation points and owns the shared list of selected
 * points. A pointer down deselects all points and records the start position. While the button is
 * held, OnGUI draws and stores the rectangle, and each drag rebuilds selectedPoints from the
 * tagged points inside it. LassoSelection fills the same list. BeginDragPoints, DragPoints and
 * EndDragPoints move every selected point and register one undo step per drag, and DeletePoints
 * removes them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class SelectionToolPanel : MonoBehaviour
{
    [Header("Selection Tool")]
    [SerializeField]
    Toggle selectionToolToggle;
    [SerializeField]
    GameObject selectionToolPanel;

    [Header("Selection Types Toggles")]
    [SerializeField]
    Toggle directSelectionToolToggle;
    [SerializeField]
    Toggle lassoSelectionToolToggle;

    /// <summary>
    /// Line controllers of the selected points. The list is cleared and rebuilt on every rectangle
    /// drag and every lasso release.
    /// </summary>
    [SerializeField]
    List<LineController> selectedPoints = new List<LineController> ();

    Vector2 startMousePosition;
    bool isDrawDirectSelection;
    bool isDrawLassoSelection;
    /// <summary>
    /// Last rectangle drawn by OnGUI, in GUI coordinates where y grows downward from the top of the
    /// screen.
    /// </summary>
    Rect rectSelection;

    public static SelectionToolPanel Instance;

    private void Awake ()
    {
        Instance = this;
    }

    public void Start ()
    {
        // Registers the sub-panel so ToggleController.SetFileToggleState can hide it.
        ToggleController.Instance.RegisterToggleGroupPanel (selectionToolPanel);
    }

    public bool IsSelectionToolActive { get { return selectionToolToggle.isOn; } }
    public bool DirectSelection { get { return directSelectionToolToggle.isOn; } }
    public bool LassoSelection { get { return lassoSelectionToolToggle.isOn; } }
    public List<LineController> SelectedPoints { get { return selectedPoints; } set { selectedPoints = value; } }

    public void ShowHidePanel (bool state)
    {
        ToggleController.Instance.SetToggleGroupState (selectionToolPanel, state);
    }

    public void UpdateToggleState (bool state)
    {
        AnimationLinesController.Instance.UpdateInteractiveState (state);
    }

    /// <summary>
    /// Choosing a selection type closes the sub-panel; turning one off does nothing.
    /// </summary>
    public void OnDirectSelectionTool (bool state)
    {
        if (state)
        {
            ShowHidePanel (false);
        }
    }

    public void OnLassoSelectionTool (bool state)
    {
        if (state)
        {
            isDrawLassoSelection = LassoSelection;
            ShowHidePanel (false);
        }
    }

    public void OnPointerDown (BaseEventData eventData)
    {
        // Rectangle drawing starts only when the selection tool is on and lasso mode is not
        // chosen.
        isDrawDirectSelection = IsSelectionToolActive && !LassoSelection;

        // Deselects every point under the line renderer parent. DontRequireReceiver lets children
        // without SelectOrDeselectPoints be skipped quietly.
        AnimationLinesController.Instance.LineRendererParent.BroadcastMessage ("SelectOrDeselectPoints", false, SendMessageOptions.DontRequireReceiver);
        
        startMousePosition = Input.mousePosition;
    }

    public void OnPointerUp (BaseEventData eventData)
    {
        isDrawDirectSelection = false;
    }

    public void OnDrag (BaseEventData eventData)
    {
        PointerEventData pointerData = (PointerEventData)eventData;

        // pressEventCamera is the camera that received the press; it is used to project points to
        // the screen.
        DrawDirectSelection (pointerData.pressEventCamera);
    }

    /// <summary>
    /// On each drag event, clears selectedPoints and rescans every Toggle in the scene. Points
    /// tagged START_ANIMATION_POINT inside the rectangle are selected, and the others are
    /// deselected. When isDrawDirectSelection is false, every tagged point is deselected and the
    /// list stays empty.
    /// </summary>
    private void DrawDirectSelection (Camera renderCamera)
    {
        selectedPoints.Clear ();

        foreach (Toggle t in Object.FindObjectsOfType<Toggle> ())
        {
            if (t.gameObject.tag == Constants.START_ANIMATION_POINT)
            {
                if (IsWithinSelectionBounds (renderCamera, t.gameObject.transform.position))
                {
                    t.gameObject.SendMessageUpwards ("SelectOrDeselectPoints", true);
                    // The LineController is read from the point's parent object, not from the
                    // point itself.
                    SelectedPoints.Add (t.gameObject.transform.parent.GetComponent<LineController> ());
                }
                else
                    t.gameObject.SendMessageUpwards ("SelectOrDeselectPoints", false);
            }
        }
    }

    //to draw the direct selection rect
    private void OnGUI ()
    {
        // Draws and updates rectSelection only while the pointer is held in direct mode; GUI
        // drawing calls are valid only inside OnGUI.
        if (isDrawDirectSelection)
        {
            rectSelection = RectSelection.DrawRect (startMousePosition);
        }
    }

    /// <summary>
    /// WorldToScreenPoint measures y from the bottom, so y is flipped to match the GUI rectangle.
    /// For example, with Screen.height 1080, a point at screen y 80 is tested at y 1000. Returns
    /// false whenever no rectangle is being drawn.
    /// </summary>
    public bool IsWithinSelectionBounds (Camera camera, Vector3 position)
    {
        if (!isDrawDirectSelection)
            return false;

        var screenPosition = RectTransformUtility.WorldToScreenPoint (camera, position);
        screenPosition.y = Screen.height - screenPosition.y;

        return rectSelection.Contains (screenPosition);
    }

    /// <summary>
    /// Undo data is taken before anything moves. With fewer than two points selected, the selection
    /// is reset to only the dragged point. With two or more, the dragged point joins the group, so
    /// all of them move together.
    /// </summary>
    public void BeginDragPoints (LineController lineController)
    {
        AnimationLinesController.Instance.UpdateUndoData ();

        if (selectedPoints.Count < 2)
        {
            selectedPoints.Clear ();
            AnimationLinesController.Instance.LineRendererParent.BroadcastMessage ("SelectOrDeselectPoints", false);
        }

        if (!selectedPoints.Contains (lineController))
            selectedPoints.Add (lineController);

        lineController.SelectOrDeselectPoints (true);
    }

    public void DragPoints (PointerEventData data)
    {
        foreach (LineController l in selectedPoints)
        {
            l.Drag (data);
        }
    }

    /// <summary>
    /// Each moved line is pushed to AnimationLinesController, then one undo step is registered for
    /// the whole drag, pairing with UpdateUndoData in BeginDragPoints.
    /// </summary>
    public void EndDragPoints (PointerEventData data)
    {
        foreach (LineController l in selectedPoints)
        {
            AnimationLinesController.Instance.UpdateLine (l.Line);
        }

        AnimationLinesController.Instance.RegisterUndoRedo ();
    }

    public void DeletePoints ()
    {
        // Same pattern as a drag: take undo data, delete each selected point, empty the list, then
        // register one undo step.
        AnimationLinesController.Instance.UpdateUndoData ();

        foreach (LineController l in selectedPoints)
        {
            l.TryDelete ();
        }
        selectedPoints.Clear ();

        AnimationLinesController.Instance.RegisterUndoRedo ();
    }

    void OnDestroy ()
    {
        Instance = null;
    }
}
