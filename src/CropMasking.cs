using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The crop frame over the working image. Its rectangle is kept in the image's UV units (0..1,
/// origin at the bottom-left corner) and every change is written to the project's crop mask data,
/// so the saved crop always matches the frame. Export crops the rendered frames to it.
/// </summary>
public class CropMasking : MonoBehaviour
{
    /// <summary>
    /// The shade over the image outside the crop frame.
    /// </summary>
    [SerializeField] private GameObject maskContainer;

    private static CropMasking instance;

    private Rect uvRect;
    private int cropPreset;
    private bool isSaveAspectRatio;
    /// <summary>
    /// Width over height in pixels, e.g. 1280 / 720 for 720p.
    /// </summary>
    private float aspectRatio = 1f;
    /// <summary>
    /// The smallest side a handle leaves the frame, in UV units.
    /// </summary>
    private const float MIN_SIZE = 0.01f;
    private MaskControls controls;

    public static CropMasking Instance { get => instance; }

    public Rect UVRect
    {
        get
        {
            return uvRect;
        }
        set
        {
            uvRect = value;
            UpdateSavedMaskData();
        }
    }

    /// <summary>
    /// Index of the crop tool's preset (Constants.CROP_TOOL_PANEL_*_INDEX); export picks its output
    /// size from it.
    /// </summary>
    public int CropPreset { get => cropPreset; set => cropPreset = value; }

    public bool IsHideMaskContainer { set => maskContainer.SetActive(!value); }

    /// <summary>
    /// Turning it on fits the frame to the current aspect ratio.
    /// </summary>
    public bool IsSaveAspectRatio
    {
        set
        {
            isSaveAspectRatio = value;

            if (isSaveAspectRatio)
            {
                FitToAspectRatio();
            }
        }
    }

    public MaskControls Controls { get => controls; }

    /// <summary>
    /// The frame starts where the project saved it.
    /// </summary>
    private void Awake()
    {
        instance = this;
        controls = new MaskControls(this);

        CropMaskData data = ProjectManager.Instance.Data.cropMaskData;
        uvRect = new Rect(data.MaskNormalizedMinCornerX, data.MaskNormalizedMinCornerY, data.MaskNormalizedWidth, data.MaskNormalizedHeight);
    }

    /// <summary>
    /// Sets the ratio the frame keeps while IsSaveAspectRatio is on, and fits the frame to it then.
    /// </summary>
    public void SetAspectRatio(float width, float height)
    {
        aspectRatio = width / height;

        if (isSaveAspectRatio)
        {
            FitToAspectRatio();
        }
    }

    /// <summary>
    /// Drags a handle by the pointer's movement since the last event. side is (0, 0) for the frame
    /// itself, which moves within the image; else -1 or 1 in x and y name the left or right and the
    /// bottom or top side the handle moves (0: neither), within the image. With IsSaveAspectRatio the
    /// height follows the width (for a top or bottom handle the width follows the height) and the
    /// sides across from the handle stay.
    /// </summary>
    public void DragHandle(Vector2 side, PointerEventData data)
    {
        Vector3 delta = VectorHelper.GetUV(data.position) - VectorHelper.GetUV(data.position - data.delta);
        if (side == Vector2.zero)
        {
            UVRect = new Rect(Mathf.Clamp(uvRect.x + delta.x, 0f, 1f - uvRect.width), Mathf.Clamp(uvRect.y + delta.y, 0f, 1f - uvRect.height), uvRect.width, uvRect.height);
            return;
        }

        float xMin = uvRect.xMin, yMin = uvRect.yMin, xMax = uvRect.xMax, yMax = uvRect.yMax;
        if (side.x < 0) xMin = Mathf.Clamp(xMin + delta.x, 0f, xMax - MIN_SIZE);
        if (side.x > 0) xMax = Mathf.Clamp(xMax + delta.x, xMin + MIN_SIZE, 1f);
        if (side.y < 0) yMin = Mathf.Clamp(yMin + delta.y, 0f, yMax - MIN_SIZE);
        if (side.y > 0) yMax = Mathf.Clamp(yMax + delta.y, yMin + MIN_SIZE, 1f);

        if (isSaveAspectRatio)
        {
            Texture2D image = LayersController.Instance.OriginalTexture;
            float uvRatio = aspectRatio * image.height / image.width;
            float roomX = side.x < 0 ? xMax : 1f - xMin;
            float roomY = side.y < 0 ? yMax : 1f - yMin;
            float width = System.Math.Min(System.Math.Min(side.x != 0 ? xMax - xMin : (yMax - yMin) * uvRatio, roomX), roomY * uvRatio);
            float height = width / uvRatio;
            xMin = side.x < 0 ? xMax - width : xMin;
            yMin = side.y < 0 ? yMax - height : yMin;
            xMax = xMin + width;
            yMax = yMin + height;
        }

        UVRect = Rect.MinMaxRect(xMin, yMin, xMax, yMax);
    }

    public void UpdateSavedMaskData()
    {
        CropMaskData data = new CropMaskData();
        data.MaskNormalizedMinCornerX = uvRect.x;
        data.MaskNormalizedMinCornerY = uvRect.y;
        data.MaskNormalizedWidth = uvRect.width;
        data.MaskNormalizedHeight = uvRect.height;

        ProjectManager.Instance.Data.cropMaskData = data;
    }

    /// <summary>
    /// The frame becomes the largest rectangle of the ratio that fits the image, centred on it.
    /// The ratio is in pixels, so it is turned into UV units by the image's own ratio. Example: 1:1
    /// on a 1920x1080 image gives width 0.5625 and height 1.
    /// </summary>
    private void FitToAspectRatio()
    {
        Texture2D image = LayersController.Instance.OriginalTexture;
        float uvRatio = aspectRatio * image.height / image.width;
        float width = 1f;
        float height = 1f;

        if (uvRatio > 1f)
        {
            height = 1f / uvRatio;
        }
        else
        {
            width = uvRatio;
        }

        UVRect = new Rect((1f - width) * 0.5f, (1f - height) * 0.5f, width, height);
    }

    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// The frame's controls.
    /// </summary>
    public class MaskControls
    {
        private readonly CropMasking cropMasking;

        public MaskControls(CropMasking cropMasking)
        {
            this.cropMasking = cropMasking;
        }

        /// <summary>
        /// Puts the frame back over the whole image, or the largest part of it with the kept ratio.
        /// </summary>
        public void ResetMask()
        {
            if (cropMasking.isSaveAspectRatio)
            {
                cropMasking.FitToAspectRatio();
            }
            else
            {
                cropMasking.UVRect = new Rect(0f, 0f, 1f, 1f);
            }
        }
    }
}
