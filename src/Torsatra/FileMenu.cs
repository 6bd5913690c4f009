/*
 * Handles the File menu entries: each action opens its panel or runs its command, then closes the
 * menu by turning fileToggle off. Save goes through ProjectManager without opening a panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SFB;

namespace Torsatra
{
    public class FileMenu : MonoBehaviour
    {
        [Header("File Toggle")]
        [SerializeField]
        private Toggle fileToggle;
        [Header("Create New Project")]
        [SerializeField]
        private GameObject createNewProjectPanel;
        [Header("Save As Panel")]
        [SerializeField]
        private GameObject saveAsPanel;
        [Header("Rename Project panel")]
        [SerializeField]
        private GameObject renameProjectPanel;


        [Header("Export panel")]
        [SerializeField]
        private Torsatra.WorkingRegion.ExportPanel exportPanel;

        [Header("Shortcuts")]
        [SerializeField]
        private GameObject shortcutsPanel;

        public void ShowHidePanel(bool state)
        {
            gameObject.SetActive(state);
        }

        /// <summary>
        /// GoToProjects and OnWatermart only close the menu.
        /// </summary>
        public void GoToProjects()
        {
            fileToggle.isOn = false;
        }

        public void NewProject()
        {
            // The flag is set before the panel appears, so hotkeys stay blocked while the
            // new-project panel is open; this menu never clears it.
            WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = true;
            createNewProjectPanel.SetActive(true);
            fileToggle.isOn = false;
        }

        public void Save()
        {
            ProjectManager.Instance.SaveProject();
            fileToggle.isOn = false;
        }

        public void SaveAs()
        {
            saveAsPanel.SetActive(true);
            fileToggle.isOn = false;
        }

        public void RenameProject()
        {
            renameProjectPanel.SetActive(true);
            fileToggle.isOn = false;
        }

        /// <summary>
        /// Opens the export window through the panel's ShowHideWindow rather than SetActive.
        /// </summary>
        public void ExportAs()
        {
            exportPanel.ShowHideWindow(true);
            fileToggle.isOn = false;
        }

        public void Shortcuts()
        {
            shortcutsPanel.SetActive(true);
            fileToggle.isOn = false;
        }

        public void OnWatermart()
        {
            fileToggle.isOn = false;
        }
    }
}
