// The Pixabay parts of both scenes: the search window (PixabayWindow over SearchImageView, its filter
// panel, the cell prefab with its size options) and the settings panel's Pixabay button, which
// PixabayDeluxeUnlock shows only with product "446". The button sits in the new-project window
// (without one in the scene, on the canvas); a download is saved to the file the user picks, no more.
using System;
using System.Linq;
using Torsatra.Pixabay;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void BuildPixabay(GameObject canvas)
    {
        var pixabay = Child(canvas, "Pixabay", false);
        var window = pixabay.AddComponent<PixabayWindow>();
        var list = Get<GameObject>(window, "listView");
        var search = list.AddComponent<SearchImageView>();

        var filter = Get<GameObject>(search, "filterView");
        filter.AddComponent<ImageFilterView>();
        filter.SetActive(false);
        // The cells go into the content that the list's scroll view moves; the placeholder shows while
        // the list is empty.
        var scroll = Get<ScrollRect>(search, "scrollZone");
        scroll.content = Replace(search, "content", Child(scroll.gameObject, "Content").transform as RectTransform);
        Get<Text>(search, "placeholder").text = "No images to show";
        Set(search, "cellTemplate", PixabayCellPrefab());

        Button(list, "Search", search.SearchClick);
        Button(list, "Filters", () => filter.SetActive(!filter.activeSelf));
        Button(list, "ChangeKey", search.ChangeKeyClick);
        Button(list, "Login", search.OpenLoginLink);
        Button(pixabay, "Close", window.HideWindow);

        var owner = canvas.GetComponentsInChildren<CreateGalleryProjectWindow>(true).FirstOrDefault();
        var settings = Child(owner != null ? owner.gameObject : canvas, "PixabaySettings", false);
        var panel = settings.AddComponent<PixabaySettingsPanelView>();
        Set(panel, "searchImageWindow", pixabay);
        var unlock = settings.AddComponent<PixabayDeluxeUnlock>();
        var group = Get<GameObject>(unlock, "pixabayButtonGroup");
        group.SetActive(false);
        Button(group, "Pixabay", panel.DownloadImage);
        settings.SetActive(true);
    }

    /// <summary>A result cell: its thumbnail in a frame, and the action panel listing one button per size.</summary>
    private static GameObject PixabayCellPrefab()
    {
        var prefab = Host.Prefab("PixabayCell");
        var cell = prefab.AddComponent<PixabayCellView>();
        Set(cell, "libraryElementImage", Child(Child(prefab, "Frame"), "Image").AddComponent<RawImage>());

        // CellContext and CellContextOption are internal to the program.
        var actionPanel = Get<GameObject>(cell, "actionPanel");
        var context = actionPanel.AddComponent(Type.GetType("Torsatra.Pixabay.CellContext, App"));
        var option = Get<GameObject>(context, "optionTemplate");
        option.AddComponent(Type.GetType("Torsatra.Pixabay.CellContextOption, App"));
        option.SetActive(false);
        actionPanel.SetActive(false);
        return prefab;
    }
}
