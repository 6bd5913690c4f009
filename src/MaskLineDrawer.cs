/*
 * Lets the user paint foreground and background strokes over a preview image into two mask
 * textures, then hands them with the original texture to AutomatedMask.Grabcut when a stroke ends.
 * Pointer handlers map the cursor to texture pixels and stamp or line-draw white into CPU pixel
 * arrays, which are uploaded to the textures after each change. Each Grabcut result is saved with
 * that stroke's masks as numbered PNG snapshots in the temporary cache, and undo and redo entries
 * reload those files in coroutines. maskIndex and three parallel path lists tie the snapshots
 * together. Init must run before any pointer event because it sets the arrays, sizes and snapshot
 * 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.IO;

public class MaskLineDrawer : MonoBehaviour
{
    [SerializeField]
    private Canvas uiCanvas;

    [SerializeField]
    private RawImage uiPreviewImage;

    [SerializeField]
    private AutomatedMask autoMask;

    [SerializeField]
    private CursorHelper cursorHelper;

    /// <summary>
    /// These are CPU copies of the mask pixels; strokes write here first, then SetPixels32 and
    /// Apply upload the whole array to the matching texture.
    /// </summary>
    private Color32[] fgMask;
    private Color32[] bgMask;

    /// <summary>
    /// In these parallel lists, entry n holds the fg, bg and result-mask PNG paths of snapshot n;
    /// Init writes entry 0 and each Grabcut callback adds the next. File names carry the index, so
    /// snapshot n always writes to the same three file names.
    /// </summary>
    private List<string> fgMaskPreviousPath = new List<string>();
    private List<string> bgMaskPreviousPath = new List<string>();
    private List<string> newMaskTexturePath = new List<string>();

    /// <summary>
    /// This is the texture pixel of the previous pointer sample; the next drag draws a line from
    /// here to the new position.
    /// </summary>
    private PixelCoordinates lastPointerDragPosition = new PixelCoordinates();

    /// <summary>
    /// This is the snapshot currently shown: it is 0 after Init, goes up by one with each Grabcut
    /// callback, and is set directly by undo and redo.
    /// </summary>
    private int maskIndex;

    private Texture2D fgMaskTexture;
    private Texture2D bgMaskTexture;

    private bool isActive;
    private bool isDraw;
    /// <summary>
    /// When false, button 0 (left) paints the foreground and button 1 (right) paints the
    /// background; when true, the two swap.
    /// </summary>
    private bool inverseButtons;

    private int textureWidth;
    private int textureHeight;

    /// <summary>
    /// NONE means no stroke is open; pointer up and exit finish a stroke only when this is not
    /// NONE, so a stroke ends once even if both events arrive.
    /// </summary>
    private MouseButtonType lastPressedButton = MouseButtonType.NONE;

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
        }
    }

    /// <summary>
    /// This editor-time check of the serialized references only logs and does not stop play.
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

    /// <summary>
    /// Subscribing here makes the current snapshot replace unsaved paint before every undo or redo.
    /// UndoController must already exist when Awake runs; otherwise no subscription is made.
    /// </summary>
    private void Awake()
    {
        if (UndoController.Instance)
        {
            UndoController.Instance.OnPreUndo += OnUndoOrRedo;
            UndoController.Instance.OnPreRedo += OnUndoOrRedo;
        }
        else
        {
            Debug.LogError("UndoController not initialized");
        }
    }

    /// <summary>
    /// Both arrays are indexed with the foreground texture's width and height, so the background
    /// texture is expected to be the same size. From here on the textures are owned by this
    /// component, since OnDestroy destroys them.
    /// </summary>
    public void Init(Texture2D bgMaskTexture, Texture2D fgMaskTexture)
    {
        this.fgMaskTexture = fgMaskTexture;
        this.bgMaskTexture = bgMaskTexture;

        fgMask = fgMaskTexture.GetPixels32();
        bgMask = bgMaskTexture.GetPixels32();

        textureWidth = this.fgMaskTexture.width;
        textureHeight = this.fgMaskTexture.height;

        maskIndex = 0;

        // Snapshot 0 is written before any stroke so that the first undo has a state to return to;
        // it stores the highlight mask as LayersController currently holds it.
        byte[] highlightMaskBytes = LayersController.Instance.HighlightMaskTexture.EncodeToPNG();
        string filePath = Application.temporaryCachePath + "/mask_" + maskIndex.ToString() + ".png";
        File.WriteAllBytes(filePath, highlightMaskBytes);
        newMaskTexturePath.Insert(maskIndex, filePath);

        byte[] fgMaskBytes = fgMaskTexture.EncodeToPNG();
        filePath = Application.temporaryCachePath + "/fg_" + maskIndex.ToString() + ".png";
        File.WriteAllBytes(filePath, fgMaskBytes);
        fgMaskPreviousPath.Insert(maskIndex, filePath);

        byte[] bgMaskBytes = bgMaskTexture.EncodeToPNG();
        filePath = Application.temporaryCachePath + "/bg_" + maskIndex.ToString() + ".png";
        File.WriteAllBytes(filePath, bgMaskBytes);
        bgMaskPreviousPath.Insert(maskIndex, filePath);
    }

    public void OnPointerDown(BaseEventData data)
    {
        // Presses are ignored while an animation plays or the drawer is inactive, so no stroke
        // starts and isDraw stays false.
        if (AnimationController.Instance.IsAnimationPlaying)
        {
            return;
        }
        if (!isActive)
        {
            return;
        }

        RectTransform rt = uiPreviewImage.transform as RectTransform;

        Vector2 localCursor;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, data.currentInputModule.input.mousePosition, uiCanvas.worldCamera, out localCursor);

        // Local coordinates are measured from the pivot, so adding size times pivot moves the
        // origin to the bottom-left corner. For example, with width 200, pivot 0.5 and local x of
        // -50, the result is (-50 + 100) / 200 = 0.25, which on a 512-wide texture is pixel 128.
        var normalizedX = (localCursor.x + rt.rect.width * rt.pivot.x) / rt.rect.width;
        var normalizedY = (localCursor.y + rt.rect.height * rt.pivot.y) / rt.rect.height;

        lastPointerDragPosition.x = (int)(normalizedX * textureWidth);
        lastPointerDragPosition.y = (int)(normalizedY * textureHeight);

        // The press stamps one point immediately, so a click without a drag still leaves a mark; a
        // press of any other button starts no stroke.
        if (data.currentInputModule.input.GetMouseButtonDown(inverseButtons ? 1 : 0))
        {
            lastPressedButton = (MouseButtonType)(inverseButtons ? 1 : 0);
            SetPixelAtCoordinates(fgMask, lastPointerDragPosition);
            fgMaskTexture.SetPixels32(fgMask);
            fgMaskTexture.Apply();
            isDraw = true;
        }
        else if (data.currentInputModule.input.GetMouseButtonDown(inverseButtons ? 0 : 1))
        {
            lastPressedButton = (MouseButtonType)(inverseButtons ? 0 : 1);
            SetPixelAtCoordinates(bgMask, lastPointerDragPosition);
            bgMaskTexture.SetPixels32(bgMask);
            bgMaskTexture.Apply();
            isDraw = true;
        }
    }

    /// <summary>
    /// Drag events after an ignored press do nothing, because isDraw is set only by a painting
    /// button.
    /// </summary>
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
            Vector2 pointerPosition = data.currentInputModule.input.mousePosition;
            DrawPixels(pointerPosition);
        }
    }

    /// <summary>
    /// Leaving the image ends the stroke in the same way as releasing the button.
    /// </summary>
    public void OnPointerExit(BaseEventData data)
    {
        if (!isActive)
        {
            return;
        }

        if (lastPressedButton != MouseButtonType.NONE)
        {
            EndDraw();
        }
    }

    public void OnPointerUp(BaseEventData data)
    {
        if (!isActive)
        {
            return;
        }

        if (lastPressedButton != MouseButtonType.NONE)
        {
            EndDraw();
        }
    }

    /// <summary>
    /// The PNG bytes are encoded here, before Grabcut is called, and are captured by the callback.
    /// </summary>
    private void EndDraw()
    {
        AutomatedMask.InputData inputData = new AutomatedMask.InputData();
        inputData.BgTexture = bgMaskTexture;
        inputData.FgTexture = fgMaskTexture;
        inputData.OriginalTexture = LayersController.Instance.OriginalTexture;

        isDraw = false;

        // The callback may run after later strokes have begun. Each stroke's callback advances
        // maskIndex and saves the mask textures as they were when the stroke ended.
        byte[] fgMaskBytes = fgMaskTexture.EncodeToPNG();
        byte[] bgMaskBytes = bgMaskTexture.EncodeToPNG();
        autoMask.Grabcut(inputData, delegate (Texture2D newMask)
        {
            // This callback stores the next snapshot, registers undo and redo between it and the
            // previous snapshot, then applies the new mask and regenerates both layers.
            maskIndex++;

            string filePath = Application.temporaryCachePath + "/fg_" + maskIndex.ToString() + ".png";
            File.WriteAllBytes(filePath, fgMaskBytes);
            fgMaskPreviousPath.Insert(maskIndex, filePath);

            filePath = Application.temporaryCachePath + "/bg_" + maskIndex.ToString() + ".png";
            File.WriteAllBytes(filePath, bgMaskBytes);
            bgMaskPreviousPath.Insert(maskIndex, filePath);

            byte[] newMaskBytes = newMask.EncodeToPNG();
            filePath = Application.temporaryCachePath + "/mask_" + maskIndex.ToString() + ".png";
            File.WriteAllBytes(filePath, newMaskBytes);
            newMaskTexturePath.Insert(maskIndex, filePath);

            // maskIndex is at least 1 here, so the entry at index minus 1 that RegisterUndoRedo
            // reads exists.
            RegisterUndoRedo(maskIndex);

            LayersController.Instance.HighlightMaskPixels = newMask.GetPixels32();

            LayersController.Instance.GenerateBackgroundTexture();
            LayersController.Instance.GenerateForegroundTexture();
        });

        // This is reset right after the Grabcut call returns, so a new stroke can begin before the
        // previous stroke's callback has run.
        lastPressedButton = MouseButtonType.NONE;
    }

    /// <summary>
    /// Paths of snapshots n and n-1 are copied into locals so the closures keep the strings, not
    /// list positions that a later Insert could shift. For example, with n = 1, undo reloads Init's
    /// snapshot 0 and sets maskIndex to 0, and redo reloads snapshot 1.
    /// </summary>
    private void RegisterUndoRedo(int arrayIndex)
    {
        string fgMaskCurrent = fgMaskPreviousPath[arrayIndex];
        string fgMaskPrev = fgMaskPreviousPath[arrayIndex - 1];
        string bgMaskCurrent = bgMaskPreviousPath[arrayIndex];
        string bgMaskPrev = bgMaskPreviousPath[arrayIndex - 1];

        string highlightMaskCurrent = newMaskTexturePath[arrayIndex];
        string highlightMaskPrev = newMaskTexturePath[arrayIndex - 1];

        UndoController.Instance.Add(() => StartCoroutine(UndoEvent(fgMaskPrev, bgMaskPrev, highlightMaskPrev, arrayIndex - 1)),
                                    () => StartCoroutine(RedoEvent(fgMaskCurrent, bgMaskCurrent, highlightMaskCurrent, arrayIndex)));
        // This asks Unity to release assets that nothing references any more; the unload runs
        // asynchronously.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// waitFinishUndoRedo stays raised and the busy cursor shows for the whole reload; the
    /// coroutine waits for the frame to end, then reads the three PNGs one after another. A file
    /// that fails to load leaves the current pixels in place, and maskIndex moves back only after
    /// all three reads.
    /// </summary>
    private IEnumerator UndoEvent(string fgMaskPath, string bgMaskPath, string highlightMaskPath, int arrayIndex)
    {
        UndoController.Instance.waitFinishUndoRedo = true;
        cursorHelper.ChangeCursor(true);

        yield return new WaitForEndOfFrame();

        Color32[] fgMaskPrev = null;
        yield return GetTexutrePixelsInfo(fgMaskPath, value => fgMaskPrev = value);

        Color32[] bgMaskPrev = null;
        yield return GetTexutrePixelsInfo(bgMaskPath, value => bgMaskPrev = value);

        Color32[] highlightMaskPrev = null;
        yield return GetTexutrePixelsInfo(highlightMaskPath, value => highlightMaskPrev = value);

        fgMask = fgMaskPrev ?? fgMask;
        bgMask = bgMaskPrev ?? bgMask;

        fgMaskTexture.SetPixels32(fgMask);
        fgMaskTexture.Apply();
        bgMaskTexture.SetPixels32(bgMask);
        bgMaskTexture.Apply();

        LayersController.Instance.HighlightMaskPixels = highlightMaskPrev ?? LayersController.Instance.HighlightMaskPixels;

        LayersController.Instance.GenerateBackgroundTexture();
        LayersController.Instance.GenerateForegroundTexture();

        maskIndex = arrayIndex;

        fgMaskPrev = null;
        bgMaskPrev = null;
        highlightMaskPrev = null;
        cursorHelper.ChangeCursor(false);
        UndoController.Instance.waitFinishUndoRedo = false;
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// These are the same steps as UndoEvent, but it reads snapshot n and sets maskIndex to n.
    /// </summary>
    private IEnumerator RedoEvent(string fgMaskPath, string bgMaskPath, string highlightMaskPath, int arrayIndex)
    {
        UndoController.Instance.waitFinishUndoRedo = true;
        cursorHelper.ChangeCursor(true);
        yield return new WaitForEndOfFrame();

        Color32[] fgMaskCurrent = null;
        yield return GetTexutrePixelsInfo(fgMaskPath, value => fgMaskCurrent = value);

        Color32[] bgMaskCurrent = null;
        yield return GetTexutrePixelsInfo(bgMaskPath, value => bgMaskCurrent = value);

        Color32[] highlightMaskCurrent = null;
        yield return GetTexutrePixelsInfo(highlightMaskPath, value => highlightMaskCurrent = value);

        fgMask = fgMaskCurrent ?? fgMask;
        bgMask = bgMaskCurrent ?? bgMask;

        fgMaskTexture.SetPixels32(fgMask);
        fgMaskTexture.Apply();
        bgMaskTexture.SetPixels32(bgMask);
        bgMaskTexture.Apply();

        LayersController.Instance.HighlightMaskPixels = highlightMaskCurrent ?? LayersController.Instance.HighlightMaskPixels;

        LayersController.Instance.GenerateBackgroundTexture();
        LayersController.Instance.GenerateForegroundTexture();

        maskIndex = arrayIndex;

        fgMaskCurrent = null;
        bgMaskCurrent = null;
        highlightMaskCurrent = null;

        cursorHelper.ChangeCursor(false);
        UndoController.Instance.waitFinishUndoRedo = false;
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// The result callback receives null when a load fails. Callers then keep the pixels they
    /// have.
    /// </summary>
    private IEnumerator GetTexutrePixelsInfo(string path, System.Action<Color32[]> result)
    {
        // Backslashes become forward slashes, which a file URL takes on every platform.
        path = path.Replace("\\", "/");

        // The loop polls once per fixed update until the file read completes.
        WWW www = new WWW("file://" + path);
        while (!www.isDone)
        {
            yield return new WaitForFixedUpdate();
        }
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("Can't load texture - " + path);
            Debug.LogError(www.error);
            result(null);
            www.Dispose();
        }
        else
        {
            result(www.texture.GetPixels32());
            www.Dispose();
        }
    }

    /// <summary>
    /// The pointer is mapped the same way as in OnPointerDown, then a line is drawn on the mask
    /// selected by the stroke's button and uploaded. The new position becomes the start of the next
    /// segment.
    /// </summary>
    private void DrawPixels(Vector2 pointerPosition)
    {
        RectTransform rt = uiPreviewImage.transform as RectTransform;

        Vector2 localCursor;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, pointerPosition, uiCanvas.worldCamera, out localCursor);

        var normalizedX = (localCursor.x + rt.rect.width * rt.pivot.x) / rt.rect.width;
        var normalizedY = (localCursor.y + rt.rect.height * rt.pivot.y) / rt.rect.height;

        PixelCoordinates pixelCoordinates = new PixelCoordinates();
        if (lastPressedButton == (MouseButtonType)(inverseButtons ? 0 : 1))
        {
            pixelCoordinates.x = (int)(normalizedX * textureWidth);
            pixelCoordinates.y = (int)(normalizedY * textureHeight);

            DrawLine(bgMask, lastPointerDragPosition, pixelCoordinates);
            bgMaskTexture.SetPixels32(bgMask);
            bgMaskTexture.Apply();
        }
        else if (lastPressedButton == (MouseButtonType)(inverseButtons ? 1 : 0))
        {
            pixelCoordinates.x = (int)(normalizedX * textureWidth);
            pixelCoordinates.y = (int)(normalizedY * textureHeight);

            DrawLine(fgMask, lastPointerDragPosition, pixelCoordinates);
            fgMaskTexture.SetPixels32(fgMask);
            fgMaskTexture.Apply();
        }

        lastPointerDragPosition = pixelCoordinates;
    }

    /// <summary>
    /// This is a Bresenham line that stamps the start, then steps along the longer axis until it is
    /// within one pixel of the end; the end itself is stamped as the start of the next segment. For
    /// example, (0,0) to (4,2) stamps (0,0), (1,1), (2,1) and (3,2). Equal deltas take the second
    /// branch, and a zero-length line stamps only the start.
    /// </summary>
    private void DrawLine(Color32[] pixels, PixelCoordinates beginCoordinate, PixelCoordinates endCoordinate)
    {
        int dy = endCoordinate.y - beginCoordinate.y;
        int dx = endCoordinate.x - beginCoordinate.x;
        int stepx, stepy;

        if (dy < 0)
        {
            dy = -dy; stepy = -1;
        }
        else { stepy = 1; }

        if (dx < 0)
        {
            dx = -dx; stepx = -1;
        }
        else { stepx = 1; }

        // After doubling, the starting error works out to 2dy - dx in the original deltas, so
        // halving with a shift never loses a fraction.
        dy <<= 1;
        dx <<= 1;

        float fraction = 0;

        SetPixelAtCoordinates(pixels, beginCoordinate);
        if (dx > dy)
        {
            fraction = dy - (dx >> 1);
            while (Mathf.Abs(beginCoordinate.x - endCoordinate.x) > 1)
            {
                if (fraction >= 0)
                {
                    beginCoordinate.y += stepy;
                    fraction -= dx;
                }
                beginCoordinate.x += stepx;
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
                    beginCoordinate.x += stepx;
                    fraction -= dy;
                }
                beginCoordinate.y += stepy;
                fraction += dx;
                SetPixelAtCoordinates(pixels, beginCoordinate);
            }
        }
    }

    /// <summary>
    /// This writes a plus-shaped white stamp: the pixel plus up to four neighbours, each written
    /// only if it lies inside the texture. Indices are row-major from the bottom row, y * width +
    /// x. Only a coordinate exactly equal to the width or height is pulled back by one, so for
    /// width 512, x = 512 becomes 511; coordinates are expected to lie from 0 to those sizes.
    /// </summary>
    private void SetPixelAtCoordinates(Color32[] pixels, PixelCoordinates coordinate)
    {
        coordinate.x = coordinate.x == textureWidth ? coordinate.x - 1 : coordinate.x;
        coordinate.y = coordinate.y == textureHeight ? coordinate.y - 1 : coordinate.y;

        int index = coordinate.y * textureWidth + coordinate.x;
        pixels[index] = Constants.WHITE_COLOR32;
        if (coordinate.y < textureHeight - 1)
        {
            index = (coordinate.y + 1) * textureWidth + coordinate.x;
            pixels[index] = Constants.WHITE_COLOR32;
        }
        if (coordinate.y > 0)
        {
            index = (coordinate.y - 1) * textureWidth + coordinate.x;
            pixels[index] = Constants.WHITE_COLOR32;
        }
        if (coordinate.x < textureWidth - 1)
        {
            index = coordinate.y * textureWidth + coordinate.x + 1;
            pixels[index] = Constants.WHITE_COLOR32;
        }
        if (coordinate.x > 0)
        {
            index = coordinate.y * textureWidth + coordinate.x - 1;
            pixels[index] = Constants.WHITE_COLOR32;
        }
    }

    /// <summary>
    /// This runs before the undo controller's undo or redo and reloads the fg and bg snapshot at
    /// the current maskIndex, discarding paint not yet saved as a snapshot.
    /// </summary>
    private void OnUndoOrRedo()
    {
        StartCoroutine(OnUndoOrRedoEvent());
    }

    private IEnumerator OnUndoOrRedoEvent()
    {
        // The Count checks skip the reload before Init has saved snapshot 0, and a failed load
        // keeps the current array.
        if (fgMaskPreviousPath.Count > 0)
        {
            yield return GetTexutrePixelsInfo(fgMaskPreviousPath[maskIndex], value => fgMask = value ?? fgMask);
            fgMaskTexture.SetPixels32(fgMask);
            fgMaskTexture.Apply();
        }
        if (bgMaskPreviousPath.Count > 0)
        {
            yield return GetTexutrePixelsInfo(bgMaskPreviousPath[maskIndex], value => bgMask = value ?? bgMask);
            bgMaskTexture.SetPixels32(bgMask);
            bgMaskTexture.Apply();
        }
    }

    /// <summary>
    /// This unsubscribes, then destroys the mask textures received in Init, so the code that passed
    /// them in must not use them afterwards.
    /// </summary>
    private void OnDestroy()
    {
        if (UndoController.Instance != null)
        {
            UndoController.Instance.OnPreUndo -= OnUndoOrRedo;
            UndoController.Instance.OnPreRedo -= OnUndoOrRedo;
        }

        fgMask = null;
        fgMaskPreviousPath = null;
        Destroy(fgMaskTexture);
        fgMaskTexture = null;

        bgMask = null;
        bgMaskPreviousPath = null;
        Destroy(bgMaskTexture);
        bgMaskTexture = null;
    }
}
