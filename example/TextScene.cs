// The text overlays in the working region: the type tool panel.
using UnityEngine;

public static partial class Scenes
{
    static partial void BuildText(GameObject editor)
    {
        Child(editor, "TypeToolPanel").AddComponent<TypeToolPanel>();
    }
}
