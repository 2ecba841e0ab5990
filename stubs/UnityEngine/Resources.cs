// Stand-in for the Unity engine: Resources (text assets from the game's Resources folder, placeholders for art and
// sound, prefabs from Host.Prefabs).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] textExtensions = { ".xml", ".txt", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };
        internal static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        public static Object Load(string path) { return LoadAs(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return LoadAs(path, typeof(T)) as T; }

        internal static Object LoadAs(string path, Type systemTypeInstance)
        {
            Lifecycle.MarkPrefabs();
            Object o;
            if (Host.Prefabs.TryGetValue(path, out o) && !Object.IsNull(o))
            {
                if (systemTypeInstance.IsInstanceOfType(o)) return o;
                GameObject go = o as GameObject ?? (o is Component c ? c.gameObject : null);
                if (go != null && systemTypeInstance == typeof(GameObject)) return go;
                if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
                return null;
            }
            if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(TextAsset))
            {
                string file = FindTextFile(path);
                if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                return null;
            }
            // Any path asked for as one of these types gives a blank placeholder, cached per type
            // and path, even where no such asset exists; Unity returns null when nothing is found.
            if (systemTypeInstance == typeof(Sprite) || systemTypeInstance == typeof(Texture2D) || systemTypeInstance == typeof(AudioClip))
            {
                string key = systemTypeInstance.Name + ":" + path;
                if (!placeholders.TryGetValue(key, out o) || Object.IsNull(o))
                {
                    o = (Object)Activator.CreateInstance(systemTypeInstance, true);
                    o.name = Path.GetFileName(path);
                    placeholders[key] = o;
                }
                return o;
            }
            return null;
        }

        /// <summary>
        /// Nothing is unloaded, and the operation is already done on return; Unity frees unused
        /// assets over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_done = true }; }

        // <path>.<ext> under a "Resources" folder next to the running program, else under GAME_RESOURCES.
        static string FindTextFile(string path)
        {
            List<string> roots = new List<string>
            {
                Path.Combine(AppContext.BaseDirectory, "Resources"),
                Path.Combine(Path.GetDirectoryName(typeof(Resources).Assembly.Location) ?? "", "Resources")
            };
            string env = Environment.GetEnvironmentVariable("GAME_RESOURCES");
            if (!string.IsNullOrEmpty(env)) roots.Add(env);
            foreach (string root in roots)
                foreach (string ext in textExtensions)
                {
                    string f = Path.Combine(root, path + ext);
                    if (File.Exists(f)) return f;
                }
            return null;
        }
    }
}
