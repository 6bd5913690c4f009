using System.Collections;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;

namespace FFMPEG
{
    /// <summary>
    /// Converts audio files to Ogg Vorbis with the bundled ffmpeg. The process is watched from a
    /// coroutine, so the callbacks run on the main thread.
    /// </summary>
    public class AudioConverter : MonoBehaviour
    {
        private const string CONVERT_ERROR_MESSAGE = "The audio file can't be converted";

        private static AudioConverter instance;
        /// <summary>
        /// Created on first access as a new GameObject, so callers never need one placed in the
        /// scene.
        /// </summary>
        public static AudioConverter Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("AudioConverter");
                    instance = go.AddComponent<AudioConverter>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Any format ffmpeg reads is accepted, not only mp3. ok gets the Ogg path once ffmpeg
        /// has exited with success and the file exists; otherwise error gets a message.
        /// </summary>
        public void ConvertMp3ToOgg(string sourceFilePath, string oggFilePath, UnityAction<string> ok, UnityAction<string> error)
        {
            StartCoroutine(Convert(sourceFilePath, oggFilePath, ok, error));
        }

        private IEnumerator Convert(string sourceFilePath, string oggFilePath, UnityAction<string> ok, UnityAction<string> error)
        {
            // -vn drops cover pictures, which would otherwise become a video stream in the Ogg file.
            var startInfo = new ProcessStartInfo();
            startInfo.FileName = FfmpegMain.InitializeFfmpegPath();
            startInfo.Arguments = string.Format(" -y -i \"{0}\" -vn -acodec libvorbis \"{1}\"", sourceFilePath, oggFilePath);
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardError = true;

            string output = string.Empty;

            Process ffmpegProcess = new Process();
            ffmpegProcess.StartInfo = startInfo;
            // FFmpeg writes its progress and errors to stderr; reading it keeps the pipe from
            // filling up.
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

            // Waits for the rest of the output after the exit.
            ffmpegProcess.WaitForExit();
            bool converted = ffmpegProcess.ExitCode == 0 && File.Exists(oggFilePath);
            ffmpegProcess.Close();

            if (converted)
            {
                ok(oggFilePath);
            }
            else
            {
                Debug.Log(output);
                error(CONVERT_ERROR_MESSAGE);
            }
        }

        private void OnDestroy()
        {
            instance = null;
        }
    }
}
