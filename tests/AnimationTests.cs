using System.IO;
using System.Linq;
using System.Reflection;
using Torsatra;
using Torsatra.UI;
using Torsatra.WorkingRegion;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Motion lines and their preview on the working region opened on a real 512x256 image shown at
/// 512x256 screen pixels from the origin (as in EditorTests).
/// </summary>
public class AnimationTests : SceneTest
{
    private static LineData Lines => ProjectManager.Instance.Data.lineData;

    private void OpenProjectForLines()
    {
        OpenProject();
        var points = Find<AnimationPoints>();
        Scenes.Get<Toggle>(points, "animationPointsToggle").isOn = true;
        Scenes.Get<Toggle>(points, "addPointsToggle").isOn = true;
    }

    private static PointerEventData Pointer(float x, float y, bool pressed = false)
    {
        Input.mousePosition = new Vector3(x, y, 0);
        Input.SetMouseButton(0, pressed);
        return new PointerEventData(EventSystem.current) { position = new Vector2(x, y), button = PointerEventData.InputButton.Left };
    }

    /// <summary>The working image's EventTrigger, where the event system delivers a press on the image.</summary>
    private static EventTrigger Image => Object.FindObjectOfType<WorkingImageController>().GetComponent<EventTrigger>();

    private static void AddLine(float x, float y, float toX, float toY)
    {
        Image.OnPointerDown(Pointer(x, y, true));
        Image.OnDrag(Pointer(toX, toY, true));
        Image.OnPointerUp(Pointer(toX, toY));
    }

    private static string Popup()
    {
        Component popup = Object.FindObjectOfType<MessageWindow>();
        return popup == null ? null : Scenes.Get<Text>(popup, "messageText").text;
    }

    [Fact]
    public void DrawnLineIsSavedAndUndoneInOneStep()
    {
        OpenProjectForLines();
        AddLine(100, 100, 200, 150);

        var line = Assert.Single(Lines.lines);
        Assert.Equal(new Vector2(100f / 512f, 100f / 256f), (Vector2)line.StartPosition);
        Assert.Equal(new Vector2(200f / 512f, 150f / 256f), (Vector2)line.EndPosition);
        Undo();
        Assert.Empty(Lines.lines);
        Redo();
        Assert.Single(Lines.lines);

        // A press and release that draw nothing (the delete tool on) add no step: the undone line can still be redone.
        Undo();
        AnimationPoints.Instance.DeletePointsToggle.isOn = true;
        Reopen(Scenes.Get<Toggle>(AnimationPoints.Instance, "animationPointsToggle"));
        AddLine(300, 100, 400, 100);
        Redo();
        Assert.Single(Lines.lines);
    }

    /// <summary>Unpaid, the 11th line is refused with the upgrade popup, also after undo and redo.</summary>
    [Fact]
    public void TheFreeVersionStopsAtTenLines()
    {
        OpenProjectForLines();
        for (int i = 0; i < 9; i++)
        {
            AddLine(20 + 40 * i, 50, 20 + 40 * i, 80);
        }
        Undo();
        Redo();
        AddLine(400, 200, 450, 200);
        Assert.Equal(10, Lines.lines.Count);
        Assert.Null(Popup());

        AddLine(450, 100, 480, 100);
        Assert.Equal(10, Lines.lines.Count);
        Assert.Equal("Please upgrade to Deluxe version to unlock unlimited number of effects", Popup());
    }

    /// <summary>The play toggle starts playback: the line's vertex runs straight from its start toward its end over seconds.</summary>
    [Fact]
    public void PlaybackMovesTheLineVertexAndStopRestores()
    {
        OpenProjectForLines();
        AddLine(100, 100, 200, 100);
        var animation = AnimationController.Instance;
        var mesh = MeshController.Instance;
        var play = Scenes.Get<Toggle>(animation, "playAnimationToggle");
        float seconds = (float)AnimationProperties.Instance.AnimationPropertiesData.seconds;
        Vector3 end = VectorHelper.ConvertVector(VectorHelper.GetPosition(Lines.lines[0].EndPosition), animation.transform);

        play.isOn = true;
        Assert.True(animation.IsAnimationPlaying);
        Assert.False(LayersPanel.Instance.LinesLayerToggle.isOn);
        Vector3 start = mesh.Vertex3D[4];
        Assert.True(Host.RunUntil(() => animation.LastElapsedTime >= seconds / 2));
        Vector3 expected = start + (end - start) * (animation.LastElapsedTime / seconds);
        Assert.True(end.x > start.x);
        Assert.Equal(expected.x, mesh.Vertex3D[4].x, 2);
        Assert.Equal(start.y, mesh.Vertex3D[4].y, 2);
        Assert.Equal(mesh.Vertex3D, mesh.AnimatedMesh.mesh.vertices);

        play.isOn = false;
        Assert.False(animation.IsAnimationPlaying);
        Assert.Empty(mesh.Vertex3D);
        Assert.True(LayersPanel.Instance.LinesLayerToggle.isOn);
    }

    /// <summary>An L: right 100 pixels, then up 50 (the same length in UV on the 512x256 image).</summary>
    private static void DrawPath()
    {
        Image.OnPointerDown(Pointer(100, 100, true));
        Image.OnDrag(Pointer(200, 100, true));
        Image.OnDrag(Pointer(200, 150, true));
        Image.OnPointerUp(Pointer(200, 150));
    }

    /// <summary>The delete tool draws nothing with the left button; a drag with custom paths records each point; without click-and-drag the end stays at the start; with the add tool a right press on a start point deletes its line, one undo step.</summary>
    [Fact]
    public void PointOptionsSetTheDrawingModeAndSaveACustomPath()
    {
        OpenProjectForLines();
        var points = AnimationPoints.Instance;
        Reopen(Scenes.Get<Toggle>(points, "animationPointsToggle"));
        points.DeletePointsToggle.isOn = true;
        AddLine(100, 100, 200, 150);
        Assert.False(points.AddPointsToggle.isOn);
        Assert.Empty(Lines.lines);

        Reopen(Scenes.Get<Toggle>(points, "animationPointsToggle"));
        Scenes.Get<Toggle>(points, "customPathsToggle").isOn = true;
        points.AddPointsToggle.isOn = true;
        DrawPath();
        Assert.True(ProjectManager.Instance.Data.animationPointsData.customPath);
        Vector2[] path = { new Vector2(100f / 512f, 100f / 256f), new Vector2(200f / 512f, 100f / 256f), new Vector2(200f / 512f, 150f / 256f) };
        Assert.Equal(path, Assert.Single(Lines.lines).customPath);

        Scenes.Get<Toggle>(points, "clickAndDragToggle").isOn = false;
        Assert.False(ProjectManager.Instance.Data.animationPointsData.clickAndDrag);
        AddLine(300, 100, 400, 100);
        Assert.Equal(Lines.lines[1].StartPosition, Lines.lines[1].EndPosition);

        var press = Pointer(300, 100);
        press.button = PointerEventData.InputButton.Right;
        var line = Object.FindObjectsOfType<LineController>().Single(l => l.Line.ID == Lines.lines[1].ID);
        line.GetComponentInChildren<Toggle>().GetComponent<EventTrigger>().OnPointerDown(press);
        Assert.Single(Lines.lines);
        Undo();
        Assert.Equal(2, Lines.lines.Count);
    }

    /// <summary>A preset sets mode and seconds in one undo step; a seconds drag turns the preset to Advanced; the preview FPS is kept in PlayerPrefs for the next opening.</summary>
    [Fact]
    public void PropertiesAreSavedInOneUndoStep()
    {
        OpenProject();
        var properties = AnimationProperties.Instance;
        var data = ProjectManager.Instance.Data.animationPropertiesData;
        Scenes.Get<Dropdown>(properties, "preset").value = (int)AnimationPresetsEnum.QuickLoop;
        Assert.Equal((1, 3, 1.5), (data.preset, data.mode, data.seconds));
        Assert.Single(Scenes.Get<System.Collections.IList>(UndoController.Instance, "actions"));
        Undo();
        Assert.Equal((0, 0, 2.0), (data.preset, data.mode, data.seconds));

        var seconds = Scenes.Get<Slider>(properties, "secondsSlider");
        var drag = seconds.GetComponent<EventTrigger>();
        drag.OnBeginDrag(null);
        seconds.value = 4.34f;
        drag.OnEndDrag(null);
        Assert.Equal((4, 4.3), (data.preset, data.seconds));
        // A drag under a named preset is one step: its undo brings back the preset's duration.
        Scenes.Get<Dropdown>(properties, "preset").value = (int)AnimationPresetsEnum.QuickLoop;
        drag.OnBeginDrag(null);
        seconds.value = 5;
        drag.OnEndDrag(null);
        Undo();
        Assert.Equal((1, 1.5), (data.preset, data.seconds));

        // Undoing a preset change brings back the easing chosen under Default Roll.
        Scenes.Get<Dropdown>(properties, "preset").value = (int)AnimationPresetsEnum.DefaultRoll;
        Scenes.Get<Dropdown>(properties, "easingDropDown").value = (int)AnimationEasing.Sine;
        Scenes.Get<Dropdown>(properties, "preset").value = (int)AnimationPresetsEnum.QuickLoop;
        Undo();
        Assert.Equal((0, (int)AnimationEasing.Sine), (data.preset, data.easing));

        Scenes.Get<Dropdown>(properties, "fpsDropDown").value = 0;
        Assert.Equal(0, PlayerPrefs.GetInt("previewFpsIndex"));
        OpenProject();
        Assert.Equal(3, AnimationProperties.Instance.FPS);
    }

    /// <summary>Unpaid the reverse toggle is locked off; with product 446 a click turns reverse playback on.</summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ReverseModeNeedsPro(bool paid)
    {
        OpenProject();
        if (paid)
        {
            GiveProduct446();
        }
        Scenes.Get<Toggle>(AnimationProperties.Instance, "animationPropertiesToggle").isOn = true;
        var reverse = Scenes.Get<Toggle>(AnimationProperties.Instance, "reverseAnimationToggle");
        Assert.Equal(paid, reverse.interactable);
        // A click flips an interactable toggle, then its trigger adds the undo step.
        reverse.isOn = reverse.isOn != reverse.interactable;
        reverse.GetComponent<EventTrigger>().OnPointerClick(null);
        Assert.Equal(paid, ProjectManager.Instance.Data.animationPropertiesData.isReverseAnimation);
    }

    /// <summary>Ping Pong hides the reverse toggle and One Way the easing list; after a seconds drag, undoing a reverse click takes back the click alone.</summary>
    [Fact]
    public void ModesShowTheirOptionsAndAReverseClickIsOneUndoStep()
    {
        OpenProject();
        GiveProduct446();
        var properties = AnimationProperties.Instance;
        Scenes.Get<Toggle>(properties, "animationPropertiesToggle").isOn = true;
        var (mode, reverse, easing) = (Scenes.Get<Dropdown>(properties, "mode"), Scenes.Get<Toggle>(properties, "reverseAnimationToggle"), Scenes.Get<Dropdown>(properties, "easingDropDown"));
        mode.value = 1;
        Assert.False(reverse.gameObject.activeInHierarchy);
        mode.value = 0;
        Assert.True(reverse.gameObject.activeInHierarchy && !easing.gameObject.activeInHierarchy);
        Assert.Single(properties.GetComponentsInChildren<Toggle>(), t => t.transform.parent.name == "reverseAnimationGroup");

        var seconds = Scenes.Get<Slider>(properties, "secondsSlider");
        seconds.GetComponent<EventTrigger>().OnBeginDrag(null);
        seconds.value = 5;
        seconds.GetComponent<EventTrigger>().OnEndDrag(null);
        var data = ProjectManager.Instance.Data.animationPropertiesData;
        var before = (data.isReverseAnimation, data.seconds, data.preset);
        // A click: the press, the toggle's flip, then the click's trigger.
        reverse.GetComponent<EventTrigger>().OnPointerDown(null);
        reverse.isOn = !reverse.isOn;
        reverse.GetComponent<EventTrigger>().OnPointerClick(null);
        Undo();
        data = ProjectManager.Instance.Data.animationPropertiesData;
        Assert.Equal(before, (data.isReverseAnimation, data.seconds, data.preset));
    }

    /// <summary>
    /// The L path's vertex at a time (a fraction of seconds): the custom path walked forward,
    /// backward (reverse), there and back (ping-pong, with reverse starting from the end), and the
    /// straight line start to end; expected = point from + (point to - point from) * w, points of the path A, B, C.
    /// </summary>
    [Theory]
    [InlineData(true, 0, false, 0.25, 0, 1, 0.5)]
    [InlineData(true, 0, true, 0.25, 2, 1, 0.5)]
    [InlineData(true, 1, false, 0.625, 2, 1, 0.5)]
    [InlineData(true, 1, true, 0.125, 2, 1, 0.5)]
    [InlineData(true, 1, true, 0.625, 0, 1, 0.5)]
    [InlineData(false, 1, false, 0.625, 0, 2, 0.75)]
    [InlineData(false, 0, true, 0.25, 2, 0, 0.25)]
    public void VertexAtATime(bool custom, int mode, bool reverse, float fraction, int from, int to, float w)
    {
        OpenProjectForLines();
        Scenes.Get<Toggle>(AnimationPoints.Instance, "customPathsToggle").isOn = true;
        DrawPath();
        Scenes.Get<Toggle>(AnimationPoints.Instance, "customPathsToggle").isOn = custom;
        var data = AnimationProperties.Instance.AnimationPropertiesData;
        (data.mode, data.isReverseAnimation) = (mode, reverse);
        var animation = AnimationController.Instance;
        Scenes.Get<Toggle>(animation, "playAnimationToggle").isOn = true;

        animation.GetFrameByTime(fraction * (float)data.seconds);
        var points = Lines.lines[0].customPath.Select(uv => VectorHelper.ConvertVector(VectorHelper.GetPosition(uv), animation.transform)).ToArray();
        Vector3 expected = points[from] + (points[to] - points[from]) * w;
        Assert.Equal(expected.x, MeshController.Instance.Vertex3D[4].x, 4);
        Assert.Equal(expected.y, MeshController.Instance.Vertex3D[4].y, 4);
    }

    /// <summary>The cross-fade weight over one period (it wraps at seconds): 1 at the ends, 0 in the middle.</summary>
    [Theory]
    [InlineData(AnimationEasing.Linear, 1.125f, 0.75f)]
    [InlineData(AnimationEasing.Sine, 0.125f, 0.6173f)]
    [InlineData(AnimationEasing.Cosine, 0.125f, 0.8536f)]
    [InlineData((AnimationEasing)3, 0.125f, 0f)]
    public void EasingWeight(AnimationEasing easing, float fraction, float expected)
    {
        OpenProject();
        var data = AnimationProperties.Instance.AnimationPropertiesData;
        data.easing = (int)easing;
        var weight = typeof(AnimationController).GetMethod("Easing", BindingFlags.NonPublic | BindingFlags.Instance);
        Assert.Equal(expected, (float)weight.Invoke(AnimationController.Instance, new object[] { fraction * (float)data.seconds }), 3);
    }
}
