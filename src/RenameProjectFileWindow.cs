/*
 * Shows a rename dialog prefilled with a project's current name and remembers the project's ID
 * while it is open. On confirm it trims the input and shows an error if the result is empty.
 * Otherwise it passes the new name to ProjectsManager and closes. Disabling the window resets the
 * ID to -1.
 */
using PicAnimate.ProjectGallery;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Window to rename project name
/// </summary>
public class RenameProjectFileWindow : MonoBehaviour
{
    [SerializeField] private Text projectNameLabel;
    [SerializeField] private InputField newProjectNameInputField;
    
    [Header("Custom Placeholder")]
    [SerializeField] private CustomPlaceholder customPlaceholder;

    [Header("Error Message")]
    [SerializeField] private GameObject errorMessage;

    /// <summary>
    /// Holds -1 while the window is closed. ShowRenameWindow sets it, and OnDisable clears it.
    /// </summary>
    private int projectID = -1;

    public void OnEnable()
    {
        errorMessage.SetActive(false);
    }

    public void OnDisable()
    {
        projectID = -1;
    }

    /// <summary>
    /// Show window
    /// </summary>
    /// <param name="projectName"></param>
    /// <param name="id"></param>
    public void ShowRenameWindow(string projectName, int id)
    {
		projectNameLabel.text = projectName;
		newProjectNameInputField.text = projectName;
        customPlaceholder.HidePlaceholder();

		projectID = id;
		gameObject.SetActive(true);
		// Focus moves to the input field one second after the window opens.
		Invoke(nameof(SelectInputField), 1f);
	}

    private void SelectInputField() 
    {
        newProjectNameInputField.Select();
    }

    /// <summary>
    /// Click method for update button
    /// </summary>
    public void OnUpdateButtonClick()
    {
        // The rename goes ahead only when ProjectsGalleryExplorer.Instance exists.
        if (ProjectsGalleryExplorer.Instance != null)
		{
			// The trimmed text is written back into the field. For example, "  Cat " becomes
			// "Cat", while "   " becomes empty and shows the error.
			newProjectNameInputField.text = newProjectNameInputField.text.Trim();

			if (string.IsNullOrEmpty(newProjectNameInputField.text))
				errorMessage.SetActive(true);
			else
			{
				ProjectsManager.Instance.UpdateProjectFileNameByID(newProjectNameInputField.text, projectID);
				gameObject.SetActive(false);
			}
		}
		else
		{
			Debug.LogError("ProjectsGalleryExplorer.Instance is null");
		}
	}
}
