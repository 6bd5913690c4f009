/*
 * Five preset choices ending with Custom; an unset value is Standart, zero.
 */
using UnityEngine;

public enum AnimationPreset
{
    Standart,
    SurfWave,
    MotionMorph,
    DriftGlow,
    Custom
}
