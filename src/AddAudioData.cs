/*
 * Serializable value type holding a single audio name string.
 */
using UnityEngine;

[System.Serializable]
public struct AddAudioData
{
    public string audioName;
}
