using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One motion line, saved with the project. StartPosition, EndPosition and customPath are image UV
/// coordinates (0..1); customPath holds the start point and every point a custom path passed
/// through, ending at the end point. from and to are working values of AnimationController.
/// </summary>
[Serializable]
public class Line
{
    public int ID;

    public List<Vector2> customPath = new List<Vector2>();

    public Vector3 StartPosition;

    public Vector3 EndPosition;

    public Vector3 from;

    public Vector3 to;
}
