using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// LineController, one motion line on screen: its LineRenderer, the start point (the Toggle child
/// tagged StartAnimatedPoint) and the end point, which lives under
/// AnimationLinesController.EndPointsParent. Positions are given in image UV coordinates.
/// </summary>
public class LineController : MonoBehaviour
{
    // * Serialized Fields, can be changed from a Editor
    [SerializeField] LineRenderer lineRenderer;
    [SerializeField] Toggle startPoint;
    [SerializeField] Image endPoint;

    // * Private members
    private Line line;

    // * Cached getters
    public LineRenderer LineRenderer { get => this.lineRenderer; }
    /// <summary>
    /// Created on first use, so every instantiated line has a Line of its own.
    /// </summary>
    public Line Line { get => this.line ?? (this.line = new Line()); }

    // * EventHandlers
    private void Awake()
    {
        // All end points share one parent, so they are shown, hidden and cleared together.
        this.endPoint.transform.SetParent(AnimationLinesController.Instance.EndPointsParent, true);
    }

    // * CustomFunctions
    public void SetPositioForStartPoint(Vector3 position)
    {
        this.Line.StartPosition = position;
        this.startPoint.transform.position = VectorHelper.GetConvertedWorldPosition(position);
        // A new line's path begins at its start point; a loaded path is kept as it is.
        if (this.Line.customPath.Count == 0)
        {
            this.Line.customPath.Add(position);
        }
    }

    /// <summary>
    /// Moves the end point. A custom path grows by each new position; a direct line keeps a path of
    /// two points, start and end.
    /// </summary>
    public void SetPositioForEndPoint(Vector3 position)
    {
        this.Line.EndPosition = position;
        this.endPoint.transform.position = VectorHelper.GetConvertedWorldPosition(position);
        List<Vector2> path = this.Line.customPath;
        if (Torsatra.WorkingRegion.AnimationPoints.Instance.IsCustomPaths)
        {
            if (path[path.Count - 1] != (Vector2)position)
            {
                path.Add(position);
            }
        }
        else if (path.Count < 2)
        {
            path.Add(position);
        }
        else
        {
            path[path.Count - 1] = position;
        }
    }

    /// <summary>
    /// Moves the whole line (start, end and path) by the pointer's movement since the last event.
    /// </summary>
    public void Drag(PointerEventData data)
    {
        Vector3 offset = VectorHelper.GetUV(data.position) - VectorHelper.GetUV(data.position - data.delta);
        for (int i = 0; i < this.Line.customPath.Count; i++)
        {
            this.Line.customPath[i] += (Vector2)offset;
        }
        this.SetPositioForStartPoint(this.Line.StartPosition + offset);
        this.SetPositioForEndPoint(this.Line.EndPosition + offset);
        this.ShowAsCustomPathOrLikeDirectLine();
    }

    /// <summary>
    /// Removes the line from the saved data and, when it was there, destroys its objects.
    /// </summary>
    public void TryDelete()
    {
        if (AnimationLinesController.Instance.RemoveLine(this.Line))
        {
            Destroy(this.endPoint.gameObject);
            Destroy(this.gameObject);
        }
    }

    // * Start point's pointer events
    /// <summary>
    /// A press with the button the points tool does not add with (left with the delete tool, right
    /// with the add tool) deletes the line, one undo step.
    /// </summary>
    public void OnPointerDown(BaseEventData data)
    {
        var points = Torsatra.WorkingRegion.AnimationPoints.Instance;
        var button = ((PointerEventData)data).button;
        if (points.AnimationPointsActive && ((points.DeletePointsToggle.isOn && button == PointerEventData.InputButton.Left) || (points.AddPointsToggle.isOn && button == PointerEventData.InputButton.Right)))
        {
            AnimationLinesController.Instance.UpdateUndoData();
            this.TryDelete();
            AnimationLinesController.Instance.RegisterUndoRedo();
        }
    }

    /// <summary>
    /// Dragging the start point drags the selected points with it.
    /// </summary>
    public void OnBeginDrag(BaseEventData data)
    {
        SelectionToolPanel.Instance.BeginDragPoints(this);
    }

    // * Message receivers (SendMessage / BroadcastMessage)
    public void SelectOrDeselectPoints(bool state)
    {
        this.startPoint.isOn = state;
    }

    public void Interactable(bool state)
    {
        this.startPoint.interactable = state;
    }

    public void ShowHideLine(bool state)
    {
        this.lineRenderer.enabled = state;
    }

    /// <summary>
    /// Draws the whole custom path when custom paths are on, else the straight line from start to
    /// end.
    /// </summary>
    public void ShowAsCustomPathOrLikeDirectLine()
    {
        if (Torsatra.WorkingRegion.AnimationPoints.Instance.IsCustomPaths)
        {
            this.lineRenderer.positionCount = this.Line.customPath.Count;
            for (int i = 0; i < this.Line.customPath.Count; i++)
            {
                this.lineRenderer.SetPosition(i, VectorHelper.GetConvertedWorldPosition(this.Line.customPath[i]));
            }
        }
        else
        {
            this.lineRenderer.positionCount = 2;
            this.lineRenderer.SetPosition(0, VectorHelper.GetConvertedWorldPosition(this.Line.StartPosition));
            this.lineRenderer.SetPosition(1, VectorHelper.GetConvertedWorldPosition(this.Line.EndPosition));
        }
    }

    public void DisableController()
    {
        this.enabled = false;
    }

    public void EnableController()
    {
        this.enabled = true;
    }

    /// <summary>
    /// The first colour of the option is the start point's, the last the end point's.
    /// </summary>
    public void SetColorOfPoints(List<Color> colors)
    {
        this.startPoint.targetGraphic.color = colors[0];
        this.endPoint.color = colors[colors.Count - 1];
    }
}
