// Stand-in for the Unity engine: the host's side of the player (stand-in only; not a Unity API). The example program and
// the tests step the frame loop, build scenes, register prefabs and fill serialized fields with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        // Called with the scene name after SceneManager.LoadScene(Async) has unloaded the old scene.
        public static Action<string> SceneBuilder;
        // Resources.Load registry: path -> prefab GameObject (or any asset). Prefabs take no part in the frame loop.
        public static Dictionary<string, Object> Prefabs = new Dictionary<string, Object>();
        // Exceptions thrown by script messages, coroutines, Invoke, log handlers and the scene builder.
        public static readonly List<Exception> Errors = new List<Exception>();

        // One frame: Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, end of frame (WaitForEndOfFrame,
        // destroys, scene loads).
        public static void Step(float deltaTime = 0.02f)
        {
            Time.Advance(deltaTime);
            Lifecycle.MarkPrefabs();
            RunStarts();
            Send("FixedUpdate");
            Send("Update");
            Coroutines.Resume(false);
            Coroutines.RunInvokes();
            Send("LateUpdate");
            Coroutines.Resume(true);
            Lifecycle.ProcessDestroys();
            SceneManager.ProcessLoads();
            Input.EndFrame();
        }

        // Steps frames until the condition holds (true) or the real-time limit passes (false); sleeps ~1 ms a frame.
        public static bool RunUntil(Func<bool> condition, float realSeconds = 10f, float deltaTime = 0.1f)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (true)
            {
                if (condition()) return true;
                if (sw.Elapsed.TotalSeconds > realSeconds) return false;
                Step(deltaTime);
                Thread.Sleep(1);
            }
        }

        // Fills each unset serialized field of the component as Unity's deserializer would; returns the component.
        public static T Fill<T>(T component) where T : Component
        {
            if (ReferenceEquals(component, null)) return component;
            FillFields(component, component.transform, component.GetType(), true);
            return component;
        }

        // Destroys every object (no script is called) and clears scene, time, input and registries.
        public static void Reset()
        {
            foreach (GameObject go in Lifecycle.gameObjects)
            {
                go.m_destroyed = true;
                foreach (Component c in go.m_components) c.m_destroyed = true;
            }
            Lifecycle.gameObjects.Clear();
            Lifecycle.frameTargets.Clear();
            Lifecycle.pendingDestroys.Clear();
            Coroutines.Clear();
            SceneManager.s_pending.Clear();
            SceneManager.s_activeScene = "";
            Resources.placeholders.Clear();
            Time.Reset();
            Input.Reset();
            Application.Reset();
            UnityEngine.Analytics.Analytics.events.Clear();
            Prefabs = new Dictionary<string, Object>();
            SceneBuilder = null;
            Errors.Clear();
        }

        // An exception from game code: logged as Unity does, and kept for tests.
        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogException(e);
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (Component c in Lifecycle.frameTargets.ToArray())
                {
                    if (c.m_started || !Lifecycle.Runs(c)) continue;
                    c.m_started = any = true;
                    if (Lifecycle.Call(c, "Start") is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
                }
                if (!any) break;
            }
        }

        static void Send(string message)
        {
            foreach (Component c in Lifecycle.frameTargets.ToArray())
                if (c.m_started && Lifecycle.Runs(c)) Lifecycle.Call(c, message);
        }

        static void FillFields(object target, Transform owner, Type type, bool nest)
        {
            for (Type t = type; t != null && t != typeof(object) && !Lifecycle.IsCoreType(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
                    if (f.FieldType.ContainsGenericParameters || f.GetValue(target) != null) continue;
                    object v = MakeValue(f.FieldType, f.Name, owner, nest);
                    if (v != null) f.SetValue(target, v);
                }
        }

        static object MakeValue(Type ft, string name, Transform owner, bool nest)
        {
            if (ft == typeof(string)) return "";
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            if (ft == typeof(GameObject) || (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract))
            {
                GameObject go = new GameObject(name);
                go.transform.SetParent(owner, false);
                return ft == typeof(GameObject) ? (object)go : go.AddComponent(ft);
            }
            try
            {
                if (typeof(Object).IsAssignableFrom(ft) && !ft.IsAbstract)
                {
                    Object o = (Object)Activator.CreateInstance(ft, true);
                    o.name = name;
                    return o;
                }
                if (nest && Lifecycle.IsSerializableClass(ft))
                {
                    object o = Activator.CreateInstance(ft, true);
                    FillFields(o, owner, ft, false);
                    return o;
                }
            }
            catch (MissingMethodException) { }
            return null;
        }
    }
}
