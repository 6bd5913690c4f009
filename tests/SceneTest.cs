using System;
using System.IO;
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

    /// <summary>Writes a project folder as the gallery saves it.</summary>
    protected void SaveProject(int id, string name, long createTime = 0)
    {
        string folder = Path.Combine(DataPath, "Projects", HashSum.Md5Sum("ProjectID_" + id));
        Directory.CreateDirectory(folder);
        var image = new Texture2D(4, 4);
        File.WriteAllBytes(Path.Combine(folder, "Thumbnail.png"), image.EncodeToPNG());
        File.WriteAllBytes(Path.Combine(folder, HashSum.Md5Sum("ProjectID_" + id) + ".png"), image.EncodeToPNG());
        var file = new GalleryFile { projectID = id, projectName = name, createTime = createTime };
        File.WriteAllText(Path.Combine(folder, "projectData.txt"), JsonUtility.ToJson(file, true));
    }

    /// <summary>The agreement, as once accepted, so the scene goes on to the key.</summary>
    protected static void AcceptAgreement()
    {
        PlayerPrefs.SetInt("NegotioationStatus", 1);
    }
}
