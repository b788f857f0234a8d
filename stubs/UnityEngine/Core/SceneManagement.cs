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

        public bool isLoaded => name != null && EngineLoop.loadedScenes.Contains(name);

        public bool IsValid() => isLoaded;

        public GameObject[] GetRootGameObjects()
        {
            System.Collections.Generic.List<GameObject> roots = new System.Collections.Generic.List<GameObject>();
            foreach (GameObject go in EngineLoop.LiveObjects<GameObject>())
            {
                if (go.sceneName == name && go.transform.parent == null)
                {
                    roots.Add(go);
                }
            }
            return roots.ToArray();
        }
    }

    public static class SceneManager
    {
        public static int sceneCount => EngineLoop.loadedScenes.Count;

        public static Scene GetActiveScene() => new Scene(EngineLoop.activeScene);

        public static Scene GetSceneByName(string name) => new Scene(EngineLoop.loadedScenes.Contains(name) ? name : null);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                return false;
            }
            EngineLoop.activeScene = scene.name;
            return true;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        // The set-up runs at the start of a later frame; then the operation completes.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation operation = new AsyncOperation();
            EngineLoop.StartSceneLoad(operation, sceneName, mode);
            return operation;
        }

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);

        public static void MergeScenes(Scene sourceScene, Scene destinationScene) => EngineLoop.MergeScenes(sourceScene.name, destinationScene.name);
    }
}
