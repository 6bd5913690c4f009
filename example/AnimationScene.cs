// The animation's panels in the working region: the point options and the animation properties.
using Torsatra.WorkingRegion;
using UnityEngine;

public static partial class Scenes
{
    static partial void BuildAnimation(GameObject editor)
    {
        Child(editor, "AnimationProperties").AddComponent<AnimationProperties>();
        Child(editor, "AnimationPoints").AddComponent<AnimationPoints>();
    }
}
