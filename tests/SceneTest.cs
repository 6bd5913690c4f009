using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Stubs.Servers;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a fresh persistentDataPath and an empty engine, with the scene builders of the
/// start and the outside servers' stand-ins on loopback.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected static readonly StubServer Server = StubServer.Start();

    protected static readonly Color32 Red = new Color32(255, 0, 0, 255), Blue = new Color32(0, 0, 255, 255);

    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "editor-tests", Guid.NewGuid().ToString("N"));

    protected SceneTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
        Environment.SetEnvironmentVariable("STUBS_SERVER", Server.Url);
        Host.Reset();
        ResetStatics();
        Scenes.Register();
    }

    public void Dispose()
    {
        Host.Reset();
        ResetStatics();
        Directory.Delete(DataPath, true);
    }

    /// <summary>
    /// The singletons that read PlayerPrefs once (licence, sign-in, products, the open project)
    /// start again from this test's own folder.
    /// </summary>
    private static void ResetStatics()
    {
        foreach (var type in new[] { typeof(ProjectManager), typeof(Torsatra.AmemberProduct.AmemberStore), typeof(Torsatra.AmemberProduct.AmemberAuthState), typeof(Torsatra.AmemberProduct.AmemberAuthData), typeof(Torsatra.AnimationPointsLimit), typeof(Torsatra.Watermark.WatermarkManager) })
        {
            type.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
        typeof(Torsatra.License.LicenseMigrationController).GetField("licenseData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = false;
    }

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>Clicks the shown button of that name under the object.</summary>
    protected static void Click(GameObject parent, string name) => parent.GetComponentsInChildren<UnityEngine.UI.Button>().Single(b => b.name == name).onClick.Invoke();

    /// <summary>Switches the toggle on, first off if it was on, as two clicks do (opening again a panel that a choice in it closed).</summary>
    protected static void Reopen(UnityEngine.UI.Toggle toggle)
    {
        toggle.isOn = false;
        toggle.isOn = true;
    }

    /// <summary>Clicks the top panel's undo button and lets the step run a frame.</summary>
    protected static void Undo()
    {
        Click(Find<TopPanelMenu>().gameObject, "undoButton");
        Host.RunFrames(1);
    }

    /// <summary>Clicks the top panel's redo button and lets the step run a frame.</summary>
    protected static void Redo()
    {
        Click(Find<TopPanelMenu>().gameObject, "redoButton");
        Host.RunFrames(1);
    }

    /// <summary>Opens the working region's File menu with its toggle.</summary>
    protected static Torsatra.FileMenu OpenMenu()
    {
        UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Toggle>().Single(t => t.name == "FileToggle").isOn = true;
        return Find<Torsatra.FileMenu>();
    }

    /// <summary>Product 446 through AmemberStore's own API, as a paid sign-in gives it.</summary>
    protected static void GiveProduct446()
    {
        Torsatra.AmemberProduct.AmemberStore.Singleton.UpdateProducts(UniRx.Observable.Return(new Torsatra.AmemberProduct.AMemberItem("446", DateTime.UtcNow.AddDays(30))));
    }

    protected string ProjectFolder(int id) => Path.Combine(DataPath, "Projects", HashSum.Md5Sum("ProjectID_" + id));

    /// <summary>The image file of a saved project.</summary>
    protected string ProjectImage(int id) => Path.Combine(ProjectFolder(id), HashSum.Md5Sum("ProjectID_" + id) + ".png");

    /// <summary>Writes a project folder as the gallery saves it (with its Audio folder), with a 4x4 image unless one is given.</summary>
    protected void SaveProject(int id, string name, long createTime = 0, Texture2D image = null)
    {
        string folder = ProjectFolder(id);
        Directory.CreateDirectory(Path.Combine(folder, "Audio"));
        var thumbnail = new Texture2D(4, 4);
        File.WriteAllBytes(Path.Combine(folder, "Thumbnail.png"), thumbnail.EncodeToPNG());
        File.WriteAllBytes(ProjectImage(id), (image ?? thumbnail).EncodeToPNG());
        var file = new GalleryFile { projectID = id, projectName = name, createTime = createTime };
        File.WriteAllText(Path.Combine(folder, "projectData.txt"), JsonUtility.ToJson(file, true));
    }

    /// <summary>
    /// Opens project 1 in the working region, as a gallery tile does. A new project gets a
    /// width x height image, red on its left half and blue on its right; a saved one is opened again.
    /// </summary>
    protected void OpenProject(int width = 512, int height = 256)
    {
        if (!File.Exists(ProjectImage(1)))
        {
            var image = new Texture2D(width, height);
            image.SetPixels32(Enumerable.Range(0, width * height).Select(i => i % width < width / 2 ? Red : Blue).ToArray());
            SaveProject(1, "Photo", 0, image);
        }
        ProjectManager.Instance.SetGalleryFile(new GalleryFile { projectID = 1, projectName = "Photo", texturePath = ProjectImage(1) });
        Host.LoadScene(Constants.WORKING_REGION);
        Host.RunFrames(10);
    }

    /// <summary>The agreement, as once accepted, so the scene goes on to the key.</summary>
    protected static void AcceptAgreement()
    {
        PlayerPrefs.SetInt("NegotioationStatus", 1);
    }
}
