// Stand-in for Unity's UnityEngine.SceneManagement (headless; see README).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
    }

    /// <summary>
    /// Loads the scene view Assets/Game/Scenes/&lt;name&gt;.unity.
    /// </summary>
    public static class SceneManager
    {
        /// <summary>
        /// Loads at once: the objects before end (DontDestroyOnLoad ones stay); the new objects wake (Awake, OnEnable).
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            var path = "Assets/Game/Scenes/" + sceneName + ".unity";
            if (!System.IO.File.Exists(Assets.FullPath(path)))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            foreach (var t in Engine._roots.ToArray())
            {
                if (!t._gameObject._dontDestroy)
                {
                    Object.DestroyImmediate(t._gameObject);
                }
            }
            var roots = ViewLoader.LoadScene(path);
            foreach (var go in roots)
            {
                Cloner.ClearAsset(go);
                Engine._roots.Add(go.transform);
            }
            foreach (var go in roots)
            {
                Life.Refresh(go);
            }
        }
    }
}
