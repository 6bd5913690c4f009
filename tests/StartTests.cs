using System.Linq;
using PicAnimate.ProjectGallery;
using Torsatra.License;
using Torsatra.License.LicenseWindow;
using Torsatra.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : SceneTest
{
    [Fact]
    public void FirstSceneShowsTheAgreementThenTheKeyWindow()
    {
        Host.LoadScene(Constants.PROJECT_GALERY);
        Host.RunFrames(2);

        var agreement = Object.FindObjectOfType<AgreementWnd>();
        Assert.True(agreement.gameObject.activeInHierarchy);
        var next = Scenes.Get<Button>(agreement, "nextBtn");
        Assert.False(next.interactable);

        Scenes.Get<Toggle>(agreement, "agreeToggle").isOn = true;
        next.onClick.Invoke();
        Host.RunFrames(1);

        Assert.False(agreement.gameObject.activeInHierarchy);
        Assert.True(Object.FindObjectOfType<InputKeyWnd>().gameObject.activeInHierarchy);
        Assert.Equal(1, PlayerPrefs.GetInt("NegotioationStatus", 0));
    }

    [Fact]
    public void GalleryLoadsSavedProjectsSortedByName()
    {
        SaveProject(1, "Zebra");
        SaveProject(2, "Apple");

        Host.LoadScene(Constants.PROJECT_GALERY);
        Host.RunFrames(2);

        var projects = ProjectsManager.Instance.GetGalleryProjectList().galleryFilesList;
        Assert.Equal(new[] { "Apple", "Zebra" }, projects.Select(p => p.projectName));
        Assert.Equal(new[] { 2, 1 }, projects.Select(p => p.projectID));
        var content = ProjectsGalleryExplorer.Instance.DefaultScroolRect.content;
        Assert.Equal(new[] { "Apple", "Zebra" }, content.GetComponentsInChildren<GalleryFilePrefab>().Select(t => t.ElementName));
    }

    [Fact]
    public void EnteredKeyIsRefusedAndTheLicenceStaysOff()
    {
        AcceptAgreement();
        Host.LoadScene(Constants.PROJECT_GALERY);
        Host.RunFrames(2);

        var keyWindow = Object.FindObjectOfType<InputKeyWnd>();
        Assert.True(keyWindow.gameObject.activeInHierarchy);
        Scenes.Get<InputField>(keyWindow, "keyText").text = "ABCD-1234";
        keyWindow.OnNextClick();

        Assert.True(Host.RunUntil(() => Object.FindObjectOfType<DialogWindow>() != null));
        var popup = Object.FindObjectOfType<DialogWindow>();
        Assert.Equal("The license key was not found.", Scenes.Get<Text>(popup, "messageText").text);
        Assert.Equal("License", Scenes.Get<Text>(popup, "titleText").text);
        Assert.False(LicenseInfo.IsLicenseValidAndActive());
        Assert.True(Scenes.Get<Image>(Object.FindObjectOfType<LicenseController>(), "modalImage").enabled);
    }
}
