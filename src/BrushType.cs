/*
 * Serializable choice of brush shape; an unset value is Circle, zero.
 */
using UnityEngine;

[System.Serializable]
public enum BrushType
{
    Circle, Square
}
