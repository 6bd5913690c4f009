/*
 * Checks the first run of the gallery scene: the agreement window, then the key window, the
 * loading of saved projects and a refused licence key. Commands go through Program.Run as text,
 * and Program.Screen lists the commands on offer, so the asserts on Screen check what can be
 * reached. The PlayerPrefs key NegotioationStatus records the agreement and stays 0 until it is
 * accepted.
 */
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
        // Next without the agree toggle does nothing: the window stays and the status stays 0.
        Program.Run("click nextBtn");
        Host.RunFrames(1);
        Assert.True(agreement.gameObject.activeInHierarchy);
        Assert.Equal(0, PlayerPrefs.GetInt("NegotioationStatus", 0));

        Program.Run("toggle agreeToggle");
        Program.Run("click nextBtn");
        Host.RunFrames(1);

        Assert.False(agreement.gameObject.activeInHierarchy);
        Assert.True(Object.FindObjectOfType<InputKeyWnd>().gameObject.activeInHierarchy);
        Assert.Equal(1, PlayerPrefs.GetInt("NegotioationStatus", 0));
    }

    [Fact]
    public void GalleryLoadsSavedProjectsSortedByName()
    {
        // Ids 1 and 2 are saved in reverse name order. Sorting by name therefore yields ids 2 then
        // 1, and the scroll view's entries must follow the same order.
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
        // With the agreement already accepted, the key window comes up at once and offers the
        // keyText command.
        AcceptAgreement();
        Host.LoadScene(Constants.PROJECT_GALERY);
        Host.RunFrames(2);

        Assert.Contains("> type keyText", Program.Screen());
        Program.Run("type keyText ABCD-1234");
        Program.Run("click Activate");

        Assert.True(Host.RunUntil(() => Object.FindObjectOfType<DialogWindow>() != null));
        var popup = Object.FindObjectOfType<DialogWindow>();
        Assert.Equal("The license key was not found.", Scenes.Get<Text>(popup, "messageText").text);
        Assert.Equal("License", Scenes.Get<Text>(popup, "titleText").text);
        // After the refusal the licence stays inactive, and the modal image stays enabled over the
        // gallery.
        Assert.False(LicenseInfo.IsLicenseValidAndActive());
        Assert.True(Scenes.Get<Image>(Object.FindObjectOfType<LicenseController>(), "modalImage").enabled);

        // The gallery behind the modal image takes no command; the popup's buttons do.
        Program.Run("click NewProject");
        Program.Run("toggle m_ProjectToggle");
        Host.RunFrames(2);
        Assert.False(Scenes.Get<CreateGalleryProjectWindow>(ProjectsManager.Instance, "createProjectWindow").gameObject.activeSelf);
        // The popup offers its secondButton, and clicking it ends the program.
        Assert.Contains("> click secondButton", Program.Screen());
        Program.Run("click secondButton");
        Assert.True(Host.QuitRequested);
    }
}
