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
    protected static readonly Color32 Red = new Color32(255, 0, 0, 255), Blue = new Color32(0, 0, 255, 255), Black = new Color32(0, 0, 0, 255);

    protected static readonly List<string> Errors = new List<string>();

    static EditorTests()
    {
        Host.Logged += (level, message) => { if (level == "Error" || level == "Exception") Errors.Add(message); };
    }

    protected static LayersController Layers => LayersController.Instance;

    protected static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    protected void OpenProject()
    {
        SaveProject(1, "Photo");
        string folder = Path.Combine(DataPath, "Projects", HashSum.Md5Sum("ProjectID_1"));
        string image = Path.Combine(folder, HashSum.Md5Sum("ProjectID_1") + ".png");
        var texture = new Texture2D(512, 256);
        texture.SetPixels32(Enumerable.Range(0, 512 * 256).Select(i => i % 512 < 256 ? Red : Blue).ToArray());
        File.WriteAllBytes(image, texture.EncodeToPNG());
        ProjectManager.Instance.SetGalleryFile(new GalleryFile { projectID = 1, projectName = "Photo", texturePath = image });
        WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = false;
        Errors.Clear();
        Host.LoadScene(Constants.WORKING_REGION);
        Host.RunFrames(10);
    }

    /// <summary>Puts the pointer at a screen point, with the button pressed (0 left, 1 right) or none.</summary>
    protected static BaseEventData Pointer(float x, float y, int button = -1)
    {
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

    protected static byte MaskAlpha(int x, int y) => Layers.HighlightMaskPixels[y * 512 + x].a;

    protected static Color32 Pixel(Texture2D texture, int x, int y) => texture.GetPixels32()[y * texture.width + x];

    /// <summary>Masks the left half of the image, the red half.</summary>
    protected static void MaskLeftHalf()
    {
        Layers.HighlightMaskPixels = Enumerable.Range(0, 512 * 256).Select(i => i % 512 < 256 ? Constants.WHITE_COLOR32 : Constants.EMPTY_COLOR32).ToArray();
    }

    [Fact]
    public void SceneOpensWithTheProjectLayers()
    {
        OpenProject();
        Assert.True(Errors.Count == 0, string.Join("\n", Errors));
        Assert.Equal(Red, Pixel(Layers.BgTexture, 3, 3));
        Assert.Equal(0, Pixel(Layers.FgTexture, 3, 3).a);
        Assert.Equal(0, MaskAlpha(3, 3));
    }

    [Fact]
    public void BrushStrokePaintsTheMaskAndUndoClearsIt()
    {
        OpenProject();
        Find<BrushToolsPanel>().ShowHidePanel(true);
        var painter = Layers.MaskPainter;
        painter.IsActive = true;
        painter.Radius = 10;
        painter.OnBrushTypeChanged((int)BrushType.Square);
        Pointer(100, 100);
        Host.RunFrames(1);

        painter.OnPointerDown(Pointer(100, 100, 0));
        painter.OnDrag(Pointer(300, 100));
        Input.SetMouseButton(0, false);
        painter.OnPointerUp(Pointer(300, 100));

        // The on-screen brush of 21 pixels is a square of radius 11 in the image.
        Assert.Equal(255, MaskAlpha(200, 100));
        Assert.Equal(255, MaskAlpha(200, 111));
        Assert.Equal(0, MaskAlpha(200, 112));
        Assert.Equal(0, MaskAlpha(320, 100));
        Assert.Equal(Black, Pixel(Layers.BgTexture, 200, 100));
        Assert.Equal(Red, Pixel(Layers.FgTexture, 200, 100));
        Assert.Equal(0, Pixel(Layers.FgTexture, 200, 120).a);

        Find<TopPanelMenu>().Undo();
        Assert.Equal(0, MaskAlpha(200, 100));
        Assert.Equal(Red, Pixel(Layers.BgTexture, 200, 100));
        Find<TopPanelMenu>().Redo();
        Assert.Equal(255, MaskAlpha(200, 100));
    }

    [Fact]
    public void RightButtonErasesAndTheBrushIsClippedAtTheImageEdge()
    {
        OpenProject();
        Find<BrushToolsPanel>().ShowHidePanel(true);
        var painter = Layers.MaskPainter;
        painter.MaskAll();
        painter.IsActive = true;
        painter.Radius = 10;
        Pointer(2, 2);
        Host.RunFrames(1);

        painter.OnPointerDown(Pointer(2, 2, 1));
        Input.SetMouseButton(1, false);
        painter.OnPointerUp(Pointer(2, 2));

        // A circle of radius 11 around (2, 2): cut at the corner, nothing wrapped to the far side.
        Assert.Equal(0, MaskAlpha(0, 0));
        Assert.Equal(0, MaskAlpha(2, 12));
        Assert.Equal(255, MaskAlpha(12, 12));
        Assert.Equal(255, MaskAlpha(511, 0));
        Assert.Equal(255, MaskAlpha(511, 1));
        Assert.Equal(Red, Pixel(Layers.BgTexture, 1, 1));
        Assert.Equal(Black, Pixel(Layers.BgTexture, 20, 20));
    }

    [Fact]
    public void CtrlAMasksAllAndCtrlQUnmasksAll()
    {
        OpenProject();
        Key("^A");
        Assert.True(Layers.HighlightMaskPixels.All(p => p.a == 255));
        Assert.Equal(Black, Pixel(Layers.BgTexture, 400, 10));
        Assert.Equal(Blue, Pixel(Layers.FgTexture, 400, 10));

        Key("^Q");
        Assert.True(Layers.HighlightMaskPixels.All(p => p.a == 0));
        Assert.Equal(Blue, Pixel(Layers.BgTexture, 400, 10));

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

        feather.OnBeginDragSlider(null);
        slider.value = 4;
        feather.OnEndDragSlider(null);

        // Radius 4 at 512 pixels: the edge at x = 256 fades over 252..260.
        Assert.Equal(Black, Pixel(Layers.BgTexture, 250, 100));
        Assert.Equal(255 * 5 / 9, Pixel(Layers.BgTexture, 256, 100).b);
        Assert.Equal(Blue, Pixel(Layers.BgTexture, 261, 100));
        Assert.Equal(4, ProjectManager.Instance.Data.featherPreviewData.backgroundSliderValue);

        feather.OnBeginDragSlider(null);
        Scenes.Get<Slider>(feather, "foregroundSlider").value = 2;
        feather.OnEndDragSlider(null);
        Assert.Equal(255 * 2 / 5, Pixel(Layers.FgTexture, 256, 100).a);
        Assert.Equal(2, ProjectManager.Instance.Data.featherPreviewData.foregroundSliderValue);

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
        panel.AddUndoEvent();

        Assert.Equal(0.7f, panel.BrightnessValue);
        Assert.Equal(0.4f, panel.ContrastValue);
        Assert.Equal(40, ProjectManager.Instance.Data.brightnessContrastToolData.brightnessValue);
        Assert.Equal(-20, ProjectManager.Instance.Data.brightnessContrastToolData.contrastValue);

        // Typed values: not a number is 0, beyond the range is clamped.
        Scenes.Get<InputField>(panel, "brightnessValueText").onEndEdit.Invoke("abc");
        Assert.Equal(0.5f, panel.BrightnessValue);
        Scenes.Get<InputField>(panel, "contrastValueText").onEndEdit.Invoke("250");
        Assert.Equal(1f, panel.ContrastValue);
        Assert.Equal("100", Scenes.Get<InputField>(panel, "contrastValueText").text);

        UndoController.Instance.Undo();
        Assert.Equal(0, ProjectManager.Instance.Data.brightnessContrastToolData.brightnessValue);
        Assert.Equal(0.5f, panel.BrightnessValue);
    }
}
