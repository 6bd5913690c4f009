/*
 * Three easing choices; an unset field defaults to Linear, value zero.
 */
using UnityEngine;

public enum AnimationEasing
{
    Linear,
    Sine,
    Cosine,
}
