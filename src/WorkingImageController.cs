/*
 * Polls its RectTransform's size every frame and calls the static OnSizeChanged action when the
 * size differs from the previous frame's.
 */
using UnityEngine;
using UnityEngine.Events;
using Torsatra;

[RequireComponent(typeof(RectTransform))]
public class WorkingImageController : MonoBehaviour
{
    public static UnityAction OnSizeChanged;

    private RectTransform baseImageRect;
    /// <summary>
    /// Starts at zero, so the first Update with a non-empty rect raises OnSizeChanged.
    /// </summary>
    private Vector2 lastBaseImageRectSize = Vector2.zero;

    private void Start()
    {
        baseImageRect = GetComponent<RectTransform>();
    }

    private void Update()
    {
        if (baseImageRect.rect.size.x != lastBaseImageRectSize.x || baseImageRect.rect.size.y != lastBaseImageRectSize.y)
        {
            if (OnSizeChanged != null)
            {
                OnSizeChanged();
            }
            lastBaseImageRectSize = baseImageRect.rect.size;
        }
    }
}
