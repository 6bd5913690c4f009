/*
 * Rename dialog. While it is open, hot keys are blocked, and the field is prefilled and focused
 * with the current project name. RenameProject trims the entry and shows an error if the result is
 * empty; otherwise it closes the dialog and renames the project through ProjectManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class RenamePanel : MonoBehaviour
{
    [Header("Old Name Label")]
    [SerializeField]
    Text projectNameLabel;
    [Header("Error Message")]
    [SerializeField]
    GameObject errorMessage;
    [Header("New Project Name InputField")]
    [SerializeField]
    InputField newProjectName;
    [Header("Custom Placeholder")]
    [SerializeField]
    CustomPlaceholder customPlaceholder;

    public void OnEnable ()
    {
        WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = true;
        // The old name is shown wrapped in double quotes.
        projectNameLabel.text = "\"" + ProjectManager.Instance.GetProjectName () + "\"";
        newProjectName.text = ProjectManager.Instance.GetProjectName ();
        customPlaceholder.HidePlaceholder ();
        newProjectName.Select ();
        errorMessage.SetActive (false);
    }

    public void OnDisable ()
    {
        WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = false;
    }

    public void RenameProject ()
    {
        // The trimmed text is written back to the field, so an entry of only spaces becomes empty
        // and shows the error.
        newProjectName.text = newProjectName.text.Trim ();

        if (string.IsNullOrEmpty (newProjectName.text))
            errorMessage.SetActive (true);
        else
        {
            // The dialog is closed before the rename, so OnDisable re-enables hot keys before
            // ProjectManager.RenameProject runs.
            this.gameObject.SetActive (false);
            ProjectManager.Instance.RenameProject (newProjectName.text);
        }
    }
}
