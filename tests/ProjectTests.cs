/*
 * Drives the editor's file menu end to end through the test host. Each test first opens a saved
 * project from the gallery through OpenFromGallery. It then uses menu entries, panels and hotkeys,
 * and checks the files written under the numbered project folders. The first test expects new ids
 * in the order they are created: Save As lands in folder 2 and the new project in folder 3 because
 * they run in that order. Most tests end by asserting that nothing was collected in Errors.
 */
using System.IO;
using System.Linq;
using SFB;
using Torsatra;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The editor's file menu: projects, save, Save As, rename, a new project, export and watermark, opened from the gallery.</summary>
public class ProjectTests : GalleryTestBase
{
    /// <summary>
    /// Saves project 1 with an extra Audio/track.ogg, so a later Save As can be checked for copying
    /// files beyond the project's own. It then opens the first gallery entry found and waits until
    /// a WorkingRegion exists. Ten more frames let the editor finish setting up before a test acts.
    /// </summary>
    private void OpenFromGallery()
    {
        SaveProject(1, "Photo");
        Directory.CreateDirectory(Path.Combine(ProjectFolder(1), "Audio"));
        File.WriteAllText(Path.Combine(ProjectFolder(1), "Audio", "track.ogg"), "ogg");
        OpenGallery();
        Object.FindObjectOfType<GalleryFilePrefab>().OnElementButtonClick();
        Assert.True(Host.RunUntil(() => Object.FindObjectOfType<WorkingRegion>() != null));
        Host.RunFrames(10);
    }

    [Fact]
    public void CtrlSSavesThenSaveAsAndNewProjectGetTheirOwnIds()
    {
        OpenFromGallery();
        // Clears the static flag named for blocking hotkeys, so the Ctrl+S keyboard event set next
        // is acted on during the single frame that follows.
        WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = false;
        Event.current = Event.KeyboardEvent("^S");
        Host.RunFrames(1);
        // Ctrl+S must write the project info, the data and the three line and mask images into
        // folder 1.
        foreach (var file in new[] { "projectInfo.txt", "projectData.txt", "BackgroundLines.png", "ForegroundLines.png", "HighlightMask.png" })
        {
            Assert.True(File.Exists(Path.Combine(ProjectFolder(1), file)), file);
        }

        OpenMenu().SaveAs();
        var saveAs = Object.FindObjectOfType<SaveAs>();
        // Save As proposes the current name, Photo, with a "Copy of " prefix.
        Assert.Equal("Copy of Photo", Scenes.Get<InputField>(saveAs, "projectNameInputField").text);
        saveAs.SaveProjectCopy();
        Assert.True(Host.RunUntil(() => Object.FindObjectOfType<WorkingRegion>() != null));
        // The copy takes id 2, brings the Audio file along, and becomes the open project.
        Assert.True(File.Exists(Path.Combine(ProjectFolder(2), "Audio", "track.ogg")));
        Assert.Equal(ProjectFolder(2), Path.GetFullPath(ProjectManager.Instance.GetProjectPath()));

        OpenMenu().NewProject();
        var window = Object.FindObjectOfType<CreateGalleryProjectWindow>();
        // The answer is queued before Browse is clicked, so the dialog returns the new 256 by 128
        // image without user input.
        StandaloneFileBrowser.QueueAnswer(WriteImage("new.png", 256, 128));
        window.OnBrowseButtonClick();
        Scenes.Get<InputField>(window, "projectNameInputField").text = "Fresh";
        window.OnCreateButtonClick();
        Assert.True(Host.RunUntil(() => Object.FindObjectOfType<WorkingRegion>() != null));
        Assert.Contains("\"Fresh\"", File.ReadAllText(Path.Combine(ProjectFolder(3), "projectData.txt")));
        Assert.Contains("\"Copy of Photo\"", File.ReadAllText(Path.Combine(ProjectFolder(2), "projectData.txt")));
        // A width of 256 matches the image written above, which shows that the open project
        // switched to the new one.
        Assert.Equal(256, ProjectManager.Instance.GetProjectTexture().width);
        Assert.Empty(Errors);
    }

    [Fact]
    public void RenameInTheEditorRefusesABlankNameAndSavesTheNewOne()
    {
        OpenFromGallery();
        OpenMenu().RenameProject();
        var panel = Object.FindObjectOfType<RenamePanel>();
        var field = Scenes.Get<InputField>(panel, "newProjectName");
        // A single space counts as blank: the error message shows and the panel stays open. A real
        // name then closes the panel and is written to folder 1's data.
        field.text = " ";
        panel.RenameProject();
        Assert.True(Scenes.Get<GameObject>(panel, "errorMessage").activeSelf);
        field.text = "Portrait";
        panel.RenameProject();
        Assert.False(panel.gameObject.activeSelf);
        Assert.Contains("\"Portrait\"", File.ReadAllText(Path.Combine(ProjectFolder(1), "projectData.txt")));
    }

    [Fact]
    public void SavingAfterTheWatermarkIsRemovedKeepsWorking()
    {
        OpenFromGallery();
        ProjectManager.Instance.Data.watermarkData.WatermarkTexture = new Texture2D(8, 8);
        OpenMenu().Save();
        Assert.True(File.Exists(Path.Combine(ProjectFolder(1), "Watermark.png")));
        // Clearing the texture and saving again must remove the Watermark.png the first save
        // wrote, without any error on the repeated saves.
        ProjectManager.Instance.Data.watermarkData.WatermarkTexture = null;
        OpenMenu().Save();
        OpenMenu().Save();
        Assert.False(File.Exists(Path.Combine(ProjectFolder(1), "Watermark.png")));
        Assert.Empty(Errors);
    }

    [Fact]
    public void ProjectsEntryAsksToSaveFirstAndTheAlertSavesLeavesOrStays()
    {
        OpenFromGallery();
        var alert = Scenes.Get<GameObject>(Object.FindObjectOfType<WorkingRegion>(), "saveAlertWindow");
        // Mask All makes an unsaved change, so the quit request is held back. The host sees no
        // quit, and the save alert opens instead.
        Scenes.Get<Button>(Object.FindObjectOfType<WorkingRegionHotKeys>(), "maskAllButton").onClick.Invoke();
        Application.Quit();
        Assert.False(Host.QuitRequested);
        Assert.True(alert.activeSelf);
        Click(alert, "Cancel");
        Assert.False(alert.activeSelf);

        // Having stayed, the next leave asks again and goes to the gallery, not out of the program.
        Click(OpenMenu().gameObject, "Projects");
        Assert.True(alert.activeSelf);
        Click(alert, "DontSave");
        Assert.True(Host.RunUntil(() => ProjectsManager.Instance != null));
        Assert.False(Host.QuitRequested);
        // DontSave goes to the gallery without writing the mask image for the change.
        Assert.False(File.Exists(Path.Combine(ProjectFolder(1), "HighlightMask.png")));

        // Reopens the project through the entry's Button and makes the same change. Save is chosen
        // this time, so the mask image must now exist.
        Object.FindObjectOfType<GalleryFilePrefab>().GetComponentInChildren<Button>().onClick.Invoke();
        Assert.True(Host.RunUntil(() => Object.FindObjectOfType<WorkingRegion>() != null));
        Host.RunFrames(2);
        Scenes.Get<Button>(Object.FindObjectOfType<WorkingRegionHotKeys>(), "maskAllButton").onClick.Invoke();
        Click(OpenMenu().gameObject, "Projects");
        Click(Scenes.Get<GameObject>(Object.FindObjectOfType<WorkingRegion>(), "saveAlertWindow"), "Save");
        Assert.True(Host.RunUntil(() => ProjectsManager.Instance != null));
        Assert.True(File.Exists(Path.Combine(ProjectFolder(1), "HighlightMask.png")));
        Assert.Empty(Errors);
    }

    [Fact]
    public void ExportAsWatermarkAndShortcutsEntriesOpenTheirPanels()
    {
        OpenFromGallery();
        Click(OpenMenu().gameObject, "ExportAs");
        var export = Object.FindObjectOfType<Torsatra.WorkingRegion.ExportPanel>();
        // Export opens as a child of the Canvas with its panel shown, and the file menu closes.
        Assert.Equal("Canvas", export.transform.parent.name);
        Assert.True(Scenes.Get<GameObject>(export, "panel").activeSelf);
        Assert.Null(Object.FindObjectOfType<FileMenu>());

        Click(OpenMenu().gameObject, "Watermark");
        Assert.NotNull(Object.FindObjectOfType<Torsatra.Watermark.WatermarkSubMenu>());

        // The menu holds its entries and no toggle of its own.
        Assert.Empty(OpenMenu().GetComponentsInChildren<Toggle>());
        Click(OpenMenu().gameObject, "Shortcuts");
        Assert.NotNull(Object.FindObjectOfType<ShortcutsPanel>());
        Assert.Empty(Errors);
    }
}
