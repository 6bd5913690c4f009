// Stand-in for UnityEngine.UI layout and effect components (GridLayoutGroup, ContentSizeFitter, AspectRatioFitter, Shadow): they keep their settings; nothing is laid out or drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GridLayoutGroup : UIBehaviour
    {
        public int constraintCount { get; set; } = 2;
    }

    public class ContentSizeFitter : UIBehaviour
    {
        /// <summary>No layout pass here: the size stays as set.</summary>
        public void SetLayoutHorizontal() { }

        /// <summary>No layout pass here: the size stays as set.</summary>
        public void SetLayoutVertical() { }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public float aspectRatio { get; set; } = 1f;
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }
}
