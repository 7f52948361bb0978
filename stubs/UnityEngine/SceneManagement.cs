// Stand-in for UnityEngine.SceneManagement: scenes are those the player registers
// (Engine.RegisterScene); an async load happens at the start of the next frame.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public struct Scene
    {
        public string name { get; internal set; }
    }
    public static class SceneManager
    {
        public static Action<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => new Scene { name = Engine.s_scene };
        public static void LoadScene(string name) => Engine.s_pending_scene = name;
        public static void LoadScene(string name, LoadSceneMode mode) => LoadScene(name);
        /// Null, with an error logged, for a scene that is not registered (as Unity does for one
        /// missing from the build).
        public static AsyncOperation LoadSceneAsync(string name)
        {
            if (!Engine.HasScene(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            Engine.After(0, () => { Engine.LoadScene(name); op.Finish(); });
            return op;
        }
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode) => LoadSceneAsync(name);
    }
}
