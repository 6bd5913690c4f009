/*
 * Serializable animation settings: preset, mode and easing indices, a duration in seconds and a
 * reverse flag, with Copy producing an independent five-field duplicate for snapshots.
 */
using System;

[Serializable]
public class AnimationPropertiesData
{
    public int preset;
    public int mode;
    public int easing;
    public double seconds;
    public bool isReverseAnimation;

    public AnimationPropertiesData Copy()
    {
        return new AnimationPropertiesData
        {
            preset = preset,
            mode = mode,
            easing = easing,
            seconds = seconds,
            isReverseAnimation = isReverseAnimation
        };
    }
}
