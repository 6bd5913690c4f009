using System.IO.Compression;
using System.Linq;
using SFB;
using Torsatra.WorkingRegion;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Opens a saved project with a real image in the working region.</summary>
public abstract class WorkingRegionTest : SceneTest
{
    protected readonly List<string> errors = new List<string>();

    protected void OpenProject(int width = 64, int height = 36)
    {
        SaveProject(1, "Photo");
        string folder = Path.Combine(DataPath, "Projects", HashSum.Md5Sum("ProjectID_1"));
        string image = Path.Combine(folder, HashSum.Md5Sum("ProjectID_1") + ".png");
        var texture = new Texture2D(width, height);
        var pixels = new Color32[width * height];
        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = i % width < width / 2 ? new Color32(255, 0, 0, 255) : new Color32(0, 0, 255, 255);
        }
        texture.SetPixels32(pixels);
        File.WriteAllBytes(image, texture.EncodeToPNG());
        Host.Logged += (level, message) => { if (level == "Exception") errors.Add(message); };
        ProjectManager.Instance.SetGalleryFile(new GalleryFile { projectID = 1, projectName = "Photo", texturePath = image });
        Host.LoadScene(Constants.WORKING_REGION);
        Host.RunFrames(3);
    }
}

public class ExportTests : WorkingRegionTest
{
    private ExportPanel Panel => UnityEngine.Object.FindObjectOfType<ExportPanel>();

    private T Field<T>(string name) => Scenes.Get<T>(Panel, name);

    /// <summary>Opens the panel from the file menu and sets a small custom size, 10 fps, a 2 s loop.</summary>
    private void OpenPanel(ExportFileType type, int width = 192)
    {
        OpenProject();
        GameObject.Find("Canvas").GetComponentInChildren<Torsatra.FileMenu>(true).ExportAs();
        Assert.True(Field<GameObject>("panel").activeSelf);
        Field<Dropdown>("fileTypeDropdown").value = (int)type;
        Field<Dropdown>("frameRateDropdown").value = 0;
        Field<Slider>("animationLoopDurationSlider").value = 2;
        var input = Field<InputField>("widthInput");
        input.text = width.ToString();
        input.onEndEdit.Invoke(input.text);
    }

    private string Export(string name)
    {
        string path = Path.Combine(DataPath, name);
        StandaloneFileBrowser.QueueAnswer(path);
        Field<Button>("exportButton").onClick.Invoke();
        var complete = Scenes.Get<GameObject>(ExportCompletePanel.Instance, "exportCompletePanel");
        Assert.True(Host.RunUntil(() => complete.activeSelf || errors.Count > 0, 60000) && errors.Count == 0, string.Join("\n", errors));
        Assert.False(Scenes.Get<GameObject>(ExportProgressBarPanel.Instance, "exportProgressBarPanel").activeSelf);
        return path;
    }

    [Fact]
    public void PngSequenceIsZippedOneEntryPerFrame()
    {
        OpenPanel(ExportFileType.PNG_SEQ);
        string zip = Export("frames");
        using (var archive = ZipFile.OpenRead(zip + ".zip"))
        {
            Assert.Equal(21, archive.Entries.Count);
            Assert.Equal("frame000000.png", archive.Entries.OrderBy(e => e.Name).First().Name);
        }
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }
}
