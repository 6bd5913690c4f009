/*
 * Builds the paths of the bundled Windows x86 ffmpeg and ffprobe executables under the
 * StreamingAssets folder.
 */
using UnityEngine;

namespace FFMPEG {

    public static class FfmpegMain{

        public static string InitializeFfmpegPath() {      
            return Application.streamingAssetsPath + "/Plugins/WIN/x86/ffmpeg.exe";
        }

        public static string InitializeFfprobePath() {      
            return Application.streamingAssetsPath + "/Plugins/WIN/x86/ffprobe.exe";
        }
    }
}
