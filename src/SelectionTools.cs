/*
 * Implements lasso selection of animation points, plus the rectangle drawing used by direct
 * selection. In lasso mode, LassoSelection clears the selection on pointer down and adds each new
 * pointer position to a LineRenderer path while dragging. On release, it tests every animated
 * point against that path with an even-odd crossing test and fills
 * SelectionToolPanel.SelectedPoints with the points inside. RectSelection builds a screen
 * rectangle from the press position and the current mouse position, then draws it as a tinted fill
 * with a thin border.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System;

public class LassoSelection : MonoBehaviour
{
    [SerializeField]
    LineRenderer line;
    /// <summary>
    /// Lasso outline in drawing order. ContainsPoint treats it as closed, running from the last
    /// point back to the first.
    /// </summary>
    [SerializeField]
    List<Vector3> pointsList;
    private Vector3 mousePos;

    public void OnPointerDown (BaseEventData eventData)
    {
        if (SelectionToolPanel.Instance.IsSelectionToolActive && SelectionToolPanel.Instance.LassoSelection)
        {
            AnimationLinesController.Instance.LineRendererParent.BroadcastMessage ("SelectOrDeselectPoints", false, SendMessageOptions.DontRequireReceiver);

            // Pointer down empties both the drawn line and the point list, so a new lasso starts
            // from nothing.
            line.SetVertexCount (0);
            pointsList.RemoveRange (0, pointsList.Count);
        }
    }

    public void OnPointerUp (BaseEventData eventData)
    {
        if (SelectionToolPanel.Instance.IsSelectionToolActive && SelectionToolPanel.Instance.LassoSelection)
        {
            // The selection is evaluated once, on release, and then the lasso is erased.
            CheckPoints (pointsList);
            pointsList.Clear ();
            line.positionCount = 0;
        }
    }

    public void OnDrag (BaseEventData eventData)
    {
        PointerEventData pointerData = (PointerEventData)eventData;

        if (SelectionToolPanel.Instance.IsSelectionToolActive && SelectionToolPanel.Instance.LassoSelection)
        {
            DrawLasso ();
        }
    }

    //function to draw the lasso for selection
    void DrawLasso ()
    {
        Vector3 lassoPosition = VectorHelper.GetConvertedWorldPosition (VectorHelper.GetUV (Input.mousePosition));
        // A position already in the list is skipped, so holding the mouse still adds nothing. Each
        // added point rewrites every position of the line.
        if (!pointsList.Contains (lassoPosition))
        {
            pointsList.Add (lassoPosition);
            line.positionCount = pointsList.Count;

            for (int i = 0; i < pointsList.Count; i++)
            {
                line.SetPosition (i, pointsList [i]);
            }
        }
    }

    //function to check the bounds of the created lasso for the selection
    void CheckPoints (List<Vector3> pointsList)
    {
        // Earlier entries are dropped from the list here; the visual deselection already happened
        // on pointer down.
        SelectionToolPanel.Instance.SelectedPoints.Clear ();

        if (AnimationLinesController.Instance.AnimatedPoints.Length > 0)
        {
            foreach (GameObject g in AnimationLinesController.Instance.AnimatedPoints)
            {
                // Skips entries that are null or destroyed, since destroyed Unity objects test
                // false.
                if (g)
                {
                    // Converted with the same VectorHelper calls used for the lasso positions.
                    Vector2 pos = VectorHelper.GetConvertedWorldPosition (VectorHelper.GetUV (g.transform.position));

                    if (ContainsPoint (pointsList, pos))
                    {
                        g.SendMessageUpwards ("SelectOrDeselectPoints", true);
                        SelectionToolPanel.Instance.SelectedPoints.Add (g.gameObject.transform.parent.GetComponent<LineController> ());
                    }
                }
            }
        }
    }

    //function to check if the point is within the bounds or not
    bool ContainsPoint (List<Vector3> listOfPoints, Vector2 point)
    {
        // Even-odd test: each edge runs from vertex j to vertex i, with j starting at the last
        // vertex so the closing edge is included. An edge that straddles point.y and crosses to
        // the right of point flips inside. Example: square (0,0),(2,0),(2,2),(0,2) with point
        // (1,1): only edge (2,0)-(2,2) qualifies, crossing at x 2 > 1, so the result is true.
        // Fewer than three points never give true, and z is ignored.
        int j = listOfPoints.Count - 1;
        bool inside = false;
        for (int i = 0; i < listOfPoints.Count; j = i++)
        {
            // The half-open straddle test counts a shared vertex once and requires the two y
            // values to differ, so the division never has a zero divisor.
            if (((listOfPoints [i].y <= point.y && point.y < listOfPoints [j].y) ||
                (listOfPoints [j].y <= point.y && point.y < listOfPoints [i].y)) &&
                (point.x < (listOfPoints [j].x - listOfPoints [i].x) * (point.y - listOfPoints [i].y) /
                (listOfPoints [j].y - listOfPoints [i].y) + listOfPoints [i].x))
                inside = !inside;
        }
        return inside;
    }
}

public static class RectSelection
{
    /// <summary>
    /// The fill uses alpha 0.25; the border uses the same RGB fully opaque.
    /// </summary>
    static Color RECT_COLOR = new Color(0.8f, 0.8f, 0.95f, 0.25f);
    static Color BORDER_COLOR = new Color(0.8f, 0.8f, 0.95f);
    const float BORDER_THICKNESS = 1.0f;

    //function to draw the rect area for direct selection
    public static Rect DrawRect (Vector2 startMousePosition)
    {
        // Has to be called from OnGUI, where GUI drawing is valid.
        var rect = GetScreenRect (startMousePosition, Input.mousePosition);

        DrawScreenRect (rect, RECT_COLOR);
        DrawScreenRectBorder (rect, BORDER_THICKNESS, BORDER_COLOR);

        return rect;
    }

    /// <summary>
    /// Flips both y values into GUI space and takes component-wise min and max, so dragging in any
    /// direction gives a positive size. Example: Screen.height 1000, press (100, 700), mouse (300,
    /// 500) gives corners (100, 300) and (300, 500), a 200 by 200 rect.
    /// </summary>
    static Rect GetScreenRect (Vector3 screenPosition1, Vector3 screenPosition2)
    {
        screenPosition1.y = Screen.height - screenPosition1.y;
        screenPosition2.y = Screen.height - screenPosition2.y;
        var topLeft = Vector3.Min (screenPosition1, screenPosition2);
        var bottomRight = Vector3.Max (screenPosition1, screenPosition2);
        return Rect.MinMaxRect (topLeft.x, topLeft.y, bottomRight.x, bottomRight.y);
    }

    static void DrawScreenRect (Rect rect, Color color)
    {
        // GUI.color tints the white texture; it is reset to white so later GUI drawing is not
        // tinted.
        GUI.color = color;
        GUI.DrawTexture (rect, WhiteTexture);
        GUI.color = Color.white;
    }

    /// <summary>
    /// Created once, on first use, as a 1x1 white texture and reused for every draw.
    /// </summary>
    static Texture2D WhiteTexture
    {
        get
        {
            if (whiteTexture == null)
            {
                whiteTexture = new Texture2D (1, 1);
                whiteTexture.SetPixel (0, 0, Color.white);
                whiteTexture.Apply ();
            }

            return whiteTexture;
        }
    }
    static Texture2D whiteTexture;

    /// <summary>
    /// Draws four strips of the given thickness along the inside of the rectangle's edges, so the
    /// border does not enlarge the rectangle.
    /// </summary>
    static void DrawScreenRectBorder (Rect rect, float thickness, Color color)
    {
        // Top
        DrawScreenRect (new Rect (rect.xMin, rect.yMin, rect.width, thickness), color);
        // Left
        DrawScreenRect (new Rect (rect.xMin, rect.yMin, thickness, rect.height), color);
        // Right
        DrawScreenRect (new Rect (rect.xMax - thickness, rect.yMin, thickness, rect.height), color);
        // Bottom
        DrawScreenRect (new Rect (rect.xMin, rect.yMax - thickness, rect.width, thickness), color);
    }
}
