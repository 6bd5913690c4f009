/*
 * Tests the working region's add-audio panel: tracks browsed from disk are converted into ogg
 * files in the project's Audio folder, listed as rows, previewed, chosen for the project with undo
 * and redo, deleted, and listed again when the project opens. Conversion and folder scans finish
 * frames later, so the tests poll Host.RunUntil, with a longer limit wherever a file is converted.
 * The project, browsing, track files and row list come from the WorkingRegionTest base, and where
 * checked its errors list must stay empty.
 */
using System;
using System.IO;
using System.Linq;
using SFB;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class AudioTests : WorkingRegionTest
{
    [Fact]
    public void BrowsedTrackIsConvertedListedPreviewedChosenAndListedAgainOnOpening()
    {
        OpenProject();
        MusicElement row = AddTrack(1.5f);
        // The converted copy keeps the source's name with an ogg extension, under the open
        // project's Audio folder.
        string ogg = Path.Combine(ProjectManager.Instance.GetProjectPath(), "Audio", "tone.ogg");
        Assert.True(File.Exists(ogg));
        // The duration is compared to one decimal place; the row's time label shows the same value
        // in seconds.
        Assert.Equal(1.5f, row.Information.duration, 1);
        Assert.Equal("1.5 sec", Scenes.Get<Text>(row, "musicTime").text);

        // Switching on the row's play toggle plays the track at once on the AudioController's
        // source, with the clip named after the track.
        Scenes.Get<Toggle>(row, "playToggle").isOn = true;
        var source = Scenes.Get<AudioSource>(AudioController.Instance, "audioSource");
        Assert.True(source.isPlaying);
        Assert.Equal("tone", source.clip.name);

        // Choosing the track writes its name into the project data; saving then lets the reopened
        // scene restore the choice.
        Scenes.Get<Toggle>(row, "addAudioToProjectToggle").isOn = true;
        Assert.Same(row, AddAudioPanel.Instance.GetSelectedMusic());
        Assert.Equal("tone", ProjectManager.Instance.Data.addAudioData.audioName);
        ProjectManager.Instance.SaveProject();

        Host.LoadScene(Constants.WORKING_REGION);
        // Reloading the working region scans the Audio folder again; the wait ends once the one
        // row is listed and chosen again.
        Assert.True(Host.RunUntil(() => Rows().Length == 1 && AddAudioPanel.Instance.GetSelectedMusic() != null, 20000));
        Assert.Equal("tone", AddAudioPanel.Instance.GetSelectedMusic().GetAudioName());
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void UndoingTheChoiceKeepsTheTrackAndItsDeleteButtonRemovesIt()
    {
        OpenProject();
        // The panel starts closed; its toggle's first click opens it.
        var window = Scenes.Get<GameObject>(AddAudioPanel.Instance, "addAudioPanel");
        Assert.False(window.activeSelf);
        Scenes.Get<Toggle>(AddAudioPanel.Instance, "addAudioToggle").isOn = true;
        Assert.True(window.activeSelf);
        MusicElement row = AddTrack(1f);
        var choose = Scenes.Get<Toggle>(row, "addAudioToProjectToggle");
        // A click: the press takes the undo step, then the toggle turns on.
        choose.GetComponent<EventTrigger>().OnPointerDown(null);
        choose.isOn = true;

        // Undo removes only the choice: the converted file and its row stay, and redo chooses the
        // same row object again.
        UndoController.Instance.Undo();
        Host.RunFrames(2);
        Assert.Null(AddAudioPanel.Instance.GetSelectedMusic());
        Assert.False(choose.isOn);
        Assert.True(File.Exists(row.PathToFile));
        Assert.Single(Rows());
        UndoController.Instance.Redo();
        Host.RunFrames(2);
        Assert.Same(row, AddAudioPanel.Instance.GetSelectedMusic());
        Assert.Equal("tone", ProjectManager.Instance.Data.addAudioData.audioName);

        // Another track chosen over it: undo chooses the first again.
        Browse(WriteTone("other.wav", 1f));
        // A duration above zero shows that both rows have been read, not just listed.
        Assert.True(Host.RunUntil(() => Rows().Length == 2 && Rows().All(r => r.Information.duration > 0), 20000));
        // The choose toggle of the row that is not the first track.
        var other = Scenes.Get<Toggle>(Rows().Single(r => r != row), "addAudioToProjectToggle");
        other.GetComponent<EventTrigger>().OnPointerDown(null);
        other.isOn = true;
        UndoController.Instance.Undo();
        Host.RunFrames(2);
        // Undoing the choice of the second track chooses the first one again, rather than leaving
        // nothing chosen.
        Assert.Same(row, AddAudioPanel.Instance.GetSelectedMusic());

        string path = row.PathToFile;
        // Deleting the chosen track removes its file and row, clears the choice and leaves the
        // project's audio name empty; the other track stays.
        Click(row.gameObject, "Delete");
        Host.RunFrames(2);
        Assert.False(File.Exists(path));
        Assert.Single(Rows());
        Assert.Null(AddAudioPanel.Instance.GetSelectedMusic());
        Assert.Equal("", ProjectManager.Instance.Data.addAudioData.audioName);
    }

    [Fact]
    public void TheAudioPanelAndAToolPanelCloseEachOtherAndItsRowsCloseWithIt()
    {
        OpenProject();
        var crop = Find<CropToolPanel>();
        var cropWindow = Scenes.Get<GameObject>(crop, "cropToolPanel");
        var window = Scenes.Get<GameObject>(AddAudioPanel.Instance, "addAudioPanel");
        Scenes.Get<Toggle>(crop, "cropToolToggle").isOn = true;
        Assert.True(cropWindow.activeSelf);
        Scenes.Get<Toggle>(AddAudioPanel.Instance, "addAudioToggle").isOn = true;
        // The tuple checks both windows in one assert: opening the audio panel closed the crop
        // panel.
        Assert.Equal((false, true), (cropWindow.activeSelf, window.activeSelf));
        MusicElement row = AddTrack(1f);
        Assert.True(row.gameObject.activeInHierarchy);

        Scenes.Get<Toggle>(crop, "cropToolToggle").isOn = true;
        Assert.Equal((true, false), (cropWindow.activeSelf, window.activeSelf));
        // The row lies inside the closed panel, so it is inactive in the hierarchy.
        Assert.False(row.gameObject.activeInHierarchy);
    }

    [Fact]
    public void AFileOfAnotherKindOrOneFfmpegCannotReadShowsAnError()
    {
        OpenProject();
        var text = Scenes.Get<Text>(AddAudioPanel.Instance, "errorMessageText");
        // A text file is turned away by its extension straight away, with no frames run.
        string notes = Path.Combine(DataPath, "notes.txt");
        File.WriteAllText(notes, "not audio");
        Browse(notes);
        Assert.True(text.gameObject.activeInHierarchy);
        Assert.Equal(Constants.ADD_AUDIO_PANEL_NOT_AUDIO_FILE, text.text);
        // The file menu closes the window, and the message with it.
        OpenMenu();
        Assert.False(text.gameObject.activeInHierarchy);

        // An mp3 extension passes that check, so this file is rejected only when conversion fails,
        // frames later.
        string broken = Path.Combine(DataPath, "broken.mp3");
        File.WriteAllText(broken, "not audio either");
        Browse(broken);
        Assert.True(Host.RunUntil(() => text.gameObject.activeInHierarchy, 20000));
        Assert.Equal("The audio file can't be converted", text.text);
        // The failed file leaves no row.
        Assert.Empty(Rows());

        // An extension in capitals is audio too.
        Browse(WriteTone("LOUD.WAV", 1f));
        // The error text is the failure message, so a rejected upper-case file shows why.
        Assert.True(Host.RunUntil(() => Rows().Length == 1, 20000), text.text);
    }

    [Fact]
    public void ACorruptTrackInTheAudioFolderShowsAnErrorOnOpening()
    {
        // Project 1 is saved first, then an unreadable ogg file is put into its Audio folder
        // before the project opens.
        SaveProject(1, "Photo");
        File.WriteAllText(Path.Combine(ProjectFolder(1), "Audio", "broken.ogg"), "not audio");
        OpenProject();
        var indicator = Scenes.Get<GameObject>(AddAudioPanel.Instance, "loadingIndicator");
        // The loading indicator hides once the scan of the Audio folder ends.
        Assert.True(Host.RunUntil(() => !indicator.activeSelf, 200));
        Assert.True(Scenes.Get<GameObject>(AddAudioPanel.Instance, "errorMessagePanel").activeSelf);
        Assert.Empty(Rows());
    }

    [Fact]
    public void TracksWhoseNamesAgreeUpToADotStayApart()
    {
        OpenProject();
        // Both names agree up to the first dot, "01"; each must get its own row and keep its whole
        // name, less the extension.
        Browse(WriteTone("01. Intro.wav", 1f));
        Assert.True(Host.RunUntil(() => Rows().Length == 1, 20000));
        Browse(WriteTone("01. Theme.wav", 1f));
        Assert.True(Host.RunUntil(() => Rows().Length == 2, 20000));
        Assert.Equal(new[] { "01. Intro", "01. Theme" }, Rows().Select(r => r.GetAudioName()).OrderBy(n => n));
        // Deleting one of them must not take the other with it.
        Click(Rows().Single(r => r.GetAudioName() == "01. Intro").gameObject, "Delete");
        Host.RunFrames(2);
        Assert.Equal("01. Theme", Assert.Single(Rows()).GetAudioName());
    }
}
