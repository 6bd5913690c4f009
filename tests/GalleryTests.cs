/*
 * Exercises the project gallery scene end to end: each test writes projects, images or a folders
 * file under DataPath, loads the gallery through Host, then drives window handlers and button
 * clicks and checks the tiles shown, the files on disk and the errors logged. GalleryTestBase
 * clears the ProjectManager singleton and hooks Host.Logged in its constructor, so every test
 * starts with no loaded project and an empty error list. Shown<T> is the common view of the
 * screen: the names of active tiles, sorted, so assertions don't depend on layout order. Tests
 * that check saved folders first call Application.Quit or Save and then read foldersInfo.dft back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using PicAnimate.ProjectGallery;
using SFB;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Gallery tests' setup: a fresh ProjectManager, the errors logged, images and project folders.</summary>
public abstract class GalleryTestBase : SceneTest, System.IDisposable
{
    /// <summary>
    /// Messages logged at Error or Exception level while the test runs; most tests end by asserting
    /// the list is empty.
    /// </summary>
    protected readonly List<string> Errors = new List<string>();

    protected GalleryTestBase()
    {
        // Clears the private static "instance" field so a project opened by an earlier test does
        // not carry over; if the field were renamed, GetField would return null and SetValue would
        // throw a NullReferenceException.
        typeof(ProjectManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Host.Logged += OnLogged;
        // DataPath must exist before tests write images or project files into it.
        Directory.CreateDirectory(DataPath);
    }

    private void OnLogged(string level, string message)
    {
        // Only these two levels are collected; warnings and ordinary logs never fail a test.
        if (level == "Error" || level == "Exception") Errors.Add(message);
    }

    /// <summary>
    /// Reached when the test framework disposes the test through IDisposable.
    /// </summary>
    void System.IDisposable.Dispose()
    {
        // The handler is removed before base.Dispose, so nothing logged during scene teardown
        // lands in Errors.
        Host.Logged -= OnLogged;
        base.Dispose();
    }

    protected string WriteImage(string name, int width, int height)
    {
        string path = Path.Combine(DataPath, name);
        // The directory is created again here; Directory.CreateDirectory does nothing if the
        // folder already exists.
        Directory.CreateDirectory(DataPath);
        // The pixels don't matter, only the size: a 200x100 image is refused with
        // FILE_INCORRECT_FILE_SIZE, while 128x128 and 200x200 images are accepted.
        File.WriteAllBytes(path, new Texture2D(width, height).EncodeToPNG());
        return path;
    }

    protected static void OpenGallery()
    {
        Host.LoadScene(Constants.PROJECT_GALERY);
        // Two frames let the scene's start-up code run before a test touches its objects.
        Host.RunFrames(2);
    }

    /// <summary>
    /// The window is reached through a private field of ProjectsManager.Instance because it starts
    /// inactive, and Unity's FindObjectOfType skips inactive objects.
    /// </summary>
    protected static CreateGalleryProjectWindow CreateWindow() => Scenes.Get<CreateGalleryProjectWindow>(ProjectsManager.Instance, "createProjectWindow");

    /// <summary>
    /// Tiles inside a closed folder, filtered out by a search, or in the hidden view are not active
    /// in the hierarchy and drop out. Names come back in default string order, so { "Beach", "Old"
    /// } is expected whatever the layout shows.
    /// </summary>
    protected static string[] Shown<T>() where T : GalleryElement =>
        Object.FindObjectsOfType<T>().Where(t => t.gameObject.activeInHierarchy).Select(t => t.ElementName).OrderBy(n => n).ToArray();

    protected static Texture2D Decode(string path)
    {
        // LoadImage resizes the 2x2 texture to the decoded image. The assert fails the test if the
        // bytes can't be read as an image.
        var texture = new Texture2D(2, 2);
        Assert.True(texture.LoadImage(File.ReadAllBytes(path)));
        return texture;
    }
}

/// <summary>The gallery's jobs through the handlers its buttons call, behind the licence gate.</summary>
public class GalleryTests : GalleryTestBase
{
    /// <summary>
    /// Project 4 already exists, so by the highest-plus-one rule the new project gets id 5. The
    /// name typed as "  Beach " is stored trimmed.
    /// </summary>
    [Fact]
    public void CreateFromImageMakesTheProjectAndItsTiles()
    {
        SaveProject(4, "Old");
        string image = WriteImage("photo.png", 340, 170);
        OpenGallery();
        var window = CreateWindow();
        window.gameObject.SetActive(true);

        // Queues the path the next file dialog returns, so OnBrowseButtonClick picks the image
        // without any dialog being shown.
        StandaloneFileBrowser.QueueAnswer(image);
        window.OnBrowseButtonClick();
        Scenes.Get<InputField>(window, "projectNameInputField").text = "  Beach ";
        window.OnCreateButtonClick();

        // The window closes only when the project was created.
        Assert.False(window.gameObject.activeSelf);
        var file = ProjectsManager.Instance.GetGalleryProjectList().galleryFilesList.Single(p => p.projectName == "Beach");
        Assert.Equal(5, file.projectID);
        string folder = ProjectFolder(5);
        Assert.Equal(340, Decode(ProjectImage(5)).width);
        var thumbnail = Decode(Path.Combine(folder, "Thumbnail.png"));
        // The project image keeps the full 340 px width, while the thumbnail is written at 170x85.
        Assert.Equal((170, 85), (thumbnail.width, thumbnail.height));
        Assert.Equal(new[] { "Beach", "Old" }, Shown<GalleryFilePrefab>());
        Assert.Empty(Errors);
    }

    /// <summary>
    /// Gamma sits in a folder, so it is hidden at the root. With the date sort on, the order Beta,
    /// Gamma, Alpha follows the last SaveProject argument (100, 200, 300).
    /// </summary>
    [Fact]
    public void GalleryHidesFolderedProjectsSortsByDateAndKeepsTheViewToggles()
    {
        SaveProject(1, "Alpha", 300);
        SaveProject(2, "Beta", 100);
        SaveProject(3, "Gamma", 200);
        // The folders file is written before the scene loads, so the gallery reads "Trips" holding
        // project 3 when it starts.
        File.WriteAllText(Path.Combine(DataPath, "Projects", "foldersInfo.dft"), JsonUtility.ToJson(new GalleryFoldersInfo { galleryFolderList = { new GalleryFolder { folderID = 0, folderName = "Trips", filesIDs = new List<int> { 3 }, createTime = "2020-01-02 10:00:00" } } }));
        OpenGallery();
        var explorer = ProjectsGalleryExplorer.Instance;
        Assert.Equal(new[] { "Alpha", "Beta" }, Shown<GalleryFilePrefab>());
        Assert.Equal(new[] { "Trips" }, Shown<GalleryFolderPrefab>());

        Scenes.Get<Toggle>(explorer, "dateSortToggle").isOn = true;
        Scenes.Get<Toggle>(explorer, "namesViewToggle").isOn = true;
        // Passing true includes inactive tiles, so Gamma, which is hidden in its folder, still
        // takes its sorted place in the default list.
        Assert.Equal(new[] { "Beta", "Gamma", "Alpha" }, explorer.DefaultScroolRect.content.GetComponentsInChildren<GalleryFilePrefab>(true).Select(t => t.ElementName));
        Assert.True(explorer.SimpleScroolRect.gameObject.activeSelf);
        Assert.False(explorer.DefaultScroolRect.gameObject.activeSelf);

        // Reloading the scene shows that both toggles keep their state across loads.
        OpenGallery();
        explorer = ProjectsGalleryExplorer.Instance;
        Assert.True(Scenes.Get<Toggle>(explorer, "dateSortToggle").isOn);
        Assert.True(explorer.SimpleScroolRect.gameObject.activeSelf);
        Assert.Empty(Errors);
    }

    /// <summary>
    /// Turning on the sample's toggle opens the create window without any image being chosen. On an
    /// empty list the project gets id 0, which is why ProjectFolder(0) gets the thumbnail.
    /// </summary>
    [Fact]
    public void SampleOpensTheWindowAndBecomesAProject()
    {
        OpenGallery();
        Object.FindObjectOfType<DefaultGalleryProject>().GetComponentInChildren<Toggle>().isOn = true;
        var window = CreateWindow();
        Assert.True(window.gameObject.activeSelf);
        window.OnCreateButtonClick();

        Assert.Equal(new[] { "Unfinished_Sunset" }, Shown<GalleryFilePrefab>());
        Assert.True(File.Exists(Path.Combine(ProjectFolder(0), "Thumbnail.png")));
    }

    [Fact]
    public void CreateWindowRefusesBadImagesAndAnEmptyName()
    {
        string small = WriteImage("small.png", 200, 100);
        string good = WriteImage("good.jpg", 128, 128);
        string text = Path.Combine(DataPath, "notes.txt");
        File.WriteAllText(text, "x");
        OpenGallery();
        var window = CreateWindow();
        window.gameObject.SetActive(true);
        var message = Scenes.Get<Text>(window, "messageText");
        var name = Scenes.Get<InputField>(window, "projectNameInputField");
        // Returns the first message shown. If Browse already shows one, the name and Create steps
        // are skipped; otherwise it returns Create's message, or null when none appears. A null
        // path queues nothing, which makes the dialog come back empty.
        string Try(string path, string projectName)
        {
            if (path != null) StandaloneFileBrowser.QueueAnswer(path);
            window.OnBrowseButtonClick();
            if (message.gameObject.activeSelf) return message.text;
            name.text = projectName;
            window.OnCreateButtonClick();
            return message.gameObject.activeSelf ? message.text : null;
        }

        // Each case is refused in turn: no file picked, a path that doesn't exist, a .txt file, a
        // 200x100 image that is too small, and finally a good 128x128 image with a name that is
        // only spaces.
        Assert.Equal(Constants.FILE_NOT_SELECTED_MESSAGE, Try(null, "A"));
        Assert.Equal(Constants.FILE_NOT_EXSIST_MESSAGE, Try(Path.Combine(DataPath, "gone.png"), "A"));
        Assert.Equal(Constants.FILE_INCORRECT_FILE_TYPE, Try(text, "A"));
        Assert.Equal(Constants.FILE_INCORRECT_FILE_SIZE, Try(small, "A"));
        Assert.Equal(Constants.CREATE_PROJECT_EMPTY_NAME, Try(good, "   "));
        // No refused attempt creates a project, and the window stays open for another try.
        Assert.Equal(0, ProjectsManager.Instance.GetProjectsCount());
        Assert.True(window.gameObject.activeSelf);
    }

    [Fact]
    public void NewIdIsHighestPlusOneAndNamesAnMd5Folder()
    {
        var list = new GalleryProjectsLists();
        // An empty list starts at 0. With ids 7 and 2 the next id is 8, the highest plus one, not
        // the count of projects.
        Assert.Equal(0, list.GetIndexForNewProject());
        list.galleryFilesList.Add(new GalleryFile { projectID = 7 });
        list.galleryFilesList.Add(new GalleryFile { projectID = 2 });
        Assert.Equal(8, list.GetIndexForNewProject());
        // The folder-name hash for "ProjectID_1" is pinned to a fixed lowercase hex digest.
        Assert.Equal("10b25ee68f5f09eab2e2dc965aaf7bcf", HashSum.Md5Sum("ProjectID_1"));
    }

    [Fact]
    public void OpeningATileLoadsTheEditorWithTheProject()
    {
        SaveProject(1, "Photo");
        OpenGallery();
        Object.FindObjectOfType<GalleryFilePrefab>().OnElementButtonClick();

        // Opening a tile switches scenes, so the test waits until the editor's WorkingRegion
        // exists. The gallery's ProjectsManager is gone once the switch is done.
        Assert.True(Host.RunUntil(() => Object.FindObjectOfType<WorkingRegion>() != null));
        Assert.Null(ProjectsManager.Instance);
        Assert.Equal(4, ProjectManager.Instance.GetProjectTexture().width);
        Assert.Equal("Photo", ProjectManager.Instance.GetProjectName());
        Assert.NotNull(ProjectManager.Instance.Data);
    }

    [Fact]
    public void RenameDeleteAndSearchInTheGallery()
    {
        SaveProject(1, "Beach day");
        SaveProject(2, "Mountain");
        OpenGallery();
        var tiles = Object.FindObjectsOfType<GalleryFilePrefab>();
        var window = Scenes.Get<RenameProjectFileWindow>(ProjectsGalleryExplorer.Instance, "renameProjectWindow");
        // The edit button on project 2's tile opens the rename window for that project.
        tiles.Single(t => t.ElementID == 2).OnEditElementButtonClick();
        var field = Scenes.Get<InputField>(window, "newProjectNameInputField");
        field.text = "  ";
        window.OnUpdateButtonClick();
        // A name made only of spaces shows the error and keeps the window open.
        Assert.True(Scenes.Get<GameObject>(window, "errorMessage").activeSelf);
        field.text = "Hills";
        window.OnUpdateButtonClick();
        Assert.False(window.gameObject.activeSelf);
        // The simple list, with inactive tiles included, shows the new name in the place of the
        // old one.
        Assert.Equal(new[] { "Beach day", "Hills" }, ProjectsGalleryExplorer.Instance.SimpleScroolRect.content.GetComponentsInChildren<SimpleGalleryFilePrefab>(true).Select(t => t.ElementName));

        var search = Object.FindObjectsOfType<InputField>().Single(f => f.name == "Search");
        // The search ignores case: "BEACH" matches "Beach day". Clearing the text shows both tiles
        // again.
        search.text = "BEACH";
        Assert.Equal(new[] { "Beach day" }, Shown<GalleryFilePrefab>());
        search.text = "";
        Assert.Equal(2, Shown<GalleryFilePrefab>().Length);

        tiles.Single(t => t.ElementID == 1).OnRemoveElementButtonClick();
        var confirm = Scenes.Get<GameObject>(ProjectsManager.Instance, "confirmRemoveProjectPanel");
        Assert.True(confirm.activeSelf);
        confirm.GetComponentsInChildren<Button>().Single(b => b.name == "Yes").onClick.Invoke();
        // Unity destroys objects only at the end of the frame, so the removed tile would still be
        // found until a frame has run.
        Host.RunFrames(1);
        Assert.Equal(new[] { "Hills" }, Shown<GalleryFilePrefab>());
        // Confirming the removal deletes the project's folder from disk as well as its tile.
        Assert.False(Directory.Exists(ProjectFolder(1)));

        ProjectsGalleryExplorer.Instance.Save();
        // Save writes the renamed project's name into its projectData.txt.
        Assert.Contains("\"Hills\"", File.ReadAllText(Path.Combine(ProjectFolder(2), "projectData.txt")));
        Assert.Empty(Errors);
    }

    [Fact]
    public void FirstSceneSetsFrameRateWindowAndGridColumnsAndItsSupportButtonOpensTheLink()
    {
        var logged = new List<string>();
        System.Action<string, string> log = (level, message) => logged.Add(message);
        Host.Logged += log;
        Screen.fullScreen = true;
        OpenGallery();
        // Loading the gallery sets the frame rate to 12 and leaves full screen even though the
        // test turned it on.
        Assert.Equal(12, Application.targetFrameRate);
        Assert.False(Screen.fullScreen);

        var content = ProjectsGalleryExplorer.Instance.DefaultScroolRect.content;
        content.sizeDelta = new Vector2(600, 400);
        // With the content sized 600x400, both grids show 3 columns.
        Assert.Equal(new[] { 3, 3 }, content.GetComponentsInChildren<GridLayoutGroup>().Select(g => g.constraintCount));

        Click(Object.FindObjectOfType<Support>().gameObject, "Support");
        Host.Logged -= log;
        // Host logs OpenURL calls instead of opening a browser, so the link is checked through the
        // log.
        Assert.Contains("Application.OpenURL: https://support.example/support/solutions/13000002313", logged);
    }

    [Fact]
    public void DeletingAProjectInAFolderTakesItOutOfTheFolder()
    {
        SaveProject(1, "One");
        SaveProject(2, "Two");
        File.WriteAllText(Path.Combine(DataPath, "Projects", "foldersInfo.dft"), JsonUtility.ToJson(new GalleryFoldersInfo { galleryFolderList = { new GalleryFolder { folderID = 0, folderName = "Trips", filesIDs = new List<int> { 1, 2 }, createTime = "2020-01-02 10:00:00" } } }));
        OpenGallery();
        var folder = Object.FindObjectOfType<GalleryFolderPrefab>();
        // The folder tile's first Button opens the folder, which makes its projects the shown
        // tiles.
        folder.GetComponentInChildren<Button>().onClick.Invoke();
        Click(Object.FindObjectsOfType<GalleryFilePrefab>().Single(t => t.ElementID == 2).gameObject, "Remove");
        Click(Scenes.Get<GameObject>(ProjectsManager.Instance, "confirmRemoveProjectPanel"), "Yes");
        Host.RunFrames(1);

        Assert.Equal(new[] { "One" }, Shown<GalleryFilePrefab>());
        // The folder's count label drops from 2 to 1 once project 2 is deleted.
        Assert.Equal("1 PROJECT(s)", Scenes.Get<Text>(folder, "elementsCount").text);
        // Quitting saves the folders file, which is then read back to check that project 2 is no
        // longer listed.
        Application.Quit();
        var saved = JsonUtility.FromJson<GalleryFoldersInfo>(File.ReadAllText(Path.Combine(DataPath, "Projects", "foldersInfo.dft")));
        Assert.Equal(new[] { 1 }, saved.galleryFolderList.Single().filesIDs);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AProjectDeletedWhileAFolderIsEditedStaysOutOfItAndTheNextProjectShowsAtTheRoot()
    {
        SaveProject(0, "A");
        SaveProject(1, "B");
        SaveProject(2, "C");
        string image = WriteImage("photo.png", 200, 200);
        OpenGallery();
        var folders = FoldersManager.Instance;
        var panel = Scenes.Get<GameObject>(folders, "folderNamePanel");
        // FindObjectsOfType skips inactive objects, so a tile is found only while it is shown.
        GameObject Tile(int id) => Object.FindObjectsOfType<GalleryFilePrefab>().Single(t => t.ElementID == id).gameObject;
        // Removes a project through its tile's Remove button and the Yes button of the confirm
        // panel.
        void Delete(int id)
        {
            Click(Tile(id), "Remove");
            Click(Scenes.Get<GameObject>(ProjectsManager.Instance, "confirmRemoveProjectPanel"), "Yes");
        }

        // A new folder, its picked project deleted before Apply.
        Click(Scenes.Get<GameObject>(folders, "createFolderButton"), "CreateFolder");
        // While the folder panel is open, clicking a tile's elementButton picks that project for
        // the folder.
        Click(Tile(0), "elementButton");
        Delete(0);
        Scenes.Get<InputField>(folders, "folderNameInputField").text = "Gone";
        // Project 0 was deleted before Apply, so "Gone" is saved with no projects at all.
        Click(panel, "Apply");
        Click(Scenes.Get<GameObject>(folders, "backToProjectButton"), "Back");

        // A folder edited: one of its projects deleted before Apply.
        Click(Scenes.Get<GameObject>(folders, "createFolderButton"), "CreateFolder");
        Click(Tile(1), "elementButton");
        Click(Tile(2), "elementButton");
        Scenes.Get<InputField>(folders, "folderNameInputField").text = "Box";
        Click(panel, "Apply");
        Click(Scenes.Get<GameObject>(folders, "currentOpenedFolder"), "EditFolder");
        // Project 2 is deleted while Box is being edited. Box keeps only project 1 after Apply,
        // which is why "B" alone is shown.
        Delete(2);
        Click(panel, "Apply");
        Host.RunFrames(1);
        Assert.Equal(new[] { "B" }, Shown<GalleryFilePrefab>());
        Click(Scenes.Get<GameObject>(folders, "backToProjectButton"), "Back");
        var box = Object.FindObjectsOfType<GalleryFolderPrefab>().Single(f => f.ElementName == "Box");
        Assert.Equal("1 PROJECT(s)", Scenes.Get<Text>(box, "elementsCount").text);
        // After the deletions only project 1 is left, so the highest-plus-one rule gives D the id
        // 2, the id just taken out of Box. D shows at the root only because Box no longer lists
        // that id.
        var window = CreateWindow();
        window.gameObject.SetActive(true);
        StandaloneFileBrowser.QueueAnswer(image);
        window.OnBrowseButtonClick();
        Scenes.Get<InputField>(window, "projectNameInputField").text = "D";
        window.OnCreateButtonClick();
        Assert.Equal(new[] { "D" }, Shown<GalleryFilePrefab>());
        Application.Quit();
        var saved = JsonUtility.FromJson<GalleryFoldersInfo>(File.ReadAllText(Path.Combine(DataPath, "Projects", "foldersInfo.dft")));
        // Both folders are saved in creation order: "Gone" with no ids and "Box" with id 1.
        Assert.Equal(new[] { "Gone:", "Box:1" }, saved.galleryFolderList.Select(f => f.folderName + ":" + string.Join(",", f.filesIDs)));
        Assert.Empty(Errors);
    }

    [Fact]
    public void ANewProjectInAnOpenFolderJoinsItsProjectsAndAClosedWindowLeavesTheRootAlone()
    {
        SaveProject(1, "One");
        SaveProject(2, "Two");
        File.WriteAllText(Path.Combine(DataPath, "Projects", "foldersInfo.dft"), JsonUtility.ToJson(new GalleryFoldersInfo { galleryFolderList = { new GalleryFolder { folderID = 0, folderName = "Trips", filesIDs = new List<int> { 1 }, createTime = "2020-01-02 10:00:00" } } }));
        string image = WriteImage("photo.png", 200, 200);
        OpenGallery();
        var folders = FoldersManager.Instance;
        var inFolder = Scenes.Get<GameObject>(folders, "newProjectInFolder");
        var window = CreateWindow();
        // Opens the New Project window from the NewProject button under the given object, picks
        // the queued image, enters the name and clicks Create.
        void Create(GameObject buttons, string name)
        {
            Click(buttons, "NewProject");
            StandaloneFileBrowser.QueueAnswer(image);
            Click(window.gameObject, "Browse");
            Scenes.Get<InputField>(window, "projectNameInputField").text = name;
            Click(window.gameObject, "Create");
        }

        // Opened from its tile, with the folder name field empty.
        Object.FindObjectOfType<GalleryFolderPrefab>().GetComponentInChildren<Button>().onClick.Invoke();
        // Trips is opened from its tile. Three gets id 3 (highest 2 plus one) and joins Trips, so
        // it shows next to One.
        Create(inFolder, "Three");
        Assert.Equal(new[] { "One", "Three" }, Shown<GalleryFilePrefab>());

        // After editing the folder is cancelled.
        Click(Scenes.Get<GameObject>(folders, "currentOpenedFolder"), "EditFolder");
        Click(Scenes.Get<GameObject>(folders, "folderNamePanel"), "Cancel");
        // Cancelling the edit leaves the folder open, and Four (id 4) still joins it.
        Create(inFolder, "Four");
        Assert.Equal(new[] { "Four", "One", "Three" }, Shown<GalleryFilePrefab>());

        // The folder's New Project window closed, a project made at the root stays there.
        Click(inFolder, "NewProject");
        Click(window.gameObject, "Cancel");
        Click(Scenes.Get<GameObject>(folders, "backToProjectButton"), "Back");
        // The folder's New Project window was closed with Cancel, so Five (id 5) stays at the
        // root. The root then shows Five and Two, and Trips stays at 1,3,4.
        Create(ProjectsGalleryExplorer.Instance.gameObject, "Five");
        Assert.Equal(new[] { "Five", "Two" }, Shown<GalleryFilePrefab>());
        Application.Quit();
        var saved = JsonUtility.FromJson<GalleryFoldersInfo>(File.ReadAllText(Path.Combine(DataPath, "Projects", "foldersInfo.dft")));
        Assert.Equal(new[] { "Trips:1,3,4" }, saved.galleryFolderList.Select(f => f.folderName + ":" + string.Join(",", f.filesIDs)));
        Assert.Empty(Errors);
    }

    [Fact]
    public void FoldersCreateOpenRenameFillAndDelete()
    {
        SaveProject(1, "One");
        SaveProject(2, "Two");
        string image = WriteImage("photo.png", 200, 200);
        OpenGallery();
        var folders = FoldersManager.Instance;
        var name = Scenes.Get<InputField>(folders, "folderNameInputField");
        var panel = Scenes.Get<GameObject>(folders, "folderNamePanel");

        folders.ShowFolderNamePanel();
        name.text = "  ";
        // A name made only of spaces keeps the panel open. The folder is created only once the
        // name is "Trips" and project 1 has been picked.
        folders.ApplyFolderSettings();
        Assert.True(panel.activeSelf);
        name.text = "Trips";
        Object.FindObjectsOfType<GalleryFilePrefab>().Single(t => t.ElementID == 1).OnElementButtonClick();
        folders.ApplyFolderSettings();
        Assert.False(panel.activeSelf);
        Assert.Equal(new[] { "One" }, Shown<GalleryFilePrefab>());

        // A project created while the folder is open goes into it, so Three is listed beside One.
        folders.CreateProjectInFolder();
        var window = CreateWindow();
        window.gameObject.SetActive(true);
        StandaloneFileBrowser.QueueAnswer(image);
        window.OnBrowseButtonClick();
        Scenes.Get<InputField>(window, "projectNameInputField").text = "Three";
        window.OnCreateButtonClick();
        Assert.Equal(new[] { "One", "Three" }, Shown<GalleryFilePrefab>());

        folders.EditFolder();
        name.text = "Holidays";
        // Clicking a project that is already picked takes it out of the folder. After Apply the
        // folder, renamed "Holidays", holds only Three.
        Object.FindObjectsOfType<GalleryFilePrefab>().Single(t => t.ElementID == 1).OnElementButtonClick();
        folders.ApplyFolderSettings();
        Assert.Equal(new[] { "Three" }, Shown<GalleryFilePrefab>());
        folders.BackToProject();
        // Back at the root, One is shown again, Two never left, and Three stays hidden in the
        // folder.
        Assert.Equal(new[] { "One", "Two" }, Shown<GalleryFilePrefab>());
        Assert.Equal(new[] { "Holidays" }, Shown<GalleryFolderPrefab>());
        // The folder search filters folder tiles by name; an empty string shows them all again.
        folders.SearchFolder("xyz");
        Assert.Empty(Shown<GalleryFolderPrefab>());
        folders.SearchFolder("");

        ProjectsGalleryExplorer.Instance.Save();
        var saved = JsonUtility.FromJson<GalleryFoldersInfo>(File.ReadAllText(Path.Combine(DataPath, "Projects", "foldersInfo.dft")));
        // The saved folder lists only project 3.
        Assert.Equal(new[] { 3 }, saved.galleryFolderList.Single().filesIDs);

        // A removal answered No leaves Create Folder making a new folder, not editing that one.
        Object.FindObjectOfType<GalleryFolderPrefab>().OnRemoveElementButtonClick();
        // Answering No must leave no folder selected, so CreateFolder opens an empty name field
        // for a new folder.
        Click(Scenes.Get<GameObject>(folders, "removeFolderConfirmWindow"), "No");
        Click(Scenes.Get<GameObject>(folders, "createFolderButton"), "CreateFolder");
        Assert.Equal("", name.text);
        Click(panel, "Cancel");

        Object.FindObjectOfType<GalleryFolderPrefab>().OnRemoveElementButtonClick();
        // Confirming the removal deletes the folder together with the projects it holds: project
        // 3's folder disappears from disk, and One and Two remain at the root.
        Scenes.Get<GameObject>(folders, "removeFolderConfirmWindow").GetComponentsInChildren<Button>().Single(b => b.name == "Yes").onClick.Invoke();
        Host.RunFrames(1);
        Assert.Empty(Shown<GalleryFolderPrefab>());
        Assert.Equal(new[] { "One", "Two" }, Shown<GalleryFilePrefab>());
        Assert.False(Directory.Exists(ProjectFolder(3)));
        Assert.Empty(Errors);
    }
}
