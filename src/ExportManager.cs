/*
 * Renders an animation to a sequence of image files in a temporary folder, then turns it into
 * either a zip of those images or, through an external ffmpeg process, a video. StartExport clears
 * the folder and starts the ProcessExport coroutine. That coroutine forces export-friendly editor
 * state, calls GenerateFrameSequence, then ExportSequence or ExportVideo, and restores that state.
 * Video export can first run CreateFinalAudio to repeat a short music track; both ffmpeg runs
 * share the ffmpegProcess field and run one after the other. The coroutines poll rather than
 * block, so the UI and the progress bar keep updating.
 */
using System.Diagnostics;
using UnityEngine;
using System.IO;
using System.Collections;
using System.Globalization;
using Debug = UnityEngine.Debug;
using UnityEngine.Events;

public class ExportManager : MonoBehaviour
{
    /// <summary>
    /// ffmpeg's input pattern for six-digit zero-padded PNG names, matching the names
    /// GenerateFrameSequence writes; JPEG frames occur only for JPEG_SEQ, which never reaches
    /// ffmpeg.
    /// </summary>
    private const string IMAGES_FORMAT = "frame%06d.png";
    private const string DEFAULT_VIDEO_BITRATE = "3200k";
    private const float BITS_PER_PIXEL_FRAME = 0.09f;

    private static ExportManager instance;
    /// <summary>
    /// Creates a GameObject carrying this component on first access and returns that same component
    /// afterwards.
    /// </summary>
    public static ExportManager Instance
    {
        get
        {
            if(instance == null)
            {
                GameObject go = new GameObject();
                go.name = "ExportManager";
                instance = go.AddComponent<ExportManager>();
            }
            return instance;
        }
    }

    private string frameSequenceDirectoryPath;
    /// <summary>
    /// Holds the Name of the last export and stays empty until an export begins.
    /// </summary>
    private string exportFileNameWithPath = string.Empty;

    /// <summary>
    /// Layer toggle values from before the export, put back once it finishes.
    /// </summary>
    private bool imageLayerToggleState;
    private bool textLayerToggleState;

    private Process ffmpegProcess;
    /// <summary>
    /// Set from ffmpeg's exit code in ExportVideo and read at the end of ProcessExport to choose
    /// between the warning and the complete panel; image sequences leave it false.
    /// </summary>
    private bool videoFailed;

    public string GetExportVideoNameWithPath()
    {
        return exportFileNameWithPath;
    }

    internal void StartExport(ExportData dataToExport)
    {
        // Each export reuses the same temp folder, so any frames left from an earlier run are
        // removed before ProcessExport recreates it.
        frameSequenceDirectoryPath = Path.Combine(Path.GetTempPath(), "frames");
        if(Directory.Exists(frameSequenceDirectoryPath))
        {
            Directory.Delete(frameSequenceDirectoryPath, true);
        }

        StartCoroutine(ProcessExport(dataToExport));
    }

    private IEnumerator ProcessExport(ExportData dataToExport)
    {
        exportFileNameWithPath = dataToExport.Name;
        videoFailed = false;
        // Hotkeys stay off for the whole export, and this method does not turn them back on.
        WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = true;
        imageLayerToggleState = LayersPanel.Instance.ImageLayerToggle.isOn;
        // Both layers are forced on so that every layer appears in the frames; the prior values
        // are saved first.
        LayersPanel.Instance.ImageLayerToggle.isOn = true;
        textLayerToggleState = LayersPanel.Instance.TextLayerToggle.isOn;
        LayersPanel.Instance.TextLayerToggle.isOn = true;

        ExportProgressBarPanel.Instance.ShowExportProgressBar();

        // Flips are applied before rendering, and the same flags are applied again after the
        // export.
        ApplyFlipSetting(dataToExport.HorizontalFlip, dataToExport.VerticalFlip);

        ExportProgressBarPanel.Instance.SetProgressInfo("Creating a sequence of frames…");

        // Preview tracks are turned off while frames render and are restored right after, before
        // encoding starts.
        bool savedIsPreviewTracker = PicAnimate.Settings.Settings.Instance.IsPreviewTracks;
        PicAnimate.Settings.Settings.Instance.IsPreviewTracks = false;
        MeshController.Instance.NeedMeshForAnimation(true, MeshController.Instance.RedLines.mesh);
        LayersController.Instance.OriginGameObject.SetActive(false);
        TypeToolPanel.Instance.OnValueChanged(true);
        // Waiting one frame lets the state changes above take effect before the first frame is
        // rendered.
        yield return new WaitForEndOfFrame();
        Directory.CreateDirectory(frameSequenceDirectoryPath);
        yield return GenerateFrameSequence(dataToExport);
        LayersController.Instance.OriginGameObject.SetActive(true);
        PicAnimate.Settings.Settings.Instance.IsPreviewTracks = savedIsPreviewTracker;

        if(dataToExport.FileType == ExportFileType.JPEG_SEQ || dataToExport.FileType == ExportFileType.PNG_SEQ)
        {
            ExportProgressBarPanel.Instance.SetProgressInfo("Archiving…");
            yield return new WaitForEndOfFrame();
            yield return ExportSequence(dataToExport);
        }
        else
        {
            ExportProgressBarPanel.Instance.SetProgressInfo("Exporting a video…");
            yield return new WaitForEndOfFrame();
            yield return ExportVideo(dataToExport);
        }

        // Frames are deleted only after zipping or encoding has finished reading them.
        Directory.Delete(frameSequenceDirectoryPath, true);

        TypeToolPanel.Instance.OnValueChanged(false);
        ExportProgressBarPanel.Instance.HideExportProgressBar();
        MeshController.Instance.NeedMeshForAnimation(false, MeshController.Instance.RedLines.mesh);

        LayersPanel.Instance.TextLayerToggle.isOn = textLayerToggleState;
        LayersPanel.Instance.ImageLayerToggle.isOn = imageLayerToggleState;
        // A second call with the same flags, matching the call made before rendering.
        ApplyFlipSetting(dataToExport.HorizontalFlip, dataToExport.VerticalFlip);

        if(videoFailed)
        {
            // As closing the complete panel does, the warning's button turns hotkeys back on.
            Torsatra.UI.PopupMessageDialog.ConstructOneButtonDialogWindow().SetButtonData("OK", () => WorkingRegionHotKeys.IS_CAN_NOT_USE_HOT_KEYS = false).SetTitle("Warning").SetMessage("The video can't be exported").Show();
        }
        else
        {
            ExportCompletePanel.Instance.ShowExportCompletePanel();
        }
    }

    private IEnumerator ExportVideo(ExportData dataToExport)
    {
        // -y overwrites the output, -r feeds frames at the export fps, and -t cuts the result to
        // the loop length; InvariantCulture keeps a decimal point in the numbers, e.g. -r 29.97
        // rather than 29,97.
        string arguments = string.Format(CultureInfo.InvariantCulture, " -y -r {0} -i \"{1}/{2}\" -t {3} ", dataToExport.FpsValue, frameSequenceDirectoryPath, IMAGES_FORMAT, dataToExport.LoopDuration);

        // audio
        if(dataToExport.FileType != ExportFileType.GIF)
        {
            // GIF output never gets audio; for other types, the selected music, if there is any,
            // becomes a second input.
            MusicElement audio = AddAudioPanel.Instance.GetSelectedMusic();
            if(audio != null)
            {
                string finalAudioPath = audio.PathToFile;

                // A track shorter than the loop is first repeated into a temporary file, e.g. a 4
                // s track under a 10 s loop is joined three times.
                if(audio.Information.duration < dataToExport.LoopDuration)
                {
                    finalAudioPath = Path.Combine(Path.GetTempPath(), "final_audio.mp3");

                    yield return CreateFinalAudio(dataToExport.LoopDuration, audio, finalAudioPath);
                }

                // -shortest ends the output with the shorter stream, so a track longer than the
                // loop does not carry the video past -t.
                arguments += string.Format(" -i \"{0}\" -shortest ", finalAudioPath);
            }
        }

        // Scales the frames to fit inside ExportWidth by ExportHeight while keeping the aspect
        // ratio, then pads the rest evenly. For example, 1000x500 frames going into 1920x1080
        // scale by min(1.92, 2.16) to 1920x960 and get 60 pixels of padding above and below. The
        // escaped commas keep min's arguments from splitting the filter chain.
        arguments += string.Format("-vf \"scale=(iw*sar)*min({0}/(iw*sar)\\,{1}/ih):ih*min({0}/(iw*sar)\\,{1}/ih), pad={0}:{1}:({0}-iw*min({0}/iw\\,{1}/ih))/2:({1}-ih*min({0}/iw\\,{1}/ih))/2\"", dataToExport.ExportWidth, dataToExport.ExportHeight);

        // The bitrate grows with pixel count and frame rate.
        string videoBitrate = GetVideoBitrate(dataToExport.ExportWidth, dataToExport.ExportHeight, dataToExport.FpsValue);
        arguments += GetOutputArguments(dataToExport.Name, dataToExport.FileType, dataToExport.Codec, videoBitrate);

        var startInfo = new ProcessStartInfo();
        startInfo.FileName = FFMPEG.FfmpegMain.InitializeFfmpegPath();
        startInfo.Arguments = arguments;
        startInfo.Verb = "runas";
        startInfo.UseShellExecute = false;
        startInfo.CreateNoWindow = true;
        startInfo.RedirectStandardOutput = true;
        startInfo.RedirectStandardError = true;

        string output = string.Empty;

        // Stored in the shared field, which CreateFinalAudio also uses; the two runs never overlap
        // because ProcessExport waits on each one.
        ffmpegProcess = new Process();
        ffmpegProcess.StartInfo = startInfo;
        // ffmpeg writes its progress and errors to stderr, so that stream is collected line by
        // line in the async callback.
        ffmpegProcess.ErrorDataReceived += (sender, e) => 
        {
            if(!string.IsNullOrEmpty(e.Data))
            {
                output += e.Data + "\n";
            }
        };

        ffmpegProcess.Start();
        ffmpegProcess.BeginErrorReadLine();

        // Polls every 0.1 s instead of blocking, so Unity keeps rendering frames while ffmpeg
        // works.
        while(!ffmpegProcess.HasExited)
        {
            yield return new WaitForSeconds(0.1f);
            ffmpegProcess.Refresh();
        }

        // Waits for the rest of the output after the exit.
        ffmpegProcess.WaitForExit();
        // Any nonzero exit code marks the export as failed.
        videoFailed = ffmpegProcess.ExitCode != 0;
        // The collected stderr text is logged whether or not the run succeeded.
        Debug.LogError(output);
        ffmpegProcess.Close();
    }

    private IEnumerator ExportSequence(ExportData dataToExport)
    {
        // Every file in the frames folder goes into the archive, so the folder must hold only this
        // export's frames, which StartExport ensures by clearing it.
        string[] sequenceImages = Directory.GetFiles(frameSequenceDirectoryPath);
        ExportProgressBarPanel.Instance.SetProgress(0);
        yield return new WaitForEndOfFrame();

        // ZipUtil reports progress through SetProgress while it writes the archive to Name.
        yield return ZipUtil.Zip(dataToExport.Name, ExportProgressBarPanel.Instance.SetProgress, sequenceImages);
        Application.OpenURL(dataToExport.Name);
    }

    private IEnumerator GenerateFrameSequence(ExportData dataToExport)
    {
        RenderManager.Instance.CreateOrUpdateRenderTexture();

        // The crop is CropMasking's normalized rect multiplied by the size of the layers camera
        // texture, e.g. a 1920x1080 texture with xMin 0.25 and width 0.5 gives a 960-pixel-wide
        // crop starting at x 480.
        Rect cropNormalRect = CropMasking.Instance.UVRect;
        int cropWidth = Mathf.RoundToInt(LayersController.Instance.LayersCamera.targetTexture.width * cropNormalRect.width);
        int cropHeight = Mathf.RoundToInt(LayersController.Instance.LayersCamera.targetTexture.height * cropNormalRect.height);
        int cropCornerX = Mathf.RoundToInt(LayersController.Instance.LayersCamera.targetTexture.width * cropNormalRect.xMin);
        int cropCornerY = Mathf.RoundToInt(LayersController.Instance.LayersCamera.targetTexture.height * cropNormalRect.yMin);
        Rect cropRect = new Rect(cropCornerX, cropCornerY, cropWidth, cropHeight);

        RenderManager.Instance.CroppedTexture = new Texture2D(cropWidth, cropHeight, TextureFormat.RGBA32, false);

        Texture2D frameTexture;

        // A quarter turn swaps width and height for the frame texture, the scaling target and the
        // rotated buffers, so an export with Width 1280 and Height 720 renders 720x1280 frames.
        if (dataToExport.RotationValue == 90 || dataToExport.RotationValue == -90)
        {  
            frameTexture = new Texture2D(dataToExport.Height, dataToExport.Width, TextureFormat.RGBA32, false);
            RenderManager.Instance.ScaleRenderTexture = new RenderTexture(dataToExport.Height, dataToExport.Width, 32);
            RenderManager.Instance.RotatedTexture = new Texture2D(cropHeight, cropWidth, TextureFormat.RGBA32, false);
            RenderManager.Instance.RotatedRenderTexture = new RenderTexture(cropHeight, cropWidth, 0, RenderTextureFormat.ARGB32);
        }
        else
        {
            frameTexture = new Texture2D(dataToExport.Width, dataToExport.Height, TextureFormat.RGBA32, false);
            RenderManager.Instance.ScaleRenderTexture = new RenderTexture(dataToExport.Width, dataToExport.Height, 32);
            RenderManager.Instance.RotatedTexture = new Texture2D(cropWidth, cropHeight, TextureFormat.RGBA32, false);
            RenderManager.Instance.RotatedRenderTexture = new RenderTexture(cropWidth, cropHeight, 0, RenderTextureFormat.ARGB32);
        }

        int targetFrameRate = Application.targetFrameRate + 1;

        if (targetFrameRate <= 0)
        {
            targetFrameRate = 10;
        }

        // The time budget per app frame, taken once from the current deltaTime; the loop keeps
        // rendering until that much real time has passed, then yields so the UI can redraw.
        float timePerAppFrame = Time.deltaTime;
        // The last frame index; the loop runs from 0 to it inclusive, so 2 s at 30 fps writes 61
        // files, frame000000 to frame000060.
        int targetFrameQuantity = Mathf.CeilToInt(dataToExport.LoopDuration * dataToExport.FpsValue);
        float timePerFrame = 1f / dataToExport.FpsValue;

        float startFrameTime = Time.realtimeSinceStartup;
        bool useJPEG = dataToExport.FileType == ExportFileType.JPEG_SEQ;

        for (int frameIndex = 0; frameIndex <= targetFrameQuantity; frameIndex++)
        {
            // Progress reaches exactly 1 at the last index.
            ExportProgressBarPanel.Instance.SetProgress((float)frameIndex / targetFrameQuantity);

            if (Time.realtimeSinceStartup - startFrameTime >= timePerAppFrame)
            {
                yield return new WaitForEndOfFrame();
                startFrameTime = Time.realtimeSinceStartup;
            }

            string path = string.Format("{0}/frame{1:000000}." + (useJPEG ? "jpeg" : "png"), frameSequenceDirectoryPath, frameIndex);
            // Each frame samples the animation 1 ms before its nominal time, e.g. frame 3 at 30
            // fps samples 0.099 s.
            float timeOfCurrentFarme = frameIndex * timePerFrame - 0.001f;
            RenderManager.Instance.RenderToTexture2D(timeOfCurrentFarme, dataToExport.RotationValue, cropRect, ref frameTexture);

            byte[] bytes = (useJPEG ? frameTexture.EncodeToJPG() : frameTexture.EncodeToPNG());
            File.WriteAllBytes(path, bytes);
        }
        // Only the frame texture is destroyed here; the textures assigned to RenderManager stay
        // with it.
        Destroy(frameTexture);
    }

    /// <summary>
    /// Every type except GIF gets the same H.264 arguments, with yuv420p and the given bitrate, and
    /// ffmpeg picks the container from the path's extension. GIF output gets only the quoted path.
    /// </summary>
    public static string GetOutputArguments(string exportVideoPath, ExportFileType videoType, ExportCodecs codec, string bitrate)
    {
        string outputArguments = string.Empty;

        switch(videoType)
        {   
            case ExportFileType.GIF:
                {
                    outputArguments = string.Format(" \"{0}\"", exportVideoPath);
                }
                break;
            case ExportFileType.MP4:
                {
                    outputArguments = " -vcodec libx264 -pix_fmt yuv420p -b:v " + bitrate + " \"" + exportVideoPath + "\"";
                }
                break;
            case ExportFileType.MOV:
                {
                    outputArguments = " -vcodec libx264 -pix_fmt yuv420p -b:v " + bitrate + " \"" + exportVideoPath + "\"";
                }
                break;
            case ExportFileType.FLV:
                {
                    outputArguments = " -vcodec libx264 -pix_fmt yuv420p -b:v " + bitrate + " \"" + exportVideoPath + "\"";
                }
                break;
            default:
                {
                    outputArguments = " -vcodec libx264 -pix_fmt yuv420p -b:v " + bitrate + " \"" + exportVideoPath + "\"";
                }
                break;
        }

        return outputArguments;
    }

    private string GetVideoBitrate(int width, int height, float fps)
    {
        string bitrate = DEFAULT_VIDEO_BITRATE;
        // Multiplies pixels per second by 0.09 bits, then rounds to a whole hundred kbit/s. For
        // example, 1920x1080 at 30 fps gives 5,598,720 bit/s; 55.99 rounds to 56, which is
        // returned as 5600k.
        float bitsPerSecondValue = width * height * fps * BITS_PER_PIXEL_FRAME * Mathf.Pow(10, -5);
        bitsPerSecondValue = Mathf.Round(bitsPerSecondValue) * Mathf.Pow(10, 2);
        bitrate = bitsPerSecondValue.ToString() + "k";

        return bitrate;
    }

    private IEnumerator CreateFinalAudio(float totalDuration, MusicElement audio, string finalAudioPath)
    {
        // The number of repeats needed to cover the loop, rounded up, e.g. a 10 s loop over a 4 s
        // track gives 3.
        int loopCount = Mathf.CeilToInt(totalDuration / audio.Information.duration);
        string filterFirstPart = string.Empty;
        string filterSecondPart = string.Empty;
        string filterLastPart = string.Format("concat=n={0}:v=0:a=1[a]", loopCount);

        for(int i = 0; i < loopCount; i++)
        {
            // Each repeat gets its own afifo copy of the input audio, so for 3 repeats the filter
            // reads [0:a]afifo[a0];...;[a0][a1][a2]concat=n=3:v=0:a=1[a].
            filterFirstPart += string.Format("[0:a]afifo[a{0}];", i);
            filterSecondPart += string.Format("[a{0}]", i);
        }

        string filter = string.Format("\"{0}{1}{2}\"", filterFirstPart, filterSecondPart, filterLastPart);

        // Only the concatenated stream is mapped into the temp file, which ExportVideo then uses
        // as its audio input.
        string arguments = string.Format(" -y -i \"{0}\" -filter_complex {1} -map \"[a]\" \"{2}\"", audio.PathToFile, filter, finalAudioPath);

        var startInfo = new ProcessStartInfo();
        startInfo.FileName = FFMPEG.FfmpegMain.InitializeFfmpegPath();
        startInfo.Arguments = arguments;
        startInfo.Verb = "runas";
        startInfo.UseShellExecute = false;
        startInfo.CreateNoWindow = true;
        startInfo.RedirectStandardOutput = true;
        startInfo.RedirectStandardError = true;

        string output = string.Empty;

        ffmpegProcess = new Process();
        ffmpegProcess.StartInfo = startInfo;
        ffmpegProcess.ErrorDataReceived += (sender, e) =>
        {
            if (!string.IsNullOrEmpty(e.Data))
            {
                output += e.Data + "\n";
            }
        };

        ffmpegProcess.Start();
        ffmpegProcess.BeginErrorReadLine();

        while (!ffmpegProcess.HasExited)
        {
            yield return new WaitForSeconds(0.1f);
            ffmpegProcess.Refresh();
        }

        // The exit code does not affect videoFailed; only the main encode sets it.
        ffmpegProcess.WaitForExit();
        Debug.LogError(output);
        ffmpegProcess.Close();
    }

    private void OnDestroy()
    {
        // Clearing the static lets Instance create a new manager after this one is destroyed.
        instance = null;
    }

    /// <summary>
    /// Each true flag calls the matching LayersController flip once, and a false flag does nothing.
    /// </summary>
    private void ApplyFlipSetting(bool horizontalFlip, bool verticalFlip)
    {
        if(horizontalFlip)
        {
            LayersController.Instance.FlipCameraByHorizontal();
        }
        if(verticalFlip)
        {
            LayersController.Instance.FlipCameraByVertical();
        }
    }
}
