/*
 * Paints a highlight mask with a pointer-driven brush over a preview image, and the mask decides
 * how the background and foreground layers are built. Init must run first to take the mask pixels
 * from LayersController; a pointer-down snapshots them, pointer positions are mapped from screen
 * space to mask texels, and drags join successive positions with lines of circle or square stamps.
 * Every write is pushed back to HighlightMaskPixels, the layer textures are regenerated on
 * pointer-up, and the before and after arrays become one undo step. Update moves the brush cursor
 * and derives the brush radius in texels from its on-screen size.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Linq;

/// <summary>
/// Class that implement brush mechanic for erasing background and masking foreground 
/// </summary>
public class MaskPainter : MonoBehaviour
{
    [SerializeField]
    private Canvas uiCanvas;

    [SerializeField]
    private RawImage uiPreviewImage;

    [SerializeField]
    private Image brush;

    [SerializeField]
    private Sprite circleImage;

    [SerializeField]
    private Sprite squareImage;

    /// <summary>
    /// Working mask, row-major with index y * width + x of HighlightMaskTexture; brushes write into
    /// it in place, and it is assigned back to LayersController after each change.
    /// </summary>
    private Color32[] mask;
    /// <summary>
    /// Copy of the mask taken at the start of a stroke or a fill; it is the undo target.
    /// </summary>
    private Color32[] maskPrevious;

    private bool isActive = false;
    private bool isDraw = false;
    private bool inverseButtons = false;
    private BrushType brushType;
    /// <summary>
    /// NONE between strokes; pointer-up resets it, and DrawPixels only paints while it is set.
    /// </summary>
    private MouseButtonType lastPressedButton = MouseButtonType.NONE;
    private PixelCoordinates lastPointerDragPosition = new PixelCoordinates();
    /// <summary>
    /// Radius of the on-screen brush image, in UI units.
    /// </summary>
    private int radius = Constants.DEFAULT_BRUSH_SIZE;
    /// <summary>
    /// Brush radius in mask texels, recomputed every Update from the brush image's width relative
    /// to the preview.
    /// </summary>
    private int textureBrushRadius = 8;

    public Color BrushColor
    {
        set
        {
            brush.color = value;
        }
    }

    public bool InversePointerButtons
    {
        get
        {
            return inverseButtons;
        }
        set
        {
            inverseButtons = value;
        }
    }

    public bool IsActive
    {
        get 
        { 
            return isActive; 
        }
        set
        {
            isActive = value;

            if (value)
            {
                UpdateBrushSize();
            }
        }
    }

    public float Radius
    {
        set
        {
            // Fractions are truncated, so 12.7 becomes 12.
            radius = (int)value;
            UpdateBrushSize();
        }
    }
   
    /// <summary>
    /// Runs in the editor when values change; it only logs, and missing references are not
    /// enforced.
    /// </summary>
    private void OnValidate()
    {
        if (uiCanvas == null)
        {
            Debug.LogError("Unassigned UI Canvas!");
        }

        if (uiPreviewImage == null)
        {
            Debug.LogError("Unassigned UI Preview Image!");
        }
    }

    public void Init()
    {
        // Must be called before any pointer event or fill, since those clone mask and fail while
        // it is null.
        mask = LayersController.Instance.HighlightMaskPixels;
    }
    
    /// <summary>
    /// Handles pointer down interaction.
    /// </summary>
    /// <param name="data"></param>
    public void OnPointerDown(BaseEventData data)
    {
        // Input is ignored while an animation plays or while the painter is inactive.
        if(AnimationController.Instance.IsAnimationPlaying)
        {
            return;
        }

        if(!isActive)
        {
            return;
        }

        // Snapshot taken before any stamp, so undo restores the state from before this stroke.
        maskPrevious = mask.Clone() as Color32[];

        RectTransform rectTransform = ((RectTransform)uiPreviewImage.transform);
        Vector2 uiImageLocalPosition;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, data.currentInputModule.input.mousePosition, uiCanvas.worldCamera, out uiImageLocalPosition);
        // The local point is relative to the pivot; adding pivot times size moves the origin to
        // the bottom-left corner. Example: width 400, pivot 0.5 and local x -100 give (-100 + 200)
        // / 400 = 0.25, which is texel 256 on a 1024-wide mask.
        float normalizedX = (uiImageLocalPosition.x + (rectTransform.rect.width * rectTransform.pivot.x)) / rectTransform.rect.width;
        float normalizedY = (uiImageLocalPosition.y + (rectTransform.rect.height * rectTransform.pivot.y)) / rectTransform.rect.height;
        lastPointerDragPosition.x = (int)(normalizedX * LayersController.Instance.HighlightMaskTexture.width);
        lastPointerDragPosition.y = (int)(normalizedY * LayersController.Instance.HighlightMaskTexture.height);

        // Either button starts a stroke; the one found here is stored, and SetPixelAtCoordinates
        // derives the colour from it together with inverseButtons.
        if (data.currentInputModule.input.GetMouseButtonDown(inverseButtons ? 1 : 0))
        {
            lastPressedButton = (MouseButtonType)(inverseButtons ? 1 : 0);

            isDraw = true;
        }
        else if (data.currentInputModule.input.GetMouseButtonDown(inverseButtons ? 0 : 1))
        {
            lastPressedButton = (MouseButtonType)(inverseButtons ? 0 : 1);

            isDraw = true;
        }

        if (isDraw)
        {
            SetPixelAtCoordinates(mask, lastPointerDragPosition);
            LayersController.Instance.HighlightMaskPixels = mask;
        }
    }

    /// <summary>
    /// Handles drag interaction.
    /// </summary>
    /// <param name="data"></param>
    public void OnDrag(BaseEventData data)
    {
        if (AnimationController.Instance.IsAnimationPlaying)
        {
            return;
        }

        if (!isActive)
        {
            return;
        }

        if (isDraw)
        {
            Vector2 position = data.currentInputModule.input.mousePosition;

            // Drag events arrive at intervals, so DrawPixels joins the previous and current
            // positions with a line instead of stamping only the current one.
            DrawPixels(position);
        }        
    }

    /// <summary>
    /// Handles pointer up interaction.
    /// </summary>
    /// <param name="data"></param>
    public void OnPointerUp(BaseEventData data)
    {
        if (AnimationController.Instance.IsAnimationPlaying)
        {
            return;
        }

        if (!isActive)
        {
            return;
        }

        if (lastPressedButton != MouseButtonType.NONE)
        {
            if (isDraw)
            {
                // Layer textures are rebuilt only once, at the end of a stroke; during the drag
                // only the mask changes.
                LayersController.Instance.GenerateBackgroundTexture();
                LayersController.Instance.GenerateForegroundTexture();

                RegisterUndoRedo();

                isDraw = false;
            }

            lastPressedButton = MouseButtonType.NONE;
        }
    }
           
    private void RegisterUndoRedo()
    {
        // Clones decouple the stored states from mask, which the brushes keep changing in place.
        Color32[] maskCurrent = mask.Clone() as Color32[];
        Color32[] maskPrev = maskPrevious.Clone() as Color32[];

        UndoController.Instance.Add(
        () => 
        {
            // Cloning again on each apply keeps the stored snapshot unchanged when later strokes
            // paint into the restored array, so the step can be undone and redone repeatedly.
            mask = maskPrev.Clone() as Color32[];

            LayersController.Instance.HighlightMaskPixels = mask;
            LayersController.Instance.GenerateBackgroundTexture();
            LayersController.Instance.GenerateForegroundTexture();
        },
        () => 
        {
            mask = maskCurrent.Clone() as Color32[];

            LayersController.Instance.HighlightMaskPixels = mask;
            LayersController.Instance.GenerateBackgroundTexture();
            LayersController.Instance.GenerateForegroundTexture();
        }
        );
    }

    private void SetPixelAtCoordinates(Color32[] pixels, PixelCoordinates coordinate)
    {
        Color32 color;

        if ((!inverseButtons && lastPressedButton == MouseButtonType.LMB) || (inverseButtons && lastPressedButton == MouseButtonType.RMB))
        {
            color = Constants.WHITE_COLOR32;
        }
        else
        {
            color = Constants.EMPTY_COLOR32;
        }

        // Any brush type other than Square stamps a circle.
        if (brushType == BrushType.Square)
        {
            Square(LayersController.Instance.HighlightMaskTexture, mask, coordinate.x, coordinate.y, textureBrushRadius, color);
        }
        else
        {
            Circle(LayersController.Instance.HighlightMaskTexture, mask, coordinate.x, coordinate.y, textureBrushRadius, color);
        }
    }

    private void DrawPixels(Vector2 pointerPosition)
    {
        RectTransform rectTransform = ((RectTransform)uiPreviewImage.transform);
        Vector2 uiImageLocalPosition;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, pointerPosition, uiCanvas.worldCamera, out uiImageLocalPosition);
        float normalizedX = (uiImageLocalPosition.x + (rectTransform.rect.width * rectTransform.pivot.x)) / rectTransform.rect.width;
        float normalizedY = (uiImageLocalPosition.y + (rectTransform.rect.height * rectTransform.pivot.y)) / rectTransform.rect.height;

        PixelCoordinates pixelCoordinates = new PixelCoordinates();

        // With no button held, nothing is drawn.
        if (lastPressedButton != MouseButtonType.NONE)
        {
            pixelCoordinates.x = (int)(normalizedX * LayersController.Instance.HighlightMaskTexture.width);
            pixelCoordinates.y = (int)(normalizedY * LayersController.Instance.HighlightMaskTexture.height);

            DrawLine(mask, lastPointerDragPosition, pixelCoordinates);

            LayersController.Instance.HighlightMaskPixels = mask;
        }

        // The end point becomes the start of the next segment, so it is stamped by the following
        // DrawLine call.
        lastPointerDragPosition = pixelCoordinates;
    }

    /// <summary>
    /// Bresenham line walk: the deltas are doubled so the half step (dx &gt;&gt; 1) stays an
    /// integer, and fraction is the error term that decides when the minor axis advances. Example:
    /// (0,0) to (4,2) gives dx 8, dy 4 and fraction 0, and it stamps (0,0), (1,1), (2,1), (3,2);
    /// the loop stops one texel short of the end.
    /// </summary>
    private void DrawLine(Color32[] pixels, PixelCoordinates beginCoordinate, PixelCoordinates endCoordinate)
    {
        int dy = endCoordinate.y - beginCoordinate.y;
        int dx = endCoordinate.x - beginCoordinate.x;
        int stepX, stepY;

        if (dy < 0)
        {
            dy = -dy;
            stepY = -1;
        }
        else
        {
            stepY = 1;
        }
        if (dx < 0)
        {
            dx = -dx;
            stepX = -1;
        }
        else
        {
            stepX = 1;
        }
        dy <<= 1;
        dx <<= 1;

        float fraction = 0;

        SetPixelAtCoordinates(pixels, beginCoordinate);

        // The axis with the larger delta is stepped by one each iteration, so no gap appears
        // between stamps.
        if (dx > dy)
        {
            fraction = dy - (dx >> 1);
            while (Mathf.Abs(beginCoordinate.x - endCoordinate.x) > 1)
            {
                if (fraction >= 0)
                {
                    beginCoordinate.y += stepY;

                    fraction -= dx;
                }
                beginCoordinate.x += stepX;
                fraction += dy;

                SetPixelAtCoordinates(pixels, beginCoordinate);
            }
        }
        else
        {
            fraction = dx - (dy >> 1);
            while (Mathf.Abs(beginCoordinate.y - endCoordinate.y) > 1)
            {
                if (fraction >= 0)
                {
                    beginCoordinate.x += stepX;
                    fraction -= dy;
                }
                beginCoordinate.y += stepY;
                fraction += dx;

                SetPixelAtCoordinates(pixels, beginCoordinate);
            }
        }
    }

    /// <summary>
    /// Fills a disc: for each column offset i the half-height is ceil(sqrt(r² - i²)), and each (i,
    /// j) is mirrored into four quadrants. Example: radius 8 and i 3 give ceil(sqrt(55)) = 8, while
    /// i 8 gives 0, one texel on the centre row. Only tex's size is read; writes go to pixels,
    /// which must hold width * height entries.
    /// </summary>
    private void Circle(Texture2D tex, Color32[] pixels, int centerX, int centerY, int radius, Color32 color)
    {
        int width = tex.width;
        int height = tex.height;
        int posX, posY, negX, negY;

        for (int i = 0; i <= radius; i++)
        {
            var circle = Mathf.CeilToInt(Mathf.Sqrt(radius * radius - i * i));

            for (int j = 0; j <= circle; j++)
            {
                posX = centerX + i;
                posY = centerY + j;
                negX = centerX - i;
                negY = centerY - j;

                // Each mirrored texel is bounds-checked on its own, so a brush crossing the
                // texture edge is clipped instead of wrapping into the next row.
                if (posY >= 0 && posY < height)
                {
                    if (posX >= 0 && posX < width)
                        pixels[posY * width + posX] = color;

                    if (negX >= 0 && negX < width)
                        pixels[posY * width + negX] = color;
                }

                if (negY >= 0 && negY < height)
                {
                    if (posX >= 0 && posX < width)
                        pixels[negY * width + posX] = color;

                    if (negX >= 0 && negX < width)
                        pixels[negY * width + negX] = color;
                }
            }
        }
    }


    /// <summary>
    /// Same mirroring as Circle without the height limit, giving a square of (2 * radius + 1)
    /// texels per side, 17 by 17 for radius 8.
    /// </summary>
    private void Square(Texture2D tex, Color32[] pixels, int centerX, int centerY, int radius, Color32 color)
    {
        int width = tex.width;
        int height = tex.height;
        int posX, posY, negX, negY;

        for (int i = 0; i <= radius; i++)
        {
            for (int j = 0; j <= radius; j++)
            {
                posX = centerX + i;
                posY = centerY + j;
                negX = centerX - i;
                negY = centerY - j;

                if (posY >= 0 && posY < height)
                {
                    if (posX >= 0 && posX < width)
                        pixels[posY * width + posX] = color;

                    if (negX >= 0 && negX < width)
                        pixels[posY * width + negX] = color;
                }

                if (negY >= 0 && negY < height)
                {
                    if (posX >= 0 && posX < width)
                        pixels[negY * width + posX] = color;

                    if (negX >= 0 && negX < width)
                        pixels[negY * width + negX] = color;
                }
            }
        }
    }

    private void Update()
    {
        if (!isActive)
        {
            if (brush.gameObject.activeSelf)
            {
                brush.gameObject.SetActive(false);
            }

            return;
        }

        Vector3 mouseWoldPos;
        
        RectTransformUtility.ScreenPointToWorldPointInRectangle(brush.transform.parent.GetComponent<RectTransform>(), Input.mousePosition, null, out mouseWoldPos);
        brush.rectTransform.position = mouseWoldPos;
        
        Vector3[] brushCorners = new Vector3[4];
        brush.rectTransform.GetWorldCorners(brushCorners);

        Rect brushRect = new Rect(brushCorners[0].x, brushCorners[0].y, 
            brushCorners[2].x - brushCorners[0].x, brushCorners[2].y - brushCorners[0].y);

        Vector3[] previewCorners = new Vector3[4];
        uiPreviewImage.rectTransform.GetWorldCorners(previewCorners);

        Rect previewRect = new Rect(previewCorners[0].x, previewCorners[0].y,
           previewCorners[2].x - previewCorners[0].x, previewCorners[2].y - previewCorners[0].y);

        // The cursor is visible only while its rectangle overlaps the preview; true lets
        // rectangles with negative width or height still be compared.
        brush.gameObject.SetActive(brushRect.Overlaps(previewRect, true));

        float pRectW = previewCorners[2].x - previewCorners[0].x;
        float bRectW = brushCorners[2].x - brushCorners[0].x;
        // The width ratio maps the on-screen brush to texels. Example: a brush 40 units wide over
        // a 400-unit preview on a 1024-texel mask gives ceil(1024 * 0.5 * 0.1) = 52.
        textureBrushRadius = Mathf.CeilToInt(LayersController.Instance.HighlightMaskTexture.width * 0.5f * (bRectW / pRectW));
    }

    private void UpdateBrushSize()
    {
        // An odd size keeps a centre pixel; radius 10 gives 21 by 21.
        int size = radius * 2 + 1;
        brush.rectTransform.sizeDelta = new Vector2(size, size);
    }
    
    public void MaskAll()
    {
        maskPrevious = mask.Clone() as Color32[];
        // The length comes from the old mask, so the fill matches its size.
        mask = Enumerable.Repeat<Color32>(Constants.WHITE_COLOR32, maskPrevious.Length).ToArray();

        LayersController.Instance.HighlightMaskPixels = mask;
        LayersController.Instance.GenerateBackgroundTexture();
        LayersController.Instance.GenerateForegroundTexture();

        Color32[] orig = LayersController.Instance.OriginalTexture.GetPixels32();

        // After regeneration the layers are overwritten directly, the background with black and
        // the foreground with the original image; Apply uploads the arrays to the GPU.
        LayersController.Instance.BgTexture.SetPixels32(Enumerable.Repeat<Color32>(Constants.BLACK_COLOR32, maskPrevious.Length).ToArray());
        LayersController.Instance.BgTexture.Apply();

        LayersController.Instance.FgTexture.SetPixels32(orig);
        LayersController.Instance.FgTexture.Apply();

        RegisterUndoRedo();
    }

    public void UnMaskAll()
    {
        maskPrevious = mask.Clone() as Color32[];
        mask = Enumerable.Repeat<Color32>(Constants.EMPTY_COLOR32, maskPrevious.Length).ToArray();

        LayersController.Instance.HighlightMaskPixels = mask;
        LayersController.Instance.GenerateBackgroundTexture();
        LayersController.Instance.GenerateForegroundTexture();

        Color32[] orig = LayersController.Instance.OriginalTexture.GetPixels32();

        LayersController.Instance.BgTexture.SetPixels32(orig);
        LayersController.Instance.BgTexture.Apply();

        LayersController.Instance.FgTexture.SetPixels32(mask);
        LayersController.Instance.FgTexture.Apply();

        // Line textures are cleared with the empty mask and the line drawer is reinitialised.
        LayersController.Instance.BackgroundLinesTexture.SetPixels32(mask);
        LayersController.Instance.BackgroundLinesTexture.Apply();

        LayersController.Instance.ForegroundLinesTexture.SetPixels32(mask);
        LayersController.Instance.ForegroundLinesTexture.Apply();

        LayersController.Instance.InitMaskLineDrawer();

        // Undo and redo restore the mask and regenerate background and foreground; the direct
        // texture writes above are not part of the step.
        RegisterUndoRedo();
    }

    public void OnBrushTypeChanged(int shapeIndex)
    {
        // Unknown values fall back to the circle sprite.
        brushType = (BrushType)shapeIndex;

        switch (brushType)
        {
            case BrushType.Square:
                brush.sprite = squareImage;
                break;
            case BrushType.Circle:
            default:
                brush.sprite = circleImage;
                break;
        }
    }
}
