/*
 * Serializable set of one integer and three boolean flags for animation points settings.
 */
using UnityEngine;

[System.Serializable]
public struct AnimationPointsData
{
    public int generatePoints;

    public bool customPath;

    public bool offsetCorners;

    public bool clickAndDrag;
}
