/*
 * Shows export progress in a panel with a status text and a slider, reached through a static
 * Instance that Awake sets and OnDestroy clears. Showing resets the text to "Start Export" and the
 * slider to 0 before it activates the panel. After that, SetProgressInfo and SetProgress update
 * the panel.
 */
using PicAnimate.WorkingRegion;
using UnityEngine;
using UnityEngine.UI;

public class ExportProgressBarPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject exportProgressBarPanel;
    [SerializeField]
    private Text exportStatusText;
    [SerializeField]
    private Slider exportProgressSlider;

    /// <summary>
    /// Holds the last instance to run Awake; it is null after that instance is destroyed.
    /// </summary>
    public static ExportProgressBarPanel Instance;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        ResetExportProgress();
    }
    public void ShowExportProgressBar()
    {
        ResetExportProgress();
        exportProgressBarPanel.SetActive(true);
    }

    public void HideExportProgressBar()
    {
        exportProgressBarPanel.SetActive(false);
    }

    public void SetProgressInfo(string progressInfo)
    {
        exportStatusText.text = progressInfo;
    }

    public void SetProgress(float progressValue)
    {
        exportProgressSlider.value = progressValue;
    }

    private void ResetExportProgress()
    {
        exportStatusText.text = "Start Export";
        exportProgressSlider.value = 0;
    }

    private void OnDestroy()
    {
        Instance = null;
    }
}
