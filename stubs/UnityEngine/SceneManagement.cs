// Stand-in for the Unity engine's scene loading (UnityEngine.SceneManagement): the player builds the
// named scene when it loads; an asynchronous load rises over a few frames before it happens.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement {

    /// <summary>
    /// Scene holds only a name here; Unity's also has members such as buildIndex, path and
    /// isLoaded.
    /// </summary>
    public struct Scene {
        public string name { get; internal set; }
    }

    public static class SceneManager {
        static readonly List<(string name, AsyncOperation op)> s_Loads = new List<(string, AsyncOperation)>();

        public static Scene GetActiveScene() { return Engine.s_Scene; }
        public static void LoadScene(string sceneName) { Engine.s_PendingScene = sceneName; }

        public static AsyncOperation LoadSceneAsync(string sceneName) {
            AsyncOperation op = new AsyncOperation();
            s_Loads.Add((sceneName, op));
            return op;
        }

        internal static void Tick() {
            foreach (var load in s_Loads.ToList()) {
                load.op.progress = Mathf.Min(0.9f, load.op.progress + 0.1f);
                if (load.op.progress >= 0.9f && load.op.allowSceneActivation) {
                    s_Loads.Remove(load);
                    Engine.s_PendingScene = load.name;
                    s_Activating = load.op;
                }
            }
        }

        static AsyncOperation s_Activating;

        internal static void OnLoaded(Scene scene) {
            if (s_Activating != null) {
                s_Activating.progress = 1;
                s_Activating.isDone = true;
                s_Activating = null;
            }
        }
    }
}
