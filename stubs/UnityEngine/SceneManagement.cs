// Stand-in for the Unity engine: SceneManagement (scenes are built by the host's SceneBuilder, not loaded from files).
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; set; }
    }

    public static class SceneManager
    {
        internal static string s_activeScene = "";
        internal static readonly List<KeyValuePair<string, AsyncOperation>> s_pending = new List<KeyValuePair<string, AsyncOperation>>();

        public static Scene GetActiveScene() { return new Scene { name = s_activeScene }; }

        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }

        // The load happens at the end of the frame.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            s_pending.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
            return op;
        }

        // Unloads every object not kept by DontDestroyOnLoad, makes the scene active and lets the host build it.
        internal static void ProcessLoads()
        {
            while (s_pending.Count > 0)
            {
                KeyValuePair<string, AsyncOperation> load = s_pending[0];
                s_pending.RemoveAt(0);
                foreach (GameObject go in Lifecycle.SceneObjects())
                    if (go.transform.m_parent == null && !go.m_dontDestroy) Lifecycle.DestroyNow(go, true);
                Lifecycle.Compact();
                s_activeScene = load.Key;
                if (Host.SceneBuilder != null)
                {
                    try { Host.SceneBuilder(load.Key); }
                    catch (System.Exception e) { Host.Report(e); }
                }
                load.Value.m_done = true;
            }
        }
    }
}
