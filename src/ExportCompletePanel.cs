/*
 * Shows and hides the export-complete panel through a public static Instance set in Awake; hiding
 * the panel also clears the shared IS_CAN_NOT_USE_HOT_KEYS flag.
 */
using UnityEngine;
using UnityEngine.Events;

public class ExportCompletePanel : MonoBehaviour
{
    [SerializeField] private GameObject exportCompletePanel;
    [SerializeField] private GameObject videlloUploadButton;

    public static ExportCompletePanel Instance;

    public void Awake()
    {
        Instance = this;
    }

    public void UpdateUploadVideoButtonState(int state)
    {
    }

    public void ShowExportCompletePanel()
    {
        exportCompletePanel.SetActive(true);
    }

    public void HideExportCompletePanel()
    {
        exportCompletePanel.SetActive(false);
        WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = false;
    }
}
