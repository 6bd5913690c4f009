// Stand-in for UnityEngine.SceneManagement: scenes are builders registered with Host.RegisterScene; loads happen at the next frame's start.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene(Engine.activeScene);

        /// <summary>At the start of the next frame: the scene's objects (not DontDestroyOnLoad ones) are destroyed and its builder runs.</summary>
        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (sceneName == null || !Engine.scenes.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: no builder registered with Host.RegisterScene.");
                return null;
            }
            var operation = new AsyncOperation();
            Engine.RequestScene(sceneName, operation);
            return operation;
        }
    }
}
