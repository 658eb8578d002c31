// Stand-in for the engine's scene manager: LoadScene replaces the loaded scene at the end of the
// frame with the one the host registered under that name, then raises sceneLoaded.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly int handle;
        internal Scene(int handle) { this.handle = handle; }
        public string name => handle == Host.CurrentSceneHandle ? Host.ActiveSceneName : handle == Host.KeptScene ? "DontDestroyOnLoad" : null;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene(Host.CurrentSceneHandle);

        public static void LoadScene(string sceneName)
        {
            if (!Host.HasScene(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            Host.RequestScene(sceneName);
        }

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);
    }
}
