// The "WorkingRegion" scene: the editor with the open project.
using UnityEngine;

public static partial class Scenes
{
    private static void BuildWorkingRegion()
    {
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
    }
}
