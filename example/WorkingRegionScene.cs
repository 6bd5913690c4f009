// The "WorkingRegion" scene: the editor with the open project.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// A partial method with no implementing declaration is removed by the compiler along with
    /// every call to it, so an unimplemented build step does nothing.
    /// </summary>
    static partial void BuildEditor(GameObject canvas);

    static partial void BuildFileMenu(GameObject canvas);

    static partial void BuildWatermark(GameObject canvas);

    static partial void BuildExport(GameObject canvas);

    private static void BuildWorkingRegion()
    {
        // The build steps run in this fixed order, and all of them share this one canvas.
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        BuildEditor(canvas);
        BuildExport(canvas);
        BuildFileMenu(canvas);
        BuildWatermark(canvas);
        BuildPixabay(canvas);
    }
}
