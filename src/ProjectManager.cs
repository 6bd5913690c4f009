/*
 * Holds the one project open in the editor, created lazily through Instance, and moves it between
 * memory and its hashed folder under Application.persistentDataPath/Projects. SetGalleryFile opens
 * a project by loading its image, scaled down to Constants.MAXIMAL_SIDE_SIZE, and two separate
 * ProjectData copies. One copy is edited, and the other is kept as the last saved state, which
 * IsProjectChanged compares against. SaveProject writes the watermark, project info, gallery
 * metadata and the mask textures taken from LayersController, then refreshes the saved copy.
 * SaveAsProject and AddNewProject save the current project first, take lastFreeIndex as the new
 * ID, copy files into the new folder and reload the working region scene.
 */
using System;
using System.IO;
using UnityEngine;
using Torsatra.Watermark;

public class ProjectManager
{
    /// <summary>
    /// Null when no project is open. The name, texture and mask loaders fall back in that case, but
    /// SaveProject and every method that calls it need it set.
    /// </summary>
    private GalleryFile galleryFile;
    private Texture2D projectTexture;
    private SaveLoadProjectData saveLoadProjectData;
    private ProjectData projectData;
    private WorkingRegion workingRegion;
    private string projectPath = string.Empty;
    private bool needToSaveMasks = true;
    /// <summary>
    /// Baseline from the last save or load, kept as a separate object so edits to projectData do
    /// not change it.
    /// </summary>
    private ProjectData lastSavedProjectData;

    int undoControllerPointer;
    /// <summary>
    /// Next project ID to hand out. It is written from outside only through LastFreeIndex, and is
    /// advanced here when a project is added or saved as a copy.
    /// </summary>
    int lastFreeIndex;

    private static ProjectManager instance;

    /// <summary>
    /// The first assignment is replaced at once by the full defaults, whose sub-objects are
    /// allocated.
    /// </summary>
    public ProjectManager()
    {
        projectData = new ProjectData();
        lastSavedProjectData = new ProjectData();
        saveLoadProjectData = new SaveLoadProjectData();
        projectData = saveLoadProjectData.LoadDefaultProjectData();
    }

    public ProjectData Data
    {
        get
        {
            return projectData;
        }
        set
        {
            projectData = value;
        }
    }

    public int LastFreeIndex
    {
        set
        {
            lastFreeIndex = value;
        }
    }

    public static ProjectManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ProjectManager();
            }

            return instance;
        }
    }

    public void SetGalleryFile(GalleryFile file)
    {
        galleryFile = file;

        if (galleryFile != null)
        {
            LoadProjectTexture();

            string hashName = HashSum.Md5Sum("ProjectID_" + galleryFile.projectID);
            projectPath = Application.persistentDataPath + "/Projects/" + hashName;
            // Loaded twice on purpose. Each call deserializes a new object, so editing projectData
            // leaves lastSavedProjectData as the saved baseline.
            projectData = saveLoadProjectData.LoadProjectInfo(hashName);
            WatermarkManager.Singleton.LoadWatermarkData();
            lastSavedProjectData = saveLoadProjectData.LoadProjectInfo(hashName);
            undoControllerPointer = 0;
        }
        else
        {
            projectTexture = null;
        }
    }

    /// <summary>
    /// Reads the PNG at texturePath and, when either side exceeds M = Constants.MAXIMAL_SIDE_SIZE,
    /// scales it so the longer side is M and the aspect ratio is kept. A 4000x2000 image has ratio
    /// 2 and becomes M by round(M / 2). A 2000x4000 image has ratio 0.5 and becomes round(M * 0.5)
    /// by M.
    /// </summary>
    private void LoadProjectTexture()
    {
        var bytes = File.ReadAllBytes(galleryFile.texturePath);
        projectTexture = new Texture2D(2, 2);
        projectTexture.LoadImage(bytes);
        int textureWidth = projectTexture.width;
        int textureHeight = projectTexture.height;
        float ratio = textureWidth * 1.0f / textureHeight;

        if (textureWidth > Constants.MAXIMAL_SIDE_SIZE || textureHeight > Constants.MAXIMAL_SIDE_SIZE)
        {
            if (textureWidth > textureHeight)
            {
                TextureScaler.scale(projectTexture, Constants.MAXIMAL_SIDE_SIZE, Mathf.RoundToInt(Constants.MAXIMAL_SIDE_SIZE / ratio), FilterMode.Trilinear);

            }
            else
            {
                TextureScaler.scale(projectTexture, Mathf.RoundToInt(Constants.MAXIMAL_SIDE_SIZE * ratio), Constants.MAXIMAL_SIDE_SIZE, FilterMode.Trilinear);
            }
        }
    }

    public Texture2D GetProjectTexture()
    {
        if (galleryFile == null || projectTexture == null)
        {
            return null;
        }

        return projectTexture;
    }

    public string GetProjectName()
    {
        if (galleryFile != null)
        {
            return galleryFile.projectName;
        }
        else
        {
            return "EDITOR";
        }
    }

    public string GetProjectPath()
    {
        return projectPath;
    }

    public bool IsProjectChanged
    {
        get
        {
            // True when UndoController reports changes since the last save, or when the
            // pretty-printed JSON of the edited data differs from that of the baseline.
            string currentJson = JsonUtility.ToJson(projectData, true);
            string lastSavedJson = JsonUtility.ToJson(lastSavedProjectData, true);

            return UndoController.HasChangesAfterSave || !currentJson.Equals(lastSavedJson);
        }
    }

    //Save current project
    public void SaveProject()
    {
        // Dereferences galleryFile, so a project must be open. The watermark is written as
        // Watermark.png when a texture is set. Otherwise any existing file is deleted and the
        // watermark settings are reset before projectInfo.txt is written, so the two agree.
        string hashName = HashSum.Md5Sum("ProjectID_" + galleryFile.projectID);

        string savePath = Application.persistentDataPath + "/Projects/" + hashName + "/Watermark.png";

        if (projectData.watermarkData.WatermarkTexture != null)
        {
            byte[] watermarkTextureData = projectData.watermarkData.WatermarkTexture.EncodeToPNG();
            File.WriteAllBytes(savePath, watermarkTextureData);
        }
        else if (File.Exists(savePath))
        {
            File.Delete(savePath);
            projectData.watermarkData = new WatermarkSaveData();
        }

        saveLoadProjectData.SaveProjectInfo(hashName, projectData);

        string json = JsonUtility.ToJson(galleryFile, true);

        if (!string.IsNullOrEmpty(json))
        {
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

        // Masks are skipped for a single save, only after AddNewProject clears the flag. The flag
        // is set back right after.
        if (needToSaveMasks)
        {
            string targetPath = Path.Combine(Application.persistentDataPath + "/Projects", hashName);

            SaveMaskLines(targetPath);
            SaveHighlightMask(targetPath);
        }

        needToSaveMasks = true;

        // Resetting the undo counter and reloading the baseline from disk together make
        // IsProjectChanged false right after a save.
        UndoController.ResetChangesCounter();
        lastSavedProjectData = saveLoadProjectData.LoadProjectInfo(hashName);
    }

    /// <summary>
    /// Saves at once under the new name, then asks the scene's WorkingRegion, found once and
    /// cached, to refresh the name it shows.
    /// </summary>
    public void RenameProject(string newProjectName)
    {
        galleryFile.projectName = newProjectName;
        SaveProject();

        if (workingRegion == null)
        {
            workingRegion = GameObject.FindObjectOfType<WorkingRegion>();
        }
        workingRegion.gameObject.SendMessage("UpdateProjectName");
    }

    /// <summary>
    /// Copies the open project into a new folder under ID lastFreeIndex and continues under that
    /// ID. The first SaveProject stores the current state in the old folder. The thumbnail, image
    /// and Audio files are then copied. The second SaveProject writes data and masks under the new
    /// ID, because galleryFile.projectID has changed by then.
    /// </summary>
    public void SaveAsProject(string projectName)
    {
        SaveProject();
        // Create project directory
        string hashName = HashSum.Md5Sum("ProjectID_" + galleryFile.projectID);
        string sourceProjectPath = Application.persistentDataPath + "/Projects/" + hashName;
        string sourceTexturePath = Application.persistentDataPath + "/Projects/" + hashName + "/" + hashName + ".png";

        string newHashName = HashSum.Md5Sum("ProjectID_" + lastFreeIndex);
        string destinationProjectPath = Application.persistentDataPath + "/Projects/" + newHashName;
        string destinationTexturePath = Application.persistentDataPath + "/Projects/" + newHashName + "/" + newHashName + ".png";

        if (!Directory.Exists(destinationProjectPath))
        {
            Directory.CreateDirectory(destinationProjectPath);
        }

        // File.Copy without overwrite throws if the new folder already holds a thumbnail, as when
        // lastFreeIndex names an existing project.
        File.Copy(Application.persistentDataPath + "/Projects/" + hashName + "/Thumbnail.png", Application.persistentDataPath + "/Projects/" + newHashName + "/Thumbnail.png");

        File.Copy(sourceTexturePath, destinationTexturePath, true);

        galleryFile.projectID = lastFreeIndex++;
        galleryFile.projectName = projectName;
        galleryFile.textureName = newHashName;
        projectPath = destinationProjectPath;

        //duplicate audio files
        Directory.CreateDirectory(destinationProjectPath + "/Audio");

        string[] audioFiles = Directory.GetFiles(sourceProjectPath + "/Audio");
        foreach (string audioFile in audioFiles)
        {
            // The offset cuts the folder path plus the 7 characters of "/Audio/". It applies the
            // destination length to a source path, so it needs both hashed folder names to be
            // equal in length.
            string fileName = audioFile.Substring(destinationProjectPath.Length + 7);
            File.Copy(audioFile, System.IO.Path.Combine(destinationProjectPath + "/Audio/", fileName), true);
        }

        SaveProject();
        SaveMaskLines(destinationProjectPath);
        SaveHighlightMask(destinationProjectPath);

        //reload
        Loader.instance.LoadScene(Constants.WORKING_REGION);
    }

    private void SaveMaskLines(string projectPath)
    {
        byte[] bytes = LayersController.Instance.BackgroundLinesTexture.EncodeToPNG();
        File.WriteAllBytes(System.IO.Path.Combine(projectPath, "BackgroundLines.png"), bytes);

        bytes = LayersController.Instance.ForegroundLinesTexture.EncodeToPNG();
        File.WriteAllBytes(System.IO.Path.Combine(projectPath, "ForegroundLines.png"), bytes);
    }

    private void SaveHighlightMask(string projectPath)
    {
        byte[] bytes = LayersController.Instance.HighlightMaskTexture.EncodeToPNG();
        File.WriteAllBytes(System.IO.Path.Combine(projectPath, "HighlightMask.png"), bytes);
    }

    /// <summary>
    /// Fills the passed textures in place with LoadImage. A missing file, or no open project,
    /// leaves the matching texture unchanged.
    /// </summary>
    internal void LoadMaskLines(ref Texture2D backgroundLines, ref Texture2D foregroundLines)
    {
        if (galleryFile != null)
        {
            string hashName = HashSum.Md5Sum("ProjectID_" + galleryFile.projectID);
            string targetPath = Path.Combine(Application.persistentDataPath + "/Projects", hashName);

            byte[] FileData;
            string path;

            path = Path.Combine(targetPath, "BackgroundLines.png");
            if (File.Exists(path))
            {
                using (FileStream fileStream = File.OpenRead(path))
                {
                    FileData = new byte[fileStream.Length];
                    fileStream.Read(FileData, 0, (int)fileStream.Length);
                    fileStream.Close();
                }
                backgroundLines.LoadImage(FileData);
            }

            path = Path.Combine(targetPath, "ForegroundLines.png");
            if (File.Exists(path))
            {
                using (FileStream fileStream = File.OpenRead(path))
                {
                    FileData = new byte[fileStream.Length];
                    fileStream.Read(FileData, 0, (int)fileStream.Length);
                    fileStream.Close();
                }
                foregroundLines.LoadImage(FileData);
            }
        }
    }

    internal void LoadHighlightMask(ref Texture2D highlightMask)
    {
        if (galleryFile != null)
        {
            string hashName = HashSum.Md5Sum("ProjectID_" + galleryFile.projectID);
            string targetPath = Path.Combine(Application.persistentDataPath + "/Projects", hashName);

            byte[] FileData;
            string path;

            path = Path.Combine(targetPath, "HighlightMask.png");
            if (File.Exists(path))
            {
                using (FileStream fileStream = File.OpenRead(path))
                {
                    FileData = new byte[fileStream.Length];
                    fileStream.Read(FileData, 0, (int)fileStream.Length);
                    fileStream.Close();
                }
                highlightMask.LoadImage(FileData);
            }
        }
    }

    /// <summary>
    /// Saves the open project first, so a project must already be open. The new project gets the
    /// next free ID, a createTime in DateTime ticks, its own folder with Audio, a copy of its
    /// image, a thumbnail, and defaults for both the edited and the baseline data.
    /// </summary>
    public void AddNewProject(GalleryFile newProjectFile)
    {
        SaveProject();
        // Create project directory
        newProjectFile.projectID = lastFreeIndex;
        lastFreeIndex++;

        string newProjectHashName = HashSum.Md5Sum("ProjectID_" + newProjectFile.projectID);
        string newProjectPath = Path.Combine(Application.persistentDataPath + "/Projects", newProjectHashName);
        newProjectFile.textureName = newProjectHashName;
        newProjectFile.createTime = DateTime.Now.Ticks;

        Directory.CreateDirectory(newProjectPath);
        Directory.CreateDirectory(newProjectPath + "/Audio");

        File.Copy(newProjectFile.texturePath, newProjectPath + "/" + newProjectHashName + ".png");

        byte[] bytes = newProjectFile.projectTexture.EncodeToPNG();
        File.WriteAllBytes(newProjectPath + "/Thumbnail.png", bytes);

        galleryFile = newProjectFile;

        projectData = saveLoadProjectData.LoadDefaultProjectData();
        lastSavedProjectData = saveLoadProjectData.LoadDefaultProjectData();

        // Masks will not be saved when transition to working region. Because actual masks will be attached to the layers controller
        needToSaveMasks = false;

        // This save writes projectData.txt and projectInfo.txt for the new folder without masks.
        // SetGalleryFile then loads the image from texturePath and reloads both data copies from
        // disk.
        SaveProject();
        SetGalleryFile(newProjectFile);

        //reload
        Loader.instance.LoadScene(Constants.WORKING_REGION);
    }
}
