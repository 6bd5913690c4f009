using System;
using System.IO;
using SFB;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window for a new project: an image, picked from disk or taken from a sample project, and a name.
/// Create checks both and raises OnCreateEvent with the new GalleryFile; its listeners
/// (ProjectsManager or ProjectManager AddNewProject) give it an id and copy the image.
/// </summary>
public class CreateGalleryProjectWindow : MonoBehaviour
{
    private const int MIN_IMAGE_SIDE_SIZE = 128;
    private const string SAMPLE_IMAGE_FILE_NAME = "SampleProject.png";

    /// <summary>
    /// The formats Texture2D.LoadImage reads.
    /// </summary>
    private static readonly string[] IMAGE_EXTENSIONS = { "png", "jpg", "jpeg" };

    [Header("Project Name")]
    [SerializeField]
    private InputField projectNameInputField;

    [Header("Image Preview")]
    [SerializeField]
    private RawImage previewImage;

    [Header("Message")]
    [SerializeField]
    private Text messageText;

    public CreateProjectEvent OnCreateEvent = new CreateProjectEvent();

    /// <summary>
    /// Set only for an image that passed every check; the thumbnail is made from it.
    /// </summary>
    private string texturePath;
    private Texture2D projectTexture;

    /// <summary>
    /// Every opening starts empty. Hot keys are off while the window is open, so typing a name
    /// does not trigger them; OnDisable turns them back on.
    /// </summary>
    public void OnEnable()
    {
        WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = true;
        ClearImage();
        projectNameInputField.text = string.Empty;
        messageText.gameObject.SetActive(false);
    }

    public void OnDisable()
    {
        WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = false;
    }

    /// <summary>
    /// Opens the file dialog in the folder of the last opened image. A cancelled dialog keeps the
    /// current choice.
    /// </summary>
    public void OnBrowseButtonClick()
    {
        ExtensionFilter[] extensions = new[]
        {
            new ExtensionFilter("Image Files (.png, .jpg)", IMAGE_EXTENSIONS)
        };

        string lastPath = PlayerPrefs.GetString(Constants.LAST_OPENED_IMAGE_PATH_KEY, string.Empty);
        string[] paths = StandaloneFileBrowser.OpenFilePanel("Open Image", lastPath, extensions, false);

        if (paths == null || paths.Length == 0 || string.IsNullOrEmpty(paths[0]))
        {
            return;
        }

        string path = paths[0].Replace("file://", string.Empty);
        PlayerPrefs.SetString(Constants.LAST_OPENED_IMAGE_PATH_KEY, Path.GetDirectoryName(path));

        SelectImage(path);
    }

    /// <summary>
    /// Listener of DefaultGalleryProject's OnProjectSelect. The sample's texture is written to a
    /// file in the temporary cache, since the project needs an image file to copy, and the
    /// sample's name becomes the project name.
    /// </summary>
    public void OnSampleProjectSelect(string projectName, Texture2D texture)
    {
        Directory.CreateDirectory(Application.temporaryCachePath);
        string path = Path.Combine(Application.temporaryCachePath, SAMPLE_IMAGE_FILE_NAME);
        File.WriteAllBytes(path, texture.EncodeToPNG());

        SelectImage(path);
        projectNameInputField.text = projectName;
    }

    /// <summary>
    /// The trimmed name is written back, so a name of only spaces counts as empty. The window
    /// closes after the event has been raised.
    /// </summary>
    public void OnCreateButtonClick()
    {
        projectNameInputField.text = projectNameInputField.text.Trim();

        if (string.IsNullOrEmpty(texturePath))
        {
            ShowMessage(Constants.FILE_NOT_SELECTED_MESSAGE);
        }
        else if (!File.Exists(texturePath))
        {
            ShowMessage(Constants.FILE_NOT_EXSIST_MESSAGE);
        }
        else if (string.IsNullOrEmpty(projectNameInputField.text))
        {
            ShowMessage(Constants.CREATE_PROJECT_EMPTY_NAME);
        }
        else
        {
            GalleryFile galleryFile = new GalleryFile();
            galleryFile.projectName = projectNameInputField.text;
            galleryFile.texturePath = texturePath;
            galleryFile.projectTexture = projectTexture;

            OnCreateEvent.Invoke(galleryFile);
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Checks the file, its type, that it decodes, and its size, in that order; the first failure
    /// is shown and leaves no image chosen. A good image gets a thumbnail whose longer side is
    /// PREVIEW_TEXTURE_SIDE_SIZE.
    /// </summary>
    private void SelectImage(string path)
    {
        ClearImage();

        if (!File.Exists(path))
        {
            ShowMessage(Constants.FILE_NOT_EXSIST_MESSAGE);
            return;
        }

        string extension = Path.GetExtension(path).TrimStart('.').ToLowerInvariant();
        if (Array.IndexOf(IMAGE_EXTENSIONS, extension) < 0)
        {
            ShowMessage(Constants.FILE_INCORRECT_FILE_TYPE);
            return;
        }

        Texture2D texture = new Texture2D(2, 2);
        if (!texture.LoadImage(File.ReadAllBytes(path)))
        {
            ShowMessage(Constants.FILE_NOT_EXSIST_MESSAGE);
            return;
        }

        if (texture.width < MIN_IMAGE_SIDE_SIZE || texture.height < MIN_IMAGE_SIDE_SIZE)
        {
            ShowMessage(Constants.FILE_INCORRECT_FILE_SIZE);
            return;
        }

        // For example, 1000x500 gives a 170x85 thumbnail.
        float scale = (float)Constants.PREVIEW_TEXTURE_SIDE_SIZE / Mathf.Max(texture.width, texture.height);
        int thumbnailWidth = Mathf.Max(1, Mathf.RoundToInt(texture.width * scale));
        int thumbnailHeight = Mathf.Max(1, Mathf.RoundToInt(texture.height * scale));

        texturePath = path;
        projectTexture = TextureScaler.scaled(texture, thumbnailWidth, thumbnailHeight, FilterMode.Trilinear);
        previewImage.texture = projectTexture;
        messageText.gameObject.SetActive(false);
    }

    private void ClearImage()
    {
        texturePath = null;
        projectTexture = null;
        previewImage.texture = null;
    }

    private void ShowMessage(string message)
    {
        messageText.text = message;
        messageText.gameObject.SetActive(true);
    }
}
