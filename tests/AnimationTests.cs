using System.IO;
using System.Linq;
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

    private static BaseEventData Pointer(float x, float y, bool pressed = false)
    {
        Input.mousePosition = new Vector3(x, y, 0);
        Input.SetMouseButton(0, pressed);
        return new PointerEventData(EventSystem.current) { position = new Vector2(x, y), button = PointerEventData.InputButton.Left };
    }

    private static void AddLine(float x, float y, float toX, float toY)
    {
        var lines = AnimationLinesController.Instance;
        lines.OnPointerDown(Pointer(x, y, true));
        lines.OnDrag(Pointer(toX, toY, true));
        lines.OnPointerUp(Pointer(toX, toY));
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
        Find<TopPanelMenu>().Undo();
        Host.RunFrames(1);
        Assert.Empty(Lines.lines);
        Find<TopPanelMenu>().Redo();
        Host.RunFrames(1);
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
        Find<TopPanelMenu>().Undo();
        Host.RunFrames(1);
        Find<TopPanelMenu>().Redo();
        Host.RunFrames(1);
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
}
