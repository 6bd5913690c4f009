/*
 * Serializable pair of boolean flags stored for the automated mask tool.
 */
using UnityEngine;

[System.Serializable]
public struct AutomatedMaskToolData
{
    public bool areaToMask;

    public bool areaToAnimate;
}
