// The "ProjectsGallery" scene: the frame rate and window settings, the licence gate, the loader and
// the project gallery with its support button.
using PicAnimate.ProjectGallery;
using Torsatra.License.LicenseWindow;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void BuildAccount(GameObject canvas);

    /// <summary>
    /// Builds the gallery scene in order: the loader if there is none yet, then the quality and
    /// window settings, then a canvas holding the gallery, the licence gate, the account parts and
    /// the Pixabay parts. The gate is raised to the top last.
    /// </summary>
    private static void BuildProjectsGallery()
    {
        // The loader is kept across scenes, so only the first load makes it.
        if (Loader.instance == null)
        {
            var loaderObject = new GameObject("Loader");
            // The object is inactive while the loader is added, so the loader only wakes once its
            // inner loader object has been hidden.
            loaderObject.SetActive(false);
            var loader = loaderObject.AddComponent<Loader>();
            Get<GameObject>(loader, "loader").SetActive(false);
            // Activating the object now wakes the loader with its inner object already hidden.
            loaderObject.SetActive(true);
        }

        // The first scene sets the frame rate and the windowed mode as it wakes.
        var settings = new GameObject("QualityManager");
        settings.AddComponent<QualityManager>();
        // The window modification sits on the same object as the quality manager.
        settings.AddComponent<Torsatra.WindowModification>();

        var canvas = new GameObject("Canvas");
        // The canvas is made with a Canvas component and given to each builder in turn.
        canvas.AddComponent<Canvas>();
        BuildGallery(canvas);
        BuildLicenseGate(canvas);
        BuildAccount(canvas);
        BuildPixabay(canvas);
        // The licence gate lies over the whole scene.
        Object.FindObjectOfType<LicenseController>().transform.SetAsLastSibling();
    }

    private static void BuildGallery(GameObject canvas)
    {
        // The gallery is built inactive and activated once it is fully wired.
        var gallery = Child(canvas, "ProjectsGallery", false);
        var foldersManager = Child(gallery, "FoldersManager").AddComponent<FoldersManager>();
        var projectsManager = Child(gallery, "ProjectsManager").AddComponent<ProjectsManager>();
        var explorer = gallery.AddComponent<ProjectsGalleryExplorer>();

        // Each manager keeps a detailed and a simple tile prefab, one per view.
        Set(projectsManager, "defaultProjectPrefab", TilePrefab<GalleryFilePrefab>("GalleryFilePrefab"));
        Set(projectsManager, "simpleProjectPrefab", TilePrefab<SimpleGalleryFilePrefab>("SimpleGalleryFilePrefab"));
        Set(foldersManager, "defaultFolderPrefab", TilePrefab<GalleryFolderPrefab>("GalleryFolderPrefab"));
        Set(foldersManager, "simpleFolderPrefab", TilePrefab<SimpleGalleryFolderPrefab>("SimpleGalleryFolderPrefab"));
        // The images view's content holds a grid of folder tiles above a grid of project tiles; its
        // GridContentManager fits their columns to its width.
        var content = Get<ScrollRect>(explorer, "defaultScroolRect").content = Child(Get<ScrollRect>(explorer, "defaultScroolRect").gameObject, "Content").transform as RectTransform;
        var grids = content.gameObject.AddComponent<GridContentManager>();
        Set(grids, "contentTransform", content);
        // The folder and project tiles go into the grid manager's two grid layouts, so folders and
        // projects sit in separate grids.
        Set(foldersManager, "defaultFolderContentTransform", Get<GridLayoutGroup>(grids, "foldersGridLayout").transform);
        Set(projectsManager, "defaultProjectContentTransform", Get<GridLayoutGroup>(grids, "filesGaridLayout").transform);
        Set(projectsManager, "simpleProjectContentTransform", Get<ScrollRect>(explorer, "simpleScroolRect").content = Child(Get<ScrollRect>(explorer, "simpleScroolRect").gameObject, "Content").transform as RectTransform);
        // The simple view puts folders and projects in one list; this reads back the transform set
        // just above, so it must come after it.
        Set(foldersManager, "simpleFolderContentTransform", Get<Transform>(projectsManager, "simpleProjectContentTransform"));

        // Panels the gallery shows on demand start hidden.
        foreach (var panel in new[] { "folderNamePanel", "backToProjectButton", "currentOpenedFolder", "newProjectInFolder", "removeFolderConfirmWindow" })
        {
            // Each on-demand panel of the folders manager starts hidden.
            Get<GameObject>(foldersManager, panel).SetActive(false);
        }
        Get<GameObject>(projectsManager, "confirmRemoveProjectPanel").SetActive(false);
        Get<RenameProjectFileWindow>(explorer, "renameProjectWindow").gameObject.SetActive(false);

        // The sort toggles are one group; the view toggles another, each showing its scroll view.
        var sortGroup = Child(gallery, "SortToggles").AddComponent<ToggleGroup>();
        var alphabet = Get<Toggle>(explorer, "alphabetSortToggle");
        var date = Get<Toggle>(explorer, "dateSortToggle");
        alphabet.group = sortGroup;
        date.group = sortGroup;
        // Alphabetical sorting is turned on before the listeners are added, so building fires no
        // sort.
        alphabet.isOn = true;
        alphabet.onValueChanged.AddPersistentListener(explorer.SortByName);
        date.onValueChanged.AddPersistentListener(explorer.SortByDate);

        var viewGroup = Child(gallery, "ViewToggles").AddComponent<ToggleGroup>();
        var images = Get<Toggle>(explorer, "imagesViewToggle");
        var names = Get<Toggle>(explorer, "namesViewToggle");
        images.group = viewGroup;
        names.group = viewGroup;
        // The images view is turned on before its listener exists, so its scroll view is not
        // touched here.
        images.isOn = true;
        images.onValueChanged.AddPersistentListener(Get<ScrollRect>(explorer, "defaultScroolRect").gameObject.SetActive);
        // Each view toggle drives its scroll view's SetActive, so turning one on and the other off
        // swaps the views.
        names.onValueChanged.AddPersistentListener(Get<ScrollRect>(explorer, "simpleScroolRect").gameObject.SetActive);
        // The names view is hidden by hand because its toggle starts off and fired no listener.
        Get<ScrollRect>(explorer, "simpleScroolRect").gameObject.SetActive(false);

        BuildGalleryWindows(gallery, projectsManager, foldersManager, explorer);
        var support = Child(gallery, "Support").AddComponent<Support>();
        // The Support button opens the support link.
        Button(support.gameObject, "Support", support.OpenSupportLink);
        gallery.SetActive(true);
    }

    /// <summary>The create window (its event joined to AddNewProject), a sample, search, and the buttons of the panels.</summary>
    private static void BuildGalleryWindows(GameObject gallery, ProjectsManager projectsManager, FoldersManager foldersManager, ProjectsGalleryExplorer explorer)
    {
        // The create-project window is a field of the projects manager.
        var window = Get<CreateGalleryProjectWindow>(projectsManager, "createProjectWindow");
        CreateWindowButtons(window);
        // The create event is set up after the window's buttons are made.
        projectsManager.InitCreateProjectEvent();
        Button(gallery, "NewProject", () => window.gameObject.SetActive(true));
        Button(Get<GameObject>(explorer, "newProjectPlane"), "NewProject", () => window.gameObject.SetActive(true));
        // In a folder, the folder's project creation is started before the window opens.
        Button(Get<GameObject>(foldersManager, "newProjectInFolder"), "NewProject", () => { foldersManager.CreateProjectInFolder(); window.gameObject.SetActive(true); });

        // A sample project: its toggle opens the window with the sample's image and name.
        var sampleObject = Child(gallery, "SampleProject", false);
        var sample = sampleObject.AddComponent<DefaultGalleryProject>();
        // The sample's texture is a blank 256 by 256 texture.
        var sampleTexture = new Texture2D(256, 256);
        Set(sample, "m_ProjectName", "Sunset");
        Set(sample, "m_ProjectTexture", sampleTexture);
        Set(sample, "m_ProjectType", ProjectType.UNFINISHED);
        // Set returns the event it stored, so listeners can be added to it directly.
        var onSelect = Set(sample, "OnProjectSelect", new DefaultProjectEvent());
        onSelect.AddPersistentListener((name, texture) => window.gameObject.SetActive(true));
        // The window opens first, then receives the sample's name and texture.
        onSelect.AddPersistentListener(window.OnSampleProjectSelect);
        Get<Toggle>(sample, "m_ProjectToggle").onValueChanged.AddPersistentListener(sample.OnSelectProjectToggleClick);
        // The sample is activated only after its fields and listeners are set.
        sampleObject.SetActive(true);

        var search = Child(gallery, "Search").AddComponent<InputField>();
        search.onValueChanged.AddPersistentListener(projectsManager.SearchProject);
        // One search text filters both projects and folders.
        search.onValueChanged.AddPersistentListener(foldersManager.SearchFolder);

        var removeProject = Get<GameObject>(projectsManager, "confirmRemoveProjectPanel");
        // The project is removed before the panel closes.
        Button(removeProject, "Yes", () => { projectsManager.RemoveProject(); removeProject.SetActive(false); });
        Button(removeProject, "No", () => removeProject.SetActive(false));

        var rename = Get<RenameProjectFileWindow>(explorer, "renameProjectWindow");
        // Update goes to the rename window; Cancel only hides it.
        Button(rename.gameObject, "Update", rename.OnUpdateButtonClick);
        Button(rename.gameObject, "Cancel", () => rename.gameObject.SetActive(false));

        Button(Get<GameObject>(foldersManager, "createFolderButton"), "CreateFolder", foldersManager.ShowFolderNamePanel);
        Button(Get<GameObject>(foldersManager, "folderNamePanel"), "Apply", foldersManager.ApplyFolderSettings);
        Button(Get<GameObject>(foldersManager, "folderNamePanel"), "Cancel", foldersManager.CancelFolderSettings);
        Button(Get<GameObject>(foldersManager, "backToProjectButton"), "Back", foldersManager.BackToProject);
        Button(Get<GameObject>(foldersManager, "currentOpenedFolder"), "EditFolder", foldersManager.EditFolder);
        Button(Get<GameObject>(foldersManager, "currentOpenedFolder"), "RemoveFolder", foldersManager.RemoveFolder);
        var removeFolder = Get<GameObject>(foldersManager, "removeFolderConfirmWindow");
        // Confirming removes the folder and then hides the window.
        Button(removeFolder, "Yes", () => { foldersManager.ConfirmRemoveWindow(); removeFolder.SetActive(false); });
        // Declining leaves the folder that Remove picked, as cancelling its settings does.
        Button(removeFolder, "No", () => { removeFolder.SetActive(false); foldersManager.CancelFolderSettings(); });
    }

    /// <summary>A gallery tile prefab: the element button opens it, two more edit and remove it.</summary>
    private static GameObject TilePrefab<T>(string name) where T : GalleryElement
    {
        // The tile is built on an object from Host.Prefab under the given name.
        var prefab = Host.Prefab(name);
        var tile = prefab.AddComponent<T>();
        var elementButton = prefab.GetComponentInChildren<Button>();
        // If the prefab already holds a button, that button is used; otherwise a new one named
        // ElementButton is made.
        if (elementButton == null)
        {
            Button(prefab, "ElementButton", tile.OnElementButtonClick);
        }
        else
        {
            // An existing button is given an Image so it has something to draw and to hit.
            elementButton.gameObject.AddComponent<Image>();
            elementButton.onClick.AddPersistentListener(tile.OnElementButtonClick);
        }
        Button(prefab, "Edit", tile.OnEditElementButtonClick);
        Button(prefab, "Remove", tile.OnRemoveElementButtonClick);
        return prefab;
    }

    private static void BuildLicenseGate(GameObject canvas)
    {
        var gate = Child(canvas, "License", false);
        var controller = gate.AddComponent<LicenseController>();
        // The checking panel starts hidden.
        Get<GameObject>(controller, "checkingLicensePanel").SetActive(false);
        // The modal image fills the canvas, under the agreement and key windows.
        foreach (var rect in new[] { (RectTransform)gate.transform, Get<Image>(controller, "modalImage").rectTransform })
        {
            // Zero to one anchors stretch both the gate and its modal image across the canvas.
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
        }
        // As first sibling the modal image is drawn first, and so lies behind the agreement and
        // key windows.
        Get<Image>(controller, "modalImage").transform.SetAsFirstSibling();
        Label(Get<GameObject>(controller, "checkingLicensePanel"), "Text", "Checking license...");

        var agreement = Get<AgreementWnd>(controller, "agreementWindow");
        agreement.gameObject.SetActive(false);
        Label(agreement.gameObject, "Title", "License Agreement");
        var agreeToggle = Get<Toggle>(agreement, "agreeToggle");
        Label(agreeToggle.gameObject, "Label", "I accept the terms of the license agreement");
        // The agreement starts unticked, and is set so before its listener exists, so building
        // does not call OnToggle.
        agreeToggle.isOn = false;
        agreeToggle.onValueChanged.AddPersistentListener(_ => agreement.OnToggle());
        var next = Get<Button>(agreement, "nextBtn");
        Label(next.gameObject, "Text", "Next");
        // Next starts disabled.
        next.interactable = false;
        next.onClick.AddPersistentListener(agreement.OnNextClick);
        Button(agreement.gameObject, "Cancel", agreement.OnCancelClick);

        var inputKey = Get<InputKeyWnd>(controller, "inputKeyWindow");
        // The key window starts hidden, like the agreement window.
        inputKey.gameObject.SetActive(false);
        Label(inputKey.gameObject, "Title", Constants.LICENCE_WINDOW_MESSAGE_INPUT_LICENCE_MESSAGE);
        Button(inputKey.gameObject, "Activate", inputKey.OnNextClick);
        Button(inputKey.gameObject, "Quit", inputKey.OnCancelClick);

        // The gate is activated after all of its windows are set.
        gate.SetActive(true);
    }
}
