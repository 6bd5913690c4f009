/*
 * Shows the current project's name in a header and handles leaving the working region. If there
 * are unsaved changes, it opens a save alert; otherwise it goes back to the project gallery. An
 * application quit with unsaved changes is cancelled once so the alert can show. That also clears
 * showSaveAlertBeforeExit, so the next ExitOrBackToProjectGallery quits the application instead of
 * opening the gallery.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorkingRegion : MonoBehaviour
{
    /// <summary>
    /// Neither constant is used.
    /// </summary>
    const int MAX_ELEMENT_NAME = 23;
    const int CORRECTED_LENGTH = 20;

	[SerializeField]
	Text projectNameText;

    [SerializeField]
    GameObject saveAlertWindow;

    [Header("Create Project Window")]
    [SerializeField]
    CreateGalleryProjectWindow createProjectWindow;

    bool showSaveAlertBeforeExit = true;

    private void UpdateProjectName()
    {
        string onlyFolderName = ProjectManager.Instance.GetProjectName();

        // Passes the name, the label's current width and the label itself to TextUtils.GetString.
        TextUtils.GetString(onlyFolderName, projectNameText.rectTransform.rect.width, projectNameText);
    }

    public void OnEnable()
	{
        projectNameText.text = ProjectManager.Instance.GetProjectName();

        if (WindowSize.Instance != null)
        {
            // Removing the listener before adding it keeps a single subscription when OnEnable
            // runs more than once.
            WindowSize.Instance.OnScreenResolutionChanged.RemoveListener(UpdateProjectName);
            WindowSize.Instance.OnScreenResolutionChanged.AddListener(UpdateProjectName);
        }
        
        // The label first shows the full name, and UpdateProjectName runs 0.15 seconds later.
        Invoke("UpdateProjectName", 0.15f);

        showSaveAlertBeforeExit = true;
    }
    
    public void ExitOrBackToProjectGallery()
    {
        // This flag is false only after OnApplicationQuit cancelled a quit, so leaving from the
        // alert completes that quit.
        if (!showSaveAlertBeforeExit)
        {
            Application.Quit();
        }
        else
        {
            ProjectManager.Instance.SetGalleryFile(null);
            Loader.instance.LoadScene(Constants.PROJECT_GALERY);
        }
    }

    public void OnDestroy()
    {
        if(WindowSize.Instance != null)
        {
            WindowSize.Instance.OnScreenResolutionChanged.RemoveListener(UpdateProjectName);
        }
    }

    public void CheckProject()
    {
        if (ProjectManager.Instance.IsProjectChanged)
        {
            saveAlertWindow.SetActive(true);
        }
        else
        {
            ExitOrBackToProjectGallery();
        }
    }

    public void SaveAndCloseProject()
    {
        ProjectManager.Instance.SaveProject();
        ExitOrBackToProjectGallery();
    }

    public void InitCreateProjectEvent()
    {
        createProjectWindow.OnCreateEvent.AddListener(ProjectManager.Instance.AddNewProject);
    }

    public void OnApplicationQuit()
    {
        // The quit is cancelled only while the flag is true. Clearing the flag lets the next quit
        // attempt go through.
        if (showSaveAlertBeforeExit && ProjectManager.Instance.IsProjectChanged)
        {
            Application.CancelQuit();
            saveAlertWindow.SetActive(true);
            showSaveAlertBeforeExit = false;
        }
    }

    public void ResetShowAlertState()
    {
        // Restores the alert for the next exit attempt; OnEnable does the same.
        showSaveAlertBeforeExit = true;
    }
}
