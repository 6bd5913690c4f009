// The working region's file menu: Projects (through the save alert when there are changes), Save
// (and Ctrl+S), Save As, Rename, Export As (the export panel), Watermark (the watermark menu's toggle),
// and New project through the create window, whose event WorkingRegion joins to
// ProjectManager.AddNewProject.
using System.Linq;
using Torsatra;
using Torsatra.WorkingRegion;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void BuildFileMenu(GameObject canvas)
    {
        var workingRegion = Object.FindObjectOfType<WorkingRegion>();
        var window = Get<CreateGalleryProjectWindow>(workingRegion, "createProjectWindow");
        CreateWindowButtons(window);
        workingRegion.InitCreateProjectEvent();

        // The save alert: save and leave, leave without saving, or stay.
        var alert = Get<GameObject>(workingRegion, "saveAlertWindow");
        Label(alert, "Text", "Save changes to the project?");
        Button(alert, "Save", workingRegion.SaveAndCloseProject);
        Button(alert, "DontSave", workingRegion.ExitOrBackToProjectGallery);
        Button(alert, "Cancel", () => alert.SetActive(false)).onClick.AddPersistentListener(workingRegion.ResetShowAlertState);

        var saveAs = Child(canvas, "SaveAs", false).AddComponent<SaveAs>();
        Button(saveAs.gameObject, "Save", saveAs.SaveProjectCopy);
        Button(saveAs.gameObject, "Cancel", () => saveAs.gameObject.SetActive(false));
        Get<GameObject>(saveAs, "errorMessage").SetActive(false);
        var rename = Child(canvas, "RenamePanel", false).AddComponent<RenamePanel>();
        Button(rename.gameObject, "Rename", rename.RenameProject);
        Button(rename.gameObject, "Cancel", () => rename.gameObject.SetActive(false));
        Get<GameObject>(rename, "errorMessage").SetActive(false);

        var menuObject = Child(canvas, "FileMenu", false);
        var menu = menuObject.AddComponent<FileMenu>();
        Replace(menu, "createNewProjectPanel", window.gameObject);
        Replace(menu, "saveAsPanel", saveAs.gameObject);
        Replace(menu, "renameProjectPanel", rename.gameObject);
        // The stand-in filled the export panel's field with the scene's one already.
        Set(menu, "exportPanel", canvas.GetComponentInChildren<ExportPanel>(true));
        Replace(menu, "shortcutsPanel", canvas.GetComponentInChildren<ShortcutsPanel>(true).gameObject);
        var fileToggle = Replace(menu, "fileToggle", Child(canvas, "FileToggle").AddComponent<Toggle>());
        fileToggle.onValueChanged.AddPersistentListener(menu.ShowHidePanel);
        // The file menu is one of the top menus: opening it closes the tool panels.
        fileToggle.group = Get<ToggleGroup>(ToggleController.Instance, "topAndBottomMenuToggles");
        fileToggle.onValueChanged.AddPersistentListener(ToggleController.Instance.SetFileToggleState);
        Button(menuObject, "Projects", menu.GoToProjects).onClick.AddPersistentListener(workingRegion.CheckProject);
        Button(menuObject, "NewProject", menu.NewProject);
        Button(menuObject, "Save", menu.Save);
        Button(menuObject, "SaveAs", menu.SaveAs);
        Button(menuObject, "Rename", menu.RenameProject);
        Button(menuObject, "ExportAs", menu.ExportAs);
        Button(menuObject, "Watermark", menu.OnWatermart).onClick.AddPersistentListener(() => canvas.GetComponentsInChildren<Toggle>(true).First(t => t.name == "WatermarkToggle").isOn = true);
        Button(menuObject, "Shortcuts", menu.Shortcuts);

        // The hot keys' buttons: Ctrl+S saves, Shift+N opens the create window.
        var hotKeys = Object.FindObjectOfType<WorkingRegionHotKeys>();
        if (hotKeys != null)
        {
            Get<Button>(hotKeys, "saveButton").onClick.AddPersistentListener(menu.Save);
            Get<Button>(hotKeys, "newProjectButton").onClick.AddPersistentListener(menu.NewProject);
        }
    }
}
