using UnityEngine;

namespace FFMPEG {

    public static class FfmpegMain{

        /// <summary>
        /// Always returns the bundled Windows x86 executable under StreamingAssets, regardless of
        /// the running platform.
        /// </summary>
        public static string InitializeFfmpegPath() {      
            string ffmpegPath = Application.streamingAssetsPath + "/Plugins/WIN/x86/ffmpeg.exe";

            return ffmpegPath;
        }

        public static string InitializeFfprobePath() {      
            string ffmpegPath = Application.streamingAssetsPath + "/Plugins/WIN/x86/ffprobe.exe";

            return ffmpegPath;
        }
    }
}
