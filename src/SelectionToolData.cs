/*
 * Serializable pair of flags for the direct and lasso selection modes.
 */
using UnityEngine;

[System.Serializable]
public struct SelectionToolData
{
    public bool directSelection;
    public bool lassoSelection;
}
