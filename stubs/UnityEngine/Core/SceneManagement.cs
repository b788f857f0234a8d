// Stand-in for the Unity engine: scenes are the set-ups that the host registers by name with EngineLoop.RegisterScene.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal Scene(string sceneName)
        {
            name = sceneName;
        }

        public string name { get; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene(EngineLoop.activeScene);

        public static Scene GetSceneByName(string name) => new Scene(EngineLoop.loadedScenes.Contains(name) ? name : null);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        // The set-up runs at the start of a later frame; then the operation completes.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation operation = new AsyncOperation();
            EngineLoop.StartSceneLoad(operation, sceneName, mode);
            return operation;
        }

        public static void MergeScenes(Scene sourceScene, Scene destinationScene) => EngineLoop.MergeScenes(sourceScene.name, destinationScene.name);
    }
}
