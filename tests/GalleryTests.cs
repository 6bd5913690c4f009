using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using PicAnimate.ProjectGallery;
using SFB;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The gallery's jobs through the handlers its buttons call, behind the licence gate.</summary>
public class GalleryTests : SceneTest
{
    protected readonly List<string> Errors = new List<string>();

    public GalleryTests()
    {
        typeof(ProjectManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Host.Logged += OnLogged;
    }

    private void OnLogged(string level, string message)
    {
        if (level == "Error" || level == "Exception") Errors.Add(message);
    }

    public new void Dispose()
    {
        Host.Logged -= OnLogged;
        base.Dispose();
    }

    protected string WriteImage(string name, int width, int height)
    {
        string path = Path.Combine(DataPath, name);
        Directory.CreateDirectory(DataPath);
        File.WriteAllBytes(path, new Texture2D(width, height).EncodeToPNG());
        return path;
    }

    protected string ProjectFolder(int id) => Path.Combine(DataPath, "Projects", HashSum.Md5Sum("ProjectID_" + id));

    protected static void OpenGallery()
    {
        Host.LoadScene(Constants.PROJECT_GALERY);
        Host.RunFrames(2);
    }

    protected static CreateGalleryProjectWindow CreateWindow() => Scenes.Get<CreateGalleryProjectWindow>(ProjectsManager.Instance, "createProjectWindow");

    private static string[] Shown<T>() where T : GalleryElement =>
        Object.FindObjectsOfType<T>().Where(t => t.gameObject.activeInHierarchy).Select(t => t.ElementName).OrderBy(n => n).ToArray();

    [Fact]
    public void CreateFromImageMakesTheProjectAndItsTiles()
    {
        SaveProject(4, "Old");
        string image = WriteImage("photo.png", 340, 170);
        OpenGallery();
        var window = CreateWindow();
        window.gameObject.SetActive(true);

        StandaloneFileBrowser.QueueAnswer(image);
        window.OnBrowseButtonClick();
        Scenes.Get<InputField>(window, "projectNameInputField").text = "  Beach ";
        window.OnCreateButtonClick();

        Assert.False(window.gameObject.activeSelf);
        var file = ProjectsManager.Instance.GetGalleryProjectList().galleryFilesList.Single(p => p.projectName == "Beach");
        Assert.Equal(5, file.projectID);
        string folder = ProjectFolder(5);
        Assert.Equal(340, Decode(Path.Combine(folder, HashSum.Md5Sum("ProjectID_5") + ".png")).width);
        var thumbnail = Decode(Path.Combine(folder, "Thumbnail.png"));
        Assert.Equal((170, 85), (thumbnail.width, thumbnail.height));
        Assert.Equal(new[] { "Beach", "Old" }, Shown<GalleryFilePrefab>());
        Assert.Empty(Errors);
    }

    private static Texture2D Decode(string path)
    {
        var texture = new Texture2D(2, 2);
        Assert.True(texture.LoadImage(File.ReadAllBytes(path)));
        return texture;
    }
}
