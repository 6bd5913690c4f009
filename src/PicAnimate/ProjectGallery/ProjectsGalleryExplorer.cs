/*
 * Keeps the project gallery's state on disk and in the UI. On Start it restores the four sort and
 * view toggles from PlayerPrefs and rebuilds the gallery from the Projects folder under
 * Application.persistentDataPath, and on quit it writes each project's metadata and the folder
 * layout back. Every project has its own subdirectory named by HashSum.Md5Sum of "ProjectID_" plus
 * its ID, holding projectData.txt, the copied image, Thumbnail.png and an Audio folder. Saving,
 * loading and removal all derive that same folder name. Folders are kept together in
 * foldersInfo.dft and must load after the projects, because loading a folder hides the projects it
 * lists.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace PicAnimate.ProjectGallery
{
    public class ProjectsGalleryExplorer : MonoBehaviour
    {
        [Header("Folders Manager")]
        [SerializeField] private FoldersManager foldersManager;
        [Header("Projects Manager")]
        [SerializeField] private ProjectsManager projectsManager;
        [Header("NewProjectPlane")]
        [SerializeField] private GameObject newProjectPlane;

        [Header("Sort Toggles")]
        [SerializeField] private Toggle alphabetSortToggle;
        [SerializeField] private Toggle dateSortToggle;

        [Header("View Toggles")]
        [SerializeField] private Toggle imagesViewToggle;
        [SerializeField] private Toggle namesViewToggle;

        [Header("Default Sroll")]
        [SerializeField] private ScrollRect defaultScroolRect;

        [Header("Simple Scroll")]
        [SerializeField] private ScrollRect simpleScroolRect;

        [SerializeField] private RenameProjectFileWindow renameProjectWindow;

        public ScrollRect DefaultScroolRect
        {
            get
            {
                return defaultScroolRect;
            }
        }

        public ScrollRect SimpleScroolRect
        {
            get
            {
                return simpleScroolRect;
            }
        }

        #region Sorting previous state keys
        /// <summary>
        /// PlayerPrefs keys for the toggle states. OnDestroy stores each value as the bool.ToString
        /// text "True" or "False", and Start parses it back.
        /// </summary>
        private const string ALPHABET_SORT_KEY = "alphabet_sort_key";
        private const string DATE_SORT_KEY = "date_sort_key";
        private const string IMAGES_VIEW_KEY = "images_view_key";
        private const string NAMES_VIEW_KEY = "names_view_key";
        #endregion

        /// <summary>
        /// Set in Start and cleared in OnDestroy, so Instance is null before the first Start and
        /// after the explorer is destroyed.
        /// </summary>
        private static ProjectsGalleryExplorer instance;
        private string path = "/LocalSave.txt";
        public static ProjectsGalleryExplorer Instance
        {
            get
            {
                return instance;
            }
        }

        public void Start()
        {
            instance = this;

            bool state;

            // A key that was never saved yields an empty string, so TryParse fails and the toggle
            // keeps its inspector value. Setting isOn can raise the toggle's onValueChanged, so
            // the sort or view handlers may run here before Load.
            if (bool.TryParse(PlayerPrefs.GetString(ALPHABET_SORT_KEY), out state))
            {
                alphabetSortToggle.isOn = state;
            }

            if (bool.TryParse(PlayerPrefs.GetString(DATE_SORT_KEY), out state))
            {
                dateSortToggle.isOn = state;
            }

            if (bool.TryParse(PlayerPrefs.GetString(IMAGES_VIEW_KEY), out state))
            {
                imagesViewToggle.isOn = state;
            }

            if (bool.TryParse(PlayerPrefs.GetString(NAMES_VIEW_KEY), out state))
            {
                namesViewToggle.isOn = state;
            }

            path = Application.persistentDataPath + path;

            // Load runs after the toggles are restored, so its final sort follows the saved date
            // toggle.
            Load();
        }

        public void OnApplicationQuit()
        {
            Save();
        }

        /// <summary>
        /// Toggle states are written here rather than on quit, so they are kept whenever the
        /// gallery object is destroyed, as on a scene change.
        /// </summary>
        public void OnDestroy()
        {
            PlayerPrefs.SetString(ALPHABET_SORT_KEY, alphabetSortToggle.isOn.ToString());
            PlayerPrefs.SetString(DATE_SORT_KEY, dateSortToggle.isOn.ToString());

            PlayerPrefs.SetString(IMAGES_VIEW_KEY, imagesViewToggle.isOn.ToString());
            PlayerPrefs.SetString(NAMES_VIEW_KEY, namesViewToggle.isOn.ToString());

            instance = null;
        }

        #region Save/Load functions
        /// <summary>
        /// Writes every project's GalleryFile as projectData.txt into its hashed folder, then
        /// rewrites foldersInfo.dft. The Projects root is created when missing, but each project's
        /// own folder is not. It must already exist, as SaveProjectToDisk creates it, or opening
        /// the StreamWriter fails.
        /// </summary>
        public void Save()
        {
            //Save projects info

            if (!Directory.Exists(Application.persistentDataPath + "/Projects"))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/Projects");
            }

            GalleryProjectsLists galleryProjects = ProjectsManager.Instance.GetGalleryProjectList();

            foreach (GalleryFile galleryFile in galleryProjects.galleryFilesList)
            {
                string json = JsonUtility.ToJson(galleryFile, true);

                if (!string.IsNullOrEmpty(json))
                {
                    // Same folder name as SaveProjectToDisk builds. For projectID 7 the hashed
                    // input is "ProjectID_7".
                    string hashName = HashSum.Md5Sum("ProjectID_" + galleryFile.projectID);
                    string path = Application.persistentDataPath + "/Projects/" + hashName + "/projectData.txt";
                    StreamWriter writer = new StreamWriter(path);
                    writer.WriteLine(json);
                    writer.Flush();
                    writer.Close();
                }
                else
                {
                    Debug.LogError("Json string is empty!");
                }
            }

            GalleryFoldersInfo galleryFolders = foldersManager.GetFoldersInfo();

            // With no folders, the else branch writes the same file from a serialization of an
            // empty string instead of the folder info. If that text is non-empty, an earlier
            // folder list on disk is replaced.
            if (galleryFolders.galleryFolderList.Count > 0)
            {
                string json = JsonUtility.ToJson(galleryFolders, true);

                if (!string.IsNullOrEmpty(json))
                {
                    string path = Application.persistentDataPath + "/Projects/" + "foldersInfo.dft";
                    StreamWriter writer = new StreamWriter(path);
                    writer.WriteLine(json);
                    writer.Flush();
                    writer.Close();
                }
                else
                {
                    Debug.LogError("Json string is empty!");
                }
            }
            else
            {
                string json = JsonUtility.ToJson(string.Empty, true);

                if (!string.IsNullOrEmpty(json))
                {
                    string path = Application.persistentDataPath + "/Projects/" + "foldersInfo.dft";
                    StreamWriter writer = new StreamWriter(path);
                    writer.WriteLine(json);
                    writer.Flush();
                    writer.Close();
                }
                else
                {
                    Debug.LogError("Json string is empty!");
                }
            }
        }

        /// <summary>
        /// Rebuilds the gallery from disk in three steps: each project subdirectory becomes a
        /// project, the saved folders are recreated, and everything is sorted. Returns at once,
        /// leaving the gallery empty, when no Projects folder exists yet.
        /// </summary>
        public void Load()
        {
            if (!Directory.Exists(Application.persistentDataPath + "/Projects"))
            {
                return;
            }

            // Only directories are enumerated, so foldersInfo.dft, which sits in the same root, is
            // not taken for a project.
            string[] projectDirectories = Directory.GetDirectories(Application.persistentDataPath + "/Projects");

            foreach (string directory in projectDirectories)
            {
                GalleryFile galleryFile = LoadProjectFromDisk(directory);

                if (galleryFile != null)
                {
                    // A subdirectory whose projectData.txt is empty yields null and is skipped.
                    // One without that file still yields a default GalleryFile.
                    projectsManager.AddProject(galleryFile);
                }
            }

            string galleryInfoSavePath = Application.persistentDataPath + "/Projects/foldersInfo.dft";

            if (File.Exists(galleryInfoSavePath))
            {
                StreamReader reader = new StreamReader(galleryInfoSavePath);
                string json = reader.ReadToEnd();
                reader.Close();

                GalleryFoldersInfo galleryFolders = JsonUtility.FromJson<GalleryFoldersInfo>(json);

                // A folder file that does not parse into a list is ignored, and every project
                // stays visible.
                if (galleryFolders != null && galleryFolders.galleryFolderList != null)
                {
                    foreach (GalleryFolder galleryFolder in galleryFolders.galleryFolderList)
                    {
                        // All projects were added above, so hiding each listed ID takes it out of
                        // the top level before the folder holding it is created.
                        foreach (int id in galleryFolder.filesIDs)
                        {
                            ProjectsManager.Instance.HideProjectByID(id);
                        }

                        foldersManager.CreateFolder(galleryFolder);
                    }
                }
            }

            // The load ends sorted as the restored sort toggle says. The canvas update makes the
            // layout current in the same frame.
            if (dateSortToggle.isOn)
                ProjectsManager.Instance.SortByDate();
            else
                ProjectsManager.Instance.SortByName();
            Canvas.ForceUpdateCanvases();
        }
        #endregion

        public void Save(GalleryFile galleryFile)
        {
            SaveProjectToDisk(galleryFile);
        }

        /// <summary>
        /// Creates the hashed project folder with its Audio subfolder, copies the source image in
        /// as &lt;hash&gt;.png and writes projectTexture as Thumbnail.png. File.Copy without the
        /// overwrite flag throws when &lt;hash&gt;.png already exists, so this serves a project's
        /// first save.
        /// </summary>
        private void SaveProjectToDisk(GalleryFile galleryFile)
        {
            if (!Directory.Exists(Application.persistentDataPath + "/Projects"))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/Projects");
            }

            string hashName = HashSum.Md5Sum("ProjectID_" + galleryFile.projectID);
            string path = Application.persistentDataPath + "/Projects/" + hashName;

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            if (!Directory.Exists(path + "/Audio"))
            {
                Directory.CreateDirectory(path + "/Audio");
            }

            File.Copy(galleryFile.texturePath, path + "/" + hashName + ".png");
            // texturePath is repointed to the copy only after File.Copy returns, so it still names
            // the source image if the copy throws.
            galleryFile.texturePath = path + "/" + hashName + ".png";
            byte[] bytes = galleryFile.projectTexture.EncodeToPNG();
            File.WriteAllBytes(path + "/Thumbnail.png", bytes);
        }

        /// <summary>
        /// Rebuilds a GalleryFile from one project folder. Returns null for a missing folder or an
        /// empty projectData.txt.
        /// </summary>
        private GalleryFile LoadProjectFromDisk(string projectPath)
        {
            if (!Directory.Exists(projectPath))
            {
                Debug.LogError("Project did not exsist!");

                return null;
            }

            GalleryFile loadedFile = new GalleryFile();

            string folderName = new DirectoryInfo(projectPath).Name;

            // Without projectData.txt the default GalleryFile created above is kept, so its ID and
            // name are the type's defaults.
            if (File.Exists(projectPath + "/projectData.txt"))
            {
                StreamReader reader = new StreamReader(projectPath + "/projectData.txt");
                string json = reader.ReadToEnd();
                reader.Close();

                if (!string.IsNullOrEmpty(json))
                {
                    loadedFile = JsonUtility.FromJson<GalleryFile>(json);
                }
                else
                {
                    Debug.LogError("Json string is empty!");
                    return null;
                }

            }

            // The 2x2 size is only a placeholder, because LoadImage resizes the texture to the
            // PNG. With no Thumbnail.png the placeholder itself is used.
            Texture2D loadedTexture = new Texture2D(2, 2);

            string texPath = projectPath + "/Thumbnail.png";
            if (File.Exists(texPath))
            {
                var bytes = File.ReadAllBytes(texPath);
                loadedTexture.LoadImage(bytes);
            }

            loadedFile.projectTexture = loadedTexture;
            // The image path is rebuilt from the folder name to match the <hash>/<hash>.png layout
            // that SaveProjectToDisk writes, instead of using the path stored in the JSON.
            loadedFile.texturePath = projectPath + "/" + folderName + ".png";
            return loadedFile;
        }

        /// <summary>
        /// Deletes the project's hashed folder recursively, including its Audio files and
        /// thumbnail. A missing folder only logs a warning.
        /// </summary>
        public void RemoveProjectFromDisk(int projectID)
        {
            string hashName = HashSum.Md5Sum("ProjectID_" + projectID);
            string path = Application.persistentDataPath + "/Projects/" + hashName;

            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            else
            {
                Debug.LogWarning("Directory not exist");
            }
        }

        #region Context menu
        /// <summary>
        /// The rename window takes the same two arguments in the opposite order.
        /// </summary>
        public void ShowRenameWindow(int projectID, string projectName)
        {
            renameProjectWindow.ShowRenameWindow(projectName, projectID);
        }
        #endregion

        #region Sorting
        /// <summary>
        /// Sorts projects and folders together. It acts only when state is true, so a toggle
        /// switching off triggers no sort.
        /// </summary>
        public void SortByName(bool state)
        {
            if (state)
            {
                ProjectsManager.Instance.SortByName();
                FoldersManager.Instance.SortByName();
            }
        }

        public void SortByDate(bool state)
        {
            if (state)
            {
                ProjectsManager.Instance.SortByDate();
                FoldersManager.Instance.SortByDate();
            }
        }
        #endregion

        #region Change gallery state
        /// <summary>
        /// Shows newProjectPlane only when there are no projects and no folders. Otherwise it
        /// re-raises onValueChanged of whichever view toggle is on, images first, so the current
        /// view is applied again to the items now present. If neither toggle is on, nothing is
        /// re-applied.
        /// </summary>
        public void UpdateGalleryState()
        {
            int projectCount = projectsManager.GetProjectsCount();
            int folderCount = foldersManager.GetFoldersCount();

            if (projectCount + folderCount > 0)
            {
                newProjectPlane.SetActive(false);

                if (imagesViewToggle.isOn)
                {
                    imagesViewToggle.onValueChanged.Invoke(imagesViewToggle.isOn);
                }
                else if (namesViewToggle.isOn)
                {
                    namesViewToggle.onValueChanged.Invoke(namesViewToggle.isOn);
                }
            }
            else
            {
                newProjectPlane.SetActive(true);
            }
        }
        #endregion
    }
}
