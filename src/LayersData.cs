/*
 * Serializable set of six boolean flags, one for each named layer.
 */
using UnityEngine;

[System.Serializable]
public struct LayersData
{
    public bool imageLayer;

    public bool maskLayer;

    public bool pointsLayer;

    public bool meshLayer;

    public bool linesLayer;

    public bool textLayer;
}
