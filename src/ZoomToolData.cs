/*
 * Serializable reference type holding one integer zoom value, defaulting to zero.
 */
using UnityEngine;

[System.Serializable]
public class ZoomToolData
{
    public int zoomValue;
}
