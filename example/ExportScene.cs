// The working region's export and audio parts: the export panel (the fullest one, which the file
// menu opens), its progress bar and complete panel, the audio panel with its track rows, the audio
// source, and the Vidello upload.
using System.Collections.Generic;
using Torsatra.WorkingRegion;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void BuildExport(GameObject canvas)
    {
        // The file types, in the order of ExportFileType: the panel finds one by its dropdown index.
        var fileTypes = ScriptableObject.CreateInstance<ExportFileTypes>();
        fileTypes.FileTypes = new List<ExportFileTypeData>
        {
            new ExportFileTypeData { DisplayName = "MP4", FileType = ExportFileType.MP4, FileExtension = "mp4" },
            new ExportFileTypeData { DisplayName = "MOV", FileType = ExportFileType.MOV, FileExtension = "mov" },
            new ExportFileTypeData { DisplayName = "JPEG Sequence", FileType = ExportFileType.JPEG_SEQ, FileExtension = "zip" },
            new ExportFileTypeData { DisplayName = "PNG Sequence", FileType = ExportFileType.PNG_SEQ, FileExtension = "zip" },
            new ExportFileTypeData { DisplayName = "GIF", FileType = ExportFileType.GIF, FileExtension = "gif" },
            new ExportFileTypeData { DisplayName = "FLV", FileType = ExportFileType.FLV, FileExtension = "flv" },
        };

        // Built inactive so the serialized fields are set and wired before its Awake.
        var exportObject = Child(canvas, "ExportPanel", false);
        var export = exportObject.AddComponent<ExportPanel>();
        Set(export, "fileTypesContainer", fileTypes);
        var window = Get<GameObject>(export, "panel");
        window.SetActive(false);
        Into(window, export, "widthInput", "widthPxBack", "heightInput", "heightPxBack", "keepAspectRatio", "rotationDropdown", "horizontalFlipToggle", "verticalFlipToggle",
            "resolutionDropdown", "fileTypeDropdown", "frameRateDropdown", "codecDropdown", "animationLoopDurationText", "animationLoopDurationSlider",
            "animationLoopDurationMinText", "animationLoopDurationMaxText", "hintText", "exportButton");
        foreach (var input in new[] { Get<InputField>(export, "widthInput"), Get<InputField>(export, "heightInput") })
        {
            input.image = Child(input.gameObject, "Background").AddComponent<Image>();
        }
        Get<InputField>(export, "widthInput").onEndEdit.AddPersistentListener(export.OnEndEditWidth);
        Get<InputField>(export, "heightInput").onEndEdit.AddPersistentListener(export.OnEndEditHeight);
        Get<Toggle>(export, "keepAspectRatio").onValueChanged.AddPersistentListener(_ => export.OnAspectRatioToggle());
        Get<Dropdown>(export, "rotationDropdown").onValueChanged.AddPersistentListener(export.OnRotationOptionChanged);
        Get<Dropdown>(export, "fileTypeDropdown").onValueChanged.AddPersistentListener(export.OnFileTypeOptionChanged);
        Get<Dropdown>(export, "frameRateDropdown").onValueChanged.AddPersistentListener(export.OnFrameRateOptionChanged);
        Get<Dropdown>(export, "codecDropdown").onValueChanged.AddPersistentListener(export.OnCodecOptionChanged);
        var resolution = Get<Dropdown>(export, "resolutionDropdown");
        resolution.onValueChanged.AddPersistentListener(export.OnResolutionOptionChanged);
        resolution.onValueChanged.AddPersistentListener(export.UpdateFacebookExportSettings);
        Get<Slider>(export, "animationLoopDurationSlider").onValueChanged.AddPersistentListener(export.OnSliderValueChange);
        Get<GameObject>(export, "hintText").SetActive(false);
        Get<Button>(export, "exportButton").onClick.AddPersistentListener(export.OnExportImage);
        Button(window, "Close", () => export.ShowHideWindow(false));
        exportObject.SetActive(true);

        var progress = Child(canvas, "ExportProgressBar").AddComponent<ExportProgressBarPanel>();
        Get<GameObject>(progress, "exportProgressBarPanel").SetActive(false);
        Into(Get<GameObject>(progress, "exportProgressBarPanel"), progress, "exportStatusText", "exportProgressSlider");
        var complete = Child(canvas, "ExportComplete").AddComponent<ExportCompletePanel>();
        var completeWindow = Get<GameObject>(complete, "exportCompletePanel");
        completeWindow.SetActive(false);
        Into(completeWindow, complete, "videlloUploadButton");
        Button(completeWindow, "Close", complete.HideExportCompletePanel);

        // The audio: the manager and the source first, then the panel whose Start joins them.
        Child(canvas, "AudioManager").AddComponent<AudioManager>();
        Child(canvas, "AudioController").AddComponent<AudioController>();
        var audioObject = Child(canvas, "AddAudioPanel", false);
        var audio = audioObject.AddComponent<AddAudioPanel>();
        Set(audio, "musicFilePrefab", MusicElementPrefab());
        Get<Toggle>(audio, "addAudioToggle").onValueChanged.AddPersistentListener(audio.ShowHidePanel);
        // One of the working region's panels: opening it closes a tool panel, choosing a tool closes it.
        Get<Toggle>(audio, "addAudioToggle").group = Get<ToggleGroup>(ToggleController.Instance, "workingRegionPanelsToggles");
        Get<GameObject>(audio, "errorMessagePanel").SetActive(false);
        var audioWindow = Get<GameObject>(audio, "addAudioPanel");
        audioWindow.SetActive(false);
        Into(Get<GameObject>(audio, "errorMessagePanel"), audio, "errorMessageText");
        Into(audioWindow, audio, "musicFilesScrollContentTransform", "errorMessagePanel", "loadingIndicator");
        Button(audioWindow, "Browse", audio.OnBrowseButton);
        Button(audioWindow, "Close", audio.OnCloseAddAudionPanel);
        var playSelected = Child(audioWindow, "PlaySelected").AddComponent<Toggle>();
        playSelected.onValueChanged.AddPersistentListener(audio.PlaySelectedAudio);
        Get<ToggleGroup>(audio, "addAudioToProjectToggleGroup").allowSwitchOff = true;
        Get<ToggleGroup>(audio, "playAudioToggleGroup").allowSwitchOff = true;
        audioObject.SetActive(true);

        Child(canvas, "VidelloManager").AddComponent<VidelloManager>();
    }

    /// <summary>A track row: its play toggle previews, its add toggle chooses it for the export, its delete button removes it.</summary>
    private static GameObject MusicElementPrefab()
    {
        var prefab = Host.Prefab("MusicElement");
        var element = prefab.AddComponent<MusicElement>();
        Get<Toggle>(element, "playToggle").onValueChanged.AddPersistentListener(element.OnPlay);
        Get<Toggle>(element, "addAudioToProjectToggle").onValueChanged.AddPersistentListener(element.OnAddAudio);
        // A press on the add toggle takes the undo step before the choice changes.
        Trigger(Get<Toggle>(element, "addAudioToProjectToggle").gameObject, EventTriggerType.PointerDown, element.AddUndoEvent);
        Button(prefab, "Delete", element.RemoveAudio);
        return prefab;
    }
}
