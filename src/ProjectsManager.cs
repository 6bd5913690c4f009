/*
 * Keeps the in-memory list of gallery projects and, for each project, two UI tiles matched to it
 * by ID: a default tile and a simple tile. Adding a project appends it to the list, builds both
 * tiles and refreshes folder and gallery state. Removing a project does the reverse, and also
 * takes its ID out of every folder and deletes it from disk through ProjectsGalleryExplorer.
 * Search, folder filtering and move mode only change which tiles are active or dimmed. Sorting
 * reorders the list and then moves the tiles to match. The singleton is set in Awake and cleared
 * in OnDestroy, so other code can use Instance only after Awake has run.
 */
using System;
using System.Collections.Generic;
using PicAnimate.ProjectGallery;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Manager for operations with projects
/// </summary>
public class ProjectsManager : MonoBehaviour
{
    [Header("Projects Prefabs")]
    [SerializeField] private GameObject defaultProjectPrefab;
    [SerializeField] private GameObject simpleProjectPrefab;

    [Header("Content")]
    [SerializeField] private Transform defaultProjectContentTransform;
    [SerializeField] private Transform simpleProjectContentTransform;

    [Header("Confirm Remove Project")]
    [SerializeField] private GameObject confirmRemoveProjectPanel;
    [SerializeField] private Text cenfirmRemoveProjectText;

    [Header("Create Project Window")]
    [SerializeField] private CreateGalleryProjectWindow createProjectWindow;

    /// <summary>
    /// Awake replaces this initializer with a fresh list. Its galleryFilesList is the source of
    /// project IDs, names and creation times for every lookup below.
    /// </summary>
    private GalleryProjectsLists galleryProjectsList = new GalleryProjectsLists();

    /// <summary>
    /// Each tile's ElementID equals its project's projectID. Lookups use Find, so if an ID appears
    /// twice only the first tile is ever reached.
    /// </summary>
    private List<GalleryFilePrefab> defaultProjectPrefabsList;
    private List<SimpleGalleryFilePrefab> simpleProjectPrefabsList;

    /// <summary>
    /// The parameterless RemoveProject acts on this ID. The overload with an ID sets it first, so
    /// the confirm panel can trigger the removal later without passing the ID again.
    /// </summary>
    private int selectedProjectID = -1;

    /// <summary>
    /// Whichever instance ran Awake last is the one Instance returns. OnDestroy sets it back to
    /// null.
    /// </summary>
    private static ProjectsManager instance;
    public static ProjectsManager Instance { get { return instance; } }

    /// <summary>
    /// AddNewProject invokes this with the new ID before the project is added to the list. A null
    /// delegate means there are no subscribers, and the call is skipped.
    /// </summary>
    public UnityEngine.Events.UnityAction<int> addProjectToFolder;

    public void Awake()
    {
        instance = this;

        galleryProjectsList = new GalleryProjectsLists();
        defaultProjectPrefabsList = new List<GalleryFilePrefab>();
        simpleProjectPrefabsList = new List<SimpleGalleryFilePrefab>();
    }

    /// <summary>
    /// Get all current project files
    /// </summary>
    /// <returns></returns>
    public GalleryProjectsLists GetGalleryProjectList()
    {
        return galleryProjectsList;
    }

    /// <summary>
    /// Open project by it's ID
    /// </summary>
    /// <param name="projectID"></param>
    public void OpenProjectByID(int projectID)
    {
        // Find returns null for an unknown ID, and then nothing is opened.
        var project = galleryProjectsList.galleryFilesList.Find(x => x.projectID == projectID);
        if (project != null)
        {
            // LastFreeIndex receives the ID the list would hand to the next new project, and it is
            // set before the file is passed on.
            ProjectManager.Instance.LastFreeIndex = galleryProjectsList.GetIndexForNewProject();
            ProjectManager.Instance.SetGalleryFile(project);
        }
    }

    /// <summary>
    /// Create new project
    /// </summary>
    /// <param name="galleryFile"></param>
    public void AddNewProject(GalleryFile galleryFile)
    {
        // The ID is assigned first because the texture name is hashed from it. For example, ID 5
        // gives the hash of "ProjectID_5".
        galleryFile.projectID = galleryProjectsList.GetIndexForNewProject();
        galleryFile.textureName = HashSum.Md5Sum("ProjectID_" + galleryFile.projectID);
        // Local time in ticks. SortByDate compares these values, so earlier projects come first.
        galleryFile.createTime = DateTime.Now.Ticks;

        // Subscribers run before AddProject, so the new project is not yet in the list or gallery
        // when they are called.
        if (addProjectToFolder != null)
            addProjectToFolder.Invoke(galleryFile.projectID);

        AddProject(galleryFile);

        // Saving happens last, after the project is in the list and both of its tiles exist.
        ProjectsGalleryExplorer.Instance.Save(galleryFile);
    }

    /// <summary>
    /// Add an existing project
    /// </summary>
    /// <param name="galleryFile"></param>
    public void AddProject(GalleryFile galleryFile)
    {
        // There is no duplicate check. Adding the same ID twice gives two list entries and two
        // pairs of tiles.
        galleryProjectsList.galleryFilesList.Add(galleryFile);

        AddProjectToGallery(galleryFile);

        ProjectsGalleryExplorer.Instance.UpdateGalleryState();
    }

    /// <summary>
    /// Add project into gallery
    /// </summary>
    /// <param name="galleryFile"></param>
    private void AddProjectToGallery(GalleryFile galleryFile)
    {
        //Create element
        var fileElement = Instantiate(defaultProjectPrefab);
        // Passing false for worldPositionStays keeps the prefab's local layout under the content
        // transform.
        fileElement.transform.SetParent(defaultProjectContentTransform, false);
        //Set info of element
        var addElement = fileElement.GetComponent<GalleryFilePrefab>();
        // If the prefab lacks this component, the tile stays under the content transform but is
        // not tracked, so remove, search and sort never reach it.
        if (addElement != null)
        {
            addElement.SetFileInfo(galleryFile.projectID, galleryFile.projectName, galleryFile.projectTexture, ProjectsGalleryExplorer.Instance.DefaultScroolRect);
            defaultProjectPrefabsList.Add(addElement);
        }

        //Create element
        var fileSimpleElement = Instantiate(simpleProjectPrefab);
        fileSimpleElement.transform.SetParent(simpleProjectContentTransform, false);
        //Set info of element
        var simpleElement = fileSimpleElement.GetComponent<SimpleGalleryFilePrefab>();
        if (simpleElement != null)
        {
            simpleElement.SetElementInfo(galleryFile.projectID, galleryFile.projectName, ProjectsGalleryExplorer.Instance.SimpleScroolRect);
            simpleElement.SetCreationTime(galleryFile.createTime);
            simpleProjectPrefabsList.Add(simpleElement);
        }

        FoldersManager.Instance.UpdateFolderContent();
    }

    /// <summary>
    /// Special start method to remove project
    /// </summary>
    /// <param name="projectID"></param>
    /// <param name="showConfirmWindow"></param>
    public void RemoveProject(int projectID, bool showConfirmWindow = false)
    {
        // The ID is stored here so the confirm panel's later call to RemoveProject() knows which
        // project to remove.
        selectedProjectID = projectID;
        cenfirmRemoveProjectText.text = "Are you sure want to delete the animation?";
        // With confirmation, removal waits until the panel calls RemoveProject(). Otherwise the
        // project is removed at once.
        if (showConfirmWindow)
            confirmRemoveProjectPanel.SetActive(true);
        else
            RemoveProject();
    }

    /// <summary>
    /// Remove the selected project
    /// </summary>
    public void RemoveProject()
    {
        // The list entry, the default tile and the simple tile are looked up independently. A
        // missing one is only logged, and the rest of the cleanup still runs.
        var project = galleryProjectsList.galleryFilesList.Find(x => x.projectID == selectedProjectID);
        if (project == null)
        {
            Debug.Log("You try remove not exist project file.");
        }
        else
        {
            galleryProjectsList.galleryFilesList.Remove(project);
        }

        var projectPrefab = defaultProjectPrefabsList.Find(x => x.ElementID == selectedProjectID);
        if (projectPrefab == null)
        {
            Debug.Log("You try remove not exist project prefab.");
        }
        else
        {
            defaultProjectPrefabsList.Remove(projectPrefab);
            Destroy(projectPrefab.gameObject);
        }

        var projectSimplePrefab = simpleProjectPrefabsList.Find(x => x.ElementID == selectedProjectID);
        if (projectSimplePrefab == null)
        {
            Debug.Log("You try remove not exist project simple prefab.");
        }
        else
        {
            simpleProjectPrefabsList.Remove(projectSimplePrefab);
            Destroy(projectSimplePrefab.gameObject);
        }

        // The project leaves each folder that holds it, and the folder tile shows the new count. A
        // new list, so a folder that is removing its projects goes on through its own. It leaves
        // the projects picked for a folder too, which Apply would write back.
        foreach (var galleryFolder in FoldersManager.Instance.GetFoldersInfo().galleryFolderList)
        {
            galleryFolder.filesIDs = galleryFolder.filesIDs.FindAll(x => x != selectedProjectID);
            FoldersManager.Instance.UpdateFolderDescription(galleryFolder);
        }
        // Folder bookkeeping is cleared before the files are deleted from disk and the gallery
        // state is refreshed.
        FoldersManager.Instance.RemoveProjectIndex(selectedProjectID);

        ProjectsGalleryExplorer.Instance.RemoveProjectFromDisk(selectedProjectID);

        ProjectsGalleryExplorer.Instance.UpdateGalleryState();
    }

    /// <summary>
    /// Search project by it's name
    /// </summary>
    /// <param name="searchText"></param>
    public void SearchProject(string searchText)
    {
        // A null or empty query restores the folder-based view rather than showing every tile.
        if (string.IsNullOrEmpty(searchText))
        {
            ShowRootAndFolderPrejects();
        }
        else
        {
            bool isMatched = false;
            foreach (var x in defaultProjectPrefabsList)
            {
                // The match is a case-insensitive substring check, made by upper-casing both
                // sides, so "cat" matches "My Cat". Folders are ignored here: every matching tile
                // is shown, even one held inside a folder.
                isMatched = x.ElementName.ToUpper().Contains(searchText.ToUpper());
                x.gameObject.SetActive(isMatched);
            }

            foreach (var x in simpleProjectPrefabsList)
            {
                isMatched = x.ElementName.ToUpper().Contains(searchText.ToUpper());
                x.gameObject.SetActive(isMatched);
            }
        }
    }

    /// <summary>
    /// Set projects to move state, that will dim porjects
    /// </summary>
    /// <param name="state"></param>
    /// <param name="addedFiles"></param>
    public void SetMoveState(bool state, List<int> addedFiles = null)
    {
        // Tiles whose IDs are in addedFiles get true as their second argument, and all others get
        // false. A null addedFiles treats every tile as not added.
        foreach (var prefab in defaultProjectPrefabsList)
        {
            if (addedFiles != null && addedFiles.Contains(prefab.ElementID))
                prefab.SetMoveMode(state, true);
            else
                prefab.SetMoveMode(state, false);
        }

        foreach (var prefab in simpleProjectPrefabsList)
        {
            if (addedFiles != null && addedFiles.Contains(prefab.ElementID))
                prefab.SetMoveMode(state, true);
            else
                prefab.SetMoveMode(state, false);
        }
    }

    /// <summary>
    /// Show projects from the ID list and hide the rest
    /// </summary>
    /// <param name="projectList"></param>
    public void ShowProjectsByIdList(List<int> projectList)
    {
        // The loop runs over projects, not tiles. IDs in projectList that match no project are
        // ignored.
        foreach (var project in galleryProjectsList.galleryFilesList)
        {
            if (projectList.Contains(project.projectID))
            {
                ShowProjectByID(project.projectID);
            }
            else
            {
                HideProjectByID(project.projectID);
            }
        }
    }

    /// <summary>
    /// Hide project in gallery
    /// </summary>
    /// <param name="projectID"></param>
    public void HideProjectByID(int projectID)
    {
        var defaultProject = defaultProjectPrefabsList.Find(x => x.ElementID == projectID);

        if (defaultProject != null)
        {
            defaultProject.gameObject.SetActive(false);
        }

        var simpleProject = simpleProjectPrefabsList.Find(x => x.ElementID == projectID);

        if (simpleProject != null)
        {
            simpleProject.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Show project in gallery
    /// </summary>
    /// <param name="projectID"></param>
    public void ShowProjectByID(int projectID)
    {
        var defaultProject = defaultProjectPrefabsList.Find(x => x.ElementID == projectID);

        if (defaultProject != null)
        {
            defaultProject.gameObject.SetActive(true);
        }

        var simpleProject = simpleProjectPrefabsList.Find(x => x.ElementID == projectID);

        if (simpleProject != null)
        {
            simpleProject.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Hide all project except root and folder
    /// </summary>
    public void ShowRootAndFolderPrejects(int folderID = -1)
    {
        // Gathers the IDs held by every folder except folderID. Those projects are hidden, while
        // root projects and the projects of folderID are shown. With the default -1, only a folder
        // whose ID is -1 is left out.
        var projectIDInFolder = new List<int>();
        var foldersData = FoldersManager.Instance.GetFoldersInfo();

        foreach (var gf in foldersData.galleryFolderList)
        {
            if (gf.folderID != folderID && gf.filesIDs.Count > 0)
                projectIDInFolder.AddRange(gf.filesIDs);
        }

        foreach (var gf in galleryProjectsList.galleryFilesList)
        {
            if (projectIDInFolder.Contains(gf.projectID))
                HideProjectByID(gf.projectID);
            else
                ShowProjectByID(gf.projectID);
        }
    }

    /// <summary>
    /// Sort projects by name
    /// </summary>
    public void SortByName()
    {
        // String.CompareTo compares names in a culture-sensitive way. List.Sort is not stable, so
        // projects with equal names may swap places.
        galleryProjectsList.galleryFilesList.Sort((GalleryFile gfFirst, GalleryFile gfSecond) => { return gfFirst.projectName.CompareTo(gfSecond.projectName); });

        ApplySort();
    }

    /// <summary>
    /// Sort projects by date
    /// </summary>
    public void SortByDate()
    {
        // Creation times are compared as ascending ticks, so the oldest project comes first.
        galleryProjectsList.galleryFilesList.Sort((GalleryFile gfFirst, GalleryFile gfSecond) => 
        { return gfFirst.createTime.CompareTo(gfSecond.createTime); });

        ApplySort();
    }

    /// <summary>
    /// Apply sort to prefabs
    /// </summary>
    private void ApplySort()
    {
        // Each tile's sibling index is set to its project's position in the sorted list. Indices
        // are assigned in list order, so the last call leaves the tiles in list order. IndexOf
        // rescans the list for every project.
        foreach (var projectFile in galleryProjectsList.galleryFilesList)
        {
            var defaultPrefab = defaultProjectPrefabsList.Find(x => x.ElementID == projectFile.projectID);

            if (defaultPrefab != null)
            {
                defaultPrefab.transform.SetSiblingIndex(galleryProjectsList.galleryFilesList.IndexOf(projectFile));
            }

            var simplePrefab = simpleProjectPrefabsList.Find(x => x.ElementID == projectFile.projectID);

            if (simplePrefab != null)
            {
                simplePrefab.transform.SetSiblingIndex(galleryProjectsList.galleryFilesList.IndexOf(projectFile));
            }
        }
    }

    /// <summary>
    /// Update file name for project by ID
    /// </summary>
    /// <param name="projectName"></param>
    /// <param name="projectID"></param>
    public void UpdateProjectFileNameByID(string projectName, int projectID)
    {
        // As in removal, each missing piece is only logged, and the remaining pieces are still
        // renamed.
        var projectFile = galleryProjectsList.galleryFilesList.Find(x => x.projectID == projectID);

        if (projectFile == null)
        {
            Debug.Log("You try remove not exist project file.");
        }
        else
        {
            projectFile.projectName = projectName;
        }

        var projectPrefab = defaultProjectPrefabsList.Find(x => x.ElementID == projectID);
        if (projectPrefab == null)
        {
            Debug.Log("You try remove not exist project prefab.");
        }
        else
        {
            projectPrefab.RenameElement(projectName);
        }

        var projectSimplePrefab = simpleProjectPrefabsList.Find(x => x.ElementID == projectID);
        if (projectSimplePrefab == null)
        {
            Debug.Log("You try remove not exist project simple prefab.");
        }
        else
        {
            projectSimplePrefab.RenameElement(projectName);
            // The simple tile also displays the creation time, which is refreshed together with
            // the name.
            projectSimplePrefab.SetCreationTime(projectFile.createTime);
        }
    }

    /// <summary>
    /// Update move state of the default sort prefab
    /// </summary>
    /// <param name="elementID"></param>
    public void UpdateSimplePrefabsMoveState(int elementID)
    {
        // The implicit Unity bool conversion skips a tile that is missing or has been destroyed.
        var simpleProjectPrefab = simpleProjectPrefabsList.Find(x => x.ElementID == elementID);

        if (simpleProjectPrefab)
        {
            simpleProjectPrefab.ChangeMoveState();
        }
    }

    /// <summary>
    /// Update move state of the alternative sort prefab
    /// </summary>
    /// <param name="elementID"></param>
    public void UpdateDefaultPrefabsMoveState(int elementID)
    {
        var projectPrefab = defaultProjectPrefabsList.Find(x => x.ElementID == elementID);

        if (projectPrefab)
        {
            projectPrefab.ChangeMoveState();
        }
    }

    /// <summary>
    /// Each call adds one more listener, and each listener runs AddNewProject on every create
    /// event.
    /// </summary>
    public void InitCreateProjectEvent()
    {
        createProjectWindow.OnCreateEvent.AddListener(AddNewProject);
    }

    public int GetProjectsCount()
    {
        // Counts list entries, not visible tiles.
        return galleryProjectsList.galleryFilesList.Count;
    }

    private void OnDestroy()
    {
        //Clear all components
        foreach (var x in defaultProjectPrefabsList)
        {
            // Unity's overloaded null check skips tiles that were already destroyed, for example
            // together with their parent.
            if (x != null && x.gameObject != null)
            {
                Destroy(x.gameObject);
            }
        }

        defaultProjectPrefabsList.Clear();

        foreach (var x in simpleProjectPrefabsList)
        {
            if (x != null && x.gameObject != null)
            {
                Destroy(x.gameObject);
            }
        }

        simpleProjectPrefabsList.Clear();
        instance = null;
    }
}
