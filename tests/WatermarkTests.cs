using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Stubs.Servers;
using Torsatra;
using Torsatra.AmemberProduct;
using Torsatra.UI;
using Torsatra.Watermark;
using Torsatra.Watermark.RealtimeTexture;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The watermark of a project opened on a real 512x256 image; "447" (Agency) only for a user a
/// test itself gives it, signed in on the gallery first.
/// </summary>
public class WatermarkTests : SceneTest
{
    private readonly string login = "user-" + Guid.NewGuid().ToString("N");

    private static WatermarkSubMenu Menu => Find<WatermarkSubMenu>();

    private static RawImage Image => Scenes.Get<RawImage>(Find<WatermarkController>(), "watermarkRawImage");

    private static Material PostMaterial => Scenes.Get<Material>(Find<WatermarkPostProcess>(), "material");

    private static int UndoSteps => Scenes.Get<IList>(UndoController.Instance, "actions").Count;

    /// <summary>Signs in on the gallery (with "447" until the given date, if any), then opens the project.</summary>
    private void OpenWatermarkMenu(string agencyUntil)
    {
        if (agencyUntil != null)
        {
            AmemberServer.GiveProducts(login, "secret", new Dictionary<string, string> { { "447", agencyUntil } });
            Host.LoadScene(Constants.PROJECT_GALERY);
            Host.RunFrames(2);
            var auth = Find<AmemberAuthController>();
            Scenes.Get<InputField>(auth, "loginInputField").text = login;
            Scenes.Get<InputField>(auth, "passwordInputField").text = "secret";
            auth.OnAuthButtonClick();
            Assert.True(Host.RunUntil(() => AmemberAuthState.Singleton.IsLoggedIn && PlayerPrefs.HasKey("447")));
        }
        OpenProject();
        GameObject.Find("WatermarkToggle").GetComponent<Toggle>().isOn = true;
    }

    private string WatermarkFile => Path.Combine(ProjectFolder(1), "Watermark.png");

    /// <summary>A 64x32 image file, PNG or JPEG.</summary>
    private string MakeImage(string name)
    {
        var texture = new Texture2D(64, 32);
        string path = Path.Combine(DataPath, name);
        File.WriteAllBytes(path, name.EndsWith(".png") ? texture.EncodeToPNG() : texture.EncodeToJPG());
        return path;
    }

    private static void LoadFromDialog(string path)
    {
        SFB.StandaloneFileBrowser.QueueAnswer(path);
        Scenes.Get<Button>(Menu, "addReplaceButton").onClick.Invoke();
    }

    private static string PopupTitle()
    {
        var popup = Find<MessageWindow>();
        return popup == null ? null : Scenes.Get<Text>(popup, "titleText").text;
    }

    /// <summary>Unpaid or expired, the sub menu refuses to load: "Feature Is Disabled", no watermark.</summary>
    [Theory]
    [InlineData(null)]
    [InlineData("2020-01-01")]
    public void WithoutAgencyLoadingIsDisabled(string agencyUntil)
    {
        OpenWatermarkMenu(agencyUntil);
        // The dialog must not open: no answer is queued for it.
        Scenes.Get<Button>(Menu, "addReplaceButton").onClick.Invoke();

        Assert.Equal("Feature Is Disabled", PopupTitle());
        Assert.Null(ProjectManager.Instance.Data.watermarkData.WatermarkTexture);
        Assert.False(Image.enabled);
    }

    /// <summary>With "447": the chosen image is the watermark, one undo step, laid over the picture
    /// by the post process at the default opacity; a file that is no image gives "Error".</summary>
    [Theory]
    [InlineData("mark.png")]
    [InlineData("mark.jpg")]
    public void AgencyLoadsTheImageAsWatermark(string file)
    {
        OpenWatermarkMenu("2099-12-31");
        int steps = UndoSteps;

        LoadFromDialog(MakeImage(file));
        Host.RunFrames(2);

        Assert.Null(PopupTitle());
        Assert.Equal(steps + 1, UndoSteps);
        Assert.True(Image.enabled);
        Assert.Equal(64, Image.texture.width);
        Assert.Same(Image.texture, ProjectManager.Instance.Data.watermarkData.WatermarkTexture);
        Assert.True(Scenes.Get<Button>(Menu, "removeButton").interactable);
        Assert.True(GameObject.Find("WatermarkConfigure").activeSelf);
        var rendered = (RenderTexture)PostMaterial.GetTexture("_WatermarkTex");
        Assert.Equal((512, 256), (rendered.width, rendered.height));
        Assert.Same(rendered, Scenes.Get<Camera>(Find<RendererWireFrame>(), "textureCamera").targetTexture);
        Assert.Equal(0.5f, PostMaterial.GetFloat("_Opaque"));

        UndoController.Instance.Undo();
        Assert.False(Image.enabled);
        Assert.Null(ProjectManager.Instance.Data.watermarkData.WatermarkTexture);

        File.WriteAllText(Path.Combine(DataPath, "broken.png"), "not an image");
        LoadFromDialog(Path.Combine(DataPath, "broken.png"));
        Assert.Equal("Error", PopupTitle());
        Assert.Null(ProjectManager.Instance.Data.watermarkData.WatermarkTexture);
    }

    /// <summary>The opacity slider shows live on the material and records one step on release; a
    /// content mode lays the image out (aspect fit of 64x32 in 512x256: full width, 256 high).</summary>
    [Fact]
    public void OpacityAndContentMode()
    {
        OpenWatermarkMenu("2099-12-31");
        LoadFromDialog(MakeImage("mark.png"));
        int steps = UndoSteps;

        var slider = GameObject.Find("Opacity").GetComponent<Slider>();
        slider.value = 0.2f;
        Assert.Equal(0.2f, PostMaterial.GetFloat("_Opaque"));
        Assert.Equal(steps, UndoSteps);
        slider.GetComponent<EventTrigger>().OnPointerUp(new PointerEventData(EventSystem.current));
        Assert.Equal(steps + 1, UndoSteps);
        Assert.Equal(0.2f, ProjectManager.Instance.Data.watermarkData.Opaque);

        GameObject.Find("ContentMode").GetComponent<Dropdown>().value = (int)WatermarkContentMode.ASPECT_FIT;
        var rect = Image.rectTransform;
        Assert.Equal(new Vector2(0f, 0.5f), rect.anchorMin);
        Assert.Equal(new Vector2(1f, 0.5f), rect.anchorMax);
        Assert.Equal(new Vector2(0f, 128f), rect.offsetMax);
        Assert.Equal(new Vector2(0f, -128f), rect.offsetMin);
        Assert.Equal(steps + 2, UndoSteps);

        UndoController.Instance.Undo();
        UndoController.Instance.Undo();
        Assert.Equal(0.5f, PostMaterial.GetFloat("_Opaque"));
        Assert.Equal((int)WatermarkContentMode.SCALE_TO_FILL, ProjectManager.Instance.Data.watermarkData.ContentMode);
        Assert.Equal(Vector2.one, rect.anchorMax);

        // A release after an undo, then after a redo, records the opacity that was shown before it.
        slider.value = 0.8f;
        slider.GetComponent<EventTrigger>().OnPointerUp(new PointerEventData(EventSystem.current));
        Undo();
        Assert.Equal(0.5f, ProjectManager.Instance.Data.watermarkData.Opaque);
        Redo();
        slider.value = 0.3f;
        slider.GetComponent<EventTrigger>().OnPointerUp(new PointerEventData(EventSystem.current));
        Undo();
        Assert.Equal(0.8f, ProjectManager.Instance.Data.watermarkData.Opaque);
    }

    /// <summary>Saved as Watermark.png with the project and loaded on reopening; removed after the
    /// two-button popup's yes, the next saves delete the file and the project opens without it.</summary>
    [Fact]
    public void SavedWithTheProjectAndRemoved()
    {
        OpenWatermarkMenu("2099-12-31");
        LoadFromDialog(MakeImage("mark.png"));
        WatermarkManager.Singleton.SetContentMode(WatermarkContentMode.CENTER);
        ProjectManager.Instance.SaveProject();
        Assert.True(File.Exists(WatermarkFile));

        OpenWatermarkMenu(null);
        Assert.True(Image.enabled);
        Assert.Equal((64, 32), (Image.texture.width, Image.texture.height));
        Assert.Equal(new Vector2(64f, 32f), Image.rectTransform.sizeDelta);

        Menu.ShowRemoveWatermarkConfirmationDialog();
        var popup = Find<DialogWindow>();
        Assert.Equal("Remove Watermark", Scenes.Get<Text>(popup, "titleText").text);
        popup.OnFirstButtonClick();
        Assert.False(Image.enabled);
        Assert.False(Scenes.Get<Button>(Menu, "removeButton").interactable);

        ProjectManager.Instance.SaveProject();
        ProjectManager.Instance.SaveProject();
        Assert.False(File.Exists(WatermarkFile));
        OpenWatermarkMenu(null);
        Assert.False(Image.enabled);
        Assert.Null(ProjectManager.Instance.Data.watermarkData.WatermarkTexture);
    }
}
