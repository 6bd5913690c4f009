/*
 * Tests the working region's editing tools on the project image: mask brush and eraser, masking
 * and unmasking all, feather and blur, brightness and contrast, crop presets and handles, panels
 * and sub-tools, zoom, layer visibility, the grabcut cut-out, saved masks, undo and redo, colour
 * settings, the hand tool, the colour picker, hot keys, tooltips and animation point selection.
 * The tests call controls and EventTrigger handlers directly instead of clicking: Pointer sets the
 * Input mouse state and builds the event for a screen point, and Key hands a keyboard event to the
 * next frames' OnGUI. Errors and exceptions logged by the host go into one static list, which is
 * cleared before each test and asserted empty where a test checks it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torsatra.WorkingRegion;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The working region opened on a real 512x256 image (left half red, right half blue), shown at
/// 512x256 screen pixels from the origin, so a screen point is the image pixel of the same place.
/// </summary>
public class EditorTests : SceneTest
{
    /// <summary>
    /// Opaque black, which the background layer shows at masked pixels in the tests below.
    /// </summary>
    protected static readonly Color32 Black = new Color32(0, 0, 0, 255);

    /// <summary>
    /// Static because the log handler is attached once, in the static constructor; the instance
    /// constructor empties it, and xUnit builds an instance for every test.
    /// </summary>
    protected static readonly List<string> Errors = new List<string>();

    static EditorTests()
    {
        // Only messages logged at the Error or Exception level are kept; all other levels are
        // dropped.
        Host.Logged += (level, message) => { if (level == "Error" || level == "Exception") Errors.Add(message); };
    }

    public EditorTests()
    {
        Errors.Clear();
    }

    protected static LayersController Layers => LayersController.Instance;

    /// <summary>The working image's EventTrigger, where the event system delivers a press on the image.</summary>
    protected static EventTrigger Image => Find<WorkingImageController>().GetComponent<EventTrigger>();

    /// <summary>Puts the pointer at a screen point, with the button pressed (0 left, 1 right) or none.</summary>
    protected static PointerEventData Pointer(float x, float y, int button = -1)
    {
        // The point goes into Input as well as into the returned event; tests move it there a
        // frame before pressing so the brush is already in place. A pressed button stays down
        // until the caller releases it with Input.SetMouseButton(button, false), as the strokes
        // below do before OnPointerUp.
        Input.mousePosition = new Vector3(x, y, 0);
        if (button >= 0)
        {
            Input.SetMouseButton(button, true);
        }
        return new PointerEventData(EventSystem.current) { position = new Vector2(x, y) };
    }

    /// <summary>Presses a key (Event.KeyboardEvent's form, e.g. "^Z") for the next frame's OnGUI.</summary>
    protected static void Key(string key)
    {
        Event.current = Event.KeyboardEvent(key);
        Host.RunFrames(7);
    }

    /// <summary>
    /// Rows run from y = 0 upward, 512 pixels each: (200, 100) is index 100 * 512 + 200 = 51400.
    /// </summary>
    protected static byte MaskAlpha(int x, int y) => Layers.HighlightMaskPixels[y * 512 + x].a;

    /// <summary>
    /// The same row layout for any texture, using that texture's own width.
    /// </summary>
    protected static Color32 Pixel(Texture2D texture, int x, int y) => texture.GetPixels32()[y * texture.width + x];

    /// <summary>Masks the left half of the image, the red half.</summary>
    protected static void MaskLeftHalf()
    {
        // i % 512 is the pixel's x, so on every row x 0..255 is white (masked) and 256..511 is
        // empty; index 600 is x = 88 on row 1, masked.
        Layers.HighlightMaskPixels = Enumerable.Range(0, 512 * 256).Select(i => i % 512 < 256 ? Constants.WHITE_COLOR32 : Constants.EMPTY_COLOR32).ToArray();
    }

    [Fact]
    public void SceneOpensWithTheProjectLayers()
    {
        OpenProject();
        Assert.True(Errors.Count == 0, string.Join("\n", Errors));
        // Nothing is masked yet: the background keeps the red image and the foreground is
        // transparent.
        Assert.Equal(Red, Pixel(Layers.BgTexture, 3, 3));
        Assert.Equal(0, Pixel(Layers.FgTexture, 3, 3).a);
        Assert.Equal(0, MaskAlpha(3, 3));
    }

    [Fact]
    public void BrushStrokePaintsTheMaskAndUndoClearsIt()
    {
        OpenProject();
        Scenes.Get<Toggle>(Find<BrushToolsPanel>(), "brushToolsToggle").isOn = true;
        Assert.True(Scenes.Get<GameObject>(Find<BrushToolsPanel>(), "brushToolsPanel").activeSelf);
        var painter = Layers.MaskPainter;
        painter.Radius = 10;
        painter.OnBrushTypeChanged((int)BrushType.Square);
        // The pointer is moved and a frame is run before pressing, so the brush is at the stroke's
        // start when it lands.
        Pointer(100, 100);
        Host.RunFrames(1);

        // A left-button stroke from (100, 100) to (300, 100), released at its end.
        Image.OnPointerDown(Pointer(100, 100, 0));
        Image.OnDrag(Pointer(300, 100));
        Input.SetMouseButton(0, false);
        Image.OnPointerUp(Pointer(300, 100));

        // The on-screen brush of 21 pixels is a square of radius 11 in the image.
        Assert.Equal(255, MaskAlpha(200, 100));
        Assert.Equal(255, MaskAlpha(200, 111));
        Assert.Equal(0, MaskAlpha(200, 112));
        // x = 320 lies beyond the stroke's end at 300 plus the 11 pixels of reach, so it stays
        // unmasked.
        Assert.Equal(0, MaskAlpha(320, 100));
        // A masked pixel moves from background to foreground: black behind, the image's red in
        // front, while pixels off the stroke stay transparent in front.
        Assert.Equal(Black, Pixel(Layers.BgTexture, 200, 100));
        Assert.Equal(Red, Pixel(Layers.FgTexture, 200, 100));
        Assert.Equal(0, Pixel(Layers.FgTexture, 200, 120).a);

        Find<TopPanelMenu>().Undo();
        Assert.Equal(0, MaskAlpha(200, 100));
        Assert.Equal(Red, Pixel(Layers.BgTexture, 200, 100));
        Find<TopPanelMenu>().Redo();
        Assert.Equal(255, MaskAlpha(200, 100));

        // A second stroke after the redo, both undone: the first one's redo brings back that stroke alone.
        Image.OnPointerDown(Pointer(100, 200, 0));
        Image.OnDrag(Pointer(300, 200));
        Input.SetMouseButton(0, false);
        Image.OnPointerUp(Pointer(300, 200));
        Key("^Z");
        Key("^Z");
        Key("^Y");
        Assert.Equal(255, MaskAlpha(200, 100));
        Assert.Equal(0, MaskAlpha(200, 200));
    }

    [Fact]
    public void RightButtonErasesAndTheBrushIsClippedAtTheImageEdge()
    {
        OpenProject();
        Scenes.Get<Toggle>(Find<BrushToolsPanel>(), "brushToolsToggle").isOn = true;
        var painter = Layers.MaskPainter;
        // Everything is masked first, so the area the right button erases can be seen.
        painter.MaskAll();
        painter.Radius = 10;
        Pointer(2, 2);
        Host.RunFrames(1);

        // Button 1, the right one, erases with the mask brush: a press and release at (2, 2) with
        // no drag.
        Image.OnPointerDown(Pointer(2, 2, 1));
        Input.SetMouseButton(1, false);
        Image.OnPointerUp(Pointer(2, 2));

        // A circle of radius 11 around (2, 2): cut at the corner, nothing wrapped to the far side.
        Assert.Equal(0, MaskAlpha(0, 0));
        Assert.Equal(0, MaskAlpha(2, 12));
        Assert.Equal(255, MaskAlpha(12, 12));
        // If x wrapped, x = -1 on row 1 would be index 1 * 512 - 1 = 511, which is (511, 0); these
        // pixels must stay masked.
        Assert.Equal(255, MaskAlpha(511, 0));
        Assert.Equal(255, MaskAlpha(511, 1));
        // Once erased, the background shows the red image again; (20, 20) is out of reach and
        // stays black.
        Assert.Equal(Red, Pixel(Layers.BgTexture, 1, 1));
        Assert.Equal(Black, Pixel(Layers.BgTexture, 20, 20));
    }

    [Fact]
    public void CtrlAMasksAllAndCtrlQUnmasksAll()
    {
        OpenProject();
        // (400, 10) is in the blue half: once masked, the background turns black and the
        // foreground shows blue.
        Key("^A");
        Assert.True(Layers.HighlightMaskPixels.All(p => p.a == 255));
        Assert.Equal(Black, Pixel(Layers.BgTexture, 400, 10));
        Assert.Equal(Blue, Pixel(Layers.FgTexture, 400, 10));

        Key("^Q");
        Assert.True(Layers.HighlightMaskPixels.All(p => p.a == 0));
        Assert.Equal(Blue, Pixel(Layers.BgTexture, 400, 10));

        // Masking all and unmasking all are one undo step each: the first ^Z brings back the full
        // mask, the second the empty one.
        Key("^Z");
        Assert.Equal(255, MaskAlpha(400, 10));
        Key("^Z");
        Assert.Equal(0, MaskAlpha(400, 10));
        Key("^Y");
        Assert.Equal(255, MaskAlpha(400, 10));
    }

    [Fact]
    public void FeatherAndBlurSoftenTheMaskEdgeAndAreSaved()
    {
        OpenProject();
        MaskLeftHalf();
        var feather = Find<FeatherPreviewPanel>();
        var slider = Scenes.Get<Slider>(feather, "backgroundSlider");

        // The begin and end drag calls bracket the change; the two undos below show that each drag
        // becomes one undo step, and its value is saved.
        slider.GetComponent<EventTrigger>().OnBeginDrag(null);
        slider.value = 4;
        slider.GetComponent<EventTrigger>().OnEndDrag(null);

        // Radius 4 at 512 pixels: the edge at x = 256 fades over 252..260.
        Assert.Equal(Black, Pixel(Layers.BgTexture, 250, 100));
        // At x = 256 the blue channel is 255 * 5 / 9 = 141 in integer arithmetic.
        Assert.Equal(255 * 5 / 9, Pixel(Layers.BgTexture, 256, 100).b);
        Assert.Equal(Blue, Pixel(Layers.BgTexture, 261, 100));
        Assert.Equal(4, ProjectManager.Instance.Data.featherPreviewData.backgroundSliderValue);

        var blur = Scenes.Get<Slider>(feather, "foregroundSlider");
        blur.GetComponent<EventTrigger>().OnBeginDrag(null);
        blur.value = 2;
        blur.GetComponent<EventTrigger>().OnEndDrag(null);
        // Blur 2 fades the foreground over five pixels: at x = 256 the alpha is 255 * 2 / 5 = 102.
        Assert.Equal(255 * 2 / 5, Pixel(Layers.FgTexture, 256, 100).a);
        Assert.Equal(2, ProjectManager.Instance.Data.featherPreviewData.foregroundSliderValue);

        // The first undo takes back the blur and the second the feather, leaving the slider, the
        // texture and the saved value at 0.
        UndoController.Instance.Undo();
        UndoController.Instance.Undo();
        Assert.Equal(0, slider.value);
        Assert.Equal(Blue, Pixel(Layers.BgTexture, 256, 100));
        Assert.Equal(0, ProjectManager.Instance.Data.featherPreviewData.backgroundSliderValue);
    }

    [Fact]
    public void BrightnessAndContrastAreKeptWithAnUndoStep()
    {
        OpenProject();
        var panel = BrightnessContrastToolPanel.Instance;
        Scenes.Get<Slider>(panel, "brightnessSlider").value = 40;
        Scenes.Get<Slider>(panel, "contrastSlider").value = -20;
        // One pointer-up on the contrast slider saves the values of both sliders.
        Scenes.Get<Slider>(panel, "contrastSlider").GetComponent<EventTrigger>().OnPointerUp(null);

        // The values fit (slider + 100) / 200: 40 gives 0.7 and -20 gives 0.4, and the typed cases
        // below give 0.5 for 0 and 1 for 100.
        Assert.Equal(0.7f, panel.BrightnessValue);
        Assert.Equal(0.4f, panel.ContrastValue);
        Assert.Equal(40, ProjectManager.Instance.Data.brightnessContrastToolData.brightnessValue);
        Assert.Equal(-20, ProjectManager.Instance.Data.brightnessContrastToolData.contrastValue);

        // Typed values, each saved as one undo step: not a number is 0, beyond the range is clamped.
        Scenes.Get<InputField>(panel, "brightnessValueText").onEndEdit.Invoke("abc");
        Assert.Equal(0.5f, panel.BrightnessValue);
        Scenes.Get<InputField>(panel, "contrastValueText").onEndEdit.Invoke("250");
        Assert.Equal(1f, panel.ContrastValue);
        // The clamped value is written back into the field.
        Assert.Equal("100", Scenes.Get<InputField>(panel, "contrastValueText").text);
        Assert.Equal(100, ProjectManager.Instance.Data.brightnessContrastToolData.contrastValue);

        // One undo takes back only the typed contrast; the typed brightness of 0 is a separate
        // step and stays.
        UndoController.Instance.Undo();
        Assert.Equal(-20, ProjectManager.Instance.Data.brightnessContrastToolData.contrastValue);
        Assert.Equal(0, ProjectManager.Instance.Data.brightnessContrastToolData.brightnessValue);
        Assert.Equal(0.5f, panel.BrightnessValue);
    }

    [Fact]
    public void CropPresetsFitTheirRatioInTheImage()
    {
        OpenProject();
        var crop = Find<CropToolPanel>();
        var presets = Scenes.Get<Dropdown>(crop, "selectPresetDropDown");
        // There are thirteen presets; before any is applied the crop covers the whole image, UV
        // (0, 0, 1, 1).
        Assert.Equal(13, presets.options.Count);
        Assert.Equal(new Rect(0, 0, 1, 1), CropMasking.Instance.UVRect);

        // 16:9 in a 2:1 image: the full height, 8/9 of the width, centred.
        presets.value = 4;
        Assert.Equal(4, CropMasking.Instance.CropPreset);
        // 16:9 over the image's 2:1 is (16 / 9) / 2 = 8/9 of the width, leaving (1 - 8/9) / 2 =
        // 1/18 on each side.
        Assert.Equal(8f / 9f, CropMasking.Instance.UVRect.width, 4);
        Assert.Equal(1f / 18f, CropMasking.Instance.UVRect.x, 4);
        Assert.Equal(8f / 9f, ProjectManager.Instance.Data.cropMaskData.MaskNormalizedWidth, 4);
        Assert.Equal(4, ProjectManager.Instance.Data.cropToolData.SelectedPresetIndex);

        // 720p portrait, 9:16: a 9/32 wide strip.
        presets.value = 5;
        // (9 / 16) / 2 = 9/32 of the width, at full height.
        Assert.Equal(9f / 32f, CropMasking.Instance.UVRect.width, 4);
        // Preset 1 fills the whole image again.
        presets.value = 1;
        Assert.Equal(new Rect(0, 0, 1, 1), CropMasking.Instance.UVRect);

        // A custom ratio that is not a number or not above 0 counts as 1.
        Scenes.Get<InputField>(crop, "customWidth").text = "abc";
        Scenes.Get<InputField>(crop, "customHeight").text = "0";
        presets.value = 12;
        // Both sides count as 1, which gives a 1:1 frame: half the width of the 2:1 image, centred
        // at x = 0.25.
        Assert.Equal(new Rect(0.25f, 0, 0.5f, 1), CropMasking.Instance.UVRect);
        Assert.Equal("1", Scenes.Get<InputField>(crop, "customWidth").text);
        Assert.Equal((1f, 1f), (ProjectManager.Instance.Data.cropToolData.CustomRatioWidth, ProjectManager.Instance.Data.cropToolData.CustomRatioHeight));
        Scenes.Get<InputField>(crop, "customHeight").text = "1";
        Scenes.Get<InputField>(crop, "customWidth").text = "4";
        // Ending the edit applies the new ratio: 4:1 is wider than the 2:1 image, so the width is
        // full and the height is 2/4 = 0.5.
        Scenes.Get<InputField>(crop, "customWidth").onEndEdit.Invoke("4");
        Assert.Equal(1f, CropMasking.Instance.UVRect.width, 4);
        Assert.Equal(0.5f, CropMasking.Instance.UVRect.height, 4);

        // The Reset button is found by name among the panel's buttons, hidden ones included; it
        // goes back to preset 0 and the whole image.
        Scenes.Get<GameObject>(crop, "cropToolPanel").GetComponentsInChildren<Button>(true).Single(b => b.name == "Reset").onClick.Invoke();
        Assert.Equal(0, CropMasking.Instance.CropPreset);
        Assert.Equal(new Rect(0, 0, 1, 1), CropMasking.Instance.UVRect);

        // Undo brings back the custom preset with its 4:1 frame and saved index; redo resets it
        // again.
        UndoController.Instance.Undo();
        Host.RunFrames(1);
        Assert.Equal(12, presets.value);
        Assert.Equal(0.5f, CropMasking.Instance.UVRect.height, 4);
        Assert.Equal(12, ProjectManager.Instance.Data.cropToolData.SelectedPresetIndex);
        UndoController.Instance.Redo();
        Host.RunFrames(1);
        Assert.Equal(new Rect(0, 0, 1, 1), CropMasking.Instance.UVRect);
    }

    /// <summary>Drags a crop frame handle by a screen delta ending at (x, y), then releases it.</summary>
    private static void DragCropHandle(string name, float x, float y, float dx, float dy)
    {
        // Each handle is found by its object's name among the crop's active triggers; Single
        // requires exactly one match.
        var handle = CropMasking.Instance.GetComponentsInChildren<EventTrigger>().Single(t => t.name == name);
        handle.OnDrag(new PointerEventData(EventSystem.current) { position = new Vector2(x, y), delta = new Vector2(dx, dy) });
        handle.OnPointerUp(null);
    }

    [Fact]
    public void CropFrameHandlesSizeAndMoveItInOneUndoStepEach()
    {
        OpenProject();
        Scenes.Get<Toggle>(Find<CropToolPanel>(), "cropToolToggle").isOn = true;
        var presets = Scenes.Get<Dropdown>(Find<CropToolPanel>(), "selectPresetDropDown");
        presets.value = 0;

        // Free Hand Crop: the top right corner in by a quarter of each side; the frame moves within the image only.
        DragCropHandle("TopRight", 384, 192, -128, -64);
        // -128 and -64 screen pixels are a quarter of 512 and of 256, so the right and top edges
        // move from 1 to 0.75.
        Assert.Equal(new Rect(0, 0, 0.75f, 0.75f), CropMasking.Instance.UVRect);
        Assert.Equal(0.75f, ProjectManager.Instance.Data.cropMaskData.MaskNormalizedWidth);
        // 200 pixels would move x by about 0.39, but with a width of 0.75 the frame stops at x = 1
        // - 0.75 = 0.25.
        DragCropHandle("Frame", 500, 100, 200, 0);
        Assert.Equal(new Rect(0.25f, 0, 0.75f, 0.75f), CropMasking.Instance.UVRect);

        // Square 720x720 keeps 1:1 (half the width of the 2:1 image): the height follows the width, the top right stays.
        presets.value = 10;
        // Preset 10 starts at (0.25, 0, 0.5, 1), as the undo below shows. Moving the left edge 64
        // of 512 pixels gives x = 0.375 and a width of 0.375, which is 192 pixels; the height is
        // then 192 of 256 = 0.75, kept under the top, so y = 0.25.
        DragCropHandle("BottomLeft", 192, 0, 64, 0);
        Assert.Equal(new Rect(0.375f, 0.25f, 0.375f, 0.75f), CropMasking.Instance.UVRect);
        Assert.Equal(0.375f, ProjectManager.Instance.Data.cropToolData.CropRect.x);

        // One undo takes back the whole drag and leaves the preset's own frame.
        UndoController.Instance.Undo();
        Host.RunFrames(1);
        Assert.Equal(new Rect(0.25f, 0, 0.5f, 1), CropMasking.Instance.UVRect);
        // Hiding the crop container hides the handles in it.
        Scenes.Get<Toggle>(Find<CropToolPanel>(), "hideCropContainerToggle").isOn = true;
        // GetComponentsInChildren skips inactive objects by default, so hidden handles give an
        // empty result.
        Assert.Empty(CropMasking.Instance.GetComponentsInChildren<EventTrigger>());
    }

    /// <summary>The scene's one control of that name, shown or not.</summary>
    private static Selectable Control(string name) => Find<Canvas>().GetComponentsInChildren<Selectable>(true).Single(c => c.name == name);

    [Fact]
    public void ClosedPanelsKeepTheirControlsOutOfReach()
    {
        OpenProject();
        // Each pair is a panel's toggle and one control inside that panel.
        foreach (var (toggle, option) in new[]
        {
            ("brushToolsToggle", "brushSizeSlider"), ("automatedMaskToolToggle", "automatedMaskToolAreaToMaskToggle"), ("brightnessContrastToggle", "brightnessValueText"),
            ("cropToolToggle", "selectPresetDropDown"), ("selectionToolToggle", "lassoSelectionToolToggle"), ("zoomToggle", "resetZoomButton"),
            ("typeToolToggle", "textShadowSlider"), ("layersToggle", "imageLayerToggle"), ("animationPropertiesToggle", "secondsSlider"),
            ("animationPointsToggle", "customPathsToggle"),
        })
        {
            Assert.False(Control(option).gameObject.activeInHierarchy, option);
            Reopen((Toggle)Control(toggle));
            Assert.True(Control(option).gameObject.activeInHierarchy, option);
        }
        ((Toggle)Control("layersToggle")).isOn = false;
        // Switching the layers toggle off closes its panel again.
        Assert.False(Control("imageLayerToggle").gameObject.activeInHierarchy);
    }

    /// <summary>Eraser or mask brush, and the feather view's background or foreground (the background when it opens), are one choice each.</summary>
    [Fact]
    public void SubToolsAndTheFeatherViewsAreOneChoice()
    {
        OpenProject();
        // The eraser is picked, then the mask brush, then the eraser again, with the brush panel
        // reopened each time; only the last pick may stay on.
        foreach (var tool in new[] { "brushToolEraserBrushToggle", "brushToolMaskBrushToggle", "brushToolEraserBrushToggle" })
        {
            Reopen((Toggle)Control("brushToolsToggle"));
            ((Toggle)Control(tool)).isOn = true;
        }
        Assert.False(((Toggle)Control("brushToolMaskBrushToggle")).isOn);
        // The eraser swaps the pointer buttons, as the E key does in the hot key test.
        Assert.True(Layers.MaskPainter.InversePointerButtons);

        Key("V");
        var (background, foreground) = ((Toggle)Control("backgroundToggle"), (Toggle)Control("foregroundToggle"));
        Assert.True(background.isOn && Control("backgroundSlider").interactable && !Control("foregroundSlider").interactable);
        foreground.isOn = true;
        background.isOn = true;
        Assert.False(foreground.isOn || Control("foregroundSlider").interactable);
    }

    [Fact]
    public void ZoomScalesTheImageFromSliderAndKeys()
    {
        OpenProject();
        var zoom = ZoomToolPanel.Instance;
        var slider = Scenes.Get<Slider>(zoom, "zoomSlider");
        var workspace = Scenes.Get<RectTransform>(zoom, "objectToZoom");

        slider.value = 250;
        // The slider is a percentage: 250 gives a scale of 2.5, and 5000 is held at a scale of 10.
        Assert.Equal(2.5f, workspace.localScale.x);
        Assert.Equal("250%", Scenes.Get<Text>(zoom, "zoomValueText").text);
        slider.value = 5000;
        Assert.Equal(10f, workspace.localScale.x);

        zoom.OnResetButtonClick();
        Assert.Equal(1f, workspace.localScale.x);
        // Each [+] or [-] changes the scale by 0.1: from 1 to 1.1, then down twice to 0.9.
        Key("[+]");
        Assert.Equal(1.1f, workspace.localScale.x, 4);
        Key("[-]");
        Key("[-]");
        Assert.Equal(0.9f, workspace.localScale.x, 4);
    }

    [Fact]
    public void LayerTogglesShowAndHideLayersWithUndo()
    {
        OpenProject();
        var panel = LayersPanel.Instance;
        Assert.True(Layers.HighlightMask.gameObject.activeSelf);

        // Each layer toggle hides its objects; the image layer hides the origin object too.
        panel.MaskLayerToggle.isOn = false;
        Assert.False(Layers.HighlightMask.gameObject.activeSelf);
        panel.ImageLayerToggle.isOn = false;
        Assert.False(Layers.BgTransform.gameObject.activeSelf);
        Assert.False(Layers.OriginGameObject.activeSelf);
        panel.LinesLayerToggle.isOn = false;
        Assert.False(Layers.ForegroundLines.gameObject.activeSelf);

        UndoController.Instance.Undo();
        Assert.True(Layers.ForegroundLines.gameObject.activeSelf);
        // Each toggle is its own step: the second undo shows the image again but leaves the mask
        // hidden, and redo hides the image once more.
        UndoController.Instance.Undo();
        Assert.True(Layers.BgTransform.gameObject.activeSelf);
        Assert.False(Layers.HighlightMask.gameObject.activeSelf);
        UndoController.Instance.Redo();
        Assert.False(Layers.BgTransform.gameObject.activeSelf);
    }

    [Fact]
    public void CutOutStrokesRunGrabcutIntoTheMaskWithUndo()
    {
        // The steps' files in this test's own cache folder.
        System.Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(DataPath, "cache"));
        OpenProject();
        var drawer = Find<MaskLineDrawer>();
        Scenes.Get<Toggle>(Find<AutomatedMaskToolPanel>(), "automatedMaskToolToggle").isOn = true;

        // A foreground stroke across the red half, a background stroke across the blue half, drawn
        // while the first cut-out runs and released after it.
        Image.OnPointerDown(Pointer(50, 128, 0));
        Image.OnDrag(Pointer(200, 128));
        Input.SetMouseButton(0, false);
        Image.OnPointerUp(Pointer(200, 128));
        Host.RunFrames(1);
        // The background stroke uses the right button, button 1, while the foreground stroke above
        // used the left.
        Image.OnPointerDown(Pointer(300, 128, 1));
        Image.OnDrag(Pointer(450, 128));
        // (100, 20) lies on no stroke; it becomes masked only when the first cut-out's result
        // arrives, while the right button is still held.
        Assert.True(Host.RunUntil(() => MaskAlpha(100, 20) == 255, 20000));
        Input.SetMouseButton(1, false);
        Image.OnPointerUp(Pointer(450, 128));
        // The wait ends when the drawer's maskIndex field reaches 2, after the second stroke's
        // run.
        Assert.True(Host.RunUntil(() => Scenes.Get<int>(drawer, "maskIndex") == 2, 20000));

        // The strokes reach the tool as grey levels on its 256x256 grid: 255 foreground, 0
        // background, 100 probable background elsewhere.
        var strokes = new Texture2D(2, 2);
        // The tool's input image is read back from the temp folder under DataPath.
        strokes.LoadImage(File.ReadAllBytes(Path.Combine(DataPath, "temp", "mask.png")));
        // On the 256-wide grid x is halved: grid (50, 128) is image (100, 128) on the foreground
        // stroke, and grid (200, 128) is image (400, 128) on the background stroke.
        Assert.Equal(new Color32(255, 255, 255, 255), Pixel(strokes, 50, 128));
        Assert.Equal(new Color32(0, 0, 0, 255), Pixel(strokes, 200, 128));
        Assert.Equal(new Color32(100, 100, 100, 255), Pixel(strokes, 128, 20));

        // The cut-out masks the red half well away from the strokes and leaves the blue half:
        // (250, 10) is masked and (262, 10) is not.
        Assert.Equal(255, MaskAlpha(20, 240));
        Assert.Equal(255, MaskAlpha(250, 10));
        Assert.Equal(0, MaskAlpha(262, 10));
        Assert.Equal(0, MaskAlpha(500, 240));
        // The strokes stay drawn in the foreground and background line textures.
        Assert.Equal(255, Pixel(Layers.ForegroundLinesTexture, 100, 128).a);
        Assert.Equal(255, Pixel(Layers.BackgroundLinesTexture, 400, 128).a);
        Assert.Equal(Black, Pixel(Layers.BgTexture, 100, 20));
        Assert.Equal(Blue, Pixel(Layers.BgTexture, 400, 20));

        // Each undo reloads the step's files; the next waits until it is done.
        UndoController.Instance.Undo();
        Assert.True(Host.RunUntil(() => !UndoController.Instance.waitFinishUndoRedo));
        // The first undo takes back the second stroke's step and keeps the first cut-out; the
        // second undo takes back that one too.
        Assert.Equal(0, Pixel(Layers.BackgroundLinesTexture, 400, 128).a);
        Assert.Equal(255, MaskAlpha(100, 20));
        UndoController.Instance.Undo();
        Assert.True(Host.RunUntil(() => !UndoController.Instance.waitFinishUndoRedo));
        Assert.Equal(0, MaskAlpha(100, 20));
        Assert.Equal(0, Pixel(Layers.ForegroundLinesTexture, 100, 128).a);
        Assert.True(Errors.Count == 0, string.Join("\n", Errors));

        // A step whose files are gone leaves the masks as they are and undo free again.
        Directory.Delete(Path.Combine(DataPath, "cache"), true);
        UndoController.Instance.Redo();
        Assert.True(Host.RunUntil(() => !UndoController.Instance.waitFinishUndoRedo));
        Assert.Equal(0, MaskAlpha(100, 20));
        // Cleared so that later tests use the default cache path again.
        System.Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", null);
    }

    [Fact]
    public void PointerExitWithoutAStrokeRunsNoCutOut()
    {
        OpenProject();
        MaskLeftHalf();
        Scenes.Get<Toggle>(Find<AutomatedMaskToolPanel>(), "automatedMaskToolToggle").isOn = true;

        // The pointer leaves the image at x = 600 with no stroke drawn.
        Image.OnPointerExit(Pointer(600, 10));
        Host.RunFrames(20);

        Assert.Equal(255, MaskAlpha(100, 20));
        // No temp folder means no input image was written, so no cut-out ran, and the mask is
        // untouched.
        Assert.False(Directory.Exists(Path.Combine(DataPath, "temp")));
    }

    [Fact]
    public void MissingGrabcutLeavesUndoWorking()
    {
        OpenProject();
        Layers.MaskPainter.MaskAll();
        Scenes.Get<Toggle>(Find<AutomatedMaskToolPanel>(), "automatedMaskToolToggle").isOn = true;

        // The program's folder without StreamingAssets: the tool is missing.
        string programFolder = System.AppContext.BaseDirectory;
        // On .NET, AppContext.BaseDirectory reads this entry, so the program folder appears to be
        // DataPath, given the trailing separator that the base directory also has.
        System.AppContext.SetData("APP_CONTEXT_BASE_DIRECTORY", DataPath + "/");
        try
        {
            Image.OnPointerDown(Pointer(50, 128, 0));
            Input.SetMouseButton(0, false);
            Image.OnPointerUp(Pointer(50, 128));
        }
        finally
        {
            // Restored in finally, so a failing press cannot leave later tests without the program
            // folder.
            System.AppContext.SetData("APP_CONTEXT_BASE_DIRECTORY", programFolder);
        }
        Host.RunFrames(2);
        // The missing tool is reported as a logged error naming grabcut.exe.
        Assert.Contains(Errors, e => e.Contains("grabcut.exe"));

        // Undo still works after the failed run and takes back the MaskAll.
        Find<TopPanelMenu>().Undo();
        Assert.Equal(0, MaskAlpha(100, 20));
    }

    [Fact]
    public void SavedMasksComeBackWhenTheProjectOpensAgain()
    {
        OpenProject();
        // A freshly opened project counts as unchanged; masking, unmasking and undo then mark it
        // changed.
        Assert.False(ProjectManager.Instance.IsProjectChanged);
        MaskLeftHalf();
        Find<BrushToolsPanel>().ShowHidePanel(true);
        Layers.MaskPainter.UnMaskAll();
        Find<TopPanelMenu>().Undo();
        Assert.True(ProjectManager.Instance.IsProjectChanged);
        var lines = Layers.ForegroundLinesTexture;
        // The foreground lines are filled with opaque white so that their reload can be checked.
        lines.SetPixels32(Enumerable.Repeat(Constants.WHITE_COLOR32, 512 * 256).ToArray());
        lines.Apply();

        ProjectManager.Instance.SaveProject();
        Assert.False(ProjectManager.Instance.IsProjectChanged);
        // Saving clears the changed flag; the mask as saved is kept for comparison after
        // reopening.
        Color32[] saved = Layers.HighlightMaskPixels;

        Host.LoadScene(Constants.PROJECT_GALERY);
        // The project is picked as the gallery would pick it, then the working region is opened on
        // it.
        ProjectManager.Instance.SetGalleryFile(new GalleryFile { projectID = 1, projectName = "Photo", texturePath = ProjectImage(1) });
        Host.LoadScene(Constants.WORKING_REGION);
        Host.RunFrames(3);

        // The mask, the lines and the black background at masked pixels come back as saved, and
        // loading them does not count as a change.
        Assert.Equal(saved, Layers.HighlightMaskPixels);
        Assert.Equal(255, MaskAlpha(100, 20));
        Assert.Equal(255, Pixel(Layers.ForegroundLinesTexture, 400, 20).a);
        Assert.Equal(Black, Pixel(Layers.BgTexture, 100, 20));
        Assert.False(ProjectManager.Instance.IsProjectChanged);
    }

    [Fact]
    public void UndoAndRedoGoStepByStepAndANewStepDropsTheRedo()
    {
        OpenProject();
        var panel = LayersPanel.Instance;
        var menu = Find<TopPanelMenu>();
        var undo = Scenes.Get<Button>(menu, "undoButton");
        var redo = Scenes.Get<Button>(menu, "redoButton");
        // With no steps yet, undo is disabled.
        Assert.False(undo.interactable);

        panel.MaskLayerToggle.isOn = false;
        panel.LinesLayerToggle.isOn = false;
        Assert.True(undo.interactable);
        Assert.False(redo.interactable);

        // Steps come back last first: the lines layer, then the mask layer; with none left, undo
        // is disabled again.
        Key("^Z");
        Assert.True(panel.LinesLayerToggle.isOn);
        Assert.False(panel.MaskLayerToggle.isOn);
        Key("^Z");
        Assert.True(panel.MaskLayerToggle.isOn);
        Assert.False(undo.interactable);
        Key("^Y");
        Assert.False(panel.MaskLayerToggle.isOn);
        Assert.True(redo.interactable);

        // A new step clears the redo steps: the button turns off and clicking it does nothing, so
        // the lines layer stays shown, and undo takes back the new step.
        panel.ImageLayerToggle.isOn = false;
        Assert.False(redo.interactable);
        redo.onClick.Invoke();
        Assert.True(panel.LinesLayerToggle.isOn);
        undo.onClick.Invoke();
        Assert.True(panel.ImageLayerToggle.isOn);
    }

    [Fact]
    public void SettingsColoursAreAppliedAndKeptInTheProject()
    {
        OpenProject();
        var settings = PicAnimate.Settings.Settings.Instance;
        var brushColours = Scenes.Get<ToggleGroup>(settings, "brushMaskToggleGroup");
        // The third toggle, index 2, makes the mask material and the brush image half-transparent
        // blue and is saved as index 2.
        brushColours.transform.GetChild(2).GetComponent<Toggle>().isOn = true;

        Assert.Equal(new Color(0, 0, 1, 0.5f), Scenes.Get<Material>(Layers, "highlightMaskMaterial").color);
        Assert.Equal(new Color(0, 0, 1, 0.5f), Scenes.Get<Image>(Layers.MaskPainter, "brush").color);
        Assert.Equal(2, ProjectManager.Instance.Data.settigsData.brushMaskIndex);

        // A preset sets all three groups to its option.
        Scenes.Get<Dropdown>(settings, "colorPresetDropDown").value = 4;
        Assert.Equal(new Color(0, 1, 1, 1), Scenes.Get<Material>(Layers, "foregroundLinesMaterial").color);
        Assert.Equal(new Color(1, 0, 1, 1), Scenes.Get<Material>(Layers, "backgroundLinesMaterial").color);
        Assert.Equal(3, ProjectManager.Instance.Data.settigsData.automatedMaskIndex);
        Assert.Equal(3, ProjectManager.Instance.Data.settigsData.animationPointsIndex);
        Assert.Equal(4, ProjectManager.Instance.Data.settigsData.colorPresetIndex);
    }

    [Fact]
    public void HandToolDragsTheWorkspace()
    {
        OpenProject();
        var move = Find<MoveTool>();
        var trigger = Scenes.Get<EventTrigger>(move, "eventTrigger");
        // H selects the hand tool and disables the move tool's event trigger; a second H turns the
        // trigger back on.
        Key("H");
        Assert.True(Scenes.Get<Toggle>(move, "moveTool").isOn);
        Assert.False(trigger.enabled);

        var workspace = Find<MoveWithMouse>();
        // OnBeginDrag is called through the interface, as the event system calls it. The drag
        // moves the workspace by position minus press position: (150 - 100, 80 - 100) = (50, -20).
        var drag = new PointerEventData(EventSystem.current) { pressPosition = new Vector2(100, 100), position = new Vector2(150, 80) };
        ((IBeginDragHandler)workspace).OnBeginDrag(drag);
        workspace.OnDrag(drag);
        Assert.Equal(new Vector3(50, -20, 0), workspace.transform.localPosition);

        Key("H");
        Assert.True(trigger.enabled);
    }

    [Fact]
    public void ColourPickerTakesHexAndTheEyedropperPicksTheCameraPicture()
    {
        OpenProject();
        // The picker's parent is activated, and a listener records every colour the picker
        // reports.
        var picker = Find<ColorPickerPipetka>().CPC;
        picker.transform.parent.gameObject.SetActive(true);
        var picked = new List<Color>();
        picker.AddListener(picked.Add);

        // 0x80 is 128, so the green channel is 128 / 255.
        picker.HEXText.onEndEdit.Invoke("#FF8000");
        Host.RunFrames(2);
        Assert.Equal(new Color(1, 128 / 255f, 0, 1), picker.GetComponent<uCPf.ColorPicker>().color);
        Assert.Equal(new Color(1, 128 / 255f, 0, 1), picked.Last());
        // The field is compared without '#' and in upper case, so either form passes.
        Assert.Equal("FF8000", picker.HEXText.text.TrimStart('#').ToUpper());

        // The eyedropper reads the main camera's picture until the left button is pressed.
        var camera = GameObject.Find("Main Camera").GetComponent<Camera>();
        camera.backgroundColor = new Color(0, 1, 0, 1);
        picker.transform.parent.GetComponentsInChildren<Button>(true).Single(b => b.name == "Eyedropper").onClick.Invoke();
        // While picking, each frame reads the camera's background colour into the picker.
        Host.RunFrames(1);
        Assert.Equal(new Color(0, 1, 0, 1), picker.GetComponent<uCPf.ColorPicker>().color);
        // Pressing the left button ends the picking; the camera then turns blue, but the colour
        // stays green.
        Input.SetMouseButton(0, true);
        Host.RunFrames(1);
        camera.backgroundColor = new Color(0, 0, 1, 1);
        Find<ColorPickerPipetka>().DeactivateColorPicking();
        Assert.Equal(new Color(0, 1, 0, 1), picker.GetComponent<uCPf.ColorPicker>().color);

        // The exit button hides the picker's parent.
        picker.ExitButton.onClick.Invoke();
        Assert.False(picker.transform.parent.gameObject.activeSelf);
    }

    [Fact]
    public void HotKeysPickToolsAndOpenShortcutsAndToolTipsShowLate()
    {
        OpenProject();
        // B, E and Z pick the brush, the eraser and the cut-out tool; O adds points, P plays the
        // animation, and R stops it and picks point deletion.
        Key("B");
        Assert.True(Scenes.Get<Toggle>(Find<BrushToolsPanel>(), "brushToolsToggle").isOn);
        Assert.True(Layers.MaskPainter.IsActive);
        Key("E");
        Assert.True(Layers.MaskPainter.InversePointerButtons);
        // One tool at a time: the cut-out tool turns the brush and its panel off.
        Key("Z");
        Assert.True(Scenes.Get<Toggle>(Find<AutomatedMaskToolPanel>(), "automatedMaskToolToggle").isOn);
        Assert.True(Scenes.Get<MaskLineDrawer>(Layers, "maskLineDrawer").IsActive);
        Assert.False(Layers.MaskPainter.IsActive || Scenes.Get<GameObject>(Find<BrushToolsPanel>(), "brushToolsPanel").activeSelf);
        // The file menu, a top menu, closes the tool panels.
        Scenes.Get<Toggle>(BrightnessContrastToolPanel.Instance, "brightnessContrastToggle").isOn = true;
        OpenMenu();
        Assert.False(Scenes.Get<GameObject>(BrightnessContrastToolPanel.Instance, "brightnessContrastPanel").activeSelf);
        Key("O");
        var points = Find<AnimationPoints>();
        Assert.True(points.AddPointsToggle.isOn);
        Key("P");
        Assert.True(AnimationController.Instance.IsAnimationPlaying);
        Assert.False(Scenes.Get<Toggle>(points, "animationPointsToggle").isOn);
        Key("R");
        Assert.False(AnimationController.Instance.IsAnimationPlaying);
        Assert.True(points.DeletePointsToggle.isOn && !points.AddPointsToggle.isOn);

        // The shortcuts list swallows every key but K and Escape while open.
        Key("K");
        var shortcuts = Find<global::ShortcutsPanel>();
        Assert.True(shortcuts.gameObject.activeSelf);
        // B is swallowed while the list is open, so the shortcuts flag stays set; Escape closes
        // the list.
        Key("B");
        Assert.True(WorkingRegionHotKeys.SHORTCUTS_PANEL_ACTIVE);
        Key("Escape");
        Assert.False(shortcuts.gameObject.activeSelf);
        // Scrolled down, closed and opened again, the list shows its top.
        var scroll = Scenes.Get<ScrollRect>(shortcuts, "toolTipScroll");
        Key("K");
        // The content is scrolled 150 down; after Escape and K it is back at zero.
        scroll.OnScroll(new PointerEventData(EventSystem.current) { scrollDelta = new Vector2(0, -150) });
        Key("Escape");
        Key("K");
        Assert.Equal(Vector2.zero, scroll.content.anchoredPosition);
        Key("Escape");

        // Hot keys are off while a value is typed, undo and redo stay on.
        var field = Scenes.Get<InputField>(BrightnessContrastToolPanel.Instance, "brightnessValueText").GetComponent<EventTrigger>();
        // While the field is selected, ^A masks nothing; after it is deselected, ^A masks
        // everything.
        field.OnSelect(null);
        Key("^A");
        Assert.Equal(0, MaskAlpha(10, 10));
        field.OnDeselect(null);
        Key("^A");
        Assert.Equal(255, MaskAlpha(10, 10));

        // Shift+O leaves for the gallery, first asking to save the change.
        Key("#O");
        // The ^A above changed the project, so leaving asks to save first.
        Assert.True(Scenes.Get<GameObject>(Find<WorkingRegion>(), "saveAlertWindow").activeSelf);

        var toolTip = Find<ToolTip>();
        var brush = Scenes.Get<Toggle>(Find<BrushToolsPanel>(), "brushToolsToggle").GetComponent<EventTrigger>();
        // The tooltip content is hidden on entering and appears only after 31 frames; leaving
        // hides the whole tooltip.
        brush.OnPointerEnter(null);
        var content = Scenes.Get<GameObject>(toolTip, "toolTipContent");
        Assert.False(content.activeSelf);
        Host.RunFrames(31);
        Assert.True(content.activeSelf);
        brush.OnPointerExit(null);
        Assert.False(Scenes.Get<GameObject>(toolTip, "toolTip").activeSelf);
        Assert.True(Errors.Count == 0, string.Join("\n", Errors));
    }

    /// <summary>Adds a motion line with the animation points tool: press, drag, release.</summary>
    private static void AddLine(float x, float y, float toX, float toY)
    {
        Image.OnPointerDown(Pointer(x, y, 0));
        Image.OnDrag(Pointer(toX, toY));
        Input.SetMouseButton(0, false);
        Image.OnPointerUp(Pointer(toX, toY));
    }

    [Fact]
    public void SelectedPointsAreDraggedAndDeleted()
    {
        OpenProject();
        var points = Find<AnimationPoints>();
        Scenes.Get<Toggle>(points, "animationPointsToggle").isOn = true;
        Scenes.Get<Toggle>(points, "addPointsToggle").isOn = true;
        // Two lines start at (100, 100) and (400, 200); here screen pixels and image pixels are
        // the same.
        AddLine(100, 100, 150, 100);
        AddLine(400, 200, 450, 200);
        Assert.Equal(2, ProjectManager.Instance.Data.lineData.lines.Count);

        // A rectangle from (50, 50) to (200, 150) holds the first start point only.
        Key("S");
        var selection = SelectionToolPanel.Instance;
        Assert.True(selection.IsSelectionToolActive && selection.DirectSelection);
        Image.OnPointerDown(Pointer(50, 50, 0));
        // The pointer is moved and a frame is run before the drag to the rectangle's far corner,
        // as for the brush.
        Pointer(200, 150);
        Host.RunFrames(1);
        Image.OnDrag(Pointer(200, 150));
        Input.SetMouseButton(0, false);
        Image.OnPointerUp(Pointer(200, 150));
        Assert.Single(selection.SelectedPoints);
        var first = selection.SelectedPoints[0];
        // Start positions are stored normalised: 100 / 512.
        Assert.Equal(100f / 512f, first.Line.StartPosition.x, 4);

        // Dragged by (51.2, 25.6) screen pixels: a tenth of the width, a tenth of the height.
        var point = first.GetComponentInChildren<Toggle>().GetComponent<EventTrigger>();
        point.OnBeginDrag(Pointer(100, 100));
        point.OnDrag(new PointerEventData(EventSystem.current) { position = new Vector2(151.2f, 125.6f), delta = new Vector2(51.2f, 25.6f) });
        point.OnEndDrag(null);
        // 51.2 / 512 = 0.1 in x and 25.6 / 256 = 0.1 in y, both in the line and in the saved line
        // data.
        Assert.Equal(100f / 512f + 0.1f, first.Line.StartPosition.x, 4);
        Assert.Equal(100f / 256f + 0.1f, ProjectManager.Instance.Data.lineData.lines.Find(l => l.ID == first.Line.ID).StartPosition.y, 4);

        // A lasso around the second start point selects it alone.
        Scenes.Get<Toggle>(selection, "lassoSelectionToolToggle").isOn = true;
        Image.OnPointerDown(Pointer(380, 180, 0));
        // A square from (380, 180) to (420, 220) surrounds the second start point at (400, 200);
        // the first point, now near (151, 126), lies outside.
        foreach (var (x, y) in new[] { (380, 180), (420, 180), (420, 220), (380, 220) })
        {
            Image.OnDrag(Pointer(x, y));
        }
        Input.SetMouseButton(0, false);
        Image.OnPointerUp(Pointer(380, 220));
        Assert.Single(selection.SelectedPoints);
        Assert.Equal(400f / 512f, selection.SelectedPoints[0].Line.StartPosition.x, 4);

        // Delete removes the selected point's line and leaves the first.
        Key("Delete");
        Assert.Single(ProjectManager.Instance.Data.lineData.lines);
        Assert.Equal(first.Line.ID, ProjectManager.Instance.Data.lineData.lines[0].ID);
        Assert.True(Errors.Count == 0, string.Join("\n", Errors));
    }
}
