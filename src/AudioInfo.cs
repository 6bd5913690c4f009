using System.Collections;
using System.Diagnostics;
using System.Globalization;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace FFMPEG
{
    /// <summary>
    /// Reads facts about audio files with the bundled ffprobe. The process is watched from a
    /// coroutine, so the result is written on the main thread a few frames after the call.
    /// </summary>
    public class AudioInfo : MonoBehaviour
    {
        private static AudioInfo instance;
        /// <summary>
        /// Created on first access as a new GameObject, so callers never need one placed in the
        /// scene.
        /// </summary>
        public static AudioInfo Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("AudioInfo");
                    instance = go.AddComponent<AudioInfo>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Fills audioInformation.duration (seconds) once ffprobe has answered. If the file can't
        /// be probed, the value is left as it was.
        /// </summary>
        public void GetAudioInfo(string audioFilePath, AudioInformation audioInformation)
        {
            StartCoroutine(Probe(audioFilePath, audioInformation));
        }

        private IEnumerator Probe(string audioFilePath, AudioInformation audioInformation)
        {
            // Prints only the container duration, e.g. "12.345000".
            var startInfo = new ProcessStartInfo();
            startInfo.FileName = FfmpegMain.InitializeFfprobePath();
            startInfo.Arguments = string.Format(" -v error -show_entries format=duration -of default=noprint_wrappers=1:nokey=1 \"{0}\"", audioFilePath);
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardOutput = true;

            Process ffprobeProcess = new Process();
            ffprobeProcess.StartInfo = startInfo;
            ffprobeProcess.Start();

            while (!ffprobeProcess.HasExited)
            {
                yield return new WaitForSeconds(0.1f);
                ffprobeProcess.Refresh();
            }

            // The answer is one short line, so it is read only after the exit.
            string output = ffprobeProcess.StandardOutput.ReadToEnd().Trim();
            ffprobeProcess.Close();

            float duration;
            if (float.TryParse(output, NumberStyles.Float, CultureInfo.InvariantCulture, out duration))
            {
                audioInformation.duration = duration;
            }
            else
            {
                Debug.LogError("Audio info can't be read: " + audioFilePath);
            }
        }

        private void OnDestroy()
        {
            instance = null;
        }
    }
}
