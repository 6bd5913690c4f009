/*
 * Computes a foreground mask for an image by running an external OpenCV GrabCut tool on downscaled
 * copies. Grabcut rebuilds a temp folder, writes a size-by-size hint mask merged from the
 * background and foreground strokes plus a downscaled original, and launches the tool. The
 * GrabcutProcessing coroutine waits for it to exit, reads result-mask.png back and turns it into a
 * two-colour mask at the original resolution for okAction. StopProcessing, also hooked to the undo
 * controller's pre-undo and pre-redo events, kills the tool and cancels the coroutine so no stale
 * result arrives.
 */
using System.Collections;
using System.Diagnostics;
using System.IO;

using UnityEngine;
using UnityEngine.Events;

public class AutomatedMask : MonoBehaviour {
    [SerializeField]
    private int iterationCount = 5;
    /// <summary>
    /// Side length of the square images given to the tool; the original and the merged mask are
    /// both scaled to size by size whatever the source aspect ratio.
    /// </summary>
    [SerializeField]
    private int size = 256;
    [SerializeField]
    private Color32 backgroundColor = new Color32(0, 0, 0, 255);
    [SerializeField]
    private Color32 foregroundColor = new Color32(255, 255, 255, 255);
    /// <summary>
    /// Fill for cells no stroke covers; usePossibleForegroundColorAsMain picks which of the two
    /// possible colours is used.
    /// </summary>
    [SerializeField]
    private Color32 possibleBackgroundColor = new Color32(100, 100, 100, 255);
    [SerializeField]
    private Color32 possibleForegroundColor = new Color32(155, 155, 155, 255);
    [SerializeField]
    private bool usePossibleForegroundColorAsMain = false;

    private string tempPath;
    private Process process;
    private string outputStream;
    private string errorStream;
    private Coroutine grabcutProcessing;

    private void Awake() {
        if (UndoController.Instance) {
            UndoController.Instance.OnPreUndo += StopProcessing;
            UndoController.Instance.OnPreRedo += StopProcessing;
        }
        else {
            UnityEngine.Debug.LogError("UndoController not initialized");
        }
    }

    // Inits
    public void Grabcut(InputData data, UnityAction<Texture2D> okAction) {
        tempPath = Application.persistentDataPath + "/temp/";
        // Stopping before the temp folder is wiped keeps an earlier run's coroutine from reading
        // the new files or delivering a result for the previous request.
        StopProcessing();
        // Cleared so the logs after exit hold only this run's output.
        outputStream = null;
        errorStream = null;
        if (Directory.Exists(tempPath)) {
            Directory.Delete(tempPath, true);
        }

        Directory.CreateDirectory(tempPath);

        MergeMaskTextures(data.BgTexture, data.FgTexture);

        var scaled = TextureScaler.scaled(data.OriginalTexture, size, size, FilterMode.Trilinear);
        var bytes = scaled.EncodeToPNG();
        Destroy(scaled);
        File.WriteAllBytes(tempPath + "original.png", bytes);

        var startInfo = new ProcessStartInfo();
        startInfo.FileName = Application.streamingAssetsPath + "/Plugins/OpenCV/grabcut.exe";
        startInfo.Arguments = string.Format(" --image=\"{0}\" --mask=\"{1}\" --background=\"{2}\" --iterations={3}", tempPath + "original.png", tempPath + "mask.png", tempPath + "result-mask.png", iterationCount);
        startInfo.CreateNoWindow = true;
        startInfo.UseShellExecute = false;
        startInfo.WindowStyle = ProcessWindowStyle.Hidden;
        startInfo.RedirectStandardOutput = true;
        startInfo.RedirectStandardError = true;
        // Kept in the field only once started: a tool that fails to start would make StopProcessing
        // (run before every undo and redo) throw on HasExited.
        var process = new Process();
        process.StartInfo = startInfo;
        process.OutputDataReceived += OnProcessOutDataRecived;
        process.ErrorDataReceived += OnProcessOutErrorRecived;

        // StartCoroutine runs the coroutine up to its first yield at once, so the tool is started
        // before Grabcut returns.
        grabcutProcessing = StartCoroutine(GrabcutProcessing(process, okAction, data.OriginalTexture.width, data.OriginalTexture.height));
    }

    private IEnumerator GrabcutProcessing(Process process, UnityAction<Texture2D> okAction, int resultWidth, int resultHeight) {
        process.Start();
        // The previous process is disposed only once the new one is running, and the new one then
        // replaces it in the field.
        this.process?.Dispose();
        this.process = process;
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        while (!process.HasExited) {
            yield return new WaitForSeconds(0.1f);
            process.Refresh();
        }
        process.CancelOutputRead();
        process.CancelErrorRead();

        // A non-zero exit code only logs the captured streams; okAction is not called and no
        // failure reaches the caller.
        if (process.ExitCode == 0) {
            if (!string.IsNullOrEmpty(outputStream) || !string.IsNullOrEmpty(errorStream)) {
                UnityEngine.Debug.Log(outputStream);
                UnityEngine.Debug.LogError(errorStream);
            }

            var request = new WWW("file:///" + tempPath + "result-mask.png");
            while (!request.isDone) {
                yield return new WaitForSeconds(0.1f);
            }
            if (string.IsNullOrEmpty(request.error)) {
                var tex = request.texture;
                TextureScaler.scale(tex, resultWidth, resultHeight, FilterMode.Trilinear);
                var col = tex.GetPixels32();
                // Thresholds on the red channel only: 127 becomes Constants.EMPTY_COLOR32 and 128
                // becomes Constants.WHITE_COLOR32, so every grey level the tool wrote ends up as
                // one of two colours.
                for (var i = 0; i < col.Length; i++) {
                    col[i] = (col[i].r < 128) ? Constants.EMPTY_COLOR32 : Constants.WHITE_COLOR32;
                }
                tex.SetPixels32(col);
                tex.Apply();

                okAction(tex);
            }
            else {
                UnityEngine.Debug.LogError(request.error);
            }
        }
        else {
            if (!string.IsNullOrEmpty(outputStream) || !string.IsNullOrEmpty(errorStream)) {
                UnityEngine.Debug.Log(outputStream);
                UnityEngine.Debug.LogError(errorStream);
            }
        }

        grabcutProcessing = null;
    }

    private void OnProcessOutDataRecived(object sender, DataReceivedEventArgs args) {
        // Lines are appended without separators; the final event's null Data adds nothing.
        outputStream += args.Data;
    }

    private void OnProcessOutErrorRecived(object sender, DataReceivedEventArgs args) {
        errorStream += args.Data;
    }

    /// <summary>
    /// Both stroke textures are indexed with the background mask's width and height, so the
    /// foreground mask must have at least as many pixels.
    /// </summary>
    private void MergeMaskTextures(Texture2D bgMask, Texture2D fgMask) {
        var width = (float)bgMask.width;
        var height = (float)bgMask.height;
        var currBgMaskColor = bgMask.GetPixels32();
        var currFgMaskColor = fgMask.GetPixels32();

        var combinedMaskColor = new Color32[size * size];
        for (var i = 0; i < combinedMaskColor.Length; i++) {
            combinedMaskColor[i] = usePossibleForegroundColorAsMain ? possibleForegroundColor : possibleBackgroundColor;
        }

        for (var y = 0; y < height; y++) {
            for (var x = 0; x < width; x++) {
                // Each source pixel maps to its target cell by the floor of its scaled coordinate;
                // with width 1024 and size 256, x = 1023 gives floor(255.75) = 255. Several source
                // pixels can hit one cell and the last one painted wins, while a source smaller
                // than size leaves some cells at the fill colour.
                var oldIndex = Mathf.RoundToInt(y * width + x);

                // A background stroke wins over a foreground stroke at the same pixel because it
                // is checked first; alpha above that of Constants.EMPTY_COLOR32 counts as painted.
                if (currBgMaskColor[oldIndex].a > Constants.EMPTY_COLOR32.a) {
                    var newY = Mathf.FloorToInt(y * size / height);
                    var newX = Mathf.FloorToInt(x * size / width);

                    var newI = newY * size + newX;
                    combinedMaskColor[newI] = backgroundColor;
                }
                else if (currFgMaskColor[oldIndex].a > Constants.EMPTY_COLOR32.a) {
                    var newY = Mathf.FloorToInt(y * size / height);
                    var newX = Mathf.FloorToInt(x * size / width);

                    var newI = newY * size + newX;
                    combinedMaskColor[newI] = foregroundColor;
                }
            }
        }

        var scaledMask = new Texture2D(size, size, TextureFormat.ARGB32, false);
        scaledMask.SetPixels32(combinedMaskColor);
        scaledMask.Apply();
        var bytes = scaledMask.EncodeToPNG();
        
        Destroy(scaledMask);
        File.WriteAllBytes(tempPath + "mask.png", bytes);
    }

    // Public methods
    public void StopProcessing() {
        // Can be called with nothing running: each check skips when there is no process or
        // coroutine.
        if (process != null && !process.HasExited) {
            process.Kill();
        }

        if (grabcutProcessing != null) {
            StopCoroutine(grabcutProcessing);
            grabcutProcessing = null;
        }
    }

    private void OnDestroy() {
        if (UndoController.Instance != null) {
            UndoController.Instance.OnPreUndo -= StopProcessing;
            UndoController.Instance.OnPreRedo -= StopProcessing;
        }
    }

    // Structs
    public struct InputData {
        /// <summary>
        /// BgTexture and FgTexture are stroke masks read by alpha; OriginalTexture sets the size of
        /// the returned mask.
        /// </summary>
        public Texture2D OriginalTexture { get { return originalTexture; } set { originalTexture = value; } }
        public Texture2D BgTexture { get { return bgTexture; } set { bgTexture = value; } }
        public Texture2D FgTexture { get { return fgTexture; } set { fgTexture = value; } }

        private Texture2D originalTexture; 
        private Texture2D bgTexture;
        private Texture2D fgTexture;
    }
}
