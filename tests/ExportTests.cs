/*
 * End-to-end tests of the export panel drive the scene the way a user would. A base class points
 * TMPDIR at the test's data folder and collects logged exceptions. Each test then opens a small
 * project, sets the panel's controls, queues the path the file picker will answer, and invokes the
 * export button. Results are checked by reading the written files with ffprobe, ffmpeg, the zip
 * reader and texture decoding. Asynchronous work is awaited by spinning the host with RunUntil,
 * and any collected exception fails a test even when the complete panel appears.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using SFB;
using Torsatra.WorkingRegion;
using UnityEngine.UI;
using UnityEngine;
using Xunit;

/// <summary>Opens a saved project with a real image in the working region. The export's fixed
/// temp paths (frames, final_audio.mp3) go to the test's own folder.</summary>
public abstract class WorkingRegionTest : SceneTest, IDisposable
{
    /// <summary>
    /// Read once when the type loads, so Dispose can put the process-wide variable back; if TMPDIR
    /// was unset this is null, and setting null removes the variable again.
    /// </summary>
    private static readonly string SystemTemp = Environment.GetEnvironmentVariable("TMPDIR");

    /// <summary>
    /// Holds the message of every log entry whose level is "Exception". Tests require it to stay
    /// empty, and export waits stop early as soon as it fills.
    /// </summary>
    protected readonly List<string> errors = new List<string>();

    /// <summary>
    /// Kept in a field so that Dispose unsubscribes the very same delegate instance; a new lambda
    /// would not match and the handler would stay attached.
    /// </summary>
    private readonly Action<string, string> log;

    protected WorkingRegionTest()
    {
        // CreateDirectory returns the existing folder if it is already there. Redirecting before
        // any export runs keeps every fixed temp name inside DataPath/tmp.
        Environment.SetEnvironmentVariable("TMPDIR", Directory.CreateDirectory(Path.Combine(DataPath, "tmp")).FullName);
        log = (level, message) => { if (level == "Exception") errors.Add(message); };
        Host.Logged += log;
    }

    /// <summary>
    /// Hides the base Dispose and re-implements IDisposable, so xUnit calls this one. The handler
    /// is removed first, which means nothing logged during the base teardown is collected.
    /// </summary>
    public new void Dispose()
    {
        Host.Logged -= log;
        Environment.SetEnvironmentVariable("TMPDIR", SystemTemp);
        base.Dispose();
    }

    /// <summary>A small 64x36 project, so that exports stay quick.</summary>
    protected new void OpenProject(int width = 64, int height = 36)
    {
        // Only the defaults change; explicit sizes such as 90x160 are passed straight through.
        base.OpenProject(width, height);
    }

    /// <summary>Writes a mono 16-bit WAV of a 440 Hz tone.</summary>
    protected string WriteTone(string name, float seconds)
    {
        // At 8000 Hz, one second gives 8000 samples, 16000 data bytes and a RIFF size of 36 +
        // 16000 = 16036.
        string path = Path.Combine(DataPath, name);
        int rate = 8000, samples = (int)(rate * seconds);
        using (var writer = new BinaryWriter(File.Create(path)))
        {
            writer.Write("RIFF".ToCharArray()); writer.Write(36 + samples * 2); writer.Write("WAVEfmt ".ToCharArray());
            // fmt chunk: 16 bytes long, PCM format 1, one channel, the sample rate, byte rate
            // rate*2 and block align 2 for mono 16-bit samples.
            writer.Write(16); writer.Write((short)1); writer.Write((short)1); writer.Write(rate); writer.Write(rate * 2);
            writer.Write((short)2); writer.Write((short)16); writer.Write("data".ToCharArray()); writer.Write(samples * 2);
            // Sample i is 8000·sin(2π·440·i/8000): a tone at about a quarter of the 16-bit range,
            // starting at zero.
            for (int i = 0; i < samples; i++) writer.Write((short)(8000 * Math.Sin(2 * Math.PI * 440 * i / rate)));
        }
        return path;
    }

    /// <summary>The audio panel's track rows, listed in its window whether open or closed.</summary>
    internal static MusicElement[] Rows() => AddAudioPanel.Instance.GetComponentsInChildren<MusicElement>(true);

    /// <summary>Opens the audio window with its toggle (on again if another menu closed it) and clicks its Browse button, which takes the file picked.</summary>
    protected static void Browse(string file)
    {
        Reopen(Scenes.Get<Toggle>(AddAudioPanel.Instance, "addAudioToggle"));
        // Queued before the click, so an answer is already waiting when Browse asks the picker for
        // a file.
        StandaloneFileBrowser.QueueAnswer(file);
        Click(Scenes.Get<GameObject>(AddAudioPanel.Instance, "addAudioPanel"), "Browse");
    }

    /// <summary>Browses a track, converts and lists it, then loads it into the export's audio choice.</summary>
    protected MusicElement AddTrack(float seconds)
    {
        Browse(WriteTone("tone.wav", seconds));
        // Conversion has finished once exactly one row exists and its duration is positive. The
        // wait gives up after 20000, and the message joins the logged exceptions with the panel's
        // error text.
        Assert.True(Host.RunUntil(() => Rows().Length == 1 && Rows()[0].Information.duration > 0, 20000), string.Join("\n", errors) + Scenes.Get<Text>(AddAudioPanel.Instance, "errorMessageText").text);
        return Rows()[0];
    }
}

public class ExportTests : WorkingRegionTest
{
    /// <summary>
    /// Looked up again on every access, so each use sees whatever export panel is in the scene at
    /// that moment.
    /// </summary>
    private ExportPanel Panel => UnityEngine.Object.FindObjectOfType<ExportPanel>();

    private static string Probe(string file, string entries)
    {
        // With csv=p=0 ffprobe prints one comma-separated line per stream and no section names.
        // Reading all output before WaitForExit keeps a full pipe from stalling the child process.
        var probe = Process.Start(new ProcessStartInfo("ffprobe", $"-v error -show_entries {entries} -of csv=p=0 \"{file}\"") { RedirectStandardOutput = true });
        string answer = probe.StandardOutput.ReadToEnd().Trim();
        probe.WaitForExit();
        return answer;
    }

    private T Field<T>(string name) => Scenes.Get<T>(Panel, name);

    /// <summary>Opens the panel from the file menu and sets a small custom size, 10 fps, a 2 s loop.</summary>
    private void OpenPanel(ExportFileType type, int width = 192)
    {
        OpenProject();
        GameObject.Find("Canvas").GetComponentInChildren<Torsatra.FileMenu>(true).ExportAs();
        Assert.True(Field<GameObject>("panel").activeSelf);
        // The cast assumes that the enum order matches the order of the dropdown's options.
        Field<Dropdown>("fileTypeDropdown").value = (int)type;
        Field<Dropdown>("frameRateDropdown").value = 0;
        Field<Slider>("animationLoopDurationSlider").value = 2;
        var input = Field<InputField>("widthInput");
        input.text = width.ToString();
        // Setting text does not raise onEndEdit, so it is invoked by hand for the panel to apply
        // the width. On the 64x36 project, 192 wide becomes 192·36/64 = 108 high, the height later
        // checks expect.
        input.onEndEdit.Invoke(input.text);
    }

    private string Export(string name)
    {
        string path = Path.Combine(DataPath, name);
        // The save path is queued first so the export button's picker returns it.
        StandaloneFileBrowser.QueueAnswer(path);
        Field<Button>("exportButton").onClick.Invoke();
        var complete = Scenes.Get<GameObject>(ExportCompletePanel.Instance, "exportCompletePanel");
        // Stops on the complete panel or the first exception, waiting at most 60000. Passing needs
        // both completion and an empty error list.
        Assert.True(Host.RunUntil(() => complete.activeSelf || errors.Count > 0, 60000) && errors.Count == 0, string.Join("\n", errors));
        Assert.False(Scenes.Get<GameObject>(ExportProgressBarPanel.Instance, "exportProgressBarPanel").activeSelf);
        return path;
    }

    [Fact]
    public void PngSequenceIsZippedOneEntryPerFrame()
    {
        OpenPanel(ExportFileType.PNG_SEQ);
        Scenes.Get<Slider>(BrightnessContrastToolPanel.Instance, "brightnessSlider").value = 40;
        // No extension is passed here and the archive is opened at zip + ".zip", so the exporter
        // adds it; the JPEG test passes "turned.zip" and opens that name as it is.
        string zip = Export("frames");
        // Each frame goes through the brightness and contrast material with the panel's values.
        Assert.Equal(0.7f, Scenes.Get<Material>(RenderManager.Instance, "brightnessAndContrastMaterial").GetFloat("_Brightness"));
        using (var archive = ZipFile.OpenRead(zip + ".zip"))
        {
            // A 2 s loop at 10 fps gives frames 0 through 20, which is 21 entries. Six-digit zero
            // padding makes name order equal frame order.
            Assert.Equal(21, archive.Entries.Count);
            Assert.Equal("frame000000.png", archive.Entries.OrderBy(e => e.Name).First().Name);
        }
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void Mp4WithTheChosenTrackHasItsSizeFrameRateLengthAndSound()
    {
        OpenPanel(ExportFileType.MP4);
        MusicElement track = AddTrack(1f);
        Scenes.Get<Toggle>(track, "addAudioToProjectToggle").isOn = true;
        string video = Export("clip.mp4");
        // The audio stream has no width or height, so its empty fields show up as ",,," and are
        // stripped; its rate prints as 0/0.
        Assert.Equal("h264,video,192,108,10/1\naac,audio,0/0", Probe(video, "stream=codec_name,codec_type,width,height,r_frame_rate").Replace(",,,", ""));
        // The loop is 2 s; with a track the kept command line's -t stands before the track's -i,
        // so the frame past the loop end (frame 20) stays in.
        Assert.Equal("2.100000", Probe(video, "stream=duration -select_streams v:0"));
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    [Fact]
    public void ExportedGifIsUploadedAndImportedIntoAVidelloProject()
    {
        OpenPanel(ExportFileType.GIF);
        string gif = Export("clip.gif");
        // Without a track, the GIF's duration is exactly the 2 s loop.
        Assert.Equal("gif,192,108,10/1,2.000000", Probe(gif, "stream=codec_name,width,height,r_frame_rate,duration"));

        Stubs.Servers.VidelloServer.GiveProjects("user-key", ("p1", "Ads"), ("p2", "Shorts"));
        var vidello = UnityEngine.Object.FindObjectOfType<VidelloManager>();
        var lists = new List<string>();
        var failures = new List<string>();
        bool uploaded = false;
        // Each project list received is recorded as "id name" pairs joined by commas, so a whole
        // list compares as one string.
        vidello.OnApiResult.AddListener(list => lists.Add(string.Join(",", list.videlloProjectItems.Select(p => p.id + " " + p.name))));
        vidello.OnApiError.AddListener(failures.Add);
        vidello.OnUplodeComplete.AddListener(() => uploaded = true);

        vidello.RequestVidelloProjectsList("wrong-key");
        Assert.True(Host.RunUntil(() => failures.Count == 1));
        Assert.Equal("Invalid API key", failures[0]);
        // A rejected key must not be stored in PlayerPrefs.
        Assert.False(PlayerPrefs.HasKey(Constants.VIDELLO_APIKEY));

        vidello.RequestVidelloProjectsList("user-key");
        Assert.True(Host.RunUntil(() => lists.Count == 1));
        Assert.Equal("p1 Ads,p2 Shorts", lists[0]);
        vidello.StartCoroutine(vidello.UploadVideoToVidello(gif, "p2", "Clip"));
        // Stops on completion, or on any failure beyond the first one, which is already recorded.
        Assert.True(Host.RunUntil(() => uploaded || failures.Count > 1));
        var video = Assert.Single(Stubs.Servers.VidelloServer.Videos("user-key", "p2"));
        Assert.Equal("Clip", video.name);
        // The stub must hold exactly one video in p2, and its bytes must be identical to the
        // exported file.
        Assert.Equal(File.ReadAllBytes(gif), video.video);

        vidello.StartCoroutine(vidello.UploadVideoToVidello(gif, "p9", "Clip"));
        Assert.True(Host.RunUntil(() => failures.Count == 2));
        Assert.Equal("Project not found", failures[1]);

        // The file host refuses the upload: its error is told and no import is asked for.
        Stubs.Servers.VidelloServer.RefuseUploads = true;
        // The finally block resets the stub flag even if an assertion throws, so later uploads are
        // accepted again.
        try
        {
            vidello.StartCoroutine(vidello.UploadVideoToVidello(gif, "p2", "Clip"));
            Assert.True(Host.RunUntil(() => failures.Count == 3));
            // Sixty more frames give time for any further error; the count must still be 3.
            Host.RunFrames(60);
            Assert.Equal((3, "400 Bad Request"), (failures.Count, failures[2]));
        }
        finally
        {
            Stubs.Servers.VidelloServer.RefuseUploads = false;
        }

        // Offline: no answer at all, yet the error reaches the listeners.
        Environment.SetEnvironmentVariable("STUBS_SERVER", "http://127.0.0.1:1");
        vidello.RequestVidelloProjectsList("user-key");
        Assert.True(Host.RunUntil(() => failures.Count == 4), string.Join("\n", errors));
        Environment.SetEnvironmentVariable("STUBS_SERVER", Server.Url);
        Assert.NotEmpty(failures[3]);
        // The failed request must not have added a second project list.
        Assert.Single(lists);
    }

    [Fact]
    public void AVideoTheEncoderCannotWriteShowsAWarningInsteadOfTheCompletePanel()
    {
        OpenPanel(ExportFileType.MP4);
        // The "gone" folder is never created, so the encoder has nowhere to write the file.
        StandaloneFileBrowser.QueueAnswer(Path.Combine(DataPath, "gone", "clip.mp4"));
        Field<Button>("exportButton").onClick.Invoke();
        var complete = Scenes.Get<GameObject>(ExportCompletePanel.Instance, "exportCompletePanel");
        Assert.True(Host.RunUntil(() => complete.activeSelf || Popup() != null, 60000));
        Assert.False(complete.activeSelf);
        Assert.Equal("The video can't be exported", Popup());
        Scenes.Get<Button>(UnityEngine.Object.FindObjectOfType<Torsatra.UI.MessageWindow>(), "okButton").onClick.Invoke();
        // Closing the warning must turn the hotkeys back on.
        Assert.False(WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS);
    }

    [Fact]
    public void JpegSequenceTurnedAQuarterHasItsFramesSidesSwapped()
    {
        OpenPanel(ExportFileType.JPEG_SEQ);
        Field<Dropdown>("rotationDropdown").value = 1;
        string zip = Export("turned.zip");
        using (var archive = ZipFile.OpenRead(zip))
        using (var stream = new MemoryStream())
        {
            var first = archive.Entries.OrderBy(e => e.Name).First();
            Assert.Equal(("frame000000.jpeg", 21), (first.Name, archive.Entries.Count));
            first.Open().CopyTo(stream);
            // The 2x2 size is only a starting size; LoadImage resizes the texture to the decoded
            // JPEG.
            var frame = new Texture2D(2, 2);
            frame.LoadImage(stream.ToArray());
            // The 192x108 frames become 108 wide and 192 high after the quarter turn.
            Assert.Equal((108, 192), (frame.width, frame.height));
        }
    }

    /// <summary>
    /// Reads the panel's "data" field, which holds the chosen sizes.
    /// </summary>
    private PicAnimate.WorkingRegion.ExportPanelData Data => Scenes.Get<PicAnimate.WorkingRegion.ExportPanelData>(Panel, "data");

    private string Popup()
    {
        var popup = UnityEngine.Object.FindObjectOfType<Torsatra.UI.MessageWindow>();
        // Returns null when no message window exists, so tests can assert that no popup appeared.
        return popup == null ? null : Scenes.Get<Text>(popup, "messageText").text;
    }

    [Fact]
    public void APresetAfterARefusedCustomSizeExportsItsSizeWithThePictureBetweenBars()
    {
        // At 1920 wide the height becomes 1080, which is over the limits without products, so the
        // first export is refused with a popup.
        OpenPanel(ExportFileType.MP4, 1920);
        Field<Button>("exportButton").onClick.Invoke();
        Assert.NotNull(Popup());
        // Destroy takes effect at the end of the frame, which has passed by the time Popup is
        // checked again after the export wait.
        UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<Torsatra.UI.MessageWindow>().gameObject);
        Field<Dropdown>("resolutionDropdown").value = 3;
        string video = Export("portrait.mp4");
        Assert.Null(Popup());
        Assert.Equal("720,1280", Probe(video, "stream=width,height"));
        // The 64x36 picture fills the width, 405 rows in the middle, with black bars above and below.
        string frame = Path.Combine(DataPath, "frame.png");
        Process.Start("ffmpeg", $"-v error -i \"{video}\" -frames:v 1 \"{frame}\"").WaitForExit();
        var image = new Texture2D(2, 2);
        image.LoadImage(File.ReadAllBytes(frame));
        // The picture is scaled to 720 wide, so 720·36/64 = 405 rows high, centred from about 437
        // to 842 of 1280. Rows 420 and 860 fall in the bars and rows 450 and 830 in the picture,
        // where a blue value above 0.1 counts as picture.
        Assert.Equal(new[] { false, true, true, false }, new[] { 420, 450, 830, 860 }.Select(y => image.GetPixel(360, y).b > 0.1f));
    }

    [Fact]
    public void TheClosedWindowsControlsCannotBeReached()
    {
        OpenPanel(ExportFileType.MP4);
        // Each control is mapped to its GameObject, so activeInHierarchy reflects the state of its
        // parent windows.
        var controls = new[] { "fileTypeDropdown", "resolutionDropdown", "frameRateDropdown", "widthInput", "exportButton" }.Select(f => Field<Component>(f).gameObject).ToArray();
        Assert.All(controls, c => Assert.True(c.activeInHierarchy));
        Click(Field<GameObject>("panel"), "Close");
        Assert.All(controls, c => Assert.False(c.activeInHierarchy));
        var progress = ExportProgressBarPanel.Instance;
        Assert.False(Scenes.Get<Slider>(progress, "exportProgressSlider").gameObject.activeInHierarchy);
        Assert.False(Scenes.Get<GameObject>(ExportCompletePanel.Instance, "videlloUploadButton").activeInHierarchy);
    }

    [Fact]
    public void CropPresetPortrait720pExports720x1280()
    {
        OpenProject(90, 160);
        Scenes.Get<Dropdown>(Find<CropToolPanel>(), "selectPresetDropDown").value = Constants.CROP_TOOL_PANEL_720_PORTRAIT_CROP_INDEX;
        GameObject.Find("Canvas").GetComponentInChildren<Torsatra.FileMenu>(true).ExportAs();
        // The crop preset must set both the panel's size and the export size to 720x1280.
        Assert.Equal((720, 1280, 720, 1280), (Data.Width, Data.Height, Data.ExportWidth, Data.ExportHeight));
    }

    [Fact]
    public void WithoutTheProductsSizesStopAt1280x720AndTheLoopAt60Seconds()
    {
        OpenPanel(ExportFileType.MP4, 1920);
        Assert.Equal(5, Field<Dropdown>("resolutionDropdown").options.Count);
        Assert.Equal(60, Field<Slider>("animationLoopDurationSlider").maxValue);
        Field<Button>("exportButton").onClick.Invoke();
        // Each size limit that is exceeded adds its own line to the message.
        Assert.Equal("Width must be less or equal 1280px\nHeight must be less or equal 720px", Popup());

        try
        {
            var paid = DateTime.UtcNow.AddDays(30);
            // Grants two products that run for 30 more days, which opens the larger sizes and the
            // longer loop.
            Torsatra.AmemberProduct.AmemberStore.Singleton.UpdateProducts(UniRx.Observable.ToObservable(new[] { new Torsatra.AmemberProduct.AMemberItem("446", paid), new Torsatra.AmemberProduct.AMemberItem("447", paid) }));
            Assert.Equal(15, Field<Dropdown>("resolutionDropdown").options.Count);
            Assert.Equal(300, Field<Slider>("animationLoopDurationSlider").maxValue);
            UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<Torsatra.UI.MessageWindow>().gameObject);
            // One frame lets Destroy take effect, so Popup cannot find the earlier window.
            Host.RunFrames(1);
            OpenPanel(ExportFileType.MP4, 1920);
            Field<Button>("exportButton").onClick.Invoke();
            Assert.Null(Popup());
        }
        finally
        {
            // Removes the granted products so that later tests see the limits without products
            // again.
            Torsatra.AmemberProduct.AmemberStore.Singleton.RemoveAmemberSubscriptions();
        }
    }
}
