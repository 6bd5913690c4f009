// The working region's file menu: Save (and Ctrl+S), Save As, Rename, and New project through the
// create window, whose event WorkingRegion joins to ProjectManager.AddNewProject.
using Torsatra;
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
        Set(menu, "createNewProjectPanel", window.gameObject);
        Set(menu, "saveAsPanel", saveAs.gameObject);
        Set(menu, "renameProjectPanel", rename.gameObject);
        Set(menu, "shortcutsPanel", Object.FindObjectOfType<ShortcutsPanel>()?.gameObject ?? Get<GameObject>(menu, "shortcutsPanel"));
        Set(menu, "fileToggle", Child(canvas, "FileToggle").AddComponent<Toggle>()).onValueChanged.AddPersistentListener(menu.ShowHidePanel);
        Button(menuObject, "NewProject", menu.NewProject);
        Button(menuObject, "Save", menu.Save);
        Button(menuObject, "SaveAs", menu.SaveAs);
        Button(menuObject, "Rename", menu.RenameProject);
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
