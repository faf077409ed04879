// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes are builders the host registers (Engine.RegisterScene).
namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode { Single, Additive }

    public struct Scene {
        public string name { get; internal set; }
    }

    // A load completes at the end of the current frame (LoadScene between frames: at once).
    public static class SceneManager {
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
            Engine.LoadScene(Engine.SceneIndex(sceneName), mode == LoadSceneMode.Additive, null);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) =>
            Engine.LoadScene(sceneBuildIndex, mode == LoadSceneMode.Additive, null);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) {
            var op = new AsyncOperation();
            Engine.LoadScene(Engine.SceneIndex(sceneName), mode == LoadSceneMode.Additive, op);
            return op;
        }
        public static Scene GetActiveScene() => Engine.ActiveScene;
    }
}
