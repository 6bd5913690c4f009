/*
 * Save-as dialog. While it is open, hot keys are blocked, and the field is prefilled with "Copy of
 * " plus the current project name, cut to 100 characters. On confirm, the name is trimmed; an
 * empty result shows the error, otherwise a copy is saved through ProjectManager and the dialog
 * closes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class SaveAs : MonoBehaviour
{
    [Header("InputField")]
    [SerializeField]
    InputField projectNameInputField;

    [Header("Custom Placeholder")]
    [SerializeField]
    CustomPlaceholder customPlaceholder;

    [Header("Error message")]
    [SerializeField]
    GameObject errorMessage;

    public void OnEnable ()
    {
        WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = true;
        projectNameInputField.text = "Copy of " + ProjectManager.Instance.GetProjectName ();
        customPlaceholder.HidePlaceholder ();
        // Example: a 95-character project name gives 103 characters with the prefix, of which the
        // first 100 are kept.
        if (projectNameInputField.text.Length > 100)
            projectNameInputField.text = projectNameInputField.text.Substring (0, 100);
        projectNameInputField.Select ();
        errorMessage.SetActive (false);
    }

    public void OnDisable ()
    {
        WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = false;
    }

    public void SaveProjectCopy ()
    {
        // Trimming writes back to the field, so an entry of only spaces becomes empty and shows
        // the error.
        projectNameInputField.text = projectNameInputField.text.Trim ();

        if (string.IsNullOrEmpty (projectNameInputField.text))
            errorMessage.SetActive (true);
        else
            SaveProjectAs (projectNameInputField.text);
    }

    void SaveProjectAs (string projectName)
    {
        ProjectManager.Instance.SaveAsProject (projectName);

        // Here the save runs before the dialog closes, so hot keys stay blocked until
        // SaveAsProject returns.
        this.gameObject.SetActive (false);
    }
}
