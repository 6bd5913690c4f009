// Stand-in for UnityEngine.Canvas and RectTransformUtility (UI module): a screen-space canvas, so screen and world x/y coincide and cameras are ignored.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }

        /// <summary>No layout or rendering pass here.</summary>
        public static void ForceUpdateCanvases() { }
    }

    public static class RectTransformUtility
    {
        // World corners of a rect: 0 bottom-left, 1 top-left, 2 top-right, 3 bottom-right.
        private static Vector3[] Corners(RectTransform rect)
        {
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            return corners;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => new Vector2(worldPoint.x, worldPoint.y);

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            if (rect == null) return false;
            var c = Corners(rect);
            return screenPoint.x >= System.Math.Min(c[0].x, c[2].x) && screenPoint.x <= System.Math.Max(c[0].x, c[2].x)
                && screenPoint.y >= System.Math.Min(c[0].y, c[2].y) && screenPoint.y <= System.Math.Max(c[0].y, c[2].y);
        }

        /// <summary>The screen point in the rect's local space (unrotated rects: position and scale only).</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (rect == null) return false;
            var c = Corners(rect);
            Rect r = rect.rect;
            float worldW = c[2].x - c[0].x, worldH = c[2].y - c[0].y;
            float sx = worldW != 0 ? r.width / worldW : 1f, sy = worldH != 0 ? r.height / worldH : 1f;
            localPoint = new Vector2(r.xMin + (screenPoint.x - c[0].x) * sx, r.yMin + (screenPoint.y - c[0].y) * sy);
            return true;
        }

        /// <summary>The screen point on the rect's plane in world space.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            if (rect == null) return false;
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
    }
}
