// Stand-in only (not Unity API): the host's handle on the frame loop, scenes and prefab assets.
using System;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>The builder that makes the named scene's objects when it is loaded.</summary>
        public static void RegisterScene(string name, Action build) => Engine.scenes[name] = build;

        /// <summary>Loads a scene at once (for the start): the current scene's objects are destroyed first.</summary>
        public static void LoadScene(string name) => Engine.LoadSceneNow(name);

        /// <summary>
        /// Runs frames. A frame: pending scene load; Start for new behaviours; Update; coroutines; Invokes;
        /// LateUpdate; OnGUI (with Event.current, then cleared); end-of-frame coroutines; deferred destroys;
        /// then Time advances by Time.deltaTime.
        /// </summary>
        public static void RunFrames(int n = 1)
        {
            for (int i = 0; i < n; i++) Engine.RunFrame();
        }

        /// <summary>
        /// Runs frames until the condition holds (checked before each frame); false if it never did.
        /// The frames are paced a millisecond apart, so that answers from servers and processes can come in.
        /// </summary>
        public static bool RunUntil(Func<bool> cond, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (cond()) return true;
                Engine.RunFrame();
                System.Threading.Thread.Sleep(1);
            }
            return cond();
        }

        /// <summary>For tests: destroys every object (DontDestroyOnLoad ones and prefabs too), clears time, frames, coroutines, invokes, input, screen and the quit flag. Registered builders stay.</summary>
        public static void Reset()
        {
            Engine.Reset();
            QuitRequested = false;
            Application.targetFrameRate = -1;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Debug.isDebugBuild = false;
            GUI.color = Color.white;
            Input.Reset();
            Event.current = null;
            Screen.Reset();
        }

        /// <summary>A new prefab asset: an active GameObject whose hierarchy gets no life-cycle calls and is not found by Find; Instantiate copies it into the scene.</summary>
        public static GameObject Prefab(string name) => new GameObject(name) { prefabAsset = true };

        /// <summary>Set by Application.Quit unless an OnApplicationQuit called Application.CancelQuit.</summary>
        public static bool QuitRequested { get; internal set; }

        public static int FrameCount => Engine.frame;

        /// <summary>Every Debug line: (level, message); level is Log, Warning, Error or Exception.</summary>
        public static event Action<string, string> Logged;

        internal static void RaiseLogged(string level, string message) => Logged?.Invoke(level, message);
    }
}
