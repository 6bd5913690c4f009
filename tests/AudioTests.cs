using System;
using System.IO;
using System.Linq;
using SFB;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AudioTests : WorkingRegionTest
{
    /// <summary>Writes a mono 16-bit WAV of a 440 Hz tone.</summary>
    private string WriteTone(string name, float seconds)
    {
        string path = Path.Combine(DataPath, name);
        int rate = 8000, samples = (int)(rate * seconds);
        using (var writer = new BinaryWriter(File.Create(path)))
        {
            writer.Write("RIFF".ToCharArray()); writer.Write(36 + samples * 2); writer.Write("WAVEfmt ".ToCharArray());
            writer.Write(16); writer.Write((short)1); writer.Write((short)1); writer.Write(rate); writer.Write(rate * 2);
            writer.Write((short)2); writer.Write((short)16); writer.Write("data".ToCharArray()); writer.Write(samples * 2);
            for (int i = 0; i < samples; i++) writer.Write((short)(8000 * Math.Sin(2 * Math.PI * 440 * i / rate)));
        }
        return path;
    }

    private static MusicElement[] Rows() => UnityEngine.Object.FindObjectsOfType<MusicElement>();

    /// <summary>Browses a track, converts and lists it, then loads it into the export's audio choice.</summary>
    internal MusicElement AddTrack(float seconds)
    {
        StandaloneFileBrowser.QueueAnswer(WriteTone("tone.wav", seconds));
        AddAudioPanel.Instance.OnBrowseButton();
        Assert.True(Host.RunUntil(() => Rows().Length == 1 && Rows()[0].Information.duration > 0), string.Join("\n", errors) + Scenes.Get<Text>(AddAudioPanel.Instance, "errorMessageText").text);
        return Rows()[0];
    }

    [Fact]
    public void BrowsedTrackIsConvertedListedPreviewedChosenAndListedAgainOnOpening()
    {
        OpenProject();
        MusicElement row = AddTrack(1.5f);
        string ogg = Path.Combine(ProjectManager.Instance.GetProjectPath(), "Audio", "tone.ogg");
        Assert.True(File.Exists(ogg));
        Assert.Equal(1.5f, row.Information.duration, 1);
        Assert.Equal("1.5 sec", Scenes.Get<Text>(row, "musicTime").text);

        Scenes.Get<Toggle>(row, "playToggle").isOn = true;
        var source = Scenes.Get<AudioSource>(AudioController.Instance, "audioSource");
        Assert.True(source.isPlaying);
        Assert.Equal("tone", source.clip.name);

        Scenes.Get<Toggle>(row, "addAudioToProjectToggle").isOn = true;
        Assert.Same(row, AddAudioPanel.Instance.GetSelectedMusic());
        Assert.Equal("tone", ProjectManager.Instance.Data.addAudioData.audioName);
        ProjectManager.Instance.SaveProject();

        Host.LoadScene(Constants.WORKING_REGION);
        Assert.True(Host.RunUntil(() => Rows().Length == 1 && AddAudioPanel.Instance.GetSelectedMusic() != null, 300));
        Assert.Equal("tone", AddAudioPanel.Instance.GetSelectedMusic().GetAudioName());
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void UndoingTheChoiceKeepsTheTrackAndDeletingRemovesIt()
    {
        OpenProject();
        MusicElement row = AddTrack(1f);
        Scenes.Get<Toggle>(row, "addAudioToProjectToggle").isOn = true;

        UndoController.Instance.Undo();
        Host.RunFrames(2);
        Assert.Null(AddAudioPanel.Instance.GetSelectedMusic());
        Assert.True(File.Exists(row.PathToFile));
        Assert.Single(Rows());

        string path = row.PathToFile;
        AudioManager.Instance.RemoveIfExists(path);
        Host.RunFrames(2);
        Assert.False(File.Exists(path));
        Assert.Empty(Rows());
    }

    [Fact]
    public void AFileOfAnotherKindOrOneFfmpegCannotReadShowsAnError()
    {
        OpenProject();
        var text = Scenes.Get<Text>(AddAudioPanel.Instance, "errorMessageText");
        var panel = Scenes.Get<GameObject>(AddAudioPanel.Instance, "errorMessagePanel");
        string notes = Path.Combine(DataPath, "notes.txt");
        File.WriteAllText(notes, "not audio");
        StandaloneFileBrowser.QueueAnswer(notes);
        AddAudioPanel.Instance.OnBrowseButton();
        Assert.True(panel.activeSelf);
        Assert.Equal(Constants.ADD_AUDIO_PANEL_NOT_AUDIO_FILE, text.text);

        string broken = Path.Combine(DataPath, "broken.mp3");
        File.WriteAllText(broken, "not audio either");
        StandaloneFileBrowser.QueueAnswer(broken);
        AddAudioPanel.Instance.OnBrowseButton();
        Assert.True(Host.RunUntil(() => panel.activeSelf));
        Assert.Equal("The audio file can't be converted", text.text);
        Assert.Empty(Rows());
    }
}
