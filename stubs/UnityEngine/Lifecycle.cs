// Stand-in for the Unity engine: the player loop's bookkeeping (live objects, script messages, activation, destruction).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Component> frameTargets = new List<Component>();   // components with Start/Update/LateUpdate/FixedUpdate
        internal static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();

        // ---- messages, found by name on the class (private too) ----
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> messageCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        internal static MethodInfo FindMessage(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo m;
            if (messageCache.TryGetValue(key, out m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            messageCache[key] = m;
            return m;
        }

        internal static object Call(Component c, string name)
        {
            MethodInfo m = FindMessage(c.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { Host.Report(e); return null; }
        }

        internal static void Register(Component c)
        {
            Type t = c.GetType();
            if (FindMessage(t, "Start") != null || FindMessage(t, "Update") != null || FindMessage(t, "LateUpdate") != null || FindMessage(t, "FixedUpdate") != null)
                frameTargets.Add(c);
        }

        // ---- activation ----
        internal static void Awaken(Component c)
        {
            if (!c.m_awoken)
            {
                c.m_awoken = true;
                Call(c, "Awake");
            }
            if (c.IsEnabled && !c.m_destroyed && c.m_go.activeInHierarchy) CallEnable(c);
        }
        internal static void CallEnable(Component c)
        {
            if (c.m_enableCalled) return;
            c.m_enableCalled = true;
            Call(c, "OnEnable");
        }
        internal static void CallDisable(Component c)
        {
            if (!c.m_enableCalled) return;
            c.m_enableCalled = false;
            Call(c, "OnDisable");
        }

        internal static void ActivityChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now && !wasActive) Activate(go);
            else if (!now && wasActive) Deactivate(go);
        }
        internal static void Activate(GameObject go)
        {
            if (go.m_destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.m_components.ToArray()) if (!c.m_destroyed) Awaken(c);
            foreach (Transform child in go.transform.m_children.ToArray()) Activate(child.gameObject);
        }
        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                CallDisable(c);
                if (c is MonoBehaviour mb) Coroutines.Stop(mb, co => true);
            }
            foreach (Transform child in go.transform.m_children.ToArray())
                if (child.gameObject.m_activeSelf) Deactivate(child.gameObject);
        }

        // ---- destruction ----
        internal static void DestroyNow(Object o, bool callScripts)
        {
            if (Object.IsNull(o)) return;
            if (o is GameObject go)
            {
                List<Component> all = new List<Component>();
                CollectComponents(go, all);
                if (callScripts)
                {
                    foreach (Component c in all) CallDisable(c);
                    foreach (Component c in all) if (c.m_awoken && !c.m_destroyed) Call(c, "OnDestroy");
                }
                if (go.m_destroyed) return;
                if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
                MarkDestroyed(go);
            }
            else if (o is Transform)
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c)
            {
                if (callScripts)
                {
                    CallDisable(c);
                    if (c.m_awoken) Call(c, "OnDestroy");
                }
                c.m_destroyed = true;
                if (c.m_go != null) c.m_go.m_components.Remove(c);
                if (c is MonoBehaviour mb) Coroutines.Stop(mb, co => true);
            }
            else o.m_destroyed = true;
        }
        static void CollectComponents(GameObject go, List<Component> all)
        {
            all.AddRange(go.m_components);
            foreach (Transform child in go.transform.m_children) CollectComponents(child.gameObject, all);
        }
        static void MarkDestroyed(GameObject go)
        {
            go.m_destroyed = true;
            foreach (Component c in go.m_components)
            {
                c.m_destroyed = true;
                if (c is MonoBehaviour mb) Coroutines.Stop(mb, co => true);
            }
            foreach (Transform child in go.transform.m_children) MarkDestroyed(child.gameObject);
        }
        internal static void Compact()
        {
            gameObjects.RemoveAll(g => g.m_destroyed);
            frameTargets.RemoveAll(c => c.m_destroyed);
        }

        // Processes the destroys that are due (end of frame).
        internal static void ProcessDestroys()
        {
            List<KeyValuePair<Object, double>> due = pendingDestroys.FindAll(p => p.Value <= Time.s_time);
            pendingDestroys.RemoveAll(p => p.Value <= Time.s_time);
            foreach (KeyValuePair<Object, double> p in due) DestroyNow(p.Key, true);
            Compact();
        }

        // ---- queries ----
        internal static void MarkPrefabs()
        {
            foreach (Object o in Host.Prefabs.Values)
            {
                GameObject go = o as GameObject ?? (o is Component c ? c.gameObject : null);
                if (!Object.IsNull(go)) MarkPrefab(go.transform.root.gameObject);
            }
        }
        static void MarkPrefab(GameObject go)
        {
            go.m_isPrefab = true;
            foreach (Transform child in go.transform.m_children) MarkPrefab(child.gameObject);
        }

        // Live scene objects (not prefab assets, not destroyed), in creation order.
        internal static List<GameObject> SceneObjects()
        {
            MarkPrefabs();
            return gameObjects.FindAll(g => !g.m_destroyed && !g.m_isPrefab);
        }
        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_components.ToArray()) if (type.IsInstanceOfType(c) && !c.m_destroyed) yield return c;
            }
        }

        // Runs scripts only on live, active, enabled components of scene objects.
        internal static bool Runs(Component c)
        {
            return !c.m_destroyed && c.m_awoken && c.IsEnabled && c.m_go != null && !c.m_go.m_isPrefab && c.m_go.activeInHierarchy;
        }

        // ---- types ----
        internal static bool IsCoreType(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject);
        }
        // A plain class that Unity's serializer would store by value: [Serializable], not from System.
        internal static bool IsSerializableClass(Type t)
        {
            // Only classes count; Unity also stores [Serializable] structs by value.
            if (!t.IsClass || t.IsAbstract || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t == typeof(string)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }
    }
}
